namespace Screens
{
    /// <summary>A custom setting of program.ini as the main window keeps it: its name and its value as text.</summary>
    public class NamedValue
    {
        public NamedValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
