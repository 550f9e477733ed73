namespace App.Trading.Gateway
{
    /// <summary>
    /// Why the server refused a logon: the error code of the logon reject (message 56). The
    /// cluster processor asks the user for a verification code on the last two.
    /// </summary>
    public enum ConnectResultCode : short
    {
        WrongLogin = 1,
        WrongPassword = 2,
        ApplicationNotAllowed = 3,
        TokenExpired = 4,
        WrongVerificationCode = 5,
        AdditionalVerificationRequired = 6
    }
}
