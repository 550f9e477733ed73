namespace App.PortfolioManagement.Charts
{
    /// <summary>
    /// A part of the model details view that holds no state of its own beyond what it draws (the allocation
    /// charts): its owner only recolours it after a theme change.
    /// </summary>
    public interface IEmptyControl
    {
        void ThemeChanged();
    }
}
