/// <summary>
/// Base of the controls that set a car's input each update.
/// </summary>
public class CarControl
{
    protected Car _car;

    public CarControl(Car car)
    {
        _car = car;
    }

    public virtual void Update()
    {
    }

    public virtual void Reset()
    {
    }
}
