/*
 * Writes the live ProfileData's player data to save.json in the persistent data folder, with enums
 * as names and optional indenting. Reading with no file there gives a new empty profile.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

/// <summary>
/// Saves the player's profile as JSON under the app's data folder.
/// </summary>
public static class JsonManager
{
    public static string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

    public static void Serialize(bool indented)
    {
        File.WriteAllText(SavePath, JsonConvert.SerializeObject(ProfileData.Instance.PlayerData,
            indented ? Formatting.Indented : Formatting.None, new StringEnumConverter()));
    }

    public static DataBase.PlayerData Deserialize()
    {
        return File.Exists(SavePath) ? JsonConvert.DeserializeObject<DataBase.PlayerData>(File.ReadAllText(SavePath)) : new DataBase.PlayerData();
    }
}
