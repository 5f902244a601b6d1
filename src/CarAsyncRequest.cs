/// <summary>
/// Async request that carries the UID of one car.
/// </summary>
public class CarAsyncRequest : Base.AsyncRequest
{
    public int UID;
}
