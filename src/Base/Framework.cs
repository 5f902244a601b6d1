namespace Base
{
    /// <summary>
    /// Entry to the data model and the views; Init makes both anew.
    /// </summary>
    public static class Framework
    {
        public static Model Model { get; private set; }
        public static View View { get; private set; }

        public static void Init()
        {
            Model = new Model();
            View = new View();
        }
    }
}
