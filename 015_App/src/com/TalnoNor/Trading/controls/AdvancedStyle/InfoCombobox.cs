namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// The order entry's order-type selector: the themed drop-down list (AdvancedComboBox) under the
    /// name the order entry gives it; its description is the tooltip the order entry sets on it.
    /// </summary>
    public class InfoCombobox : AdvancedComboBox
    {
        /// <summary>The information text about the selected entry the screen keeps with the box (null: none).</summary>
        public string InfoMessage { get; set; }
    }
}
