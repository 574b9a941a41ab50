/*
 * Tints this UI image each frame by the current car's speed, moving the hue from 0.7 at rest down
 * to 0 at high speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorForSpeedUI : MonoBehaviour
{
    private float MaxHValue;
    private RCC_CarControllerV3 _controller;

    private float MinHValue = 0.7f;

    private float value => transform.parent.GetComponent<RectTransform>().sizeDelta.x;

    void Start()
    {
        // The car is looked up once, so a car swapped in later is not followed.
        _controller = Singleton<GameManager>.Instance.CurrentCar.GetComponent<RCC_CarControllerV3>();
    }

    void ColorSpeed()
    {
        
        // Hue is 0.7 minus speed times 0.006, clamped to 0. For example, speed 50 gives hue 0.4;
        // about 117 or more gives 0.
        GetComponent<Image>().color = Color.HSVToRGB(_controller.speed*0.006f<MinHValue ? MinHValue - _controller.speed*0.006f : 0f, 1, 1);
    }

    void Update()
    {
       
        ColorSpeed();
    }
}
