namespace ChartStyles
{
    /// <summary>
    /// How the property editor shows a setting and the settings that depend on it.
    /// </summary>
    public enum PropertyEditorKind
    {
        None = 0,
        Visible = 1,
        Hidden = 2,
        Indented = 3,
        Toggle = 4,
        ShowDependents = 5,
        EnableDependents = 6,
        HideandShowProps = 7,
        ComboBox = 8,
        /// <summary>The choices shown as radio buttons (the scalper's SL/TP offset mode).</summary>
        RadioButtons = 9,
        /// <summary>The setting laid out in the editor's first column.</summary>
        FirstColumn = 10,
        /// <summary>The plain editor (no dependent settings).</summary>
        Default = None,
        /// <summary>The back tester's name for the plain editor.</summary>
        Standart = None,
    }
}
