using System;

namespace App.Tables
{
    /// <summary>
    /// The defaults of a depth grid column, set on its LevelItemColumn value: the header's localization key
    /// (Name), the key its saved layout is matched by (FullName, the same key), the width and whether it is
    /// shown or hidden altogether.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ColumnDescriptor : Attribute
    {
        public ColumnDescriptor(string name, int width, bool visible, bool hidden = false)
        {
            Name = name;
            Width = width;
            Visible = visible;
            Hidden = hidden;
        }

        public string Name { get; }

        public int Width { get; }

        public bool Visible { get; }

        public bool Hidden { get; }
    }
}
