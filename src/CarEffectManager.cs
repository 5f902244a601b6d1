/*
 * Loads up to five light effects through its own TaskManager and instantiates each under the car's
 * transform. The wanted on or off state lives as flags in the car's Setting.Effect, not in this
 * component. The toggle methods set a flag and call Apply, and each finished load calls Apply as
 * well. So a toggle made before an effect has loaded still takes effect once it arrives.
 */
using Base;
using UnityEngine;

/// <summary>
/// The car's light effects, loaded from the names in Setting.Effect; each plays while its
/// IsFx...Play flag is on.
/// </summary>
public class CarEffectManager : MonoBehaviour
{
    private Car _car;
    private TaskManager _taskMgr = new TaskManager();
    private Effect _frontLight;
    private Effect _rearLight;
    private Effect _brakeLight;
    private Effect _turnLightLeft;
    private Effect _turnLightRight;

    public void Init(Car car)
    {
        _car = car;
        CarSetting.CarEffect effect = car.Setting.Effect;
        LoadFx("FxFrontLight", effect.FxFrontLightAssetName);
        LoadFx("FxRearLight", effect.FxRearLightAssetName);
        LoadFx("FxBrakeLight", effect.FxBrakeLightAssetName);
        // Both turn lights load the same asset. The different root names are what route each
        // result to its own field.
        LoadFx("FxTurnLightLeft", effect.FxTurnLightAssetName);
        LoadFx("FxTurnLightRight", effect.FxTurnLightAssetName);
        _taskMgr.Start();
    }

    public void ToggleFrontLight(bool on)
    {
        _car.Setting.Effect.IsFxFrontLightPlay = on;
        Apply();
    }

    public void ToggleBrakeLight(bool on)
    {
        _car.Setting.Effect.IsFxBrakeLightPlay = on;
        Apply();
    }

    public void ToggleTurnLight(bool left, bool on)
    {
        if (left)
        {
            _car.Setting.Effect.IsTurnLightLeftPlay = on;
        }
        else
        {
            _car.Setting.Effect.IsTurnLightRightPlay = on;
        }
        Apply();
    }

    private void LoadFx(string rootName, string assetName)
    {
        // An empty name means the car has no such effect.
        if (string.IsNullOrEmpty(assetName)) return;
        // Both the root name and the asset path travel with the task, and the root name is what
        // OnFxLoaded switches on.
        _taskMgr.AddTask(new LoadFxLightAssetTask(rootName, "Fx/" + assetName, OnFxLoaded, this));
    }

    private void OnFxLoaded(LoadFxLightAssetResult result)
    {
        // A failed load leaves the field null, and Apply skips null effects, so the car simply
        // lacks that light.
        if (result.Obj == null) return;
        // The cast throws if the asset is not a GameObject.
        GameObject go = (GameObject)Instantiate(result.Obj);
        go.name = result.RootName;
        // Passing false keeps the prefab's local offset relative to the car, rather than its world
        // pose.
        go.transform.SetParent(_car.TfCar, false);
        Effect fx = go.GetComponent<Effect>();
        // A root name not listed here is still instantiated and parented, but is not tracked or
        // toggled.
        switch (result.RootName)
        {
            case "FxFrontLight": _frontLight = fx; break;
            case "FxRearLight": _rearLight = fx; break;
            case "FxBrakeLight": _brakeLight = fx; break;
            case "FxTurnLightLeft": _turnLightLeft = fx; break;
            case "FxTurnLightRight": _turnLightRight = fx; break;
        }
        Apply();
    }

    /// <summary>
    /// Plays or stops each loaded effect to match its flag.
    /// </summary>
    private void Apply()
    {
        CarSetting.CarEffect effect = _car.Setting.Effect;
        Apply(_frontLight, effect.IsFxFrontLightPlay);
        // No method here toggles the rear light, so its state comes only from the setting's flag.
        Apply(_rearLight, effect.IsFxRearLightPlay);
        Apply(_brakeLight, effect.IsFxBrakeLightPlay);
        Apply(_turnLightLeft, effect.IsTurnLightLeftPlay);
        Apply(_turnLightRight, effect.IsTurnLightRightPlay);
    }

    private static void Apply(Effect fx, bool on)
    {
        // Returning early when the effect already matches its flag avoids restarting an effect
        // that is already playing.
        if (fx == null || fx.IsPlaying == on) return;
        if (on)
        {
            fx.Play();
        }
        else
        {
            fx.Stop();
        }
    }

    private void Update()
    {
        // This advances the queued loads; without it, no effect would ever arrive.
        _taskMgr.Update();
    }
}
