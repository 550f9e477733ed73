/*
 * Serializes values into a growable byte list and reads them back through one cursor, so a message
 * built with the Write overloads is parsed with the Read methods in the same order. Multi-byte
 * numbers go most significant byte first: writers reverse the BitConverter output and readers fill
 * their arrays back to front, so on a little-endian host the int 1 becomes 00 00 00 01. Writes
 * always append and never move the cursor, reads advance it, and Rewind puts it back to the start.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.util;
    using System;
    using System.Collections.Generic;
    using System.Text;

    internal class BinaryBuffer
    {
        /// <summary>
        /// Reads index this list directly, so reading past Count throws ArgumentOutOfRangeException
        /// rather than yielding a default value.
        /// </summary>
        private List<byte> bytes;
        /// <summary>
        /// Index of the next byte to read, shared by every Read method and untouched by Write.
        /// </summary>
        private int position;
        private static Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// The bytes are copied into a new list, so later changes to the source do not reach this
        /// buffer.
        /// </summary>
        public BinaryBuffer(IEnumerable<byte> bytes)
        {
            this.bytes = new List<byte>(bytes);
        }

        public BinaryBuffer() : this(100)
        {
        }

        public BinaryBuffer(int capacity)
        {
            this.bytes = new List<byte>(capacity);
        }

        public void Rewind()
        {
            this.position = 0;
        }

        public bool EndOfBuffer
        {
            get
            {
                return (this.position >= this.bytes.Count);
            }
        }

        public int Length
        {
            get
            {
                return this.bytes.Count;
            }
        }

        public double ReadDouble()
        {
            byte[] value = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                value[7 - i] = this.bytes[this.position++];
            }
            return BitConverter.ToDouble(value, 0);
        }

        public DateTime ReadDateTime()
        {
            // Reads an 8-byte value, passes it through Utils.tomilliseconds and uses the result as
            // the tick count of a UTC DateTime; Write(DateTime) produces its value through
            // Utils.toTicks.
            return new DateTime(Utils.tomilliseconds(this.ReadLong()), DateTimeKind.Utc);
        }

        public float ReadFloat()
        {
            byte[] value = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                value[3 - i] = this.bytes[this.position++];
            }
            return BitConverter.ToSingle(value, 0);
        }

        public int ReadInt()
        {
            byte[] value = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                value[3 - i] = this.bytes[this.position++];
            }
            return BitConverter.ToInt32(value, 0);
        }

        public long ReadLong()
        {
            byte[] value = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                value[7 - i] = this.bytes[this.position++];
            }
            return BitConverter.ToInt64(value, 0);
        }

        public string ReadString()
        {
            // Two-byte length prefix, high byte first: bytes 01 02 give 258, followed by that many
            // UTF-8 bytes.
            int length = this.bytes[this.position + 1] | (this.bytes[this.position] << 8);
            this.position += 2;
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = this.bytes[this.position++];
            }
            // Every NUL character is removed, not only trailing padding, so text written with
            // embedded NULs reads back shorter.
            return encoding.GetString(data, 0, length).Replace("\0", "");
        }

        public byte ReadByte()
        {
            return this.bytes[this.position++];
        }

        public void ReadBytes(int length, byte[] destArray, int destOffset)
        {
            // Copies the whole list to an array, then takes length bytes from the cursor;
            // BlockCopy throws if fewer remain.
            Buffer.BlockCopy(this.bytes.ToArray(), this.position, destArray, destOffset, length);
            this.position += length;
        }

        public short ReadShort()
        {
            // Built arithmetically from the high and low byte, so host byte order does not matter:
            // FF FE gives 65534, which the short cast turns into -2.
            short num = (short) ((this.bytes[this.position] * 0x100) + this.bytes[this.position + 1]);
            this.position += 2;
            return num;
        }

        public BinaryBuffer ReadSlice(int length)
        {
            // GetRange copies the bytes, so the slice has its own cursor at 0 and shares no
            // storage with this buffer.
            List<byte> range = this.bytes.GetRange(this.position, length);
            this.position += length;
            return new BinaryBuffer(range);
        }

        public byte[] ToArray()
        {
            return this.bytes.ToArray();
        }

        public bool ReadBool()
        {
            // Only the byte 1 reads as true; 0, 2 or any other value reads as false.
            return (this.bytes[this.position++] == 1);
        }

        public void Write(byte value)
        {
            this.bytes.Add(value);
        }

        public void Write(short value)
        {
            byte[] data = BitConverter.GetBytes(value);
            this.bytes.Add(data[1]);
            this.bytes.Add(data[0]);
        }

        public void Write(BinaryBuffer buffer)
        {
            // Appends every byte of the other buffer, whatever its read position.
            this.bytes.AddRange(buffer.bytes);
        }

        public void Write(byte[] value)
        {
            this.bytes.AddRange(value);
        }

        public void Write(bool value)
        {
            this.bytes.Add(value ? ((byte) 1) : ((byte) 0));
        }

        public void Write(double value)
        {
            byte[] collection = BitConverter.GetBytes(value);
            Array.Reverse(collection);
            this.bytes.AddRange(collection);
        }

        public void Write(DateTime value)
        {
            long ticks = Utils.toTicks(value.Ticks);
            this.Write(ticks);
        }

        public void Write(float value)
        {
            byte[] collection = BitConverter.GetBytes(value);
            Array.Reverse(collection);
            this.bytes.AddRange(collection);
        }

        public void Write(int value)
        {
            byte[] collection = BitConverter.GetBytes(value);
            Array.Reverse(collection);
            this.bytes.AddRange(collection);
        }

        public void Write(long value)
        {
            byte[] collection = BitConverter.GetBytes(value);
            Array.Reverse(collection);
            this.bytes.AddRange(collection);
        }

        public void Write(string value)
        {
            // A null string is written with a zero length prefix, so it reads back as an empty
            // string.
            byte[] data = (value != null) ? Encoding.UTF8.GetBytes(value) : new byte[0];
            byte[] collection = BitConverter.GetBytes((short) data.Length);
            Array.Reverse(collection);
            this.bytes.AddRange(collection);
            this.bytes.AddRange(data);
        }
    }
}
