using System.Collections.Generic;

public enum RentType
{
    NONE,
    FULL
}

namespace DataBase
{
    /// <summary>
    /// The player's profile as it is saved: money, contract fuel, owned cars and contract state.
    /// </summary>
    public class PlayerData
    {
        public int Money;
        public int ContractFuel;
        public Dictionary<string, CarFixed> CarsFixed = new Dictionary<string, CarFixed>();
        /// <summary>
        /// Car ids on each running contract, keyed by contract id as a string.
        /// </summary>
        public Dictionary<string, int[]> ContractInProgressCars = new Dictionary<string, int[]>();
        /// <summary>
        /// Board slot of each contract, in contract order.
        /// </summary>
        public List<int> ContractBusyIds = new List<int>();
        /// <summary>
        /// Details won for each car, keyed by car key.
        /// </summary>
        public Dictionary<string, int> Details = new Dictionary<string, int>();

        public static string GetCarKey(int carId)
        {
            return "car_" + carId;
        }

        /// <summary>
        /// The owned car's entry; a car the player lacks comes back unrented.
        /// </summary>
        public CarFixed GetCarById(int carId)
        {
            return CarsFixed.TryGetValue(GetCarKey(carId), out var car) ? car : new CarFixed { carId = carId };
        }

        public ref int Wallet(MoneyType type)
        {
            if (type == MoneyType.ContractFuel)
            {
                return ref ContractFuel;
            }
            return ref Money;
        }

        public bool CheckMoney(Price price)
        {
            return Wallet(price.MoneyType) >= price.PriceCount;
        }
    }

    /// <summary>
    /// One owned car: Id is its key in CarsFixed, carId the car in the game data.
    /// </summary>
    public class CarFixed
    {
        public string Id;
        public int carId;
        public int Stars;
        public bool IsPurchased;
        public bool IsContract;
        public RentType RentType;
    }
}
