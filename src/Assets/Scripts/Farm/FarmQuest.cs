/*
 * Quest card component spawned on the farm board. It holds the card's contract state and its
 * UiQuest references, which FarmController writes to directly. UpdateState can also refill the
 * card with localized state text, price, time and reward icon. Complete takes each given reward.
 */
using System;
using Stores;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Farm.Code
{
    public class FarmQuest : MonoBehaviour
    {
        public ContractState State;
        
        public UiQuest _quest;
        
        /// <summary>
        /// The arguments are ignored; it only resets the state to Available.
        /// </summary>
        public void Initialize(params object[] initializeObjects)
        {
            State = ContractState.Available;
        }

        public void UpdateState(ContractState state, Reward reward, TimeSpan time)
        {
            switch (state)
            {
                case ContractState.Available:
                    _quest.StateText.text = Localizator.Get("Contract_state_available");
                    break;
                case ContractState.InProgress:
                    _quest.StateText.text = Localizator.Get("Contract_state_inprogress");
                    break;
                case ContractState.Completed:
                    _quest.StateText.text = Localizator.Get("Contract_state_complete");
                    break;
                default:
                    // Any state outside the three handled ones throws instead of leaving stale
                    // text.
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
            _quest.PriceText.text = reward.Value.ToString();
            _quest.TimeText.text = $"{time.Hours:0.00} : {time.Minutes:0.00} : {time.Seconds:0.00}";
            _quest.RewardImage.sprite = reward.GetHighQualityIcon();
        }

        public void Complete(params Reward[] rewards)
        {
            // Each reward is taken in order with an unknown money source; an empty call grants
            // nothing.
            foreach (var reward in rewards)
            {
                reward.TakeReward(MoneySource.Unknown);
            }
        }
    }
}
