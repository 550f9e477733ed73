/*
 * Holds the settings one connection logs in with as plain read/write properties, plus two derived
 * views: Login mirrors Origin, and IsTestMode checks whether Name equals the tester route's name
 * with a case-sensitive comparison. The VendorConnection constructor takes a snapshot of a live
 * connection's settings. Clone and CopyTo copy the six stored values, so a copy can be edited
 * without touching the source.
 */
namespace Connections
{
    /// <summary>
    /// Defines datasource login parameters.
    /// </summary>
    public class ConnectionParams : ParamsBase
    {
        private bool isSsl;
        private string url;
        private string origin;
        private string protocol;
        private string extensions;
        private string name;

        public bool IsSsl
        {
            get => isSsl;
            set => isSsl = value;
        }

        public string Url
        {
            get => url;
            set => url = value;
        }

        public string Origin
        {
            get => origin;
            set => origin = value;
        }

        public string Protocol
        {
            get => protocol;
            set => protocol = value;
        }

        public string Extensions
        {
            get => extensions;
            set => extensions = value;
        }

        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// The user name the connection logs in with (kept as Origin).
        /// </summary>
        public string Login => Origin;

        /// <summary>
        /// The back-testing connection (named after the TESTER route) logs in to the emulator.
        /// </summary>
        public bool IsTestMode => Name == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString();

        /// <summary>
        /// Returns a new instance filled through CopyTo, so it carries only the six properties
        /// declared in this class.
        /// </summary>
        public ConnectionParams Clone()
        {
            var connectionParams = new ConnectionParams();
            CopyTo(connectionParams);
            return connectionParams;
        }

        public void CopyTo(ConnectionParams connectionParams)
        {
            connectionParams.IsSsl = IsSsl;
            connectionParams.Url = Url;
            connectionParams.Origin = Origin;
            connectionParams.Protocol = Protocol;
            connectionParams.Extensions = Extensions;
            connectionParams.Name = Name;
        }

        public ConnectionParams()
        {
        }

        /// <summary>
        /// The property names differ from the connection's: UserName is stored as Origin, so Login
        /// returns it, HostName is stored as Url and CustomerNo as Extensions.
        /// </summary>
        public ConnectionParams(VendorConnection connection)
        {
            IsSsl = connection.UseSsl;
            Url = connection.HostName;
            Origin = connection.UserName;
            Protocol = connection.Password;
            Extensions = connection.CustomerNo;
            Name = connection.Name;
        }
    }
}
