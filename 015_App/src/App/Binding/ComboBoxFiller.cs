namespace App.Binding
{
    /// <summary>
    /// Fills the settings form's list of chart symbols (field type 6: a mark's icon): one item a symbol, drawn as its
    /// icon, and selects the field's symbol.
    /// </summary>
    internal static class ComboBoxFiller
    {
        public static void Fill(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox comboBox, object selectedValue)
        {
            if (comboBox == null)
            {
                return;
            }
            global::Controls.SymbolComboHelper.InitializeSymbolCombo(comboBox, selectedValue);
        }
    }
}
