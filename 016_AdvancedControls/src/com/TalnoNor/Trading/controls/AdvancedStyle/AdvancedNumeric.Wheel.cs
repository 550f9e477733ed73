namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    public partial class AdvancedNumeric
    {
        /// <summary>
        /// Whether the mouse wheel steps the value (as the up/down buttons do); when cleared the wheel's
        /// messages are still taken by the box and change nothing.
        /// </summary>
        public bool AllowWheel { get; set; } = true;
    }
}
