using UnityEngine;

/// <summary>
/// Covers the screen while the game waits for the server.
/// </summary>
public class LoadingOverlay : MonoBehaviour
{
    private static LoadingOverlay Instance;

    public GameObject Panel;

    private void Awake()
    {
        Instance = this;
    }

    public static void Show()
    {
        Instance.Panel.SetActive(true);
    }

    public static void Hide()
    {
        Instance.Panel.SetActive(false);
    }
}
