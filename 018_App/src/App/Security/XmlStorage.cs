using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;

namespace App.Security
{
	internal interface IXmlStore
	{
		System.Xml.XmlDocument LoadXmlDocument(string fileName);
		/// <summary>
		/// The method string is passed along with the document; what it accepts is decided by the
		/// implementing store.
		/// </summary>
		void SaveXmlDocument(string fileName, System.Xml.XmlDocument xmlDoc, string method);
		/// <summary>
		/// The method name the store answers to (the method string a save is asked with).
		/// </summary>
		string CipherName { get; }
	}

	public enum XmlFormat
	{
		Default = 0,
		Compact = 1,
		/// <summary>The hash functions CryptoHelper.HashText makes (rule HASH_FUNCTION: 2 = SHA-256, else MD5).</summary>
		Md5 = 2,
		Sha256 = 3,
	}
}
