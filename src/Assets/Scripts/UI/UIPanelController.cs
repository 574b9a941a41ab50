using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Back closes the last open panel of Panels, which are listed from the first opened to the last.
/// </summary>
public class UIPanelController : MonoBehaviour
{
    public static UIPanelController Instance;

    public Button Back;
    public List<GameObject> Panels;

    private void Awake()
    {
        Instance = this;
        Back.onClick.AddListener(OnClick_Back);
    }

    private void OnClick_Back()
    {
        for (int i = Panels.Count - 1; i >= 0; i--)
        {
            if (Panels[i] != null && Panels[i].activeInHierarchy)
            {
                Panels[i].SetActive(false);
                return;
            }
        }
    }
}
