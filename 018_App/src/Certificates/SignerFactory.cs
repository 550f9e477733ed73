/*
 * Chooses and builds the ISigner for a certificate. CreateSigner checks the OID of the
 * certificate's public-key algorithm: one fixed OID gets a native signer created from the
 * certificate handle, and any other gets an RSA signer over the private key with SHA1. Each signer
 * owns a resource that Dispose releases, and the native signer reverses its output bytes before
 * returning them.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Certificates
{
    public static class SignerFactory
    {
        public static ISigner CreateSigner(X509Certificate2 certificate)
        {
            if (certificate == null)
                return null;

            // This is an exact string match, so any other OID takes the RSA path; there the `as`
            // cast gives null when the private key is absent or is not an
            // RSACryptoServiceProvider.
            if (certificate.PublicKey.Oid.Value == "1.3.6.1.4.1.5849.1.6.2")
                return new CapiMessageSigner(certificate.Handle);

            //RSA
            return new RsaMessageSigner(certificate.PrivateKey as RSACryptoServiceProvider);
        }
    }

    internal class RsaMessageSigner : ISigner, System.IDisposable
    {
        private RSACryptoServiceProvider _rsaProvider;

        public RsaMessageSigner(RSACryptoServiceProvider prov) { _rsaProvider = prov; }

        public void Dispose()
        {
            if (_rsaProvider != null)
                _rsaProvider.Clear();
        }

        public byte[] SignMessage(byte[] msg) { return _rsaProvider.SignData(msg, _rsaSHA1); }

        /// <summary>
        /// One SHA1 hash object is shared by every RsaMessageSigner and passed to SignData to
        /// select the hash.
        /// </summary>
        private static SHA1CryptoServiceProvider _rsaSHA1 = new SHA1CryptoServiceProvider();
    }

    internal class CapiMessageSigner : ISigner, System.IDisposable
    {
        private System.IntPtr _ptr = System.IntPtr.Zero;

        public CapiMessageSigner(System.IntPtr certPtr)
        {
            // If native creation throws, _ptr stays zero, and SignMessage then returns an empty
            // array instead of throwing.
            try { _ptr = SignatureNative.SignerCreateInstance(certPtr); }
            catch { _ptr = System.IntPtr.Zero; }
        }

        public void Dispose()
        {
            if (_ptr != System.IntPtr.Zero)
            {
                SignatureNative.SignerReleaseInstance(_ptr);
                _ptr = System.IntPtr.Zero;
            }
        }

        public byte[] SignMessage(byte[] message)
        {
            if (_ptr == System.IntPtr.Zero)
                return new byte[0];

            System.IntPtr sigPtr;
            // The native call returns a pointer to the signature bytes and reports their count
            // through sigPtr, which is read as a length, not as an address.
            System.IntPtr resultPtr = SignatureNative.SignerSignData(_ptr, message, (uint)message.Length, out sigPtr);

            byte[] sig = new byte[sigPtr.ToInt32()];

            // Copies the bytes one at a time from native memory; for example, a count of 64 gives
            // a 64-byte array.
            for (int i = 0; i < sigPtr.ToInt32(); i++)
            {
                sig[i] = System.Runtime.InteropServices.Marshal.ReadByte(resultPtr, i);
            }

            if (sigPtr != System.IntPtr.Zero)
                sigPtr = System.IntPtr.Zero;

            if (resultPtr != System.IntPtr.Zero)
                resultPtr = System.IntPtr.Zero;

            //getting little ending
            System.Array.Reverse(sig);

            return sig;
        }
    }
}
