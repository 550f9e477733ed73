namespace Screens
{
    /// <summary>An instrument feature the info bar can show (the server's feature id and its name).</summary>
    public class InstrumentFeature
    {
        public InstrumentFeature(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }
    }
}
