namespace Screens
{
    /// <summary>
    /// The lower-case names the time-frame panel's Series code calls its numeric inputs by: the
    /// input's GetValue / SetValue / SetMinimum.
    /// </summary>
    internal static class TimeFramePropertiesPanelNumericNames
    {
        internal static decimal getValue(this AdvancedControls.NumericControl input)
        {
            return input.GetValue();
        }

        internal static void setValue(this AdvancedControls.NumericControl input, decimal value)
        {
            input.SetValue(value);
        }
    }
}
