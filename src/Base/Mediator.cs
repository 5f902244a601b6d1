using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// A view's go-between: it names the data ids it observes and is told when they change.
    /// </summary>
    public class Mediator
    {
        public int Id { get; private set; }

        public Mediator(int id)
        {
            Id = id;
        }

        public virtual List<int> ObserveDataIDs()
        {
            return new List<int>();
        }

        public virtual void OnNotified(int dataID)
        {
        }
    }
}
