/*
 * Serializable settings for one car: template asset, control type, physical attributes, paint,
 * minimum speed, effect and audio asset names, mirror flags and a player flag. The constructor
 * creates the three nested objects and loads the attribute defaults. Clone copies another setting
 * into those existing objects through their own Clone methods instead of sharing them, so it
 * relies on the constructor having created them. A null argument throws on the first field read.
 */
using System;
using UnityEngine;

[Serializable]
public class CarSetting
{
    #region Enum Field

    /// <summary>
    /// AI has the same underlying value as NPCTraffic (2), so no comparison can tell them apart.
    /// MAX follows AI and equals 3.
    /// </summary>
    public enum CarControlType
    {
        RacerUser,
        ParkourUser,
        NPCTraffic,
        AI = NPCTraffic,

        MAX
    }

    #endregion

    #region System Method

    /// <summary>
    /// Calling Default here means a new setting has gear arrays. ControlType and PaintColor come
    /// from their field initializers.
    /// </summary>
    public CarSetting()
    {
        Attribute = new CarAttribute();
        Attribute.Default();

        SpeedMin = 0.0f;
        Effect = new CarEffect();
        Audio = new CarAudio();

        UseMirrorLeft = false;
        UseMirrorRight = false;
        UseMirrorMiddle = false;

        IsPlayer = false;
    }

    /// <summary>
    /// Color is a struct, so PaintColor is copied by value. The nested objects keep their own
    /// identity and only take on the source's values.
    /// </summary>
    public void Clone(CarSetting setting)
    {
        this.AssetName = setting.AssetName;
        this.ControlType = setting.ControlType;
        this.Attribute.Clone(setting.Attribute);
        this.PaintColor = setting.PaintColor;
        this.SpeedMin = setting.SpeedMin;
        this.Effect.Clone(setting.Effect);
        this.Audio.Clone(setting.Audio);

        this.UseMirrorLeft = setting.UseMirrorLeft;
        this.UseMirrorRight = setting.UseMirrorRight;
        this.UseMirrorMiddle = setting.UseMirrorMiddle;

        this.IsPlayer = setting.IsPlayer;
    }

    #endregion

    #region Public Field

    public string AssetName;    // Car Asset Template Name: Crash/Hacatchback/MuscleCar

    public CarAttribute Attribute;

    /// <summary>
    /// Starts at MAX, which is not one of the three control types.
    /// </summary>
    public CarControlType ControlType = CarControlType.MAX;
    public Color PaintColor = Color.white;
    public float SpeedMin;
    public CarEffect Effect;
    public CarAudio Audio;

    // Other
    public bool UseMirrorLeft;
    public bool UseMirrorRight;
    public bool UseMirrorMiddle;
    public bool IsPlayer;
    #endregion

    #region Nested

    /// <summary>
    /// The constructor zeroes the five scalar attributes and leaves both gear arrays null until
    /// Default runs.
    /// </summary>
    [Serializable]
    public class CarAttribute
    {
        public CarAttribute()
        {
            Mass = 0.0f;
            Power = 0.0f;
            TopSpeed = 0.0f;
            Handling = 0.0f;
            Brake = 0.0f;
        }

        /// <summary>
        /// Copies only the five scalar attributes. The gear arrays and motor RPM values keep this
        /// instance's own values.
        /// </summary>
        public void Clone(CarAttribute attr)
        {
            Mass = attr.Mass;
            Power = attr.Power;
            TopSpeed = attr.TopSpeed;
            Handling = attr.Handling;
            Brake = attr.Brake;
        }

        public void Default()
        {
            Mass = 1565.0f;
            Power = 5502.0f;
            TopSpeed = 233.0f;
            Handling = 0.45f;
            Brake = 10000.0f;

            // Both default tables have five entries, one per gear.
            GearRatios = new float[5] { 1.0f, 0.95f, 0.90f, 0.85f, 0.8f}; // max_speed/gear[i] (max_speed=1.0f)
            GearSpeedRatios = new float[5] { 0.0f, 0.30f, 0.45f, 0.65f, 0.85f };    // gear[i-1]/gear[i]
        }

        public float Mass; // KG
        public float Power; // Horsepower (HP)
        public float TopSpeed; // KM/H
        public float Handling; // 0.0~1.0
        public float Brake; // 0.0~10000.0f

        public float[] GearRatios;
        public float[] GearSpeedRatios;

        /// <summary>
        /// These are set by initializers, so they hold these values whether or not Default runs.
        /// Clone does not copy them.
        /// </summary>
        public float MotorIdleRPM = 1000.0f;
        public float MotorShiftGearRPM = 4000.0f;
    }

    [Serializable]
    public class CarEffect
    {
        /// <summary>
        /// Sets the same asset names as the field initializers. Only FxTyreSmokeAssetName has no
        /// initializer and is given its value here.
        /// </summary>
        public CarEffect()
        {
            FxFrontLightAssetName = "FxLightWhite";
            FxRearLightAssetName = "FxLightWhite";
            FxBrakeLightAssetName = "FxLightRed";
            FxTurnLightAssetName = "FxLightYellow";
            FxTyreSkidmarkAssetName = "FxTyreSkidmark";
            FxTyreSmokeAssetName = string.Empty;
        }

        /// <summary>
        /// Copies all eleven fields, including the play flags that the constructor leaves at false.
        /// </summary>
        public void Clone(CarEffect ce)
        {
            this.FxFrontLightAssetName = ce.FxFrontLightAssetName;
            this.IsFxFrontLightPlay = ce.IsFxFrontLightPlay;

            this.FxRearLightAssetName = ce.FxRearLightAssetName;
            this.IsFxRearLightPlay = ce.IsFxRearLightPlay;
            
            this.FxBrakeLightAssetName = ce.FxBrakeLightAssetName;
            this.IsFxBrakeLightPlay = ce.IsFxBrakeLightPlay;

            this.FxTurnLightAssetName = ce.FxTurnLightAssetName;
            this.IsTurnLightLeftPlay = ce.IsTurnLightLeftPlay;
            this.IsTurnLightRightPlay = ce.IsTurnLightRightPlay;
            
            this.FxTyreSkidmarkAssetName = ce.FxTyreSkidmarkAssetName;
            this.FxTyreSmokeAssetName = ce.FxTyreSmokeAssetName;
        }

        public string FxFrontLightAssetName = "FxLightWhite";
        public bool IsFxFrontLightPlay = false;
        public string FxRearLightAssetName = "FxLightWhite";
        public bool IsFxRearLightPlay = false;
        public string FxBrakeLightAssetName = "FxLightRed";
        public bool IsFxBrakeLightPlay = false;
        public string FxTurnLightAssetName = "FxLightYellow";
        public bool IsTurnLightLeftPlay = false;
        public bool IsTurnLightRightPlay = false;
        public string FxTyreSkidmarkAssetName = "FxTyreSkidmark";
        public string FxTyreSmokeAssetName;
    }

    [Serializable]
    public class CarAudio
    {
        /// <summary>
        /// The defaults give an engine pitch range of 0.75 to 1.75 and a volume range of 0.25 to
        /// 0.85.
        /// </summary>
        public CarAudio()
        {
            Engine = "Engine";
            Skid = "Skid";
            Crash = "Crash";

            EnginePitchMin = 0.75f;
            EnginePitchMax = 1.75f;
            EngineVolumeMin = 0.25f;
            EngineVolumeMax = 0.85f;

            SkidVolumeMax = 1.0f;
            CrashVolumeMax = 1.0f;
        }

        public void Clone(CarAudio audio)
        {
            this.Engine = audio.Engine;
            this.Skid = audio.Skid;
            this.Crash = audio.Crash;

            this.EnginePitchMin = audio.EnginePitchMin;
            this.EnginePitchMax = audio.EnginePitchMax;
            this.EngineVolumeMin = audio.EngineVolumeMin;
            this.EngineVolumeMax = audio.EngineVolumeMax;

            this.SkidVolumeMax = audio.SkidVolumeMax;
            this.CrashVolumeMax = audio.CrashVolumeMax;
        }

        public string Engine;
        public string Skid;
        public string Crash;

        /// <summary>
        /// Unity's Range attribute only limits the Inspector slider. Values assigned in code, as in
        /// the constructor or Clone, are not clamped.
        /// </summary>
        [Range(0.25f, 1.0f)]
        public float EnginePitchMin;
        [Range(1.25f, 3.0f)]
        public float EnginePitchMax;
        [Range(0.0f, 1.0f)]
        public float EngineVolumeMin;
        [Range(0.0f, 1.0f)]
        public float EngineVolumeMax;

        [Range(0.0f, 1.0f)]
        public float SkidVolumeMax;
        [Range(0.0f, 1.0f)]
        public float CrashVolumeMax;
    }

    #endregion
}
