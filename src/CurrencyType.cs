/// <summary>
/// The three in-game currencies, numbered as their sprite indexes and PlayerArchive.CurrencyType.
/// </summary>
public enum CurrencyType
{
    COPPER = 0,
    SILVER = 1,
    GOLD = 2,
}
