/*
 * Which credentials the login screen asks for: login and password, login only, a token, or none.
 */
namespace com.TalnoNor.Trading
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum LoginScreenMode
    {
        LoginPassword,
        Login,
        Token,
        None
    }
}
