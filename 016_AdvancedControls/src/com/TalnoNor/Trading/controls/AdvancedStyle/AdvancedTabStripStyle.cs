using System.Reflection;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
	/// <summary>
	/// Layout presets for a tab strip; Standard is 0 and therefore the default.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedTabStripStyle
	{
		Standard,
		Workspace,
		EvoCode,
		StandardBottom,
		DynProperty,
		Products,
		/// <summary>A tab strip inside a panel: the standard strip.</summary>
		Panel = Standard,
		// The settings screen's tab strip (the standard look).
		Settings = Standard,
		/// <summary>The optimizer's strip over its results and charts: the standard strip.</summary>
		Chart = Standard,
		/// <summary>The heatmap's auto-hide strip: full-height tabs on no tab background, the selected one underlined (the Products look).</summary>
		OhioState = Products,
		/// <summary>The scalper's trading-mode tabs: the flat Products look (no tab background, the selected tab underlined).</summary>
		Flat = Products,
		/// <summary>The back tester's chart and blotter strips: the standard strip.</summary>
		Simple = Standard,
		/// <summary>The performance control's period tabs (one-letter captions): drawn as the standard strip.</summary>
		singleLetter = Standard,
		/// <summary>The option trader's strips, the aggressor panel's tabs joined to their container and the products
		/// panel's strip: drawn as the standard strip.</summary>
		WithoutRightBorderAndBottomBorder = Standard,
		TabConnectedToContainer = Standard,
		Windows11 = Standard,
		/// <summary>The IPO calendar's type filter: the flat Products look (no tab background, the selected tab underlined).</summary>
		InstrumentFilter = Products
	}
}
