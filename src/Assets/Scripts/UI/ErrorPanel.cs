using UnityEngine;
using UnityEngine.UI;

public enum ErrorType
{
    InternetIsRequired,
    NotEnoughMoney
}

/// <summary>
/// Shows an error's text until its close button is pressed.
/// </summary>
public class ErrorPanel : MonoBehaviour
{
    private static ErrorPanel Instance;

    public GameObject Panel;
    public Text Message;
    public Button Close;

    private void Awake()
    {
        Instance = this;
        Close.onClick.AddListener(() => Panel.SetActive(false));
    }

    public static void Show(ErrorType type)
    {
        Instance.Message.text = Localizator.Get("error_" + type);
        Instance.Panel.SetActive(true);
    }
}
