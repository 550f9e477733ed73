namespace GoogleAuthContracts
{
    /// <summary>What the authenticator set-up dialog gives back when the user confirmed it: the code they entered.</summary>
    public class ConfigureOutput
    {
        public string VerificationCode { get; set; }
    }
}
