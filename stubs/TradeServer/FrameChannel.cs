// Stand-in for the broker's trading server: the wire frames, read and written with the terminal's own
// codec. A frame is a 4-byte big-endian length and a body of tag/value fields (FieldSet).
using System;
using System.IO;
using App.Messaging;
using FieldModel;

namespace TradeServer
{
    internal class FrameChannel
    {
        private readonly Stream stream;
        private readonly object writeLock = new object();

        public FrameChannel(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// The next message, or null when the peer has closed the connection.
        /// </summary>
        public FieldSet Read()
        {
            byte[] head = ReadExactly(4);
            if (head == null)
                return null;
            int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
            byte[] body = ReadExactly(length);
            if (body == null)
                return null;
            FieldSet fields = new FieldSet();
            fields.Read(new BinaryBuffer(body));
            return fields;
        }

        public void Write(FieldSet fields)
        {
            BinaryBuffer buffer = new BinaryBuffer();
            fields.Write(buffer, int.MaxValue);
            byte[] body = buffer.ToArray();
            byte[] frame = new byte[body.Length + 4];
            frame[0] = (byte)(body.Length >> 24);
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Array.Copy(body, 0, frame, 4, body.Length);
            lock (writeLock)
            {
                stream.Write(frame, 0, frame.Length);
                stream.Flush();
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return data;
        }
    }
}
