/*
 * Verification methods numbered 0 to 4; None is 0 and so is the default.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum VerificationMode
    {
        None = 0,
        Sms = 1,
        Email = 2,
        Fixed = 3,
        Token = 4,
    }
}
