/*
 * Shows a two-table market depth view for one instrument, with bids docked left at half the width
 * and asks filling the rest. A quote panel, a bottom panel, a scroll bar and an overlay sit around
 * the tables. Quote, order and settings changes only set refreshPending. A System.Threading.Timer
 * checks that flag every 200 ms and calls RefreshOrders, which reads depth through
 * TryGetLevel2Data, merges the selected account's own orders into each side and hands each side to
 * FillTable to colour and fill rows. Column layout, filters and scroll position of one table are
 * mirrored into the other, with syncingTable stopping the echo. In quick trading mode, clicks and
 * drops on rows place or cancel orders instead of raising price click events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using __nace610bb5dc23c8bbc321a66;
using __nb985e63faa0fe00bef309a82;
using AppPaths;
using BrokerModels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.gui.panel;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using GridCellEditors;
using LorbeVik.Cache.Instruments;
using VerticalPanelProviders;


namespace Positions
{
	/// <summary>
	/// Builds both QuickTable instances in CreateTable and keeps them in step. FillTable reads the
	/// colour and mode fields below on every refresh, so changing one shows only after the next
	/// RequestRefresh.
	/// </summary>
	internal class Level2Panel : System.Windows.Forms.Panel, __n0a145484a4807dfdbbda64bb.__na0419bdab9dc3a7227b8a6ba, IAreaSelector, IAreaLayer, __nab77d8ebc33987a95c06b1b8.IComponentIdentity
	{
		/// <summary>
		/// Lets BeginInvoke pass the scroll value and maximum to UpdateScrollRange on the scroll
		/// bar's thread.
		/// </summary>
		private delegate void ScrollRangeHandler(int value, int maximum);

		/// <summary>
		/// Keyed by the Row of a table's rbk state. The list holds the column indexes that
		/// Table_AfterCellPaint frames, e.g. Row 2 frames columns 1 and 2; a Row with no key draws
		/// no frame.
		/// </summary>
		private static Dictionary<int, List<int>> focusFrameColumns = new Dictionary<int, List<int>>
		{
			{
				1,
				new List<int> { 1 }
			},
			{
				2,
				new List<int> { 1, 2 }
			},
			{
				5,
				new List<int> { 1, 5 }
			}
		};

		/// <summary>
		/// A thread-pool timer, so OnTimerTick and the RefreshOrders and RefreshTables it calls run
		/// off the UI thread; Dispose stops and releases it.
		/// </summary>
		private System.Threading.Timer refreshTimer;
		private ApplicationContext context = ApplicationContext.TerminalContext();
		private App.Trading.Ui.bbq quotePanel;
		private OrderSupport.avn orderEntry;
		private QuickTable bidsTable;
		private QuickTable asksTable;
		private yf depthOverlay = new yf();
		private double bidMaxSize;
		private double askMaxSize;
		/// <summary>
		/// When set through SetLevel2Container, TryGetLevel2Data reads this in place of looking up
		/// depth for the instrument and account.
		/// </summary>
		private BrokerModels.DepthData level2Container;
		/// <summary>
		/// While false, SubscribeToInstrument and UnsubscribeFromInstrument do nothing; only
		/// SetLevel2Container clears it.
		/// </summary>
		private bool ownsSubscription = true;
		private DepthMode tableMode;
		private bool highlightNewQuotes;
		private bool alignColumnsRight = true;
		private Font gridFont;
		private bool frozen = true;
		private BrokerModels.Instrument instrument;
		private DepthLevel panelSettings;
		private bool showOwnOrders;
		private int rowLimit;
		private bool waitingForQuote;
		/// <summary>
		/// Rebuilt on every instrument change from the route and instrument; it selects the order
		/// of the depth list and is handed to the comparer that re-sorts merged own orders.
		/// </summary>
		private __n3bc2421b92b84400f15f05af sortFlags;
		private bool raiseClickEvents = true;
		private string buyStopText;
		private string buyStopLimitText;
		private string sellStopText;
		private string sellStopLimitText;
		private string buyLimitText;
		private string sellLimitText;
		/// <summary>
		/// Starts at -1 so the first RefreshScrollBar always pushes a range; afterwards it holds
		/// the maximum last applied by UpdateScrollRange.
		/// </summary>
		private int scrollMaximum = -1;
		private __n4235773796a3a4cf54afea89 scrollBar;
		private System.Windows.Forms.Panel tablesPanel;
		private System.Windows.Forms.Panel contentPanel;
		private ad.bcn topPanel;
		private bool topPanelVisible = true;
		private bool bottomPanelVisible = true;
		private int tickCounter;
		private bool scrollBarShown;
		private DateTime optionExpiry;
		private int optionPutCall;
		private decimal optionStrike;
		private bool showDepthPanel;
		private MarketDepthPanel parentPanel;
		private Keys pressedKeys;
		/// <summary>
		/// Holds the table being updated by mirroring, so the change events that update raises
		/// return early instead of mirroring back.
		/// </summary>
		private QuickTable syncingTable;
		/// <summary>
		/// FillTable stops filling rows past this many entries per side.
		/// </summary>
		private int maxRows = 10000;
		private bool updatesSuspended;
		/// <summary>
		/// Newest quote time seen on the previous bid fill; MaxValue means no quote counts as new.
		/// </summary>
		private DateTime lastBidQuoteTime = DateTime.MaxValue;
		private DateTime lastAskQuoteTime = DateTime.MaxValue;
		private bool showOrdersInDepth = true;
		/// <summary>
		/// Prices that FillTable paints with the highlight colours, compared within 1e-9 by
		/// FindPriceLevel.
		/// </summary>
		private List<double> priceLevels = new List<double>();
		/// <summary>
		/// MMkey values that FillTable paints with the alert colours when no price level matches
		/// first.
		/// </summary>
		private List<string> excludedMMKeys = new List<string>();
		private Color limitOrderBackColor;
		private Color limitOrderForeColor;
		private Color stopOrderBackColor;
		private Color stopOrderForeColor;
		private Color highlightBackColor;
		private Color alertBackColor;
		private Color highlightForeColor;
		private Color alertForeColor;
		private Color itemHighlightColor;

		/// <summary>
		/// Five layer colours per side, indexed by the layer number FillTable cycles from 0 to 4;
		/// ThemeChanged fills them.
		/// </summary>
		private Dictionary<DepthSource, Color[]> backColors = new Dictionary<DepthSource, Color[]>
		{
			{
				DepthSource.Bids,
				new Color[5]
			},
			{
				DepthSource.Offers,
				new Color[5]
			}
		};

		private Dictionary<DepthSource, Color[]> foreColors = new Dictionary<DepthSource, Color[]>
		{
			{
				DepthSource.Bids,
				new Color[5]
			},
			{
				DepthSource.Offers,
				new Color[5]
			}
		};

		/// <summary>
		/// Built from the colour arrays by RebuildBrushes. The layer colour properties change only
		/// the colours, so RebuildBrushes must run before FillTable picks up a change.
		/// </summary>
		private Dictionary<DepthSource, SolidBrush[]> backBrushes = new Dictionary<DepthSource, SolidBrush[]>
		{
			{
				DepthSource.Bids,
				new SolidBrush[5]
			},
			{
				DepthSource.Offers,
				new SolidBrush[5]
			}
		};

		private Dictionary<DepthSource, SolidBrush[]> foreBrushes = new Dictionary<DepthSource, SolidBrush[]>
		{
			{
				DepthSource.Bids,
				new SolidBrush[5]
			},
			{
				DepthSource.Offers,
				new SolidBrush[5]
			}
		};

		private Color askForeColor;
		private Color askBackColor;
		private Color bidForeColor;
		private Color bidBackColor;
		private Color focusedForeColor;
		private Color newOrderForeColor;
		private Color newOrderBackColor;
		private SolidBrush sizeBarBrush;
		private Color sizeBarColor;
		private Color askBarBackColor;
		private Color askBarForeColor;
		private Color bidBarBackColor;
		private Color bidBarForeColor;
		/// <summary>
		/// Chooses how FillTable colours quote rows; SizeBars also makes Table_AfterCellPaint draw
		/// bars in column 2.
		/// </summary>
		private DepthColumn colorMode = DepthColumn.SizeBars;
		/// <summary>
		/// In FixedSizeGradient mode the gradient maximum is this many lots, e.g. 200 × a LotSize
		/// of 100 gives a maximum size of 20000.
		/// </summary>
		private double fixedMaxLots = 200.0;
		private __n0679e82e9194b00450d148d7 aggregationMode;
		private long lastRefreshTicks;
		/// <summary>
		/// Compared with differences of the clock value's Ticks in DataCache_OrderChanged and
		/// IsRefreshDue.
		/// </summary>
		private int refreshInterval = 1000000;
		/// <summary>
		/// Set by RequestRefresh from any thread and cleared by OnTimerTick just before
		/// RefreshOrders.
		/// </summary>
		private bool refreshPending;
		private Type[] dragTypes;
		private PlacementInfo.__n77d972b3cf5234f82b0a67dd itemsDropped;
		/// <summary>
		/// Double-click selection state: text from cell 0, price parsed from cell 1, row index, and
		/// side (1 for bids, 2 for asks, -1 for none).
		/// </summary>
		private string selectedOrderPriceText = "";
		private double selectedPrice = -1.0;
		private int selectedRowIndex = -1;
		private int selectedTableSide = -1;
		/// <summary>
		/// Point.Empty whenever quick trading is off; Table_AfterPaint draws its quick trading
		/// texts at this point.
		/// </summary>
		private Point mousePosition = Point.Empty;
		private int lastHeight = -1;
		private bool applyToAllOrders;
		private bool stopOrderMode;
		private bool quickTradingEnabled;

		public string Guid { get; private set; }

		/// <summary>
		/// Changing the mode shows both tables only for DepthMode.Table and hides them otherwise;
		/// layout is suspended so both visibility changes apply in one pass.
		/// </summary>
		public DepthMode TableMode
		{
			get
			{
				return tableMode;
			}
			set
			{
				if (tableMode != value)
				{
					tableMode = value;
					SuspendLayout();
					bidsTable.Visible = value == DepthMode.Table;
					asksTable.Visible = value == DepthMode.Table;
					ResumeLayout(performLayout: true);
					if (tableMode == DepthMode.Table)
					{
						asksTable.BringToFront();
					}
				}
			}
		}

		/// <summary>
		/// Sets the alignment of every asks column, MiddleLeft when true and MiddleRight when
		/// false. It then mirrors the bids layout onto asks, and that mirroring reverses display
		/// order when true.
		/// </summary>
		public bool AlignColumnsRight
		{
			get
			{
				return alignColumnsRight;
			}
			set
			{
				alignColumnsRight = value;
				for (int i = 0; i < asksTable.columns.Count; i++)
				{
					asksTable.columns[i].artq = (alignColumnsRight ? DataGridViewContentAlignment.MiddleLeft : DataGridViewContentAlignment.MiddleRight);
				}
				Table_ColumnsChanged(bidsTable, 0);
			}
		}

		/// <summary>
		/// Needs both tables, quotePanel and depthOverlay to exist. The quote panel gets a font
		/// 0.75 smaller, e.g. 9 pt becomes 8.25 pt.
		/// </summary>
		public Font GridFont
		{
			get
			{
				return gridFont;
			}
			set
			{
				gridFont = value;
				bidsTable.Font = gridFont;
				asksTable.Font = gridFont;
				bidsTable.rez();
				asksTable.rez();
				quotePanel.atcc = new Font(gridFont.Name, gridFont.Size - 0.75f, gridFont.Style, gridFont.Unit);
				depthOverlay.aqus = new Font(gridFont.Name, gridFont.Size, gridFont.Style, gridFont.Unit);
			}
		}

		/// <summary>
		/// Passes the value to arql on both tables.
		/// </summary>
		public bool Frozen
		{
			get
			{
				return frozen;
			}
			set
			{
				frozen = value;
				bidsTable.arql = value;
				asksTable.arql = value;
				if (value)
				{
					bidsTable.arql = true;
					asksTable.arql = true;
				}
			}
		}

		/// <summary>
		/// Always reads false; the setter ignores the value.
		/// </summary>
		public bool LegacyFlag
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Switching instruments unsubscribes the old one, rebuilds sortFlags from the new route,
		/// clears the tables, then subscribes to the new one and marks a refresh. Errors are logged
		/// and leave whatever state was reached.
		/// </summary>
		public BrokerModels.Instrument Instrument2
		{
			get
			{
				return instrument;
			}
			set
			{
				try
				{
					UnsubscribeFromInstrument(instrument);
					// Cleared first so flags from the previous instrument's route never carry
					// over.
					sortFlags = default(__n3bc2421b92b84400f15f05af);
					// A null value skips the route lookup, so a null instrument ends with no flags
					// set.
					Route route = ((value != null) ? ((IDataCacheHolder)value).DataCache.__nc000bd0fc2e43628722e75ed().__n46f702c2ef91d8048594c683(value.RouteId) : null);
					if (route != null && route.SortedMD.HasValue && route.SortedMD.Value)
					{
						sortFlags |= __n3bc2421b92b84400f15f05af.Sorted;
					}
					// Separated source mode turns on both the SeparatedSources and GroupedBySource
					// flags together.
					if (Route.IsSeparatedSourceMode(value))
					{
						sortFlags |= __n3bc2421b92b84400f15f05af.SeparatedSources;
						sortFlags |= __n3bc2421b92b84400f15f05af.GroupedBySource;
					}
					// ResetTables runs before the new instrument is stored, so no rows of the old
					// instrument stay on screen.
					ResetTables();
					instrument = value;
					// topPanel must already exist here; the constructor creates it before the
					// first assignment.
					topPanel.ated = instrument;
					SubscribeToInstrument(instrument);
					RequestRefresh();
					RefreshColumnHeaders();
					depthOverlay.aqur = instrument;
				}
				catch (Exception ex)
				{
					Utils.__n93ab36ab64f21d2f8564a0ae(ex, "Level2Panel::Instrument(set)");
				}
			}
		}

		/// <summary>
		/// Besides storing the value, pushes it into every existing row item of both tables;
		/// FillTable also sets it on rows it fills later.
		/// </summary>
		public DepthLevel PanelSettings
		{
			get
			{
				return panelSettings;
			}
			set
			{
				panelSettings = value;
				if (bidsTable != null && asksTable != null)
				{
					QuickTable[] array = new QuickTable[2] { bidsTable, asksTable };
					foreach (QuickTable table in array)
					{
						for (int j = 0; j < table.arqf.Count; j++)
						{
							GridRow row = table.arqf[j];
							if (row.sbh is aej)
							{
								((aej)row.sbh).oki = panelSettings;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Pushed into every existing row item of both tables and set again on each quote row
		/// FillTable fills.
		/// </summary>
		public bool ShowOwnOrders
		{
			get
			{
				return showOwnOrders;
			}
			set
			{
				showOwnOrders = value;
				if (bidsTable != null && asksTable != null)
				{
					QuickTable[] array = new QuickTable[2] { bidsTable, asksTable };
					foreach (QuickTable table in array)
					{
						for (int j = 0; j < table.arqf.Count; j++)
						{
							GridRow row = table.arqf[j];
							if (row.sbh is aej)
							{
								((aej)row.sbh).okk = showOwnOrders;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Pushed into every existing row item of both tables and set again on each quote row
		/// FillTable fills.
		/// </summary>
		public int RowLimit
		{
			get
			{
				return rowLimit;
			}
			set
			{
				rowLimit = value;
				if (bidsTable != null && asksTable != null)
				{
					QuickTable[] array = new QuickTable[2] { bidsTable, asksTable };
					foreach (QuickTable table in array)
					{
						for (int j = 0; j < table.arqf.Count; j++)
						{
							GridRow row = table.arqf[j];
							if (row.sbh is aej)
							{
								((aej)row.sbh).okj = rowLimit;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Null until the order entry panel exists; TryGetLevel2Data, RefreshOrders and
		/// CanPlaceLimitOrder all read the account from here.
		/// </summary>
		private Account SelectedAccount
		{
			get
			{
				if (orderEntry == null)
				{
					return null;
				}
				return orderEntry.asmz;
			}
		}

		/// <summary>
		/// Prefixes the headers of columns 9 and 10 with the instrument's Exp2 text on each table.
		/// It sets rct first and calls rjt after the headers change.
		/// </summary>
		public void RefreshColumnHeaders()
		{
			if (bidsTable != null && instrument != null)
			{
				bidsTable.rct = true;
				bidsTable.columns[9].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.value");
				bidsTable.columns[10].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.Total value");
				bidsTable.rjt();
			}
			if (asksTable != null && instrument != null)
			{
				asksTable.rct = true;
				asksTable.columns[9].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.value");
				asksTable.columns[10].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.Total value");
				asksTable.rjt();
			}
		}

		/// <summary>
		/// Shows or hides the scroll bar from parentPanel.kix and sets its range to one more than
		/// the larger arrj of the two tables. All scroll bar changes go through BeginInvoke, so the
		/// method can run on the timer thread; exceptions are swallowed.
		/// </summary>
		public void RefreshScrollBar(bool waitForTableRedraw = false)
		{
			try
			{
				// Nothing is done until the panel has a handle, because BeginInvoke needs one.
				if (!this.Created)
				{
					return;
				}

				// Hands asksTable.rjn a callback that reruns this method without waiting, then
				// calls rez on both tables and returns.
				if (waitForTableRedraw)
				{
					asksTable.rjn(delegate (QuickTable qt)
					{
						RefreshScrollBar();
					}, true);
					bidsTable.rez();
					asksTable.rez();
					return;
				}
				bool flag = false;
				// E.g. arrj of 12 on asks and 9 on bids gives a maximum of 13.
				int num = Math.Max(asksTable.arrj, bidsTable.arrj) + 1;
				if (parentPanel != null)
				{
					flag = parentPanel.kix;
				}

				// scrollBarShown comes from VisibleChanged, so Show or Hide is queued only when
				// the state must actually change.
				if (flag)
				{
					if (!scrollBarShown)
					{
						scrollBar.BeginInvoke(new AppPaths.ActionCallback(scrollBar.Show));
					}
				}
				else if (scrollBarShown)
				{
					scrollBar.BeginInvoke(new AppPaths.ActionCallback(scrollBar.Hide));
				}
				// The range is queued only when the maximum differs from the one last applied.
				if (scrollMaximum != num)
				{
					Control control = scrollBar;
					// Before the scroll bar has its own handle, the panel's handle carries the
					// call.
					if (!scrollBar.Created)
					{
						control = this;
					}
					if (num > 0)
					{
						int num2 = scrollBar.Value;
						if (num2 > num) num2 = num; //fix "Value not between minimum and maximum"
						control.BeginInvoke(new ScrollRangeHandler(UpdateScrollRange), num2, num);
					}
					else
					{
						control.BeginInvoke(new ScrollRangeHandler(UpdateScrollRange), 0, 0);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke and records the applied maximum in
		/// scrollMaximum.
		/// </summary>
		private void UpdateScrollRange(int value, int maximum)
		{
			// An empty or negative range becomes a one-row range at value 1.
			if (maximum <= 0)
			{
				scrollBar.Value = 1;
				scrollBar.__n0d6fbf3249a3150a9a8edeea(1);
				scrollMaximum = 1;
			}
			else
			{
				// The maximum is set before the value so that the value stays inside the new
				// range.
				scrollBar.__n0d6fbf3249a3150a9a8edeea(maximum);
				scrollMaximum = maximum;
				scrollBar.Value = value;
			}
		}

		public ad.bcn TopPanel
		{
			get
			{
				return topPanel;
			}
		}

		/// <summary>
		/// The flag is stored even when topPanel is still null.
		/// </summary>
		public bool TopPanelVisible
		{
			get
			{
				return topPanelVisible;
			}
			set
			{
				topPanelVisible = value;
				if (topPanel != null)
				{
					topPanel.Visible = topPanelVisible;
				}
			}
		}

		/// <summary>
		/// Hides or shows the order entry panel, then tells the quote panel through agse.
		/// </summary>
		public bool BottomPanelVisible
		{
			get
			{
				return bottomPanelVisible;
			}
			set
			{
				bottomPanelVisible = value;
				if (orderEntry != null)
				{
					orderEntry.Visible = bottomPanelVisible;
				}
				if (quotePanel != null)
				{
					quotePanel.agse();
				}
			}
		}

		/// <summary>
		/// Builds the controls in a fixed order. topPanel must exist before Instrument2 is
		/// assigned, and parentPanel must be set before CreateTable passes it to each table.
		/// ThemeChanged and GridFont then need both tables, the scroll bar, quotePanel and
		/// orderEntry to exist.
		/// </summary>
		public Level2Panel(BrokerModels.Instrument instr, MarketDepthPanel parent)
		{
			Guid = __nab77d8ebc33987a95c06b1b8.IdFactory.__nd09c9d3506d987d7975e2f3d();
			contentPanel = new System.Windows.Forms.Panel();
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.TabStop = false;
			base.Controls.Add(contentPanel);
			tablesPanel = new System.Windows.Forms.Panel();
			tablesPanel.Dock = DockStyle.Fill;
			tablesPanel.Resize += new EventHandler(Table_Panel_Resize);
			tablesPanel.TabStop = false;
			contentPanel.Controls.Add(tablesPanel);
			topPanel = new ad.bcn(null);
			topPanel.Size = new Size(base.Width, 27);
			topPanel.Dock = DockStyle.Bottom;
			contentPanel.Controls.Add(topPanel);
			// At this point the tables are still null, so ResetTables and RefreshColumnHeaders
			// skip their work and only the subscription and flags take effect.
			Instrument2 = instr;
			parentPanel = parent;
			bidsTable = CreateTable();
			bidsTable.Width = 100;
			bidsTable.Dock = DockStyle.Left;
			bidsTable.AllowDrop = true;
			bidsTable.Name = "FBidsGridQ";
			bidsTable.DragDrop += new DragEventHandler(Table_DragDrop);
			bidsTable.DragEnter += new DragEventHandler(Table_DragEnter);
			bidsTable.TabStop = false;
			asksTable = CreateTable();
			asksTable.AllowDrop = true;
			asksTable.Name = "FAsksGridQ";
			asksTable.Dock = DockStyle.Fill;
			asksTable.DragDrop += new DragEventHandler(Table_DragDrop);
			asksTable.DragEnter += new DragEventHandler(Table_DragEnter);
			asksTable.TabStop = false;
			scrollBar = new __n4235773796a3a4cf54afea89();
			scrollBar.Dock = DockStyle.Right;
			scrollBar.__n1c68ad2814f8b717298c7010(new EventHandler(ScrollBar_ValueChanged));
			scrollBar.__n014dd467ca28c2d7af3f2200(1);
			scrollBar.__nb0c40ebbbf4246adca4e075e(1);
			scrollBar.VisibleChanged += new EventHandler(ScrollBar_VisibleChanged);
			scrollBar.Visible = false;
			scrollBar.TabStop = false;
			// The overlay is added last and brought to the front so it draws above both tables and
			// the scroll bar.
			tablesPanel.Controls.AddRange(new Control[4] { asksTable, bidsTable, scrollBar, depthOverlay });
			depthOverlay.BringToFront();
			quotePanel = new App.Trading.Ui.bbq(false, -1, -1);
			quotePanel.Dock = DockStyle.Top;
			base.Controls.Add(quotePanel);
			orderEntry = new OrderSupport.avn(ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396, ApplicationContext.TerminalContext().__n8bcef8ae2f3158f43c5dc967());
			orderEntry.Dock = DockStyle.Bottom;
			orderEntry.asnr += OrderEntry_QuoteReceived;
			base.Controls.Add(orderEntry);
			// These defaults are set here and again in ApplyDefaultTableParameters, which
			// ThemeChanged calls.
			highlightBackColor = Color.Yellow;
			alertBackColor = Color.Red;
			itemHighlightColor = Color.LightBlue;
			highlightForeColor = Color.Black;
			alertForeColor = Color.Black;
			ThemeChanged();
			GridFont = ThemeManager.__n7339d11ae3a91f3d33124685().__na886657dbecae35fa385a273().__n6292e4fd2d3cbfcb06f7949c();
			// Setting it after both tables exist mirrors the bids column layout into the asks
			// table in reversed order.
			AlignColumnsRight = true;
			scrollBar.SubscribeForParentContainerMouseEvents(null);
			// Seven registrations send data cache order events to DataCache_OrderChanged; Dispose
			// removes the same seven.
			ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n9321652f6a30ada9666fde78(DataCache_OrderChanged);
			ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__nfdc399f55beeb04bce1129ef(DataCache_OrderChanged);
			ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n350e22b9e7f025985c459f3b(DataCache_OrderChanged);
			ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__nbac527b7374b43230611cb56(new __n09a8fd3508737a36f0a52a52(DataCache_OrderChanged));
			ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n8c2f2ac06f16a419e5251426(DataCache_OrderChanged);
			ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__na86a2d9231853ba2a6a0a499(DataCache_OrderChanged);
			ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n290b7a8bef4ec6dda82a3d27(DataCache_OrderChanged);
			// First callback after 100 ms, then every 200 ms.
			refreshTimer = new System.Threading.Timer(OnTimerTick);
			refreshTimer.Change(100, 200);
		}

		/// <summary>
		/// Runs on a thread-pool thread. Orders are refreshed on any tick with a pending request;
		/// tables are redrawn when the counter passes 3, which is every fourth tick, about every
		/// 800 ms.
		/// </summary>
		private void OnTimerTick(object obj)
		{
			tickCounter++;
			if (refreshPending)
			{
				// Cleared before the refresh. A request that arrives while RefreshOrders is running
				// sets it again and is applied on the next tick.
				refreshPending = false;
				RefreshOrders();
			}

			if (tickCounter > 3)
			{
				tickCounter = 0;
				RefreshTables();
			}
		}

		/// <summary>
		/// Ignores null records and records for other instruments. For matching ones it marks a
		/// refresh and moves lastRefreshTicks forward once more than refreshInterval has passed
		/// since the last stamp.
		/// </summary>
		private void DataCache_OrderChanged(__nb46afea5cb0bb38d05398667 sender, BrokerModels.PositionRecord baseOrderPosition)
		{
			if (baseOrderPosition != null && BrokerModels.__nedb18f5b96430944f68dd2f9.__nb8691259959da09a0aa5df1a(baseOrderPosition.__n8371b871f61fcb8934a1545c, instrument))
			{
				long num = Utils.__ne8e2d81c671e0dc5c406f46d().Ticks;
				if (num - lastRefreshTicks > refreshInterval)
				{
					RequestRefresh();
					lastRefreshTicks = num;
				}
				else
				{
					RequestRefresh();
				}
			}
		}

		/// <summary>
		/// Completes a price click postponed by RaiseSymbolPriceClick. Only a Quote1Message clears
		/// the wait, and only when one is pending.
		/// </summary>
		private void OrderEntry_QuoteReceived(object sender, QuoteMessage message)
		{
			if (message is Quote1Message && waitingForQuote)
			{
				waitingForQuote = false;
				RaiseSymbolPriceClick();
			}
		}

		private void ScrollBar_VisibleChanged(object sender, EventArgs e)
		{
			scrollBarShown = scrollBar.Visible;
		}

		/// <summary>
		/// Both tables receive the same value, so their rows stay level.
		/// </summary>
		private void ScrollBar_ValueChanged(object sender, EventArgs e)
		{
			bidsTable.riv(scrollBar.Value);
			asksTable.riv(scrollBar.Value);
		}

		/// <summary>
		/// Gives bids half the panel width, e.g. 600 px gives 300 px; the asks table, docked Fill,
		/// takes the rest. The scroll range and overlay are then updated.
		/// </summary>
		private void Table_Panel_Resize(object sender, EventArgs e)
		{
			if (bidsTable != null)
			{
				bidsTable.Width = tablesPanel.Width / 2;
			}
			RefreshScrollBar();
			depthOverlay.jfr();
		}

		/// <summary>
		/// Calls ThemeChanged on both tables and resets the highlight and alert colours to their
		/// fixed defaults; errors are logged.
		/// </summary>
		public void ApplyDefaultTableParameters()
		{
			try
			{
				asksTable.ThemeChanged();
				bidsTable.ThemeChanged();
				highlightBackColor = Color.Yellow;
				alertBackColor = Color.Red;
				itemHighlightColor = Color.LightBlue;
				highlightForeColor = Color.Black;
				alertForeColor = Color.Black;
			}
			catch (Exception ex)
			{
				Utils.__n93ab36ab64f21d2f8564a0ae(ex, "Level2Panel::ApplyDefaultTableParamaeters");
			}
		}

		/// <summary>
		/// Reloads every theme-dependent colour. The highlight colours go back to defaults, the
		/// five layer colours per side are reloaded, and the brushes are rebuilt from them. The
		/// bar, order and size bar colours come from the theme. Ends by marking a refresh so rows
		/// are recoloured.
		/// </summary>
		public void ThemeChanged()
		{
			if (quotePanel != null)
			{
				quotePanel.ThemeChanged();
			}
			if (orderEntry != null)
			{
				orderEntry.ThemeChanged();
			}
			if (topPanel != null)
			{
				topPanel.ThemeChanged();
			}

			// Any HighlightBackColor or AlertBackColor set earlier is overwritten here on each
			// theme change.
			ApplyDefaultTableParameters();
			var colors = ThemeManager.__n7339d11ae3a91f3d33124685().ThemeBrushes.Colors;
			HeaderBackColor = colors.MarketDepth_focused_item_color;
			Color[] array = backColors[DepthSource.Bids];
			array[0] = colors.MarketDepth_Layer0_Bids_BackColor;
			array[1] = colors.MarketDepth_Layer1_Bids_BackColor;
			array[2] = colors.MarketDepth_Layer2_Bids_BackColor;
			array[3] = colors.MarketDepth_Layer3_Bids_BackColor;
			array[4] = colors.MarketDepth_Layer4_Bids_BackColor;
			Color[] array2 = backColors[DepthSource.Offers];
			array2[0] = colors.MarketDepth_Layer0_Offers_BackColor;
			array2[1] = colors.MarketDepth_Layer1_Offers_BackColor;
			array2[2] = colors.MarketDepth_Layer2_Offers_BackColor;
			array2[3] = colors.MarketDepth_Layer3_Offers_BackColor;
			array2[4] = colors.MarketDepth_Layer4_Offers_BackColor;
			Color[] array3 = foreColors[DepthSource.Bids];
			array3[0] = colors.MarketDepth_Layer0_Bids_ForeColor;
			array3[1] = colors.MarketDepth_Layer1_Bids_ForeColor;
			array3[2] = colors.MarketDepth_Layer2_Bids_ForeColor;
			array3[3] = colors.MarketDepth_Layer3_Bids_ForeColor;
			array3[4] = colors.MarketDepth_Layer4_Bids_ForeColor;
			Color[] array4 = foreColors[DepthSource.Offers];
			array4[0] = colors.MarketDepth_Layer0_Offers_ForeColor;
			array4[1] = colors.MarketDepth_Layer1_Offers_ForeColor;
			array4[2] = colors.MarketDepth_Layer2_Offers_ForeColor;
			array4[3] = colors.MarketDepth_Layer3_Offers_ForeColor;
			array4[4] = colors.MarketDepth_Layer4_Offers_ForeColor;
			// Must follow the array updates above, since FillTable reads brushes and colours
			// separately.
			RebuildBrushes();
			// The theme's table back colour goes to arqn on both tables, which SelectionColor also
			// reads.
			asksTable.arqn = (bidsTable.arqn = colors.MarketDepth_TableBackColor);
			if (scrollBar != null)
			{
				scrollBar.Width++;
				scrollBar.Width--;
			}
			// The bar colours for SizeBars mode start equal to the gradient colours.
			askForeColor = (askBarForeColor = colors.MostSaturatedAskForeColor);
			askBackColor = (askBarBackColor = colors.MostSaturatedAskBackColor);
			bidForeColor = (bidBarForeColor = colors.MostSaturatedBidForeColor);
			bidBackColor = (bidBarBackColor = colors.MostSaturatedBidBackColor);
			focusedForeColor = colors.MarketDepth_focused_item_fore_color;
			newOrderBackColor = colors.HighLightNewOrderBackColor;
			newOrderForeColor = colors.HighLightNewOrderForeColor;
			LimitOrderBackColor = colors.LimitOrderColorBack;
			LimitOrderForeColor = colors.LimitOrderColorFore;
			StopOrderBackColor = colors.StopOrderColorBack;
			StopOrderForeColor = colors.StopOrderColorFore;
			SizeBarColor = colors.ScalperSizeRendererSizeBarColor;
			if (asksTable != null)
			{
				asksTable.columns[2].artn = colors.MarketDepth_SizeHistogram_DefaultForeColor;
			}
			if (bidsTable != null)
			{
				bidsTable.columns[2].artn = colors.MarketDepth_SizeHistogram_DefaultForeColor;
			}

			// Requests a refresh so FillTable recolours the rows with the new values.
			depthOverlay?.ThemeChanged();
			RequestRefresh();
		}

		public DateTime OptionExpiry
		{
			get
			{
				return optionExpiry;
			}
			set
			{
				optionExpiry = value;
			}
		}

		public int OptionPutCall
		{
			get
			{
				return optionPutCall;
			}
			set
			{
				optionPutCall = value;
			}
		}

		public decimal OptionStrike
		{
			get
			{
				return optionStrike;
			}
			set
			{
				optionStrike = value;
			}
		}

		/// <summary>
		/// Scrolls one row per 120 units of wheel delta; rolling forward lowers the value. Moves
		/// that would leave the range 0 to scrollMaximum are ignored.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			try
			{
				// Integer division drops partial notches, e.g. a delta of 60 moves nothing and 240
				// moves two rows.
				int num = e.Delta / 120;
				int num2 = scrollBar.Value - num;

				if (num2 > -1 && num2 <= scrollMaximum)
				{
					scrollBar.Value = num2;
				}
			}
			catch { }
		}

		public bool ShowDepthPanel
		{
			get
			{
				return showDepthPanel;
			}
			set
			{
				showDepthPanel = value;
			}
		}

		/// <summary>
		/// Registers this panel for Level2 data on the instrument unless ownsSubscription is false
		/// or the instrument is null.
		/// </summary>
		private void SubscribeToInstrument(BrokerModels.Instrument instr)
		{
			if (!ownsSubscription)
			{
				return;
			}

			if (instr != null)
			{
				instr.SubscribeListener(this, __n63e81530f9fe9e4464433c3b.Level2, default(__nd4764e8dd740d30481c4fba4));
			}
		}

		/// <summary>
		/// Mirror of SubscribeToInstrument with the same guards.
		/// </summary>
		private void UnsubscribeFromInstrument(BrokerModels.Instrument instr)
		{
			if (!ownsSubscription)
			{
				return;
			}

			if (instr != null)
			{
				instr.UnsubscribeListener(this, __n63e81530f9fe9e4464433c3b.Level2, default(__nd4764e8dd740d30481c4fba4));
			}
		}

		/// <summary>
		/// Stops the timer and removes the order event handlers before releasing the instrument and
		/// child panels; any exception is swallowed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (refreshTimer != null)
				{
					// Change(-1, -1) stops further callbacks before the timer is released.
					refreshTimer.Change(-1, -1);
					refreshTimer.Dispose();
					refreshTimer = null;
				}
				ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n65f3b8d91984679351c90111(DataCache_OrderChanged);
				ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__ne0591b1e8ad08bc12f35e1b0(DataCache_OrderChanged);
				ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n69122ae220c8c18cc1b341cf(DataCache_OrderChanged);
				ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n9751021fd5813d758c1b54f9(new __n09a8fd3508737a36f0a52a52(DataCache_OrderChanged));
				ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__nabaf7651028729dd0ac5770a(DataCache_OrderChanged);
				ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n60787bcec474bfb5c797fedb(DataCache_OrderChanged);
				ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.__n62ccff12f728baee161be8dd().__n31a2054f5d65781952e037c5(DataCache_OrderChanged);
				// Done even when disposing is false, so the instrument drops its listener in
				// either case.
				UnsubscribeFromInstrument(instrument);
				if (disposing)
				{
					Instrument2 = null;
				}
				if (quotePanel != null)
				{
					quotePanel.agsm();
					quotePanel = null;
				}
				if (orderEntry != null)
				{
					orderEntry.asnr -= OrderEntry_QuoteReceived;
				}
				parentPanel = null;
				base.Dispose(disposing);
			}
			catch { }
		}

		/// <summary>
		/// Points the order entry panel at the new instrument first. It then clears the selected
		/// price and raises a price click for the new instrument.
		/// </summary>
		public void ChangeInstrument(BrokerModels.Instrument ins)
		{
			if (orderEntry != null)
			{
				orderEntry.absb(ins);
			}
			Instrument2 = ins;
			RequestRefresh();
			selectedOrderPriceText = "";
			selectedPrice = -1.0;
			RaiseSymbolPriceClick();
		}

		/// <summary>
		/// Raises SymbolPriceClicked with the last bid as both take profit and stop loss, only for
		/// instruments whose UseUnsprededPriceInMarketDepthOE is set.
		/// </summary>
		public void RaiseSymbolPriceClick()
		{
			if (instrument is BrokerModels.__nedb18f5b96430944f68dd2f9 && ((BrokerModels.__nedb18f5b96430944f68dd2f9)instrument).UseUnsprededPriceInMarketDepthOE)
			{
				// Without a last quote the click is postponed; OrderEntry_QuoteReceived raises it
				// on the next Quote1Message.
				if (instrument.LastQuote == null)
				{
					waitingForQuote = true;
					return;
				}
				QuoteEventArgs args = new QuoteEventArgs(instrument.FullName, 0.0, "", 0.0, instrument.RouteName);
				args.TakeProfit = instrument.LastQuote.Bid;
				args.StopLoss = instrument.LastQuote.Bid;
				args.Side = QuoteEventArgs.OrderSide.Bid;

				if (args != null && this.SymbolPriceClicked != null)
				{
					this.SymbolPriceClicked(this, args);
				}
			}
		}

		/// <summary>
		/// Applies option parameters only when the current instrument's FullName contains the
		/// symbol. An invalid date makes the DateTime constructor throw, and the error is logged.
		/// </summary>
		public void ChangeOptionParams(string symbol, int expYear, int expMonth, int expDay, decimal strikePrice, int putCall)
		{
			try
			{
				if (instrument != null && instrument.FullName.Contains(symbol))
				{
					UnsubscribeFromInstrument(instrument);
					OptionExpiry = new DateTime(expYear, expMonth, expDay);
					OptionStrike = strikePrice;
					OptionPutCall = putCall;
					// The field is cleared before reassignment, so the setter's unsubscribe finds
					// null and does not repeat the unsubscribe done above, then resubscribes the
					// same instrument.
					BrokerModels.Instrument current = instrument;
					instrument = null;
					Instrument2 = current;
				}
			}
			catch (Exception ex)
			{
				Utils.__n93ab36ab64f21d2f8564a0ae(ex, "Level2Panel::changeOptionParams");
			}
		}

		/// <summary>
		/// The all-accounts lookup account is ignored; another account goes to order entry, and a
		/// refresh is marked when own orders are shown in the depth.
		/// </summary>
		public void SetAccount(Account account)
		{
			if (Account.IsAllLookupAccount(account))
			{
				return;
			}
			if (orderEntry != null)
			{
				orderEntry.SetAccount(account);
			}
			if (showOrdersInDepth)
			{
				RequestRefresh();
			}
		}

		/// <summary>
		/// Reloads the quote panel through agsl, repopulates order entry and marks a refresh.
		/// </summary>
		public void ReloadData()
		{
			if (quotePanel != null)
			{
				quotePanel.agsl();
			}
			if (orderEntry != null)
			{
				orderEntry.Populate();
			}
			RequestRefresh();
		}

		public event DepthChangedHandler TableUpdated;

		public event EventHandler SymbolPriceClicked;

		public event EventHandler GridHeaderMenuClicked;

		/// <summary>
		/// Returns early when the tables are not built yet, as happens on the constructor's first
		/// instrument assignment.
		/// </summary>
		public void ResetTables()
		{
			if (bidsTable == null)
			{
				return;
			}

			bidsTable.rhl();
			asksTable.rhl();
			bidsTable.rez();
			asksTable.rez();
		}

		public void ReservedHook()
		{
		}

		/// <summary>
		/// Configures a table, wires its events to the handlers in this class, adds five empty rows
		/// and returns it. parentPanel must already be set because it is passed to rhc.
		/// </summary>
		private QuickTable CreateTable()
		{
			QuickTable table = new QuickTable();
			__n0eceac5b921ce3c8e5e05ffe settings = ApplicationContext.TerminalContext().__n8bcef8ae2f3158f43c5dc967();
			table.qwv = GridAlignment.RowSelectMode;
			table.qwj = true;
			table.arqg = false;
			table.qwl = false;
			table.arqh = true;
			table.arqd = 16;
			table.rbm = true;
			table.rci = false;
			table.qvv = true;
			table.arsf += Table_ColumnsChanged;
			table.arsg += Table_ColumnsChanged;
			table.arsh += Table_ColumnsChanged;
			table.arrw += Table_ScrollValueChanged;
			table.arqe = GridFlags.None;
			table.arsk += Table_AfterCellPaint;
			table.MouseMove += Table_MouseMove;
			table.arsl += Table_AfterPaint;
			table.arsi += Table_CellMouseDoubleClick;
			table.rbt = Table_BeforeSelect;
			table.rhc(new aej(settings), parentPanel);
			// Lets the table accept OrderEntry.bhv, the type whose header menu clicks
			// Table_HeaderContextMenuClick turns into SymbolRequested.
			table.arru.Add(typeof(OrderEntry.bhv));
			table.arss += Table_HeaderContextMenuClick;
			table.arrx += Table_FilterChanged;
			table.TabStop = false;
			table.MouseClick += Table_MouseClick;
			table.arsb += Table_GetCursor;
			table.AllowTotal = false;
			// arqh is set true while the rows are added and false afterwards, the same bracketing
			// RefreshOrders uses around FillTable.
			AddRows(table, 5);
			table.arqh = false;
			table.rdd = true;
			table.rih(table.columns[1], table.columns[2], true);
			return table;
		}

		/// <summary>
		/// Copies a filter set on one table to the other, with syncingTable stopping the copy from
		/// bouncing back. A refresh is marked in every case, failures included, which are
		/// swallowed.
		/// </summary>
		private void Table_FilterChanged(QuickTable table, List<BrokerModels.__n64ad1513d701fa6f4c364882> comparers, bool useOrRules)
		{
			if (table == null)
			{
				return;
			}
			try
			{
				if (syncingTable == table)
				{
					return;
				}
				// Marks the opposite table as the one being synced before applying the filter to
				// it, so its own filter event returns at the check above.
				syncingTable = (table == bidsTable) ? asksTable : bidsTable;
				syncingTable.rhi(comparers, useOrRules);
			}
			catch (Exception)
			{
			}
			finally
			{
				syncingTable = null;
				RequestRefresh();
			}
		}

		/// <summary>
		/// In quick trading mode, with Utils.__nc4bee9020afee84b8e73763e returning false, the
		/// cursor over a row holding own orders becomes bs.bfi.ajlf; otherwise the table's cursor
		/// is kept.
		/// </summary>
		private Cursor Table_GetCursor(QuickTable table, Point pt, Cursor cur, SelectionState info)
		{
			if (!quickTradingEnabled || Utils.__nc4bee9020afee84b8e73763e())
			{
				return cur;
			}
			GridRow row = null;
			// The Column of the hit state is used as the index into the row list.
			if (info.Column != -1)
			{
				row = table.arqf[info.Column];
			}
			if (row != null)
			{
				aej item = row.sbh as aej;
				if (item != null && item.oka != null)
				{
					cur = bs.bfi.ajlf;
				}
			}
			return cur;
		}

		/// <summary>
		/// Keeps the pressed keys only while held, Keys.None after release. In quick trading mode
		/// it calls riy on both tables, since Table_AfterPaint reads the keys to pick its texts.
		/// </summary>
		public void SetKeyState(Keys KeysPressed, bool keyDown)
		{
			pressedKeys = (keyDown ? KeysPressed : Keys.None);
			if (quickTradingEnabled)
			{
				bidsTable.riy();
				asksTable.riy();
			}
		}

		/// <summary>
		/// Raises SymbolRequested with the atqi of the sender, only when the sender is an
		/// OrderEntry.bhv and the event has handlers.
		/// </summary>
		private void Table_HeaderContextMenuClick(object sender, EventArgs e)
		{
			OrderEntry.bhv row = sender as OrderEntry.bhv;

			if (row != null && this.SymbolRequested != null)
			{
				this.SymbolRequested(row.atqi);
			}
		}

		public event Action<InstrumentDescription> SymbolRequested;

		/// <summary>
		/// Appends count new rows and then sets saw to false on every row of the table, existing
		/// rows included.
		/// </summary>
		private void AddRows(QuickTable quick, int count)
		{
			for (int i = 0; i < count; i++)
			{
				quick.rhv(new aej(ApplicationContext.TerminalContext().__n8bcef8ae2f3158f43c5dc967()));
			}
			for (int i = 0; i < quick.arqf.Count; i++)
			{
				quick.arqf[i].saw = false;
			}
		}

		/// <summary>
		/// Copies each column's rre, rrk and rra from the changed table to the other. With
		/// AlignColumnsRight, rra is mirrored so the two tables read as reflections. The guard
		/// stops the other table's own change events from copying back.
		/// </summary>
		private void Table_ColumnsChanged(QuickTable table, int index)
		{
			try
			{
				if (syncingTable == table)
				{
					return;
				}

				QuickTable other = ((table == bidsTable) ? asksTable : bidsTable);

				if (other == null)
				{
					return;
				}

				syncingTable = other;

				for (int i = 0; i < table.columns.Count; i++)
				{
					other.columns[i].rre = table.columns[i].rre;
					if (other.columns[i].arts != table.columns[i].rrk)
					{
						other.columns[i].arts = table.columns[i].rrk;
					}
					int num = table.columns[i].rra;
					// E.g. with 11 columns, a column at position 2 is placed at 11 - 1 - 2 = 8 in
					// the other table.
					if (alignColumnsRight)
					{
						num = table.columns.Count - 1 - num;
					}
					other.columns[i].rra = num;
				}
				// Cleared before rej and rez on the other table, so later changes made there
				// mirror back normally.
				syncingTable = null;
				other.rej();
				other.rez();
			}
			catch { }
		}

		/// <summary>
		/// Any scroll of one table goes through the column mirroring path for the other.
		/// </summary>
		private void Table_ScrollValueChanged(object sender, EventArgs e)
		{
			Table_ColumnsChanged(sender as QuickTable, 0);
		}

		/// <summary>
		/// Fills both tables from current depth plus own orders, unless updates are suspended.
		/// Tables stay untouched when no depth data is available. Errors are logged, and arqh is
		/// reset on both tables in every case.
		/// </summary>
		public void RefreshOrders()
		{
			if (updatesSuspended)
			{
				return;
			}

			try
			{
				bidsTable.arqh = true;
				asksTable.arqh = true;
				if (TryGetLevel2Data(out var bids, out var asks))
				{
					// Own orders of the selected account for this instrument, gathered once and
					// offered to both sides; FillTable keeps only the records for its own side.
					List<__n7ad501c1062c36908f8c1104> ordersToUpdate = bs.bfi.ajqd(SelectedAccount, instrument, GetOrderPrice, -1.0, null, null);
					FillTable(bidsTable, bids, ordersToUpdate, isBid: true);
					FillTable(asksTable, asks, ordersToUpdate, isBid: false);
					// The scroll range is recomputed only after the tables have redrawn with the
					// new rows.
					RefreshScrollBar(waitForTableRedraw: true);
				}
			}
			catch (Exception ex)
			{
				Utils.__n93ab36ab64f21d2f8564a0ae(ex, "Level2Panel::RefreshOrders");
			}
			finally
			{
				bidsTable.arqh = false;
				asksTable.arqh = false;
			}
		}

		/// <summary>
		/// Returns -1.0 for every order; it is passed as the price callback when gathering own
		/// orders.
		/// </summary>
		private double GetOrderPrice(BrokerModels.__n70c67ff3bedf9fe94a846535 order)
		{
			return -1.0;
		}

		/// <summary>
		/// Builds the display list for one side and writes it into the table's rows. The steps:
		/// sort and aggregate the depth, append own orders and re-sort, find size and time ranges,
		/// then colour each row and compute running size and weighted average price. Unused rows at
		/// the end are hidden. Rows are reused and added when the list outgrows them, but never
		/// removed.
		/// </summary>
		private void FillTable(QuickTable list, __nb582ca5b82efa42c86ffdcac lev2Collect, List<__n7ad501c1062c36908f8c1104> currentOrdersInfo, bool isBid)
		{
			DepthSource key = (isBid ? DepthSource.Bids : DepthSource.Offers);
			int precision = Instrument2.getPrecision();
			List<__n8e1da73e97f00bfc2969e185> datas = lev2Collect.__nd841234d5b93c9933ff3e148(sortFlags);
			// Every mode other than BySource merges entries before display.
			if (AggregationMode != __n0679e82e9194b00450d148d7.BySource)
			{
				datas = __nb582ca5b82efa42c86ffdcac.__n61aa61617f703687b651eebd(datas, aggregationMode, false, null, -1.0, -1);
			}
			double maxSize = 0.0;
			// Starts at the first entry's size and can only fall; the maximum starts at 0 and can
			// only rise.
			double minSize = ((datas.Count != 0) ? datas[0].__nea03cfd67acbab3fac158c8a.Size : 0.0);

			// Own orders go into a copy so the list returned by the depth collection is not
			// changed.
			if (showOrdersInDepth && currentOrdersInfo != null)
			{
				datas = new List<__n8e1da73e97f00bfc2969e185>(datas.ToArray());
				try
				{
					for (int j = 0; j < currentOrdersInfo.Count; j++)
					{
						__n7ad501c1062c36908f8c1104 orderInfo = currentOrdersInfo[j];
						if (orderInfo.__n02fa92ebfe2183ea42855929.Count > 0)
						{
							for (int k = 0; k < orderInfo.__n02fa92ebfe2183ea42855929.Count; k++)
							{
								// The bids table keeps only records whose side method returns
								// 10000, the value SubmitBidSpreadOrder sends; the asks table
								// keeps only 10001.
								if (!isBid || ((BrokerModels.PositionRecord)orderInfo.__n02fa92ebfe2183ea42855929[k]).__nde2f587056dd6114925853d5() == 10000)
								{
									if (isBid || ((BrokerModels.PositionRecord)orderInfo.__n02fa92ebfe2183ea42855929[k]).__nde2f587056dd6114925853d5() == 10001)
									{
										__n7ad501c1062c36908f8c1104 single = new __n7ad501c1062c36908f8c1104();
										single.__n02fa92ebfe2183ea42855929 = new List<BrokerModels.__n70c67ff3bedf9fe94a846535>(new BrokerModels.__n70c67ff3bedf9fe94a846535[] { orderInfo.__n02fa92ebfe2183ea42855929[k] });
										single.__nb7cfbca205b6670b4ae7d258 = orderInfo.__n02fa92ebfe2183ea42855929[k].__nf1bb3c9948c37b434dfe30e9();
										single.__nd42d9b1a8b1e18db2aacfe34 = orderInfo.__nd42d9b1a8b1e18db2aacfe34;
										// Entries from the first order list get this flag set,
										// which later gives them the limit order colours; entries
										// from the second list get the stop order colours.
										single.__n92685643116bce5584879140 = true;
										__nd54920ce01e9f83c3891e250 orderData = new __nd54920ce01e9f83c3891e250(single);
										datas.Add(orderData);
									}
								}
							}
						}
						if (orderInfo.__nc0918485f120553eb5e09282.Count > 0)
						{
							for (int l = 0; l < orderInfo.__nc0918485f120553eb5e09282.Count; l++)
							{
								if (!isBid || ((BrokerModels.PositionRecord)orderInfo.__nc0918485f120553eb5e09282[l]).__nde2f587056dd6114925853d5() == 10000)
								{
									if (isBid || ((BrokerModels.PositionRecord)orderInfo.__nc0918485f120553eb5e09282[l]).__nde2f587056dd6114925853d5() == 10001)
									{
										__n7ad501c1062c36908f8c1104 single = new __n7ad501c1062c36908f8c1104();
										single.__n02fa92ebfe2183ea42855929 = new List<BrokerModels.__n70c67ff3bedf9fe94a846535>(new BrokerModels.__n70c67ff3bedf9fe94a846535[] { orderInfo.__nc0918485f120553eb5e09282[l] });
										single.__nb7cfbca205b6670b4ae7d258 = ((BrokerModels.PositionRecord)orderInfo.__nc0918485f120553eb5e09282[l]).__nd367f276822ebbe6051a7170();
										single.__nd42d9b1a8b1e18db2aacfe34 = orderInfo.__nd42d9b1a8b1e18db2aacfe34;
										single.__n92685643116bce5584879140 = false;
										__nd54920ce01e9f83c3891e250 orderData = new __nd54920ce01e9f83c3891e250(single);
										datas.Add(orderData);
									}
								}
							}
						}
					}
					// Re-sorting with the side and sortFlags places each own order among the
					// quotes.
					if (datas.Count > 0)
					{
						datas.Sort(new __n78fbfe53589c50a9e957aa4b(isBid, sortFlags));
					}
				}
				catch { }
			}

			double cumulativeSize = 0.0;
			double previousSize = 0.0;
			double averagePrice = 0.0;
			double previousAverage = 0.0;
			int layer = -1;
			double lastPrice = double.NaN;
			int rowIndex = 0;
			bool isBidTable = list == bidsTable;
			// Grows the table so every entry has a row; extra rows left from earlier fills are
			// hidden at the end.
			if (datas.Count > list.arqf.Count)
			{
				AddRows(list, datas.Count - list.arqf.Count);
			}
			DateTime newestTime = DateTime.MinValue;
			DateTime oldestTime = DateTime.MaxValue;

			if (colorMode == DepthColumn.SizeGradient || colorMode == DepthColumn.FixedSizeGradient || colorMode == DepthColumn.SizeBars)
			{
				for (int m = 0; m < datas.Count; m++)
				{
					if (datas[m].__nea03cfd67acbab3fac158c8a != null && IsValidQuote(datas[m].__nea03cfd67acbab3fac158c8a))
					{
						maxSize = ((datas[m].__nea03cfd67acbab3fac158c8a.Size > maxSize) ? datas[m].__nea03cfd67acbab3fac158c8a.Size : maxSize);
						minSize = ((datas[m].__nea03cfd67acbab3fac158c8a.Size < minSize) ? datas[m].__nea03cfd67acbab3fac158c8a.Size : minSize);
					}
				}
				// The fixed maximum replaces the measured one, so sizes above it reach the full
				// alpha of 255.
				if (colorMode == DepthColumn.FixedSizeGradient)
				{
					maxSize = fixedMaxLots * Instrument2.LotSize;
				}
			}
			// Timestamps are needed for the time gradient and for new-quote highlighting.
			if (colorMode == DepthColumn.TimeGradient || (aggregationMode == __n0679e82e9194b00450d148d7.BySource && highlightNewQuotes))
			{
				for (int n = 0; n < datas.Count; n++)
				{
					if (datas[n].__nea03cfd67acbab3fac158c8a != null && IsValidQuote(datas[n].__nea03cfd67acbab3fac158c8a))
					{
						newestTime = ((datas[n].__nea03cfd67acbab3fac158c8a.cTime > newestTime) ? datas[n].__nea03cfd67acbab3fac158c8a.cTime : newestTime);
						oldestTime = ((datas[n].__nea03cfd67acbab3fac158c8a.cTime < oldestTime) ? datas[n].__nea03cfd67acbab3fac158c8a.cTime : oldestTime);
					}
				}
			}
			// Without highlighting, the stored times reset to MaxValue so nothing counts as new
			// when highlighting is turned back on; that first pass only records the newest time.
			if (aggregationMode != __n0679e82e9194b00450d148d7.BySource || !highlightNewQuotes)
			{
				lastBidQuoteTime = DateTime.MaxValue;
				lastAskQuoteTime = DateTime.MaxValue;
			}
			TimeSpan timeRange = newestTime - oldestTime;
			double sizeRange = maxSize - minSize;

			for (int idx = 0; idx < datas.Count; idx++)
			{
				// Entries past maxRows are dropped and their rows are hidden by the loop after
				// this one.
				if (idx >= maxRows)
				{
					break;
				}

				__n8e1da73e97f00bfc2969e185 data = datas[idx];
				Quote2Message quote = data.__nea03cfd67acbab3fac158c8a;
				// An own order row shows the order without a quote, in limit or stop order
				// colours; it does not add to the running size or average.
				if (data is __nd54920ce01e9f83c3891e250)
				{
					__nd54920ce01e9f83c3891e250 orderData = (__nd54920ce01e9f83c3891e250)data;
					GridRow row = list.arqf[rowIndex];
					row.saw = true;
					row.sbe = false;
					((OrderEntry.AlertRowBase)list.arqf[idx].sbh).akve = true;
					aej item = (aej)row.sbh;
					item.arjg = null;
					item.oka = orderData.__nfa3a5d9a7070fb0d1a1ea7ae;
					item.oke = rowIndex;
					item.okf = 0.0;
					item.oki = panelSettings;
					item.arjh = instrument;
					item.okg = "";
					item.okh = ((__n8e1da73e97f00bfc2969e185)orderData).__nd784a5a1f92cda8556bfcf40();
					row.updateItem(item);
					row.aruh = orderData.__nfa3a5d9a7070fb0d1a1ea7ae.__n92685643116bce5584879140 ? LimitOrderBackColor : StopOrderBackColor;
					row.sat = orderData.__nfa3a5d9a7070fb0d1a1ea7ae.__n92685643116bce5584879140 ? LimitOrderForeColor : StopOrderForeColor;
					row.sci(row.aruh, row.sat);
					rowIndex++;
				}
				else
				{
					// Only normal quotes with a price add to the running totals; other entries
					// repeat the previous totals.
					if (quote.QuoteType == Leve2QuoteType.Normal && !double.IsNaN(quote.Price))
					{
						cumulativeSize += quote.Size;
						// Size-weighted mean, e.g. 10 at 100 then 30 at 101 gives (100×10 +
						// 101×30) / 40 = 100.75 with a cumulative size of 40.
						averagePrice = (previousAverage * previousSize + quote.Price * quote.Size) / (previousSize + quote.Size);
					}
					data.__na9909d4f1a189c946fababf5(cumulativeSize);
					data.__nad69f5121d401838cf8ea906(averagePrice);
					previousAverage = averagePrice;
					previousSize = cumulativeSize;

					if (IsValidQuote(quote))
					{
						GridRow row = list.arqf[rowIndex];
						row.sbe = false;
						aej item = (aej)row.sbh;
						item.oka = null;
						double price = quote.Price;
						// The layer advances when the price, rounded to the instrument's
						// precision, moves by at least PointSize, and wraps after 4. E.g. with
						// PointSize 0.01 the prices 10.00, 10.00, 10.01 get layers 0, 0, 1.
						if (double.IsNaN(lastPrice) || double.IsNaN(price) || Math.Abs((decimal)Math.Round(lastPrice, precision) - (decimal)Math.Round(price, precision)) >= (decimal)Instrument2.PointSize)
						{
							lastPrice = price;
							layer = ((layer == 4) ? (-1) : layer);
							layer++;
						}
						if (row.arun)
						{
							row.scj();
						}
						string mmKey = quote.MMkey;

						// A marked price level wins over an excluded MM key, and both win over the
						// colour mode.
						if (FindPriceLevel(price) >= 0)
						{
							row.aruh = highlightBackColor;
							row.arui = highlightForeColor;
						}
						else if (excludedMMKeys.Contains(mmKey))
						{
							row.aruh = alertBackColor;
							row.arui = alertForeColor;
						}
						else if (colorMode == DepthColumn.SizeGradient || colorMode == DepthColumn.FixedSizeGradient)
						{
							// Alpha follows size within the side's range; see GetHistogramColor.
							row.aruh = GetHistogramColor(bidBackColor, askBackColor, isBidTable, minSize, sizeRange, data.__nea03cfd67acbab3fac158c8a.Size);
							row.arui = ((list == bidsTable) ? bidForeColor : askForeColor);
						}
						else if (colorMode == DepthColumn.TimeGradient)
						{
							Color baseColor = (isBidTable ? bidBackColor : askBackColor);
							TimeSpan age = data.__nea03cfd67acbab3fac158c8a.cTime - oldestTime;
							// E.g. a quote 300 ms newer than the oldest in a 600 ms range gives
							// alpha 25 + 115 = 140. A zero range gives NaN, which falls back to
							// 25.
							double delta = age.TotalMilliseconds / timeRange.TotalMilliseconds;
							Color renderColor = Color.FromArgb(Math.Min(double.IsNaN(delta) ? 25 : (25 + (int)(230.0 * delta)), 255), baseColor.R, baseColor.G, baseColor.B);
							row.aruh = renderColor;
							row.arui = (isBidTable ? bidForeColor : askForeColor);
						}
						else if (colorMode == DepthColumn.Conditional)
						{
							// Starts from the layer colours and clears the column 2 and column 6
							// cell colours, then applies the parent panel's conditions.
							ahv sizeCell = row.sbb[2, true];
							ahv sizeCell2 = row.sbb[2, true];
							row.sbb[6, true].arsz = (row.sbb[6, true].arta = Color.Empty);
							sizeCell2.arta = Color.Empty;
							sizeCell.arsz = Color.Empty;
							row.sar = backColors[key][layer];
							row.sas = backBrushes[key][layer];
							row.sat = foreColors[key][layer];
							row.sau = foreBrushes[key][layer];
							string source = data.__nea03cfd67acbab3fac158c8a.Source;
							double size = data.__nea03cfd67acbab3fac158c8a.Size;

							// The kig flag also decides, in ApplySourceConditions, whether source
							// colours go on the whole row. The condition kind applied second
							// overwrites the first where both touch the same colours.
							if (parentPanel.kig)
							{
								ApplySourceConditions(row, source);
								ApplyVolumeConditions(row, size);
							}
							else
							{
								ApplyVolumeConditions(row, size);
								ApplySourceConditions(row, source);
							}
						}
						else if (colorMode == DepthColumn.SizeBars)
						{
							// The side's maximum is stored for Table_AfterCellPaint. Every cell
							// except column 2, which holds the bar, gets the bar colours, or the
							// focused fore colour for a row in arrg during quick trading.
							row.aruh = Color.Empty;
							if (isBid)
							{
								bidMaxSize = maxSize;
							}
							else
							{
								askMaxSize = maxSize;
							}
							for (int col = 0; col < row.sbb.arpy; col++)
							{
								if (col != 2)
								{
									QuickTable table = (isBidTable ? bidsTable : asksTable);
									if (IsQuickTradingEnabled && table.arrg.Contains(row))
									{
										row.sbb[col, true].arta = focusedForeColor;
									}
									else
									{
										row.sbb[col, true].arsz = (isBid ? bidBarBackColor : askBarBackColor);
										row.sbb[col, true].arta = (isBid ? bidBarForeColor : askBarForeColor);
									}
								}
							}
						}
						else
						{
							if ((rowIndex == selectedRowIndex) && ((list == bidsTable && selectedTableSide == 1) || (list == asksTable && selectedTableSide == 2)))
							{
								row.sar = backColors[key][layer];
								row.sas = backBrushes[key][layer];
								row.sat = foreColors[key][layer];
								row.sau = foreBrushes[key][layer];
							}
							else
							{
								row.sar = backColors[key][layer];
								row.sas = backBrushes[key][layer];
								row.sat = foreColors[key][layer];
								row.sau = foreBrushes[key][layer];
							}
						}

						// The row's colours are saved before any new-quote highlight so
						// FadeHighlights can restore them.
						item.okn = row.aruh;
						item.oko = row.arui;
						// A quote newer than the newest one seen on the previous fill of this side
						// is highlighted. okl = 1 lets FadeHighlights keep it for one
						// RefreshTables pass and restore it on the next.
						if (aggregationMode == __n0679e82e9194b00450d148d7.BySource && highlightNewQuotes)
						{
							if (data.__nea03cfd67acbab3fac158c8a.cTime > (isBidTable ? lastBidQuoteTime : lastAskQuoteTime))
							{
								row.aruh = newOrderBackColor;
								row.arui = newOrderForeColor;
								item.okl = 1;
							}
						}

						item.arjg = quote;
						item.oke = rowIndex;
						item.okf = data.__ne0b9b3cd8b3f00dd813acf30();
						item.arjh = instrument;
						item.okg = mmKey;
						item.okh = data.__nd784a5a1f92cda8556bfcf40();
						item.oki = panelSettings;
						item.okj = rowLimit;
						item.okk = showOwnOrders;
						// When qvw's check returns false, akve is forced true before the item goes
						// to qvw and its akve becomes the row's saw.
						if (!list.qvw.__n5dd4ad19213d90a3086a5c97())
						{
							item.akve = true;
						}

						list.qvw.__nb299d4890e130e8d3d3862e4(item);
						row.saw = item.akve;
						row.scc((GridItem)item);
						row.updateItem(item);
						rowIndex++;
					}
					else
					{
						// IsValidQuote returns true, so this branch is reached only if that
						// changes.
						GridRow row = list.arqf[rowIndex];
						row.saw = false;
						row.sbe = true;
						((OrderEntry.AlertRowBase)list.arqf[idx].sbh).akve = false;
						rowIndex++;
					}
				}
			}
			// Rows past the filled ones are hidden, with akve cleared, so leftovers from a longer
			// earlier list do not show.
			for (int rest = rowIndex; rest < list.arqf.Count; rest++)
			{
				((OrderEntry.AlertRowBase)list.arqf[rest].sbh).akve = false;
				list.arqf[rest].saw = false;
				list.arqf[rest].sbe = true;
			}
			// Stores this fill's newest time for the next fill of the same side.
			if (aggregationMode == __n0679e82e9194b00450d148d7.BySource && highlightNewQuotes)
			{
				if (isBidTable)
				{
					lastBidQuoteTime = newestTime;
				}
				else
				{
					lastAskQuoteTime = newestTime;
				}
			}
		}

		/// <summary>
		/// Applies the first volume condition of the parent panel that matches; later ones are
		/// skipped. The colours go on the whole row when parentPanel.kif is set, or only on the
		/// column 2 cell otherwise.
		/// </summary>
		private void ApplyVolumeConditions(GridRow row, double volume)
		{
			if (ApplicationContext.TerminalContext().__n8bcef8ae2f3158f43c5dc967().__n24a4bac3e5833109bf1c328d())
			{
				// When the terminal setting returns true, the size is compared in lots, e.g. 500
				// with LotSize 100 compares as 5.
				volume /= (Instrument2 != null) ? Instrument2.LotSize : 1;
			}
			for (int i = 0; i < parentPanel.aqyw.Count; i++)
			{
				Condition<double> condition = parentPanel.aqyw[i];
				if (Utils.__nb709af97b821f6d864774987(volume, condition.Value, condition.ComparingSymbol, -1))
				{
					if (parentPanel.kif)
					{
						row.sar = condition.BackColor;
						row.sas = condition.BackColorBrush;
						row.sat = condition.TextColor;
						row.sau = condition.ForeColorBrush;
					}
					else
					{
						ahv cell = row.sbb[2, true];
						cell.rpm = condition.BackColor;
						cell.rpn = condition.BackColorBrush;
						cell.rpo = condition.TextColor;
						cell.rpp = condition.ForeColorBrush;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Only runs in BySource mode. The first matching source condition colours the whole row
		/// when parentPanel.kig is set, or only the column 6 cell otherwise.
		/// </summary>
		private void ApplySourceConditions(GridRow row, string source)
		{
			if (AggregationMode != __n0679e82e9194b00450d148d7.BySource)
			{
				return;
			}
			for (int i = 0; i < parentPanel.kid.Count; i++)
			{
				Condition<string> condition = parentPanel.kid[i];
				if (Utils.__nb709af97b821f6d864774987(source, condition.Value, condition.ComparingSymbol))
				{
					if (parentPanel.kig)
					{
						row.sar = condition.BackColor;
						row.sas = condition.BackColorBrush;
						row.sat = condition.TextColor;
						row.sau = condition.ForeColorBrush;
					}
					else
					{
						ahv cell = row.sbb[6, true];
						cell.rpm = condition.BackColor;
						cell.rpn = condition.BackColorBrush;
						cell.rpo = condition.TextColor;
						cell.rpp = condition.ForeColorBrush;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Returns the side's most saturated back colour with an alpha that grows with size from 25
		/// at the minimum to 255 at the maximum.
		/// </summary>
		public static Color GetHistogramColor(Color MostSaturatedBidBackColor, Color MostSaturatedAskBackColor, bool isBidTable, double minVolume, double deltaVolume, double size)
		{
			Color mostSaturatedBidBackColor = (isBidTable ? MostSaturatedBidBackColor : MostSaturatedAskBackColor);
			double num = (size - minVolume) / deltaVolume;
			// E.g. min 100, range 400 and size 300 give 0.5 and alpha 25 + 115 = 140. A zero range
			// with size at the minimum gives NaN and alpha 25.
			int num2 = (double.IsNaN(num) ? 25 : (25 + (int)(230.0 * num)));
			num2 = Math.Min(num2, 255);
			// A negative range, e.g. a fixed maximum below the smallest size, gives full alpha.
			num2 = ((deltaVolume < 0.0) ? 255 : num2);
			return Color.FromArgb(num2, (int)mostSaturatedBidBackColor.R, (int)mostSaturatedBidBackColor.G, (int)mostSaturatedBidBackColor.B);
		}

		/// <summary>
		/// Fixed at 10.
		/// </summary>
		public int MaxDepthLevels
		{
			get
			{
				return 10;
			}
		}

		public List<double> PriceLevels
		{
			get
			{
				return priceLevels;
			}
		}

		/// <summary>
		/// Returns the index of the first stored level within 1e-9 of the price, or -1.
		/// </summary>
		public int FindPriceLevel(double price)
		{
			for (int i = 0; i < priceLevels.Count; i++)
			{
				if (Math.Abs(priceLevels[i] - price) < 1e-09)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Adds the price only when no stored level is within 1e-9; returns whether it was added.
		/// </summary>
		public bool AddPriceLevel(double price)
		{
			if (FindPriceLevel(price) < 0)
			{
				priceLevels.Add(price);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the first matching level; returns false when none is within 1e-9.
		/// </summary>
		public bool RemovePriceLevel(double price)
		{
			int num = FindPriceLevel(price);
			if (num >= 0)
			{
				priceLevels.RemoveAt(num);
				return true;
			}
			return false;
		}

		public List<string> ExcludedMMKeys
		{
			get
			{
				return excludedMMKeys;
			}
		}

		/// <summary>
		/// Adds the key once; a duplicate is refused and returns false.
		/// </summary>
		public bool AddMarkedKey(string value)
		{
			if (!excludedMMKeys.Contains(value))
			{
				excludedMMKeys.Add(value);
				return true;
			}
			return false;
		}

		public Color LimitOrderBackColor
		{
			get
			{
				return limitOrderBackColor;
			}
			set
			{
				limitOrderBackColor = value;
			}
		}

		public Color LimitOrderForeColor
		{
			get
			{
				return limitOrderForeColor;
			}
			set
			{
				limitOrderForeColor = value;
			}
		}

		public Color StopOrderBackColor
		{
			get
			{
				return stopOrderBackColor;
			}
			set
			{
				stopOrderBackColor = value;
			}
		}

		public Color StopOrderForeColor
		{
			get
			{
				return stopOrderForeColor;
			}
			set
			{
				stopOrderForeColor = value;
			}
		}

		public Color HighlightBackColor
		{
			get
			{
				return highlightBackColor;
			}
			set
			{
				highlightBackColor = value;
			}
		}

		public Color AlertBackColor
		{
			get
			{
				return alertBackColor;
			}
			set
			{
				alertBackColor = value;
			}
		}

		public Color HighlightForeColor
		{
			get
			{
				return highlightForeColor;
			}
			set
			{
				highlightForeColor = value;
			}
		}

		public Color AlertForeColor
		{
			get
			{
				return alertForeColor;
			}
			set
			{
				alertForeColor = value;
			}
		}

		/// <summary>
		/// Reads from the bids table and writes the same value to both tables.
		/// </summary>
		public Color HeaderBackColor
		{
			get
			{
				return bidsTable.arqw;
			}
			set
			{
				bidsTable.arqw = (asksTable.arqw = value);
			}
		}

		public Color GridLineColor
		{
			get
			{
				return bidsTable.arqu;
			}
			set
			{
				asksTable.arqu = value;
				bidsTable.arqu = value;
			}
		}

		public Color SelectionColor
		{
			get
			{
				return bidsTable.arqn;
			}
			set
			{
				asksTable.arqn = value;
				bidsTable.arqn = value;
			}
		}

		public Color ItemHighlightColor
		{
			get
			{
				return itemHighlightColor;
			}
			set
			{
				itemHighlightColor = value;
			}
		}

		/// <summary>
		/// Replaces every brush with a new SolidBrush made from the matching colour array entry;
		/// call it after changing layer colours.
		/// </summary>
		public void RebuildBrushes()
		{
			foreach (KeyValuePair<DepthSource, Color[]> item in backColors)
			{
				for (int i = 0; i < item.Value.Length; i++)
				{
					backBrushes[item.Key][i] = new SolidBrush(item.Value[i]);
				}
			}
			foreach (KeyValuePair<DepthSource, Color[]> item2 in foreColors)
			{
				for (int j = 0; j < item2.Value.Length; j++)
				{
					foreBrushes[item2.Key][j] = new SolidBrush(item2.Value[j]);
				}
			}
		}

		/// <summary>
		/// Layer colour properties change only the colour array; brushes follow only after
		/// RebuildBrushes.
		/// </summary>
		public Color BidBackColorLayer0
		{
			get
			{
				return backColors[DepthSource.Bids][0];
			}
			set
			{
				backColors[DepthSource.Bids][0] = value;
			}
		}

		public Color BidBackColorLayer1
		{
			get
			{
				return backColors[DepthSource.Bids][1];
			}
			set
			{
				backColors[DepthSource.Bids][1] = value;
			}
		}

		public Color BidBackColorLayer2
		{
			get
			{
				return backColors[DepthSource.Bids][2];
			}
			set
			{
				backColors[DepthSource.Bids][2] = value;
			}
		}

		public Color BidBackColorLayer3
		{
			get
			{
				return backColors[DepthSource.Bids][3];
			}
			set
			{
				backColors[DepthSource.Bids][3] = value;
			}
		}

		public Color BidBackColorLayer4
		{
			get
			{
				return backColors[DepthSource.Bids][4];
			}
			set
			{
				backColors[DepthSource.Bids][4] = value;
			}
		}

		public Color AskBackColorLayer0
		{
			get
			{
				return backColors[DepthSource.Offers][0];
			}
			set
			{
				backColors[DepthSource.Offers][0] = value;
			}
		}

		public Color AskBackColorLayer1
		{
			get
			{
				return backColors[DepthSource.Offers][1];
			}
			set
			{
				backColors[DepthSource.Offers][1] = value;
			}
		}

		public Color AskBackColorLayer2
		{
			get
			{
				return backColors[DepthSource.Offers][2];
			}
			set
			{
				backColors[DepthSource.Offers][2] = value;
			}
		}

		public Color AskBackColorLayer3
		{
			get
			{
				return backColors[DepthSource.Offers][3];
			}
			set
			{
				backColors[DepthSource.Offers][3] = value;
			}
		}

		public Color AskBackColorLayer4
		{
			get
			{
				return backColors[DepthSource.Offers][4];
			}
			set
			{
				backColors[DepthSource.Offers][4] = value;
			}
		}

		public Color BidForeColorLayer0
		{
			get
			{
				return foreColors[DepthSource.Bids][0];
			}
			set
			{
				foreColors[DepthSource.Bids][0] = value;
			}
		}

		public Color BidForeColorLayer1
		{
			get
			{
				return foreColors[DepthSource.Bids][1];
			}
			set
			{
				foreColors[DepthSource.Bids][1] = value;
			}
		}

		public Color BidForeColorLayer2
		{
			get
			{
				return foreColors[DepthSource.Bids][2];
			}
			set
			{
				foreColors[DepthSource.Bids][2] = value;
			}
		}

		public Color BidForeColorLayer3
		{
			get
			{
				return foreColors[DepthSource.Bids][3];
			}
			set
			{
				foreColors[DepthSource.Bids][3] = value;
			}
		}

		public Color BidForeColorLayer4
		{
			get
			{
				return foreColors[DepthSource.Bids][4];
			}
			set
			{
				foreColors[DepthSource.Bids][4] = value;
			}
		}

		public Color AskForeColorLayer0
		{
			get
			{
				return foreColors[DepthSource.Offers][0];
			}
			set
			{
				foreColors[DepthSource.Offers][0] = value;
			}
		}

		public Color AskForeColorLayer1
		{
			get
			{
				return foreColors[DepthSource.Offers][1];
			}
			set
			{
				foreColors[DepthSource.Offers][1] = value;
			}
		}

		public Color AskForeColorLayer2
		{
			get
			{
				return foreColors[DepthSource.Offers][2];
			}
			set
			{
				foreColors[DepthSource.Offers][2] = value;
			}
		}

		public Color AskForeColorLayer3
		{
			get
			{
				return foreColors[DepthSource.Offers][3];
			}
			set
			{
				foreColors[DepthSource.Offers][3] = value;
			}
		}

		public Color AskForeColorLayer4
		{
			get
			{
				return foreColors[DepthSource.Offers][4];
			}
			set
			{
				foreColors[DepthSource.Offers][4] = value;
			}
		}

		/// <summary>
		/// Keeps the brush Table_AfterCellPaint fills bars with in step with the colour.
		/// </summary>
		public Color SizeBarColor
		{
			get
			{
				return sizeBarColor;
			}
			set
			{
				sizeBarColor = value;
				sizeBarBrush = new SolidBrush(sizeBarColor);
			}
		}

		/// <summary>
		/// A real change clears both tables through rhl and marks a refresh; setting the current
		/// value does nothing.
		/// </summary>
		public __n0679e82e9194b00450d148d7 AggregationMode
		{
			get
			{
				return aggregationMode;
			}
			set
			{
				if (aggregationMode == value)
				{
					return;
				}
				aggregationMode = value;
				asksTable.rhl();
				bidsTable.rhl();
				RequestRefresh();
			}
		}

		/// <summary>
		/// True only when both the tradable id and the quote route id match the current instrument.
		/// </summary>
		private bool IsInstrumentQuote(QuoteMessage quoteMsg)
		{
			return instrument != null && quoteMsg.TradableId == instrument.TradableId && quoteMsg.QuoteRouteId == instrument.QuoteRouteId;
		}

		public bool IsRefreshPending
		{
			get
			{
				return refreshPending;
			}
		}

		/// <summary>
		/// Only marks a refresh, so table work waits for the timer; the top panel is updated at
		/// once through ahlt.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			RequestRefresh();
			topPanel?.ahlt();
		}

		/// <summary>
		/// Compares the time since lastRefreshTicks with refreshInterval, or with three times it
		/// when doubled, e.g. 3,000,000 ticks for the default. The current ticks are returned
		/// through now for the caller to store.
		/// </summary>
		public bool IsRefreshDue(bool doubled, out long now)
		{
			now = Utils.__ne8e2d81c671e0dc5c406f46d().Ticks;
			if (now - lastRefreshTicks > (doubled ? (refreshInterval * 3) : refreshInterval))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Updates the lot display of order entry, marks a refresh, and feeds the quote panel the
		/// last valid quote, day bar messages and the instrument prices message. Exceptions are
		/// swallowed.
		/// </summary>
		public void RefreshMarketInfo(bool showLots)
		{
			try
			{
				orderEntry?.UpdateLots(showLots);
				RequestRefresh();
				Quote1Message quote1Message = null;
				if (Instrument2 != null && quotePanel != null)
				{
					quote1Message = Instrument2.GetLastQuote(QuoteValid.Valid);
					quotePanel.newQuote(quote1Message);
					__nd8ad0a79a3c52edee9c50bab obj = ((Instrument2 != null && ((IDataCacheHolder)Instrument2).DataCache != null) ? ((__nd8ad0a79a3c52edee9c50bab)((IDataCacheHolder)Instrument2).DataCache.__n91045d7755a681ccdc29fd54()) : null);
					if (obj != null)
					{
						foreach (InstrumentDayBarMessage item in Instrument2.InstrumentDayInfo.__n42c9d915f41a52ab70f1361e())
						{
							quotePanel.newQuote(item);
						}
						InstrumentPricesMessage pricesMessage = obj.__n91a15a3864f5cfdfd1d9a206(Instrument2?.InstrumentDescription);
						if (pricesMessage != null)
						{
							quotePanel.newQuote(pricesMessage);
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Only sets the flag; the next timer tick runs RefreshOrders.
		/// </summary>
		public void RequestRefresh()
		{
			refreshPending = true;
		}

		public Type[] ExcludedDragTypes
		{
			get
			{
				return dragTypes;
			}
			set
			{
				dragTypes = value;
			}
		}

		/// <summary>
		/// Looks at the first dragged item only. An own order row in quick trading mode allows
		/// Move. A type listed in ExcludedDragTypes allows Copy, and any other type gives None. An
		/// empty array allows Copy, and a null dragTypes gives None.
		/// </summary>
		private void Table_DragEnter(object sender, DragEventArgs e)
		{
			object[] array = null;
			if (e.Data.GetDataPresent(typeof(object[])))
			{
				array = (object[])e.Data.GetData(typeof(object[]));
			}
			else if (e.Data.GetDataPresent(typeof(string)))
			{
				array = new object[1] { e.Data.GetData(typeof(string)) };
			}
			if (array != null && dragTypes != null)
			{
				foreach (object obj in array)
				{
					bool flag = true;
					if (obj is aej && ((aej)obj).oka != null && IsQuickTradingEnabled)
					{
						e.Effect = DragDropEffects.Move;
						return;
					}
					foreach (Type type in ExcludedDragTypes)
					{
						if (obj.GetType() == type)
						{
							flag = false;
						}
					}
					if (flag)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					e.Effect = DragDropEffects.Copy;
					return;
				}
				e.Effect = DragDropEffects.Copy;
				return;
			}
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// A string is checked before object[], the opposite order to Table_DragEnter.
		/// </summary>
		private void Table_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(string)))
			{
				object data = e.Data.GetData(typeof(string));
				if (data != null)
				{
					HandleDroppedItems(new object[1] { data }, sender);
				}
			}
			else if (e.Data.GetDataPresent(typeof(object[])))
			{
				object[] array = (object[])e.Data.GetData(typeof(object[]));
				if (array != null)
				{
					HandleDroppedItems(array, sender);
				}
			}
		}

		/// <summary>
		/// The first own order row found in quick trading mode is handled here: its orders, all or
		/// the first by ApplyToAllOrders, go to bs.bfi.ajqp with the price of the row under the
		/// cursor. Any other drop raises ItemsDropped with all items.
		/// </summary>
		protected void HandleDroppedItems(object[] args, object sender)
		{
			foreach (object obj in args)
			{
				if (obj is aej && ((aej)obj).oka != null && IsQuickTradingEnabled)
				{
					__n7ad501c1062c36908f8c1104 orderInfo = ((aej)obj).oka;
					List<BrokerModels.__n70c67ff3bedf9fe94a846535> list = new List<BrokerModels.__n70c67ff3bedf9fe94a846535>();
					if (ApplyToAllOrders)
					{
						for (int j = 0; j < orderInfo.__n02fa92ebfe2183ea42855929.Count; j++)
						{
							// An order is collected only while Utils.__nc4bee9020afee84b8e73763e
							// returns false.
							if (!Utils.__nc4bee9020afee84b8e73763e())
							{
								list.Add(orderInfo.__n02fa92ebfe2183ea42855929[j]);
							}
						}
					}
					else if (orderInfo.__n02fa92ebfe2183ea42855929.Count > 0 && !Utils.__nc4bee9020afee84b8e73763e())
					{
						list.Add(orderInfo.__n02fa92ebfe2183ea42855929[0]);
					}
					QuickTable table = (QuickTable)sender;
					Point point = table.PointToClient(Cursor.Position);
					// The drop target comes from the current cursor position, not from the drag
					// event's coordinates.
					SelectionState info = table.rjz(point);
					if (info.Column != -1)
					{
						aej target = (aej)table.arqf[info.Column].sbh;
						double num = 0.0;
						// The target row's quote price is preferred; an own order row offers its
						// order price.
						if (target.arjg != null)
						{
							num = target.arjg.Price;
						}
						else if (target.oka != null)
						{
							num = target.oka.__nd42d9b1a8b1e18db2aacfe34;
						}
						// A zero price, e.g. an empty row, sends nothing.
						if (num != 0.0)
						{
							bs.bfi.ajqp(new object[3] { list, num, null });
						}
					}
					// Returns after the first order item, so remaining items and ItemsDropped are
					// skipped.
					return;
				}
			}
			if (itemsDropped != null)
			{
				itemsDropped(args);
			}
		}

		public event PlacementInfo.__n77d972b3cf5234f82b0a67dd ItemsDropped
		{
			add
			{
				itemsDropped = (PlacementInfo.__n77d972b3cf5234f82b0a67dd)Delegate.Combine(itemsDropped, value);
			}
			remove
			{
				if (itemsDropped != null)
				{
					itemsDropped = (PlacementInfo.__n77d972b3cf5234f82b0a67dd)Delegate.Remove(itemsDropped, value);
				}
			}
		}

		/// <summary>
		/// Refreshes the top panel, quote panel and order entry; exceptions are swallowed.
		/// </summary>
		public void OnTick()
		{
			try
			{
				topPanel?.ahlt();
				if (quotePanel != null)
				{
					quotePanel.agsj();
				}
				if (orderEntry != null)
				{
					orderEntry.Tick();
				}
			}
			catch { }
		}

		/// <summary>
		/// Called on every fourth timer tick. Fades new-quote highlights when they are active, then
		/// calls rob on both tables and refreshes the quote and top panels.
		/// </summary>
		public void RefreshTables()
		{
			if (aggregationMode == __n0679e82e9194b00450d148d7.BySource && highlightNewQuotes)
			{
				FadeHighlights(bidsTable);
				FadeHighlights(asksTable);
			}
			if (asksTable != null)
			{
				asksTable.rob();
			}
			if (bidsTable != null)
			{
				bidsTable.rob();
			}
			if (quotePanel != null)
			{
				quotePanel.agsh();
			}
			topPanel?.ahlu();
		}

		/// <summary>
		/// Both tables are passed the same file name, asks first.
		/// </summary>
		public void ExportToFile(string fileName)
		{
			if (asksTable != null)
			{
				asksTable.rod(fileName);
			}
			if (bidsTable != null)
			{
				bidsTable.rod(fileName);
			}
		}

		/// <summary>
		/// Counts down each visible row's okl. A row at 0 gets its saved colours back and moves to
		/// -1, so a highlight set to 1 lasts one pass and is cleared on the next.
		/// </summary>
		private void FadeHighlights(QuickTable table)
		{
			if (table == null)
			{
				return;
			}
			try
			{
				for (int i = 0; i < table.arqf.Count; i++)
				{
					if (!table.arqf[i].saw)
					{
						continue;
					}
					aej item = table.arqf[i].sbh as aej;
					if (item == null)
					{
						return;
					}
					if (item.okl > 0)
					{
						item.okl--;
					}
					else if (item.okl == 0)
					{
						table.arqf[i].aruh = item.okn;
						table.arqf[i].arui = item.oko;
						item.okl = -1;
					}
				}
				table.rez();
			}
			catch { }
		}

		public string SelectedOrderPriceText
		{
			get
			{
				return selectedOrderPriceText;
			}
		}

		public double SelectedPrice
		{
			get
			{
				return selectedPrice;
			}
		}

		/// <summary>
		/// Without an instrument the price is printed with four decimals, e.g. the unselected -1
		/// shows as -1.0000.
		/// </summary>
		public string SelectedPriceFormatted
		{
			get
			{
				if (instrument == null)
				{
					return selectedPrice.ToString("f4");
				}
				return instrument.formatPrice(selectedPrice, true);
			}
		}

		/// <summary>
		/// Outside quick trading, selects the clicked row and stores its price and side. It sends
		/// that price and the row's cells to listeners through SymbolPriceClicked and may switch
		/// order entry to order type 10030.
		/// </summary>
		private void Table_CellMouseDoubleClick(QuickTable list, int columnIndex, int rowIndex)
		{
			if (orderEntry == null || rowIndex == -1 || IsQuickTradingEnabled)
			{
				return;
			}

			selectedRowIndex = rowIndex;
			GridRow row = list.arqf[rowIndex];
			// The row is passed to rmc even when it holds no quote; only quote rows go on to
			// update the selection.
			list.rmc(row);

			if (((aej)row.sbh).arjg == null)
			{
				return;
			}

			selectedTableSide = -1;

			if (list == bidsTable)
			{
				selectedTableSide = 1;
			}
			else if (list == asksTable)
			{
				selectedTableSide = 2;
			}
			// The price comes from the text of cell 1, and the selected text from cell 0.
			double num = Utils.__n64b759545542a991e13f3034(row.sbb[1, true].rpf.ToString());

			if (row != null)
			{
				selectedOrderPriceText = row.sbb[0, true].rpf.ToString();
				selectedPrice = num;
				RequestRefresh();
			}

			try
			{
				string text = ((instrument != null) ? instrument.FullName : null);
				QuoteEventArgs args = null;
				if (text != null)
				{
					// Cell 5 supplies both the size argument and MinPrice, cell 4 MaxPrice, and
					// column 6 the rpe of the row.
					args = new QuoteEventArgs(text, num, selectedOrderPriceText, Utils.__n64b759545542a991e13f3034(row.sbb[5, true].rpf.ToString()), row.sbb[6, true].rpe);
					args.MinPrice = Utils.__n64b759545542a991e13f3034(row.sbb[5, true].rpf.ToString());
					args.MaxPrice = Utils.__n64b759545542a991e13f3034(row.sbb[4, true].rpf.ToString());
					// The step is value 1 of the first row's item.
					args.Step = (double)list.arqf[0].sbh.getValue(1);
					args.Side = ((list == bidsTable) ? QuoteEventArgs.OrderSide.Bid : ((list == asksTable) ? QuoteEventArgs.OrderSide.Ask : QuoteEventArgs.OrderSide.None));
					// With unspread pricing, TakeProfit comes from the clicked row and StopLoss
					// from the first row, each 0.0 when that row has no quote.
					if (instrument.UseUnsprededPriceInMarketDepthOE)
					{
						aej current = row.sbh as aej;
						if (current != null)
						{
							args.TakeProfit = ((current.arjg != null) ? current.arjg.NonSpreadPrice : 0.0);
						}
						aej first = list.arqf[0].sbh as aej;
						if (first != null)
						{
							args.StopLoss = ((first.arjg != null) ? first.arjg.NonSpreadPrice : 0.0);
						}
					}
				}

				// Order entry switches to type 10030 only when the account, route and instrument
				// all allow it.
				if (this.CanPlaceLimitOrder())
				{
					orderEntry.absf(10030);
				}

				if (raiseClickEvents && args != null && this.SymbolPriceClicked != null)
				{
					this.SymbolPriceClicked(this, args);
				}
			}
			catch { }

			// Order entry is refreshed even when building the arguments failed.
			orderEntry.Refresh();
		}

		/// <summary>
		/// Needs an account and an instrument. The route is looked up by the instrument's
		/// RouteName, and both the route and the instrument must allow order type 10030.
		/// </summary>
		private bool CanPlaceLimitOrder()
		{
			if (SelectedAccount == null || Instrument2 == null)
			{
				return false;
			}
			Route route = ((IDataCacheHolder)Instrument2).DataCache.__nc000bd0fc2e43628722e75ed().__n3a3e7d6eda422efb6df80610(Instrument2.RouteName);
			return route != null && route.IsAllowableOrderType(10030) && Instrument2.IsAllowOrderType(10030);
		}

		/// <summary>
		/// Draws two things after a cell paints: the size bar in column 2 in SizeBars mode, and a
		/// focus frame in the header back colour around the columns focusFrameColumns lists for the
		/// focus state.
		/// </summary>
		private void Table_AfterCellPaint(Graphics gr, CellPaintEventArgs ev)
		{
			QuickTable table = ev.saj;
			if (colorMode == DepthColumn.SizeBars && ev.ColumnIndex == 2)
			{
				aej item = ev.sak as aej;
				if (item != null)
				{
					bool isAsks = table == asksTable;
					double maxSize = (isAsks ? askMaxSize : bidMaxSize);
					if (maxSize != 0.0 && ev.sai.rpg.Width != 0)
					{
						// Bar width is the row's arji over the side's maximum size, e.g. 50 of 200
						// in an 80 px cell gives 20 px.
						int width = (int)(item.arji / maxSize * ev.sai.rpg.Width);
						Rectangle rect;
						// With AlignColumnsRight, bid bars are anchored to the cell's right edge
						// and ask bars to its left edge.
						if (AlignColumnsRight && !isAsks)
						{
							rect = new Rectangle(ev.sai.rpg.X + (ev.sai.rpg.Width - width), ev.sai.rpg.Y, width, ev.sai.rpg.Height);
						}
						else
						{
							rect = new Rectangle(ev.sai.rpg.X, ev.sai.rpg.Y, width, ev.sai.rpg.Height);
						}
						gr.FillRectangle(sizeBarBrush, rect);
					}
				}
			}
			// The frame is drawn only outside quick trading, for a quote row whose index equals
			// the focus state's Column, and only when a header colour is set.
			if (!IsQuickTradingEnabled && table.rbk != null && ((aej)ev.sak).arjg != null && table.rbk.Column != -1 && table.rbk.Column == table.arqf.IndexOf(((OrderEntry.AlertRowBase)ev.sak).akvl) && table.rbk.Row != -1 && focusFrameColumns.ContainsKey(table.rbk.Row) && focusFrameColumns[table.rbk.Row].Contains(ev.ColumnIndex) && table.arqw != Color.Empty)
			{
				using (Pen pen = new Pen(table.arqw))
				{
					gr.DrawRectangle(pen, ev.sai.rpg.X + 1, ev.sai.rpg.Y + 1, ev.sai.rpg.Width - 2, ev.sai.rpg.Height - 2);
				}
			}
		}

		/// <summary>
		/// In quick trading mode, with a focused row, draws the buy and sell texts at the mouse
		/// point through bs.bfi.ajpi.
		/// </summary>
		private void Table_AfterPaint(Graphics graphics, QuickTable quickTable)
		{
			if (IsQuickTradingEnabled && !Utils.__nc4bee9020afee84b8e73763e() && quickTable.rbk != null)
			{
				if (quickTable.rbk.Column >= 0)
				{
					string text;
					string message;
					// Shift picks the stop texts when the instrument allows type 10073, and the
					// stop limit texts when Utils.__nd2ddbe100e51d5a646e15268 is set; otherwise
					// the limit texts are used.
					if (pressedKeys == Keys.Shift && Instrument2.IsAllowOrderType(10073))
					{
						if (Utils.__nd2ddbe100e51d5a646e15268)
						{
							text = buyStopLimitText;
							message = sellStopLimitText;
						}
						else
						{
							text = buyStopText;
							message = sellStopText;
						}
					}
					else
					{
						text = buyLimitText;
						message = sellLimitText;
					}
					bs.bfi.ajpi(graphics, text, message, mousePosition);
				}
			}
		}

		/// <summary>
		/// In quick trading mode the mouse point is tracked and the table calls rez on every move.
		/// Otherwise the point is reset to Empty and rez runs only on the move where it changes,
		/// which clears the drawn texts once.
		/// </summary>
		private void Table_MouseMove(object sender, MouseEventArgs e)
		{
			QuickTable table = sender as QuickTable;

			if (table == null || e.X < 0 || e.Y < 0)
			{
				return;
			}

			if (IsQuickTradingEnabled && !Utils.__nc4bee9020afee84b8e73763e())
			{
				mousePosition = e.Location;
				table.rez();
			}
			else
			{
				Point point = mousePosition;
				mousePosition = Point.Empty;
				if (point != mousePosition)
				{
					table.rez();
				}
			}
		}

		public void ForceResize()
		{
			OnResize(null);
		}

		/// <summary>
		/// The overlay is updated on every size change.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			depthOverlay.jfr();
		}

		/// <summary>
		/// lastHeight changes only while TableUpdated has subscribers.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (Height != lastHeight && this.TableUpdated != null)
			{
				lastHeight = Height;
			}
			base.OnResize(e);
		}

		/// <summary>
		/// Null on either side counts as different.
		/// </summary>
		private bool IsSameInstrument(BrokerModels.Instrument instr1, BrokerModels.Instrument instr2)
		{
			return instr1 != null && instr2 != null && instr1.InstrumentDescription == instr2.InstrumentDescription;
		}

		/// <summary>
		/// Returns true for every quote, so the validity checks in FillTable let every entry
		/// through.
		/// </summary>
		public bool IsValidQuote(Quote2Message quote)
		{
			return true;
		}

		/// <summary>
		/// Saves a Level2 element with the asks and bids table settings, the quote panel settings
		/// when it has them, and the asks table's alerts block. Errors are logged and the element
		/// built so far is returned.
		/// </summary>
		public virtual System.Xml.XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlElement2 = XmlDocumentFactory.__n2c350475f54e3dd4945a00f4.CreateElement("Level2");
				try
				{
					XmlElement xmlElement3 = XmlDocumentFactory.__n2c350475f54e3dd4945a00f4.CreateElement("Asks");
					xmlElement3.AppendChild(asksTable.arrq);
					xmlElement2.AppendChild(xmlElement3);
					XmlElement xmlElement4 = XmlDocumentFactory.__n2c350475f54e3dd4945a00f4.CreateElement("Bids");
					xmlElement4.AppendChild(bidsTable.arrq);
					xmlElement2.AppendChild(xmlElement4);
					if (quotePanel != null && quotePanel.atce != null)
					{
						XmlElement xmlElement7 = XmlDocumentFactory.__n2c350475f54e3dd4945a00f4.CreateElement("MDTopPanelSett");
						xmlElement7.AppendChild(quotePanel.atce);
						xmlElement2.AppendChild(xmlElement7);
					}
					// Only the asks table's alerts are saved; the setter loads the block into both
					// tables.
					xmlElement2.AppendChild(asksTable.qvw.__n5d237ed467a3722683c5514f(false));
				}
				catch (Exception ex)
				{
					Utils.__n93ab36ab64f21d2f8564a0ae(ex);
				}
				return xmlElement2;
			}
			// Applies the children of the element by name, with unknown names ignored; errors are
			// logged with the message text.
			set
			{
				try
				{
					for (int i = 0; i < value.ChildNodes.Count; i++)
					{
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "Asks")
						{
							// Only the first child of the Asks and Bids elements is used.
							asksTable.arrq = (value.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement;
						}
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "Bids")
						{
							bidsTable.arrq = (value.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement;
						}
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "MDTopPanelSett" && (value.ChildNodes[i] as XmlElement).ChildNodes.Count > 0 && quotePanel != null)
						{
							quotePanel.atce = (value.ChildNodes[i] as XmlElement).ChildNodes[0] as XmlElement;
						}
						// The one alerts block is loaded into both tables, and each table then
						// applies its own resulting value through rku.
						if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "Alerts")
						{
							XmlElement blockElement = value.ChildNodes[i] as XmlElement;
							asksTable.qvw.__nf9c500d62f1a022795203787(blockElement, false);
							asksTable.rku(asksTable.qvw.__n4d1e4f815965d6395d329e4a);
							bidsTable.qvw.__nf9c500d62f1a022795203787(blockElement, false);
							bidsTable.rku(bidsTable.qvw.__n4d1e4f815965d6395d329e4a);
						}
					}
				}
				catch (Exception ex)
				{
					Utils.__n93ab36ab64f21d2f8564a0ae("Level2Panel::XMLSettings::Set = " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Reloads the localized texts of both tables, the column 9 and 10 headers, the child
		/// panels and the six quick trading texts that Table_AfterPaint draws.
		/// </summary>
		public void Localize()
		{
			if (bidsTable != null)
			{
				bidsTable.Localize();
				if (instrument != null)
				{
					bidsTable.columns[9].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.value");
					bidsTable.columns[10].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.Total value");
				}
				bidsTable.rdr = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("FLev2Panel.FBidsGridQ.TableName");
			}
			if (asksTable != null)
			{
				asksTable.Localize();
				if (instrument != null)
				{
					asksTable.columns[9].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.value");
					asksTable.columns[10].rrf = instrument.Exp2 + " " + AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.level2.Total value");
				}
				asksTable.rdr = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("FLev2Panel.FAsksGridQ.TableName");
			}
			if (quotePanel != null)
			{
				quotePanel.agsf();
			}
			if (orderEntry != null)
			{
				orderEntry.Localize();
			}
			if (topPanel != null)
			{
				topPanel.Localize();
			}
			buyStopText = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("chart.quickTrading.Buy stop");
			buyStopLimitText = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("chart.quickTrading.Buy stop limit");
			sellStopText = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("chart.quickTrading.Sell stop");
			sellStopLimitText = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("chart.quickTrading.Sell stop limit");
			buyLimitText = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("chart.quickTrading.Buy limit");
			sellLimitText = AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("chart.quickTrading.Sell limit");
			depthOverlay?.Localize();
		}

		public bool ApplyToAllOrders
		{
			get
			{
				return applyToAllOrders;
			}
			set
			{
				applyToAllOrders = value;
			}
		}

		public bool StopOrderMode
		{
			get
			{
				return stopOrderMode;
			}
			set
			{
				stopOrderMode = value;
			}
		}

		/// <summary>
		/// Switches row focus handling on both tables. Several handlers read this flag at event
		/// time to choose between trading on a click and selecting a row.
		/// </summary>
		public bool IsQuickTradingEnabled
		{
			get
			{
				return quickTradingEnabled;
			}
			set
			{
				quickTradingEnabled = value;
				if (bidsTable != null)
				{
					bidsTable.arqe = (quickTradingEnabled ? GridFlags.RowSelectAndFocus : GridFlags.None);
				}
				if (asksTable != null)
				{
					asksTable.arqe = (quickTradingEnabled ? GridFlags.RowSelectAndFocus : GridFlags.None);
				}
			}
		}

		/// <summary>
		/// Sends an order of type 10030 at the ask spread price on side 10001 for the order entry
		/// quantity. Nothing is sent while the instrument has no last quote.
		/// </summary>
		public void SubmitAskSpreadOrder()
		{
			// When asmv is false the quantity is converted to lots, e.g. 500 with LotSize 100
			// becomes 5.
			double num = (double)orderEntry.asnc;
			if (!orderEntry.asmv)
			{
				num /= orderEntry.SelectedSymbol.LotSize;
			}

			double askSpread = 0.0;
			if (instrument.LastQuote != null)
			{
				askSpread = instrument.LastQuote.AskSpread(orderEntry.SelectedAccount, instrument);
				bs.bfi.ajqm(orderEntry.asmy, instrument, orderEntry.SelectedAccount, 10030, askSpread, 10001, num, orderEntry.Duration, orderEntry.asmy.__n912091ad95046f35ed079402(), 0.0, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, true);
			}
		}

		/// <summary>
		/// Same as SubmitAskSpreadOrder but at the bid spread price on side 10000.
		/// </summary>
		public void SubmitBidSpreadOrder()
		{
			double num = (double)orderEntry.asnc;
			if (!orderEntry.asmv)
			{
				num /= orderEntry.SelectedSymbol.LotSize;
			}

			double bidSpread = 0.0;
			if (instrument.LastQuote != null)
			{
				bidSpread = instrument.LastQuote.BidSpread(orderEntry.SelectedAccount, instrument);
				bs.bfi.ajqm(orderEntry.asmy, instrument, orderEntry.SelectedAccount, 10030, bidSpread, 10000, num, orderEntry.Duration, orderEntry.asmy.__n912091ad95046f35ed079402(), 0.0, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, true);
			}
		}

		/// <summary>
		/// Collects the id of each order and queues the cancel through ThreadPoolRunner; a null or
		/// empty list sends nothing.
		/// </summary>
		private void CancelOrders(List<BrokerModels.__n70c67ff3bedf9fe94a846535> ordersToCancel)
		{
			if (ordersToCancel == null || ordersToCancel.Count == 0)
			{
				return;
			}
			List<string> list = new List<string>();
			for (int i = 0; i < ordersToCancel.Count; i++)
			{
				list.Add(((BrokerModels.PositionRecord)ordersToCancel[i]).__n13220318b42ec0fe82c278b3());
			}
			if (ordersToCancel.Count > 0)
			{
				ThreadPoolRunner.__n23c5743e4865825a5b89fff5(new System.Threading.WaitCallback(CancelOrdersCallback), list);
			}
		}

		/// <summary>
		/// Cancels the listed ids through the instrument's data cache, marked as placed from depth;
		/// it does nothing once the instrument is cleared.
		/// </summary>
		private void CancelOrdersCallback(object obj)
		{
			if (obj is List<string> && instrument != null)
			{
				((IDataCacheHolder)instrument).DataCache.__nc1253be4f906b1c1dcf1b39d().__nd3a13c9308489ce717c7eac3((List<string>)obj, (BrokerResponses.__na6c6221bbf0714de57bcbf49)null, (List<AppPaths.__n1df441a8c9e1a2721c9ad1b8>)null, PlacementInfo.PlacedFrom.Depth);
			}
		}

		/// <summary>
		/// In quick trading mode, a click on an own order row cancels its orders, and a click on a
		/// quote row places an order at that row's price. The left button sends side 10000 and
		/// others 10001. A refresh is marked after every click that is not blocked by
		/// Utils.__nc4bee9020afee84b8e73763e.
		/// </summary>
		private void Table_MouseClick(object sender, MouseEventArgs e)
		{
			if (Utils.__nc4bee9020afee84b8e73763e())
			{
				return;
			}
			SelectionState info = ((QuickTable)sender).rjz(e.Location);
			if (info.Column != -1)
			{
				GridRow row = ((QuickTable)sender).arqf[info.Column];
				if (IsQuickTradingEnabled)
				{
					aej item = row.sbh as aej;
					if (item != null && item.oka != null && item.oka.__n02fa92ebfe2183ea42855929.Count > 0)
					{
						List<BrokerModels.__n70c67ff3bedf9fe94a846535> list = new List<BrokerModels.__n70c67ff3bedf9fe94a846535>();
						// ApplyToAllOrders cancels every order on the row; otherwise only the
						// first.
						if (ApplyToAllOrders)
						{
							list.AddRange(item.oka.__n02fa92ebfe2183ea42855929);
						}
						else
						{
							list.Add(item.oka.__n02fa92ebfe2183ea42855929[0]);
						}
						CancelOrders(list);
					}
					else if (item != null && item.arjg != null)
					{
						// stopOrderMode picks type 10073 over 10030, and with
						// Utils.__nd2ddbe100e51d5a646e15268 set it becomes 10033.
						int num = (stopOrderMode ? 10073 : 10030);
						int num2 = ((e.Button == MouseButtons.Left) ? 10000 : 10001);
						double num3 = (double)Instrument2.RoundPriceToNearestPointSize(item.arjg.Price);
						double num4 = 0.0;
						// For type 10033 the clicked price becomes num4 and the order price moves
						// by Utils.__ncdd7ff7546822bcfd0ff7f5e × PipsSize, up for side 10000 and
						// down otherwise.
						if (stopOrderMode && Utils.__nd2ddbe100e51d5a646e15268)
						{
							num = 10033;
							if (num2 == 10000)
							{
								num4 = num3;
								num3 += Utils.__ncdd7ff7546822bcfd0ff7f5e * (double)Instrument2.PipsSize;
							}
							else
							{
								num4 = num3;
								num3 -= Utils.__ncdd7ff7546822bcfd0ff7f5e * (double)Instrument2.PipsSize;
							}
						}
						// The quantity is converted to lots unless the terminal setting returns
						// true.
						double num5 = (double)orderEntry.asnc;
						if (!context.__n8bcef8ae2f3158f43c5dc967().__n24a4bac3e5833109bf1c328d())
						{
							num5 /= Instrument2.LotSize;
						}
						// The state of asmy is saved here and restored after placement, because
						// placement changes it to PlacedFrom.Depth.
						int savedState = orderEntry.asmy.__nb7290771fde1849cfcf7f1cd();
						// The order is sent only when this check for the selected account,
						// instrument and type passes.
						if (__n0ecdcda9d094fe2aa8539cb6.__ncf51b24f33e59345cfba412e(new List<Account>
						{
							orderEntry.SelectedAccount
						}, instrument, num, orderEntry.asmy.__n912091ad95046f35ed079402(), -1, false, true, true, false, false, false).__nf0b6a73b47f5c1f767a3aa9a)
						{
							orderEntry.asmy.__n176a9805dafd2fc29690db78(PlacementInfo.PlacedFrom.Depth);
							// Confirmation is asked only when both checks return false.
							bool confirm = !Utils.__n52cae77dba9786d7871c8834() && !__n3579a79ee02c1d2c46d7ae17.__n43859536c67e8225a1788bb1.__n0d4214357b76c296d381fc5a();
							bs.bfi.ajqm(orderEntry.asmy, instrument, orderEntry.SelectedAccount, num, num3, num2, num5, orderEntry.Duration, orderEntry.asmy.__n912091ad95046f35ed079402(), num4, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, confirm);
							orderEntry.asmy.__n9259f36caaf3bfef4ae4842f(savedState);
						}
					}
				}
			}
			RequestRefresh();
		}

		/// <summary>
		/// Quick trading cancels row selection so clicks trade instead of selecting.
		/// </summary>
		private void Table_BeforeSelect(object sender, CancelEventArgs e)
		{
			if (IsQuickTradingEnabled)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Prefers a container set through SetLevel2Container over a lookup by instrument and
		/// account. Returns false with both sides null when neither gives data.
		/// </summary>
		public bool TryGetLevel2Data(out __nb582ca5b82efa42c86ffdcac bids, out __nb582ca5b82efa42c86ffdcac asks)
		{
			bids = null;
			asks = null;
			BrokerModels.DepthData depthData = null;
			if (level2Container != null)
			{
				depthData = level2Container;
			}
			else if (instrument != null)
			{
				depthData = BrokerModels.__neeee9709e069638c7235ab75.__n3b660e8f9269442a85e655ef(instrument, SelectedAccount);
			}
			if (depthData != null)
			{
				bids = depthData.__nc83445f380a5bed2b888baa4;
				asks = depthData.__n22001a4d92e2674b662d5295;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the data cache's source list when it holds entries. Otherwise it gathers the
		/// non-empty Source values of bid and ask entries, each listed once, and returns an empty
		/// list when there is no depth.
		/// </summary>
		public List<string> GetDistinctSources()
		{
			List<string> list = new List<string>();

			__n0a145484a4807dfdbbda64bb.__n4c038f2bd0b918ca675e8c83 sourcesInfo = ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.DCache.__n7855ad2e0e49a93fa5d1dad5(Instrument2);

			if (sourcesInfo?.__ne98bc01216afe696476d8d7f() > 0)
			{
				return sourcesInfo.__n2c28951de7878fc909dd8d55();
			}
			if (TryGetLevel2Data(out var bids, out var asks))
			{
				List<__n8e1da73e97f00bfc2969e185> bidItems = bids.__n6c11b264507ec3da7fd0f7fb();
				List<__n8e1da73e97f00bfc2969e185> askItems = asks.__n6c11b264507ec3da7fd0f7fb();
				list = bidItems.Union(askItems).Where((__n8e1da73e97f00bfc2969e185 v) => !string.IsNullOrEmpty(v.__nea03cfd67acbab3fac158c8a.Source)).Select((__n8e1da73e97f00bfc2969e185 v) => v.__nea03cfd67acbab3fac158c8a.Source).Distinct().ToList();
			}
			return list;
		}

		/// <summary>
		/// From now on the panel adds and removes no instrument subscriptions, and TryGetLevel2Data
		/// reads the given container.
		/// </summary>
		public void SetLevel2Container(BrokerModels.DepthData l2Container)
		{
			ownsSubscription = false;
			level2Container = l2Container;
		}
	}
}
