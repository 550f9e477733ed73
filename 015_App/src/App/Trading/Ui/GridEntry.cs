/*
 * Holds one labelled grid cell: name, display text, value, row, column, colour and colouring mode.
 * Setting the name also decides whether the entry can be seen, and IsVisible combines that result
 * with IsShown and its own flag. Every richer constructor chains back to the two-argument form,
 * which sets both name and text from the name. The nested comparer matches entries by position
 * alone.
 */
namespace App.Trading.Ui {
    using com.TalnoNor.Trading.gui.element;

    public class GridEntry
    {
        private string entryName;
        private string entryText;
        private string entryValue;
        private int entryColumn;
        private int entryRow;
        private System.Drawing.Color entryColour;
        public string tag;
        public ColouringModes ColouringMode;
        /// <summary>
        /// Each assignment reruns the localizer's hidden check, so hasVisibleName follows the
        /// latest name; writing entryName directly skips that check.
        /// </summary>
        public string Name { set { entryName = value; hasVisibleName = !global::Localization.Localizer.IsHidden(entryName); } get { return entryName; } }
        public string Text { get { return entryText; } set { entryText = value; } }
        public string Value { get { return entryValue; } set { entryValue = value; } }
        public int Column { get { return entryColumn; } set { entryColumn = value; } }
        public int Row { get { return entryRow; } set { entryRow = value; } }
        private bool visible = true;
        /// <summary>
        /// The setter stores only the local flag; reading returns true only when the name is not
        /// hidden, IsShown is true and that flag is true.
        /// </summary>
        public bool IsVisible { set { visible = value; } get { return hasVisibleName && IsShown && visible; } }
        private bool hasVisibleName = true;
        public bool IsShown = true;
        public System.Drawing.Color Colour { get { return entryColour; } set { entryColour = value; } }

        public GridEntry()
        {

        }

        public GridEntry(string name, string value)
        {
            Name = entryText = name;
            Value = value;
        }
        public GridEntry(string name, string value, int row, int column)
            : this(name, value)
        {
            entryColumn = column;
            entryRow = row;
        }
        public GridEntry(string name, string text, string value, int row, int column)
            : this(name, value)
        {
            // Only the empty string falls back to the name; a null text is stored as null.
            if (text != "") {
                entryText = text;
            } else {
                entryText = name;
            }
            entryColumn = column;
            entryRow = row;
        }

        public GridEntry(string name, string text, string value, int row, int column, ColouringModes coloringMode)
            : this(name, text, value, row, column)
        {
            ColouringMode = coloringMode;
        }
        public GridEntry Clone()
        {
            // Goes through Name so the hidden check reruns on the copy; colour, colouring mode,
            // tag and IsShown are not copied and keep their defaults.
            return new GridEntry { Name = entryName, entryText = entryText, visible = visible, Value = Value, entryRow = entryRow, entryColumn = entryColumn };
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(entryName))
                return base.ToString();
            return entryName;
        }
        public class GridEntryPositionComparer : System.Collections.Generic.IEqualityComparer<GridEntry>
        {
            public bool Equals(GridEntry obj1, GridEntry obj2)
            {
                var col1 = obj1.entryColumn;
                var row1 = obj1.entryRow;
                var col2 = obj2.entryColumn;
                var row2 = obj2.entryRow;
                return col1 == col2 && row1 == row2;
            }

            public int GetHashCode(GridEntry obj)
            {
                // Every entry hashes alike, which stays consistent with Equals comparing only
                // column and row, so hashed lookups rely on Equals alone.
                return 1;
            }
        }
    }
}
