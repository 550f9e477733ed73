using System.Text.RegularExpressions;

namespace OrderTypes
{
	/// <summary>
	/// Reads values out of the tagged texts the server answers with (for example
	/// "&lt;order-id&gt;12&lt;/order-id&gt;" or "&lt;error code=\"5\"&gt;text&lt;/error&gt;") and out of the
	/// event-log lines, which use the same form. A value that is not there reads as "".
	/// </summary>
	public static class MessageParser
	{
		/// <summary>
		/// The text between &lt;tag&gt; (which may carry attributes) and &lt;/tag&gt;.
		/// </summary>
		public static string GetValue(string text, string tag)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(tag))
			{
				return string.Empty;
			}
			Match match = Regex.Match(text, "<" + Regex.Escape(tag) + @"(\s[^>]*)?>(?<value>.*?)</" + Regex.Escape(tag) + ">", RegexOptions.Singleline);
			return match.Success ? match.Groups["value"].Value : string.Empty;
		}

		/// <summary>
		/// The value of an attribute of the first element with the given name; an empty element
		/// name takes the first element that has the attribute.
		/// </summary>
		public static string GetAttribute(string text, string element, string attribute)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(attribute))
			{
				return string.Empty;
			}
			string name = string.IsNullOrEmpty(element) ? @"[\w\-\.]+" : Regex.Escape(element);
			Match match = Regex.Match(text, "<" + name + @"\s[^>]*?\b" + Regex.Escape(attribute) + @"\s*=\s*(""(?<value>[^""]*)""|'(?<value>[^']*)')", RegexOptions.Singleline);
			return match.Success ? match.Groups["value"].Value : string.Empty;
		}
	}
}
