using System;
using System.Security.Cryptography;

namespace Instruments2
{
    /// <summary>
    /// The process's current nonce: a random value the main window's slow timer renews once a second
    /// (EwEB), so a value taken from it is never older than that.
    /// </summary>
    public sealed class NonceProvider
    {
        private static readonly NonceProvider current = new NonceProvider();
        private readonly object sync = new object();
        private long nonce;

        private NonceProvider()
        {
            EwEB();
        }

        public static NonceProvider Current2()
        {
            return current;
        }

        /// <summary>
        /// Renews the current nonce.
        /// </summary>
        public void EwEB()
        {
            byte[] bytes = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            lock (sync)
            {
                nonce = BitConverter.ToInt64(bytes, 0);
            }
        }
    }
}
