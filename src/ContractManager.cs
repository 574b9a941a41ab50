/*
 * Holds the contract data as a global singleton and handles each contract data reload. With data,
 * it stores it, reinitializes the farm view, runs the pending start, switch or skip follow-up,
 * then recomputes every car's in-contract flag. With null, it shows an internet error and goes
 * back.
 */
using UnityEngine;
using Farm.Code;

public class ContractManager : MonoBehaviour
{
    public static ContractManager Instance;

    public ContractsGlobalData ContractData;

    private void Awake()
    {
        Instance = this;
    }

    public void GlobalData(ContractsGlobalData data)
    {
        LoadingOverlay.Hide();

        FarmController.NoInternetNeeded = false;

        if (data != null)
        {
            this.ContractData = data;
            if(FarmController.Instance!=null)
            {
                FarmController.Instance.Initialize(data);
                // The flags are checked in this order, and at most one follow-up runs per reload.
                if (FarmController.Instance.CarSelector.IsSwitch)
                {
                    FarmController.Instance.CarSelector.SwitchUpdate();
                }
                else if (FarmController.Instance.CarSelector.IsSkip)
                {
                    FarmController.Instance.CarSelector.SkipUpdate();
                }
                else if (FarmController.Instance.CarSelector.IsStart)
                {
                    FarmController.Instance.CarSelector.StartUpdate();
                }
            }
            

            // A car is marked in-contract only if some InProgress quest lists its car id. All
            // other cars are cleared, overwriting what onStartContract set.
            foreach (var dictCar in ProfileData.Instance.PlayerData.CarsFixed)
            {
                bool IsContract = false;

                foreach (var quest in ContractManager.Instance.ContractData.UserData.Contracts)
                {
                    if (quest._carsIds != null)
                    {
                        foreach (var car in quest._carsIds)
                        {
                            if (quest._state == ContractState.InProgress && dictCar.Value.carId == car)
                            {
                                IsContract = true;
                                break;
                            }
                        }
                    }
                    
                }
                dictCar.Value.IsContract = IsContract;
            }

        }
        else
        {
            ErrorPanel.Show(ErrorType.InternetIsRequired);

            UIPanelController.Instance.Back.onClick.Invoke();
        }

    }

}
