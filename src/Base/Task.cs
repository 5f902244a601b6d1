namespace Base
{
    /// <summary>
    /// One step that a TaskManager runs; it is finished when its Request is done.
    /// </summary>
    public class Task
    {
        public AsyncRequest Request = new AsyncRequest();

        public virtual void Start()
        {
        }
    }
}
