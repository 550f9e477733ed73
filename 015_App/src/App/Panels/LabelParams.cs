using System.Drawing;

namespace App.Panels
{
    /// <summary>
    /// One line of the Trading Central info panel: a caption (a localization key, or a text) and its value, with an
    /// optional colour for the value's trend mark (Color.Empty keeps the theme's colour).
    /// </summary>
    public class LabelParams
    {
        public LabelParams(string title, string value)
            : this(title, value, Color.Empty)
        {
        }

        public LabelParams(string title, string value, Color assetClassColor)
        {
            Title = title;
            Value = value;
            AssetClassColor = assetClassColor;
        }

        public string Title { get; }

        public string Value { get; }

        public Color AssetClassColor { get; }
    }
}
