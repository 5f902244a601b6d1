/*
 * A load's result: Obj is null and ResponseCode 1 on failure.
 */
namespace Base
{
    public class LoadObjectResult : IAsyncResult
    {
        public int ResponseCode { get; set; }
        public object AsyncState { get; set; }
        public UnityEngine.Object Obj { get; set; }
    }
}
