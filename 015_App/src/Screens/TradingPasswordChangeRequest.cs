namespace Screens
{
    /// <summary>
    /// The password change of the trading screen (ChangePasswordScreen): the same request (PasswordChangeRequest) read
    /// through one error text - the server's when it refused, the screen's own (e.g. "Connection lost.") when it set
    /// one, null when the change went through or no answer came.
    /// </summary>
    public class TradingPasswordChangeRequest : PasswordChangeRequest
    {
        private string error;

        public void SetError(string text) { error = text; }

        public string GetError()
        {
            if (error != null)
                return error;
            return string.IsNullOrEmpty(azpe) ? null : azpe;
        }
    }
}
