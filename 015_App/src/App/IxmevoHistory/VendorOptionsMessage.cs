using System.Collections;

namespace App.IxmevoHistory
{
    /// <summary>
    /// Changed settings of the simulated server and its history vendor (modelling scheme, trigger
    /// mode, users ...), as properties.
    /// </summary>
    internal class VendorOptionsMessage : EmulatorMessage
    {
        private readonly ArrayList properties;

        public VendorOptionsMessage(ArrayList properties)
        {
            this.properties = properties;
        }

        public override MessageType GetMessageType() => MessageType.VendorOptions;

        public ArrayList GetProperties() => properties;
    }
}
