namespace HotKeys
{
    /// <summary>One sector of the pie diagram (CircleDiagram): its name (the legend text) and its value (its share).</summary>
    public class ChartItem
    {
        public ChartItem(string name, double value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public double Value { get; set; }
    }
}
