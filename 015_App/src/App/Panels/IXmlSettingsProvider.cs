namespace App.Panels
{
    /// <summary>
    /// A panel or control that keeps its state as XML in the saved workspace (the script explorer's XmlSettings, the
    /// order entry's XmlSettingsTemplate). Named only in those class lists; nothing calls through it.
    /// </summary>
    public interface IXmlSettingsProvider
    {
    }
}
