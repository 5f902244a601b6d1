using UnityEngine;

/// <summary>
/// A car meeting an object that is not a car: a pass point raises ImpactPassPointEvent with its
/// config, anything else ImpactOtherEvent.
/// </summary>
public class Car2OtherImpact : Impact
{
    public Car2OtherImpact(Transform self, Transform target) : base(self, target)
    {
    }

    protected override void Raise()
    {
        Car car = _self.GetComponent<Car>();
        if (car == null) return;
        PassCfgInfo passCfg = AreaManager.Instance.GetPassCfgInfo(_target.gameObject);
        if (passCfg != null)
        {
            if (car.ImpactPassPointEvent != null) car.ImpactPassPointEvent(passCfg);
        }
        else if (car.ImpactOtherEvent != null)
        {
            car.ImpactOtherEvent(_target);
        }
    }
}
