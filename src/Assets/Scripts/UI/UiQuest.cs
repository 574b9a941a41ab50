using System;
using UnityEngine.UI;

namespace Stores
{
    /// <summary>
    /// The widgets of one contract card.
    /// </summary>
    [Serializable]
    public class UiQuest
    {
        public Text PriceText;
        public Text StateText;
        public Text TimeText;
        public Image RewardImage;
        public Image DetailImage;
        public Image CarImage;
        public Button ContractButton;
    }
}
