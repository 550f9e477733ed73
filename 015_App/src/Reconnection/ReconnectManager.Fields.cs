using System.Collections.Generic;

namespace Reconnection
{
    partial class ReconnectManager
    {
        private Dictionary<ClientConnection, ReconnectState> statesByConnection;
    }
}
