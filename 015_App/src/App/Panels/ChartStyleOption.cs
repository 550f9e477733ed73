namespace App.Panels
{
    /// <summary>
    /// One choice of the context menu's chart style submenu: the style its item sets, carried as
    /// the item's action value.
    /// </summary>
    public class ChartStyleOption
    {
        public ChartStyleOption(ChartStyleKind kind)
        {
            Kind = kind;
        }

        public ChartStyleKind Kind { get; }

        public override bool Equals(object obj) { return obj is ChartStyleOption other && other.Kind == Kind; }

        public override int GetHashCode() { return (int)Kind; }

        public override string ToString() { return Kind.ToString(); }
    }
}
