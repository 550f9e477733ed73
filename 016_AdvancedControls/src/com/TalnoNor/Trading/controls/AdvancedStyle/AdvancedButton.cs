namespace com.TalnoNor.Trading.controls.AdvancedStyle {
    public partial class AdvancedButton {
        /// <summary>
        /// Width in pixels of the split drop-down part at the right edge.
        /// </summary>
        const int DROPDOWN_WIDTH = 25;
    }
}
