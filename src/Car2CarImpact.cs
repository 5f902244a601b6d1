using UnityEngine;

/// <summary>
/// A car meeting another car: raises the first car's ImpactCarEvent with the other.
/// </summary>
public class Car2CarImpact : Impact
{
    public Car2CarImpact(Transform self, Transform target) : base(self, target)
    {
    }

    protected override void Raise()
    {
        Car car = _self.GetComponent<Car>();
        Car other = _target.GetComponent<Car>();
        if (car != null && car.ImpactCarEvent != null)
        {
            car.ImpactCarEvent(other);
        }
    }
}
