using Connections;

namespace Screens
{
    /// <summary>
    /// The change of the user's password as the change-password window sends it (ChangePasswordForm.BuildChangeRequest):
    /// the old and the new password and, on a second send, the confirmation code the user typed. It goes with the
    /// credentials code (the only request code for the user's credentials; no password request exists in the source to
    /// copy). The stream answers before SendMessageToVendor returns: the server's error text (azpe) or its reply (azpf).
    /// Until an answer comes, GetErr / GetResult give what the window preset (UnknownError / "Error"). The change's
    /// statuses are Connections.RequestRoute (Changed, NeedVerification, LockedAfterBruteForce ...; their Description
    /// is the "screen.changepass.*" key the window shows).
    /// </summary>
    public class PasswordChangeRequest : TerminalMessage
    {
        /// <summary>The text shown for a change the server accepted without a text of its own.</summary>
        public const string ChangedKey = "screen.changepass.changed";

        private string oldPassword;
        private string newPassword;
        private string confirmCode;
        private ChangeResult err = ChangeResult.CHPWD_UnknownError;
        private string result;

        public override MessageType2 Code => MessageType2.Credentials;

        public string OldPassword => oldPassword;

        public string NewPassword => newPassword;

        /// <summary>The confirmation code sent with the change (empty on the first send).</summary>
        public string ConfirmCode => confirmCode;

        public void SetOldPassword(string password) { oldPassword = password; }

        public void SetNewPassword(string password) { newPassword = password; }

        public void SetConfirmCode(string code) { confirmCode = code; }

        private bool IsAnswered => azpe != null || azpf != null;

        /// <summary>The server's status of the change when its reply is one (Connections.RequestRoute: the password
        /// change statuses, each described by its localization key); null otherwise.</summary>
        private RequestRoute? Status => azpf is RequestRoute status ? status : (RequestRoute?)null;

        /// <summary>
        /// The outcome: from the server's status when it sent one (Changed -> OK, NeedVerification -> the code is asked
        /// (CHPWD_WrongPM), LockedAfterBruteForce -> Locked, any other -> UnknownError); else OK when it answered without
        /// an error text, UnknownError when it refused; the preset value while no answer came.
        /// </summary>
        public ChangeResult GetErr()
        {
            if (!IsAnswered)
                return err;
            RequestRoute? status = Status;
            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case RequestRoute.Changed:
                        return ChangeResult.CHPWD_OK;
                    case RequestRoute.NeedVerification:
                        return ChangeResult.CHPWD_WrongPM;
                    case RequestRoute.LockedAfterBruteForce:
                        return ChangeResult.Locked;
                    default:
                        return ChangeResult.CHPWD_UnknownError;
                }
            }
            return string.IsNullOrEmpty(azpe) ? ChangeResult.CHPWD_OK : ChangeResult.CHPWD_UnknownError;
        }

        public void SetErr(ChangeResult value) { err = value; }

        /// <summary>
        /// The text to show: the key of the server's status when it sent one, its error text when it refused, its reply's
        /// text, or the "changed" key when it accepted silently; the preset (or a text the window set after the answer) otherwise.
        /// </summary>
        public string GetResult()
        {
            if (IsAnswered && !resultSetAfterAnswer)
            {
                RequestRoute? status = Status;
                if (status.HasValue)
                    return DescriptionOf(status.Value);
                if (!string.IsNullOrEmpty(azpe))
                    return azpe;
                string reply = azpf as string;
                return string.IsNullOrEmpty(reply) ? ChangedKey : reply;
            }
            return result;
        }

        /// <summary>The status's localization key (its Description attribute).</summary>
        private static string DescriptionOf(RequestRoute status)
        {
            System.Reflection.FieldInfo field = typeof(RequestRoute).GetField(status.ToString());
            object[] attributes = field == null ? new object[0] : field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return attributes.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description : status.ToString();
        }

        /// <summary>The window's text for the outcome: the preset before the send, its own wording after the answer.</summary>
        public void SetResult(string text)
        {
            result = text;
            resultSetAfterAnswer = IsAnswered;
        }

        private bool resultSetAfterAnswer;

        /// <summary>The count the message takes ({0}, the attempts left); -1: the answer carries none.</summary>
        public int GetErrorParameter() { return -1; }

        /// <summary>The second count (the minutes blocked); -1: the answer carries none.</summary>
        public int GetAdditionalParameter() { return -1; }
    }
}
