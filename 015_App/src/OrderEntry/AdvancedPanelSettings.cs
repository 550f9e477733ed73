namespace OrderEntry
{
    /// <summary>
    /// How an order entry lays out its panel of order-type parameters (GetAdvancedPanelSettings, which
    /// the derived entries adjust): the panel's height, the row height, the widths of the label and
    /// input columns and of the banner, whether each parameter shows its description banner, and the
    /// entry's own switches (market order, drag to submit, spin buttons, the comment's maximum length).
    /// The two renderings that set it name the same settings differently (PanelHeight/LeftControlHeight,
    /// LabelHeight/RowHeight, InverseInputWidth/LeftControlWidth, InputWidth/RightControlWidth: the
    /// entries set them to the same defaults); each pair is one value.
    /// </summary>
    public class AdvancedPanelSettings
    {
        public int? PanelHeight { get; set; }

        public int RowHeight { get; set; }

        public int LeftControlWidth { get; set; }

        public int RightControlWidth { get; set; }

        public int BannerWidth { get; set; }

        public bool ShowBanner { get; set; }

        public int Top { get; set; }

        public bool Market { get; set; }

        public bool DragToSubmit { get; set; }

        public bool AllowSpin { get; set; }

        public int OrderCommentMaxLength { get; set; }

        /// <summary>
        /// The grid layout the market-depth entry asks for (its parameters in ColumnCount columns of
        /// fixed-height controls, without labels): the panel's width, the controls' width range and
        /// height, the spacings, and how the panel sizes and anchors itself.
        /// </summary>
        public int PanelWidth { get; set; }

        public PanelLayoutMode LayoutMode { get; set; }

        public int MinControlWidth { get; set; }

        public int MaxControlWidth { get; set; }

        public int ControlHeight { get; set; }

        public int HorizontalSpacing { get; set; }

        public int VerticalSpacing { get; set; }

        public int ColumnCount { get; set; }

        public int ColumnSpacing { get; set; }

        public bool ShowLabels { get; set; } = true;

        public bool AutoSize { get; set; }

        public System.Windows.Forms.AnchorStyles Anchor { get; set; }
    }
}
