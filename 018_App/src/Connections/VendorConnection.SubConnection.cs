namespace Connections
{
    public partial class VendorConnection
    {
        /// <summary>
        /// The connection was made under another one in the connection manager (a sub connection of the selected
        /// connection), not as a connection of its own at the top level.
        /// </summary>
        public bool IsSubConnection { get; set; }
    }
}
