using UnityEngine;

/// <summary>
/// Marks a spawned car with its id in the game data.
/// </summary>
public class Car : MonoBehaviour
{
    public int CarId;
}
