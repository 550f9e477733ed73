/*
 * Request with Code req_acc_operation that carries a single token string.
 */
namespace Requests
{
    public class TokenRequest : RequestBase
    {
        public override Connections.MessageType2 Code { get { return Connections.MessageType2.req_acc_operation; } }

        private string token;
        public string Token
        {
            get { return token; }
            set { token = value; }
        }
    }
}
