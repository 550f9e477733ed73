namespace com.TalnoNor.Trading.controls.AdvancedStyle {
    public partial class AdvancedButton {
        /// <summary>
        /// Width in pixels of the split drop-down part at the right edge.
        /// </summary>
        const int DROPDOWN_WIDTH = 25;

        // The names the forms set for Style and MainButtonGroupLocation.
        public AdvancedButtonStyle AdvancedButtonStyle {
            get => Style;
            set => Style = value;
        }

        public AdvancedButtonGroupLocation GroupLocation {
            get => MainButtonGroupLocation;
            set => MainButtonGroupLocation = value;
        }
    }
}
