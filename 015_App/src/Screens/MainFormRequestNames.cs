namespace Screens
{
    /// <summary>A request the main window sends through a connection's data cache (the user lists' request).</summary>
    internal static class MainFormRequestNames
    {
        extension(TradeHistory.DataCache2 cache)
        {
            /// <summary>Sends the request to the connection's vendor stream, which fills in its answer.</summary>
            public void SendRequest(Connection.IBrokerResponseCase request)
            {
                Connections.TerminalMessage message = request as Connections.TerminalMessage;
                if (cache != null && message != null)
                {
                    cache.SendToVendor(message);
                    Requests.RequestBase line = message as Requests.RequestBase;
                    if (line != null && !string.IsNullOrEmpty(line.Payload))
                    {
                        PreviewOf(cache).Handler?.Invoke(cache, new CommandLineEventArgs(line.Payload));
                    }
                }
            }

            /// <summary>
            /// Told each command line the cache sends (a request's line, the one the server echoes); the main window
            /// waits on it for the user lists.
            /// </summary>
            public System.EventHandler<CommandLineEventArgs> CommandLinePreview
            {
                get { return PreviewOf(cache).Handler; }
                set { PreviewOf(cache).Handler = value; }
            }
        }

        private sealed class CommandLinePreviewHolder
        {
            public System.EventHandler<CommandLineEventArgs> Handler;
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TradeHistory.DataCache2, CommandLinePreviewHolder> previews =
            new System.Runtime.CompilerServices.ConditionalWeakTable<TradeHistory.DataCache2, CommandLinePreviewHolder>();

        private static CommandLinePreviewHolder PreviewOf(TradeHistory.DataCache2 cache)
        {
            return previews.GetValue(cache, c => new CommandLinePreviewHolder());
        }
    }
}
