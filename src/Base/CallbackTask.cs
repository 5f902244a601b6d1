using System;

namespace Base
{
    /// <summary>
    /// Calls back with its state when it starts, and is done at once.
    /// </summary>
    public class CallbackTask : Task, IAsyncResult
    {
        private Action<IAsyncResult> _callback;

        public int ResponseCode { get; set; }
        public object AsyncState { get; set; }

        public CallbackTask(Action<IAsyncResult> callback, object state)
        {
            _callback = callback;
            AsyncState = state;
        }

        public override void Start()
        {
            base.Start();
            if (_callback != null) _callback(this);
            Request.Progress = 1f;
            Request.IsDone = true;
        }
    }
}
