namespace Screens
{
    /// <summary>
    /// Asks the user for the confirmation code the server wants before it changes the password (the name entry
    /// dialog, empty at first, under the server's "needVerification" text). A typed code goes into the request, which the window then sends again; false when the
    /// user cancels or types nothing.
    /// </summary>
    public static class ConfirmCodeForm
    {
        public static bool Confirm(PasswordChangeRequest request)
        {
            string code = App.ConnectionSetup.RenameDialog.ShowRenameDialog(string.Empty, false, Charting.Localization2.Translate("screen.changepass.title"), Charting.Localization2.Translate("screen.changepass.needVerification"), null);
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }
            request.SetConfirmCode(code);
            return true;
        }
    }
}
