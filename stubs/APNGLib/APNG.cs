// Stand-in for the third-party APNGLib library (animated PNG), which no package serves: the one
// member the terminal calls, Load, reads an animated PNG stream chunk by chunk. Theme.GetAPNG
// creates it; nothing reads the frames back.
using System;
using System.Collections.Generic;
using System.IO;

namespace APNGLib
{
    public class APNG
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        private readonly List<KeyValuePair<string, byte[]>> chunks = new List<KeyValuePair<string, byte[]>>();

        /// <summary>
        /// Reads the PNG signature and every chunk up to IEND; throws InvalidDataException when the
        /// stream is not a PNG or ends early.
        /// </summary>
        public void Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            BinaryReader reader = new BinaryReader(stream);
            byte[] signature = reader.ReadBytes(Signature.Length);
            for (int i = 0; i < Signature.Length; i++)
            {
                if (signature.Length != Signature.Length || signature[i] != Signature[i])
                    throw new InvalidDataException("Not a PNG stream.");
            }
            chunks.Clear();
            string type;
            do
            {
                byte[] length = reader.ReadBytes(4);
                byte[] name = reader.ReadBytes(4);
                if (length.Length < 4 || name.Length < 4)
                    throw new InvalidDataException("The PNG stream ends before IEND.");
                int size = (length[0] << 24) | (length[1] << 16) | (length[2] << 8) | length[3];
                type = System.Text.Encoding.ASCII.GetString(name);
                byte[] data = reader.ReadBytes(size);
                if (data.Length < size || reader.ReadBytes(4).Length < 4)
                    throw new InvalidDataException("The PNG stream ends inside chunk " + type + ".");
                chunks.Add(new KeyValuePair<string, byte[]>(type, data));
            }
            while (type != "IEND");
        }
    }
}
