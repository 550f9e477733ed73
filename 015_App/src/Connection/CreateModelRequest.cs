namespace Connection
{
    /// <summary>
    /// The request for a new model in a portfolio system: the system's model message with no model id
    /// yet (0), carrying the new model's name and description. It is answered like the other requests:
    /// successful when the answer came without an error text.
    /// </summary>
    public class CreateModelRequest : Connections.SystemModelMessage, IBrokerResponseCase
    {
        public CreateModelRequest(int systemId, string name, string description)
            : base(systemId, 0)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; private set; }

        public com.TalnoNor.Trading.message.Message WaitResponse()
        {
            return azpf as com.TalnoNor.Trading.message.Message;
        }

        public bool IsSuccessful()
        {
            return IsLast && string.IsNullOrEmpty(azpe);
        }

        public System.Collections.IEnumerable GetResults()
        {
            if (azpf == null)
                return new object[0];
            return azpf as System.Collections.IEnumerable ?? new object[] { azpf };
        }
    }
}
