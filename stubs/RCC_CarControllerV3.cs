// Stand-in for the car-physics asset's controller (not that asset): the host sets the speed.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    /// <summary>Current speed in km/h.</summary>
    public float speed;
}
