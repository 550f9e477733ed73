namespace Screens
{
    /// <summary>
    /// The outcome of a password change request, as the server reports it (the request's
    /// GetErr / GetResult). ChangePasswordForm reads the server's CHPWD_ codes, the dialogs built
    /// on it (ChangePassword.cs) the same codes under their plain names.
    /// </summary>
    public enum ChangeResult
    {
        /// <summary>The password was changed.</summary>
        CHPWD_OK = 0,

        /// <summary>No answer or an unknown failure (the request's starting value).</summary>
        CHPWD_UnknownError = 1,

        /// <summary>The server asks for a confirmation code before it changes the password.</summary>
        CHPWD_WrongPM = 2,

        /// <summary>Too many attempts: the user is locked out and the dialog closes.</summary>
        Locked = 3,

        Success = CHPWD_OK,

        ConfirmationRequired = CHPWD_WrongPM
    }
}
