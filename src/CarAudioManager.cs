/*
 * Loads the car's engine, skid and crash clips asynchronously through its own TaskManager. As each
 * clip arrives, it is put on an AudioSource on a new child object and kept in the matching field.
 * Init must run first, and Update both drives the loading and tunes the engine's pitch and volume.
 * Engine play or stop calls made before the clip arrives are remembered and applied when it loads.
 */
using Base;
using UnityEngine;

/// <summary>
/// The car's sounds, loaded from the names in Setting.Audio into AudioSources.
/// </summary>
public class CarAudioManager : MonoBehaviour
{
    private Car _car;
    private TaskManager _taskMgr = new TaskManager();
    private AudioSource _engine;
    private AudioSource _skid;
    private AudioSource _crash;
    /// <summary>
    /// This holds the last play or stop request, so OnAudioLoaded can start the engine if play was
    /// asked for before the clip existed.
    /// </summary>
    private bool _enginePlay;

    public void Init(Car car)
    {
        _car = car;
        LoadAudio(car.Setting.Audio.Engine);
        LoadAudio(car.Setting.Audio.Skid);
        LoadAudio(car.Setting.Audio.Crash);
        _taskMgr.Start();
    }

    public void PlayAudioEngine()
    {
        _enginePlay = true;
        if (_engine != null) _engine.Play();
    }

    public void StopAudioEngine()
    {
        _enginePlay = false;
        if (_engine != null) _engine.Stop();
    }

    public void StopAudioSkid()
    {
        if (_skid != null) _skid.Stop();
    }

    private void LoadAudio(string assetName)
    {
        if (string.IsNullOrEmpty(assetName)) return;
        // The asset name is passed as the task's state, which is how OnAudioLoaded tells which
        // clip has come back.
        _taskMgr.AddTask(new LoadAudioAssetTask(AssetPriorityLevel.High, _car.TfCar, "Audio/" + assetName, OnAudioLoaded, assetName));
    }

    private void OnAudioLoaded(LoadAudioAssetResult result)
    {
        string assetName = (string)result.AsyncState;
        AudioSource source = Utility.CreateGameObject(result.Root, "Audio" + assetName).AddComponent<AudioSource>();
        // If the loaded object is not an AudioClip, the cast with "as" leaves the clip null.
        source.clip = result.Obj as AudioClip;
        CarSetting.CarAudio audio = _car.Setting.Audio;
        // The name is matched against engine, then skid, then crash. If two settings share a name,
        // each load takes the first match, and the later field is never set.
        if (assetName == audio.Engine)
        {
            _engine = source;
            _engine.loop = true;
            _engine.volume = audio.EngineVolumeMin;
            _engine.pitch = audio.EnginePitchMin;
            if (_enginePlay) _engine.Play();
        }
        else if (assetName == audio.Skid)
        {
            _skid = source;
            _skid.volume = audio.SkidVolumeMax;
        }
        else if (assetName == audio.Crash)
        {
            _crash = source;
            _crash.volume = audio.CrashVolumeMax;
        }
    }

    /// <summary>
    /// The engine note follows the revs, from the setting's minimum at idle to its maximum at the
    /// shift RPM.
    /// </summary>
    private void Update()
    {
        _taskMgr.Update();
        if (_engine != null)
        {
            CarSetting.CarAudio audio = _car.Setting.Audio;
            // For example, with idle at 1000, shift at 6000 and the motor at 3500, revs is 0.5, so
            // pitch and volume sit halfway. InverseLerp clamps, so revs outside that range hold
            // the ends.
            float revs = Mathf.InverseLerp(_car.Setting.Attribute.MotorIdleRPM, _car.Setting.Attribute.MotorShiftGearRPM, _car.MotorRPM);
            _engine.pitch = Mathf.Lerp(audio.EnginePitchMin, audio.EnginePitchMax, revs);
            _engine.volume = Mathf.Lerp(audio.EngineVolumeMin, audio.EngineVolumeMax, revs);
        }
    }
}
