namespace AlertActions
{
    /// <summary>
    /// The mark of a control shown as the content of a settings window's page (the alerts table
    /// of the panel settings); nothing is called through it.
    /// </summary>
    public interface IWindowContent
    {
    }
}
