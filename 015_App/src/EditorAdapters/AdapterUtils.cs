namespace EditorAdapters
{
    /// <summary>Conversions between the program's WinForms side and the script editor's WPF side.</summary>
    public static class AdapterUtils
    {
        /// <summary>
        /// The WPF colour of a WinForms colour, as its HTML form (#RRGGBB) gives it: opaque.
        /// </summary>
        public static System.Windows.Media.Color convertHTMLToColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);
        }
    }
}
