namespace App.Panels
{
    /// <summary>
    /// A panel is one of the program's identified items: the client API finds it by its GUID, which it gets as
    /// the program's other controls do (SessionIdProvider: only while the client API is installed).
    /// </summary>
    public abstract partial class ApplicationPanelBase : App.Shared.IIdentifiedItem
    {
        private readonly string sessionGuid = App.Shared.SessionIdProvider.CreateSessionGuid();

        string App.Shared.IIdentifiedItem.Guid
        {
            get { return sessionGuid; }
        }
    }
}
