using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Screens
{
    /// <summary>
    /// Converts a password between plain text and the SecureString the account manager and the connections keep it in
    /// (the password change compares the stored password with the one typed and stores the new one).
    /// </summary>
    internal static class SecureStringHelper
    {
        public static SecureString ToSecureString(string text)
        {
            SecureString secure = new SecureString();
            if (text != null)
            {
                foreach (char c in text)
                {
                    secure.AppendChar(c);
                }
            }
            secure.MakeReadOnly();
            return secure;
        }

        public static string ToUnsecureString(SecureString secure)
        {
            if (secure == null)
            {
                return null;
            }
            IntPtr pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                if (pointer != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(pointer);
                }
            }
        }
    }
}
