using System.Drawing;

namespace Drawing
{
	/// <summary>
	/// used to store the fonts in memory
	/// </summary>
	public class AppFonts
	{
		internal Font TrebuchetFont7Bold;
		internal Font TrebuchetFont9;
		internal Font TrebuchetFont9Bold;
		internal Font TrebuchetFont10;
		internal Font TrebuchetFont10Bold;
		internal Font TrebuchetFont10_25;
		internal Font TrebuchetFont10_3;
		internal Font TrebuchetFont11;
		internal Font TrebuchetFont11_25;
		internal Font TrebuchetFont11_25Bold;
		internal Font TrebuchetFont12;
		internal Font TrebuchetFont12Bold;
		internal Font TrebuchetFont13;
		internal Font TrebuchetFont14;
		internal Font TrebuchetFont14Bold;
		internal Font TrebuchetFont15;
		internal Font TrebuchetFont15Bold;
		internal Font TrebuchetFont16Bold;
		internal Font TrebuchetFont16;
		internal Font TrebuchetFont17_5;
		internal Font TrebuchetFont18Bold;
		internal Font TrebuchetFont20;
		internal Font TahomaFont7;
		internal Font TahomaFont9;
		internal Font TahomaFont10;
		internal Font TahomaFont10_25;
		internal Font TahomaFont10_3;
		internal Font TahomaFont11;
		internal Font TahomaFont11_25;
		internal Font TahomaFont12;
		internal Font TahomaFont13;
		internal Font TahomaFont14;
		internal Font TahomaFont15;
		internal Font TahomaFont16;
		internal Font TahomaFont17_5;
		internal Font TahomaFont18;
		internal Font TahomaFont20;
		/// <summary>
		/// WPF values are kept as object: a field of a WPF type stops the class from loading where
		/// WPF is absent (Mono).
		/// </summary>
		private object trebuchetMediaFontFamily;

		internal System.Windows.Media.FontFamily TrebuchetMediaFontFamily
		{
			get { return (System.Windows.Media.FontFamily)trebuchetMediaFontFamily; }
			set { trebuchetMediaFontFamily = value; }
		}

		/// <summary>
		/// Static and shared by every AppFonts instance, so a change switches all of them at once;
		/// fonts already assigned to controls stay unchanged.
		/// </summary>
		private static bool useTahoma = false;
		public static bool UseTahoma
		{
			set { useTahoma = value; }
			get { return useTahoma; }
		}

		/// <summary>
		/// Built once per process; a missing typeface makes the FontFamily constructor throw when
		/// the type is first used.
		/// </summary>
		public static readonly FontFamily TrebuchetFamily = new FontFamily("Trebuchet MS");

		public static readonly FontFamily TahomaFamily = new FontFamily("Tahoma");
		public FontFamily DrawingFontFamily
		{
			get { return !UseTahoma ? TrebuchetFamily : TahomaFamily; }
		}

		public System.Windows.Media.FontFamily MediaFontFamily
		{
			get { return !UseTahoma ? MediaTrebuchetFamily : MediaTahomaFamily; }
		}

		public static System.Windows.Media.FontFamily MediaTrebuchetFamily
		{
			get { return new System.Windows.Media.FontFamily("Trebuchet MS"); }
		}

		public static System.Windows.Media.FontFamily MediaTahomaFamily
		{
			get { return new System.Windows.Media.FontFamily("Tahoma"); }
		}

		/// <summary>
		/// Font7 returns the bold Trebuchet variant, and every Bold property maps to the regular
		/// Tahoma font of the same size, since no bold Tahoma fonts exist.
		/// </summary>
		public Font Font7
		{
			get { return !UseTahoma ? TrebuchetFont7Bold : TahomaFont7; }
		}

		public Font Font9
		{
			get { return !UseTahoma ? TrebuchetFont9 : TahomaFont9; }
		}

		public Font Font9Bold
		{
			get { return !UseTahoma ? TrebuchetFont9Bold : TahomaFont9; }
		}

		public Font Font10
		{
			get { return !UseTahoma ? TrebuchetFont10 : TahomaFont10; }
		}

		public Font Font10_25
		{
			get { return !UseTahoma ? TrebuchetFont10_25 : TahomaFont10_25; }
		}

		public Font Font10Bold
		{
			get { return !UseTahoma ? TrebuchetFont10Bold : TahomaFont10; }
		}

		public Font Font10_3
		{
			get { return !UseTahoma ? TrebuchetFont10_3 : TahomaFont10_3; }
		}

		public Font Font11
		{
			get { return !UseTahoma ? TrebuchetFont11 : TahomaFont11; }
		}

		public Font Font11_25
		{
			get { return !UseTahoma ? TrebuchetFont11_25 : TahomaFont11_25; }
		}

		public Font Font11_25Bold
		{
			get { return !UseTahoma ? TrebuchetFont11_25Bold : TahomaFont11_25; }
		}

		public Font Font12
		{
			get { return !UseTahoma ? TrebuchetFont12 : TahomaFont12; }
		}

		public Font Font12Bold
		{
			get { return !UseTahoma ? TrebuchetFont12Bold : TahomaFont12; }
		}

		public Font Font13
		{
			get { return !UseTahoma ? TrebuchetFont13 : TahomaFont13; }
		}

		public Font Font14
		{
			get { return !UseTahoma ? TrebuchetFont14 : TahomaFont14; }
		}

		public Font Font14Bold
		{
			get { return !UseTahoma ? TrebuchetFont14Bold : TahomaFont14; }
		}

		public Font Font15
		{
			get { return !UseTahoma ? TrebuchetFont15 : TahomaFont15; }
		}

		public Font Font15Bold
		{
			get { return !UseTahoma ? TrebuchetFont15Bold : TahomaFont15; }
		}

		public Font Font16Bold
		{
			get { return !UseTahoma ? TrebuchetFont16Bold : TahomaFont16; }
		}

		public Font Font16
		{
			get { return !UseTahoma ? TrebuchetFont16 : TahomaFont16; }
		}

		public Font Font17_5
		{
			get { return !UseTahoma ? TrebuchetFont17_5 : TahomaFont17_5; }
		}

		public Font Font18Bold
		{
			get { return !UseTahoma ? TrebuchetFont18Bold : TahomaFont18; }
		}

		public Font Font20
		{
			get { return !UseTahoma ? TrebuchetFont20 : TahomaFont20; }
		}

		/// <summary>
		/// All properties return null until this has run; the fonts are kept for the life of the
		/// object and not disposed here.
		/// </summary>
		internal void CreateFonts()
		{
			// Where WPF is absent (Mono) only the WPF font family stays unset.
			try
			{
				CreateMediaFontFamily();
			}
			catch (System.Exception e) when (e is System.IO.FileNotFoundException || e is System.TypeLoadException)
			{
			}
			// Sizes are in pixels, so they do not scale with the system DPI setting.
			TrebuchetFont7Bold = new Font(TrebuchetFamily, 7f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont9 = new Font(TrebuchetFamily, 9f, GraphicsUnit.Pixel);
			TrebuchetFont9Bold = new Font(TrebuchetFamily, 9f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont10_25 = new Font(TrebuchetFamily, 10.25f, GraphicsUnit.Pixel);
			TrebuchetFont10_3 = new Font(TrebuchetFamily, 10.3f, GraphicsUnit.Pixel);
			TrebuchetFont10 = new Font(TrebuchetFamily, 10f, FontStyle.Regular, GraphicsUnit.Pixel);
			TrebuchetFont10Bold = new Font(TrebuchetFamily, 10f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont11 = new Font(TrebuchetFamily, 11f, GraphicsUnit.Pixel);
			TrebuchetFont11_25 = new Font(TrebuchetFamily, 11.25f, GraphicsUnit.Pixel);
			TrebuchetFont11_25Bold = new Font(TrebuchetFamily, 11.25f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont12 = new Font(TrebuchetFamily, 12f, GraphicsUnit.Pixel);
			TrebuchetFont12Bold = new Font(TrebuchetFamily, 12f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont13 = new Font(TrebuchetFamily, 13f, GraphicsUnit.Pixel);
			TrebuchetFont14 = new Font(TrebuchetFamily, 14f, GraphicsUnit.Pixel);
			TrebuchetFont14Bold = new Font(TrebuchetFamily, 14f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont15 = new Font(TrebuchetFamily, 15f, GraphicsUnit.Pixel);
			TrebuchetFont15Bold = new Font(TrebuchetFamily, 15f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont16Bold = new Font(TrebuchetFamily, 16f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont16 = new Font(TrebuchetFamily, 16f, GraphicsUnit.Pixel);
			TrebuchetFont17_5 = new Font(TrebuchetFamily, 17.5f, GraphicsUnit.Pixel);
			TrebuchetFont18Bold = new Font(TrebuchetFamily, 18f, FontStyle.Bold, GraphicsUnit.Pixel);
			TrebuchetFont20 = new Font(TrebuchetFamily, 20f, GraphicsUnit.Pixel);
			TahomaFont7 = new Font(TahomaFamily, 7f, GraphicsUnit.Pixel);
			TahomaFont9 = new Font(TahomaFamily, 9f, GraphicsUnit.Pixel);
			TahomaFont10 = new Font(TahomaFamily, 10f, GraphicsUnit.Pixel);
			TahomaFont10_25 = new Font(TahomaFamily, 10.25f, GraphicsUnit.Pixel);
			TahomaFont10_3 = new Font(TahomaFamily, 10.3f, GraphicsUnit.Pixel);
			TahomaFont11 = new Font(TahomaFamily, 11f, GraphicsUnit.Pixel);
			TahomaFont11_25 = new Font(TahomaFamily, 11.25f, GraphicsUnit.Pixel);
			TahomaFont12 = new Font(TahomaFamily, 12f, GraphicsUnit.Pixel);
			TahomaFont13 = new Font(TahomaFamily, 13f, GraphicsUnit.Pixel);
			TahomaFont14 = new Font(TahomaFamily, 14f, GraphicsUnit.Pixel);
			TahomaFont15 = new Font(TahomaFamily, 15f, GraphicsUnit.Pixel);
			TahomaFont16 = new Font(TahomaFamily, 16f, GraphicsUnit.Pixel);
			TahomaFont17_5 = new Font(TahomaFamily, 17.5f, GraphicsUnit.Pixel);
			TahomaFont18 = new Font(TahomaFamily, 18f, GraphicsUnit.Pixel);
			TahomaFont20 = new Font(TahomaFamily, 20f, GraphicsUnit.Pixel);
		}

		private void CreateMediaFontFamily()
		{
			TrebuchetMediaFontFamily = new System.Windows.Media.FontFamily("Trebuchet MS");
		}

		/// <summary>
		/// The fonts the controls ask for by their use, from the sizes above.
		/// </summary>
		public Font DefaultFont
		{
			get { return Font12; }
		}

		// Accessor forms the screens call for the fonts above.
		public Font GetDefaultFont() => DefaultFont;

		public Font GetFont() => DefaultFont;

		public Font GetRegularFont() => Font12;
		/// <summary>The option trader's quote grid values (= the regular font; its entry names take GetMatrixFont).</summary>
		public Font GetQuoteFont() => Font12;
		/// <summary>A tab strip's captions (the default font), the chart panel's middle bold text (12 bold), and a product
		/// card's name (14 bold) and price (12 bold).</summary>
		public Font GetTabFont() => DefaultFont;
		public Font GetBoldMiddle() => Font12Bold;
		public Font ProductNameFont() => Font14Bold;
		public Font ProductPriceFont() => Font12Bold;

		public Font GetBoldFont() => Font12Bold;

		public Font GetHeaderFont() => CaptionFont;

		public Font RegularBoldText() => Font12Bold;

		public Font SmallRegularText() => Font11;

		// The detail-quote matrix cell's entry name.
		public Font GetMatrixFont() => Font12Bold;

		public Font GetSmallFont() => Font11;

		// The font of plain text and of input controls.
		public Font GetTextFont() => Font12;

		public Font GetControlFont() => Font12;

		// A message box's text and a numeric box's text: plain text and input controls.
		/// <summary>The tutorial and step screens' text font (the default font).</summary>
		public Font GetTutorialFont() => DefaultFont;

		public Font GetTooltipFont() => TooltipFont;

		// The fonts of the menus, buttons, grids and cards under the names their callers use: the menu
		// and button fonts; the regular text font (a grid's cells, a card's text); the bold text font
		// (no semibold face is loaded; an unread idea); the title fonts (two sizes up); the small font
		// (an idea's life time, its attachment links).
		public Font GetMenuItemFont() => MenuFont;

		public Font GetButtonFont() => ButtonFont;

		// The account details' value table font (= GetTableFont).
		// The lists' (tables') font in bold.

		/// <summary>The notification cards' title and message fonts.</summary>
		public Font NotificationPTitle() => Font12Bold;

		public Font NotificationPMain() => Font11;

		public Font UnreadFont() => Font12Bold;

		public Font RegularTitleFont() => Font14;

		public Font UnreadTitleFont() => Font14Bold;

		public Font LifeTimeFont() => Font11;

		public Font AttachmentFont() => Font11;

		/// <summary>The live-stream card's start time and channel name (12 px bold, as the card's other rendering sets them).</summary>
		public Font StreamStartTimeFont() => Font12Bold;

		/// <summary>The live-stream card's title (14 px bold).</summary>
		public Font StreamTitleFont() => Font14Bold;

		/// <summary>The menu font (MenuFont), as the collapsible panels' headers and the colour buttons take it.</summary>
		public Font GetMenuFont() => MenuFont;

		/// <summary>The trading idea's agree button (the button font).</summary>
		public Font AlertsManagerButton_RegularFont() => ButtonFont;

		/// <summary>The idea comment's text: the smaller regular size, as LifeTimeFont and AttachmentFont.</summary>
		public Font GetRegularFontS2() => Font11;

		/// <summary>
		/// The size ladder the alert screen fits its quote labels with, largest first: Large (16),
		/// Medium (14), then GetRegularFont (12) and GetSmallFont (11), and Smallest (10).
		/// </summary>
		public Font GetLargeFont() => Font16;

		/// <summary>The largest regular font (20 px), above the huge bold size (18 px): the trading tools' captions.</summary>
		public Font GetHugePlus() => Font20;

		public Font GetMediumFont() => Font14;

		public Font GetSmallestFont() => Font10;

		public Font LargeFont => GetLargeFont();

		public Font MediumFont => GetMediumFont();

		public Font GetCaptionFont() => CaptionFont;

		/// <summary>A window's own big title label (the updater's): the caption font.</summary>
		public Font GetTitleFont() => CaptionFont;

		// The side bar's badge counts: one digit in the 9 px bold font, two or more in the 7 px bold one
		// (as the account widget's counter badge draws them).

		/// <summary>The account widget's counter badge (the 9 px bold font, as Strip_SensorText_2).</summary>
		public Font GetBadgeFont() => Font9Bold;

		/// <summary>The smallest bold font (10 px), as the VWAP panel's side captions use it.</summary>
		public Font MiniBoldFont() => Font10Bold;

		/// <summary>The font of an error label under an input (the login screen's error label is in the default font).</summary>
		public Font GetErrorFont() => DefaultFont;

		public FontFamily GetFontFamily() => DrawingFontFamily;

		public Font FormFont
		{
			get { return Font12; }
		}

		public Font CaptionFont
		{
			get { return Font12Bold; }
		}

		public Font MenuFont
		{
			get { return Font12; }
		}

		public Font ButtonFont
		{
			get { return Font12; }
		}

		public Font TooltipFont
		{
			get { return Font12; }
		}

		public Font AdvancedLinkFont
		{
			get { return Font12; }
		}

		public Font ProgressBarFont
		{
			get { return Font11; }
		}

		public Font GeneralSizeFont
		{
			get { return Font12; }
		}

		public Font LargeBoldSizeFont
		{
			get { return Font14Bold; }
		}

		public Font NumberLargeBoldFont
		{
			get { return Font18Bold; }
		}

		public Font HugeBoldSizeFont
		{
			get { return Font18Bold; }
		}
	}
}
