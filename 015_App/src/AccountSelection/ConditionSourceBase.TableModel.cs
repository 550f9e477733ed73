namespace AccountSelection
{
    /// <summary>A list of conditions is shown by the settings form's table editor: its rows are GetEnumerator's.</summary>
    public abstract partial class ConditionSourceBase<TValue> : App.Binding.ISettingsTableModel
    {
    }
}
