/*
 * Reads XML while rewriting the text of un-namespaced lastBuildDate and pubDate elements into RFC
 * 1123 UTC date strings. ReadStartElement sets a flag on entering such an element, ReadEndElement
 * clears it, and ReadString converts only while the flag is set. Date rewriting therefore depends
 * on callers using these three methods in that order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace TradeHistory
{
	public class RfcDateTextReader : XmlTextReader
	{
		private const string EstZone = "EST";
		
		private const string EstOffset = "-0500";
		
		private const string PdtZone = "PDT";
		
		private const string PdtOffset = "-0700";
		
		private const string PstZone = "PST";
		
		private const string PstOffset = "-0800";
		
		private readonly string[] dateFormats = new string[8] { "ddd MMM dd HH:mm:ss Z yyyy", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss zzz", "dd MMM yyyy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss EST", "ddd, dd MMM yyyy HH:mm:ss PDT", "ddd, dd MMM yyyy HH:mm:ss PST" };
		
		private bool readingDate;
		
		public RfcDateTextReader(Stream s)
			: base(s)
		{
		}
		
		public RfcDateTextReader(string inputUri)
			: base(inputUri)
		{
		}
		
		public override void ReadStartElement()
		{
			// The current node is tested before base.ReadStartElement moves past it, so the test
			// applies to the element being entered.
			if (string.Equals(base.NamespaceURI, string.Empty, StringComparison.InvariantCultureIgnoreCase) && (string.Equals(base.LocalName, "lastBuildDate", StringComparison.InvariantCultureIgnoreCase) || string.Equals(base.LocalName, "pubDate", StringComparison.InvariantCultureIgnoreCase)))
			{
				readingDate = true;
			}
			base.ReadStartElement();
		}
		
		public override void ReadEndElement()
		{
			if (readingDate)
			{
				readingDate = false;
			}
			base.ReadEndElement();
		}
		
		public override string ReadString()
		{
			if (readingDate)
			{
				string text = base.ReadString();
				// Zone abbreviations are swapped for numeric offsets the parsers accept: 12:00:00
				// EST becomes 12:00:00 -0500 and is output as 17:00:00 GMT.
				if (text.Contains("EST"))
				{
					text = text.Replace("EST", "-0500");
				}
				if (text.Contains("PDT"))
				{
					text = text.Replace("PDT", "-0700");
				}
				if (text.Contains("PST"))
				{
					text = text.Replace("PST", "-0800");
				}
				// A culture-sensitive parse is tried first, then the exact formats. If both fail,
				// result stays DateTime.MinValue, and that value is formatted instead of an error
				// being raised.
				if (!DateTime.TryParse(text, out var result))
				{
					DateTime.TryParseExact(text, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AssumeUniversal, out result);
				}
				return result.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture);
			}
			return base.ReadString();
		}
	}
}
