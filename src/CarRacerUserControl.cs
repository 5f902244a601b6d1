/*
 * Player control for free driving: the vertical axis maps to throttle and brake, and the
 * horizontal axis passes straight to steering.
 */
using UnityEngine;

public class CarRacerUserControl : CarControl
{
    #region System Method

    public CarRacerUserControl(Car car)
        : base(car)
    {
    }

    #endregion

    #region Virtual Method

    public override void Update()
    {
        // Without control it returns before any input is written and before base.Update.
        if (!_car.CanControl)
        {
            return;
        }

        float v = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical");
        float h = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal");

        // Front and Back always add up to 1. For example, v = -0.4 gives Back 0.4 and Front 0.6,
        // and any v of zero or above gives full throttle.
        _car.CurInput.Back = Mathf.Abs(Mathf.Clamp(v, -1.0f, 0.0f));
        _car.CurInput.Front = 1.0f - _car.CurInput.Back;
        _car.CurInput.Steer = h;

        base.Update();
    }

    #endregion
}
