namespace Forms2
{
    /// <summary>
    /// The panels the dialogs are laid out with (header, list, buttons areas): the program's
    /// panel with a line of the theme along any of its sides (AdvancedControls.AdvancedPanel).
    /// </summary>
    public class PanelControl : AdvancedControls.AdvancedPanel
    {
    }
}
