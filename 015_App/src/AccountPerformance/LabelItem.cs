/*
 * Immutable key and text pair with an optional color; the two-argument constructor leaves
 * LabelColor as Color.Empty, and the three-argument one chains to it before setting the color.
 */
using System.Drawing;

namespace AccountPerformance
{
    public struct LabelItem
    {
        public readonly string Key;
        public readonly string Text;
        public readonly Color LabelColor;

        public LabelItem(string key, string value)
        {
            Key = key;
            Text = value;
            LabelColor = Color.Empty;
        }

        public LabelItem(string key, string labelText, Color labelColor) : this(key, labelText)
        {
            LabelColor = labelColor;
        }
    }
}
