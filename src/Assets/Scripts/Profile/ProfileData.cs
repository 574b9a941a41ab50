using DataBase;
using UnityEngine;

/// <summary>
/// Holds the player's profile, read from the save file when the scene starts.
/// </summary>
public class ProfileData : MonoBehaviour
{
    public static ProfileData Instance;

    public PlayerData PlayerData;

    private void Awake()
    {
        Instance = this;
        PlayerData = JsonManager.Deserialize();
    }

    public CarFixed GetRentData(int carId)
    {
        return PlayerData.GetCarById(carId);
    }
}
