using TradeHistory;

namespace Screens
{
    public partial class ChangePasswordScreen
    {
        /// <summary>
        /// The vendor connection of the screen's data cache (TradeApplication's connection of the cache's route, as the
        /// cache itself finds it); null when there is none. Read again at each use, as the send expects.
        /// </summary>
        private Connections.VendorConnection connection
        {
            get
            {
                return Cache == null ? null : TradeApplication.Instance.Connections?[Cache.RouteName];
            }
        }
    }
}
