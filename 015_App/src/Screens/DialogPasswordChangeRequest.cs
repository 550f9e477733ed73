using System.Collections;

namespace Screens
{
    /// <summary>
    /// The password change as the older dialogs of ChangePassword.cs word it (ChangePasswordDialog): the same request
    /// (PasswordChangeRequest) with the connection's properties and whether the account's own password is changed.
    /// </summary>
    public class DialogPasswordChangeRequest : PasswordChangeRequest
    {
        /// <summary>The connection's properties the dialog was opened with (its login settings).</summary>
        public ArrayList Properties { get; set; }

        /// <summary>True when the trading account's own password is changed (the dialog opened on a connection).</summary>
        public bool IsAccount { get; set; }
    }
}
