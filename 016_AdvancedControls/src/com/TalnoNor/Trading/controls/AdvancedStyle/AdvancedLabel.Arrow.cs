namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    public partial class AdvancedLabel
    {
        /// <summary>
        /// The designer's switch for a selector label's auto-expand arrow. This label draws no such arrow, so the
        /// switch is kept and changes nothing.
        /// </summary>
        public bool DontDrawAutoExpandArrow { get; set; }
    }
}
