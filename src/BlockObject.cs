using UnityEngine;

/// <summary>
/// A block of the play area: its roadway and its scene setting.
/// </summary>
public class BlockObject : MonoBehaviour
{
    public InfiniteRoadway Roadway;
    public SceneSetting SceneSetting;

    private void Awake()
    {
        Roadway = GetComponentInChildren<InfiniteRoadway>();
        SceneSetting = GetComponentInChildren<SceneSetting>();
    }
}
