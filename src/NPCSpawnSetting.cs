using System;

/// <summary>
/// How traffic spawns: one way or both ways, the gaps between cars and their top speeds.
/// </summary>
[Serializable]
public class NPCSpawnSetting
{
    public bool OneWay = true;
    public float Interval = 40.0f;
    public float ReverseInterval = 80.0f;
    public float NpcTrafficSpeedMax = 15.0f;
    public float ReverseSpeedMax = 15.0f;

    public void Clone(NPCSpawnSetting setting)
    {
        OneWay = setting.OneWay;
        Interval = setting.Interval;
        ReverseInterval = setting.ReverseInterval;
        NpcTrafficSpeedMax = setting.NpcTrafficSpeedMax;
        ReverseSpeedMax = setting.ReverseSpeedMax;
    }
}
