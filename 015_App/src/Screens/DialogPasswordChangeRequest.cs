using System.Collections;

namespace Screens
{
    /// <summary>
    /// The password change as the older dialogs of ChangePassword.cs word it (ChangePasswordDialog): the same request
    /// (PasswordChangeRequest) with the connection's properties and whether the account's own password is changed, the
    /// outcome read as a ChangeResult, the text as a message key with up to two counts, and the confirmation code under
    /// its longer name.
    /// </summary>
    public class DialogPasswordChangeRequest : PasswordChangeRequest
    {
        /// <summary>The connection's properties the dialog was opened with (its login settings).</summary>
        public ArrayList Properties { get; private set; }

        /// <summary>True when the trading account's own password is changed (the dialog opened on a connection).</summary>
        public bool IsAccount { get; private set; }

        public void SetProperties(ArrayList properties) { Properties = properties; }

        public void SetIsAccount(bool isAccount) { IsAccount = isAccount; }

        /// <summary>The outcome (= GetErr).</summary>
        public new ChangeResult GetResult() { return GetErr(); }

        /// <summary>The text to show, a localization key or the server's text (= the base request's result text).</summary>
        public string GetMessageKey() { return base.GetResult(); }
    }
}
