/*
 * Describes one server request as a request type plus three strings: ServerMethod, ServerKeyReturn
 * and ServerTagName. The strings start empty, and the constructor sets all four fields.
 */
namespace Charting
{
    public class ServerCommand
    {
        public RequestType RequestType;
        public string ServerMethod = "";
        public string ServerKeyReturn = "";
        public string ServerTagName = "";

        public ServerCommand(RequestType type, string serverMethod, string serverKeyReturn, string serverTagName)
        {
            this.RequestType = type;
            this.ServerMethod = serverMethod;
            this.ServerKeyReturn = serverKeyReturn;
            this.ServerTagName = serverTagName;
        }
    }
}
