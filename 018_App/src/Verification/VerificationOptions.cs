/*
 * Holds a verification mode, a file path and a token flag as public fields.
 */
using com.TalnoNor.Trading.util;

namespace Verification
{
    public class VerificationOptions
    {
        public VerificationMode mode;
        public string filePath;
        public bool token;
    }
}
