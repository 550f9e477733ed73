/*
 * Holds one registered language file's locale code, display name, path and expected hash, and
 * reads and checks its content. ReadContent reads the whole file as text and returns it decrypted
 * by CryptoHelper.DecryptTripleDes. VerifyHash hashes that decrypted text with
 * BrandingManager.ComputeSha256Hex and compares the result with FileHash.
 */
using System.IO;

namespace Charting
{
	public class LanguageFile
	{
		private string locale;

		private string languageName;

		private string filePath;

		private string fileHash;

		public string Locale
		{
			get
			{
				return this.locale;
			}
			private set
			{
				this.locale = value;
			}
		}

		public string LanguageName
		{
			get
			{
				return this.languageName;
			}
			private set
			{
				this.languageName = value;
			}
		}

		public string FilePath
		{
			get
			{
				return this.filePath;
			}
			private set
			{
				this.filePath = value;
			}
		}

		public string FileHash
		{
			get
			{
				return this.fileHash;
			}
			private set
			{
				this.fileHash = value;
			}
		}

		public LanguageFile(string locale, string language, string filePath, string fileHash)
		{
			this.Locale = locale;
			this.LanguageName = language;
			this.FilePath = filePath;
			this.FileHash = fileHash;
		}

		/// <summary>
		/// The file is read and decrypted again on each call, so a missing or unreadable file
		/// throws out of here. The string comparison is case-sensitive, so the stored hash must use
		/// the same letter case as the computed one.
		/// </summary>
		public bool VerifyHash()
		{
			return TradeHistory.BrandingManager.ComputeSha256Hex(this.ReadContent()) == this.FileHash;
		}

		public string ReadContent()
		{
			return App.Security.CryptoHelper.DecryptTripleDes(File.ReadAllText(this.FilePath), true, false);
		}
	}
}
