namespace App.Panels
{
    /// <summary>
    /// A panel that runs a screen of its own (the option trader panel: its option chain, analyzer and order screens
    /// in one window). Declared nowhere else and read by nothing: a marker the panel carries.
    /// </summary>
    public interface IScreenHandler
    {
    }
}
