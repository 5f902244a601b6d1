using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-view tilt amounts of a car's body and chassis; the current one overrides the car's own.
/// </summary>
public class ViewSettingManager : MonoBehaviour
{
    [Serializable]
    public class ViewSetting
    {
        public float BodyVerticalOffset = 2f;
        public float BodyHorizontalOffset = 10f;
        public float ChassisHorizontalOffset = 5f;
    }

    public List<ViewSetting> Settings = new List<ViewSetting>();
    public int CurrentIndex;
}
