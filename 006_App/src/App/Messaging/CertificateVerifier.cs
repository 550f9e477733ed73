using Certificates;
using System;
using System.Security.Cryptography.X509Certificates;

namespace App.Messaging
{
    /// <summary>
    /// Utility class for digital signature verification operations.
    /// </summary>
    internal partial class CertificateVerifier
    {
        private byte[] _certificateData;

        private IMessageVerifier _certificateIssuer;

        /// <summary>        
        /// Default constructor
        /// </summary>
        /// <param name="certificateBytes">Certificate data</param>
        public CertificateVerifier(byte[] certificateBytes)
        {
            // Any failure while loading the certificate leaves the issuer null, and Verify then
            // always returns false.
            try
            {
                _certificateData = certificateBytes;

                X509Certificate2 certificate = new X509Certificate2(certificateBytes);

                _certificateIssuer = VerifierFactory.CreateVerifier(certificate);
            }
            catch
            {
                _certificateIssuer = null;
            }
        }

        /// <summary>
        /// Verifies message data digital signature.
        /// </summary>
        /// <param name="msg">Message.</param>
        /// <param name="signature">Signature.</param>
        /// <returns>True - signature is valid, otherwise False.</returns>
        public bool Verify(byte[] msg, byte[] signature)
        {
            if (_certificateIssuer == null)
            {
                return false;
            }

            return _certificateIssuer.VerifyMessage(msg, signature);            
        }

        /// <summary>
        /// Writes certificate data to buffer.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        public void WriteCertificate(BinaryBuffer buffer)
        {
            // The length prefix is a short, so the format cannot carry certificate data of more
            // than 32767 bytes. The raw bytes are written even if the certificate failed to load.
            buffer.Write((short)_certificateData.Length);
            buffer.Write(_certificateData);
        }
    }
}
