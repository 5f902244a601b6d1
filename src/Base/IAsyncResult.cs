/*
 * An async call's result code and the caller's state passed back unchanged.
 */
namespace Base
{
    public interface IAsyncResult
    {
        int ResponseCode { get; set; }
        object AsyncState { get; set; }
    }
}
