namespace Connections
{
    /// <summary>
    /// The answer to a request that the stream it is sent through fills in before SendMessageToVendor
    /// returns (as the SOAP queries read their Label afterwards): the server's error text, and the reply
    /// object, whose class depends on the request (an instrument, a strike set, a token ...). Both stay
    /// null while no answer came.
    /// </summary>
    public abstract partial class TerminalMessage
    {
        /// <summary>The error text the server answered with; null or empty when the request succeeded.</summary>
        public string azpe { get; set; }

        /// <summary>The reply the server sent for the request; null when none came.</summary>
        public object azpf { get; set; }
    }
}
