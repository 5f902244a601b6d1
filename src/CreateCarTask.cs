using System;
using Base;

/// <summary>
/// Creates a car through CarManager; done when the car is built, and its progress is the car's.
/// </summary>
public class CreateCarTask : Task
{
    public CarSetting Setting;
    public Action<int> CarCreatedEvent;

    public override void Start()
    {
        Request = CarManager.Instance.CreateCarAsync(Setting, (result) =>
        {
            if (CarCreatedEvent != null) CarCreatedEvent(result.UID);
        }, this);
    }
}
