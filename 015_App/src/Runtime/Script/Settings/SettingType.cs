namespace Runtime.Script.Settings
{
    /// <summary>
    /// The editor a setting of an external component is shown with in the settings grid
    /// (SettingItem.Type; Settings.GenerateDynProperty maps each to the grid's type code).
    /// Hidden settings have no editor.
    /// </summary>
    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public enum SettingType
    {
        Hidden,
        TextBox,
        CheckBox,
        NumericUpDown,
        ComboBox,
        DateTimePicker,
        AccountLookup,
        InstrumentLookup,
        Password
    }
}
