/*
 * Holds a single additional path string as a public field.
 */
namespace Verification
{
    public class VerificationTarget
    {
        public string additionalPath;
    }
}
