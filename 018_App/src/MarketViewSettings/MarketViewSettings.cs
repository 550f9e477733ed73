/*
 * Settings contracts for a market view: IViewSettings joins the symbol view's colors, label modes
 * and toggles with the info window's mode and per-field visibility.
 */
using System.Drawing;

namespace MarketViewSettings
{
	internal interface IViewSettings
	{
		ISymbolViewSettings ViewSettings { get; }
		IInfoWindowSettings InfoWindowsSettings { get; }
	}

	internal interface ISymbolViewSettings
	{
		Color SymbolDecreaseColor { get; }
		Color SymbolIncreaseColor { get; }
		/// <summary>
		/// Only these two visibility toggles can be set; every color and the label mode are
		/// read-only.
		/// </summary>
		bool GradationScaleVisible { get; set; }
		bool NumberOfDisplayedSymbolsVisible { get; set; }
		Color NumberOfDisplayedSymbolsColor { get; }
		Color SectorLevelBackgroundColor { get; }
		Color SectorLevelFontColor { get; }
		Color IndustryLevelBackgroundColor { get; }
		Color IndustryLevelFontColor { get; }
		Layout2.LayoutModeA SymbolLevelLabelMode { get; }
		Color SymbolLevelFontColor { get; }
		/// <summary>
		/// The label layout is computed from a render context on each call rather than stored as a
		/// property.
		/// </summary>
		Rendering.LabelLayout GetSymbolFontResult(Rendering.RenderContext inputParams);
	}

	internal interface IInfoWindowSettings
	{
		/// <summary>
		/// InfoWindowMode is the only settable member; each field's visibility is get-only.
		/// </summary>
		Layout2.LayoutModeB InfoWindowMode { get; set; }
		bool SectorVisible { get; }
		bool IndustryVisible { get; }
		bool SymbolVisible { get; }
		bool SymbolDescriptionVisible { get; }
		bool ExchangeVisible { get; }
		bool LastVisible { get; }
		bool ChangeVisible { get; }
		bool ChangePercentVisible { get; }
		bool MarketCapVisible { get; }
	}
}
