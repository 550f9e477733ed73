/*
 * Holds process-wide static delegates that stay null until other code assigns them.
 */
using System;

namespace Core.Json
{
    public class CallbackHolder
    {
        public static Func<Verification.VerificationOptions, Verification.VerificationTarget> Converter;

        public static Action<String, String> LogAction;

        public static Func<Boolean> IsAvailable;
    }
}
