using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks to confirm a purchase: Buy runs the action, Cancel drops it.
/// </summary>
public class PurchasePanel : MonoBehaviour
{
    private static PurchasePanel Instance;

    public GameObject Panel;
    public Button Buy;
    public Button Cancel;
    private Action action;

    private void Awake()
    {
        Instance = this;
        Buy.onClick.AddListener(() =>
        {
            Panel.SetActive(false);
            action();
        });
        Cancel.onClick.AddListener(() => Panel.SetActive(false));
    }

    public static void Show(Action onBuy)
    {
        Instance.action = onBuy;
        Instance.Panel.SetActive(true);
    }
}
