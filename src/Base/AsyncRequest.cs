namespace Base
{
    /// <summary>
    /// Progress from 0 to 1 of an asynchronous job, and whether it is done.
    /// </summary>
    public class AsyncRequest
    {
        public float Progress;
        public bool IsDone;
    }
}
