/*
 * Chooses and builds the IMessageVerifier for a certificate, using the same OID split as the
 * signer factory. The fixed OID gets a native verifier created on the certificate handle, and any
 * other OID gets an RSA verifier over the public key with SHA1. The native verifier reverses a
 * copy of the signature before checking it, which undoes the reversal the native signer applies.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Certificates
{
    public static class VerifierFactory
    {
        public static IMessageVerifier CreateVerifier(X509Certificate2 certificate)
        {
            if (certificate == null)
                return null;

            if (certificate.PublicKey.Oid.Value == "1.3.6.1.4.1.5849.1.6.2")
                return new CapiMessageVerifier(certificate.Handle);

            // The `as` cast gives null for a key that is not an RSACryptoServiceProvider, and
            // VerifyMessage then returns false.
            return new RsaMessageVerifier(certificate.PublicKey.Key as RSACryptoServiceProvider);
        }
    }

    internal class RsaMessageVerifier : IMessageVerifier, System.IDisposable
    {
        private RSACryptoServiceProvider _rsaProvider;

        public RsaMessageVerifier(RSACryptoServiceProvider prov) { _rsaProvider = prov; }

        public void Dispose()
        {
            if (_rsaProvider != null)
                _rsaProvider.Clear();
        }

        public bool VerifyMessage(byte[] msg, byte[] signature)
        {
            if (_rsaProvider == null)
                return false;

            return _rsaProvider.VerifyData(msg, CryptoConfig.MapNameToOID("SHA1"), signature);
        }
    }

    internal class CapiMessageVerifier : IMessageVerifier, System.IDisposable
    {
        private System.IntPtr _ptr = System.IntPtr.Zero;

        public CapiMessageVerifier(System.IntPtr certPtr)
        {
            // A failed native creation leaves _ptr at zero, so VerifyMessage returns false for
            // every message.
            try { _ptr = SignatureNative.VerifiyerCreateInstance(certPtr); }
            catch { _ptr = System.IntPtr.Zero; }

        }

        public void Dispose()
        {
            if (_ptr != System.IntPtr.Zero)
            {
                SignatureNative.VerifiyerReleaseInstance(_ptr);
                _ptr = System.IntPtr.Zero;
            }
        }

        public bool VerifyMessage(byte[] message, byte[] signature)
        {
            if (_ptr == System.IntPtr.Zero)
                return false;

            //getting big-ending
            byte[] reversed = (byte[])signature.Clone();
            // Reversing a clone leaves the caller's signature array unchanged.
            System.Array.Reverse(reversed);
            return SignatureNative.VerifySign(_ptr, message, (uint)message.Length, reversed, (uint)reversed.Length);
        }
    }
}
