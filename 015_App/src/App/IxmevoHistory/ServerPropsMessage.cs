using System.Collections;

namespace App.IxmevoHistory
{
    /// <summary>
    /// Asks the simulated server for its settings; the server fills them in, by name.
    /// </summary>
    internal class ServerPropsMessage : EmulatorMessage
    {
        private Hashtable serverProperties = new Hashtable();

        public override MessageType GetMessageType() => MessageType.ServerProperties;

        public Hashtable GetServerProperties() => serverProperties;

        public void SetServerProperties(Hashtable properties)
        {
            serverProperties = properties;
        }
    }
}
