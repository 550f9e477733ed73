using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	/// <summary>
	/// Default sizes each tab by its text (clamped to MinTabWidth..MAX_TAB_WIDTH); Fit shares the
	/// strip's width evenly among the visible tabs (AdvancedTabStrip.GetTabItemWidth).
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedTabWidthStyle {
		Default,
		Fit,

		// AdvancedTabStrip's name for the standard, text-based width.
		Fixed = Default,
		// The strip's width shared out among the tabs.
		Auto = Fit,
		// The heatmap's auto-hide strip: the visible tabs share the strip's width evenly.
		AutoSizedEvenlyDistributed = Fit,
		// The performance control's period tabs: each tab sized by its caption (the standard width).
		rectangle = Default,
		// The IPO calendar's strip filling its container (= Fit), and the products panel's caption-sized tabs (= Default).
		FillContainer = Fit,
		Text = Default
	}
}
