using System;
using System.Text;

namespace Charting
{
	/// <summary>
	/// Reads and writes the fields of the binary history records (history files, the codecs of
	/// App.Quotes.Serialization, the tick index of the history database). Numbers are in the
	/// machine's byte order, as the codecs read them back with BitConverter; the writers advance the
	/// offset by the field width. A fixed string is ASCII, cut or padded with zero bytes to its width.
	/// </summary>
	public static class ByteCodec
	{

		public static string ReadString(byte[] bytes, int offset, int length)
		{
			int end = offset;
			while (end < offset + length && end < bytes.Length && bytes[end] != 0)
			{
				end++;
			}
			return Encoding.ASCII.GetString(bytes, offset, end - offset);
		}

		public static void WriteInt32(byte[] bytes, ref int offset, int value)
		{
			Buffer.BlockCopy(BitConverter.GetBytes(value), 0, bytes, offset, 4);
			offset += 4;
		}

		public static void WriteInt64(byte[] bytes, ref int offset, long value)
		{
			Buffer.BlockCopy(BitConverter.GetBytes(value), 0, bytes, offset, 8);
			offset += 8;
		}

		public static void WriteDouble(byte[] bytes, ref int offset, double value)
		{
			Buffer.BlockCopy(BitConverter.GetBytes(value), 0, bytes, offset, 8);
			offset += 8;
		}

		public static void WriteFixedString(byte[] bytes, ref int offset, string value, int length)
		{
			byte[] text = Encoding.ASCII.GetBytes(value ?? string.Empty);
			int count = Math.Min(text.Length, length);
			Buffer.BlockCopy(text, 0, bytes, offset, count);
			Array.Clear(bytes, offset + count, length - count);
			offset += length;
		}
	}
}
