/// <summary>
/// Store product kinds, as the store's SKU types number them.
/// </summary>
public static class StoreComponent
{
    public enum ProductType
    {
        Consumable = 0,
    }
}
