/*
 * A WinForms user control that shows a grid of label and value pairs for one instrument, each
 * placed by row and column inside a grid of maxRows by maxColumns. The constructor builds one of
 * two item sets. After that, a renderer object calls PaintContent to draw into an off-screen
 * bitmap, and OnPaint only copies that bitmap to the window. Callers ask for a repaint by setting
 * NeedsRedraw on the renderer, not by painting directly. RefreshQuotes collects formatted strings
 * from the instrument into a key-to-value dictionary, and SetValues applies it, choosing a colour
 * from each item's colouring mode. Column widths are cached in three hashtables and row and column
 * visibility in two dictionaries, so positions or visibility changed elsewhere are not seen until
 * ClearCaches or ClearVisibilityCache runs. In edit mode the grid draws dashed cells, labels only
 * and one checkbox per cell; dragging swaps two items' positions, and XmlSettings saves and
 * restores the arrangement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	public partial class DetailQuoteDesign : UserControl, IThemeable, CellBase
	{
		/// <summary>
		/// Identifier assigned from GuidFactory in the constructor; the setter lets a host
		/// overwrite it, for example when restoring a saved panel.
		/// </summary>
		public string Guid
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}

		/// <summary>
		/// Row pitch in pixels, derived from the current item font plus 2; a font height of 13
		/// gives 15-pixel rows. Painting, hit-testing, checkbox sizing and the height reported
		/// through ControlHeightChanged all read it, so it changes whenever ItemFont changes.
		/// </summary>
		private int RowHeight
		{
			get
			{
				return itemFont.Height + 2;
			}
		}

		/// <summary>
		/// Returns whatever spacing the last layout pass, edit-mode switch or XML load left behind,
		/// so the value depends on which of those ran last.
		/// </summary>
		public int SpaceBetweenColumn
		{
			get
			{
				return columnSpacing;
			}
		}

		/// <summary>
		/// Assigning the account list re-runs RefreshQuotes at once, so prices are reformatted for
		/// the new first account. An empty list makes PrimaryAccount fall back to the default
		/// account.
		/// </summary>
		public List<com.TalnoNor.Trading.cache.Account> Accounts
		{
			get
			{
				return accounts;
			}
			set
			{
				accounts = value;
				RefreshQuotes();
			}
		}

		/// <summary>
		/// Only the first account is used for formatting. When the list is null or empty this
		/// returns null, and RefreshQuotes substitutes the default account.
		/// </summary>
		private com.TalnoNor.Trading.cache.Account PrimaryAccount
		{
			get
			{
				if (accounts != null && accounts.Count > 0)
				{
					return accounts[0];
				}
				return null;
			}
		}

		/// <summary>
		/// Setting the instrument does not update the displayed values by itself; RefreshQuotes
		/// must be called afterwards. OnInstrumentUpdated compares incoming instruments against
		/// this field by reference.
		/// </summary>
		public Trading.Orders.IInstrument Instrument
		{
			get
			{
				return instrument;
			}
			set
			{
				instrument = value;
			}
		}

		/// <summary>
		/// A new font changes both text widths and RowHeight, so the columns are re-measured
		/// through UpdateLayout and the control height is recomputed in that order.
		/// </summary>
		public Font ItemFont
		{
			get
			{
				return itemFont;
			}
			set
			{
				itemFont = value;
				UpdateLayout(1);
				UpdateHeight();
			}
		}

		/// <summary>
		/// Sets the renderer's flag only; the actual repaint happens on the renderer's next pass.
		/// Does nothing before the renderer exists or if it is null.
		/// </summary>
		public void MarkDirty()
		{
			if (renderer != null)
			{
				renderer.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// Returns the live list, not a copy. OnCustomizeClick replaces the list object, so a
		/// reference kept by a caller stops reflecting the control after a customization.
		/// </summary>
		public List<DetailQuoteCell> Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Builds the two shared StringFormat objects once for all instances: near-aligned and
		/// far-aligned, both trimming with an ellipsis. DrawItem picks between them by reading
		/// direction.
		/// </summary>
		static DetailQuoteDesign()
		{
			leftAlignFormat = new StringFormat();
			leftAlignFormat.Alignment = StringAlignment.Near;
			leftAlignFormat.LineAlignment = StringAlignment.Near;
			leftAlignFormat.Trimming = StringTrimming.EllipsisCharacter;

			rightAlignFormat = new StringFormat();
			rightAlignFormat.Alignment = StringAlignment.Far;
			rightAlignFormat.LineAlignment = StringAlignment.Near;
			rightAlignFormat.Trimming = StringTrimming.EllipsisCharacter;
		}

		/// <summary>
		/// typeInitialization selects the item set. optionsDetailQuoteDesign builds the standard or
		/// options grid with 7 columns and 3 rows unless maxColumn or maxRow overrides them.
		/// optionsDetailQuoteDesignIC builds the compact 2-column by 9-row layout with a 205-pixel
		/// width cap and no label-value gap, and ignores maxColumn and maxRow. Any other value
		/// leaves items empty with the 5 by 3 defaults. A value of -1 for maxColumn or maxRow means
		/// keep the default.
		/// </summary>
		public DetailQuoteDesign(DetailLayout typeInitialization, int maxColumn = -1, int maxRow = -1, bool optionsMode = false)
		{
			leftPadding = 8;
			topPadding = 5;
			columnSpacing = 3;
			columnGap = 3;
			textPadding = 1;
			maxColumns = 5;
			maxRows = 3;
			cellPadding = 18;
			checkBoxOffset = 2;
			maxWidth = 800;
			accounts = new List<com.TalnoNor.Trading.cache.Account>();
			// The quote font is cloned, so this control has its own Font instance, which Detach
			// releases by nulling the field.
			itemFont = (Font)AppContext2.Instance.GetFonts().GetQuoteFont().Clone();
			nameBrush = Brushes.Black;
			valueBrush = Brushes.Blue;
			// Lock object used around building, replacing, clearing and searching the items list
			// in several methods.
			syncLock = new object();
			// Per-column pixel widths stored as boxed ints keyed by column index: label width,
			// value width, and their sum plus columnGap. MeasureColumns fills them and the drawing
			// and hit-testing code reads them.
			labelWidths = new Hashtable();
			valueWidths = new Hashtable();
			columnWidths = new Hashtable();
			upColor = Color.Green;
			downColor = Color.Red;
			// Lazily filled visibility answers per column and per row index, emptied only by
			// ClearVisibilityCache or, for columns, by the XML load.
			columnVisibility = new Dictionary<int, bool>();
			rowVisibility = new Dictionary<int, bool>();
			Guid = GuidFactory.NewGuid();
			// InitializeComponent fixes the starting size at 744 by 180 before ClientRectangle is
			// read below, so the captured client geometry reflects that size.
			InitializeComponent();
			this.optionsMode = optionsMode;
			noWrapFormat = new StringFormat();
			noWrapFormat.FormatFlags = StringFormatFlags.NoWrap;
			noWrapFormat.Trimming = StringTrimming.EllipsisCharacter;
			// The renderer holds the off-screen bitmap that OnPaint copies. PaintContent is its
			// drawing callback and RedrawThreadSafe its callback for pushing the result to the
			// screen. Register adds it to the host's shared list, and Detach later unregisters and
			// disposes it.
			renderer = new Core2.ChartPanelHost(this);
			renderer.PaintCallback = PaintContent;
			renderer.RefreshCallback = RedrawThreadSafe;
			Core2.ChartPanelHost.Register(renderer);
			this.Font = AppContext2.Instance.GetFonts().GetControlFont();
			this.BackColor = AppContext2.Instance.ThemeColors.Colors.DetailQuoteDesign_BackColor;
			this.DoubleBuffered = true;
			// Client origin and size are captured once. Drawing later uses clientLeft and
			// clientTop as the grid origin, and OnResize only nudges clientWidth.
			Rectangle clientRectangle = this.ClientRectangle;
			clientLeft = clientRectangle.Location.X;
			clientTop = clientRectangle.Location.Y;
			clientWidth = clientRectangle.Width;
			clientHeight = clientRectangle.Height;
			columnSpacing = -1;
			items = new List<DetailQuoteCell>();
			if (typeInitialization == DetailLayout.optionsDetailQuoteDesign)
			{
				maxColumns = ((maxColumn != -1) ? maxColumn : 7);
				maxRows = ((maxRow != -1) ? maxRow : 3);
				BuildItems(optionsMode);
			}
			else if (typeInitialization == DetailLayout.optionsDetailQuoteDesignIC)
			{
				maxColumns = 2;
				maxRows = 9;
				BuildCompactItems();
				maxWidth = 205;
				columnGap = 0;
			}
			// Order matters. The visibility cache is emptied so CorrectItems sees the new items,
			// positions are then shifted so the first visible row and column become index 0, rules
			// mark items the session may not use, and only then is the visible row count taken for
			// the height.
			ClearVisibilityCache();
			CorrectItems();
			ApplyRules();
			int num = GetVisibleRowCount();
			if (ControlHeightChanged != null)
			{
				int obj = num * RowHeight + topPadding * 2;
				ControlHeightChanged(obj);
			}
			// One hidden checkbox per grid cell, named by row and column. Both UpdateCheckBoxes
			// and OnCheckBoxCheckedChanged locate cells through that name, so the grid size must
			// be final before this call.
			CreateCheckBoxes();
			// Called with null arguments to take OnResize's non-event branch, which nudges
			// clientWidth by three pixels and runs a first UpdateLayout.
			OnResize(null);
			previousClientWidth = clientWidth;
			// These two subscriptions keep the control referenced by the instrument cache and the
			// main form until Detach removes them.
			global::Charting.UserSession.Current.GetInstrumentCache().OnUpdateInstrumentEvent += OnInstrumentUpdated;
			Screens.MainForm.Instance.GuiTick6 += OnGuiTick;
		}

		/// <summary>
		/// Builds the compact item set: a context menu with a Customize entry, then one cell per
		/// field. The fourth and fifth DetailQuote arguments are row and column, matching how
		/// XmlSettings constructs items. Only high, low, open, bid, ask and spread start visible,
		/// in rows 0 to 2 of columns 0 and 1. Items with row -1, or with rows beyond maxRows, fall
		/// outside the grid scanned by GetItem until they are moved.
		/// </summary>
		protected void BuildCompactItems()
		{
			ContextMenuStrip = new ChartActionToolStrip();
			ContextMenuStrip.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			customizeMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.detail.Customize"));
			customizeMenuItem.Click += OnCustomizeClick;
			ContextMenuStrip.Items.Add(customizeMenuItem);
			lock (syncLock)
			{
				// Each quote gets its key, a translated label ending in a colon, and the
				// placeholder "N/A". The key, not the label, is what RefreshQuotes, SetValues and
				// XmlSettings match on.
				DetailQuoteCell cell = new DetailQuoteCell(new DetailQuote("panel.detail.high", Charting.Localization2.Translate("panel.detail.high") + ":", "N/A", 0, 0));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.low", Charting.Localization2.Translate("panel.detail.low") + ":", "N/A", 1, 0));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.open", Charting.Localization2.Translate("panel.detail.open") + ":", "N/A", 2, 0));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.bid", Charting.Localization2.Translate("panel.detail.bid") + ":", "N/A", 0, 1));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.ask", Charting.Localization2.Translate("panel.detail.ask") + ":", "N/A", 2, 1));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.spread", Charting.Localization2.Translate("panel.detail.spread") + ":", "N/A", 1, 1));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastTrade", Charting.Localization2.Translate("panel.detail.LastTrade") + ":", "N/A", 3, 0));
				// Hidden from the start. GetItem, the row and column counts and DrawItem all skip
				// items whose Visible flag is false.
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.change", Charting.Localization2.Translate("panel.detail.change") + ":", "N/A", 3, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.last", Charting.Localization2.Translate("panel.detail.last") + ":", "N/A", 4, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.close", Charting.Localization2.Translate("panel.detail.close") + ":", "N/A", 4, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.volume", Charting.Localization2.Translate("panel.detail.volume") + ":", "N/A", 5, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.sizeBid", Charting.Localization2.Translate("panel.detail.sizeBid") + ":", "N/A", 5, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.BidSource", Charting.Localization2.Translate("panel.detail.BidSource") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.sizeAsk", Charting.Localization2.Translate("panel.detail.sizeAsk") + ":", "N/A", 6, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AskSource", Charting.Localization2.Translate("panel.detail.AskSource") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastSize", Charting.Localization2.Translate("panel.detail.LastSize") + ":", "N/A", 6, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastSource", Charting.Localization2.Translate("panel.detail.LastSource") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.IndAuctionPrice", Charting.Localization2.Translate("panel.detail.IndAuctionPrice") + ":", "N/A", 7, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.SettlementPrice", Charting.Localization2.Translate("panel.detail.SettlementPrice") + ":", "N/A", 8, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.PrevSettlementPrice", Charting.Localization2.Translate("panel.detail.PrevSettlementPrice") + ":", "N/A", 8, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TotalBuyQuantity", Charting.Localization2.Translate("panel.detail.TotalBuyQuantity") + ":", "N/A", 9, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TotalSellQuantity", Charting.Localization2.Translate("panel.detail.TotalSellQuantity") + ":", "N/A", 10, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastTradedTime", Charting.Localization2.Translate("panel.detail.LastTradedTime") + ":", "N/A", 10, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastUpdateTime", Charting.Localization2.Translate("panel.detail.LastUpdateTime") + ":", "N/A", 11, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AverageTradedPrice", Charting.Localization2.Translate("panel.detail.AverageTradedPrice") + ":", "N/A", 11, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Value", Charting.Localization2.Translate("panel.detail.Value") + ":", "N/A", 12, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.HighLowLimit", Charting.Localization2.Translate("panel.detail.HighLowLimit") + ":", "N/A", 12, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.FiftyTwoWeekHighPrice", Charting.Localization2.Translate("panel.detail.FiftyTwoWeekHighPrice") + ":", "N/A", 12, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.FiftyTwoWeekLowPrice", Charting.Localization2.Translate("panel.detail.FiftyTwoWeekLowPrice") + ":", "N/A", 12, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				// VWAP+ uses the constructor without a translated label and carries a Rule.
				// ApplyRules clears Allowed for it when the session does not permit that function,
				// and XmlSettings maps a saved "VWAP" name to this key.
				cell = new DetailQuoteCell(new DetailQuote("VWAP+", "N/A", 13, 0)
				{
					Rule = "FUNCTION_CHART_VWAP"
				});
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.ReferencePrice", Charting.Localization2.Translate("panel.detail.ReferencePrice") + ":", "N/A", 14, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TradedValue", Charting.Localization2.Translate("panel.detail.TradedValue") + ":", "N/A", 15, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.OffExchangeVolume", Charting.Localization2.Translate("panel.detail.OffExchangeVolume") + ":", "N/A", 16, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.OffExchangeValue", Charting.Localization2.Translate("panel.detail.OffExchangeValue") + ":", "N/A", 17, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.NormalMarketSize", Charting.Localization2.Translate("panel.detail.NormalMarketSize") + ":", "N/A", 18, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Limit.High", Charting.Localization2.Translate("panel.detail.Limit.High") + ":", "N/A", 19, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Limit.Low", Charting.Localization2.Translate("panel.detail.Limit.Low") + ":", "N/A", 20, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.CurrentSession", Charting.Localization2.Translate("panel.detail.CurrentSession") + ":", "N/A", 21, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TradingStatus", Charting.Localization2.Translate("panel.detail.TradingStatus") + ":", "N/A", 22, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.CBAuctionStart", Charting.Localization2.Translate("panel.detail.CBAuctionStart") + ":", "N/A", 23, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AuctionEndTime", Charting.Localization2.Translate("panel.detail.AuctionEndTime") + ":", "N/A", 24, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
			}
		}

		/// <summary>
		/// Builds the standard item set, or the options item set when optionsMode is true; each
		/// branch starts with the same Customize context menu. Standard mode shows a 2-row by
		/// 3-column block: open, high and low in row 0, and last, change percent and volume in row
		/// 1. Options mode shows last, ask, bid, change and volume across row 0, and open, high,
		/// low and close in row 1. Every other field starts hidden.
		/// </summary>
		protected void BuildItems(bool optionsMode = false)
		{
			ContextMenuStrip = new ChartActionToolStrip();
			ContextMenuStrip.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			customizeMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.detail.Customize"));
			customizeMenuItem.Click += OnCustomizeClick;
			ContextMenuStrip.Items.Add(customizeMenuItem);
			if (!optionsMode)
			{
				// Last is coloured against its previous value (Previous mode), while the change
				// fields below use Signed mode, which colours by sign alone.
				DetailQuoteCell cell = new DetailQuoteCell(new DetailQuote("panel.detail.last", Charting.Localization2.Translate("panel.detail.last") + ":", "N/A", 1, 0, ColouringModes.Previous));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.high", Charting.Localization2.Translate("panel.detail.high") + ":", "N/A", 0, 1));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.low", Charting.Localization2.Translate("panel.detail.low") + ":", "N/A", 0, 2));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.open", Charting.Localization2.Translate("panel.detail.open") + ":", "N/A", 0, 0));
				items.Add(cell);
				// The changePr key, filled from strChangePercent, is shown under the translated
				// "change" label. The plain change key is a separate hidden item with the same
				// label.
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.changePr", Charting.Localization2.Translate("panel.detail.change") + ":", "N/A", 1, 1, ColouringModes.Signed));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.volume", Charting.Localization2.Translate("panel.detail.volume") + ":", "N/A", 1, 2));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.spread", Charting.Localization2.Translate("panel.detail.spread") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastTrade", Charting.Localization2.Translate("panel.detail.LastTrade") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				// ETB uses Manual colouring: GetChangeColor paints "Y" in the up colour and "N" in
				// the down colour.
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.ETB", Charting.Localization2.Translate("panel.detail.ETB") + ":", "N/A", -1, -1, ColouringModes.Manual));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.close", Charting.Localization2.Translate("panel.detail.close") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.OpenInterest", Charting.Localization2.Translate("panel.detail.OpenInterest") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.change", Charting.Localization2.Translate("panel.detail.change") + ":", "N/A", -1, -1, ColouringModes.Signed));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.ask", Charting.Localization2.Translate("panel.detail.ask") + ":", "N/A", 1, 4));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.bid", Charting.Localization2.Translate("panel.detail.bid") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.sizeBid", Charting.Localization2.Translate("panel.detail.sizeBid") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.BidSource", Charting.Localization2.Translate("panel.detail.BidSource") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.sizeAsk", Charting.Localization2.Translate("panel.detail.sizeAsk") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AskSource", Charting.Localization2.Translate("panel.detail.AskSource") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastSize", Charting.Localization2.Translate("panel.detail.LastSize") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastSource", Charting.Localization2.Translate("panel.detail.LastSource") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.IndAuctionPrice", Charting.Localization2.Translate("panel.detail.IndAuctionPrice") + ":", "N/A", 3, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.SettlementPrice", Charting.Localization2.Translate("panel.detail.SettlementPrice") + ":", "N/A", 3, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.PrevSettlementPrice", Charting.Localization2.Translate("panel.detail.PrevSettlementPrice") + ":", "N/A", 3, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TotalBuyQuantity", Charting.Localization2.Translate("panel.detail.TotalBuyQuantity") + ":", "N/A", 4, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TotalSellQuantity", Charting.Localization2.Translate("panel.detail.TotalSellQuantity") + ":", "N/A", 4, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastTradedTime", Charting.Localization2.Translate("panel.detail.LastTradedTime") + ":", "N/A", 4, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastUpdateTime", Charting.Localization2.Translate("panel.detail.LastUpdateTime") + ":", "N/A", 4, 3));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AverageTradedPrice", Charting.Localization2.Translate("panel.detail.AverageTradedPrice") + ":", "N/A", 5, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Value", Charting.Localization2.Translate("panel.detail.Value") + ":", "N/A", 5, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.HighLowLimit", Charting.Localization2.Translate("panel.detail.HighLowLimit") + ":", "N/A", 5, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.FiftyTwoWeekHighPrice", Charting.Localization2.Translate("panel.detail.FiftyTwoWeekHighPrice") + ":", "N/A", 5, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.FiftyTwoWeekLowPrice", Charting.Localization2.Translate("panel.detail.FiftyTwoWeekLowPrice") + ":", "N/A", 5, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("VWAP+", "N/A", 5, 3)
				{
					Rule = "FUNCTION_CHART_VWAP"
				});
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.ReferencePrice", Charting.Localization2.Translate("panel.detail.ReferencePrice") + ":", "N/A", 5, 3));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TradedValue", Charting.Localization2.Translate("panel.detail.TradedValue") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.OffExchangeVolume", Charting.Localization2.Translate("panel.detail.OffExchangeVolume") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.OffExchangeValue", Charting.Localization2.Translate("panel.detail.OffExchangeValue") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.NormalMarketSize", Charting.Localization2.Translate("panel.detail.NormalMarketSize") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Limit.High", Charting.Localization2.Translate("panel.detail.Limit.High") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Limit.Low", Charting.Localization2.Translate("panel.detail.Limit.Low") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.CurrentSession", Charting.Localization2.Translate("panel.detail.CurrentSession") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TradingStatus", Charting.Localization2.Translate("panel.detail.TradingStatus") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.CBAuctionStart", Charting.Localization2.Translate("panel.detail.CBAuctionStart") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AuctionEndTime", Charting.Localization2.Translate("panel.detail.AuctionEndTime") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.RemainingQuantity", Charting.Localization2.Translate("panel.detail.RemainingQuantity") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.RemainingQuantitySide", Charting.Localization2.Translate("panel.detail.RemainingQuantitySide") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LPPHighLow", Charting.Localization2.Translate("panel.detail.LPPHighLow") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Funding", Charting.Localization2.Translate("panel.detail.Funding") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Countdown", Charting.Localization2.Translate("panel.detail.Countdown") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				// The early return stops the options-mode block below from adding a second set of
				// items.
				return;
			}
			// Options layout. Several hidden items share cells such as (2,1) and (2,3); since
			// GetItem only returns visible items, a hidden one never blocks its cell.
			if (optionsMode)
			{
				DetailQuoteCell cell = new DetailQuoteCell(new DetailQuote("panel.detail.last", Charting.Localization2.Translate("panel.detail.last") + ":", "N/A", 0, 0, ColouringModes.Previous));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.ask", Charting.Localization2.Translate("panel.detail.ask") + ":", "N/A", 0, 1));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.bid", Charting.Localization2.Translate("panel.detail.bid") + ":", "N/A", 0, 2));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.change", Charting.Localization2.Translate("panel.detail.change") + ":", "N/A", 0, 3, ColouringModes.Signed));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.volume", Charting.Localization2.Translate("panel.detail.volume") + ":", "N/A", 0, 4));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.open", Charting.Localization2.Translate("panel.detail.open") + ":", "N/A", 1, 0));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.high", Charting.Localization2.Translate("panel.detail.high") + ":", "N/A", 1, 1));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.low", Charting.Localization2.Translate("panel.detail.low") + ":", "N/A", 1, 2));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.close", Charting.Localization2.Translate("panel.detail.close") + ":", "N/A", 1, 3));
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastTrade", Charting.Localization2.Translate("panel.detail.LastTrade") + ":", "N/A", 2, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.spread", Charting.Localization2.Translate("panel.detail.spread") + ":", "N/A", 2, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.sizeBid", Charting.Localization2.Translate("panel.detail.sizeBid") + ":", "N/A", 2, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.BidSource", Charting.Localization2.Translate("panel.detail.BidSource") + ":", "N/A", 2, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.sizeAsk", Charting.Localization2.Translate("panel.detail.sizeAsk") + ":", "N/A", 2, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AskSource", Charting.Localization2.Translate("panel.detail.AskSource") + ":", "N/A", 2, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.OpenInterest", Charting.Localization2.Translate("panel.detail.OpenInterest") + ":", "N/A", 2, 3));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastSize", Charting.Localization2.Translate("panel.detail.LastSize") + ":", "N/A", 2, 3));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastSource", Charting.Localization2.Translate("panel.detail.LastSource") + ":", "N/A", 2, 3));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.IndAuctionPrice", Charting.Localization2.Translate("panel.detail.IndAuctionPrice") + ":", "N/A", 3, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.SettlementPrice", Charting.Localization2.Translate("panel.detail.SettlementPrice") + ":", "N/A", 3, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.PrevSettlementPrice", Charting.Localization2.Translate("panel.detail.PrevSettlementPrice") + ":", "N/A", 3, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TotalBuyQuantity", Charting.Localization2.Translate("panel.detail.TotalBuyQuantity") + ":", "N/A", 4, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.TotalSellQuantity", Charting.Localization2.Translate("panel.detail.TotalSellQuantity") + ":", "N/A", 4, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastTradedTime", Charting.Localization2.Translate("panel.detail.LastTradedTime") + ":", "N/A", 4, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.LastUpdateTime", Charting.Localization2.Translate("panel.detail.LastUpdateTime") + ":", "N/A", 4, 3));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.AverageTradedPrice", Charting.Localization2.Translate("panel.detail.AverageTradedPrice") + ":", "N/A", 5, 0));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.Value", Charting.Localization2.Translate("panel.detail.Value") + ":", "N/A", 5, 1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.HighLowLimit", Charting.Localization2.Translate("panel.detail.HighLowLimit") + ":", "N/A", 5, 2));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.RemainingQuantity", Charting.Localization2.Translate("panel.detail.RemainingQuantity") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
				cell = new DetailQuoteCell(new DetailQuote("panel.detail.RemainingQuantitySide", Charting.Localization2.Translate("panel.detail.RemainingQuantitySide") + ":", "N/A", -1, -1));
				cell.Quote.Visible = false;
				items.Add(cell);
			}
		}

		/// <summary>
		/// Re-translates the menu text and every label from its key and appends the colon, as at
		/// creation. VWAP+ is also passed through Translate here. A redraw is requested so the new
		/// widths are measured on the next paint.
		/// </summary>
		public void ApplyLocalization()
		{
			if (customizeMenuItem != null)
			{
				customizeMenuItem.Text = Charting.Localization2.Translate("panel.detail.Customize");
			}
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].Quote.Text = Charting.Localization2.Translate(items[i].Quote.Key) + ":";
				}
			}
			if (renderer != null)
			{
				renderer.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// Reverses the constructor's subscriptions and registration, disposes the renderer and the
		/// cached Graphics, and clears the items. The font is nulled, and RowHeight reads it, so
		/// the control should not be laid out or painted after this call.
		/// </summary>
		public void Detach()
		{
			global::Charting.UserSession.Current.GetInstrumentCache().OnUpdateInstrumentEvent -= OnInstrumentUpdated;
			Screens.MainForm.Instance.GuiTick6 -= OnGuiTick;
			Core2.ChartPanelHost.Unregister(renderer);
			renderer.Dispose();
			if (items != null)
			{
				lock (syncLock)
				{
					items.Clear();
				}
			}
			if (customizeMenuItem != null)
			{
				customizeMenuItem.Click -= OnCustomizeClick;
				customizeMenuItem = null;
			}
			if (graphics != null)
			{
				graphics.Dispose();
				graphics = null;
			}
			nameBrush = null;
			valueBrush = null;
			itemFont = null;
		}

		/// <summary>
		/// Creates new value and name brushes from the current theme on each call and refreshes the
		/// up and down colours that GetChangeColor returns.
		/// </summary>
		public void ThemeChanged()
		{
			BackColor = AppContext2.Instance.ThemeColors.Colors.DetailQuoteDesign_BackColor;
			valueBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DetailQuoteDesign_ItemValue_ForeColor);
			nameBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DetailQuoteDesign_ItemName_ForeColor);
			upColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
			downColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
			if (renderer != null)
			{
				renderer.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// Counts the leading columns with no visible item and shifts every item left by that
		/// count; the same is done for rows. An item whose shifted index would be negative wraps to
		/// the end as max minus shift plus index. For example, with maxColumns 5 and columns 0 and
		/// 1 empty, the shift is 2: an item in column 3 moves to column 1, and a hidden item at -1
		/// becomes 5 - 2 - 1 = 2. Visibility comes from the cache, which this method does not
		/// clear. Any exception is logged and the remaining shifts are skipped.
		/// </summary>
		private void CorrectItems()
		{
			try
			{
				int num = 0;
				for (int i = 0; i < maxColumns; i++)
				{
					if (IsColumnVisible(i))
					{
						break;
					}
					num++;
				}
				for (int j = 0; j < items.Count; j++)
				{
					if (items[j].Quote.Column - num >= 0)
					{
						items[j].Quote.Column -= num;
					}
					else
					{
						items[j].Quote.Column = maxColumns - num + items[j].Quote.Column;
					}
				}
				int num4 = 0;
				for (int k = 0; k < maxRows; k++)
				{
					if (IsRowVisible(k))
					{
						break;
					}
					num4++;
				}
				for (int l = 0; l < items.Count; l++)
				{
					if (items[l].Quote.Row - num4 >= 0)
					{
						items[l].Quote.Row -= num4;
					}
					else
					{
						items[l].Quote.Row = maxRows - num4 + items[l].Quote.Row;
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "DetailQuoteDesign::CorrectItems");
			}
		}

		/// <summary>
		/// Stores the visible column count before editing, for the next OnResize(null) comparison.
		/// The editor receives the live items and the grid limits. A null result leaves everything
		/// unchanged; otherwise a copy of the returned list replaces items under the lock, and the
		/// caches, height and listeners are updated.
		/// </summary>
		private void OnCustomizeClick(object sender, EventArgs e)
		{
			previousColumnCount = GetVisibleColumnCount();
			List<DetailQuoteCell> list = App.ConnectionSetup.DetailQuoteEditForm.ShowQuoteEditor(items, GetVisibleRowCount(), GetVisibleColumnCount(), maxColumns, maxRows, 1);
			if (list != null)
			{
				lock (syncLock)
				{
					items = new List<DetailQuoteCell>(list.ToArray());
				}
				ClearVisibilityCache();
				UpdateHeight();
				if (EditModeChanged != null)
				{
					EditModeChanged(null, null);
				}
				RaiseItemsUpdated();
			}
		}

		/// <summary>
		/// Re-normalizes positions, then reports a height of visible rows times RowHeight plus top
		/// and bottom padding. For example, 2 visible rows with RowHeight 15 and topPadding 5 give
		/// 2 * 15 + 10 = 40. Exceptions are logged and swallowed.
		/// </summary>
		private void UpdateHeight()
		{
			try
			{
				CorrectItems();
				int num = GetVisibleRowCount();
				if (ControlHeightChanged != null)
				{
					int obj = num * RowHeight + topPadding * 2;
					ControlHeightChanged(obj);
				}
				if (renderer != null)
				{
					renderer.NeedsRedraw = true;
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Builds a map from every known field key to its formatted text and hands it to SetValues.
		/// Keys with no matching item are ignored, and items whose key is not in the map, such as
		/// VWAP+, keep their current value. With no instrument every listed key gets "N/A". A
		/// repaint is requested only outside edit mode, and any exception from a formatter is
		/// logged instead of propagating.
		/// </summary>
		internal void RefreshQuotes()
		{
			try
			{
				if (instrument != null)
				{
					// Prices are formatted for the first assigned account, or for the default
					// account when none is assigned.
					com.TalnoNor.Trading.cache.Account account = PrimaryAccount;
					if (account == null)
					{
						account = com.TalnoNor.Trading.cache.Account.GetDefaultAccout();
					}
					SessionSettings settings = Charting.AppContext.Instance.GetSettings();
					bool isBank = settings.IsQuantityInLots; // the sizes' showLots flag (strLastSize/strBidSize/strAskSize): sizes in lots
					// The last message time is converted to local time in the context of the
					// instrument's data cache; DateTime.MinValue means no message yet and gives
					// "N/A". The cast requires a CachedInstrument, and any other type throws into
					// the catch below, so no values are set.
					string result = (instrument.Level1.getLastMessageTime != DateTime.MinValue) ? settings.ToLocalTime(instrument.Level1.getLastMessageTime, ((CachedInstrument)instrument).DataCache).ToLongTimeString() : "N/A";
					// convertedValue is only a discard target shared by the bid, ask and spread
					// formatters. For spread, the text is compared with the translated N/A. When
					// it differs, strSpread is called a second time and the translated ticks
					// suffix is appended; otherwise the literal "N/A" is used.
					Dictionary<string, string> dictionary = new Dictionary<string, string>
					{
						{
							"panel.detail.LastTrade",
							result
						},
						{
							"panel.detail.ETB",
							instrument.Level1.GetETB()
						},
						{
							"panel.detail.LastSize",
							instrument.Level1.strLastSize(isBank)
						},
						{
							"panel.detail.sizeBid",
							instrument.Level1.strBidSize(isBank)
						},
						{
							"panel.detail.sizeAsk",
							instrument.Level1.strAskSize(isBank)
						},
						{
							"panel.detail.bid",
							instrument.Level1.strBid(account, out var convertedValue)
						},
						{
							"panel.detail.ask",
							instrument.Level1.strAsk(account, out convertedValue)
						},
						{
							"panel.detail.last",
							instrument.Level1.strLastPrice(account)
						},
						{
							"panel.detail.change",
							instrument.Level1.strChange(account)
						},
						{
							"panel.detail.changePr",
							instrument.Level1.strChangePercent(account, "F2")
						},
						{
							"panel.detail.spread",
							(instrument.Level1.strSpread(account, out convertedValue) != Charting.Localization2.Translate("general.N_A")) ? (instrument.Level1.strSpread(account, out convertedValue) + " " + Charting.Localization2.Translate("panel.watchlist.cell.ticks")) : "N/A"
						},
						{
							"panel.detail.IndAuctionPrice",
							instrument.Level1.strIndicativeAuctionPrice
						},
						{
							"panel.detail.SettlementPrice",
							instrument.Level1.strSettlementPrice()
						},
						{
							"panel.detail.PrevSettlementPrice",
							instrument.Level1.strPrevSettlementPrice()
						},
						{
							"panel.detail.close",
							instrument.InstrumentDayInfo.StrClose(account)
						},
						{
							"panel.detail.high",
							instrument.InstrumentDayInfo.GetHighPriceText(account)
						},
						{
							"panel.detail.low",
							instrument.InstrumentDayInfo.GetLowPriceText(account)
						},
						{
							"panel.detail.open",
							instrument.InstrumentDayInfo.GetOpenPriceText(account)
						},
						{
							"panel.detail.volume",
							instrument.Level1.strVolume(isBank)
						},
						{
							"panel.detail.LastUpdateTime",
							instrument.Level1.strLastUpdate
						},
						{
							"panel.detail.FiftyTwoWeekHighPrice",
							instrument.InstrumentDayInfo.FiftyTwoWeekHighText
						},
						{
							"panel.detail.FiftyTwoWeekLowPrice",
							instrument.InstrumentDayInfo.FiftyTwoWeekLowText
						},
						{
							"panel.detail.HighLowLimit",
							GetHighLowLimit(instrument)
						},
						{
							"panel.detail.ReferencePrice",
							instrument.InstrumentDayInfo.StrReferencePrice()
						},
						{
							"panel.detail.TradedValue",
							instrument.Level1.strTradedValue
						},
						{
							"panel.detail.OffExchangeVolume",
							instrument.Level1.strOffExchangeVolume(isBank)
						},
						{
							"panel.detail.OffExchangeValue",
							instrument.Level1.strOffExchangeValue
						},
						{
							"panel.detail.NormalMarketSize",
							instrument.Level1.getNormalMarketSize
						},
						{
							"panel.detail.Limit.High",
							instrument.Limits.FormatUpperLimit()
						},
						{
							"panel.detail.Limit.Low",
							instrument.Limits.FormatLowerLimit()
						},
						{
							"panel.detail.CurrentSession",
							instrument.ExchangeSessionName
						},
						{
							"panel.detail.TradingStatus",
							CachedInstrument.GetInstrumentStatusText(instrument, settings)
						},
						{
							"panel.detail.CBAuctionStart",
							instrument.Level1.strCbAuctionStart(settings.Client)
						},
						{
							"panel.detail.AuctionEndTime",
							instrument.Level1.AuctionEndTime
						},
						{
							"panel.detail.RemainingQuantity",
							instrument.Level1.RemainingQuantityStr
						},
						{
							"panel.detail.RemainingQuantitySide",
							instrument.Level1.RemainingQuantitySideStr
						},
						{
							"panel.detail.TotalBuyQuantity",
							instrument.Level1.StrTotalBuyQuantity
						},
						{
							"panel.detail.TotalSellQuantity",
							instrument.Level1.StrTotalSellQuantity
						},
						{
							"panel.detail.LastTradedTime",
							instrument.Level1.StrLastTradedTime
						},
						{
							"panel.detail.AverageTradedPrice",
							instrument.Level1.StrAveragePrice
						},
						{
							"panel.detail.Value",
							instrument.Level1.StrCalculatedTradedValue
						},
						{
							"panel.detail.OpenInterest",
							instrument.InstrumentDayInfo.FormatOpenInterest()
						},
						{
							"panel.detail.AskSource",
							instrument.InstrumentDayInfo.GetAskVenue()
						},
						{
							"panel.detail.BidSource",
							instrument.InstrumentDayInfo.GetBidVenue()
						},
						{
							"panel.detail.LastSource",
							instrument.InstrumentDayInfo.GetLastVenue()
						},
						{
							"panel.detail.LPPHighLow",
							instrument.Level1.strLPPHighLow()
						},
						{
							"panel.detail.Funding",
							instrument.Level1.GetSpreadedFundingRateValueString(account)
						},
						{
							"panel.detail.Countdown",
							instrument.Level1.StrNextFundingSettlement
						}
					};
					// Applies all fields in one pass so colour decisions for every item use the
					// same tick flag state.
					SetValues(dictionary);
				}
				else
				{
					// No instrument: every field except VWAP+ is reset to the placeholder, which
					// GetChangeColor cannot parse, so coloured items revert to the default brush.
					Dictionary<string, string> dictionary = new Dictionary<string, string>
					{
						{
							"panel.detail.bid",
							"N/A"
						},
						{
							"panel.detail.sizeAsk",
							"N/A"
						},
						{
							"panel.detail.last",
							"N/A"
						},
						{
							"panel.detail.ask",
							"N/A"
						},
						{
							"panel.detail.sizeBid",
							"N/A"
						},
						{
							"panel.detail.change",
							"N/A"
						},
						{
							"panel.detail.changePr",
							"N/A"
						},
						{
							"panel.detail.spread",
							"N/A"
						},
						{
							"panel.detail.LastTrade",
							"N/A"
						},
						{
							"panel.detail.ETB",
							"N/A"
						},
						{
							"panel.detail.LastSize",
							"N/A"
						},
						{
							"panel.detail.IndAuctionPrice",
							"N/A"
						},
						{
							"panel.detail.SettlementPrice",
							"N/A"
						},
						{
							"panel.detail.PrevSettlementPrice",
							"N/A"
						},
						{
							"panel.detail.high",
							"N/A"
						},
						{
							"panel.detail.low",
							"N/A"
						},
						{
							"panel.detail.open",
							"N/A"
						},
						{
							"panel.detail.close",
							"N/A"
						},
						{
							"panel.detail.volume",
							"N/A"
						},
						{
							"panel.detail.TotalBuyQuantity",
							"N/A"
						},
						{
							"panel.detail.TotalSellQuantity",
							"N/A"
						},
						{
							"panel.detail.LastTradedTime",
							"N/A"
						},
						{
							"panel.detail.LastUpdateTime",
							"N/A"
						},
						{
							"panel.detail.AverageTradedPrice",
							"N/A"
						},
						{
							"panel.detail.Value",
							"N/A"
						},
						{
							"panel.detail.HighLowLimit",
							"N/A"
						},
						{
							"panel.detail.FiftyTwoWeekHighPrice",
							"N/A"
						},
						{
							"panel.detail.FiftyTwoWeekLowPrice",
							"N/A"
						},
						{
							"panel.detail.ReferencePrice",
							"N/A"
						},
						{
							"panel.detail.TradedValue",
							"N/A"
						},
						{
							"panel.detail.OffExchangeVolume",
							"N/A"
						},
						{
							"panel.detail.OffExchangeValue",
							"N/A"
						},
						{
							"panel.detail.NormalMarketSize",
							"N/A"
						},
						{
							"panel.detail.Limit.High",
							"N/A"
						},
						{
							"panel.detail.Limit.Low",
							"N/A"
						},
						{
							"panel.detail.CurrentSession",
							"N/A"
						},
						{
							"panel.detail.TradingStatus",
							"N/A"
						},
						{
							"panel.detail.CBAuctionStart",
							"N/A"
						},
						{
							"panel.detail.AuctionEndTime",
							"N/A"
						},
						{
							"panel.detail.OpenInterest",
							"N/A"
						},
						{
							"panel.detail.AskSource",
							"N/A"
						},
						{
							"panel.detail.BidSource",
							"N/A"
						},
						{
							"panel.detail.LastSource",
							"N/A"
						},
						{
							"panel.detail.LPPHighLow",
							"N/A"
						},
						{
							"panel.detail.Funding",
							"N/A"
						},
						{
							"panel.detail.Countdown",
							"N/A"
						}
					};
					SetValues(dictionary);
				}
				// Skipped in edit mode, where only labels are drawn and value changes have no
				// visible effect.
				RequestRedrawIfNotEditing();
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Notifies listeners after the arrangement changes through Customize or an XML load.
		/// </summary>
		private void RaiseItemsUpdated()
		{
			ItemsChanged?.Invoke();
		}

		/// <summary>
		/// Only sets a flag for the current instrument. RefreshLimits does the work on its next
		/// call, so any number of updates between calls costs one refresh.
		/// </summary>
		private void OnInstrumentUpdated(TradeHistory.DataCache2 sender, Trading.Orders.IInstrument instr)
		{
			if (instr != instrument)
			{
				return;
			}
			instrumentChanged = true;
		}

		/// <summary>
		/// Entry point for callers that want the limits updated; it does nothing unless an update
		/// for this instrument arrived since the last refresh.
		/// </summary>
		internal void RequestLimitRefresh()
		{
			RefreshLimits();
		}

		/// <summary>
		/// The flag is cleared before the work, so an update arriving during formatting sets it
		/// again and is picked up on the next call.
		/// </summary>
		private void RefreshLimits()
		{
			if (!instrumentChanged)
			{
				return;
			}
			instrumentChanged = false;
			try
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>
				{
					{
						"panel.detail.HighLowLimit",
						GetHighLowLimit(instrument)
					}
				};
				SetValues(dictionary);
				RequestRedrawIfNotEditing();
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Returns "N/A" for a null instrument; otherwise the instrument's own formatted limit
		/// range.
		/// </summary>
		private string GetHighLowLimit(Trading.Orders.IInstrument instrument)
		{
			if (instrument == null)
			{
				return "N/A";
			}
			return instrument.Limits.FormatRange();
		}

		/// <summary>
		/// Refreshes the two fields that depend on the clock rather than on market data; with no
		/// instrument both become "N/A".
		/// </summary>
		public void UpdateTimeFields()
		{
			UpdateItemValue("panel.detail.LastUpdateTime", instrument?.Level1.strLastUpdate);
			UpdateItemValue("panel.detail.Countdown", instrument?.Level1.StrNextFundingSettlement);
		}

		/// <summary>
		/// The lookup runs under the lock and the write after it. A missing or hidden item is left
		/// alone and no redraw is requested. The write goes through SetItemValue, so these fields
		/// are never recoloured.
		/// </summary>
		private void UpdateItemValue(string itemName, string value)
		{
			DetailQuote quote;
			lock (syncLock)
			{
				quote = items.FirstOrDefault((DetailQuoteCell x) => x.Quote.Key == itemName)?.Quote;
			}
			if (quote != null && quote.Visible)
			{
				SetItemValue(itemName, value ?? "N/A");
				RequestRedraw();
			}
		}

		/// <summary>
		/// Forces MeasureColumns to start over. This is the only way value widths shrink, because
		/// MeasureColumns only ever enlarges them.
		/// </summary>
		public void ClearCaches()
		{
			labelWidths.Clear();
			valueWidths.Clear();
			columnWidths.Clear();
		}

		/// <summary>
		/// Re-posts itself to the UI thread with BeginInvoke when called from another thread; on
		/// the UI thread Refresh repaints at once, and OnPaint copies the renderer's bitmap.
		/// </summary>
		public void RedrawThreadSafe()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new RefreshHandler(RedrawThreadSafe));
			}
			else
			{
				Refresh();
			}
		}

		/// <summary>
		/// Flags a repaint regardless of edit mode, unlike RequestRedrawIfNotEditing.
		/// </summary>
		public void RequestRedraw()
		{
			if (renderer != null)
			{
				renderer.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// For each column, takes the widest label and the widest value among visible items across
		/// all rows, each rounded and increased by textPadding. Label widths are replaced on every
		/// pass, but a value width only replaces the cached one when larger, so value columns do
		/// not jitter as numbers change. For example, a label of 40.4 px and a value of 30.6 px
		/// give 41 and 32, and with gap 3 the column total is 76. A Graphics is created only once
		/// the window handle exists; before that nothing is measured and the caches stay as they
		/// are.
		/// </summary>
		private void MeasureColumns()
		{
			try
			{
				if (Created && graphics == null)
				{
					graphics = CreateGraphics();
				}
				if (graphics == null)
				{
					return;
				}
				int num2 = 0;
				int num3 = 0;
				for (int i = 0; i < maxColumns; i++)
				{
					num2 = 0;
					num3 = 0;
					for (int j = 0; j < maxRows; j++)
					{
						DetailQuote quote = GetItem(j, i);
						if (quote != null && quote.Visible)
						{
							SizeF sizeF = graphics.MeasureString(quote.Text, itemFont);
							if (sizeF.Width > num2)
							{
								num2 = (int)Math.Round(sizeF.Width) + textPadding;
							}
							sizeF = graphics.MeasureString(quote.Value, itemFont);
							if (quote.Visible && sizeF.Width > num3)
							{
								num3 = (int)Math.Round(sizeF.Width) + textPadding;
							}
						}
					}
					labelWidths[i] = num2;
					if (valueWidths.Contains(i))
					{
						if (num3 > (int)valueWidths[i])
						{
							valueWidths[i] = num3;
						}
					}
					else
					{
						valueWidths[i] = num3;
					}
					columnWidths[i] = (int)labelWidths[i] + columnGap + (int)valueWidths[i];
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Draws into the renderer's bitmap: background fill, a one-pixel theme border, and then,
		/// in edit mode, a dashed grid of every cell before each item is drawn. UpdateLayout(1)
		/// runs on every paint, so widths and spacing follow the latest values. Exceptions are
		/// logged so a failed paint leaves the previous frame.
		/// </summary>
		private void PaintContent(Graphics gr)
		{
			try
			{
				Rectangle clientRectangle = ClientRectangle;
				gr.FillRectangle(new SolidBrush(BackColor), clientRectangle);
				// DrawRectangle covers width + 1 and height + 1 pixels, so shrinking by one keeps
				// the border's right and bottom edges inside the bitmap.
				clientRectangle.Height--;
				clientRectangle.Width--;
				gr.DrawRectangle(AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen, clientRectangle);
				Pen pen2 = new Pen(Color.FromArgb(121, 122, 116));
				pen2.DashStyle = DashStyle.Dash;
				pen2.Width = 1f;
				int num = 0;
				UpdateLayout(1);
				if (IsEditMode)
				{
					Rectangle empty = Rectangle.Empty;
					int num2 = clientLeft + leftPadding;
					int num3 = clientTop + topPadding;
					int num4 = RowHeight - 1;
					for (int i = 0; i < maxRows; i++)
					{
						for (int j = 0; j < maxColumns; j++)
						{
							if (columnWidths.Contains(j))
							{
								num = (int)columnWidths[j];
							}
							else
							{
								num = 0;
							}
							int num5 = 0;
							if (labelWidths.Contains(j))
							{
								num5 = (int)labelWidths[j] + cellPadding;
							}
							// In edit mode a cell is at least its label width plus cellPadding,
							// which leaves room for the checkbox drawn at the cell's left edge.
							if (num < num5)
							{
								num = num5;
							}
							// Spacing follows every column except the last, so the row's right
							// edge is not padded.
							if (j < maxColumns - 1)
							{
								num += columnSpacing;
							}
							empty = new Rectangle(num2, num3, num, num4);
							gr.DrawRectangle(pen2, empty);
							num2 += num;
						}
						// The next row starts again from clientLeft and moves down by one pitch.
						num2 = clientLeft;
						num3 += num4;
					}
				}
				for (int k = 0; k < items.Count; k++)
				{
					if (!IsEditMode)
					{
						DrawItem(gr, items[k].Quote);
					}
					else
					{
						DrawEditItem(gr, items[k].Quote);
					}
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Paints nothing itself. It selects the renderer's bitmap into a compatible memory device
		/// context and copies controlWidth by controlHeight pixels to the window with SRCCOPY. The
		/// memory context is deleted and the window's device context released in matching pairs.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			IntPtr hdc = graphics.GetHdc();
			IntPtr hdcSrc = Core2.ChartHostRegistry.CreateCompatibleDC(hdc);
			Assets.NativeGdi.SelectObject(hdcSrc, renderer.BitmapHandle);
			Core2.ChartHostRegistry.BitBlt(hdc, 0, 0, controlWidth, controlHeight, hdcSrc, 0, 0, Core2.ChartHostRegistry.TernaryRasterOperations.SRCCOPY);
			Core2.ChartHostRegistry.DeleteDC(hdcSrc);
			graphics.ReleaseHdc(hdc);
		}

		/// <summary>
		/// x is leftPadding plus the width and spacing of every earlier column that is visible and
		/// has a cached width. y is the row times RowHeight plus topPadding. For example, with
		/// column widths 76 and 90, spacing 3 and leftPadding 8, an item in column 2 starts at 8 +
		/// 76 + 3 + 90 + 3 = 180, and in row 1 with RowHeight 15 and topPadding 5 its top is 20.
		/// The value rectangle starts at x plus label width plus columnGap minus 3.
		/// </summary>
		private void DrawItem(Graphics gr, DetailQuote item)
		{
			if (item.Visible)
			{
				int num = clientLeft + leftPadding;
				for (int i = 0; i < item.Column; i++)
				{
					if (IsColumnVisible(i) && columnWidths.Contains(i))
					{
						num += (int)columnWidths[i];
						num += columnSpacing;
					}
				}
				Brush brush;
				// An item colour set by SetValues or SetItemColor gets its own brush; Color.Empty
				// falls back to the theme's value brush.
				if (!item.Color.IsEmpty)
				{
					brush = new SolidBrush(item.Color);
				}
				else
				{
					brush = valueBrush;
				}
				string s;
				string s2;
				Brush brush2;
				Brush brush3;
				StringFormat format;
				StringFormat format2;
				// In right-to-left mode the value is drawn first in the left rectangle,
				// right-aligned, and the label, wrapped in U+200F right-to-left marks, goes in the
				// second rectangle, so the label ends up on the right. The two widths are swapped
				// to match.
				if (global::Charting.Localization2.IsRightToLeft())
				{
					s = item.Value;
					s2 = "\u200F" + item.Text + "\u200F";
					brush2 = brush;
					brush3 = nameBrush;
					format = rightAlignFormat;
					format2 = noWrapFormat;
				}
				else
				{
					s = item.Text;
					s2 = item.Value;
					brush2 = nameBrush;
					brush3 = brush;
					format = noWrapFormat;
					format2 = leftAlignFormat;
				}
				int num2 = 0;
				if (labelWidths.Contains(item.Column))
				{
					num2 = (int)labelWidths[item.Column];
				}
				// A missing or zero cached width, for example before the first measurement, falls
				// back to measuring the text directly.
				if (num2 == 0)
				{
					num2 = (int)gr.MeasureString(global::Charting.Localization2.IsRightToLeft() ? s2 : s, itemFont).Width;
				}
				int num3 = 0;
				int num4 = (int)Math.Round(gr.MeasureString(global::Charting.Localization2.IsRightToLeft() ? s : s2, itemFont).Width);
				if (valueWidths.Contains(item.Column))
				{
					num3 = (int)valueWidths[item.Column];
				}
				if (num3 == 0)
				{
					num3 = num4;
				}
				int num5 = global::Charting.Localization2.IsRightToLeft() ? num3 : num2;
				int num6 = global::Charting.Localization2.IsRightToLeft() ? num2 : num3;
				int row = item.Row;
				int num7 = clientTop + row * RowHeight + topPadding;
				int height = itemFont.Height;
				Rectangle layoutRectangle = new Rectangle(num, num7, num5, height);
				int num8 = num + num5 + columnGap - 3;
				Rectangle layoutRectangle2 = new Rectangle(num8, num7, num6, height);
				gr.DrawString(s, itemFont, brush2, layoutRectangle, format);
				gr.DrawString(s2, itemFont, brush3, layoutRectangle2, format2);
			}
		}

		/// <summary>
		/// Edit-mode drawing shows the label only. It starts at cellPadding from the left to clear
		/// the checkbox, and each earlier column counts at least label width plus cellPadding, plus
		/// spacing. This matches the cell widths used for the dashed grid and for hit-testing.
		/// </summary>
		private void DrawEditItem(Graphics gr, DetailQuote item)
		{
			Rectangle layoutRectangle = default(Rectangle);
			int num = clientLeft + cellPadding;
			for (int i = 0; i < item.Column; i++)
			{
				int num2;
				if (columnWidths.Contains(i))
				{
					num2 = (int)columnWidths[i];
				}
				else
				{
					num2 = 0;
				}
				int num3 = 0;
				if (labelWidths.Contains(i))
				{
					num3 = (int)labelWidths[i] + cellPadding;
				}
				if (num2 < num3)
				{
					num2 = num3;
				}
				num += num2;
				num += columnSpacing;
			}
			int num4 = clientTop + item.Row * RowHeight + topPadding;
			int num5 = 0;
			if (labelWidths.Contains(item.Column))
			{
				num5 = (int)labelWidths[item.Column];
			}
			else
			{
				num5 = (int)gr.MeasureString(item.Text, itemFont).Width;
			}
			int num6 = itemFont.Height;
			layoutRectangle = new Rectangle(num, num4, num5, num6);
			gr.DrawString(item.Text, itemFont, nameBrush, layoutRectangle, noWrapFormat);
		}

		/// <summary>
		/// Returns -1 until both label and value widths have been measured. Outside edit mode it
		/// sums label, gap and value for visible columns; for example, 41 + 3 + 32 and 50 + 3 + 37
		/// give 166. In edit mode each measured column counts as its label plus cellPadding.
		/// </summary>
		public int GetContentWidth()
		{
			if (labelWidths.Count == 0 || valueWidths.Count == 0)
			{
				return -1;
			}
			int num = 0;
			for (int i = 0; i < maxColumns; i++)
			{
				if (!IsEditMode)
				{
					if (IsColumnVisible(i))
					{
						if (labelWidths.Contains(i))
						{
							num += (int)labelWidths[i];
						}
						num += columnGap;
						if (valueWidths.Contains(i))
						{
							num += (int)valueWidths[i];
						}
					}
				}
				else if (labelWidths.Contains(i))
				{
					num += (int)labelWidths[i] + cellPadding;
				}
			}
			return num;
		}

		/// <summary>
		/// Used after value updates, since edit mode does not draw values.
		/// </summary>
		public void RequestRedrawIfNotEditing()
		{
			if (!IsEditMode && renderer != null)
			{
				renderer.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// Resizes the bitmap only for a positive size, then works out the width change passed to
		/// UpdateLayout. A real resize event passes the difference from the previous width. A null
		/// call passes +3 and widens clientWidth when columns were removed since Customize opened,
		/// and otherwise passes -3 and narrows it. In edit mode the checkboxes are repositioned
		/// instead of recomputing spacing.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			try
			{
				controlWidth = ClientRectangle.Width;
				controlHeight = ClientRectangle.Height;
				if (controlWidth > 0 && controlHeight > 0 && renderer != null)
				{
					renderer.SetSize(controlWidth, controlHeight);
					renderer.NeedsRedraw = true;
				}
				base.OnResize(e);
				int num = 0;
				if (e != null)
				{
					num = Size.Width - previousClientWidth;
				}
				else if (previousColumnCount > GetVisibleColumnCount())
				{
					clientWidth += 3;
					num = 3;
				}
				else
				{
					clientWidth -= 3;
					num = -3;
				}
				if (!IsEditMode)
				{
					UpdateLayout(num);
				}
				else
				{
					UpdateCheckBoxes(isVisible: true);
				}
				previousClientWidth = Size.Width;
			}
			catch (Exception e2)
			{
				Utils.LogException(e2);
			}
		}

		/// <summary>
		/// Rows times RowHeight without the top and bottom padding that the ControlHeightChanged
		/// value includes.
		/// </summary>
		public int GetTotalHeight()
		{
			return GetVisibleRowCount() * RowHeight;
		}

		/// <summary>
		/// Counts the grid rows that contain at least one visible item; empty rows between them are
		/// not counted. With items only in rows 0 and 2 the result is 2. Any exception is logged
		/// and gives 0.
		/// </summary>
		private int GetVisibleRowCount()
		{
			try
			{
				int num = 0;
				for (int i = 0; i < maxRows; i++)
				{
					bool flag = false;
					for (int j = 0; j < maxColumns; j++)
					{
						DetailQuote quote = GetItem(i, j);
						if (quote != null && quote.Visible)
						{
							flag = true;
						}
					}
					if (flag)
					{
						num++;
					}
				}
				return num;
			}
			catch (Exception e)
			{
				Utils.LogException(e);
				return 0;
			}
		}

		/// <summary>
		/// Returns the index of the last column holding a visible item plus one, not the number of
		/// non-empty columns: items only in columns 0 and 3 give 4.
		/// </summary>
		private int GetVisibleColumnCount()
		{
			int result = 0;
			for (int i = 0; i < maxColumns; i++)
			{
				bool flag = false;
				for (int j = 0; j < maxRows; j++)
				{
					DetailQuote quote = GetItem(j, i);
					if (quote != null && quote.Visible)
					{
						flag = true;
					}
				}
				if (flag)
				{
					result = i + 1;
				}
			}
			return result;
		}

		/// <summary>
		/// The cached answer is returned whatever the current mode. In edit mode every column
		/// counts as visible and that answer is cached as well, until ClearVisibilityCache runs.
		/// </summary>
		public bool IsColumnVisible(int indexColumn)
		{
			if (columnVisibility.ContainsKey(indexColumn))
			{
				return columnVisibility[indexColumn];
			}
			bool flag = false;
			if (!IsEditMode)
			{
				for (int i = 0; i < maxRows; i++)
				{
					DetailQuote quote = GetItem(i, indexColumn);
					if (quote != null && quote.Visible)
					{
						flag = true;
					}
				}
			}
			else
			{
				flag = true;
			}
			columnVisibility[indexColumn] = flag;
			return flag;
		}

		/// <summary>
		/// Same rule as IsColumnVisible, scanning across columns of one row.
		/// </summary>
		public bool IsRowVisible(int indexRow)
		{
			if (rowVisibility.ContainsKey(indexRow))
			{
				return rowVisibility[indexRow];
			}
			bool flag = false;
			if (!IsEditMode)
			{
				for (int i = 0; i < maxColumns; i++)
				{
					DetailQuote quote = GetItem(indexRow, i);
					if (quote != null && quote.Visible)
					{
						flag = true;
					}
				}
			}
			else
			{
				flag = true;
			}
			rowVisibility[indexRow] = flag;
			return flag;
		}

		/// <summary>
		/// Chooses columnSpacing. It finds the last visible column, measures, and, outside edit
		/// mode with more than one column, spreads the free width (Width minus content minus both
		/// paddings) over the gaps. For example, Width 744, content 400, padding 8 and 3 columns
		/// give (744 - 400 - 16) / 2 = 164, and the total 400 + 328 = 728 stays under a maxWidth of
		/// 800, so the spacing becomes 164. Negative free space evens out the label widths and
		/// zeroes the spacing. A total at or over maxWidth limits the spacing to (maxWidth -
		/// content) / gaps, and a result of 0 or less becomes 5.
		/// </summary>
		public void UpdateLayout(int offsetWidth)
		{
			try
			{
				columnSpacing = 3;
				int num = 0;
				for (int i = 0; i < maxColumns; i++)
				{
					if (IsColumnVisible(i))
					{
						num = i + 1;
					}
				}
				if (num - 1 <= 0)
				{
					num = 1;
				}
				MeasureColumns();
				int num2 = GetContentWidth();
				if (!IsEditMode && num2 != -1 && num > 1)
				{
					// Content width plus one pixel per gap, used as the threshold for whether the
					// control is wide enough to take a computed spacing when shrinking.
					int num3 = num2 + (num - 1);
					int num4 = (num <= 1) ? (Size.Width - num2 - leftPadding * 2) : ((Size.Width - num2 - leftPadding * 2) / (num - 1));
					// Negative free space: the combined label width of the visible columns,
					// reduced by the shortfall, is divided evenly among them, and the column
					// totals are rebuilt from the new label widths and the value widths.
					if (num4 < 0)
					{
						int num5 = 0;
						for (int j = 0; j < num; j++)
						{
							num5 += (int)labelWidths[j];
						}
						for (int k = 0; k < num; k++)
						{
							labelWidths[k] = (num5 + num4) / num;
							columnWidths[k] = (int)labelWidths[k] + (int)valueWidths[k];
						}
						num2 += num4;
						columnSpacing = num4 = 0;
					}
					int num6 = num2 + num4 * (num - 1);
					if (offsetWidth > 0)
					{
						if (num6 < maxWidth && num4 > 0)
						{
							columnSpacing = num4;
						}
						if (num6 >= maxWidth)
						{
							columnSpacing = (maxWidth - num2) / (num - 1);
						}
					}
					else if (num6 >= maxWidth)
					{
						columnSpacing = (maxWidth - num2) / (num - 1);
					}
					else if (Size.Width > num3)
					{
						if (num4 < columnSpacing || columnSpacing == -1)
						{
							columnSpacing = num4;
						}
					}
					else
					{
						columnSpacing = 1;
					}
					if (columnSpacing <= 0)
					{
						columnSpacing = 5;
					}
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e, "DetailQuoteDesign::UpdateLayout");
			}
		}

		/// <summary>
		/// Serializes the spacing and every item, visible or not, with its key, label, row, column,
		/// visibility, rule and colouring mode. Any exception is logged and gives null.
		/// </summary>
		public virtual XmlElement XmlSettings
		{
			get
			{
				try
				{
					XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("DetailQuoteItems");
					xmlElement.SetAttribute("spaceBetweenColumn", columnSpacing.ToString());
					for (int i = 0; i < items.Count; i++)
					{
						XmlElement xmlElement2 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("item");
						DetailQuote quote = items[i].Quote;
						xmlElement2.SetAttribute("name", quote.Key);
						xmlElement2.SetAttribute("text", quote.Text);
						xmlElement2.SetAttribute("column", quote.Column.ToString());
						xmlElement2.SetAttribute("row", quote.Row.ToString());
						xmlElement2.SetAttribute("visible", quote.Visible.ToString());
						xmlElement2.SetAttribute("rule", quote.Rule);
						xmlElement2.SetAttribute("mode", quote.Mode.ToString());
						xmlElement.AppendChild(xmlElement2);
					}
					return xmlElement;
				}
				catch (Exception e)
				{
					Utils.LogException(e);
					return null;
				}
			}
			// A null element is ignored. Otherwise the current items are saved aside and the list
			// is rebuilt from the child elements. Missing attributes default to column 0, row 0,
			// visible, no rule and no colouring, and labels are re-translated from the keys. An
			// unparseable number or flag throws into the outer catch, so the remaining elements
			// are not loaded.
			set
			{
				try
				{
					if (value != null)
					{
						XmlNodeList childNodes = value.ChildNodes;
						XmlAttribute xmlAttribute = value.Attributes["spaceBetweenColumn"];
						if (xmlAttribute != null)
						{
							columnSpacing = int.Parse(xmlAttribute.Value);
						}
						DetailQuoteCell[] array;
						lock (syncLock)
						{
							array = items.ToArray();
							items.Clear();
						}
						foreach (XmlNode item in childNodes)
						{
							string text = "";
							xmlAttribute = item.Attributes["name"];
							if (xmlAttribute != null)
							{
								text = xmlAttribute.Value;
							}
							// Saved layouts that use the name "VWAP" are mapped to the current key
							// "VWAP+".
							if (text == "VWAP")
							{
								text = "VWAP+";
							}
							int column = 0;
							xmlAttribute = item.Attributes["column"];
							if (xmlAttribute != null)
							{
								column = int.Parse(xmlAttribute.Value);
							}
							int row = 0;
							xmlAttribute = item.Attributes["row"];
							if (xmlAttribute != null)
							{
								row = int.Parse(xmlAttribute.Value);
							}
							bool visible = true;
							xmlAttribute = item.Attributes["visible"];
							if (xmlAttribute != null)
							{
								visible = bool.Parse(xmlAttribute.Value);
							}
							string rule = null;
							xmlAttribute = item.Attributes["rule"];
							if (xmlAttribute != null)
							{
								rule = xmlAttribute.Value;
							}
							// An unknown colouring mode name is swallowed by the inner catch and
							// leaves the item uncoloured.
							ColouringModes mode = ColouringModes.None;
							try
							{
								xmlAttribute = item.Attributes["mode"];
								if (xmlAttribute != null)
								{
									mode = (ColouringModes)Enum.Parse(typeof(ColouringModes), xmlAttribute.Value);
								}
							}
							catch (Exception)
							{
							}
							DetailQuoteCell cell = new DetailQuoteCell(new DetailQuote(text, Charting.Localization2.Translate(text) + ":", "N/A", row, column)
							{
								Rule = rule,
								Mode = mode
							});
							cell.Quote.Visible = visible;
							if (cell.Quote.Key != "panel.detail.Close")
							{
								lock (syncLock)
								{
									items.Add(cell);
								}
							}
						}
						// Every previous item whose key is absent from the saved XML is appended
						// hidden at -1,-1. Fields missing from an older layout therefore stay
						// available without taking a grid cell.
						DetailQuoteCell[] array2 = array;
						foreach (DetailQuoteCell _it in array2)
						{
							lock (syncLock)
							{
								if (items.Find((DetailQuoteCell m) => m.Quote.Key == _it.Quote.Key) == null)
								{
									_it.Quote.Visible = false;
									_it.Quote.Row = -1;
									_it.Quote.Column = -1;
									items.Add(_it);
								}
							}
						}
						// Height is recalculated, column visibility forgotten and permission rules
						// reapplied before listeners hear of the new arrangement.
						UpdateHeight();
						columnVisibility.Clear();
						ApplyRules();
						RaiseItemsUpdated();
					}
				}
				catch (Exception e)
				{
					Utils.LogException(e);
				}
			}
		}

		/// <summary>
		/// In edit mode, remembers the item under the pointer as the drag source. Hidden items
		/// count, but items at -1 have no cell bounds and cannot be picked.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (IsEditMode)
			{
				selectedItem = GetItemAt(e.Location);
				if (renderer != null)
				{
					renderer.NeedsRedraw = true;
				}
				UpdateCheckBoxes(isVisible: true);
			}
		}

		/// <summary>
		/// Releasing over another item swaps the two items' row and column, and the width caches
		/// are cleared because each column's contents changed. Releasing over an empty cell or
		/// outside the grid changes nothing, and releasing on the same item leaves it in place.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (IsEditMode)
			{
				DetailQuote quote = GetItemAt(e.Location);
				if (selectedItem != null && quote != null)
				{
					int column = selectedItem.Column;
					int row = selectedItem.Row;
					selectedItem.Column = quote.Column;
					selectedItem.Row = quote.Row;
					quote.Column = column;
					quote.Row = row;
					ClearCaches();
				}
				if (renderer != null)
				{
					renderer.NeedsRedraw = true;
				}
				UpdateCheckBoxes(isVisible: true);
			}
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Checks every item's edit-mode cell, so when several items share a cell the one later in
		/// the list is returned.
		/// </summary>
		private DetailQuote GetItemAt(Point location)
		{
			DetailQuote result = null;
			for (int i = 0; i < items.Count; i++)
			{
				Rectangle rectangle = GetCellBounds(items[i].Quote.Row, items[i].Quote.Column);
				if (rectangle != Rectangle.Empty && rectangle.Contains(location))
				{
					result = items[i].Quote;
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the grid using edit-mode widths, where each cell is at least its label plus
		/// cellPadding and is followed by spacing, starting at clientLeft without leftPadding. A
		/// row or column outside the grid, such as -1, gives Rectangle.Empty.
		/// </summary>
		private Rectangle GetCellBounds(int row, int column)
		{
			int x = clientLeft;
			int y = clientTop;
			int num = 0;
			int height = RowHeight;
			Rectangle empty = Rectangle.Empty;
			for (int i = 0; i < maxRows; i++)
			{
				for (int j = 0; j < maxColumns; j++)
				{
					if (columnWidths.Contains(j))
					{
						num = (int)columnWidths[j];
					}
					else
					{
						num = 0;
					}
					int num3 = 0;
					if (labelWidths.Contains(j))
					{
						num3 = (int)labelWidths[j] + cellPadding;
					}
					if (num < num3)
					{
						num = num3;
					}
					if (j < maxColumns - 1)
					{
						num += columnSpacing;
					}
					if (j == column && i == row)
					{
						empty = new Rectangle(x, y, num, height);
						return empty;
					}
					x += num;
				}
				x = clientLeft;
				y += height;
			}
			return empty;
		}

		/// <summary>
		/// Returns the first visible item at that cell. Hidden items are never returned, so a
		/// hidden item sharing a cell does not block a visible one.
		/// </summary>
		public DetailQuote GetItem(int row, int column)
		{
			if (items == null)
			{
				return null;
			}
			for (int i = 0; i < items.Count; i++)
			{
				DetailQuote quote = items[i].Quote;
				if (quote != null && quote.Row == row && quote.Column == column && quote.Visible)
				{
					return quote;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the value of the first item with that key without touching its colour; returns
		/// false when no item has that key.
		/// </summary>
		public bool SetItemValue(string name, string value)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Quote.Key == name)
				{
					items[i].Quote.Value = value;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For each item whose key is in the map, the colour is recomputed only when
		/// IsColorChangeNeeded agrees, so an unchanged value keeps its current highlight. The
		/// comparison uses the old value, so the colour is decided before the value is overwritten.
		/// The method always returns true.
		/// </summary>
		public bool SetValues(Dictionary<string, string> values)
		{
			for (int i = 0; i < items.Count; i++)
			{
				string key = items[i].Quote.Key;
				if (values.TryGetValue(key, out var value))
				{
					string oldValue = items[i].Quote.Value;
					ColouringModes mode = items[i].Quote.Mode;
					if (IsColorChangeNeeded(oldValue, value, mode))
					{
						items[i].Quote.Color = GetChangeColor(oldValue, value, items[i].Quote.Mode);
					}
					items[i].Quote.Value = value;
				}
			}
			return true;
		}

		/// <summary>
		/// Signed colours by the sign of the new value, Previous compares the new value with the
		/// old one, and Manual maps "Y" and "N". For example, in Previous mode "10.5" followed by
		/// "10.7" gives the up colour. Text that does not parse as a number under the current
		/// culture, a zero or equal result, or any other mode gives Color.Empty, which DrawItem
		/// treats as the theme's value colour.
		/// </summary>
		private Color GetChangeColor(string oldValue, string newValue, ColouringModes mode)
		{
			if (mode == ColouringModes.Signed && double.TryParse(newValue, out var result))
			{
				if (result > 0.0)
				{
					return upColor;
				}
				if (result < 0.0)
				{
					return downColor;
				}
				return Color.Empty;
			}
			if (mode == ColouringModes.Previous && double.TryParse(newValue, out var result2) && double.TryParse(oldValue, out var result3))
			{
				if (result2 > result3)
				{
					return upColor;
				}
				if (result2 < result3)
				{
					return downColor;
				}
				return Color.Empty;
			}
			if (mode == ColouringModes.Manual)
			{
				if (newValue == "Y")
				{
					return upColor;
				}
				if (newValue == "N")
				{
					return downColor;
				}
				return Color.Empty;
			}
			return Color.Empty;
		}

		/// <summary>
		/// Previous mode recolours when the text changed or a GUI tick arrived since the flag was
		/// last read. Reading clears the flag, and it is shared by all items, so the first
		/// Previous-mode item checked after a tick consumes it. When the text is unchanged, that
		/// recolour compares equal and clears the highlight. Items with no colouring mode are never
		/// recoloured here.
		/// </summary>
		private bool IsColorChangeNeeded(string oldValue, string newValue, ColouringModes mode)
		{
			bool flag = !string.Equals(oldValue, newValue);
			switch (mode)
			{
			case ColouringModes.Previous:
			{
				bool result = previousValueChanged;
				previousValueChanged = false;
				return flag | result;
			}
			case ColouringModes.Signed:
			case ColouringModes.Manual:
				return flag;
			default:
				return false;
			}
		}

		/// <summary>
		/// Raised by the main form's tick; it only arms the shared flag used by Previous-mode
		/// colouring.
		/// </summary>
		private void OnGuiTick()
		{
			previousValueChanged = true;
		}

		/// <summary>
		/// Sets an item's colour directly; the next colour decision in SetValues may replace it.
		/// </summary>
		public bool SetItemColor(string name, Color color)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Quote.Key == name)
				{
					items[i].Quote.Color = color;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Raised after a customization has been accepted, with null sender and arguments.
		/// </summary>
		public event EventHandler EditModeChanged;

		public event Action ItemsChanged;

		/// <summary>
		/// Entering edit mode forces spacing to 5 and reports the height of all maxRows rows, so
		/// empty rows can be filled. Leaving it reports only the visible rows. OnResize(null) then
		/// lays out again, and the checkboxes are shown or hidden to match.
		/// </summary>
		public bool IsEditMode
		{
			get
			{
				return editModeEnabled;
			}
			set
			{
				editModeEnabled = value;
				int num = 0;
				if (value)
				{
					columnSpacing = 5;
					num = maxRows;
				}
				else
				{
					num = GetVisibleRowCount();
				}
				if (ControlHeightChanged != null)
				{
					int obj = num * RowHeight + topPadding * 2;
					ControlHeightChanged(obj);
				}
				OnResize(null);
				UpdateCheckBoxes(value);
			}
		}

		/// <summary>
		/// Receives the height in pixels the control asks for: rows times RowHeight plus twice
		/// topPadding.
		/// </summary>
		public event HeightChangedHandler ControlHeightChanged;

		/// <summary>
		/// Creates maxRows by maxColumns checkboxes once, named "cb_row_col". Later changes to the
		/// grid size would not add or remove boxes.
		/// </summary>
		private void CreateCheckBoxes()
		{
			for (int i = 0; i < maxRows; i++)
			{
				for (int j = 0; j < maxColumns; j++)
				{
					CheckBox checkBox = new CheckBox();
					checkBox.Visible = false;
					checkBox.Width = cellPadding;
					checkBox.Height = RowHeight;
					checkBox.Name = "cb_" + i + "_" + j;
					checkBox.CheckedChanged += OnCheckBoxCheckedChanged;
					Controls.Add(checkBox);
				}
			}
		}

		/// <summary>
		/// Places each checkbox at its edit-mode cell's left edge plus checkBoxOffset, using the
		/// same cell width rule as GetCellBounds, with rows spaced one pixel tighter than
		/// RowHeight. Checked is only set where a visible item occupies the cell, and setting it
		/// raises CheckedChanged, which writes the same visibility back. Exceptions for a single
		/// box are ignored so the rest are still placed.
		/// </summary>
		private void UpdateCheckBoxes(bool isVisible)
		{
			int num = clientLeft;
			int num2 = clientTop;
			int num3 = 0;
			int num4 = RowHeight - 1;
			for (int i = 0; i < maxRows; i++)
			{
				for (int j = 0; j < maxColumns; j++)
				{
					if (columnWidths.Contains(j))
					{
						num3 = (int)columnWidths[j];
					}
					else
					{
						num3 = 0;
					}
					int num5 = 0;
					if (labelWidths.Contains(j))
					{
						num5 = (int)labelWidths[j] + cellPadding;
					}
					if (num3 < num5)
					{
						num3 = num5;
					}
					if (j < maxColumns - 1)
					{
						num3 += columnSpacing;
					}
					try
					{
						CheckBox checkBox = (CheckBox)Controls["cb_" + i + "_" + j];
						if (checkBox != null)
						{
							checkBox.Location = new Point(num + checkBoxOffset, num2);
							checkBox.Visible = isVisible;
							DetailQuote quote = GetItem(i, j);
							if (quote != null)
							{
								checkBox.Checked = quote.Visible;
								checkBox.Width = cellPadding;
							}
						}
					}
					catch
					{
					}
					num += num3;
				}
				num = clientLeft;
				num2 += num4;
			}
		}

		/// <summary>
		/// Parses row and column from the checkbox name; for example, "cb_1_2" becomes "1_2", which
		/// gives row 1 and column 2. Every item at that cell, hidden or visible, takes the box's
		/// checked state, so unchecking hides all items sharing the cell.
		/// </summary>
		private void OnCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			string text = ((CheckBox)sender).Name;
			text = text.Replace("cb_", "");
			int row = int.Parse(text.Substring(0, text.IndexOf("_")));
			int num = int.Parse(text.Substring(text.IndexOf("_") + 1));
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Quote.Row == row && items[i].Quote.Column == num)
				{
					items[i].Quote.Visible = ((CheckBox)sender).Checked;
				}
			}
		}

		/// <summary>
		/// Must follow any change to item positions or visibility, because IsColumnVisible and
		/// IsRowVisible otherwise keep returning their old answers.
		/// </summary>
		public void ClearVisibilityCache()
		{
			columnVisibility.Clear();
			rowVisibility.Clear();
		}

		/// <summary>
		/// Returns the first item with the key, searched under the lock, or null when no item has
		/// it.
		/// </summary>
		public DetailQuoteCell FindItem(string name)
		{
			lock (syncLock)
			{
				return items.FirstOrDefault((DetailQuoteCell i) => i.Quote.Key == name);
			}
		}

		/// <summary>
		/// Only ever clears Allowed for items whose rule the session does not permit; it never sets
		/// it back to true. Items without a rule are untouched.
		/// </summary>
		private void ApplyRules()
		{
			if (items == null)
			{
				return;
			}
			lock (syncLock)
			{
				foreach (DetailQuoteCell item in items)
				{
					if (!string.IsNullOrEmpty(item.Quote.Rule) && !global::Charting.UserSession.Current.IsFunctionAllowed(item.Quote.Rule))
					{
						item.Quote.Allowed = false;
					}
				}
			}
		}

		/// <summary>
		/// Detach runs only when disposing and components is not null, and any exception from it is
		/// swallowed so base disposal still runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
				try
				{
					Detach();
				}
				catch
				{
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Fixed initial size with automatic scaling turned off; layout is afterwards driven by
		/// UpdateLayout and ControlHeightChanged.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.None;
			Name = "DetailQuoteDesign";
			Size = new Size(744, 180);
			ResumeLayout(false);
		}
	}
}
