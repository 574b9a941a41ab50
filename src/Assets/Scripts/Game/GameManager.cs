using UnityEngine;

/// <summary>
/// Owns the player's current car and the money checks and purchases.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public Car CurrentCar;
    public GameObject CurrentSpawnCarPrefab;

    /// <summary>
    /// The prefab of the car carId, for the profile entry id.
    /// </summary>
    public GameObject LoadedCar(string id, int carId)
    {
        Debug.Log("Load car " + id);
        return Resources.Load<GameObject>("Cars/" + GameData.Instance.GameDataBase.GetCarById(carId).NameId);
    }

    /// <summary>
    /// Puts a copy of CurrentSpawnCarPrefab where the current car stands.
    /// </summary>
    public void SwitchCar(int from, int to)
    {
        Debug.Log($"Switch car {from} -> {to}");
        Car car = Instantiate(CurrentSpawnCarPrefab, CurrentCar.transform.parent, false).GetComponent<Car>();
        car.CarId = to;
        Destroy(CurrentCar.gameObject);
        CurrentCar = car;
    }

    /// <summary>
    /// Takes the money and saves the profile.
    /// </summary>
    public void Purchase(int count, MoneyType type, MoneySource source)
    {
        ProfileData.Instance.PlayerData.Wallet(type) -= count;
        JsonManager.Serialize(true);
    }

    /// <summary>
    /// Whether the player has count of the money; when showError is true and not, ErrorPanel says so.
    /// </summary>
    public bool CheckMoney(int count, MoneyType type, bool showError)
    {
        bool enough = ProfileData.Instance.PlayerData.Wallet(type) >= count;
        if (!enough && showError)
        {
            ErrorPanel.Show(ErrorType.NotEnoughMoney);
        }
        return enough;
    }
}
