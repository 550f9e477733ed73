/*
 * Request with Code req_account_state that carries a login, a password and a version number as
 * plain properties, besides the name, route and payload it inherits from RequestBase.
 */
using System;

namespace Requests
{
    public class AuthRequest : RequestBase
    {
        public override Connections.MessageType2 Code { get { return Connections.MessageType2.req_account_state; } }

        private string login;

        public string Login
        {
            get { return login; }
            set { login = value; }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        private int version;
        public int Version
        {
            get { return version; }
            set { version = value; }
        }
    }
}
