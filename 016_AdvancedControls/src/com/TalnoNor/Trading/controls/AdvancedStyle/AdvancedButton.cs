namespace com.TalnoNor.Trading.controls.AdvancedStyle {
    public partial class AdvancedButton {
        /// <summary>
        /// Width in pixels of the split drop-down part at the right edge.
        /// </summary>
        const int DROPDOWN_WIDTH = 25;

        /// <summary>
        /// The width of the drop-down arrow part a form asks for (its designer's value); the button keeps it,
        /// and draws its split part DROPDOWN_WIDTH wide.
        /// </summary>
        public int SubItemsExpandWidth { get; set; } = DROPDOWN_WIDTH;

        // The names the forms set for Style and MainButtonGroupLocation.
        public AdvancedButtonStyle AdvancedButtonStyle {
            get => Style;
            set => Style = value;
        }

        public AdvancedButtonGroupLocation GroupLocation {
            get => MainButtonGroupLocation;
            set => MainButtonGroupLocation = value;
        }

        /// <summary>Where the text sits across the button (the text format's alignment; centred by default).</summary>
        public System.Drawing.StringAlignment TextAlignment {
            get => sf.Alignment;
            set { sf.Alignment = value; Invalidate(); }
        }

        /// <summary>Pixels the text keeps from the button's left edge (e.g. 8 for left-aligned drop-down text).</summary>
        private int textLeftOffset;
        public int TextLeftOffset {
            get => textLeftOffset;
            set { textLeftOffset = value; Invalidate(); }
        }
    }
}
