namespace OrderEntry
{
    /// <summary>
    /// The short banner an order parameter's row shows beside its input when the entry's layout asks
    /// for banners (AdvancedPanelSettings.ShowBanner): the caption ("LMT", "STP", "Offset"), the
    /// banner's width and the gap between banner and input, in pixels.
    /// </summary>
    public class ParamDescriptor
    {
        public ParamDescriptor(string caption, int width, int spacing)
        {
            Caption = caption;
            Width = width;
            Spacing = spacing;
        }

        public string Caption { get; }

        public int Width { get; }

        public int Spacing { get; }
    }
}
