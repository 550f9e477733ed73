using System.IO;
using System.Reflection;
namespace App.Charting
{
	/// <summary>
	/// this uses the stream, readers only read one record (and possibly a buffer of several records)
	/// ALSO NOTE: position for the reader stream may NOT match what is in the file, for example header bytes
	/// so you need to check the real file position of the first record.
	/// </summary>
	public static class StreamReaderExtensions
	{
		/// <summary>
		/// Private StreamReader fields are read by name; if a runtime names them differently
		/// GetField returns null and the calls below throw.
		/// </summary>
		private static readonly FieldInfo charPosField = typeof(StreamReader).GetField("charPos", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
		private static readonly FieldInfo byteLenField = typeof(StreamReader).GetField("byteLen", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
		private static readonly FieldInfo charBufferField = typeof(StreamReader).GetField("charBuffer", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// The byte position of the next character the reader will return, which differs from
		/// BaseStream.Position because the reader reads ahead in blocks.
		/// </summary>
		public static long GetActualPosition(this StreamReader reader)
		{
			int byteLen = (int)byteLenField.GetValue(reader);
			// Start at the byte where the current buffer began, then add the bytes of the
			// characters already handed out.
			long position = reader.BaseStream.Position - byteLen;
			int charPos = (int)charPosField.GetValue(reader);
			if (charPos > 0)
			{
				char[] charBuffer = (char[])charBufferField.GetValue(reader);
				// Re-encoding the consumed characters assumes one encoded form per character; a
				// byte-order mark or an invalid byte sequence would change the count.
				int bytesConsumed = reader.CurrentEncoding.GetBytes(charBuffer, 0, charPos).Length;
				position += bytesConsumed;
			}

			return position;
		}

		public static void SetActualPosition(this StreamReader reader, long position)
		{
			// The buffer must be discarded before seeking, or the reader would keep returning
			// characters read ahead from the old position.
			reader.DiscardBufferedData();
			reader.BaseStream.Seek(position, SeekOrigin.Begin);
		}
	}
}
