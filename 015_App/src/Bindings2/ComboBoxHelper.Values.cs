namespace Bindings2
{
    public static partial class ComboBoxHelper
    {
        /// <summary>
        /// Puts a setting's value into its choice box (the main window hands this to the settings as their value
        /// applier): the item with that value, else the one with that text.
        /// </summary>
        public static void ApplyValue(object combo, object value)
        {
            setComboBox(combo, value);
        }
    }
}
