namespace GoogleAuthContracts
{
    /// <summary>
    /// What the authenticator set-up dialog is opened with: the user the second sign-in factor is set up for and the
    /// sign-in token the server handed out for that set-up.
    /// </summary>
    public class ConfigureInput
    {
        private readonly string userName;
        private readonly string token;

        public ConfigureInput(string userName, string token)
        {
            this.userName = userName;
            this.token = token;
        }

        public string GetUserName()
        {
            return userName;
        }

        public string GetToken()
        {
            return token;
        }
    }
}
