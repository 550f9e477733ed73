namespace App.Panels
{
    /// <summary>The commands of a panel's header menu.</summary>
    public enum PanelCommand
    {
        Separator,
        Help,
        Autohide,
        Detach,
        Attach,
        TopMost,
        CopyPanel,
        FullScreen,
        ShowToolBar
    }
}
