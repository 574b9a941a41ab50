/*
 * Drives the contract car-selection panel. It lists the player's fully owned cars in a three-card
 * carousel, lets the player move cars into a fixed number of contract slots, and shows rating,
 * chance, fuel, time and reward for the quest whose Id is in ContractID. UpdateBriefing loads a
 * quest: it sets the slot count, wires the Start, Switch or Skip buttons by quest state and starts
 * a timer coroutine. Start, switch and skip each send a server request, set a flag on success and
 * reload contract data. ContractManager.GlobalData then reads the flag and calls StartUpdate,
 * SwitchUpdate or SkipUpdate to charge the price and clear the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Farm.Code;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using TimeSpan = System.TimeSpan;

public class ContractCarSelector : MonoBehaviour
{
    /// <summary>
    /// Index into AllCars and CarSprites of the rightmost visible card. The carousel shows
    /// AllCars[lengthViewCar - 2..lengthViewCar], so the starting value of 2 shows entries 0, 1 and
    /// 2.
    /// </summary>
    public int lengthViewCar = 2;
    /// <summary>
    /// Number of cars in CarsFixed that are purchased and not in a contract. It is recounted for
    /// every card drawn in UpdateSelectors, and UpdateText reuses the value from the last pass for
    /// the free-car counter.
    /// </summary>
    private int CarCount;

    public Gradient gradient;

    /// <summary>
    /// Car ids placed into contract slots, in the order they were added. OnClick_RemoveCar removes
    /// from the end, which matches slots filled left to right.
    /// </summary>
    public List<int> ChoiseCars;
    /// <summary>
    /// Ids of FULL rent cars in AutostoreOrder order. The list is parallel to Selector.CarSprites,
    /// so the same index gives a car and its icon.
    /// </summary>
    public List<int> AllCars;

    /// <summary>
    /// Stars of each entry in ChoiseCars at the same index. CalculateRating rebuilds it, and it is
    /// sent with the car ids when a contract starts.
    /// </summary>
    public List<float> ChoiseRating;
    /// <summary>
    /// Index passed to Controller.TimeQuest and OnClick_Contract; within this class it is only
    /// reset to 0, in OnDisable.
    /// </summary>
    public int ContractIndex;
    /// <summary>
    /// Id of the quest being shown, set by UpdateBriefing. CurrentQuest looks the quest up by it,
    /// and the switch and skip requests send it.
    /// </summary>
    public int ContractID;

    /// <summary>
    /// Sum of stars of the chosen cars; it is the numerator of the chance in CalculatePercent.
    /// </summary>
    public float ChoiseAllRating;
    public FarmController Controller;
    public Coroutine UIRoutine;
    public Image ColorChance;

    public Selector Selector;

    /// <summary>
    /// Number of slots the quest requires (CarsForContract). It limits adds and hides extra slot
    /// buttons, and Start is enabled only when CarCapacity equals it.
    /// </summary>
    public int lengthChoiseCar;
    /// <summary>
    /// Number of slots filled so far, which is also the index of the next free slot.
    /// </summary>
    public int CarCapacity;
    [SerializeField] private Sprite DefaultSprite;

    [HideInInspector]
    public bool IsSwitch, IsStart, IsSkip;

    /// <summary>
    /// Whether the player's contract fuel covers the quest's fuel cost. It is computed only for
    /// Available quests in UpdateBriefing and is required to enable Start.
    /// </summary>
    public bool IsFuelCount;

    #region Properties

    /// <summary>
    /// Searches the user's contracts in order for ContractID and returns null when none matches. It
    /// is evaluated on every access, so it reflects the latest data ContractManager stored.
    /// </summary>
    public ContractQuest CurrentQuest
    {
        get
        {
            Debug.Log("ContractID = " + ContractID);
            foreach (ContractQuest contract in ContractManager.Instance.ContractData.UserData.Contracts)
            {
                if (contract.Id == ContractID)
                {
                    return contract;
                }

            }

            return null;
        }

    }

    #endregion


    #region MainLogic

    /// <summary>
    /// Rebuilds the carousel source each time the panel opens. It picks one of ten briefing texts,
    /// then keeps only cars whose rent type is FULL, loading each icon by the car's NameId so
    /// AllCars and CarSprites stay index-aligned.
    /// </summary>
    private void OnEnable()
    {
        AllCars = new List<int>();
        Selector.CarSprites = new List<Sprite>();

        // Random.Range with int arguments excludes the upper bound, so this picks a value from 1
        // to 10.
        int randomBriefing = Random.Range(1, 11);
        Selector.BriefingText.text = Localizator.Get($"contract_briefing{randomBriefing}");
        Selector.Contract_ID.text = Localizator.Get($"contract_id{randomBriefing}");

        foreach (int key in GameData.Instance.GameDataBase.AutostoreOrder)
        {
            if (ProfileData.Instance.PlayerData.GetCarById(key).RentType == RentType.FULL)
            {
                AllCars.Add(key);
                Selector.CarSprites.Add(Resources.Load<Sprite>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(key).NameId));
            }

        }

        UpdateSelectors();
    }

    /// <summary>
    /// Clears the car list and the slot selection so the panel opens empty next time. lengthViewCar
    /// is not reset here, so the carousel position carries over.
    /// </summary>
    private void OnDisable()
    {
        AllCars = new List<int>();
        ContractIndex = 0;
        Default();
    }

    /// <summary>
    /// Empties the selection and returns every slot to the default sprite, white and
    /// non-interactable, with its rating hidden. CalculateRating then writes 0 to the rating text.
    /// </summary>
    private void Default()
    {
        ChoiseCars = new List<int>();
        ChoiseRating = new List<float>();
        ChoiseAllRating = 0;
        CarCapacity = 0;

        foreach (Image car in Selector.ChoiseCarImages)
        {
            car.transform.parent.GetComponent<Image>().color = Color.white;
            car.transform.parent.GetComponent<Button>().interactable = false;
            car.sprite = DefaultSprite;
        }

        foreach(Text rating in Selector.ChooseCarRatings)
            rating.transform.parent.gameObject.SetActive(false);

        CalculateRating();
    }

    /// <summary>
    /// Redraws the whole panel from current state: Start availability, which slot buttons exist,
    /// the three carousel cards and their status, and then the quest texts through UpdateText.
    /// </summary>
    private void UpdateSelectors()
    {
        int countSprites = Selector.CarSprites.Count;

        // Start needs every slot filled and enough fuel; for example, 2 slots with CarCapacity 1
        // keeps it disabled.
        Selector.StartButton.interactable = CarCapacity == lengthChoiseCar && IsFuelCount;

        Selector.StartPrice.color = Selector.StartText.color = Selector.StartButton.interactable ? Color.white : Color.gray;

        for (int i = 0; i < Selector.ChoiseCarButtons.Count; i++)
        {
            if (i < lengthChoiseCar)
                Selector.ChoiseCarButtons[i].gameObject.SetActive(true);
            else
                Selector.ChoiseCarButtons[i].gameObject.SetActive(false);
        }

        // Card k shows AllCars[lengthViewCar - 2 + k]. length is the number of cards drawn less
        // one: with fewer than 3 sprites only the first countSprites cards are drawn.
        int length = Math.Min(countSprites, 3) - 1;

        // j runs from 2 down to 2 - length while k counts up. With lengthViewCar 4 and three
        // sprites, cards 0, 1 and 2 show AllCars[2], [3] and [4].
        for (int j = 2, k = 0; j >= 2 - length; j--, k++)
        {
            Selector.AllCarImages[k].sprite = Selector.CarSprites[lengthViewCar - j];
            Selector.AllCarsRatings[k].text = ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(AllCars[lengthViewCar - j])].Stars.ToString();
            Selector.AllCarsRatings[k].transform.parent.gameObject.SetActive(true);
            Debug.Log(AllCars[lengthViewCar - j]);

            // The count does not depend on the card, so each pass of the loop yields the same
            // value.
            CarCount = 0;
            foreach (var item in ProfileData.Instance.PlayerData.CarsFixed)
            {
                if (item.Value.IsPurchased == true && item.Value.IsContract == false)
                    CarCount = CarCount + 1;
            }
            Debug.Log(CarCount + " кол - во машин");

            // Card state is checked in this order: already in a slot (blue, locked), already in
            // another contract (red, locked), too few free cars left (red, locked), otherwise
            // selectable. Attention is overwritten for each card, so the last card drawn decides
            // its text.
            if (ChoiseCars.Contains(AllCars[lengthViewCar - j]))
            {
                Selector.AllCarImages[k].transform.parent.GetComponent<Button>().interactable = false;
                Selector.AllCarTexts[k].text = Localizator.Get("contract_car_choise");
                Selector.Attention.text = Localizator.Get("contract_attention1");
                Selector.AllCarImages[k].transform.parent.GetComponent<Image>().color = ColorConverter.HexToColor("008FFF");
            }
            else
            {
                if (ProfileData.Instance.GetRentData(AllCars[lengthViewCar - j]).IsContract)
                {
                    Selector.AllCarImages[k].transform.parent.GetComponent<Image>().color = Color.red;
                    Selector.AllCarImages[k].transform.parent.GetComponent<Button>().interactable = false;
                    Selector.AllCarTexts[k].text = Localizator.Get("contract_car_in_progress");
                    Selector.Attention.text = Localizator.Get("contract_attention1");
                }
                else
                {
                    // Locks the card when at most one free car would remain outside the slots.
                    // With 3 free cars and 2 chosen, 3 - 2 = 1, so unchosen cards lock and show
                    // the last-car warning.
                    if ((CarCount - CarCapacity) <= 1)
                    {
                        Selector.AllCarImages[k].transform.parent.GetComponent<Image>().color = Color.red;
                        Selector.AllCarImages[k].transform.parent.GetComponent<Button>().interactable = false;
                        Selector.Attention.text = Localizator.Get("contract_attention2");
                        Selector.AllCarTexts[k].text = Localizator.Get("contract_car_last");
                    }
                    else
                    {
                        Selector.AllCarImages[k].transform.parent.GetComponent<Image>().color = Color.white;
                        Selector.AllCarImages[k].transform.parent.GetComponent<Button>().interactable = true;
                        Selector.AllCarTexts[k].text = string.Empty;
                        Selector.Attention.text = Localizator.Get("contract_attention1");
                    }
                }
            }

        }

        UpdateText(CurrentQuest);
    }
    #endregion

    #region BuildAndStart

    /// <summary>
    /// Shifts the carousel by one car. "next" moves only while lengthViewCar is below the last
    /// index of AllCars, and "prev" only while it is above 2; any other string does nothing.
    /// </summary>
    public void OnClick_Arrow(string type)
    {
        switch (type)
        {
            case "next":
                if (AllCars.Count - 1 > lengthViewCar)
                {
                    lengthViewCar++;
                    UpdateSelectors();
                }

                break;
            case "prev":
                if (lengthViewCar > 2)
                {
                    lengthViewCar--;
                    UpdateSelectors();
                }

                break;
        }
    }


    /// <summary>
    /// num is the card's offset back from lengthViewCar, so card k passes 2 - k. The car is added
    /// only while a slot is free and the index is in range. It fills slot CarCapacity before
    /// CarCapacity is incremented.
    /// </summary>
    public void OnClickAddCar(int num)
    {
        if (CarCapacity < lengthChoiseCar && lengthViewCar - num < AllCars.Count)
        {

            ChoiseCars.Add(AllCars[lengthViewCar - num]);
            // Runs after the Add so the new car's stars are included in the total.
            CalculateRating();

            Selector.ChoiseCarImages[CarCapacity].sprite = Selector.CarSprites[lengthViewCar - num];
            Selector.ChooseCarRatings[CarCapacity].transform.parent.gameObject.SetActive(true);
            Selector.ChooseCarRatings[CarCapacity].text = ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(AllCars[lengthViewCar - num])].Stars.ToString();
            Selector.ChoiseCarImages[CarCapacity].transform.parent.GetComponent<Image>().color = ColorConverter.HexToColor("008FFF");
            Selector.ChoiseCarImages[CarCapacity].transform.parent.GetComponent<Button>().interactable = true;

            CarCapacity++;
            UpdateSelectors();
        }
    }

    /// <summary>
    /// Undoes the most recent add. The last id leaves ChoiseCars, and the slot at the decremented
    /// CarCapacity is reset to default, so slots empty from the right.
    /// </summary>
    public void OnClick_RemoveCar()
    {
        ChoiseCars.RemoveAt(ChoiseCars.Count - 1);
        CarCapacity--;
        CalculateRating();

        Selector.ChoiseCarImages[CarCapacity].sprite = DefaultSprite;
        Selector.ChooseCarRatings[CarCapacity].text = string.Empty;
        Selector.ChooseCarRatings[CarCapacity].transform.parent.gameObject.SetActive(false);
        Selector.ChoiseCarImages[CarCapacity].transform.parent.GetComponent<Image>().color = Color.white;
        Selector.ChoiseCarImages[CarCapacity].transform.parent.GetComponent<Button>().interactable = false;
        UpdateSelectors();
    }

    /// <summary>
    /// Rebuilds ChoiseRating from ChoiseCars and sums the stars. For example, cars with 3 and 4.5
    /// stars give 7.5, shown with at most two decimals.
    /// </summary>
    private void CalculateRating()
    {
        float ChoiseRat = 0;
        ChoiseRating = new List<float>();

        foreach (int car in ChoiseCars)
        {
            ChoiseRating.Add(ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(car)].Stars);
            ChoiseRat = ChoiseRat + ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(car)].Stars;
        }

        ChoiseAllRating = ChoiseRat;
        Selector.ChoiseRatingText.text = $"{ChoiseRat:0.##}";
    }
    #endregion

    #region UpdateUI

    public string FormattedTime(int seconds)
    {

        TimeSpan t = TimeSpan.FromSeconds(seconds);
        // TotalHours is a double, so it is truncated before formatting: 5400 seconds shows as
        // 01:30:00.
        return $"{(int)t.TotalHours:00}:{t.Minutes:00}:{t.Seconds:00}";

    }

    /// <summary>
    /// Uses the same layout as the seconds overload. Hours are not wrapped at 24, so a 26-hour span
    /// shows 26 in the hours field.
    /// </summary>
    public string FormattedTime(TimeSpan span)
    {
        return $"{(int)span.TotalHours:00}:{span.Minutes:00}:{span.Seconds:00}";
    }

    /// <summary>
    /// Fills the briefing texts from the quest and the player's profile. It only writes UI text,
    /// apart from the ColorChance tint set through CalculatePercent.
    /// </summary>
    public void UpdateText(ContractQuest quest)
    {
        Selector.FuelText.text = ProfileData.Instance.PlayerData.ContractFuel.ToString();

        Selector.StartPrice.text = quest.ContractFuel.ToString();

        Selector.ContractTimeText.text = FormattedTime(quest.TimeToComplete);
        Selector.ConditionRatingText.text = quest.TargetRating.ToString();

        Selector.CurrentCarsCounterText.text = string.Format(Localizator.Get("contract_cars_to_contract") + " {0}/{1}", CarCapacity, quest.CarsForContract);
        // Shows free cars outside the slots against all FULL cars. For example, CarCount 5 with 2
        // chosen out of 6 cars gives 3/6.
        Selector.AllCarsCounterText.text = string.Format(Localizator.Get("contract_all_cars") + " {0}/{1}", CarCount - CarCapacity, AllCars.Count);

        Selector.RewardText.text = quest.Reward.Value.ToString();

        Selector.ChoiseRatingText.text = ChoiseAllRating.ToString();
        Selector.ChanceText.text = string.Format(Localizator.Get("contract_chanse")+"%", CalculatePercent(quest));

        Selector.SwitchText.text = Localizator.Get("contract_switch");
        Selector.SkipText.text = Localizator.Get("contracts_skip");

        Selector.SkipPrice.text = quest.PriceToSkip.PriceCount.ToString();
    }

    /// <summary>
    /// Loads a quest into the panel. It sets the slot count and ContractID, configures the view by
    /// state, then redraws and restarts the timer coroutine. Listeners are removed before new ones
    /// are added, so repeated calls do not stack handlers.
    /// </summary>
    public void UpdateBriefing(ContractQuest quest)
    {

        lengthChoiseCar = quest.CarsForContract;
        Debug.Log("UpdateBriefing");
        ContractID = quest.Id;

        switch (quest._state)
        {
            case ContractState.Available:
                Debug.Log("Available");
                Selector.IsProgress = false;
                // Fuel is checked only here, so a change in fuel affects Start only after the next
                // UpdateBriefing.
                IsFuelCount = ProfileData.Instance.PlayerData.ContractFuel >= quest.ContractFuel;

                Selector.StartButton.onClick.RemoveAllListeners();
                Selector.StartButton.onClick.AddListener(() =>
                {
                    OnClick_StartContract();
                });

                Selector.SwitchCoin.sprite = ContractManager.Instance.ContractData.PriceToSwitch.MoneyIcon();

                Selector.SwitchButton.onClick.RemoveAllListeners();
                Selector.SwitchButton.onClick.AddListener(() =>
                {
                    // Switching goes through PurchasePanel, which receives OnClick_SwitchContract
                    // as its callback.
                    PurchasePanel.Show(OnClick_SwitchContract);
                });

                break;

            case ContractState.InProgress:
                Debug.Log("InProgress");
                Selector.IsProgress = true;
                // For a running contract, the selection is restored from the profile's saved car
                // ids. They are keyed by the quest Id as a string, the same key onStartContract
                // writes.
                ChoiseCars = new List<int>();

                Dictionary<string, int[]> inProgressCars = ProfileData.Instance.PlayerData.ContractInProgressCars;
                if (inProgressCars.ContainsKey(quest.Id.ToString()))
                {
                    for (int i = 0; i < inProgressCars[quest.Id.ToString()].Length; i++)
                    {
                        ChoiseCars.Add(inProgressCars[quest.Id.ToString()][i]);
                    }
                }
                float rating = 0;
                // Slot images come from the quest's own car ids rather than from ChoiseCars. The
                // rating total sums those cars' stars from CarsFixed.
                if (quest._carsIds != null)
                {

                    for (int i = 0; i < quest._carsIds.Length; i++)
                    {
                        Debug.Log(quest._carsIds[i] + "loaded_carId");
                        Selector.ChoiseCarImages[i].transform.parent.GetComponent<Image>().color = ColorConverter.HexToColor("008FFF");
                        Selector.ChoiseCarImages[i].sprite = Resources.Load<Sprite>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(quest._carsIds[i]).NameId);
                        Selector.ChooseCarRatings[i].transform.parent.gameObject.SetActive(true);
                        Selector.ChooseCarRatings[i].text = GameData.Instance.GameDataBase.GetCarById(quest._carsIds[i]).Stars.ToString();
                        rating = rating + ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(quest._carsIds[i])].Stars;
                    }
                }
                ChoiseAllRating = rating;
                // Skip is enabled only when the player can pay its price.
                Selector.SkipButton.interactable = ProfileData.Instance.PlayerData.CheckMoney(quest.PriceToSkip);
                Selector.SkipCoin.sprite = quest.PriceToSkip.MoneyIcon();
                Selector.SkipButton.onClick.RemoveAllListeners();
                Selector.SkipButton.onClick.AddListener(() =>
                {
                    PurchasePanel.Show(OnClick_SkipContract);
                });
                break;
            case ContractState.Completed:
                gameObject.SetActive(false);
                break;
        }

        UpdateSelectors();
        UpdateText(quest);
        // Stops the previous timer before starting one for this quest, so only one coroutine
        // updates the texts.
        if(!(UIRoutine is null))
        {
            StopCoroutine(UIRoutine);
        }
        UIRoutine = StartCoroutine(BrifiengUpdateTimes(quest));
    }

    /// <summary>
    /// Chance is the chosen rating over the target rating, rounded and capped at 100, and
    /// ColorChance is tinted from the gradient at that fraction. For example, 7.5 stars against a
    /// target of 10 gives 75 and gradient point 0.75.
    /// </summary>
    public int CalculatePercent(ContractQuest quest)
    {
        int percent = Mathf.RoundToInt((100 * ChoiseAllRating) / quest.TargetRating);
        float gradienPoint = ((percent > 100 ? 100.0f : percent) / 100.0f);
        ColorChance.color = gradient.Evaluate(gradienPoint);
        return percent > 100 ? 100 : percent;
    }

    #endregion

    #region Messages, that recieved from Manager

    //Открытие контракта
    #region StartContract

    public void OnClick_StartContract()
    {
        // Sends the quest Id, the chosen car ids and their stars, which stay index-aligned;
        // onStartContract receives the reply.
        LoadingOverlay.Show();
        FirebaseController.StartContract(onStartContract, CurrentQuest.Id, ChoiseCars.ToArray(), ChoiseRating.ToArray());
    }

    /// <summary>
    /// On success it marks the chosen FULL cars as in a contract, switches the active car to a free
    /// FULL car, saves the selection under the quest Id and reloads contract data. IsStart then
    /// makes that reload call StartUpdate. On failure only the overlay is hidden.
    /// </summary>
    private void onStartContract(BaseResponse response)
    {
        if (response.Success)
        {
            IsStart = true;

            Debug.Log("Contract started status: " + response.status + " " + response.Success);

            foreach (var carDict in ProfileData.Instance.PlayerData.CarsFixed)
            {
                if (carDict.Value.RentType == RentType.FULL)
                {
                    foreach (var car in ChoiseCars)
                    {
                        if (carDict.Value.carId == car)
                        {
                            carDict.Value.IsContract = true;
                        }
                    }
                }
            }

            // Only the first free FULL car found is used, because of the break.
            foreach (var carDict in ProfileData.Instance.PlayerData.CarsFixed)
            {
                if (carDict.Value.RentType == RentType.FULL)
                {
                    if (carDict.Value.IsContract == false)
                    {
                        GameManager.Instance.CurrentSpawnCarPrefab = GameManager.Instance.LoadedCar(carDict.Value.Id, carDict.Value.carId);
                        GameManager.Instance.SwitchCar(GameManager.Instance.CurrentCar.CarId, carDict.Value.carId);
                        
                        break;
                    }
                }
            }

            // The dictionary may be null in the profile, so it is created before the add.
            if (ProfileData.Instance.PlayerData.ContractInProgressCars == null)
            {
                ProfileData.Instance.PlayerData.ContractInProgressCars = new Dictionary<string, int[]>();
            }
            
            ProfileData.Instance.PlayerData.ContractInProgressCars.Add(CurrentQuest.Id.ToString(), ChoiseCars.ToArray());
            FirebaseController.GetContractsData(ContractManager.Instance.GlobalData);
        }
        else LoadingOverlay.Hide();

    }

    /// <summary>
    /// Runs after contract data reloads. It charges the contract fuel, reopens the contract view
    /// and clears IsStart so later reloads do not repeat it.
    /// </summary>
    public void StartUpdate()
    {
        LoadingOverlay.Hide();
        GameManager.Instance.Purchase(CurrentQuest.ContractFuel, MoneyType.ContractFuel, MoneySource.Unknown);
        Controller.OnClick_Contract(ContractManager.Instance.ContractData, ContractIndex);
        IsStart = false;
    }
    #endregion


    //Обновление контракта

    #region SwitchContract

    public void OnClick_SwitchContract()
    {
        // The switch request is sent only when CheckMoney passes for the switch price.
        if (GameManager.Instance.CheckMoney(ContractManager.Instance.ContractData.PriceToSwitch.PriceCount, ContractManager.Instance.ContractData.PriceToSwitch.MoneyType, true))
        {
            LoadingOverlay.Show();
            FirebaseController.SwitchContract(SwitchResponse, ContractID);
        }

    }

    /// <summary>
    /// On success it sets IsSwitch, clears the selection and reloads contract data, so
    /// ContractManager runs SwitchUpdate.
    /// </summary>
    void SwitchResponse(SwitchContractResponse response)
    {
        if (response.Success)
        {
            IsSwitch = true;

            Debug.Log(response.status);
            Default();
            FirebaseController.GetContractsData(ContractManager.Instance.GlobalData);
        }
        else LoadingOverlay.Hide();

    }

    /// <summary>
    /// Charges the switch price after the new data has arrived, reopens the contract view, picks a
    /// new briefing text and clears IsSwitch.
    /// </summary>
    public void SwitchUpdate()
    {
        LoadingOverlay.Hide();
        GameManager.Instance.Purchase(ContractManager.Instance.ContractData.PriceToSwitch.PriceCount, ContractManager.Instance.ContractData.PriceToSwitch.MoneyType, MoneySource.Unknown);
        Controller.OnClick_Contract(ContractManager.Instance.ContractData, ContractIndex);

        int randomBriefing = Random.Range(1, 11);
        Selector.BriefingText.text = Localizator.Get($"contract_briefing{randomBriefing}");
        Selector.Contract_ID.text = Localizator.Get($"contract_id{randomBriefing}");

        IsSwitch = false;
    }

    #endregion


    #region SkipContract

    public void OnClick_SkipContract()
    {
        // The skip request for ContractID is sent only when CheckMoney passes for the skip price.
        if (GameManager.Instance.CheckMoney(CurrentQuest.PriceToSkip.PriceCount,CurrentQuest.PriceToSkip.MoneyType, true))
        {
            LoadingOverlay.Show();
            FirebaseController.SkipContract(SkipResponse, ContractID);
        }

    }

    /// <summary>
    /// On success it sets IsSkip and reloads data so that SkipUpdate runs.
    /// </summary>
    void SkipResponse(BaseResponse response)
    {
        if (response.Success)
        {
            IsSkip = true;
            FirebaseController.GetContractsData(ContractManager.Instance.GlobalData);
        }
        else LoadingOverlay.Hide();
    }

    /// <summary>
    /// Closes the panel, then charges the skip price read from CurrentQuest, which by now comes
    /// from the reloaded data.
    /// </summary>
    public void SkipUpdate()
    {
        gameObject.SetActive(false);

        LoadingOverlay.Hide();

        GameManager.Instance.Purchase(CurrentQuest.PriceToSkip.PriceCount, CurrentQuest.PriceToSkip.MoneyType, MoneySource.Unknown);

        Debug.Log("Skip: ThisStateQuest = " + CurrentQuest._state);

        LoadingOverlay.Hide();

        IsSkip = false;
    }

    #endregion

    #endregion

    #region RefreshTime

    /// <summary>
    /// Refreshes the timer and chance every 0.3 seconds while the component is enabled. The state
    /// is read once, so a quest that changes state keeps its old loop until UpdateBriefing restarts
    /// it. Other states end at once.
    /// </summary>
    IEnumerator BrifiengUpdateTimes(ContractQuest quest)
    {
        switch (quest._state)
        {
            case ContractState.Available:
                while (this.enabled)
                {
                    yield return new WaitForSeconds(0.3f);
                    Selector.TimeInAvailable.text = string.Format(Localizator.Get("contract_time_remaining") + " " + FormattedTime(Controller.TimeQuest[ContractIndex]));
                    Selector.ChanceText.text = string.Format(Localizator.Get("contract_chanse")+"%", CalculatePercent(quest));
                }
                break;
            case ContractState.InProgress:
                while (this.enabled)
                {
                    yield return new WaitForSeconds(0.3f);
                    // While a contract is in progress, the available-time line is cleared and the
                    // countdown goes to the progress text.
                    Selector.TimeInAvailable.text = string.Empty;
                    Selector.TimeInProgress.text = FormattedTime(Controller.TimeQuest[ContractIndex]);
                    Selector.ChanceText.text = string.Format(Localizator.Get("contract_chanse")+"%", CalculatePercent(quest));
                }
                break;
        }

    }

    #endregion

}

/// <summary>
/// Groups the UI references assigned in the Inspector. CarSprites is filled at runtime by OnEnable
/// in step with AllCars.
/// </summary>
[Serializable]
public class Selector
{

    public List<Sprite> CarSprites;
    public List<Image> ChoiseCarImages;
    public List<Image> AllCarImages;

    public List<Text> ChooseCarRatings;
    public List<Text> AllCarTexts;
    public List<Text> AllCarsRatings;

    public List<Button> ChoiseCarButtons;
    public List<Button> AllCarButtons;

    public Text ChoiseRatingText;
    public Text BriefingText;
    public Text FuelText;
    public Text CurrentRatingText;
    public Text RewardText;
    public Text ChanceText;
    public Text Attention;

    public Text SwitchPrice;
    public Text StartPrice;
    public Text SkipPrice;

    public Text SwitchText;
    public Text StartText;
    public Text SkipText;

    public Image SwitchCoin;
    public Image StartCoin;
    public Image SkipCoin;

    public GameObject TextCurrentCars;
    public GameObject TextAllCars;

    public GameObject DownBar;
    public GameObject ProgressBar;

    public Text TimeInAvailable;
    public Text TimeInProgress;
    public Text ContractTimeText;
    public Text ConditionRatingText;
    public Text CurrentCarsCounterText;
    public Text AllCarsCounterText;

    public Text Contract_ID;
    public Text CompletePersent;

    public Button SwitchButton;
    public Button SkipButton;
    public Button StartButton;

    /// <summary>
    /// Write-only switch between the two layouts. True hides the choose-and-start controls and
    /// shows the progress bar and Skip; false does the reverse.
    /// </summary>
    public bool IsProgress
    {
        set
        {
            if (value == true)
            {
                DownBar.SetActive(false);
                TextAllCars.SetActive(false);
                TextCurrentCars.SetActive(false);
                StartButton.gameObject.SetActive(false);
                SwitchButton.gameObject.SetActive(false);
                ProgressBar.SetActive(true);
                SkipButton.gameObject.SetActive(true);
            }
            else
            {
                DownBar.SetActive(true);
                TextAllCars.SetActive(true);
                TextCurrentCars.SetActive(true);
                StartButton.gameObject.SetActive(true);
                SwitchButton.gameObject.SetActive(true);

                ProgressBar.SetActive(false);
                SkipButton.gameObject.SetActive(false);
            }
        }
    }
}
