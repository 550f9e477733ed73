using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GoogleAuthService
{
    /// <summary>
    /// Stand-in for the broker's authenticator-app set-up service (the second sign-in factor), which is not rebuilt
    /// here: no server registers the secret or draws its QR code. It makes a new random secret for the user (base32,
    /// as authenticator apps take it), tells the set-up dialog when the secret changed, gives a blank placeholder in
    /// place of the QR code, and checks an entered code against the secret with the time-based one-time password rule
    /// the apps use (30-second steps, 6 digits, the neighbouring step accepted). The server's own check of the code
    /// at sign-in stays where it is.
    /// </summary>
    public class AuthenticatorSetup
    {
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        private const int SecretLength = 20;
        private const int StepSeconds = 30;
        private const int Digits = 6;

        private readonly TradeHistory.DataCache2 cache;
        private readonly string userName;
        private readonly string token;
        private byte[] secret;
        private Action secretChanged;

        public AuthenticatorSetup(TradeHistory.DataCache2 cache, string userName, string token)
        {
            this.cache = cache;
            this.userName = userName;
            this.token = token;
        }

        public void AddSecretChangedHandler(Action handler)
        {
            secretChanged += handler;
        }

        public void RemoveSecretChangedHandler(Action handler)
        {
            secretChanged -= handler;
        }

        /// <summary>A new random secret replaces the one before.</summary>
        public void GenerateSecret()
        {
            secret = new byte[SecretLength];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(secret);
            }
            secretChanged?.Invoke();
        }

        /// <summary>The secret as the user types it into the app (base32; empty before one is made).</summary>
        public string GetSecretKey()
        {
            return secret == null ? string.Empty : ToBase32(secret);
        }

        /// <summary>The QR code's place: a blank 80 x 80 picture (no QR code is drawn here).</summary>
        public byte[] GetQrCodeImage()
        {
            using (Bitmap bitmap = new Bitmap(80, 80))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>The format of GetQrCodeImage's bytes.</summary>
        public string GetQrCodeCaption()
        {
            return "png";
        }

        /// <summary>Whether the code is the one the app shows now for the secret (or one step before / after).</summary>
        public bool VerifyCode(string code)
        {
            if (secret == null || string.IsNullOrWhiteSpace(code))
            {
                return false;
            }
            string entered = code.Replace(" ", string.Empty).Trim();
            long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / StepSeconds;
            for (long offset = -1; offset <= 1; offset++)
            {
                if (ComputeCode(step + offset) == entered)
                {
                    return true;
                }
            }
            return false;
        }

        private string ComputeCode(long step)
        {
            byte[] counter = BitConverter.GetBytes(step);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(counter);
            }
            byte[] hash;
            using (HMACSHA1 hmac = new HMACSHA1(secret))
            {
                hash = hmac.ComputeHash(counter);
            }
            int offset = hash[hash.Length - 1] & 0x0F;
            int binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            int value = binary % 1000000;
            return value.ToString("D" + Digits);
        }

        private static string ToBase32(byte[] data)
        {
            StringBuilder result = new StringBuilder();
            int buffer = 0;
            int bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    result.Append(Base32Alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }
            if (bits > 0)
            {
                result.Append(Base32Alphabet[(buffer << (5 - bits)) & 31]);
            }
            return result.ToString();
        }
    }
}
