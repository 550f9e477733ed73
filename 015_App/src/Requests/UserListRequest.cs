namespace Requests
{
    /// <summary>
    /// The request for one kind of the user's lists (baskets, watch lists, saved requests, custom groups): the user
    /// and the list kind travel as the command line the server echoes when it answers ({"iu":user,"ia":0,"pi":kind},
    /// the line the main window waits for), sent as an account request; the stream fills in the answer
    /// (Connection.IBrokerResponseCase).
    /// </summary>
    public class UserListRequest : RequestBase, Connection.IBrokerResponseCase
    {
        private int userId;
        private int listType;

        public UserListRequest()
        {
            Name = "UserList";
            UpdatePayload();
        }

        public override Connections.MessageType2 Code { get { return Connections.MessageType2.req_acc_operation; } }

        public void SetUserId(int id)
        {
            userId = id;
            UpdatePayload();
        }

        public void SetListType(int type)
        {
            listType = type;
            UpdatePayload();
        }

        public com.TalnoNor.Trading.message.Message WaitResponse()
        {
            return azpf as com.TalnoNor.Trading.message.Message;
        }

        public bool IsSuccessful()
        {
            return string.IsNullOrEmpty(azpe) && azpf != null;
        }

        public System.Collections.IEnumerable GetResults()
        {
            if (azpf == null)
                return new object[0];
            return azpf as System.Collections.IEnumerable ?? new object[] { azpf };
        }

        private void UpdatePayload()
        {
            Payload = "{\"iu\":" + userId + ",\"ia\":0,\"pi\":" + listType + "}";
        }
    }
}
