using System.Collections;

namespace App.IxmevoHistory
{
    /// <summary>
    /// Asks the history vendor for its settings (the offline folder) and hands it the modelling
    /// scheme, as properties.
    /// </summary>
    internal class ParametersRequest : EmulatorMessage
    {
        private readonly ArrayList parameters;

        public ParametersRequest(ArrayList parameters)
        {
            this.parameters = parameters;
        }

        public override MessageType GetMessageType() => MessageType.Request;

        public ArrayList getParameters() => parameters;
    }
}
