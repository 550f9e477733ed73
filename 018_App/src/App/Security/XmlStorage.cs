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
	}

	public enum XmlFormat
	{
		Default = 0,
		Compact = 1,
	}
}
