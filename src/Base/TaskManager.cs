using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Runs its tasks one after another: each is started once and left when its Request is done.
    /// Tasks added while it runs wait their turn. Nothing runs before Start, and Start leaves the
    /// first task to the next Update.
    /// </summary>
    public class TaskManager
    {
        private List<Task> _tasks = new List<Task>();
        private Task _curTask;
        private bool _running;

        public void AddTask(Task task)
        {
            _tasks.Add(task);
        }

        public void Start()
        {
            _running = true;
        }

        public void Update()
        {
            if (!_running) return;
            while (true)
            {
                if (_curTask == null)
                {
                    if (_tasks.Count == 0) return;
                    _curTask = _tasks[0];
                    _tasks.RemoveAt(0);
                    _curTask.Start();
                }
                if (!_curTask.Request.IsDone) return;
                _curTask = null;
            }
        }

        /// <summary>
        /// The current task's progress, 0 to 1; 1 when nothing is left to run.
        /// </summary>
        public float GetCurTaskProgress()
        {
            if (_curTask != null) return _curTask.Request.Progress;
            return _tasks.Count > 0 ? 0f : 1f;
        }

        public void ClearTasks()
        {
            _tasks.Clear();
            _curTask = null;
        }
    }
}
