using UnityEngine;

/// <summary>
/// A roadway of the endless road, chained to the ones before and after it. Four lanes; index 0 is
/// the largest horizontal offset from the lane's centre line.
/// </summary>
public class InfiniteRoadway : Roadway
{
    public static float LaneWidth = 3.5f;
    public static float[] LaneHorizontals = new float[] { 5.25f, 1.75f, -1.75f, -5.25f };

    public InfiniteRoadway NextRoadway;
    public InfiniteRoadway LastRoadway;

    /// <summary>
    /// The lane whose centre is nearest to the horizontal offset.
    /// </summary>
    public static int GetLaneIndex(float horizontal)
    {
        int index = 0;
        for (int i = 1; i < LaneHorizontals.Length; i++)
        {
            if (Mathf.Abs(LaneHorizontals[i] - horizontal) < Mathf.Abs(LaneHorizontals[index] - horizontal))
            {
                index = i;
            }
        }
        return index;
    }
}
