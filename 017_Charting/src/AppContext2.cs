using App.Runtime;

/// <summary>
/// The user-interface context as the panels and charts reach it (AppContext2.Instance...): the
/// active theme (its colours, brushes and images) and the theme's fonts, kept by 016's ThemeManager.
/// The callers also use the name as a prefix of the icon set and of the trees' fonts: the nested
/// classes are those.
/// </summary>
public partial class AppContext2
{
	private static readonly AppContext2 instance = new AppContext2();

	protected AppContext2()
	{
	}

	#region the instance

	public static AppContext2 Instance { get { return AppContext2.instance; } }

	#endregion

	#region the active theme and its fonts

	public com.TalnoNor.Trading.Theme ThemeColors { get { return global::App.Runtime.ThemeManager.Instance.ActiveTheme; } }

	/// <summary>
	/// Which theme is active, and switching to another (resetLayouts: the panels' layouts too).
	/// </summary>
	public com.TalnoNor.Trading.ThemeCode GetTheme() { return global::App.Runtime.ThemeManager.Instance.ThemeCode; }
	public void SetTheme(com.TalnoNor.Trading.ThemeCode code, bool resetLayouts) { global::App.Runtime.ThemeManager.Instance.ApplyTheme(code, resetLayouts); }

	public Drawing.AppFonts GetFonts() { return global::App.Runtime.ThemeManager.Instance.ThemeState; }

	#endregion

	#region placing images and rounded outlines (the panels' names of AppHost.AppContext2's helpers)

	/// <summary>A rounded rectangle filled with br (when not null) and outlined with borderPen, with no outer outline (App.Runtime.ThemeManager.DrawRoundedPanelCorners).</summary>
	public static void DrawRoundedRectangle(System.Drawing.Graphics gr, System.Drawing.Rectangle rect, int rad, string text, System.Drawing.Brush br, System.Drawing.Color textColor, System.Drawing.Pen borderPen)
	{
		global::App.Runtime.ThemeManager.DrawRoundedPanelCorners(gr, rect, rad, text, br, textColor, borderPen, false, null, null, false, false);
	}

	/// <summary>
	/// A label plate: the rectangle with all corners rounded, filled with br, the text in textColor
	/// over it (AppHost.AppContext2.DrawRoundedRectangle; drawTextOnBackground is the only mode).
	/// </summary>
	public static void DrawText(System.Drawing.Graphics gr, System.Drawing.Rectangle rect, int rad, string text, System.Drawing.Brush br, System.Drawing.Color textColor, System.Drawing.Pen borderPen, bool showOutLine, System.Drawing.StringFormat sf, System.Drawing.Font font, global::Charting.TextBackgroundMode mode, System.Drawing.Point textCoords, int yDelta, int xDelta)
	{
		global::AppHost.AppContext2.DrawRoundedRectangle(gr, rect, rad, text, br, textColor, borderPen, showOutLine, sf, font, global::AppHost.TextAnchor.All, textCoords, yDelta, xDelta);
	}

	/// <summary>The image size scaled to fit the box with its proportions kept, centred in the box.</summary>
	public static System.Drawing.Rectangle ResizeImageForBox(System.Drawing.Rectangle box, System.Drawing.Size size)
	{
		if (size.Width <= 0 || size.Height <= 0)
			return box;
		double scale = System.Math.Min((double)box.Width / size.Width, (double)box.Height / size.Height);
		System.Drawing.Size fitted = new System.Drawing.Size((int)(size.Width * scale), (int)(size.Height * scale));
		return App.Runtime.ThemeManager.CenterImageRect(box, fitted);
	}

	/// <summary>
	/// The areas of a link in a drawn text: for each occurrence of link in text, the regions its
	/// characters take in the layout rectangle; each area is drawn again in the link's brush (and
	/// underlined with the pen when asked), and the caller keeps the regions to hit-test clicks.
	/// </summary>
	public static System.Collections.Generic.IEnumerable<System.Drawing.Region> MeasureCharacterRanges(System.Drawing.Graphics gr, System.Drawing.Pen underline, System.Drawing.Brush linkBrush, string text, string link, System.Drawing.Font font, System.Drawing.Rectangle layout, System.Drawing.StringFormat format, bool underlineLink)
	{
		System.Collections.Generic.List<System.Drawing.Region> regions = new System.Collections.Generic.List<System.Drawing.Region>();
		if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(link))
			return regions;
		int index = text.IndexOf(link, System.StringComparison.Ordinal);
		while (index >= 0)
		{
			using (System.Drawing.StringFormat measureFormat = (System.Drawing.StringFormat)format.Clone())
			{
				measureFormat.SetMeasurableCharacterRanges(new[] { new System.Drawing.CharacterRange(index, link.Length) });
				foreach (System.Drawing.Region region in gr.MeasureCharacterRanges(text, font, layout, measureFormat))
				{
					System.Drawing.Region oldClip = gr.Clip;
					gr.Clip = region;
					gr.DrawString(text, font, linkBrush, layout, format);
					if (underlineLink && underline != null)
					{
						System.Drawing.RectangleF bounds = region.GetBounds(gr);
						gr.DrawLine(underline, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
					}
					gr.Clip = oldClip;
					regions.Add(region);
				}
			}
			index = text.IndexOf(link, index + link.Length, System.StringComparison.Ordinal);
		}
		return regions;
	}

	/// <summary>
	/// The application's one-second UI timer the status bars refresh on (one for all, started on
	/// first use on the thread that asks for it).
	/// </summary>
	public System.Windows.Forms.Timer GetTimer()
	{
		if (uiTimer == null)
			uiTimer = new System.Windows.Forms.Timer { Interval = 1000, Enabled = true };
		return uiTimer;
	}

	private static System.Windows.Forms.Timer uiTimer;

	/// <summary>
	/// The shadow of a small rounded badge, drawn before the badge is filled over it: the rounded
	/// outline of rect one pixel lower, stroked in a translucent dark colour with a pen of the width.
	/// </summary>
	public static void DrawShadow(System.Drawing.Graphics gr, System.Drawing.Rectangle rect, int radius, float width)
	{
		System.Drawing.Rectangle lowered = new System.Drawing.Rectangle(rect.X, rect.Y + 1, rect.Width, rect.Height);
		global::AppHost.TextAnchor allCorners = global::AppHost.TextAnchor.TopLeft | global::AppHost.TextAnchor.TopRight | global::AppHost.TextAnchor.BottomLeft | global::AppHost.TextAnchor.BottomRight;
		using (System.Drawing.Drawing2D.GraphicsPath path = AppHost.AppContext2.CreateRoundedPath(lowered, radius, allCorners, false))
		using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(40, 0, 0, 0), width))
		{
			gr.DrawPath(pen, path);
		}
	}

	#endregion

	#region the icon set and the trees' fonts (the account tree's and the quick tree's names)

	/// <summary>The program's icons that the account tree draws, from the current theme.</summary>
	public IconSet Icons() { return new IconSet(this); }

	public class IconSet
	{
		private readonly AppContext2 context;

		internal IconSet(AppContext2 context) { this.context = context; }

		/// <summary>The marker on the logged-in user's own account: the account widget's account picture.</summary>
		public System.Drawing.Image LoggedUserIcon() { return context.ThemeColors.GetBitmap("a_header.account_details_widget_account.png", false); }
	}

	/// <summary>The fonts the trees draw their titles and descriptions with.</summary>
	public TreeFonts StyleGuide() { return new TreeFonts(this.GetFonts()); }

	public class TreeFonts
	{
		private readonly Drawing.AppFonts fonts;

		internal TreeFonts(Drawing.AppFonts fonts) { this.fonts = fonts; }

		/// <summary>A node's title: the regular text font.</summary>
		public System.Drawing.Font TreeFont() { return fonts.GetRegularFont(); }

		/// <summary>A node's description line: the small text font.</summary>
		public System.Drawing.Font TreeDescriptionFont() { return fonts.GetSmallFont(); }
	}

	#endregion
}
