using System.Collections;

namespace App.IxmevoHistory
{
    /// <summary>
    /// Asks the history vendor what it offers: its symbols and periods, its folder and modelling
    /// schemes, by name.
    /// </summary>
    internal class CustomBody : EmulatorMessage
    {
        private Hashtable parameters;

        public override MessageType GetMessageType() => MessageType.Parameters;

        public void setParameters(Hashtable parameters)
        {
            this.parameters = parameters;
        }

        public Hashtable getParameters() => parameters;
    }
}
