using UnityEngine;

/// <summary>
/// The money kinds come first, in MoneyType's order, so a money reward casts to its MoneyType.
/// </summary>
public enum GiftType
{
    Money,
    ContractFuel,
    Detail
}

/// <summary>
/// What a contract pays: Value of money of one kind, or Value details for the car CarId.
/// </summary>
public class Reward
{
    public GiftType Type;
    public int Value;
    public int CarId;

    /// <summary>
    /// Adds the reward to the player's profile and saves it.
    /// </summary>
    public void TakeReward(MoneySource source)
    {
        var playerData = ProfileData.Instance.PlayerData;
        if (Type == GiftType.Detail)
        {
            string key = DataBase.PlayerData.GetCarKey(CarId);
            playerData.Details.TryGetValue(key, out int details);
            playerData.Details[key] = details + Value;
        }
        else
        {
            playerData.Wallet((MoneyType)Type) += Value;
        }

        JsonManager.Serialize(true);
    }

    public Sprite GetHighQualityIcon()
    {
        return Resources.Load<Sprite>("Rewards/" + Type);
    }

    /// <summary>
    /// The detail icon, then the icon of the car it belongs to.
    /// </summary>
    public Sprite[] GetFullDetailIcons()
    {
        return new[]
        {
            Resources.Load<Sprite>("Rewards/Detail"),
            Resources.Load<Sprite>("Cars/Icons/" + GameData.Instance.GameDataBase.GetCarById(CarId).NameId)
        };
    }
}
