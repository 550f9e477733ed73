namespace ChartTools
{
    /// <summary>
    /// A drawing's setting (ChartStyles.PropertyItem), with the drawings' names of the editor kinds.
    /// </summary>
    public class ToolProperty : ChartStyles.PropertyItem
    {
        /// <summary>
        /// Editors of plain values, by their type code: a check box edits a bool, a text box a
        /// string, a combo box picks one of Items.
        /// </summary>
        public enum ControlTypes
        {
            ComboBox = Charting.DynProperty.IntType,
            TextBox = Charting.DynProperty.StringType,
            CheckBox = Charting.DynProperty.BoolType,
        }

        /// <summary>
        /// Editors of a drawing's values, by their type code. A line's colour, style and width are
        /// edited together as one ChartStyles.LineStyle; combining the three gives that code.
        /// </summary>
        public enum TypeProperty
        {
            ValueAfterPoint = Charting.DynProperty.DoubleRangeType,
            ValuePrices = Charting.DynProperty.DoubleRangeType,
            Color = LineStyleType,
            Style = LineStyleType,
            Thickness = LineStyleType,
            Visibility_TF = Charting.DynProperty.TypeCode54,
        }

        private const int LineStyleType = 187;

        public ToolProperty(string name, object value, int type, string group) : base(name, value, type, group)
        {
        }

        /// <summary>A setting read back from a saved drawing scheme.</summary>
        public ToolProperty(System.Xml.XmlNode node) : base(node)
        {
        }

        /// <summary>The setting as the element a drawing scheme saves.</summary>
        public System.Xml.XmlElement ToXmlElement() { return (System.Xml.XmlElement)ToXmlNode(); }

        public ToolProperty(string name, object value, int type, string group, object[] items) : base(name, value, type, group, items)
        {
        }

        /// <summary>
        /// The setting is shared by the synchronized copies of the drawing on other charts.
        /// </summary>
        public bool IsSynchro { get; set; }
    }
}
