using Connections;

namespace App.IxmevoHistory
{
    /// <summary>
    /// The kinds of the back-tester's messages to the simulated trade server and its history
    /// vendor.
    /// </summary>
    internal enum MessageType
    {
        Connect,
        Disconnect,
        VendorOptions,
        ServerProperties,
        Subscribe,
        Request,
        Parameters
    }

    /// <summary>
    /// A message of the back-tester to the simulated trade server (tester mode); it never goes to a
    /// server.
    /// </summary>
    internal abstract class EmulatorMessage : TerminalMessage
    {
        public override MessageType2 Code => MessageType2.Config;

        public abstract MessageType GetMessageType();
    }
}
