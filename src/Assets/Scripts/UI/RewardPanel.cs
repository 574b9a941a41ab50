/*
 * Fills and shows a reward popup through the static Instance, which Awake sets, so Show only works
 * once the panel's Awake has run; Close hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one won or lost reward until its close button is pressed.
/// </summary>
public class RewardPanel : MonoBehaviour
{
    public static RewardPanel Instance;

    public GameObject Panel;
    public Text Title;
    public Text Value;
    public Image Icon;
    public Button Close;

    public bool IsShow => Panel.activeSelf;

    private void Awake()
    {
        Instance = this;
        Close.onClick.AddListener(() => Panel.SetActive(false));
    }

    public static void Show(Reward reward, bool won, int count)
    {
        Instance.Title.text = Localizator.Get(won ? "reward_won" : "reward_lost");
        // The amount shown is the reward's value times count: Value 50 and count 3 show 150.
        Instance.Value.text = (reward.Value * count).ToString();
        Instance.Icon.sprite = reward.GetHighQualityIcon();
        Instance.Panel.SetActive(true);
    }
}
