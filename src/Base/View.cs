using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Holds the mediators and tells those that observe a data id when that data notifies.
    /// </summary>
    public class View
    {
        private Dictionary<int, Mediator> _mediators = new Dictionary<int, Mediator>();

        public void RegisterMediator(Mediator mediator)
        {
            _mediators[mediator.Id] = mediator;
        }

        public void UnregisterMediator(int mediatorID)
        {
            _mediators.Remove(mediatorID);
        }

        public void NotifyObservers(int dataID)
        {
            // A copy, so an observer may register or unregister mediators while it is told.
            List<Mediator> mediators = new List<Mediator>(_mediators.Values);
            for (int i = 0; i < mediators.Count; i++)
            {
                if (mediators[i].ObserveDataIDs().Contains(dataID))
                {
                    mediators[i].OnNotified(dataID);
                }
            }
        }
    }
}
