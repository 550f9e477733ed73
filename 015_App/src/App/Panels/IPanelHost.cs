namespace App.Panels
{
    /// <summary>The part of the main window that hosts panels: whether it draws a panel's border, and whether it shows documents.</summary>
    public interface IPanelHost
    {
        bool DrawsBorderFor(ApplicationPanelBase panel);

        bool IsDocumentStyle { get; }
    }
}
