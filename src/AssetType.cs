/// <summary>
/// Where LoadAssetTask reads its asset from.
/// </summary>
public enum AssetType
{
    Bundle,
    Resource,
}
