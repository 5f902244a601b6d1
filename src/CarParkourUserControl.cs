/*
 * Player control for a lane-based mode. Throttle is always full, pulling the vertical axis down
 * brakes, and A or D requests one lane change left or right. Steer is not set here, and
 * base.Update runs last.
 */
using UnityEngine;

public class CarParkourUserControl : CarControl
{
    #region System Method

    public CarParkourUserControl(Car car)
        : base(car)
    {
    }

    #endregion

    #region Virtual Method

    public override void Update()
    {
        // When control is disabled it returns before touching any input and before base.Update.
        if (!_car.CanControl)
        {
            return;
        }

        float v = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical");

        _car.CurInput.Front = 1.0f;
        // Clamping to -1..0 and taking the absolute value keeps only the downward pull: v = -0.6
        // gives Back 0.6, and v = 0.8 gives 0.
        _car.CurInput.Back = Mathf.Abs(Mathf.Clamp(v, -1.0f, 0.0f));
        // GetKeyDown is true only on the frame the key goes down, so holding A requests a single
        // change.
        if (Input.GetKeyDown(KeyCode.A))
        {
            _car.TurnLeftLane();
        }
        if(Input.GetKeyDown(KeyCode.D))
        {
            _car.TurnRightLane();
        }

        base.Update();
    }

    #endregion
}
