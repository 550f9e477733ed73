namespace Forms2
{
    /// <summary>
    /// The number box of the dialogs and the grid's cell editors: the program's numeric control
    /// (AdvancedControls.NumericControl) under the name these screens give it.
    /// </summary>
    public class NumericWrapper : AdvancedControls.NumericControl
    {
        public NumericWrapper()
        {
        }

        /// <summary>Wraps the given number box (the settings form makes the box first).</summary>
        public NumericWrapper(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric numeric)
            : base(numeric)
        {
        }

        /// <summary>
        /// Commits text typed but not applied yet: reading the box's value validates its text (NumericUpDown
        /// does so while the user is editing), so the grid reads the number the user typed.
        /// </summary>
        public void ApplyManual()
        {
            decimal unused = InnerNumeric.Value;
        }
    }
}
