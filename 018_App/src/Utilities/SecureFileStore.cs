using System;
using System.IO;
using System.Text;
using System.Xml;
using Ionic.Zip;

namespace Utilities
{
	/// <summary>
	/// Reads and writes the program's data files (ScriptUtilities.LoadXmlFile, ReadFileBytes,
	/// ReadFileBlocks, WriteFileBytes: the history chunks of App.MarketHistory.HistoryFiles). A file
	/// is either plain or a zip archive whose first entry holds the content, optionally under
	/// Password; WriteBytes writes the archive form. No built-in key is provided: a file protected
	/// with a password the caller does not give cannot be read.
	/// </summary>
	public class SecureFileStore
	{
		/// <summary>
		/// The size of a block of ReadBlocks.
		/// </summary>
		private const int BlockSize = 4096;

		public string Password { get; set; }

		public void Read(string fileName, ref XmlDocument document)
		{
			if (document == null)
			{
				document = new XmlDocument();
			}
			document.LoadXml(Read(fileName));
		}

		public string Read(string fileName)
		{
			return Encoding.UTF8.GetString(ReadBytes(fileName));
		}

		public byte[] ReadBytes(string fileName)
		{
			long size;
			return ReadBlocks(fileName, -1, out size);
		}

		/// <summary>
		/// The first blocksCount blocks of the content (all of it when blocksCount is negative);
		/// size is the length of the whole content.
		/// </summary>
		public byte[] ReadBlocks(string fileName, int blocksCount, out long size)
		{
			if (!ZipFile.IsZipFile(fileName))
			{
				using (FileStream stream = File.OpenRead(fileName))
				{
					size = stream.Length;
					return ReadPart(stream, size, blocksCount);
				}
			}
			using (ZipFile zip = ZipFile.Read(fileName))
			{
				if (zip.Count == 0)
				{
					size = 0L;
					return new byte[0];
				}
				ZipEntry entry = zip[0];
				size = entry.UncompressedSize;
				using (Stream stream = string.IsNullOrEmpty(Password) ? entry.OpenReader() : entry.OpenReader(Password))
				{
					return ReadPart(stream, size, blocksCount);
				}
			}
		}

		public void WriteBytes(string fileName, byte[] bytes)
		{
			using (ZipFile zip = new ZipFile())
			{
				if (!string.IsNullOrEmpty(Password))
				{
					zip.Password = Password;
				}
				zip.AddEntry(Path.GetFileName(fileName), bytes);
				zip.Save(fileName);
			}
		}

		private static byte[] ReadPart(Stream stream, long size, int blocksCount)
		{
			long wanted = blocksCount < 0 ? size : Math.Min(size, (long)blocksCount * BlockSize);
			byte[] buffer = new byte[wanted];
			int read = 0;
			while (read < buffer.Length)
			{
				int n = stream.Read(buffer, read, buffer.Length - read);
				if (n <= 0)
				{
					break;
				}
				read += n;
			}
			if (read < buffer.Length)
			{
				Array.Resize(ref buffer, read);
			}
			return buffer;
		}
	}
}
