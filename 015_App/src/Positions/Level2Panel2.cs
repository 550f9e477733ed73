/*
 * Shows a market depth book for one instrument as two side-by-side QuickTables, bids on the left
 * and asks filling the rest, with a header panel, an order-entry panel, a footer and a quote panel
 * around them. Quote callbacks, account events and setting changes only call MarkDirty. A
 * threading timer rebuilds both tables on its next tick and, on every fourth tick, fades new-quote
 * highlights and refreshes aggregates and the header and footer. FillTable merges the book entries
 * with the current account's own orders, computes cumulative size and a running average price, and
 * colours each row by the active DepthMode. Column layout, filters and scrolling are mirrored
 * between the two tables through shared handlers and one scroll bar. With quick trading on,
 * clicking a row places or cancels an order and dragging an order row moves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.gui.panel;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core2;
using Infrastructure;
using Instruments2;
using MarketDepth;
using OrderEntry;
using OrderEntry2;
using Parties;
using PositionInfo;
using QuickTableControls;
using Resources;
using Scalper;
using LorbeVik.Cache.Instruments;

namespace Positions
{
	/// <summary>
	/// Both tables use the same handlers, so every handler tells bid from ask by comparing the
	/// sender or table argument with bidsTable and asksTable.
	/// </summary>
	internal class Level2Panel2 : System.Windows.Forms.Panel, IQuoteListener, ILocalizable, IThemeable, CellBase
	{
		/// <summary>
		/// Signature used to post ApplyScrollRange to the UI thread through BeginInvoke with the
		/// new value and maximum.
		/// </summary>
		private delegate void ProgressUpdater(int value, int maximum);

		/// <summary>
		/// Maps a hovered column index to the column indexes OnDrawCell outlines on that row;
		/// filled by the static constructor, so hovering column 2 outlines columns 1 and 2.
		/// </summary>
		private static Dictionary<int, List<int>> focusColumns;

		/// <summary>
		/// Thread-pool timer, so OnTimerTick and the table rebuild it triggers run off the UI
		/// thread.
		/// </summary>
		private System.Threading.Timer refreshTimer;
		private string guid;
		private TopPanel topPanel;
		private StandardMarketDepthOrderEntryPanel orderEntryPanel;
		private QuickTable bidsTable;
		private QuickTable asksTable;
		private QuotePanel quotePanel;
		/// <summary>
		/// Largest quote size seen by the last Histogram-mode fill of each side; OnDrawCell divides
		/// each row's size by it to scale the size bar.
		/// </summary>
		private double bidMaxVolume;
		private double askMaxVolume;
		/// <summary>
		/// When set through SetLevel2Container, TryGetLevel2Collections reads this depth instead of
		/// asking DepthProvider for the instrument's depth.
		/// </summary>
		private MarketDepth2 externalDepth;
		/// <summary>
		/// Cleared by SetLevel2Container, which turns Subscribe and Unsubscribe into no-ops.
		/// </summary>
		private bool subscribeToQuotes;
		private bool highlightNewQuotes;
		private bool rightAlignNumbers;
		private Font tableFont;
		private bool tableHighlight;
		private InstrumentBase instrument;
		private LotsMode rowDisplayMode;
		private bool highlightFlag;
		private int rowSpacing;
		/// <summary>
		/// Set when NotifyClickSymbolPrice finds no last quote; the next Quote1Message from the
		/// order-entry panel clears it and repeats the notification.
		/// </summary>
		private bool pendingPriceClick;
		/// <summary>
		/// Recomputed by the Instrument3 setter from the route and source mode; passed to
		/// DepthSide.GetEntries and to the BookEntryComparer that merges own orders.
		/// </summary>
		private DepthFlags depthFlags;
		private bool notifyPriceClick;
		private string buyStopText;
		private string buyStopLimitText;
		private string sellStopText;
		private string sellStopLimitText;
		private string buyLimitText;
		private string sellLimitText;
		/// <summary>
		/// Starts at -1 so the first UpdateProgress always differs from the computed maximum and
		/// posts a range to the scroll bar.
		/// </summary>
		private int scrollMaximum;
		private ScrollBarAdapter scrollBar;
		private System.Windows.Forms.Panel tablesPanel;
		private System.Windows.Forms.Panel contentPanel;
		private FooterPanel footerPanel;
		private bool footerVisible;
		private bool orderPanelVisible;
		/// <summary>
		/// Counts timer ticks; OnTimerTick resets it after the fourth tick and calls
		/// RefreshDisplay.
		/// </summary>
		private int tickCounter;
		/// <summary>
		/// Mirror of the scroll bar's Visible flag, kept by OnScrollBarVisibleChanged so
		/// UpdateProgress can decide whether to post Show or Hide.
		/// </summary>
		private bool scrollBarVisible;
		private DateTime expiryDate;
		private int putCall;
		private decimal strikePrice;
		private bool autoScrollEnabled;
		private MarketDepthPanel parentPanel;
		/// <summary>
		/// Last key state passed to SetKeyState; OnAfterDrawTable only picks the stop texts when
		/// this is exactly Keys.Shift.
		/// </summary>
		private Keys pressedKeys;
		/// <summary>
		/// Re-entrancy guard for SyncColumns and OnTableFilterUpdated: holds the table currently
		/// being changed so the change events it raises are not mirrored back.
		/// </summary>
		private QuickTable syncingTable;
		/// <summary>
		/// Upper bound on the number of book entries FillTable turns into rows per side.
		/// </summary>
		private int maxRows;
		private bool suspendUpdates;
		/// <summary>
		/// Newest quote time seen by the previous fill of each side; MaxValue means no quote can
		/// count as newer, so nothing is highlighted.
		/// </summary>
		private DateTime lastBidTime;
		private DateTime lastAskTime;
		private bool showOwnOrders;
		/// <summary>
		/// Prices whose rows FillTable paints with partialFillColor; matched by FindPriceLevel
		/// within 1E-09.
		/// </summary>
		private List<double> priceLevels;
		/// <summary>
		/// Market-maker keys whose rows FillTable paints with rejectColor, unless the row's price
		/// is also in priceLevels.
		/// </summary>
		private List<string> sources;
		private Color limitBackColor;
		private Color limitForeColor;
		private Color stopBackColor;
		private Color stopForeColor;
		private Color partialFillColor;
		private Color rejectColor;
		private Color textColor;
		private Color textHighlightColor;
		private Color currentRowColor;
		/// <summary>
		/// Five colours per side, indexed by the layer number FillTable assigns to each quote row;
		/// the brush dictionaries below hold matching brushes built by RebuildBrushes.
		/// </summary>
		private Dictionary<DepthSide, Color[]> layerBackColors;
		private Dictionary<DepthSide, Color[]> layerForeColors;
		private Dictionary<DepthSide, SolidBrush[]> layerBackBrushes;
		private Dictionary<DepthSide, SolidBrush[]> layerForeBrushes;
		private Color askForeColor;
		private Color askBackColor;
		private Color bidForeColor;
		private Color bidBackColor;
		private Color focusedItemForeColor;
		private Color newOrderForeColor;
		private Color newOrderBackColor;
		private SolidBrush sizeBarBrush;
		private Color sizeBarColor;
		private Color histogramAskBackColor;
		private Color histogramAskForeColor;
		private Color histogramBidBackColor;
		private Color histogramBidForeColor;
		private DepthMode coloringMode;
		private double fixedVolumeLots;
		private Level2ViewMode viewMode;
		/// <summary>
		/// Time of the last order or position event that arrived more than updateInterval after the
		/// previous one, in the units of Utils.Now().Ticks; IsQuoteStale compares against it.
		/// </summary>
		private long lastUpdateTicks;
		private long updateInterval;
		/// <summary>
		/// Set by MarkDirty from any thread and consumed by OnTimerTick, so any number of changes
		/// within one timer period lead to a single rebuild.
		/// </summary>
		private bool isDirty;
		private Type[] acceptedDragTypes;
		private AppTitles.ItemsDroppedHandler droppedItems;
		/// <summary>
		/// Text and price of the last clicked quote row; "" and -1.0 mean nothing is selected.
		/// </summary>
		private string selectedPriceText;
		private double selectedPrice;
		/// <summary>
		/// Mouse position used to place the quick-trading tooltip; kept at Point.Empty while quick
		/// trading is off.
		/// </summary>
		private Point mouseLocation;
		private int lastHeight;
		private bool useShiftModifier;
		private bool quickTradingEnabled;
		/// <summary>
		/// Backing fields for the events below; TableUpdated, SymbolPriceClicked,
		/// GridHeaderMenuClicked and SymbolRequested swap them with Interlocked.CompareExchange.
		/// </summary>
		private TableUpdateHandler OnUpdateTable;
		private EventHandler ClickSymbolPrice;
		private EventHandler GridHeaderContextMenuClick;
		private Action<InstrumentDescription> NeedSetSymbol;

		public string Guid
		{
			get
			{
				return this.guid;
			}
			private set
			{
				this.guid = value;
			}
		}

		/// <summary>
		/// Aligns only the ask columns itself and relies on SyncColumns to copy the layout to the
		/// bid table.
		/// </summary>
		public bool RightAlignNumbers
		{
			get
			{
				return this.rightAlignNumbers;
			}
			set
			{
				this.rightAlignNumbers = value;
				for (int i = 0; i < this.asksTable.tableColumns.Count; i++)
				{
					// A true value sets MiddleLeft and false sets MiddleRight on every ask column.
					this.asksTable.tableColumns[i].TextAlignment = (this.rightAlignNumbers ? System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft : System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);
				}
				// Pushes the ask layout to the bids; while rightAlignNumbers is true SyncColumns
				// reverses display order, so the bid table shows the ask columns mirrored.
				this.SyncColumns(this.asksTable, 0);
			}
		}

		public System.Drawing.Font TableFont
		{
			get
			{
				return this.tableFont;
			}
			set
			{
				this.tableFont = value;
				this.bidsTable.Font = this.tableFont;
				this.asksTable.Font = this.tableFont;
				this.bidsTable.RequestRepaint();
				this.asksTable.RequestRepaint();
				// The header font is the table font made 0.75 smaller, so a 9 pt table font gives
				// an 8.25 pt header.
				this.topPanel.HeaderFont = new System.Drawing.Font(this.tableFont.Name, this.tableFont.Size - 0.75f, this.tableFont.Style, this.tableFont.Unit);
				// Builds a new Font with the same settings for the quote panel.
				this.quotePanel.ItemFont = new System.Drawing.Font(this.tableFont.Name, this.tableFont.Size, this.tableFont.Style, this.tableFont.Unit);
			}
		}

		public bool TableHighlight
		{
			get
			{
				return this.tableHighlight;
			}
			set
			{
				this.tableHighlight = value;
				// Turns hover and click interaction on or off on both tables together.
				this.bidsTable.IsInteractive = value;
				this.asksTable.IsInteractive = value;
				if (value)
				{
					this.bidsTable.IsInteractive = true;
					this.asksTable.IsInteractive = true;
				}
			}
		}

		/// <summary>
		/// Switching instrument follows a fixed order: unsubscribe the old one, recompute
		/// depthFlags from the new route, clear the rows, store the value, then subscribe and mark
		/// dirty; any exception is logged and leaves the panel part way through that sequence.
		/// </summary>
		public InstrumentBase Instrument3
		{
			get
			{
				return this.instrument;
			}
			set
			{
				try
				{
					// Uses the old instrument, since the field is only overwritten further down.
					this.Unsubscribe(this.instrument);
					this.depthFlags = DepthFlags.None;
					// A non-null value must be a CachedInstrument; any other type throws here and
					// the catch below logs it.
					Route route = (value != null) ? ((CachedInstrument)value).DataCache.GetRouteCache().GetRouteById(value.RouteId) : null;
					if (route != null)
					{
						// SortedMD is nullable; only an explicit true adds the Sorted flag.
						if (route.SortedMD.HasValue && route.SortedMD.Value)
						{
							this.depthFlags |= DepthFlags.Sorted;
						}
					}
					// Separated-source mode adds both SeparateSources and BySource, so GetEntries
					// and the comparer both see per-source entries.
					if (Route.IsSeparatedSourceMode(value))
					{
						this.depthFlags |= DepthFlags.SeparateSources;
						this.depthFlags |= DepthFlags.BySource;
					}
					// Runs before the new instrument is stored so rows of the old book are
					// cleared; during construction bidsTable is still null and this returns at
					// once.
					this.RefreshTables();
					this.instrument = value;
					// The footer and quote panel must already exist, which is why the constructor
					// creates both before its first assignment of Instrument3.
					this.footerPanel.Instrument = this.instrument;
					this.Subscribe(this.instrument);
					this.MarkDirty();
					// Skipped during construction because the tables do not exist yet; the column
					// headers depend on the instrument's Exp2.
					this.RefreshHeaders();
					this.quotePanel.Instrument = this.instrument;
				}
				catch (System.Exception e)
				{
					Utils.LogException(e, "Level2Panel::Instrument(set)");
				}
			}
		}

		/// <summary>
		/// Pushes the mode into every existing Level2QuoteItem row at once; FillTable also
		/// reapplies it on each rebuild.
		/// </summary>
		public LotsMode RowDisplayMode
		{
			get
			{
				return this.rowDisplayMode;
			}
			set
			{
				this.rowDisplayMode = value;
				// Guards against calls before the constructor has created the tables.
				if (this.bidsTable != null && this.asksTable != null)
				{
					QuickTable[] tables = new QuickTable[]
					{
						this.bidsTable,
						this.asksTable
					};
					for (int i = 0; i < tables.Length; i++)
					{
						QuickTable table = tables[i];
						for (int j = 0; j < table.Rows.Count; j++)
						{
							TableRow row = table.Rows[j];
							if (row.Item is Level2QuoteItem)
							{
								((Level2QuoteItem)row.Item).LotsMode = this.rowDisplayMode;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as RowDisplayMode, for the Highlight flag of every quote row; FillTable
		/// reapplies it too.
		/// </summary>
		public bool HighlightFlag
		{
			get
			{
				return this.highlightFlag;
			}
			set
			{
				this.highlightFlag = value;
				if (this.bidsTable != null && this.asksTable != null)
				{
					QuickTable[] tables = new QuickTable[]
					{
						this.bidsTable,
						this.asksTable
					};
					for (int i = 0; i < tables.Length; i++)
					{
						QuickTable table = tables[i];
						for (int j = 0; j < table.Rows.Count; j++)
						{
							TableRow row = table.Rows[j];
							if (row.Item is Level2QuoteItem)
							{
								((Level2QuoteItem)row.Item).Highlight = this.highlightFlag;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same pattern again for RowSpacing; FillTable copies it into each quote row on every
		/// rebuild.
		/// </summary>
		public int RowSpacing
		{
			get
			{
				return this.rowSpacing;
			}
			set
			{
				this.rowSpacing = value;
				if (this.bidsTable != null && this.asksTable != null)
				{
					QuickTable[] tables = new QuickTable[]
					{
						this.bidsTable,
						this.asksTable
					};
					for (int i = 0; i < tables.Length; i++)
					{
						QuickTable table = tables[i];
						for (int j = 0; j < table.Rows.Count; j++)
						{
							TableRow row = table.Rows[j];
							if (row.Item is Level2QuoteItem)
							{
								((Level2QuoteItem)row.Item).RowSpacing = this.rowSpacing;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Null when there is no order-entry panel; own-order grouping, market-depth lookup and
		/// IsMarketOrderAllowed all take this account.
		/// </summary>
		private Account CurrentAccount
		{
			get
			{
				if (this.orderEntryPanel == null)
				{
					return null;
				}
				return this.orderEntryPanel.CurrentAccount;
			}
		}

		/// <summary>
		/// Columns 9 and 10 of each table get the instrument's Exp2 prefixed to their localized
		/// value headers; the column menu is then rebuilt so it shows the new names.
		/// </summary>
		public void RefreshHeaders()
		{
			// Does nothing for a table until both the table and an instrument exist.
			if (this.bidsTable != null && this.instrument != null)
			{
				this.bidsTable.HeadersChanged = true;
				this.bidsTable.tableColumns[9].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.value");
				this.bidsTable.tableColumns[10].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.Total value");
				this.bidsTable.RebuildColumnMenu();
			}
			if (this.asksTable != null && this.instrument != null)
			{
				this.asksTable.HeadersChanged = true;
				this.asksTable.tableColumns[9].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.value");
				this.asksTable.tableColumns[10].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.Total value");
				this.asksTable.RebuildColumnMenu();
			}
		}

		/// <summary>
		/// Called with true after a rebuild: the real work is deferred until the ask table has
		/// painted, because ScrollRange only reflects the new rows after that paint.
		/// </summary>
		public void UpdateProgress(bool waitForTableRedraw = false)
		{
			try
			{
				// BeginInvoke needs a window handle, so nothing is posted before the panel is
				// created.
				if (!this.Created)
				{
					return;
				}
				if (waitForTableRedraw)
				{
					// Runs once after the next ask-table paint and re-enters with false; the two
					// repaint requests below make that paint happen.
					this.asksTable.ScheduleAfterPaint(delegate(QuickTable qt)
					{
						this.UpdateProgress(false);
					}, true);
					this.bidsTable.RequestRepaint();
					this.asksTable.RequestRepaint();
				}
				else
				{
					bool showScrollBar = false;
					// The larger of the two scroll ranges plus one, so both tables can be reached;
					// asks 12 and bids 7 give 13.
					int maximum = Math.Max(this.asksTable.ScrollRange, this.bidsTable.ScrollRange) + 1;
					if (this.parentPanel != null)
					{
						// Without a parent panel the scroll bar is always hidden.
						showScrollBar = this.parentPanel.ScrollBarEnabled;
					}
					if (showScrollBar)
					{
						// Show or Hide is only posted when the visible state actually has to
						// change.
						if (!this.scrollBarVisible)
						{
							((System.Windows.Forms.Control)this.scrollBar).BeginInvoke(new RefreshHandler(((System.Windows.Forms.Control)this.scrollBar).Show));
						}
					}
					else if (this.scrollBarVisible)
					{
						((System.Windows.Forms.Control)this.scrollBar).BeginInvoke(new RefreshHandler(((System.Windows.Forms.Control)this.scrollBar).Hide));
					}
					// Nothing is posted while the maximum is unchanged; ApplyScrollRange updates
					// scrollMaximum once the posted call runs.
					if (this.scrollMaximum != maximum)
					{
						System.Windows.Forms.Control invoker = this.scrollBar;
						if (!((System.Windows.Forms.Control)this.scrollBar).Created)
						{
							// Falls back to this panel as the invoker while the scroll bar has no
							// handle yet.
							invoker = this;
						}
						if (maximum > 0)
						{
							int value = this.scrollBar.Value;
							// Keeps the current position inside the new range: value 20 with
							// maximum 13 becomes 13.
							if (value > maximum)
							{
								value = maximum;
							}
							invoker.BeginInvoke(new Level2Panel2.ProgressUpdater(this.ApplyScrollRange), new object[]
							{
								value,
								maximum
							});
						}
						else
						{
							// A maximum of zero or less is posted as 0,0, which ApplyScrollRange
							// turns into a one-step range.
							invoker.BeginInvoke(new Level2Panel2.ProgressUpdater(this.ApplyScrollRange), new object[]
							{
								0,
								0
							});
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke; a maximum of zero or less collapses the bar
		/// to value 1 and maximum 1.
		/// </summary>
		private void ApplyScrollRange(int value, int maximum)
		{
			if (maximum <= 0)
			{
				this.scrollBar.Value = 1;
				this.scrollBar.SetMaximum(1);
				this.scrollMaximum = 1;
				return;
			}
			// The maximum is set before the value, so a value up to the new maximum is accepted.
			this.scrollBar.SetMaximum(maximum);
			this.scrollMaximum = maximum;
			this.scrollBar.Value = value;
		}

		public FooterPanel FooterBar
		{
			get
			{
				return this.footerPanel;
			}
		}

		/// <summary>
		/// The flag is kept even without a footer panel and is applied when the panel exists.
		/// </summary>
		public bool FooterVisible
		{
			get
			{
				return this.footerVisible;
			}
			set
			{
				this.footerVisible = value;
				if (this.footerPanel != null)
				{
					this.footerPanel.Visible = this.footerVisible;
				}
			}
		}

		/// <summary>
		/// Also refreshes the top panel's buttons, which reflect whether the order panel is shown.
		/// </summary>
		public bool OrderPanelVisible
		{
			get
			{
				return this.orderPanelVisible;
			}
			set
			{
				this.orderPanelVisible = value;
				if (this.orderEntryPanel != null)
				{
					((System.Windows.Forms.Control)this.orderEntryPanel).Visible = this.orderPanelVisible;
				}
				if (this.topPanel != null)
				{
					this.topPanel.RefreshButtonStates();
				}
			}
		}

		/// <summary>
		/// Construction order matters: the quote and footer panels exist before Instrument3 is
		/// assigned, parentPanel is set before CreateTable binds it, and theme and font are applied
		/// only after all child panels exist.
		/// </summary>
		public Level2Panel2(InstrumentBase instr, MarketDepthPanel parent)
		{
			this.quotePanel = new QuotePanel();
			this.subscribeToQuotes = true;
			this.rightAlignNumbers = true;
			this.tableHighlight = true;
			this.notifyPriceClick = true;
			// Forces the first UpdateProgress to post a scroll range.
			this.scrollMaximum = -1;
			this.footerVisible = true;
			this.orderPanelVisible = true;
			this.maxRows = 10000;
			// With MaxValue no quote is newer than the last fill, so the first fill never
			// highlights.
			this.lastBidTime = DateTime.MaxValue;
			this.lastAskTime = DateTime.MaxValue;
			this.showOwnOrders = true;
			this.priceLevels = new System.Collections.Generic.List<double>();
			this.sources = new System.Collections.Generic.List<string>();
			this.layerBackColors = new System.Collections.Generic.Dictionary<DepthSide, System.Drawing.Color[]>
			{
				{
					DepthSide.Bid,
					new System.Drawing.Color[5]
				},
				{
					DepthSide.Ask,
					new System.Drawing.Color[5]
				}
			};
			this.layerForeColors = new System.Collections.Generic.Dictionary<DepthSide, System.Drawing.Color[]>
			{
				{
					DepthSide.Bid,
					new System.Drawing.Color[5]
				},
				{
					DepthSide.Ask,
					new System.Drawing.Color[5]
				}
			};
			this.layerBackBrushes = new System.Collections.Generic.Dictionary<DepthSide, System.Drawing.SolidBrush[]>
			{
				{
					DepthSide.Bid,
					new System.Drawing.SolidBrush[5]
				},
				{
					DepthSide.Ask,
					new System.Drawing.SolidBrush[5]
				}
			};
			this.layerForeBrushes = new System.Collections.Generic.Dictionary<DepthSide, System.Drawing.SolidBrush[]>
			{
				{
					DepthSide.Bid,
					new System.Drawing.SolidBrush[5]
				},
				{
					DepthSide.Ask,
					new System.Drawing.SolidBrush[5]
				}
			};
			this.coloringMode = DepthMode.Histogram;
			// In FixedVolume mode the colour scale tops out at 200 lots, that is 200 times the
			// instrument's LotSize.
			this.fixedVolumeLots = 200.0;
			// Minimum gap between order or position events that updates lastUpdateTicks, and the
			// base threshold of IsQuoteStale.
			this.updateInterval = 1000000;
			this.selectedPriceText = "";
			// -1.0 marks that no price row has been clicked yet.
			this.selectedPrice = -1.0;
			this.mouseLocation = System.Drawing.Point.Empty;
			this.lastHeight = -1;
			this.Guid = GuidFactory.NewGuid();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.TabStop = false;
			this.Controls.Add(this.contentPanel);
			this.tablesPanel = new System.Windows.Forms.Panel();
			this.tablesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tablesPanel.Resize += new System.EventHandler(this.OnTablesPanelResize);
			this.tablesPanel.TabStop = false;
			this.contentPanel.Controls.Add(this.tablesPanel);
			// The footer is created before Instrument3 is assigned because the setter passes the
			// instrument to it.
			this.footerPanel = new FooterPanel(null);
			// The footer is 27 pixels high and docked to the bottom of the content panel.
			this.footerPanel.Size = new System.Drawing.Size(base.Width, 27);
			this.footerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.contentPanel.Controls.Add(this.footerPanel);
			// Runs before the tables exist, so the setter's RefreshTables and RefreshHeaders
			// return without touching rows.
			this.Instrument3 = instr;
			// Set before CreateTable because BindTable receives parentPanel.
			this.parentPanel = parent;
			this.bidsTable = this.CreateTable();
			// Temporary width; OnTablesPanelResize later gives the bid table half the panel.
			this.bidsTable.Width = 100;
			this.bidsTable.Dock = System.Windows.Forms.DockStyle.Left;
			this.bidsTable.AllowDrop = true;
			this.bidsTable.Name = "FBidsGridQ";
			this.bidsTable.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.bidsTable.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			this.bidsTable.TabStop = false;
			this.asksTable = this.CreateTable();
			this.asksTable.AllowDrop = true;
			this.asksTable.Name = "FAsksGridQ";
			// The ask table fills the space the left-docked bid table and right-docked scroll bar
			// leave.
			this.asksTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.asksTable.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.asksTable.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			this.asksTable.TabStop = false;
			this.scrollBar = new ScrollBarAdapter();
			((System.Windows.Forms.Control)this.scrollBar).Dock = System.Windows.Forms.DockStyle.Right;
			// Dragging the scroll bar moves both tables to the same row through OnScroll.
			this.scrollBar.AddValueChangedHandler(new System.EventHandler(this.OnScroll));
			this.scrollBar.SetSmallChange(1);
			((System.Windows.Forms.Control)this.scrollBar).Width = 14;
			// Small and large change are both one row.
			this.scrollBar.SetLargeChange(1);
			((System.Windows.Forms.Control)this.scrollBar).VisibleChanged += new System.EventHandler(this.OnScrollBarVisibleChanged);
			((System.Windows.Forms.Control)this.scrollBar).Visible = false;
			((System.Windows.Forms.ScrollBar)this.scrollBar).TabStop = false;
			// The add order sets docking precedence between the left-docked bids, the filling asks
			// and the right-docked scroll bar.
			this.tablesPanel.Controls.AddRange(new System.Windows.Forms.Control[]
			{
				this.asksTable,
				this.bidsTable,
				(System.Windows.Forms.Control)this.scrollBar,
				this.quotePanel
			});
			// Keeps the quote panel drawn above the tables.
			this.quotePanel.BringToFront();
			this.topPanel = new TopPanel(false, -1, -1);
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.Controls.Add(this.topPanel);
			// The order-entry panel uses the session's account data and settings; its quotes feed
			// OnOrderEntryQuote.
			this.orderEntryPanel = new StandardMarketDepthOrderEntryPanel(Core2.AppContext.AppSession().AccountData, Core2.AppContext.AppSession().GetSettings());
			this.orderEntryPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.orderEntryPanel.QuoteReceived += new Action<object, QuoteMessage>(this.OnOrderEntryQuote);
			this.Controls.Add(this.orderEntryPanel);
			this.partialFillColor = System.Drawing.Color.Yellow;
			this.rejectColor = System.Drawing.Color.Red;
			this.currentRowColor = System.Drawing.Color.LightBlue;
			this.textColor = System.Drawing.Color.Black;
			this.textHighlightColor = System.Drawing.Color.Black;
			// Called only after the tables and child panels exist, because ThemeChanged writes to
			// them directly.
			this.ThemeChanged();
			// The font setter also writes to topPanel and quotePanel, so it must come after both
			// are created.
			this.TableFont = AppContext2.Current2().GetFonts().GetTableFont();
			// Sets the value again so its setter runs and mirrors the ask column layout onto the
			// bid table.
			this.RightAlignNumbers = true;
			this.scrollBar.SubscribeForParentContainerMouseEvents(null);
			// Seven account events all route to OnOrderPositionChanged; Dispose removes the same
			// seven using new delegates, which compare equal because they have the same target and
			// method.
			Core2.AppContext.AppSession().AccountData.GetEventHub().SubscribeOrderAdded(new Action<DataCache, Order>(this.OnOrderPositionChanged));
			Core2.AppContext.AppSession().AccountData.GetEventHub().SubscribePositionAdded(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
			Core2.AppContext.AppSession().AccountData.GetEventHub().SubscribePositionChanged(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
			Core2.AppContext.AppSession().AccountData.GetEventHub().SubscribeOrderPositionChanged(new DataEventHandler(this.OnOrderPositionChanged));
			Core2.AppContext.AppSession().AccountData.GetEventHub().SubscribePositionRemoved(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
			Core2.AppContext.AppSession().AccountData.GetEventHub().SubscribePositionClosed(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
			Core2.AppContext.AppSession().AccountData.GetEventHub().SubscribeOrderRemoved(new Action<DataCache, Order>(this.OnOrderPositionChanged));
			// Created without a due time so it stays idle until Change starts it.
			this.refreshTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnTimerTick));
			// First tick after 100 ms, then every 200 ms, so RefreshDisplay runs about every 800
			// ms.
			this.refreshTimer.Change(100, 200);
		}

		/// <summary>
		/// Runs on a timer thread; the dirty flag is cleared before the rebuild so a MarkDirty that
		/// arrives during the rebuild triggers another one on the next tick.
		/// </summary>
		private void OnTimerTick(object obj)
		{
			this.tickCounter++;
			if (this.isDirty)
			{
				this.isDirty = false;
				this.RebuildLevel2Rows();
			}
			// The counter reaches 4 on every fourth tick; it is then reset and the slower display
			// refresh runs.
			if (this.tickCounter > 3)
			{
				this.tickCounter = 0;
				this.RefreshDisplay();
			}
		}

		/// <summary>
		/// Only events for this panel's instrument mark the panel dirty; lastUpdateTicks moves only
		/// when more than updateInterval has passed since it was last set.
		/// </summary>
		private void OnOrderPositionChanged(DataCache sender, OrderPositionBase baseOrderPosition)
		{
			if (baseOrderPosition != null && InstrumentFormatter.IsSameInstrument(baseOrderPosition.Instrument, this.instrument))
			{
				long ticks = Utils.Now().Ticks;
				if (ticks - this.lastUpdateTicks > this.updateInterval)
				{
					this.MarkDirty();
					this.lastUpdateTicks = ticks;
					return;
				}
				this.MarkDirty();
			}
		}

		private void OnOrderEntryQuote(object sender, QuoteMessage message)
		{
			// Completes a price notification that NotifyClickSymbolPrice deferred because no last
			// quote existed yet.
			if (message is Quote1Message && this.pendingPriceClick)
			{
				this.pendingPriceClick = false;
				this.NotifyClickSymbolPrice();
			}
		}

		private void OnScrollBarVisibleChanged(object sender, System.EventArgs e)
		{
			this.scrollBarVisible = ((System.Windows.Forms.Control)this.scrollBar).Visible;
		}

		private void OnScroll(object sender, System.EventArgs e)
		{
			// Both tables scroll to the same row index so bid and ask levels stay side by side.
			this.bidsTable.ScrollToPosition(this.scrollBar.Value);
			this.asksTable.ScrollToPosition(this.scrollBar.Value);
		}

		private void OnTablesPanelResize(object sender, System.EventArgs e)
		{
			if (this.bidsTable != null)
			{
				// The bid table always takes half the width, 600 pixels giving 300, and the ask
				// table fills the rest.
				this.bidsTable.Width = this.tablesPanel.Width / 2;
			}
			// A resize changes how many rows fit, so the scroll range is recomputed and the quote
			// panel is realigned.
			this.UpdateProgress(false);
			this.quotePanel.AlignToParentBottom();
		}

		/// <summary>
		/// Resets the table themes and the partial-fill, reject, text, text-highlight and
		/// current-row colours to fixed values, replacing anything set through their properties.
		/// </summary>
		public void ApplyDefaultTableParameters()
		{
			try
			{
				this.asksTable.ThemeChanged();
				this.bidsTable.ThemeChanged();
				this.partialFillColor = System.Drawing.Color.Yellow;
				this.rejectColor = System.Drawing.Color.Red;
				this.currentRowColor = System.Drawing.Color.LightBlue;
				this.textColor = System.Drawing.Color.Black;
				this.textHighlightColor = System.Drawing.Color.Black;
			}
			catch (System.Exception e)
			{
				Utils.LogException(e, "Level2Panel::ApplyDefaultTableParamaeters");
			}
		}

		/// <summary>
		/// ThemeChanged re-reads every colour from the current theme into the fields and arrays
		/// FillTable uses, then marks the panel dirty so the next tick recolours the rows.
		/// </summary>
		public void ThemeChanged()
		{
			if (this.topPanel != null)
			{
				this.topPanel.ThemeChanged();
			}
			if (this.orderEntryPanel != null)
			{
				this.orderEntryPanel.ThemeChanged();
			}
			if (this.footerPanel != null)
			{
				this.footerPanel.ThemeChanged();
			}
			this.ApplyDefaultTableParameters();
			this.FocusedItemColor = AppContext2.Current2().ThemeColors.Colors.MarketDepth_focused_item_color;
			// Writes into the existing layer arrays in place, so the brushes must be rebuilt
			// afterwards.
			System.Drawing.Color[] bidBackColors = this.layerBackColors[DepthSide.Bid];
			bidBackColors[0] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer0_Bids_BackColor;
			bidBackColors[1] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer1_Bids_BackColor;
			bidBackColors[2] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer2_Bids_BackColor;
			bidBackColors[3] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer3_Bids_BackColor;
			bidBackColors[4] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer4_Bids_BackColor;
			System.Drawing.Color[] askBackColors = this.layerBackColors[DepthSide.Ask];
			askBackColors[0] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer0_Offers_BackColor;
			askBackColors[1] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer1_Offers_BackColor;
			askBackColors[2] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer2_Offers_BackColor;
			askBackColors[3] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer3_Offers_BackColor;
			askBackColors[4] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer4_Offers_BackColor;
			System.Drawing.Color[] bidForeColors = this.layerForeColors[DepthSide.Bid];
			bidForeColors[0] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer0_Bids_ForeColor;
			bidForeColors[1] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer1_Bids_ForeColor;
			bidForeColors[2] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer2_Bids_ForeColor;
			bidForeColors[3] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer3_Bids_ForeColor;
			bidForeColors[4] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer4_Bids_ForeColor;
			System.Drawing.Color[] askForeColors = this.layerForeColors[DepthSide.Ask];
			askForeColors[0] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer0_Offers_ForeColor;
			askForeColors[1] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer1_Offers_ForeColor;
			askForeColors[2] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer2_Offers_ForeColor;
			askForeColors[3] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer3_Offers_ForeColor;
			askForeColors[4] = AppContext2.Current2().ThemeColors.Colors.MarketDepth_Layer4_Offers_ForeColor;
			// Brushes are created from the colours as they are now, so this has to come after all
			// four layer arrays are filled.
			this.RebuildBrushes();
			this.asksTable.HeaderBackColor = (this.bidsTable.HeaderBackColor = AppContext2.Current2().ThemeColors.Colors.MarketDepth_TableBackColor);
			if (this.scrollBar != null)
			{
				((System.Windows.Forms.Control)this.scrollBar).Width += 1;
				((System.Windows.Forms.Control)this.scrollBar).Width -= 1;
			}
			// Volume colouring and Histogram colouring start from the same saturated theme
			// colours.
			this.askForeColor = (this.histogramAskForeColor = AppContext2.Current2().ThemeColors.Colors.MostSaturatedAskForeColor);
			this.askBackColor = (this.histogramAskBackColor = AppContext2.Current2().ThemeColors.Colors.MostSaturatedAskBackColor);
			this.bidForeColor = (this.histogramBidForeColor = AppContext2.Current2().ThemeColors.Colors.MostSaturatedBidForeColor);
			this.bidBackColor = (this.histogramBidBackColor = AppContext2.Current2().ThemeColors.Colors.MostSaturatedBidBackColor);
			this.focusedItemForeColor = AppContext2.Current2().ThemeColors.Colors.MarketDepth_focused_item_fore_color;
			this.newOrderBackColor = AppContext2.Current2().ThemeColors.Colors.HighLightNewOrderBackColor;
			this.newOrderForeColor = AppContext2.Current2().ThemeColors.Colors.HighLightNewOrderForeColor;
			// Own-order rows use these: limit colours for orders, stop colours for related orders.
			this.LimitBackColor = AppContext2.Current2().ThemeColors.Colors.LimitOrderColorBack;
			this.LimitForeColor = AppContext2.Current2().ThemeColors.Colors.LimitOrderColorFore;
			this.StopBackColor = AppContext2.Current2().ThemeColors.Colors.StopOrderColorBack;
			this.StopForeColor = AppContext2.Current2().ThemeColors.Colors.StopOrderColorFore;
			// Its setter also creates the brush that draws the size bar.
			this.SizeBarColor = AppContext2.Current2().ThemeColors.Colors.ScalperSizeRendererSizeBarColor;
			if (this.asksTable != null)
			{
				// Column 2 is the column OnDrawCell draws the size bar into.
				this.asksTable.tableColumns[2].DefaultForeColor = AppContext2.Current2().ThemeColors.Colors.MarketDepth_SizeHistogram_DefaultForeColor;
			}
			if (this.bidsTable != null)
			{
				this.bidsTable.tableColumns[2].DefaultForeColor = AppContext2.Current2().ThemeColors.Colors.MarketDepth_SizeHistogram_DefaultForeColor;
			}
			if (this.quotePanel != null)
			{
				this.quotePanel.ThemeChanged();
			}
			// The colours are only applied to rows on the next rebuild.
			this.MarkDirty();
		}

		/// <summary>
		/// ExpiryDate, PutCall and StrikePrice are stored by ChangeOptionParams; nothing else shown
		/// here reads them.
		/// </summary>
		public System.DateTime ExpiryDate
		{
			get
			{
				return this.expiryDate;
			}
			set
			{
				this.expiryDate = value;
			}
		}

		public int PutCall
		{
			get
			{
				return this.putCall;
			}
			set
			{
				this.putCall = value;
			}
		}

		public decimal StrikePrice
		{
			get
			{
				return this.strikePrice;
			}
			set
			{
				this.strikePrice = value;
			}
		}

		/// <summary>
		/// Each 120 units of wheel delta is one row; scrolling up gives a positive delta and lowers
		/// the position, so a delta of 240 at value 5 moves to 3.
		/// </summary>
		protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			try
			{
				// Integer division drops deltas smaller than 120, so they do not scroll.
				int steps = e.Delta / 120;
				int position = this.scrollBar.Value - steps;
				// A position outside 0 to scrollMaximum is ignored rather than clamped.
				if (position > -1 && position <= this.scrollMaximum)
				{
					this.scrollBar.Value = position;
				}
			}
			catch
			{
			}
		}

		public bool AutoScrollEnabled
		{
			get
			{
				return this.autoScrollEnabled;
			}
			set
			{
				this.autoScrollEnabled = value;
			}
		}

		/// <summary>
		/// Registers this panel for Level2 quotes of the instrument; skipped once an external depth
		/// container is in use.
		/// </summary>
		private void Subscribe(InstrumentBase instr)
		{
			if (!this.subscribeToQuotes)
			{
				return;
			}
			if (instr != null)
			{
				instr.SubscribeListener(this, ChartPane.Level2, QuoteSubscriptionMode.Default, true);
			}
		}

		/// <summary>
		/// Mirrors Subscribe, and is also a no-op once subscribeToQuotes has been cleared.
		/// </summary>
		private void Unsubscribe(InstrumentBase instr)
		{
			if (!this.subscribeToQuotes)
			{
				return;
			}
			if (instr != null)
			{
				instr.UnsubscribeListener(this, ChartPane.Level2, QuoteSubscriptionMode.Default);
			}
		}

		/// <summary>
		/// Stops the timer before anything else so no rebuild runs during teardown; every
		/// exception, including from base.Dispose, is swallowed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (this.refreshTimer != null)
				{
					// Passing -1 for both times stops further callbacks before the timer is
					// disposed.
					this.refreshTimer.Change(-1, -1);
					this.refreshTimer.Dispose();
					this.refreshTimer = null;
				}
				// Removes the seven handlers added in the constructor; the hub would otherwise
				// keep calling into this panel.
				Core2.AppContext.AppSession().AccountData.GetEventHub().UnsubscribeOrderAdded(new Action<DataCache, Order>(this.OnOrderPositionChanged));
				Core2.AppContext.AppSession().AccountData.GetEventHub().UnsubscribePositionAdded(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
				Core2.AppContext.AppSession().AccountData.GetEventHub().UnsubscribePositionChanged(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
				Core2.AppContext.AppSession().AccountData.GetEventHub().UnsubscribeOrderPositionChanged(new DataEventHandler(this.OnOrderPositionChanged));
				Core2.AppContext.AppSession().AccountData.GetEventHub().UnsubscribePositionRemoved(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
				Core2.AppContext.AppSession().AccountData.GetEventHub().UnsubscribePositionClosed(new Action<DataCache, IPosition>(this.OnOrderPositionChanged));
				Core2.AppContext.AppSession().AccountData.GetEventHub().UnsubscribeOrderRemoved(new Action<DataCache, Order>(this.OnOrderPositionChanged));
				this.Unsubscribe(this.instrument);
				if (disposing)
				{
					// Goes through the setter, which unsubscribes, clears the rows and passes null
					// to the footer and quote panels.
					this.Instrument3 = null;
				}
				if (this.topPanel != null)
				{
					this.topPanel.ReleaseResources();
					this.topPanel = null;
				}
				if (this.orderEntryPanel != null)
				{
					// Only the quote handler is detached; the order-entry panel itself is left to
					// the control tree.
					this.orderEntryPanel.QuoteReceived -= new Action<object, QuoteMessage>(this.OnOrderEntryQuote);
				}
				this.parentPanel = null;
				base.Dispose(disposing);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Updates the order-entry symbol first, then the panel's own instrument, clears the
		/// selected price and sends a fresh price notification.
		/// </summary>
		public void SetInstrument(InstrumentBase ins)
		{
			if (this.orderEntryPanel != null)
			{
				this.orderEntryPanel.SetSymbol(ins);
			}
			this.Instrument3 = ins;
			this.MarkDirty();
			this.selectedPriceText = "";
			this.selectedPrice = -1.0;
			this.NotifyClickSymbolPrice();
		}

		/// <summary>
		/// Acts only when the instrument is an InstrumentFormatter with
		/// UseUnsprededPriceInMarketDepthOE set; the event carries price 0 with the last bid as
		/// both the non-spread and best non-spread price on the bid side.
		/// </summary>
		public void NotifyClickSymbolPrice()
		{
			InstrumentBase formatter = this.instrument as InstrumentFormatter;
			if (formatter != null && ((InstrumentFormatter)formatter).UseUnsprededPriceInMarketDepthOE)
			{
				if (this.instrument.LastQuote == null)
				{
					// Without a last quote the notification is deferred until OnOrderEntryQuote
					// sees a Quote1Message.
					this.pendingPriceClick = true;
					return;
				}
				PriceClickArgs args = new PriceClickArgs(0.0);
				args.NonSpreadPrice = new double?(this.instrument.LastQuote.Bid);
				args.BestNonSpreadPrice = new double?(this.instrument.LastQuote.Bid);
				args.Side = PriceClickArgs.TableSide.Bid;
				if (this.ClickSymbolPrice != null)
				{
					this.ClickSymbolPrice(this, args);
				}
			}
		}

		/// <summary>
		/// Applies only when the instrument's FullName contains the symbol; the field is cleared
		/// before reassigning so the setter's own Unsubscribe gets null and the old subscription,
		/// already removed here, is not removed twice.
		/// </summary>
		public void ChangeOptionParams(string symbol, int expYear, int expMonth, int expDay, decimal strikePrice, int putCall)
		{
			try
			{
				if (this.instrument != null && this.instrument.FullName.Contains(symbol))
				{
					this.Unsubscribe(this.instrument);
					// An invalid date throws here and is logged, before the instrument is touched.
					this.ExpiryDate = new System.DateTime(expYear, expMonth, expDay);
					this.StrikePrice = strikePrice;
					this.PutCall = putCall;
					InstrumentBase current = this.instrument;
					this.instrument = null;
					// Reassigning the same instrument reruns the setter, which rebuilds
					// depthFlags, clears rows and subscribes again.
					this.Instrument3 = current;
				}
			}
			catch (System.Exception e)
			{
				Utils.LogException(e, "Level2Panel::changeOptionParams");
			}
		}

		public void SetAccount(Account account)
		{
			// The all-accounts lookup account is never forwarded to the order-entry panel.
			if (Account.IsAllLookupAccount(account))
			{
				return;
			}
			if (this.orderEntryPanel != null)
			{
				this.orderEntryPanel.SetAccount(account);
			}
			// A new account changes which own orders appear, so the rows are rebuilt only while
			// own orders are shown.
			if (this.showOwnOrders)
			{
				this.MarkDirty();
			}
		}

		/// <summary>
		/// Reapplies top-panel permissions, repopulates the order-entry panel and schedules a
		/// rebuild.
		/// </summary>
		public void RefreshAll()
		{
			if (this.topPanel != null)
			{
				this.topPanel.ApplyPermissions();
			}
			if (this.orderEntryPanel != null)
			{
				this.orderEntryPanel.Populate();
			}
			this.MarkDirty();
		}

		/// <summary>
		/// Lock-free add and remove: each loop retries until no other thread changed the field
		/// between the read and the swap.
		/// </summary>
		public event TableUpdateHandler TableUpdated
		{
			add
			{
				TableUpdateHandler current = this.OnUpdateTable;
				TableUpdateHandler previous;
				do
				{
					previous = current;
					TableUpdateHandler combined = (TableUpdateHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<TableUpdateHandler>(ref this.OnUpdateTable, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				TableUpdateHandler current = this.OnUpdateTable;
				TableUpdateHandler previous;
				do
				{
					previous = current;
					TableUpdateHandler reduced = (TableUpdateHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<TableUpdateHandler>(ref this.OnUpdateTable, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Raised with a PriceClickArgs by OnCellClicked and NotifyClickSymbolPrice; same lock-free
		/// pattern as TableUpdated.
		/// </summary>
		public event System.EventHandler SymbolPriceClicked
		{
			add
			{
				System.EventHandler current = this.ClickSymbolPrice;
				System.EventHandler previous;
				do
				{
					previous = current;
					System.EventHandler combined = (System.EventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<System.EventHandler>(ref this.ClickSymbolPrice, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				System.EventHandler current = this.ClickSymbolPrice;
				System.EventHandler previous;
				do
				{
					previous = current;
					System.EventHandler reduced = (System.EventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<System.EventHandler>(ref this.ClickSymbolPrice, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Same lock-free pattern; nothing shown here raises it.
		/// </summary>
		public event System.EventHandler GridHeaderMenuClicked
		{
			add
			{
				System.EventHandler current = this.GridHeaderContextMenuClick;
				System.EventHandler previous;
				do
				{
					previous = current;
					System.EventHandler combined = (System.EventHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<System.EventHandler>(ref this.GridHeaderContextMenuClick, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				System.EventHandler current = this.GridHeaderContextMenuClick;
				System.EventHandler previous;
				do
				{
					previous = current;
					System.EventHandler reduced = (System.EventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<System.EventHandler>(ref this.GridHeaderContextMenuClick, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// During construction the tables are still null; asksTable is created right after
		/// bidsTable, so one check covers both afterwards.
		/// </summary>
		public void RefreshTables()
		{
			if (this.bidsTable == null)
			{
				return;
			}
			this.bidsTable.ResetRows();
			this.asksTable.ResetRows();
			this.bidsTable.RequestRepaint();
			this.asksTable.RequestRepaint();
		}

		public void OnLoadComplete()
		{
		}

		/// <summary>
		/// Both tables are built the same way and share every handler of this panel; parentPanel
		/// must already be set because BindTable receives it.
		/// </summary>
		private QuickTable CreateTable()
		{
			QuickTable table = new QuickTable();
			SessionSettings settings = Core2.AppContext.AppSession().GetSettings();
			table.CellBorder = CellBorderStyle2.All;
			table.ShowColumnHeaders = true;
			table.ColoringRowsEnabled = false;
			table.MultiSelect = false;
			table.IsLiveUpdating = true;
			table.RowHeight = 16;
			table.FullRowSelect = true;
			table.ShowRowHeaders = false;
			table.UseBuffering = true;
			// Width, visibility and order changes in either table are copied to the other by
			// SyncColumns.
			table.ColumnWidthChanged += new ColumnEventHandler(this.SyncColumns);
			table.ColumnVisibleChanged += new ColumnEventHandler(this.SyncColumns);
			table.ColumnDisplayIndexChanged += new ColumnEventHandler(this.SyncColumns);
			table.ResetRequested += new EventHandler<System.EventArgs>(this.OnTableReset);
			table.DisplayMode = TableSelectionMode.Row;
			table.DrawCell += new QuickTable.DrawCellHandler(this.OnDrawCell);
			table.MouseMove += new MouseEventHandler(this.OnTableMouseMove);
			table.AfterDrawTable += new Action<System.Drawing.Graphics, QuickTable>(this.OnAfterDrawTable);
			table.CellClicked += new CellClickEventHandler(this.OnCellClicked);
			table.ContextMenuOpening = new CancelEventHandler(this.OnContextMenuOpening);
			// Binds the column set defined by Level2QuoteItem; the item is created with the
			// session settings.
			table.BindTable(new Level2QuoteItem(settings), this.parentPanel);
			// Dropping a WatchlistItem raises ItemDropped with the item as sender, handled by
			// OnItemDropped.
			table.DraggableTypes.Add(typeof(WatchlistItem));
			table.ItemDropped += new EventHandler(this.OnItemDropped);
			table.FilterUpdated += new Action<QuickTable, System.Collections.Generic.List<Condition2>, bool>(this.OnTableFilterUpdated);
			table.TabStop = false;
			table.MouseClick += new MouseEventHandler(this.OnTableMouseClick);
			table.CursorProcessing += new QuickTable.CursorProcessingHandler(this.OnCursorProcessing);
			table.AllowTotal = false;
			// Pre-creates five hidden rows while live updating is on.
			this.AddRows(table, 5);
			table.IsLiveUpdating = false;
			table.ColumnsLocked = true;
			// Column 1 is moved relative to column 2 before the layout is locked.
			table.MoveColumn(table.tableColumns[1], table.tableColumns[2], true);
			return table;
		}

		/// <summary>
		/// Copies a filter change to the other table; the guard makes the other table's own
		/// FilterUpdated return without copying back.
		/// </summary>
		private void OnTableFilterUpdated(QuickTable table, System.Collections.Generic.List<Condition2> comparers, bool useOrRules)
		{
			if (table == null)
			{
				return;
			}
			try
			{
				if (this.syncingTable == table)
				{
					return;
				}
				QuickTable otherTable = (table == this.bidsTable) ? this.asksTable : this.bidsTable;
				this.syncingTable = otherTable;
				otherTable.ApplyFilter(comparers, useOrRules);
			}
			catch (System.Exception)
			{
			}
			finally
			{
				this.syncingTable = null;
				// Always schedules a rebuild so rows are filtered again through the rule managers.
				this.MarkDirty();
			}
		}

		/// <summary>
		/// Only while quick trading is on and trading is allowed, a row holding an own order shows
		/// ScalperControl.OrderCursor; every other case keeps the cursor passed in.
		/// </summary>
		private System.Windows.Forms.Cursor OnCursorProcessing(QuickTable table, System.Drawing.Point pt, System.Windows.Forms.Cursor cur, HitTestInfo2 info)
		{
			if (!this.quickTradingEnabled || Utils.IsTradingDisabled())
			{
				return cur;
			}
			TableRow row = null;
			if (info.RowIndex != -1)
			{
				row = table.Rows[info.RowIndex];
			}
			if (row != null)
			{
				Level2QuoteItem quoteItem = row.Item as Level2QuoteItem;
				if (quoteItem != null && quoteItem.OrderInfo != null)
				{
					cur = ScalperControl.OrderCursor;
				}
			}
			return cur;
		}

		/// <summary>
		/// A key-up clears the whole state, not just the released key; hover is refreshed so the
		/// tooltip can switch between limit and stop texts.
		/// </summary>
		public void SetKeyState(System.Windows.Forms.Keys KeysPressed, bool keyDown)
		{
			this.pressedKeys = (keyDown ? KeysPressed : System.Windows.Forms.Keys.None);
			if (this.quickTradingEnabled)
			{
				this.bidsTable.RefreshHoverState();
				this.asksTable.RefreshHoverState();
			}
		}

		/// <summary>
		/// The sender is the dropped watchlist item itself, not the table; its description is
		/// passed on through SymbolRequested.
		/// </summary>
		private void OnItemDropped(object sender, System.EventArgs e)
		{
			WatchlistItem watchlistItem = sender as WatchlistItem;
			if (watchlistItem != null && this.NeedSetSymbol != null)
			{
				this.NeedSetSymbol(watchlistItem.Description);
			}
		}

		public event System.Action<InstrumentDescription> SymbolRequested
		{
			add
			{
				System.Action<InstrumentDescription> current = this.NeedSetSymbol;
				System.Action<InstrumentDescription> previous;
				do
				{
					previous = current;
					System.Action<InstrumentDescription> combined = (System.Action<InstrumentDescription>)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange<System.Action<InstrumentDescription>>(ref this.NeedSetSymbol, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				System.Action<InstrumentDescription> current = this.NeedSetSymbol;
				System.Action<InstrumentDescription> previous;
				do
				{
					previous = current;
					System.Action<InstrumentDescription> reduced = (System.Action<InstrumentDescription>)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange<System.Action<InstrumentDescription>>(ref this.NeedSetSymbol, reduced, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Creates count new items, then hides every row in the table, not only the new ones;
		/// FillTable makes the rows it uses visible again.
		/// </summary>
		private void AddRows(QuickTable quick, int count)
		{
			for (int i = 0; i < count; i++)
			{
				quick.GetOrCreateRow(new Level2QuoteItem(Core2.AppContext.AppSession().GetSettings()));
			}
			for (int j = 0; j < quick.Rows.Count; j++)
			{
				quick.Rows[j].IsVisible = false;
			}
		}

		/// <summary>
		/// Copies width, visibility and display index column by column to the other table, so both
		/// tables must have the same column count.
		/// </summary>
		private void SyncColumns(QuickTable table, int index)
		{
			try
			{
				// Returns when the event comes from the table this method is already changing.
				if (this.syncingTable == table)
				{
					return;
				}
				QuickTable otherTable = (table == this.bidsTable) ? this.asksTable : this.bidsTable;
				if (otherTable == null)
				{
					return;
				}
				// Marks the other table as being changed so the events raised by the assignments
				// below return at the guard.
				this.syncingTable = otherTable;
				for (int i = 0; i < table.tableColumns.Count; i++)
				{
					otherTable.tableColumns[i].ColumnWidth = table.tableColumns[i].ColumnWidth;
					if (otherTable.tableColumns[i].Visible != table.tableColumns[i].IsShown)
					{
						otherTable.tableColumns[i].Visible = table.tableColumns[i].IsShown;
					}
					int displayIndex = table.tableColumns[i].DisplayIndex;
					if (this.rightAlignNumbers)
					{
						// While rightAlignNumbers is true the order is mirrored: with 11 columns,
						// display index 2 becomes 8.
						displayIndex = table.tableColumns.Count - 1 - displayIndex;
					}
					otherTable.tableColumns[i].DisplayIndex = displayIndex;
				}
				this.syncingTable = null;
				otherTable.SortColumns();
				otherTable.RequestRepaint();
			}
			catch
			{
			}
		}

		/// <summary>
		/// A table reset pushes that table's layout to the other one.
		/// </summary>
		private void OnTableReset(object sender, System.EventArgs e)
		{
			this.SyncColumns(sender as QuickTable, 0);
		}

		/// <summary>
		/// Rebuilds both tables from the current depth; returns early while suspendUpdates is set
		/// and does nothing when no depth is available.
		/// </summary>
		public void RebuildLevel2Rows()
		{
			if (this.suspendUpdates)
			{
				return;
			}
			try
			{
				// Live updating stays on for the whole fill and is switched off in finally even
				// when the fill throws.
				this.bidsTable.IsLiveUpdating = true;
				this.asksTable.IsLiveUpdating = true;
				Parties.DepthSide bids;
				Parties.DepthSide asks;
				if (this.TryGetLevel2Collections(out bids, out asks))
				{
					// One grouped list of own orders serves both sides; FillTable keeps only the
					// orders whose side matches its table.
					System.Collections.Generic.List<PriceLevelInfo> currentOrdersInfo = ScalperControl.GroupOrdersByPrice(this.CurrentAccount, this.instrument, new System.Func<Order, double>(this.GetOrderPrice), -1.0, null, null);
					this.FillTable(this.bidsTable, bids, currentOrdersInfo, true);
					this.FillTable(this.asksTable, asks, currentOrdersInfo, false);
					// Recomputes the scroll range after the tables repaint with the new rows.
					this.UpdateProgress(true);
				}
			}
			catch
			{
			}
			finally
			{
				this.bidsTable.IsLiveUpdating = false;
				this.asksTable.IsLiveUpdating = false;
			}
		}

		/// <summary>
		/// Passed to GroupOrdersByPrice as the price selector and returns -1.0 for every order.
		/// </summary>
		private double GetOrderPrice(Order o)
		{
			return -1.0;
		}

		/// <summary>
		/// FillTable reuses existing rows in order: book entries, aggregated unless the view is
		/// Detailed, are merged with own orders and sorted, then each entry fills the next row and
		/// leftover rows are hidden.
		/// </summary>
		private void FillTable(QuickTable list, Parties.DepthSide lev2Collect, System.Collections.Generic.List<PriceLevelInfo> currentOrdersInfo, bool isBid)
		{
			DepthSide key = isBid ? DepthSide.Bid : DepthSide.Ask;
			int precision = this.Instrument3.getPrecision();
			System.Collections.Generic.List<BookEntry> entries = lev2Collect.GetEntries(this.depthFlags);
			if (this.DisplayMode != Level2ViewMode.Detailed)
			{
				entries = Parties.DepthSide.Aggregate(entries, this.viewMode, false, null, -1.0, -1);
			}
			double maxVolume = 0.0;
			// The minimum starts at the first entry's size; the loop below can only lower it.
			double minVolume = entries.Count == 0 ? 0.0 : entries[0].Quote.Size;
			if (this.showOwnOrders && currentOrdersInfo != null)
			{
				// Own orders are added to a copy, so they never land in the list returned above.
				entries = new System.Collections.Generic.List<BookEntry>(entries.ToArray());
				try
				{
					for (int i = 0; i < currentOrdersInfo.Count; i++)
					{
						PriceLevelInfo levelInfo = currentOrdersInfo[i];
						if (levelInfo.Orders.Count > 0)
						{
							for (int j = 0; j < levelInfo.Orders.Count; j++)
							{
								// The bid table keeps only orders whose GetSide is 10000 and the
								// ask table only those with 10001.
								if ((!isBid || ((OrderPositionBase)levelInfo.Orders[j]).GetSide() == 10000) && (isBid || ((OrderPositionBase)levelInfo.Orders[j]).GetSide() == 10001))
								{
									PriceLevelInfo orderLevel = new PriceLevelInfo();
									orderLevel.Orders = new System.Collections.Generic.List<Order>(new Order[]
									{
										levelInfo.Orders[j]
									});
									// Orders use GetQuantity and are flagged as limit entries;
									// related orders below use GetAmount and get the stop colours.
									orderLevel.Quantity = levelInfo.Orders[j].GetQuantity();
									orderLevel.Price = levelInfo.Price;
									orderLevel.IsLimit = true;
									entries.Add(new OrderBookEntry(orderLevel));
								}
							}
						}
						if (levelInfo.RelatedOrders.Count > 0)
						{
							for (int k = 0; k < levelInfo.RelatedOrders.Count; k++)
							{
								if ((!isBid || ((OrderPositionBase)levelInfo.RelatedOrders[k]).GetSide() == 10000) && (isBid || ((OrderPositionBase)levelInfo.RelatedOrders[k]).GetSide() == 10001))
								{
									PriceLevelInfo relatedLevel = new PriceLevelInfo();
									relatedLevel.Orders = new System.Collections.Generic.List<Order>(new Order[]
									{
										levelInfo.RelatedOrders[k]
									});
									relatedLevel.Quantity = ((OrderPositionBase)levelInfo.RelatedOrders[k]).GetAmount();
									relatedLevel.Price = levelInfo.Price;
									relatedLevel.IsLimit = false;
									entries.Add(new OrderBookEntry(relatedLevel));
								}
							}
						}
					}
					if (entries.Count > 0)
					{
						// Sorting places each own-order entry among the book levels using the side
						// and depth flags; an exception during the merge leaves the list partly
						// merged.
						entries.Sort(new BookEntryComparer(isBid, this.depthFlags));
					}
				}
				catch
				{
				}
			}
			double cumulativeSize = 0.0;
			double prevCumulativeSize = 0.0;
			double averagePrice = 0.0;
			double prevAveragePrice = 0.0;
			int layerIndex = -1;
			double lastPrice = double.NaN;
			int rowIndex = 0;
			bool isBidTable = list == this.bidsTable;
			// Grows the table when there are more entries than rows; AddRows hides every row.
			if (entries.Count > list.Rows.Count)
			{
				this.AddRows(list, entries.Count - list.Rows.Count);
			}
			System.DateTime maxTime = System.DateTime.MinValue;
			System.DateTime minTime = System.DateTime.MaxValue;
			// The volume range is needed only for volume-based colouring and the histogram;
			// entries without a quote are skipped.
			if (this.coloringMode == DepthMode.Volume || this.coloringMode == DepthMode.FixedVolume || this.coloringMode == DepthMode.Histogram)
			{
				for (int i = 0; i < entries.Count; i++)
				{
					if (entries[i].Quote != null)
					{
						maxVolume = ((entries[i].Quote.Size > maxVolume) ? entries[i].Quote.Size : maxVolume);
						minVolume = ((entries[i].Quote.Size < minVolume) ? entries[i].Quote.Size : minVolume);
					}
				}
				if (this.coloringMode == DepthMode.FixedVolume)
				{
					// FixedVolume replaces the top of the scale: LotSize 100 gives a maximum of
					// 20000 whatever the book holds.
					maxVolume = this.fixedVolumeLots * this.Instrument3.LotSize;
				}
			}
			// The time range is collected for Time colouring and for new-quote highlighting in the
			// Detailed view.
			if (this.coloringMode == DepthMode.Time || (this.viewMode == Level2ViewMode.Detailed && this.highlightNewQuotes))
			{
				for (int i = 0; i < entries.Count; i++)
				{
					if (entries[i].Quote != null)
					{
						maxTime = ((((QuoteMessage)entries[i].Quote).cTime > maxTime) ? ((QuoteMessage)entries[i].Quote).cTime : maxTime);
						minTime = ((((QuoteMessage)entries[i].Quote).cTime < minTime) ? ((QuoteMessage)entries[i].Quote).cTime : minTime);
					}
				}
			}
			// With highlighting off the last times are reset, so switching it back on highlights
			// nothing on the first fill.
			if (this.viewMode != Level2ViewMode.Detailed || !this.highlightNewQuotes)
			{
				this.lastBidTime = DateTime.MaxValue;
				this.lastAskTime = DateTime.MaxValue;
			}
			// With no quote counted, maxTime stays MinValue and minTime MaxValue, so the range is
			// negative; only Time colouring reads it.
			System.TimeSpan timeRange = maxTime - minTime;
			double volumeRange = maxVolume - minVolume;
			for (int i = 0; i < entries.Count; i++)
			{
				// The cap counts entries, so own-order rows use up the limit too.
				if (i >= this.maxRows)
				{
					break;
				}
				BookEntry entry = entries[i];
				Quote2Message quote = entry.Quote;
				if (entry is OrderBookEntry)
				{
					OrderBookEntry orderEntry = (OrderBookEntry)entry;
					// rowIndex advances once per entry in both branches, so it always equals i.
					TableRow orderRow = list.Rows[rowIndex];
					orderRow.IsVisible = true;
					orderRow.IsBlank = false;
					((TableItemBase)list.Rows[i].Item).IsVisible = true;
					Level2QuoteItem orderItem = (Level2QuoteItem)orderRow.Item;
					orderItem.Quote = null;
					orderItem.OrderInfo = orderEntry.OrderInfo;
					orderItem.RowIndex = rowIndex;
					// Own-order rows contribute nothing to cumulative size or average price; they
					// only show the running average at their position.
					orderItem.CumulativeSize = 0.0;
					orderItem.LotsMode = this.rowDisplayMode;
					orderItem.Instrument = this.instrument;
					orderItem.MarketMaker = "";
					orderItem.AveragePrice = entry.GetAveragePrice();
					orderRow.updateItem(orderItem);
					orderRow.BackColor = ((!orderEntry.OrderInfo.IsLimit) ? this.StopBackColor : this.LimitBackColor);
					orderRow.CustomForeColor = ((!orderEntry.OrderInfo.IsLimit) ? this.StopForeColor : this.LimitForeColor);
					orderRow.ColourRow(orderRow.BackColor, orderRow.CustomForeColor);
					rowIndex++;
				}
				else
				{
					// Only regular quotes with a price add to the totals; others carry the
					// previous cumulative size and average.
					if (quote.QuoteType == Leve2QuoteType.Regular && !double.IsNaN(quote.Price))
					{
						cumulativeSize += quote.Size;
						// Volume-weighted running average: 100 at 10.00 gives 10.00, then 300 at
						// 10.20 gives (1000 + 3060) / 400 = 10.15.
						averagePrice = (prevAveragePrice * prevCumulativeSize + quote.Price * quote.Size) / (prevCumulativeSize + quote.Size);
					}
					entry.SetCumulativeSize(cumulativeSize);
					entry.SetAveragePrice(averagePrice);
					prevAveragePrice = averagePrice;
					prevCumulativeSize = cumulativeSize;
					TableRow row = list.Rows[rowIndex];
					row.IsBlank = false;
					Level2QuoteItem quoteItem = (Level2QuoteItem)row.Item;
					quoteItem.OrderInfo = null;
					double price = quote.Price;
					// A new layer starts when the price, rounded to the instrument's precision,
					// moves by at least PointSize, or when either price is NaN; the first quote
					// row always starts layer 0.
					if (double.IsNaN(lastPrice) || double.IsNaN(price) || Math.Abs((decimal)Math.Round(lastPrice, precision) - (decimal)Math.Round(price, precision)) >= (decimal)this.Instrument3.PointSize)
					{
						lastPrice = price;
						// Layers cycle 0 to 4: after layer 4 the index resets so the sixth
						// distinct price reuses layer 0.
						layerIndex = ((layerIndex == 4) ? -1 : layerIndex);
						layerIndex++;
					}
					if (row.HasRowColour)
					{
						row.ResetRowColour();
					}
					string marketMaker = quote.MMkey;
					// Precedence is fixed: a listed price level wins over a listed source, which
					// wins over the coloring mode.
					if (this.FindPriceLevel(price) >= 0)
					{
						row.BackColor = this.partialFillColor;
						row.ForeColor = this.textColor;
					}
					else if (this.sources.Contains(marketMaker))
					{
						row.BackColor = this.rejectColor;
						row.ForeColor = this.textHighlightColor;
					}
					else if (this.coloringMode == DepthMode.Volume || this.coloringMode == DepthMode.FixedVolume)
					{
						// Alpha grows with size between the side's minimum and maximum volume.
						row.BackColor = Level2Panel2.BlendColor(this.bidBackColor, this.askBackColor, isBidTable, minVolume, volumeRange, entry.Quote.Size);
						row.ForeColor = ((list == this.bidsTable) ? this.bidForeColor : this.askForeColor);
					}
					else if (this.coloringMode == DepthMode.Time)
					{
						Color baseColor = isBidTable ? this.bidBackColor : this.askBackColor;
						TimeSpan age = ((QuoteMessage)entry.Quote).cTime - minTime;
						// A zero time range makes this 0/0, NaN, which the next line maps to alpha
						// 25.
						double ageRatio = age.TotalMilliseconds / timeRange.TotalMilliseconds;
						// The oldest quote gets alpha 25, the newest 255, and one halfway between
						// gets 140.
						Color backColor = System.Drawing.Color.FromArgb(Math.Min(double.IsNaN(ageRatio) ? 25 : (25 + (int)(230.0 * ageRatio)), 255), (int)baseColor.R, (int)baseColor.G, (int)baseColor.B);
						row.BackColor = backColor;
						row.ForeColor = (isBidTable ? this.bidForeColor : this.askForeColor);
					}
					else if (this.coloringMode == DepthMode.Conditions)
					{
						// Both variables fetch the same column 2 cell; its fill and highlight and
						// those of column 6 are cleared before conditions are applied.
						QuickTableCell sizeCell = row.Cells[2, true];
						QuickTableCell sizeCellHighlight = row.Cells[2, true];
						row.Cells[6, true].FillColor = (row.Cells[6, true].HighlightColor = (sizeCellHighlight.HighlightColor = (sizeCell.FillColor = System.Drawing.Color.Empty)));
						row.CustomBackColor = this.layerBackColors[key][layerIndex];
						row.CustomBackBrush = this.layerBackBrushes[key][layerIndex];
						row.CustomForeColor = this.layerForeColors[key][layerIndex];
						row.CustomForeBrush = this.layerForeBrushes[key][layerIndex];
						string source = entry.Quote.Source;
						double size = entry.Quote.Size;
						// When source colours the whole row it is applied first, so a matching
						// volume condition that also colours the whole row overrides it.
						if (this.parentPanel.ColorWholeRowBySource)
						{
							this.ApplySourceConditions(row, source);
							this.ApplyVolumeConditions(row, size);
						}
						else
						{
							this.ApplyVolumeConditions(row, size);
							this.ApplySourceConditions(row, source);
						}
					}
					else if (this.coloringMode == DepthMode.Histogram)
					{
						// Histogram mode leaves column 2 without fill so OnDrawCell can draw the
						// size bar there, and stores this side's maximum for that bar.
						row.BackColor = System.Drawing.Color.Empty;
						if (isBid)
						{
							this.bidMaxVolume = maxVolume;
						}
						else
						{
							this.askMaxVolume = maxVolume;
						}
						for (int cellIndex = 0; cellIndex < row.Cells.Count; cellIndex++)
						{
							if (cellIndex != 2)
							{
								QuickTable currentTable = isBidTable ? this.bidsTable : this.asksTable;
								// A selected row in quick-trading mode gets the focused fore
								// colour instead of the histogram colours.
								if (this.QuickTradingEnabled && currentTable.SelectedTableRows.Contains(row))
								{
									row.Cells[cellIndex, true].HighlightColor = this.focusedItemForeColor;
								}
								else
								{
									row.Cells[cellIndex, true].FillColor = (isBid ? this.histogramBidBackColor : this.histogramAskBackColor);
									row.Cells[cellIndex, true].HighlightColor = (isBid ? this.histogramBidForeColor : this.histogramAskForeColor);
								}
							}
						}
					}
					else
					{
						// Any other mode colours rows by layer alone.
						row.CustomBackColor = this.layerBackColors[key][layerIndex];
						row.CustomBackBrush = this.layerBackBrushes[key][layerIndex];
						row.CustomForeColor = this.layerForeColors[key][layerIndex];
						row.CustomForeBrush = this.layerForeBrushes[key][layerIndex];
					}
					// The colours chosen above are saved before the new-quote colours replace
					// them, so FadeHighlights can restore them.
					if (this.viewMode == Level2ViewMode.Detailed && this.highlightNewQuotes && ((QuoteMessage)entry.Quote).cTime > (isBidTable ? this.lastBidTime : this.lastAskTime))
					{
						quoteItem.SavedBackColor = row.BackColor;
						quoteItem.SavedForeColor = row.ForeColor;
						row.BackColor = this.newOrderBackColor;
						row.ForeColor = this.newOrderForeColor;
						// One tick: the next RefreshDisplay lowers it to 0 and the one after
						// restores the saved colours.
						quoteItem.HighlightTicks = 1;
					}
					else
					{
						quoteItem.SavedBackColor = row.BackColor;
						quoteItem.SavedForeColor = row.ForeColor;
					}
					quoteItem.Quote = quote;
					quoteItem.RowIndex = rowIndex;
					quoteItem.CumulativeSize = entry.GetCumulativeSize();
					quoteItem.Instrument = this.instrument;
					quoteItem.MarketMaker = marketMaker;
					quoteItem.AveragePrice = entry.GetAveragePrice();
					quoteItem.LotsMode = this.rowDisplayMode;
					quoteItem.RowSpacing = this.rowSpacing;
					quoteItem.Highlight = this.highlightFlag;
					// Without rules every row is forced visible; otherwise the rule manager
					// decides visibility.
					if (!list.RuleManager.HasRules())
					{
						quoteItem.IsVisible = true;
					}
					list.RuleManager.Apply(quoteItem);
					row.IsVisible = quoteItem.IsVisible;
					row.RefreshColumns((GridItem)quoteItem);
					row.updateItem(quoteItem);
					rowIndex++;
				}
			}
			// Rows beyond the used ones are hidden and blanked, so a shrinking book leaves no
			// stale rows.
			for (int i = rowIndex; i < list.Rows.Count; i++)
			{
				((TableItemBase)list.Rows[i].Item).IsVisible = false;
				list.Rows[i].IsVisible = false;
				list.Rows[i].IsBlank = true;
			}
			// Stores the newest quote time so the next fill highlights only later quotes; the
			// return only skips the ask-side assignment.
			if (this.viewMode == Level2ViewMode.Detailed && this.highlightNewQuotes)
			{
				if (isBidTable)
				{
					this.lastBidTime = maxTime;
					return;
				}
				this.lastAskTime = maxTime;
			}
		}

		/// <summary>
		/// In lots mode the size is converted to lots first, 500 with LotSize 100 giving 5, using 1
		/// when no instrument is set.
		/// </summary>
		private void ApplyVolumeConditions(TableRow row, double volume)
		{
			if (Core2.AppContext.AppSession().GetSettings().IsLotsMode())
			{
				volume /= ((this.Instrument3 != null) ? this.Instrument3.LotSize : 1.0);
			}
			for (int i = 0; i < this.parentPanel.VolumeConditions.Count; i++)
			{
				// Conditions are tried in list order and the first match wins.
				Condition<double> condition = this.parentPanel.VolumeConditions[i];
				if (Utils.Compare(volume, condition.Value, condition.ComparingSymbol, -1))
				{
					// The match colours the whole row or only column 2, depending on the parent
					// panel's ColorWholeRowByVolume setting.
					if (this.parentPanel.ColorWholeRowByVolume)
					{
						row.CustomBackColor = condition.BackColor;
						row.CustomBackBrush = condition.BackColorBrush;
						row.CustomForeColor = condition.TextColor;
						row.CustomForeBrush = condition.ForeColorBrush;
						return;
					}
					QuickTableCell cell = row.Cells[2, true];
					cell.BackColor = condition.BackColor;
					cell.BackBrush = condition.BackColorBrush;
					cell.ForeColor = condition.TextColor;
					cell.ForeBrush = condition.ForeColorBrush;
					return;
				}
			}
		}

		/// <summary>
		/// Source conditions apply only in the Detailed view; the first match colours the whole row
		/// or only column 6.
		/// </summary>
		private void ApplySourceConditions(TableRow row, string source)
		{
			if (this.DisplayMode != Level2ViewMode.Detailed)
			{
				return;
			}
			for (int i = 0; i < this.parentPanel.SourceConditions.Count; i++)
			{
				Condition<string> condition = this.parentPanel.SourceConditions[i];
				if (Utils.Compare(source, condition.Value, condition.ComparingSymbol))
				{
					if (this.parentPanel.ColorWholeRowBySource)
					{
						row.CustomBackColor = condition.BackColor;
						row.CustomBackBrush = condition.BackColorBrush;
						row.CustomForeColor = condition.TextColor;
						row.CustomForeBrush = condition.ForeColorBrush;
						return;
					}
					QuickTableCell cell = row.Cells[6, true];
					cell.BackColor = condition.BackColor;
					cell.BackBrush = condition.BackColorBrush;
					cell.ForeColor = condition.TextColor;
					cell.ForeBrush = condition.ForeColorBrush;
					return;
				}
			}
		}

		/// <summary>
		/// Returns the side's saturated colour with an alpha between 25 and 255 scaled by size:
		/// minimum 100, range 400 and size 300 give ratio 0.5 and alpha 140.
		/// </summary>
		public static Color BlendColor(Color MostSaturatedBidBackColor, Color MostSaturatedAskBackColor, bool isBidTable, double minVolume, double deltaVolume, double size)
		{
			Color color = isBidTable ? MostSaturatedBidBackColor : MostSaturatedAskBackColor;
			double ratio = (size - minVolume) / deltaVolume;
			// A zero range with size equal to the minimum gives 0/0, NaN, and falls back to alpha
			// 25.
			int alpha = double.IsNaN(ratio) ? 25 : (25 + (int)(230.0 * ratio));
			alpha = Math.Min(alpha, 255);
			// A negative range forces full opacity; the FixedVolume maximum can sit below the
			// book's minimum size.
			alpha = ((deltaVolume < 0.0) ? 255 : alpha);
			return System.Drawing.Color.FromArgb(alpha, (int)color.R, (int)color.G, (int)color.B);
		}

		public int DefaultDepthLevels
		{
			get
			{
				return 10;
			}
		}

		public System.Collections.Generic.List<double> PriceLevels
		{
			get
			{
				return this.priceLevels;
			}
		}

		/// <summary>
		/// Linear scan with a 1E-09 tolerance, returning the first match or -1.
		/// </summary>
		public int FindPriceLevel(double price)
		{
			for (int i = 0; i < this.priceLevels.Count; i++)
			{
				if (Math.Abs(this.priceLevels[i] - price) < 1E-09)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Ignores duplicates within the tolerance; like RemovePriceLevel and AddSource, it does
		/// not mark the panel dirty, so the colour changes with the next rebuild.
		/// </summary>
		public bool AddPriceLevel(double price)
		{
			if (this.FindPriceLevel(price) < 0)
			{
				this.priceLevels.Add(price);
				return true;
			}
			return false;
		}

		public bool RemovePriceLevel(double price)
		{
			int index = this.FindPriceLevel(price);
			if (index >= 0)
			{
				this.priceLevels.RemoveAt(index);
				return true;
			}
			return false;
		}

		public System.Collections.Generic.List<string> Sources
		{
			get
			{
				return this.sources;
			}
		}

		/// <summary>
		/// Exact string match; FillTable compares these with each quote's MMkey.
		/// </summary>
		public bool AddSource(string value)
		{
			if (!this.sources.Contains(value))
			{
				this.sources.Add(value);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The limit and stop colour properties are overwritten by every ThemeChanged call.
		/// </summary>
		public System.Drawing.Color LimitBackColor
		{
			get
			{
				return this.limitBackColor;
			}
			set
			{
				this.limitBackColor = value;
			}
		}

		public System.Drawing.Color LimitForeColor
		{
			get
			{
				return this.limitForeColor;
			}
			set
			{
				this.limitForeColor = value;
			}
		}

		public System.Drawing.Color StopBackColor
		{
			get
			{
				return this.stopBackColor;
			}
			set
			{
				this.stopBackColor = value;
			}
		}

		public System.Drawing.Color StopForeColor
		{
			get
			{
				return this.stopForeColor;
			}
			set
			{
				this.stopForeColor = value;
			}
		}

		/// <summary>
		/// The partial-fill, reject and text colours are overwritten by
		/// ApplyDefaultTableParameters, which ThemeChanged calls.
		/// </summary>
		public System.Drawing.Color PartialFillColor
		{
			get
			{
				return this.partialFillColor;
			}
			set
			{
				this.partialFillColor = value;
			}
		}

		public System.Drawing.Color RejectColor
		{
			get
			{
				return this.rejectColor;
			}
			set
			{
				this.rejectColor = value;
			}
		}

		public System.Drawing.Color TextColor
		{
			get
			{
				return this.textColor;
			}
			set
			{
				this.textColor = value;
			}
		}

		public System.Drawing.Color TextHighlightColor
		{
			get
			{
				return this.textHighlightColor;
			}
			set
			{
				this.textHighlightColor = value;
			}
		}

		/// <summary>
		/// Reads from the bid table and writes both tables.
		/// </summary>
		public System.Drawing.Color FocusedItemColor
		{
			get
			{
				return this.bidsTable.SelectionBackColor;
			}
			set
			{
				this.bidsTable.SelectionBackColor = (this.asksTable.SelectionBackColor = value);
			}
		}

		public System.Drawing.Color GridLineColor
		{
			get
			{
				return this.bidsTable.BorderColor;
			}
			set
			{
				this.asksTable.BorderColor = value;
				this.bidsTable.BorderColor = value;
			}
		}

		public System.Drawing.Color TableBackColor
		{
			get
			{
				return this.bidsTable.HeaderBackColor;
			}
			set
			{
				this.asksTable.HeaderBackColor = value;
				this.bidsTable.HeaderBackColor = value;
			}
		}

		public System.Drawing.Color CurrentRowColor
		{
			get
			{
				return this.currentRowColor;
			}
			set
			{
				this.currentRowColor = value;
			}
		}

		/// <summary>
		/// Creates a new brush for every layer colour of both sides; the layer colour setters below
		/// change only the arrays, so call this afterwards or rows keep painting with the old
		/// brushes.
		/// </summary>
		public void RebuildBrushes()
		{
			foreach (System.Collections.Generic.KeyValuePair<DepthSide, System.Drawing.Color[]> backPair in this.layerBackColors)
			{
				for (int i = 0; i < backPair.Value.Length; i++)
				{
					this.layerBackBrushes[backPair.Key][i] = new System.Drawing.SolidBrush(backPair.Value[i]);
				}
			}
			foreach (System.Collections.Generic.KeyValuePair<DepthSide, System.Drawing.Color[]> forePair in this.layerForeColors)
			{
				for (int j = 0; j < forePair.Value.Length; j++)
				{
					this.layerForeBrushes[forePair.Key][j] = new System.Drawing.SolidBrush(forePair.Value[j]);
				}
			}
		}

		public System.Drawing.Color BidLayer0Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Bid][0];
			}
			set
			{
				this.layerBackColors[DepthSide.Bid][0] = value;
			}
		}

		public System.Drawing.Color BidLayer1Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Bid][1];
			}
			set
			{
				this.layerBackColors[DepthSide.Bid][1] = value;
			}
		}

		public System.Drawing.Color BidLayer2Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Bid][2];
			}
			set
			{
				this.layerBackColors[DepthSide.Bid][2] = value;
			}
		}

		public System.Drawing.Color BidLayer3Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Bid][3];
			}
			set
			{
				this.layerBackColors[DepthSide.Bid][3] = value;
			}
		}

		public System.Drawing.Color BidLayer4Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Bid][4];
			}
			set
			{
				this.layerBackColors[DepthSide.Bid][4] = value;
			}
		}

		public System.Drawing.Color AskLayer0Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Ask][0];
			}
			set
			{
				this.layerBackColors[DepthSide.Ask][0] = value;
			}
		}

		public System.Drawing.Color AskLayer1Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Ask][1];
			}
			set
			{
				this.layerBackColors[DepthSide.Ask][1] = value;
			}
		}

		public System.Drawing.Color AskLayer2Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Ask][2];
			}
			set
			{
				this.layerBackColors[DepthSide.Ask][2] = value;
			}
		}

		public System.Drawing.Color AskLayer3Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Ask][3];
			}
			set
			{
				this.layerBackColors[DepthSide.Ask][3] = value;
			}
		}

		public System.Drawing.Color AskLayer4Color
		{
			get
			{
				return this.layerBackColors[DepthSide.Ask][4];
			}
			set
			{
				this.layerBackColors[DepthSide.Ask][4] = value;
			}
		}

		public System.Drawing.Color BidLayer0ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Bid][0];
			}
			set
			{
				this.layerForeColors[DepthSide.Bid][0] = value;
			}
		}

		public System.Drawing.Color BidLayer1ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Bid][1];
			}
			set
			{
				this.layerForeColors[DepthSide.Bid][1] = value;
			}
		}

		public System.Drawing.Color BidLayer2ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Bid][2];
			}
			set
			{
				this.layerForeColors[DepthSide.Bid][2] = value;
			}
		}

		public System.Drawing.Color BidLayer3ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Bid][3];
			}
			set
			{
				this.layerForeColors[DepthSide.Bid][3] = value;
			}
		}

		public System.Drawing.Color BidLayer4ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Bid][4];
			}
			set
			{
				this.layerForeColors[DepthSide.Bid][4] = value;
			}
		}

		public System.Drawing.Color AskLayer0ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Ask][0];
			}
			set
			{
				this.layerForeColors[DepthSide.Ask][0] = value;
			}
		}

		public System.Drawing.Color AskLayer1ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Ask][1];
			}
			set
			{
				this.layerForeColors[DepthSide.Ask][1] = value;
			}
		}

		public System.Drawing.Color AskLayer2ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Ask][2];
			}
			set
			{
				this.layerForeColors[DepthSide.Ask][2] = value;
			}
		}

		public System.Drawing.Color AskLayer3ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Ask][3];
			}
			set
			{
				this.layerForeColors[DepthSide.Ask][3] = value;
			}
		}

		public System.Drawing.Color AskLayer4ForeColor
		{
			get
			{
				return this.layerForeColors[DepthSide.Ask][4];
			}
			set
			{
				this.layerForeColors[DepthSide.Ask][4] = value;
			}
		}

		/// <summary>
		/// Replaces the brush OnDrawCell uses for the size bar.
		/// </summary>
		public System.Drawing.Color SizeBarColor
		{
			get
			{
				return this.sizeBarColor;
			}
			set
			{
				this.sizeBarColor = value;
				this.sizeBarBrush = new System.Drawing.SolidBrush(this.sizeBarColor);
			}
		}

		/// <summary>
		/// Setting the same value does nothing; a change resets both tables' rows, because
		/// aggregated and detailed books have different rows, and schedules a rebuild.
		/// </summary>
		public Level2ViewMode DisplayMode
		{
			get
			{
				return this.viewMode;
			}
			set
			{
				if (this.viewMode == value)
				{
					return;
				}
				this.viewMode = value;
				this.asksTable.ResetRows();
				this.bidsTable.ResetRows();
				this.MarkDirty();
			}
		}

		/// <summary>
		/// True while a MarkDirty has not yet been consumed by the timer.
		/// </summary>
		public bool IsRefreshPending
		{
			get
			{
				return this.isDirty;
			}
		}

		/// <summary>
		/// Quote callback for this panel's subscription: schedules a table rebuild and refreshes
		/// the footer at once.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			this.MarkDirty();
			if (this.footerPanel != null)
			{
				this.footerPanel.RefreshData();
			}
		}

		/// <summary>
		/// Only OnOrderPositionChanged moves lastUpdateTicks; doubled triples the threshold,
		/// 1000000 becoming 3000000.
		/// </summary>
		public bool IsQuoteStale(bool doubled, out long now)
		{
			now = Utils.Now().Ticks;
			return now - this.lastUpdateTicks > (doubled ? (this.updateInterval * 3) : this.updateInterval);
		}

		/// <summary>
		/// Feeds the top panel the last quote and, when the instrument's cache has a Level2Book,
		/// every day bar and the book's prices; any exception is swallowed.
		/// </summary>
		public void RefreshQuotes(bool showLots)
		{
			try
			{
				if (this.orderEntryPanel != null)
				{
					this.orderEntryPanel.UpdateLots(showLots);
				}
				this.MarkDirty();
				Quote1Message lastQuote = null;
				if (this.Instrument3 != null)
				{
					if (this.topPanel != null)
					{
						lastQuote = this.Instrument3.GetLastQuote(QuoteValid.Any);
						this.topPanel.newQuote(lastQuote);
						Level2Book level2Book = null;
						if (this.Instrument3 != null && ((CachedInstrument)this.Instrument3).DataCache != null)
						{
							level2Book = ((CachedInstrument)this.Instrument3).DataCache.GetLevel2Book();
						}
						if (level2Book != null)
						{
							foreach (InstrumentDayBarMessage message in this.Instrument3.InstrumentDayInfo.GetDayBars())
							{
								this.topPanel.newQuote(message);
							}
							InstrumentPricesMessage pricesMessage = level2Book.GetPrices(this.Instrument3?.InstrumentDescription);
							if (pricesMessage != null)
							{
								this.topPanel.newQuote(pricesMessage);
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Only sets the flag; the rebuild happens on the next timer tick.
		/// </summary>
		public void MarkDirty()
		{
			this.isDirty = true;
		}

		public System.Type[] AcceptedDragTypes
		{
			get
			{
				return this.acceptedDragTypes;
			}
			set
			{
				this.acceptedDragTypes = value;
			}
		}

		/// <summary>
		/// Accepts object arrays first, then a single string; only the first item decides the
		/// effect, and an empty array gets Copy.
		/// </summary>
		private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			object[] items = null;
			if (e.Data.GetDataPresent(typeof(object[])))
			{
				items = (object[])e.Data.GetData(typeof(object[]));
			}
			else if (e.Data.GetDataPresent(typeof(string)))
			{
				items = new object[]
				{
					e.Data.GetData(typeof(string))
				};
			}
			if (items != null && this.acceptedDragTypes != null)
			{
				object[] itemArray = items;
				int i = 0;
				while (i < itemArray.Length)
				{
					object item = itemArray[i];
					bool rejected = true;
					Level2QuoteItem quoteItem = item as Level2QuoteItem;
					// In quick trading, an own-order row dragged from a table is accepted as a
					// move.
					if (quoteItem != null && quoteItem.OrderInfo != null && this.QuickTradingEnabled)
					{
						e.Effect = System.Windows.Forms.DragDropEffects.Move;
						return;
					}
					Type[] types = this.acceptedDragTypes;
					for (int j = 0; j < types.Length; j++)
					{
						// The item's exact type must be listed; subclasses do not match.
						if (item.GetType() == types[j])
						{
							rejected = false;
						}
					}
					if (rejected)
					{
						e.Effect = System.Windows.Forms.DragDropEffects.None;
						return;
					}
					e.Effect = System.Windows.Forms.DragDropEffects.Copy;
					return;
				}
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
				return;
			}
			// Reached when there is no usable data or no accepted types have been set.
			e.Effect = System.Windows.Forms.DragDropEffects.None;
		}

		/// <summary>
		/// Unlike OnDragEnter, a string payload is checked before an object array.
		/// </summary>
		private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(string)))
			{
				object data = e.Data.GetData(typeof(string));
				if (data != null)
				{
					this.HandleDroppedItems(new object[]
					{
						data
					}, sender);
					return;
				}
			}
			else if (e.Data.GetDataPresent(typeof(object[])))
			{
				object[] args = (object[])e.Data.GetData(typeof(object[]));
				if (args != null)
				{
					this.HandleDroppedItems(args, sender);
				}
			}
		}

		/// <summary>
		/// The first own-order row found in quick trading moves that level's first order to the
		/// price under the cursor and returns without raising DroppedItems; otherwise all items go
		/// to DroppedItems.
		/// </summary>
		protected void HandleDroppedItems(object[] args, object sender)
		{
			foreach (object obj in args)
			{
				Level2QuoteItem droppedItem = obj as Level2QuoteItem;
				if (droppedItem != null && droppedItem.OrderInfo != null && this.QuickTradingEnabled)
				{
					PriceLevelInfo orderInfo = droppedItem.OrderInfo;
					System.Collections.Generic.List<Order> orders = new System.Collections.Generic.List<Order>();
					// While trading is disabled the list stays empty but is still passed on when a
					// price is found.
					if (orderInfo.Orders.Count > 0 && !Utils.IsTradingDisabled())
					{
						orders.Add(orderInfo.Orders[0]);
					}
					QuickTable table = (QuickTable)sender;
					System.Drawing.Point point = table.PointToClient(System.Windows.Forms.Cursor.Position);
					HitTestInfo2 hitInfo = table.HitTest(point);
					if (hitInfo.RowIndex != -1)
					{
						Level2QuoteItem targetItem = (Level2QuoteItem)table.Rows[hitInfo.RowIndex].Item;
						double price = 0.0;
						// The target price comes from the row's quote, or from its own order when
						// the row has no quote; a price of 0 sends nothing.
						if (targetItem.Quote != null)
						{
							price = targetItem.Quote.Price;
						}
						else if (targetItem.OrderInfo != null)
						{
							price = targetItem.OrderInfo.Price;
						}
						if (price != 0.0)
						{
							ScalperControl.RunModifyOrdersAsync(new object[]
							{
								orders,
								price,
								null
							});
						}
					}
					return;
				}
			}
			if (this.droppedItems != null)
			{
				this.droppedItems(args);
			}
		}

		/// <summary>
		/// Unlike the events above, this one combines delegates without Interlocked.
		/// </summary>
		public event AppTitles.ItemsDroppedHandler DroppedItems
		{
			add
			{
				this.droppedItems = (AppTitles.ItemsDroppedHandler)Delegate.Combine(this.droppedItems, value);
			}
			remove
			{
				if (this.droppedItems != null)
				{
					this.droppedItems = (AppTitles.ItemsDroppedHandler)Delegate.Remove(this.droppedItems, value);
				}
			}
		}

		/// <summary>
		/// Refreshes the footer, the top panel's mouse-trading state and the order-entry panel; any
		/// exception is swallowed.
		/// </summary>
		public void RefreshTick()
		{
			try
			{
				if (this.footerPanel != null)
				{
					this.footerPanel.RefreshData();
				}
				if (this.topPanel != null)
				{
					this.topPanel.UpdateMouseTradingState();
				}
				if (this.orderEntryPanel != null)
				{
					this.orderEntryPanel.Tick();
				}
			}
			catch
			{
			}
		}

		public void UpdateGraphics3()
		{
			if (this.orderEntryPanel != null)
			{
				this.orderEntryPanel.UpdateGraphics();
			}
		}

		/// <summary>
		/// Called from the timer every fourth tick: advances new-quote highlights, then refreshes
		/// table aggregates, the top panel and the footer.
		/// </summary>
		public void RefreshDisplay()
		{
			if (this.viewMode == Level2ViewMode.Detailed && this.highlightNewQuotes)
			{
				this.FadeHighlights(this.bidsTable);
				this.FadeHighlights(this.asksTable);
			}
			if (this.asksTable != null)
			{
				this.asksTable.UpdateAggregates();
			}
			if (this.bidsTable != null)
			{
				this.bidsTable.UpdateAggregates();
			}
			if (this.topPanel != null)
			{
				this.topPanel.FlushPendingUpdates();
			}
			if (this.footerPanel != null)
			{
				this.footerPanel.Redraw();
			}
		}

		/// <summary>
		/// Both tables write to the same file name, asks first and bids second.
		/// </summary>
		public void SaveToFile(string fileName)
		{
			if (this.asksTable != null)
			{
				this.asksTable.SaveToFile(fileName);
			}
			if (this.bidsTable != null)
			{
				this.bidsTable.SaveToFile(fileName);
			}
		}

		/// <summary>
		/// HighlightTicks moves through three states on visible rows: above 0 it counts down, at 0
		/// the saved colours are restored and it becomes -1, and -1 means idle.
		/// </summary>
		private void FadeHighlights(QuickTable table)
		{
			if (table == null)
			{
				return;
			}
			try
			{
				for (int i = 0; i < table.Rows.Count; i++)
				{
					if (table.Rows[i].IsVisible)
					{
						Level2QuoteItem quoteItem = table.Rows[i].Item as Level2QuoteItem;
						if (quoteItem == null)
						{
							// A row without a Level2QuoteItem stops the scan, and the table is
							// then not repainted.
							return;
						}
						if (quoteItem.HighlightTicks > 0)
						{
							quoteItem.HighlightTicks--;
						}
						else if (quoteItem.HighlightTicks == 0)
						{
							table.Rows[i].BackColor = quoteItem.SavedBackColor;
							table.Rows[i].ForeColor = quoteItem.SavedForeColor;
							quoteItem.HighlightTicks = -1;
						}
					}
				}
				table.RequestRepaint();
			}
			catch
			{
			}
		}

		public string SelectedPriceText
		{
			get
			{
				return this.selectedPriceText;
			}
		}

		public double SelectedPrice
		{
			get
			{
				return this.selectedPrice;
			}
		}

		/// <summary>
		/// Without an instrument the price is shown with four decimals, 1.5 becoming "1.5000".
		/// </summary>
		public string SelectedPriceFormatted
		{
			get
			{
				if (this.instrument != null)
				{
					return this.instrument.formatPrice(this.selectedPrice, true);
				}
				return this.selectedPrice.ToString("f4");
			}
		}

		/// <summary>
		/// Plain clicks select a price only when quick trading is off; own-order rows, which have
		/// no quote, are ignored.
		/// </summary>
		private void OnCellClicked(QuickTable list, int columnIndex, int rowIndex)
		{
			if (this.orderEntryPanel == null || rowIndex == -1 || this.QuickTradingEnabled)
			{
				return;
			}
			TableRow row = list.Rows[rowIndex];
			// The row's cells are refreshed first so the price is read from current text.
			list.UpdateRowAllColumns(row);
			if (((Level2QuoteItem)row.Item).Quote == null)
			{
				return;
			}
			// The price is parsed from the text of column 1; the selected price text is taken from
			// column 0.
			double price = Utils.ParseDouble(row.Cells[1, true].Value.ToString());
			if (row != null)
			{
				this.selectedPriceText = row.Cells[0, true].Value.ToString();
				this.selectedPrice = price;
				this.MarkDirty();
			}
			try
			{
				string symbolName = (this.instrument != null) ? this.instrument.FullName : null;
				PriceClickArgs args = null;
				if (symbolName != null)
				{
					args = new PriceClickArgs(price);
					// The best price is read from the first row's value 1, which must unbox as a
					// double.
					args.BestPrice = (double)list.Rows[0].Item.getValue(1);
					args.Side = ((list == this.bidsTable) ? PriceClickArgs.TableSide.Bid : ((list == this.asksTable) ? PriceClickArgs.TableSide.Ask : PriceClickArgs.TableSide.None));
					if (this.instrument.UseUnsprededPriceInMarketDepthOE)
					{
						Level2QuoteItem clickedItem = row.Item as Level2QuoteItem;
						if (clickedItem != null)
						{
							// A clicked row without a quote sends 0 as its non-spread price; the
							// top row is treated the same way.
							args.NonSpreadPrice = ((clickedItem.Quote != null) ? clickedItem.Quote.NonSpreadPrice : new double?(0.0));
						}
						Level2QuoteItem topItem = list.Rows[0].Item as Level2QuoteItem;
						if (topItem != null)
						{
							args.BestNonSpreadPrice = ((topItem.Quote != null) ? topItem.Quote.NonSpreadPrice : new double?(0.0));
						}
					}
				}
				// Switches the order-entry panel to order type 10030 when route and instrument
				// both allow it.
				if (this.IsMarketOrderAllowed())
				{
					this.orderEntryPanel.SelectOrderType(10030);
				}
				if (this.notifyPriceClick && args != null && this.ClickSymbolPrice != null)
				{
					this.ClickSymbolPrice(this, args);
				}
			}
			catch
			{
			}
			// The order-entry panel is refreshed even when building the notification failed.
			this.orderEntryPanel.Refresh();
		}

		/// <summary>
		/// Needs an account and an instrument; the route is looked up by RouteName and must allow
		/// order type 10030, as must the instrument.
		/// </summary>
		private bool IsMarketOrderAllowed()
		{
			if (this.CurrentAccount == null || this.Instrument3 == null)
			{
				return false;
			}
			Route route = ((CachedInstrument)this.Instrument3).DataCache.GetRouteCache().GetRouteByName(this.Instrument3.RouteName);
			return route != null && route.IsAllowableOrderType(10030) && this.Instrument3.IsAllowOrderType(10030);
		}

		/// <summary>
		/// In Histogram mode column 2 gets a bar as wide as the row's share of the side's maximum:
		/// size 250 of 1000 in an 80-pixel cell gives 20 pixels.
		/// </summary>
		private void OnDrawCell(System.Drawing.Graphics gr, CellPaintEventArgs ev)
		{
			QuickTable table = ev.Table;
			if (this.coloringMode == DepthMode.Histogram && ev.ColumnIndex == 2)
			{
				Level2QuoteItem quoteItem = ev.Item as Level2QuoteItem;
				if (quoteItem != null)
				{
					bool isAskTable = table == this.asksTable;
					double maxVolume = isAskTable ? this.askMaxVolume : this.bidMaxVolume;
					if (maxVolume != 0.0 && ev.Cell.Bounds.Width != 0)
					{
						int barWidth = (int)(quoteItem.Size / maxVolume * (double)ev.Cell.Bounds.Width);
						System.Drawing.Rectangle rect;
						// With right-aligned numbers the bid bar grows from the right edge.
						if (this.RightAlignNumbers && !isAskTable)
						{
							rect = new System.Drawing.Rectangle(ev.Cell.Bounds.X + ev.Cell.Bounds.Width - barWidth, ev.Cell.Bounds.Y, barWidth, ev.Cell.Bounds.Height);
						}
						else
						{
							rect = new System.Drawing.Rectangle(ev.Cell.Bounds.X, ev.Cell.Bounds.Y, barWidth, ev.Cell.Bounds.Height);
						}
						gr.FillRectangle(this.sizeBarBrush, rect);
					}
				}
			}
			// Outside quick trading, cells listed in focusColumns for the hovered column get a
			// one-pixel-inset outline on the hovered quote row.
			if (!this.QuickTradingEnabled && table.HoverInfo != null && ((Level2QuoteItem)ev.Item).Quote != null && table.HoverInfo.RowIndex != -1 && table.HoverInfo.RowIndex == table.Rows.IndexOf(((TableItemBase)ev.Item).Row) && table.HoverInfo.ColumnIndex != -1 && focusColumns.ContainsKey(table.HoverInfo.ColumnIndex) && focusColumns[table.HoverInfo.ColumnIndex].Contains(ev.ColumnIndex) && table.SelectionBackColor != System.Drawing.Color.Empty)
			{
				using (System.Drawing.Pen pen = new System.Drawing.Pen(table.SelectionBackColor))
				{
					gr.DrawRectangle(pen, ev.Cell.Bounds.X + 1, ev.Cell.Bounds.Y + 1, ev.Cell.Bounds.Width - 2, ev.Cell.Bounds.Height - 2);
				}
			}
		}

		/// <summary>
		/// The tooltip shows stop or stop-limit texts only while Shift alone is held and the
		/// instrument allows order type 10073; the texts come from Localize.
		/// </summary>
		private void OnAfterDrawTable(System.Drawing.Graphics graphics, QuickTable quickTable)
		{
			if (this.QuickTradingEnabled && !Utils.IsTradingDisabled() && quickTable.HoverInfo != null && quickTable.HoverInfo.RowIndex >= 0)
			{
				string buyText;
				string sellText;
				if (this.pressedKeys == System.Windows.Forms.Keys.Shift && this.Instrument3.IsAllowOrderType(10073))
				{
					if (Utils.UseStopLimit())
					{
						buyText = this.buyStopLimitText;
						sellText = this.sellStopLimitText;
					}
					else
					{
						buyText = this.buyStopText;
						sellText = this.sellStopText;
					}
				}
				else
				{
					buyText = this.buyLimitText;
					sellText = this.sellLimitText;
				}
				ScalperControl.DrawBuySellTooltip(graphics, buyText, sellText, this.mouseLocation, 0);
			}
		}

		/// <summary>
		/// In quick trading every move records the position and repaints for the tooltip; otherwise
		/// the position is cleared and the table repaints only when it was set.
		/// </summary>
		private void OnTableMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			QuickTable table = sender as QuickTable;
			if (table == null || e.X < 0 || e.Y < 0)
			{
				return;
			}
			if (this.QuickTradingEnabled && !Utils.IsTradingDisabled())
			{
				this.mouseLocation = e.Location;
				table.RequestRepaint();
				return;
			}
			System.Drawing.Point previousLocation = this.mouseLocation;
			this.mouseLocation = System.Drawing.Point.Empty;
			if (previousLocation != this.mouseLocation)
			{
				table.RequestRepaint();
			}
		}

		/// <summary>
		/// Runs the resize logic directly with null event args.
		/// </summary>
		public void ForceResize()
		{
			this.OnResize(null);
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			this.quotePanel.AlignToParentBottom();
		}

		/// <summary>
		/// Records the new height only while TableUpdated has subscribers; the handler is not
		/// raised here.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			if (base.Height != this.lastHeight && this.OnUpdateTable != null)
			{
				this.lastHeight = base.Height;
			}
			base.OnResize(e);
		}

		/// <summary>
		/// Saves the ask and bid table states each wrapped in its own element, the top-panel
		/// settings when present, and the ask table's rules; errors are logged and the part built
		/// so far is returned.
		/// </summary>
		public virtual System.Xml.XmlElement XmlSettings
		{
			get
			{
				System.Xml.XmlElement level2Element = SettingsXml.XmlDocumentProvider.CreateElement("Level2");
				try
				{
					System.Xml.XmlElement asksElement = SettingsXml.XmlDocumentProvider.CreateElement("Asks");
					asksElement.AppendChild(this.asksTable.StateXml);
					level2Element.AppendChild(asksElement);
					System.Xml.XmlElement bidsElement = SettingsXml.XmlDocumentProvider.CreateElement("Bids");
					bidsElement.AppendChild(this.bidsTable.StateXml);
					level2Element.AppendChild(bidsElement);
					if (this.topPanel != null && this.topPanel.XmlSettings != null)
					{
						System.Xml.XmlElement topPanelElement = SettingsXml.XmlDocumentProvider.CreateElement("MDTopPanelSett");
						topPanelElement.AppendChild(this.topPanel.XmlSettings);
						level2Element.AppendChild(topPanelElement);
					}
					level2Element.AppendChild(this.asksTable.RuleManager.ToXml(false));
				}
				catch (System.Exception e)
				{
					Utils.LogException(e);
				}
				return level2Element;
			}
			// Each known child's first node is taken as the state; a first node that is not an
			// element becomes null, and unknown children are ignored.
			set
			{
				try
				{
					for (int i = 0; i < value.ChildNodes.Count; i++)
					{
						if (value.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "Asks")
						{
							this.asksTable.StateXml = ((System.Xml.XmlElement)value.ChildNodes[i]).ChildNodes[0] as System.Xml.XmlElement;
						}
						if (value.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "Bids")
						{
							this.bidsTable.StateXml = ((System.Xml.XmlElement)value.ChildNodes[i]).ChildNodes[0] as System.Xml.XmlElement;
						}
						if (value.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "MDTopPanelSett" && ((System.Xml.XmlElement)value.ChildNodes[i]).ChildNodes.Count > 0 && this.topPanel != null)
						{
							this.topPanel.XmlSettings = (((System.Xml.XmlElement)value.ChildNodes[i]).ChildNodes[0] as System.Xml.XmlElement);
						}
						// The same rule element loads into both tables, matching the getter, which
						// saves only the ask table's rules.
						if (value.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "Alerts")
						{
							System.Xml.XmlElement alertsElement = (System.Xml.XmlElement)value.ChildNodes[i];
							this.asksTable.RuleManager.FromXml(alertsElement, false);
							this.asksTable.SetAlerts(this.asksTable.RuleManager.Rules);
							this.bidsTable.RuleManager.FromXml(alertsElement, false);
							this.bidsTable.SetAlerts(this.bidsTable.RuleManager.Rules);
						}
					}
				}
				catch (System.Exception e)
				{
					Utils.LogException("Level2Panel::XMLSettings::Set = " + e.Message, System.Array.Empty<object>());
				}
			}
		}

		/// <summary>
		/// Also loads the quick-trading tooltip texts, which stay null until this has run.
		/// </summary>
		public void Localize()
		{
			if (this.bidsTable != null)
			{
				this.bidsTable.Localize();
				if (this.instrument != null)
				{
					this.bidsTable.tableColumns[9].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.value");
					this.bidsTable.tableColumns[10].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.Total value");
				}
				this.bidsTable.TableName = Localizer.GetString("FLev2Panel.FBidsGridQ.TableName");
			}
			if (this.asksTable != null)
			{
				this.asksTable.Localize();
				if (this.instrument != null)
				{
					this.asksTable.tableColumns[9].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.value");
					this.asksTable.tableColumns[10].HeaderText = this.instrument.Exp2 + " " + Localizer.GetString("panel.level2.Total value");
				}
				this.asksTable.TableName = Localizer.GetString("FLev2Panel.FAsksGridQ.TableName");
			}
			if (this.topPanel != null)
			{
				this.topPanel.ApplyLocalization();
			}
			if (this.orderEntryPanel != null)
			{
				this.orderEntryPanel.Localize();
			}
			if (this.footerPanel != null)
			{
				this.footerPanel.Localize();
			}
			this.buyStopText = Localizer.GetString("chart.quickTrading.Buy stop");
			this.buyStopLimitText = Localizer.GetString("chart.quickTrading.Buy stop limit");
			this.sellStopText = Localizer.GetString("chart.quickTrading.Sell stop");
			this.sellStopLimitText = Localizer.GetString("chart.quickTrading.Sell stop limit");
			this.buyLimitText = Localizer.GetString("chart.quickTrading.Buy limit");
			this.sellLimitText = Localizer.GetString("chart.quickTrading.Sell limit");
			if (this.quotePanel != null)
			{
				this.quotePanel.Localize();
			}
		}

		/// <summary>
		/// When set, a quick-trading click places order type 10073, or 10033 when stop-limit is in
		/// use.
		/// </summary>
		public bool UseShiftModifier
		{
			get
			{
				return this.useShiftModifier;
			}
			set
			{
				this.useShiftModifier = value;
			}
		}

		public bool QuickTradingEnabled
		{
			get
			{
				return this.quickTradingEnabled;
			}
			// Quick trading turns off row selection in both tables, so clicks go to
			// OnTableMouseClick.
			set
			{
				this.quickTradingEnabled = value;
				if (this.bidsTable != null)
				{
					this.bidsTable.DisplayMode = (this.quickTradingEnabled ? TableSelectionMode.None : TableSelectionMode.Row);
				}
				if (this.asksTable != null)
				{
					this.asksTable.DisplayMode = (this.quickTradingEnabled ? TableSelectionMode.None : TableSelectionMode.Row);
				}
			}
		}

		/// <summary>
		/// Quantity comes from the order-entry panel's StopLossValue and is divided by lot size
		/// when the account is not IsAccountTradable; nothing is placed without a last quote.
		/// </summary>
		public void SubmitAskOrder()
		{
			double quantity = (double)this.orderEntryPanel.StopLossValue;
			if (!this.orderEntryPanel.IsAccountTradable)
			{
				quantity /= this.orderEntryPanel.SelectedSymbol.LotSize;
			}
			double price = 0.0;
			if (this.instrument.LastQuote != null)
			{
				price = this.instrument.LastQuote.AskSpread(this.orderEntryPanel.SelectedAccount, this.instrument, true);
				// Side 10001 at the ask price from AskSpread, order type 10030.
				ScalperControl.PlaceOrder(this.orderEntryPanel.OrderEntryState, this.instrument, this.orderEntryPanel.SelectedAccount, 10030, price, 10001, quantity, this.orderEntryPanel.Duration, this.orderEntryPanel.OrderEntryState.GetProductType(), 0.0, false, false, 0.0, OrderSide.Default, null, false, 0.0, OrderSide.Default, null, false, 0.0, 0, true);
			}
		}

		/// <summary>
		/// Mirror of SubmitAskOrder: side 10000 at the price from BidSpread.
		/// </summary>
		public void SubmitBidOrder()
		{
			double quantity = (double)this.orderEntryPanel.StopLossValue;
			if (!this.orderEntryPanel.IsAccountTradable)
			{
				quantity /= this.orderEntryPanel.SelectedSymbol.LotSize;
			}
			double price = 0.0;
			if (this.instrument.LastQuote != null)
			{
				price = this.instrument.LastQuote.BidSpread(this.orderEntryPanel.SelectedAccount, this.instrument, true);
				ScalperControl.PlaceOrder(this.orderEntryPanel.OrderEntryState, this.instrument, this.orderEntryPanel.SelectedAccount, 10030, price, 10000, quantity, this.orderEntryPanel.Duration, this.orderEntryPanel.OrderEntryState.GetProductType(), 0.0, false, false, 0.0, OrderSide.Default, null, false, 0.0, OrderSide.Default, null, false, 0.0, 0, true);
			}
		}

		/// <summary>
		/// Cancellation runs on ThreadPool2 with a one-element id list; a null order is ignored.
		/// </summary>
		private void CancelOrder(Order orderToCancel)
		{
			if (orderToCancel == null)
			{
				return;
			}
			System.Collections.Generic.List<string> orderIds = new System.Collections.Generic.List<string>
			{
				((OrderPositionBase)orderToCancel).GetOrderId()
			};
			ThreadPool2.QueueWork(new System.Threading.WaitCallback(this.CancelOrdersWorker), orderIds);
		}

		/// <summary>
		/// Reads this.instrument when the work runs, so it uses the instrument shown at that
		/// moment.
		/// </summary>
		private void CancelOrdersWorker(object obj)
		{
			if (obj is System.Collections.Generic.List<string> && this.instrument != null)
			{
				((CachedInstrument)this.instrument).DataCache.GetOrderManager().CancelOrders((System.Collections.Generic.List<string>)obj, null, null, PlacedFrom.MarketDepth);
			}
		}

		/// <summary>
		/// In quick trading a click on an own-order row cancels that level's first order and a
		/// click on a quote row places an order there; with trading disabled nothing happens and no
		/// rebuild is scheduled.
		/// </summary>
		private void OnTableMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (Utils.IsTradingDisabled())
			{
				return;
			}
			HitTestInfo2 hitInfo = ((QuickTable)sender).HitTest(e.Location);
			if (hitInfo.RowIndex != -1)
			{
				TableRow row = ((QuickTable)sender).Rows[hitInfo.RowIndex];
				if (this.QuickTradingEnabled)
				{
					Level2QuoteItem quoteItem = row.Item as Level2QuoteItem;
					if (quoteItem != null && quoteItem.OrderInfo != null && quoteItem.OrderInfo.Orders.Count > 0)
					{
						this.CancelOrder(quoteItem.OrderInfo.Orders[0]);
					}
					else if (quoteItem != null && quoteItem.Quote != null)
					{
						int orderType = this.useShiftModifier ? 10073 : 10030;
						// The left button gives side 10000 and any other button 10001.
						int side = (e.Button == System.Windows.Forms.MouseButtons.Left) ? 10000 : 10001;
						double price = this.Instrument3.RoundPriceToNearestPointSize(quoteItem.Quote.Price);
						double stopLimitPrice = 0.0;
						// For stop-limit the limit price is the clicked price and the stop moves
						// StopLimitOffsetFactor pips away: 1.2000 with factor 2 and pips 0.0001
						// gives 1.2002 for side 10000 and 1.1998 for 10001.
						if (this.useShiftModifier && Utils.UseStopLimit())
						{
							orderType = 10033;
							if (side == 10000)
							{
								stopLimitPrice = price;
								price += Utils.StopLimitOffsetFactor * this.Instrument3.PipsSize;
							}
							else
							{
								stopLimitPrice = price;
								price -= Utils.StopLimitOffsetFactor * this.Instrument3.PipsSize;
							}
						}
						double quantity = (double)this.orderEntryPanel.StopLossValue;
						// Outside lots mode the entered quantity is divided by the instrument's
						// LotSize.
						if (!Core2.AppContext.AppSession().GetSettings().IsLotsMode())
						{
							quantity /= this.Instrument3.LotSize;
						}
						// The offset type read before building the order is written back after
						// PlaceOrder returns.
						int savedOffsetType = this.orderEntryPanel.OrderEntryState.GetOffsetType();
						// The selected account must pass the account filter for this instrument,
						// order type and product type.
						if (AccountFilterEvaluator.Evaluate(new AccountFilter(new System.Collections.Generic.List<Account>
						{
							this.orderEntryPanel.SelectedAccount
						}, this.instrument, orderType, this.orderEntryPanel.OrderEntryState.GetProductType())).IsAllowed)
						{
							this.orderEntryPanel.OrderEntryState.SetPlacedFrom(PlacedFrom.MarketDepth);
							this.orderEntryPanel.OrderEntryState.SetSlTpOffset(this.orderEntryPanel.SlTpOffset);
							OrderBuilder orderBuilder = this.orderEntryPanel.OrderEntryState;
							InstrumentBase orderInstrument = this.instrument;
							Account selectedAccount = this.orderEntryPanel.SelectedAccount;
							int selectedOrderType = orderType;
							double orderPrice = price;
							int orderSide = side;
							double orderQuantity = quantity;
							int duration = this.orderEntryPanel.Duration;
							ProductType productType = this.orderEntryPanel.OrderEntryState.GetProductType();
							double limitPrice = stopLimitPrice;
							bool additionalMarginMode = false;
							bool blockReverseOrder = false;
							double reverseOrderQtyMultiplicator = 0.0;
							OrderSide reverseOrderQtyStrategy = OrderSide.Default;
							bool isOrderAdvancedParamsChange = !Utils.IsAdvancedParamsHidden() && !TerminalOptions.Instance.IsOrderParamsLocked();
							ScalperControl.PlaceOrder(orderBuilder, orderInstrument, selectedAccount, selectedOrderType, orderPrice, orderSide, orderQuantity, duration, productType, limitPrice, additionalMarginMode, blockReverseOrder, reverseOrderQtyMultiplicator, reverseOrderQtyStrategy, null, false, 0.0, OrderSide.Default, null, false, 0.0, 0, isOrderAdvancedParamsChange);
							this.orderEntryPanel.OrderEntryState.SetOffsetType(savedOffsetType);
						}
					}
				}
			}
			// Runs for every click that passes the trading check, so order rows update soon after
			// placing or cancelling.
			this.MarkDirty();
		}

		private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Right clicks place orders in quick trading, so the context menu is suppressed.
			if (this.QuickTradingEnabled)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// An external container wins over DepthProvider; false leaves both outputs null.
		/// </summary>
		public bool TryGetLevel2Collections(out Parties.DepthSide bids, out Parties.DepthSide asks)
		{
			bids = (asks = null);
			MarketDepth2 depth = null;
			if (this.externalDepth != null)
			{
				depth = this.externalDepth;
			}
			else if (this.instrument != null)
			{
				depth = DepthProvider.GetMarketDepth(this.instrument, this.CurrentAccount);
			}
			if (depth != null)
			{
				bids = depth.Bids;
				asks = depth.Asks;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Prefers the sources known to the series cache; otherwise collects the distinct non-empty
		/// quote sources from all bid and ask entries.
		/// </summary>
		public System.Collections.Generic.List<string> GetSourcesList()
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			SeriesCacheEntry seriesEntry = Core2.AppContext.AppSession().AccountData.DCache.GetSeriesEntry(this.Instrument3);
			if (seriesEntry?.GetSourceCount() > 0)
			{
				return seriesEntry.GetSources();
			}
			Parties.DepthSide bids;
			Parties.DepthSide asks;
			if (this.TryGetLevel2Collections(out bids, out asks))
			{
				System.Collections.Generic.List<BookEntry> bidEntries = bids.GetAllEntries();
				System.Collections.Generic.List<BookEntry> askEntries = asks.GetAllEntries();
				list = bidEntries.Union(askEntries).Where((BookEntry v) => !string.IsNullOrEmpty(v.Quote.Source)).Select((BookEntry v) => v.Quote.Source).Distinct<string>().ToList<string>();
			}
			return list;
		}

		/// <summary>
		/// Afterwards Subscribe and Unsubscribe do nothing, so a subscription made before this call
		/// is not removed by them.
		/// </summary>
		public void SetLevel2Container(MarketDepth2 l2Container)
		{
			this.subscribeToQuotes = false;
			this.externalDepth = l2Container;
		}

		/// <summary>
		/// Hovering column 1 outlines column 1, column 2 outlines columns 1 and 2, and column 5
		/// outlines columns 1 and 5.
		/// </summary>
		static Level2Panel2()
		{
			Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
			dictionary.Add(1, new List<int>
			{
				1
			});
			dictionary.Add(2, new List<int>
			{
				1,
				2
			});
			dictionary.Add(5, new List<int>
			{
				1,
				5
			});
			focusColumns = dictionary;
		}
	}
}
