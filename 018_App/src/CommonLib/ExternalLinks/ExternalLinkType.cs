using System.Reflection;

namespace CommonLib.ExternalLinks
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ExternalLinkType
	{
		/// <summary>
		/// Unknown = -1 keeps None at 0, the default of an unset field.
		/// </summary>
		Unknown = -1,
		None,
		LinkTokenLang,
		TradingCentral,
		AutochartistRP,
		AutochartistIframe,
		ITChartAdvanced
	}
}
