using UnityEngine;

public enum MoneyType
{
    Money,
    ContractFuel
}

public enum MoneySource
{
    Unknown
}

/// <summary>
/// An amount of one kind of money.
/// </summary>
public class Price
{
    public int PriceCount;
    public MoneyType MoneyType;

    public Sprite MoneyIcon()
    {
        return Resources.Load<Sprite>("Money/" + MoneyType);
    }
}
