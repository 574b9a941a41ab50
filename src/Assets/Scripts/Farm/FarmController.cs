/*
 * Runs the farm contract board. OnEnable shows a loading overlay, requests contract data from
 * Firebase and starts a 10-second timeout. Initialize builds the board from the data: each
 * contract gets a quest card in a child slot of DummyQuests, and a coroutine counts down its
 * remaining time. Completed contracts are sent to Firebase for removal, and TakeContractReward
 * then grants their rewards and shows them through Queue. Clicking a card runs BriefingInitialize,
 * which configures CarSelector and opens the briefing panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Farm.Code;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TimeSpan = System.TimeSpan;

namespace Farm.Code
{
    /// <summary>
    /// Briefing panel references assigned in the Inspector. In this class only Panel and the three
    /// images are touched; the rest are left to other code.
    /// </summary>
    [Serializable]
    public class PanelBriefing
    {
        public GameObject Panel;
        public Button Back;

        public Text TimeRemaining;
        public Text FuelCount;
        public Text MissionText;
        public Text BriefingText;
        public Text MissionTimeRemaining;
        public Text RatingGoalText;
        public Text CurrentRatingText;
        public Text Text_caurrent_cars_to_contract;
        public Text Text_all_cars;
        public Text Reward_text;
        public Text Reward_chance;
        public Text Switch_Contract;
        public Text OffColdown;
        public Text NeedFuelCount;
        public Image RewardImage;
        public Image DetailImage;
        public Image CarImage;
    }
    
    public class FarmController : MonoBehaviour
    {
        /// <summary>
        /// Set in OnEnable, so it points to the most recently enabled board.
        /// </summary>
        public static FarmController Instance;
        
        /// <summary>
        /// Sizes only DummyQuestID.
        /// </summary>
        private const int MaxContractCount = 5;
        private const int SwitchPrice = 300;
        /// <summary>
        /// Ids[i] is the Id of contract i in filtered order; it is rebuilt on every Initialize.
        /// </summary>
        public int[] Ids;
        
        /// <summary>
        /// Each child of this transform is a card slot; the numbers in BusyIds are child indices of
        /// it.
        /// </summary>
        public Transform DummyQuests;
        /// <summary>
        /// Parallel to the filtered contracts; the entry of a completed contract stays null because
        /// no card is spawned for it.
        /// </summary>
        public FarmQuest[] Quests;
        
        private int[] DummyQuestID = new int[MaxContractCount];
        
        private ContractsGlobalData ContractsData;
        public MenuMaskTransformer MaskTransformer;
        public PanelBriefing PanelBriefing;

        /// <summary>
        /// One countdown per quest. Initialize and OnDisable stop all of them before the arrays
        /// they read are replaced or the object goes inactive.
        /// </summary>
        private Coroutine[] TimeRoutine;
        public List<int> BusyIds;
        private int currentContractCounter;
        private long NextQuestTime;
        private long NextChainTime;
        private List<long> InProgressQuestTime;
        private bool IsBriefingOpen;
        public ContractCarSelector CarSelector;
        
        /// <summary>
        /// Нет ли интернета (до запуска ассета) <br/>
        /// NoInternetNeeded - true - если нужен
        /// </summary>
        public static bool NoInternetNeeded;
        /// <summary>
        /// Filled by Initialize and consumed by TakeContractReward, which sets it back to null.
        /// </summary>
        private List<ContractQuest> CompletedQuests;
        
        private DataFromFirebase tempData;

        /// <summary>
        /// Remaining time per quest. TimeCoroutine decrements it once a second.
        /// </summary>
        public TimeSpan[] TimeQuest;
        
        private void OnEnable ()
        {
            LoadingOverlay.Show();
            Instance = this;
            // Set before the data request so the timeout finds it true unless other code clears it
            // within 10 seconds.
            NoInternetNeeded = true;
            FirebaseController.GetContractsData(ContractManager.Instance.GlobalData);
            StartCoroutine(waitForInternetTimeout());
        }

        /// <summary>
        /// Таймаут на загрузку интернета
        /// </summary>
        IEnumerator waitForInternetTimeout() {
            // If the flag is still set after 10 seconds, the board reports that internet is
            // required. It then navigates back and destroys itself.
            yield return new WaitForSeconds(10);
            if (!NoInternetNeeded) {
                yield break;
            }
            LoadingOverlay.Hide();
            ErrorPanel.Show(ErrorType.InternetIsRequired);
            UIPanelController.Instance.Back.onClick.Invoke();
            Destroy(gameObject);
        }

        public void OnClick_Contract(ContractsGlobalData data, int id)
        {
            // BriefingInitialize waits 0.3 s before opening the panel. StartCoroutine returns at
            // that first yield, so the overlay is hidden before the briefing appears.
            StartCoroutine(BriefingInitialize(data, id));
            LoadingOverlay.Hide();
        }

        private void OnDisable()
        {
            FirebaseController.GetContractsData(ContractManager.Instance.GlobalData);

            // Stops the countdowns so they no longer write to the cards while the board is
            // disabled.
            if (TimeRoutine != null)
            {
                foreach (var routine in TimeRoutine)
                    if (routine != null) StopCoroutine(routine);
            }
        }

        private bool ApproveCondition(ContractCondition condition)
        {
            return true;
        }

        /// <summary>
        /// Callback of RemoveCompletedContracts. On a null or failed response nothing is granted
        /// and CompletedQuests stays as it is. On success, won rewards are taken and shown as wins,
        /// and lost ones are only shown. Each contract's cars then have IsContract cleared and its
        /// in-progress entry removed; the key is the quest Id as a string.
        /// </summary>
        private void TakeContractReward(BaseResponse response)
        {
            if (response != null && response.Success)
            {
                List<Reward> winRewards = new List<Reward>();
                List<Reward> loseRewards = new List<Reward>();
                
                foreach (var quest in CompletedQuests)
                {
                    if (quest.Won)
                    {
                        quest.Reward.TakeReward(MoneySource.Unknown);
                        winRewards.Add(quest.Reward);
                    }
                    else
                    {
                        loseRewards.Add(quest.Reward);
                    }

                    if (ProfileData.Instance.PlayerData.ContractInProgressCars.ContainsKey(quest.Id.ToString()))
                    {
                        foreach (var carId in ProfileData.Instance.PlayerData.ContractInProgressCars[quest.Id.ToString()])
                        {
                            ProfileData.Instance.PlayerData.CarsFixed[DataBase.PlayerData.GetCarKey(carId)].IsContract = false;
                        }
                    }

                    ProfileData.Instance.PlayerData.ContractInProgressCars.Remove(quest.Id.ToString());
                }

                // The lists are copied to arrays here, so clearing CompletedQuests next does not
                // affect the queued display.
                StartCoroutine(Queue(winRewards.ToArray(), loseRewards.ToArray()));
                CompletedQuests = null;
            }
        }

        /// <summary>
        /// Shows rewards one at a time, waiting frame by frame while the panel is up. For example,
        /// 2 wins and 1 loss show three panels: win, win, loss.
        /// </summary>
        public IEnumerator Queue(Reward[] winRewards, Reward[] loseRewards)
        {
            for (int i = 0; i < winRewards.Length; i++)
            {
                RewardPanel.Show(winRewards[i], true, 1);
                while (RewardPanel.Instance.IsShow)
                {
                    yield return null;
                }
            }
            
            for (int i = 0; i < loseRewards.Length; i++)
            {
                RewardPanel.Show(loseRewards[i], false, 1);
                while (RewardPanel.Instance.IsShow)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Keeps the contracts that pass ApproveCondition, in their original order. Initialize and
        /// BriefingInitialize filter the same data this way, so a card's index selects the same
        /// contract in both.
        /// </summary>
        public ContractQuest[] Contracts(ContractQuest[] NoAproovedContracts)
        {
            List<ContractQuest> Contracts = new List<ContractQuest>();
            for (int i = 0; i < NoAproovedContracts.Length; i++)
            {
                if (ApproveCondition(NoAproovedContracts[i].ContractCondition))
                {
                    Contracts.Add(NoAproovedContracts[i]);
                }
            }

            return Contracts.ToArray();
        }
        
        /// <summary>
        /// Builds the board from fresh data; a null data does nothing. Slot i of BusyIds belongs to
        /// contract i; the list is a copy of the profile's and is saved back to it at the end,
        /// without the slots of completed contracts.
        /// </summary>
        public void Initialize(ContractsGlobalData data)
        {
            if (data == null) return;
            ContractManager.Instance.ContractData = data;
            Ids = new int[data.UserData.Contracts.Length];
            List<int> IDsToRemove = new List<int>();
            List<int> FreedSlots = new List<int>();
            CompletedQuests = new List<ContractQuest>();
            if (ProfileData.Instance.PlayerData.ContractBusyIds == null)
            {
                BusyIds = new List<int>();
            }
            else
            {
                BusyIds = new List<int>(ProfileData.Instance.PlayerData.ContractBusyIds);

            }

            StartCoroutine(MaskTransformer.AnimEnable());

            ContractQuest[] Contracts = this.Contracts(data.UserData.Contracts);
            
            Quests = new FarmQuest[Contracts.Length];
            // Old countdowns must stop before TimeQuest and Quests are replaced; otherwise they
            // would keep decrementing entries of the new arrays.
            TimeQuest = new TimeSpan[Quests.Length];
            if (TimeRoutine != null)
            {
                foreach (var routine in TimeRoutine)
                    if (routine != null) StopCoroutine(routine);
            }

            TimeRoutine = new Coroutine[Quests.Length];
            for (int i = 0; i < Quests.Length; i++)
            {
                // A slot is added only while the list is shorter than the contract count. With 3
                // contracts and a saved list of [4], i=0 and i=1 each add a random free slot, and
                // i=2 adds none. DummyQuests must have more children than the list holds, or the
                // retry loop never ends.
                if (Quests.Length > BusyIds.Count)
                {
                    int idQuest = Random.Range(0, DummyQuests.childCount);
                    while (BusyIds.Contains(idQuest))
                    {
                        idQuest = Random.Range(0, DummyQuests.childCount);
                    }
                    BusyIds.Add(idQuest);
                }
                // Clears whatever the slot held from an earlier build. Destroy takes effect at the
                // end of the frame.
                for(int j = 0; j < DummyQuests.GetChild(BusyIds[i]).childCount; j++)
                {
                    Destroy(DummyQuests.GetChild(BusyIds[i]).GetChild(j).gameObject);
                }

                if (Contracts[i]._state != ContractState.Completed)
                {
                    // Passing false parents the card without keeping its world position, so it
                    // takes the slot's local layout.
                    Quests[i] = Instantiate(Resources.Load<GameObject>("UI/Quest[Farm]"), DummyQuests.GetChild(BusyIds[i]),
                        false).GetComponent<FarmQuest>();
                    Quests[i]._quest.PriceText.text = Contracts[i].Reward.Value.ToString();

                    // Detail rewards show two icons: index 0 is the detail and index 1 is the car.
                    // Other rewards show a single icon.
                    if (CheckTypeReward(Quests[i]._quest.RewardImage, Quests[i]._quest.DetailImage.gameObject,
                            Contracts[i].Reward))
                    {
                        Quests[i]._quest.DetailImage.sprite = Contracts[i].Reward.GetFullDetailIcons()[0];
                        Quests[i]._quest.CarImage.sprite = Contracts[i].Reward.GetFullDetailIcons()[1];
                    }
                    else
                    {
                        Quests[i]._quest.RewardImage.sprite = Contracts[i].Reward.GetHighQualityIcon();
                    }
                    
                    // The lambda needs a per-iteration copy. Capturing i would give every button
                    // the final value of the loop variable.
                    int contractIndex = i;
                    Quests[i]._quest.ContractButton.onClick.AddListener(() =>
                    {
                        LoadingOverlay.Show();
                        OnClick_Contract(data, contractIndex);
                    });
                    switch (Contracts[i]._state)
                    {
                        case ContractState.Available:
                            Quests[i]._quest.StateText.text = Localizator.Get("contract_available");
                            Debug.Log(Contracts[i]._startTime + "start");
                            // Times are in milliseconds and lifetimes in seconds. For example,
                            // start 1,000,000 with lifetime 3600 ends at 4,600,000; with now at
                            // 2,000,000 that leaves 2600 s (00:43:20). Integer division truncates
                            // partial seconds.
                            long endLifeTime = Contracts[i]._startTime + Contracts[i].ContractLifeTime * 1000;
                            long nowLifeTime = (endLifeTime - data.NowTime) / 1000;

                            TimeQuest[i] = TimeSpan.FromSeconds(nowLifeTime);
                            Debug.Log(TimeQuest[i] + "Life Quest");
                            break;
                        case ContractState.InProgress:
                            
                            Quests[i]._quest.StateText.text = Localizator.Get("contract_in_progress");
                            long endTime = Contracts[i]._launchTime + Contracts[i].TimeToComplete * 1000;
                            
                            long currentTime = (endTime - data.NowTime) / 1000;
                            
                            // Seconds above 59 are normalized, so 3700 gives 01:01:40. An overdue
                            // contract gives a negative span, and its countdown loop never runs.
                            TimeQuest[i] = new TimeSpan(0,0,(int)currentTime);
                            // Only in-progress cards show their time at once. Available cards get
                            // text on the first one-second tick.
                            Quests[i]._quest.TimeText.text = TimeQuest[i].ToString();
                            break;
                    }

                    Quests[i].State = Contracts[i]._state;
                }
                else
                {
                    // A completed contract gets no card. Its slot is recorded as freed, its Id is
                    // queued for removal and the contract is queued for its reward.
                    Debug.Log(BusyIds[i] + " Rmove BusyId");
                    FreedSlots.Add(BusyIds[i]);
                    ProfileData.Instance.PlayerData.ContractBusyIds?.Remove(BusyIds[i]);
                    IDsToRemove.Add(Contracts[i].Id);
                    CompletedQuests.Add(Contracts[i]);
                }
                
                // Started for every index. A completed contract's TimeQuest stays zero, so its
                // coroutine ends without touching the null card.
                TimeRoutine[i] = StartCoroutine(TimeCoroutine(i));
                Ids[i] = Contracts[i].Id;
            }

            if (IDsToRemove.Count > 0)
            {
                FirebaseController.RemoveCompletedContracts(TakeContractReward, IDsToRemove.ToArray());
            }
            // Freed slots are dropped only now, so that BusyIds[i] stays contract i's slot in the loop.
            BusyIds.RemoveAll(FreedSlots.Contains);
            // The list, minus freed slots, becomes the profile's list, and the profile is then
            // serialized.
            ProfileData.Instance.PlayerData.ContractBusyIds = BusyIds;
            JsonManager.Serialize(true);
        }

        /// <summary>
        /// Ticks once a second until the remaining time reaches zero or below; the last tick
        /// displays zero.
        /// </summary>
        public IEnumerator TimeCoroutine(int index)
        {
            TimeSpan ts = TimeSpan.FromSeconds(1);
            while (TimeQuest[index].TotalSeconds > 0)
            {
                yield return new WaitForSeconds(1);
                TimeQuest[index] -= ts;
                Quests[index]._quest.TimeText.text = CarSelector.FormattedTime(TimeQuest[index]);
            }
        }

        /// <summary>
        /// Shows either the detail group or the single reward image. Returns true for Detail
        /// rewards so the caller fills both detail sprites.
        /// </summary>
        private bool CheckTypeReward(Image rewardImage, GameObject detailObject, Reward reward)
        {
            if (reward.Type == GiftType.Detail)
            {
                rewardImage.enabled = false;
                detailObject.SetActive(true);
                return true;
            }
            else
            {
                rewardImage.enabled = true;
                detailObject.SetActive(false);
                return false;
            }
        }
        
        /// <summary>
        /// Whole-number percentage of the target rating, which can exceed 100. For example, a
        /// rating of 45 against a target of 60 gives 75.
        /// </summary>
        public int CalculatePercent(ContractQuest[] quests, int index)
        {
            return Mathf.RoundToInt(100f * CarSelector.ChoiseAllRating / quests[index].TargetRating);
        }

        /// <summary>
        /// Recomputes the filtered contracts from the same data so index matches the clicked card.
        /// It then sets CarSelector's car count, index and Id, fills the reward images and shows
        /// the panel before UpdateBriefing.
        /// </summary>
        public IEnumerator BriefingInitialize(ContractsGlobalData data, int index)
        {
            yield return new WaitForSeconds(0.3f);
            ContractQuest[] Contracts = this.Contracts(data.UserData.Contracts);
            IsBriefingOpen = true;
                CarSelector.lengthChoiseCar = Contracts[index].CarsForContract;
                CarSelector.ContractIndex = index;
                CarSelector.ContractID = Contracts[index].Id;
                if (CheckTypeReward(PanelBriefing.RewardImage, PanelBriefing.DetailImage.gameObject,
                        Contracts[index].Reward))
                {
                    PanelBriefing.DetailImage.sprite = Contracts[index].Reward.GetFullDetailIcons()[0];
                    PanelBriefing.CarImage.sprite = Contracts[index].Reward.GetFullDetailIcons()[1];
                }
                else
                {
                    PanelBriefing.RewardImage.sprite = Contracts[index].Reward.GetHighQualityIcon();
                }

                PanelBriefing.Panel.SetActive(true);
                CarSelector.UpdateBriefing(Contracts[index]);
        }

        public void OnClick_Back()
        {
            // Reuses the shared Back button so navigation follows its configured handler.
            UIPanelController.Instance.Back.onClick.Invoke();
        }
    }
    /// <summary>
    /// Plain container for contract timing and contract data.
    /// </summary>
    public class DataFromFirebase
    {
        public long NextContractTime;
        public long NextDayTime;
        public ContractData[] ContractData;
    }
}
