namespace App.Binding
{
    /// <summary>
    /// The connection settings the settings form shows as they are in use (not as stored): the mail server's password
    /// the program sends its mails with (the mailer holds it decrypted).
    /// </summary>
    internal sealed class UiConnectionsProvider
    {
        private static readonly UiConnectionsProvider instance = new UiConnectionsProvider();

        public static UiConnectionsProvider Instance()
        {
            return instance;
        }

        public string GetSmtpPassword()
        {
            return global::Charting.SmtpMailer.Instance.SmtpPassword;
        }
    }
}
