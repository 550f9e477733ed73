namespace Connection
{
    /// <summary>
    /// A request naming one model of a portfolio system (the system's model message: system id, then
    /// model id); the models panel sends it to remove the model.
    /// </summary>
    public class ModelSelectionRequest : Connections.SystemModelMessage
    {
        public ModelSelectionRequest(int systemId, int modelId)
            : base(systemId, modelId)
        {
        }
    }
}
