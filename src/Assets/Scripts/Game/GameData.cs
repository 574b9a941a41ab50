using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's fixed data, read once from Resources/GameData.
/// </summary>
public class GameData
{
    private static GameData instance;

    public static GameData Instance => instance ??= new GameData
    {
        GameDataBase = JsonConvert.DeserializeObject<GameDataBase>(Resources.Load<TextAsset>("GameData").text)
    };

    public GameDataBase GameDataBase;
}

public class GameDataBase
{
    /// <summary>
    /// Car ids in the order the car store lists them.
    /// </summary>
    public List<int> AutostoreOrder;
    public List<CarBase> Cars;

    public CarBase GetCarById(int id)
    {
        return Cars.First(car => car.Id == id);
    }
}

public class CarBase
{
    public int Id;
    public string NameId;
    public int Stars;
}
