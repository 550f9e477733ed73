using com.TalnoNor.Trading.Alerts;

namespace AlertManagement
{
    /// <summary>
    /// The forms the alert screen applies an edited alert with: a new one is created on the
    /// server, an existing one modified.
    /// </summary>
    public partial class AlertManager
    {
        public static AlertManager Current2() { return Instance; }
    }
}
