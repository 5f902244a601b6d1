/// <summary>
/// Result of a LoadAssetTask: the loaded object with the name and id it was asked for.
/// </summary>
public class LoadAssetResult : Base.IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }
    public string AssetName { get; set; }
    public string Id { get; set; }
    public UnityEngine.Object Obj { get; set; }
}
