namespace Base
{
    /// <summary>
    /// Instant calls back before the load call returns; High and Normal from a later Core.Update.
    /// </summary>
    public enum AssetPriorityLevel
    {
        Instant,
        High,
        Normal,
    }
}
