namespace Screens
{
    partial class ChangePasswordDialog
    {
        /// <summary>The connection's order stream the change request is sent through.</summary>
        private Connections.TradeSession orderStream;
    }
}
