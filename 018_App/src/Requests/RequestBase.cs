/*
 * Abstract base for requests that adds a name, a route and a string payload to TerminalMessage;
 * the subclasses shown here each supply their own Code.
 */
namespace Requests
{
    public abstract class RequestBase : Connections.TerminalMessage
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private Connections.RequestRoute route;
        public Connections.RequestRoute Route
        {
            get { return route; }
            set { route = value; }
        }

        private string payload;

        public string Payload
        {
            get { return payload; }
            set { payload = value; }
        }
    }
}
