using App.PanelAccess;
using com.TalnoNor.Trading.cache;

namespace FormActivation
{
    /// <summary>
    /// How a panel type shows for the user: Enabled (its content) when his rights allow the
    /// panel (PanelDescriptor.ResolvePanelAccess), else Disabled (the not-allowed text).
    /// </summary>
    public static class DisplayModeResolver
    {
        public static PanelState Resolve(string panelType, User user)
        {
            if (user == null)
                user = global::Charting.UserSession.Current?.GetCurrentUser();
            return PanelDescriptor.ResolvePanelAccess(panelType, user) == PanelMode.Allowed ? PanelState.Enabled : PanelState.Disabled;
        }
    }
}
