using UnityEngine;

/// <summary>
/// A stretch of road along its lane.
/// </summary>
public class Roadway : MonoBehaviour
{
    public Lane Lane;

    public float TotalMileage { get { return Lane.TotalLength; } }

    public LanePoint GetPoint(float mileage)
    {
        return Lane.GetPoint(mileage);
    }

    protected virtual void Awake()
    {
        Lane = GetComponentInChildren<Lane>();
        Lane.ParentRoadway = this;
    }
}
