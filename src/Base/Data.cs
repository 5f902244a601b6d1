namespace Base
{
    /// <summary>
    /// A piece of the model. Notify tells every mediator that observes this id.
    /// </summary>
    public class Data
    {
        public int Id { get; private set; }

        public Data(int id)
        {
            Id = id;
        }

        public void Notify()
        {
            if (Framework.View != null)
            {
                Framework.View.NotifyObservers(Id);
            }
        }
    }
}
