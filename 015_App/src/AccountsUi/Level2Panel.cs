/*
 * Shows one instrument's market depth as two grids, bids on the left and asks to the right, with a
 * toolbar above, an order-entry strip and a status bar below. Quotes, order events and most
 * setters only set NeedsRedraw. A thread-pool timer ticking every 200 ms then rebuilds both grids
 * from the depth book through RedrawTables and BuildItems, and recalculates totals every fourth
 * tick. BuildItems merges the user's own limit and stop orders into each side, tracks cumulative
 * size and average price, and colours rows by highlighted price, market-maker key or the chosen
 * DepthMode. Row clicks select a price, raise SymbolPriceClick and place or cancel orders, while
 * scrolling and column changes are kept in step across both grids.
 */
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.gui.panel;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace AccountsUi
{
	/// <summary>
	/// Subscribed for Level2Quotes on the current instrument through SubscribeInstrument, so the
	/// instrument calls newQuote, which only marks the grids for the next timer-driven rebuild.
	/// </summary>
	public class Level2Panel : System.Windows.Forms.Panel, IQuoteListener, ILocalizable, IThemeAware, Theming.IContentControl
	{
		/// <summary>
		/// Five brushes per side, indexed by the 0 to 4 stack level that BuildItems computes.
		/// ThemeChanged fills them, and the Conditions mode and the fallback branch colour rows
		/// with them.
		/// </summary>
		private System.Collections.Generic.Dictionary<OrderSide, AppContext2.ColorBrush[]> backBrushes;
		private System.Collections.Generic.Dictionary<OrderSide, AppContext2.ColorBrush[]> foreBrushes;
		/// <summary>
		/// GDI brushes owned by this panel and used only by OnCellPaint. ThemeChanged disposes and
		/// recreates them, and Dispose frees them, unlike the shared ColorBrush values.
		/// </summary>
		private System.Drawing.SolidBrush rowBackBrush;
		private System.Drawing.SolidBrush sizeBarBrush;
		private System.Drawing.SolidBrush histogramForeBrush;
		/// <summary>
		/// Set by RaiseLastBidPrice when the instrument has no last quote yet. OnOrderEntryQuote
		/// clears it and retries on the next Quote1Message.
		/// </summary>
		private bool lastBidPricePending;
		private bool accountPanelVisible;
		private bool bottomBarVisible;
		private bool scrollBarVisible;
		/// <summary>
		/// Guards OnRefreshTimer, so a tick that fires while the previous one is still running
		/// returns at once.
		/// </summary>
		private bool timerBusy;
		/// <summary>
		/// The maximum last given to the scroller. It is -1 until the first SetScrollRange, which
		/// also keeps OnMouseWheel from scrolling before then.
		/// </summary>
		private int scrollMaximum;
		/// <summary>
		/// Counts timer ticks and is reset after the fourth, when RecalculateTotals runs.
		/// </summary>
		private int tickCounter;
		/// <summary>
		/// Server-time ticks of the last recorded order change for this instrument. OnOrderChanged
		/// writes it and IsRefreshDue reads it.
		/// </summary>
		private long lastOrderChangeTicks;
		/// <summary>
		/// Largest size on each side from the last Histogram build. OnCellPaint scales the size
		/// bars against it.
		/// </summary>
		private double bidMaxVolume;
		private double askMaxVolume;
		/// <summary>
		/// Newest quote timestamp seen on each side in the previous Raw time-ordered build; rows
		/// newer than it get the new-order highlight. MaxValue means nothing is highlighted.
		/// </summary>
		private System.DateTime lastBidTimestamp;
		private System.DateTime lastAskTimestamp;
		/// <summary>
		/// Passed to GetLevels and to the sort comparer. It is rebuilt from the route and the
		/// source mode each time Instrument2 is set.
		/// </summary>
		private CoreTypes.Level2ViewFlags viewFlags;
		private CoreTypes.Level2Mode displayMode;
		private Calendar.Instrument2 instrument;
		private CoreTypes.SymbolDescriptor symbolDescriptor;
		/// <summary>
		/// Thread-pool timer, so OnRefreshTimer and everything it calls, including RedrawTables,
		/// run off the UI thread.
		/// </summary>
		private System.Threading.Timer refreshTimer;
		/// <summary>
		/// One settings object shared by every row item that BuildItems creates. IsAggregated and
		/// DisplayPrecision read and write it directly.
		/// </summary>
		private QuickTableColumns.Level2ItemSettings itemSettings;
		private MarketDepthPanel parentPanel;
		private System.Windows.Forms.Panel tablesPanel;
		private AppContext2.VerticalScroller scrollBar;
		private QuickTableColumns.Level2Grid bidsTable;
		private QuickTableColumns.Level2Grid asksTable;
		private AppContext2.ColorBrush limitOrderBackBrush;
		private AppContext2.ColorBrush limitOrderForeBrush;
		private AppContext2.ColorBrush stopOrderBackBrush;
		private AppContext2.ColorBrush stopOrderForeBrush;
		private AppContext2.ColorBrush yellowBrush;
		private AppContext2.ColorBrush redBrush;
		private AppContext2.ColorBrush blackBrush;
		private AppContext2.ColorBrush darkBrush;
		private AppContext2.ColorBrush mostSaturatedAskForeBrush;
		private AppContext2.ColorBrush mostSaturatedAskBackBrush;
		private AppContext2.ColorBrush mostSaturatedBidForeBrush;
		private AppContext2.ColorBrush mostSaturatedBidBackBrush;
		private AppContext2.ColorBrush highlightNewOrderForeBrush;
		private AppContext2.ColorBrush highlightNewOrderBackBrush;
		private AppContext2.ColorBrush askBarBackBrush;
		private AppContext2.ColorBrush askBarForeBrush;
		private AppContext2.ColorBrush bidBarBackBrush;
		private AppContext2.ColorBrush bidBarForeBrush;
		private string guid;
		private string selectedSymbolName;
		private bool useTimeOrdering;
		private bool raiseClickEvents;
		private bool showOwnOrders;
		private bool isUpdatesPaused;
		private bool needsRedraw;
		private bool useStopOrderType;
		/// <summary>
		/// Lot multiple used as the top of the size range in FixedScale mode. With the default 200
		/// and a lot size of 100, the range tops out at 20000.
		/// </summary>
		private double fixedVolumeScale;
		/// <summary>
		/// -1 means no price has been clicked. SetInstrument resets it to this value.
		/// </summary>
		private double selectedPrice;
		/// <summary>
		/// Prices whose rows are painted yellow on black in BuildItems. FindPriceLevel matches them
		/// within a 1e-9 tolerance.
		/// </summary>
		private System.Collections.Generic.List<double> priceLevels;
		/// <summary>
		/// Market-maker keys whose rows are painted red, unless the row's price is already
		/// highlighted.
		/// </summary>
		private System.Collections.Generic.List<string> marketMakerKeys;
		private ColoringMethod depthMode;
		private OrderEntry.MdTopPanel topPanel;
		private OrderEntry2.MarketDepthOrderEntry orderEntry;
		private Trading.PositionInfo.StatusBarControl statusBar;
		/// <summary>
		/// Exact runtime types that OnTableDragEnter accepts. While it is null, every drag is
		/// refused.
		/// </summary>
		private System.Type[] acceptedDropTypes;
		/// <summary>
		/// Backing delegate of SymbolPriceClick. HandlePriceClick and RaiseLastBidPrice both invoke
		/// it.
		/// </summary>
		private System.EventHandler OnClickSymbolPrice;
		private Localization.DragDropSupport.DropHandler DropOperation;

		/// <summary>
		/// Occurs when a price in the tables has been clicked
		/// </summary>
		public event System.EventHandler SymbolPriceClick
		{
			// Lock-free add: it combines the handler with the current delegate and swaps the
			// result in only if no other thread changed the field in between, retrying otherwise.
			add
			{
				System.EventHandler eventHandler = this.OnClickSymbolPrice;
				while (true)
				{
					System.EventHandler eventHandler2 = eventHandler;
					System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref this.OnClickSymbolPrice, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2) break;
				}
			}
			// The same compare-and-swap loop as add, removing the handler instead.
			remove
			{
				System.EventHandler eventHandler = this.OnClickSymbolPrice;
				while (true)
				{
					System.EventHandler eventHandler2 = eventHandler;
					System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref this.OnClickSymbolPrice, value2, eventHandler2);
					if ((object)eventHandler == eventHandler2) break;
				}
			}
		}
		
		/// <summary>
		/// Forwards the subscription to both grids, so one handler receives the event from either
		/// side.
		/// </summary>
		public event System.EventHandler ActiveAreaChanged
		{
			add
			{
				this.asksTable.ActiveAreaChanged += value;
				this.bidsTable.ActiveAreaChanged += value;
			}
			remove
			{
				this.asksTable.ActiveAreaChanged -= value;
				this.bidsTable.ActiveAreaChanged -= value;
			}
		}
		
		/// <summary>
		/// Like ActiveAreaChanged, the handler is attached to both grids.
		/// </summary>
		public event System.EventHandler ActiveRowUpdated
		{
			add
			{
				this.asksTable.ActiveRowUpdated += value;
				this.bidsTable.ActiveRowUpdated += value;
			}
			remove
			{
				this.asksTable.ActiveRowUpdated -= value;
				this.bidsTable.ActiveRowUpdated -= value;
			}
		}
		
		/// <summary>
		/// Raised by HandleDrop with all dropped objects when none of them is a quote row carrying
		/// an order stack. It uses the same compare-and-swap accessors as SymbolPriceClick.
		/// </summary>
		public event Localization.DragDropSupport.DropHandler DropRequested
		{
			add
			{
				Localization.DragDropSupport.DropHandler handler = this.DropOperation;
				while (true)
				{
					Localization.DragDropSupport.DropHandler handler2 = handler;
					Localization.DragDropSupport.DropHandler value2 = (Localization.DragDropSupport.DropHandler)System.Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.DropOperation, value2, handler2);
					if ((object)handler == handler2) break;
				}
			}
			remove
			{
				Localization.DragDropSupport.DropHandler handler = this.DropOperation;
				while (true)
				{
					Localization.DragDropSupport.DropHandler handler2 = handler;
					Localization.DragDropSupport.DropHandler value2 = (Localization.DragDropSupport.DropHandler)System.Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.DropOperation, value2, handler2);
					if ((object)handler == handler2) break;
				}
			}
		}
		
		/// <summary>
		/// The limit and stop brush pairs colour the own-order rows that BuildItems adds, chosen by
		/// the stack's IsLimit flag.
		/// </summary>
		public AppContext2.ColorBrush LimitOrderBackBrush
		{
			get
			{
				return this.limitOrderBackBrush;
			}
			set
			{
				this.limitOrderBackBrush = value;
			}
		}
		
		public AppContext2.ColorBrush LimitOrderForeBrush
		{
			get
			{
				return this.limitOrderForeBrush;
			}
			set
			{
				this.limitOrderForeBrush = value;
			}
		}
		
		public AppContext2.ColorBrush StopOrderBackBrush
		{
			get
			{
				return this.stopOrderBackBrush;
			}
			set
			{
				this.stopOrderBackBrush = value;
			}
		}
		
		public AppContext2.ColorBrush StopOrderForeBrush
		{
			get
			{
				return this.stopOrderForeBrush;
			}
			set
			{
				this.stopOrderForeBrush = value;
			}
		}
		
		/// <summary>
		/// Yellow pairs with Black for highlighted price levels, and Red pairs with DarkBrush for
		/// market-maker keys. ApplyDefaultTableParameters resets all four.
		/// </summary>
		public AppContext2.ColorBrush YellowBrush
		{
			get
			{
				return this.yellowBrush;
			}
			set
			{
				this.yellowBrush = value;
			}
		}
		
		public AppContext2.ColorBrush RedBrush
		{
			get
			{
				return this.redBrush;
			}
			set
			{
				this.redBrush = value;
			}
		}
		
		public AppContext2.ColorBrush BlackBrush
		{
			get
			{
				return this.blackBrush;
			}
			set
			{
				this.blackBrush = value;
			}
		}
		
		/// <summary>
		/// Highlight fore color
		/// </summary>
		public AppContext2.ColorBrush DarkBrush
		{
			get
			{
				return this.darkBrush;
			}
			set
			{
				this.darkBrush = value;
			}
		}
		
		/// <summary>
		/// Reads the bids grid only but writes both, so the two grids carry the same value.
		/// </summary>
		public System.Drawing.Color FocusedItemColor
		{
			get
			{
				return this.bidsTable.FocusedItemColor;
			}
			set
			{
				this.bidsTable.FocusedItemColor = (this.asksTable.FocusedItemColor = value);
			}
		}
		
		/// <summary>
		/// Both grids are set together; the getter reports the bids grid.
		/// </summary>
		public System.Drawing.Color HighlightColor
		{
			get
			{
				return this.bidsTable.HighlightColor;
			}
			set
			{
				this.asksTable.HighlightColor = value;
				this.bidsTable.HighlightColor = value;
			}
		}
		
		/// <summary>
		/// Back color
		/// </summary>
		public System.Drawing.Color TableBackColor
		{
			// Both grids are set together; the getter reports the bids grid. ThemeChanged sets it
			// from the palette.
			get
			{
				return this.bidsTable.BackColor;
			}
			set
			{
				this.asksTable.BackColor = value;
				this.bidsTable.BackColor = value;
			}
		}
		
		/// <summary>
		/// Layer 0 Bids back color
		/// </summary>
		public AppContext2.ColorBrush BidLayer0BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Bid][0];
			}
			set
			{
				this.backBrushes[OrderSide.Bid][0] = value;
			}
		}
		
		/// <summary>
		/// Layer 1 Bids back color
		/// </summary>
		public AppContext2.ColorBrush BidLayer1BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Bid][1];
			}
			set
			{
				this.backBrushes[OrderSide.Bid][1] = value;
			}
		}
		
		/// <summary>
		/// Layer 2 Bids back color
		/// </summary>
		public AppContext2.ColorBrush BidLayer2BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Bid][2];
			}
			set
			{
				this.backBrushes[OrderSide.Bid][2] = value;
			}
		}
		
		/// <summary>
		/// Layer 3 Bids back color
		/// </summary>
		public AppContext2.ColorBrush BidLayer3BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Bid][3];
			}
			set
			{
				this.backBrushes[OrderSide.Bid][3] = value;
			}
		}
		
		/// <summary>
		/// Layer 4 Bids back color
		/// </summary>
		public AppContext2.ColorBrush BidLayer4BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Bid][4];
			}
			set
			{
				this.backBrushes[OrderSide.Bid][4] = value;
			}
		}
		
		/// <summary>
		/// Layer 0 Asks back color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer0BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Ask][0];
			}
			set
			{
				this.backBrushes[OrderSide.Ask][0] = value;
			}
		}
		
		/// <summary>
		/// Layer 1 Asks back color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer1BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Ask][1];
			}
			set
			{
				this.backBrushes[OrderSide.Ask][1] = value;
			}
		}
		
		/// <summary>
		/// Layer 2 Asks back color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer2BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Ask][2];
			}
			set
			{
				this.backBrushes[OrderSide.Ask][2] = value;
			}
		}
		
		/// <summary>
		/// Layer 3 Asks back color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer3BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Ask][3];
			}
			set
			{
				this.backBrushes[OrderSide.Ask][3] = value;
			}
		}
		
		/// <summary>
		/// Layer 4 Asks back color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer4BackBrush
		{
			get
			{
				return this.backBrushes[OrderSide.Ask][4];
			}
			set
			{
				this.backBrushes[OrderSide.Ask][4] = value;
			}
		}
		
		/// <summary>
		/// Layer 0 Bids fore color
		/// </summary>
		public AppContext2.ColorBrush BidLayer0ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Bid][0];
			}
			set
			{
				this.foreBrushes[OrderSide.Bid][0] = value;
			}
		}
		
		/// <summary>
		/// Layer 1 Bids fore color
		/// </summary>
		public AppContext2.ColorBrush BidLayer1ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Bid][1];
			}
			set
			{
				this.foreBrushes[OrderSide.Bid][1] = value;
			}
		}
		
		/// <summary>
		/// Layer 2 Bids fore color
		/// </summary>
		public AppContext2.ColorBrush BidLayer2ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Bid][2];
			}
			set
			{
				this.foreBrushes[OrderSide.Bid][2] = value;
			}
		}
		
		/// <summary>
		/// Layer 3 Bids fore color
		/// </summary>
		public AppContext2.ColorBrush BidLayer3ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Bid][3];
			}
			set
			{
				this.foreBrushes[OrderSide.Bid][3] = value;
			}
		}
		
		/// <summary>
		/// Layer 4 Bids fore color
		/// </summary>
		public AppContext2.ColorBrush BidLayer4ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Bid][4];
			}
			set
			{
				this.foreBrushes[OrderSide.Bid][4] = value;
			}
		}
		
		/// <summary>
		/// Layer 0 Asks fore color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer0ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Ask][0];
			}
			set
			{
				this.foreBrushes[OrderSide.Ask][0] = value;
			}
		}
		
		/// <summary>
		/// Layer 1 Asks fore color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer1ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Ask][1];
			}
			set
			{
				this.foreBrushes[OrderSide.Ask][1] = value;
			}
		}
		
		/// <summary>
		/// Layer 2 Asks fore color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer2ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Ask][2];
			}
			set
			{
				this.foreBrushes[OrderSide.Ask][2] = value;
			}
		}
		
		/// <summary>
		/// Layer 3 Asks fore color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer3ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Ask][3];
			}
			set
			{
				this.foreBrushes[OrderSide.Ask][3] = value;
			}
		}
		
		/// <summary>
		/// Layer 4 Asks fore color
		/// </summary>
		public AppContext2.ColorBrush OfferLayer4ForeBrush
		{
			get
			{
				return this.foreBrushes[OrderSide.Ask][4];
			}
			set
			{
				this.foreBrushes[OrderSide.Ask][4] = value;
			}
		}
		
		/// <summary>
		/// Standard, FixedScale and TimeBased colouring shade these back colours by alpha and use
		/// the fore brushes as they are.
		/// </summary>
		public AppContext2.ColorBrush MostSaturatedAskForeBrush
		{
			get
			{
				return this.mostSaturatedAskForeBrush;
			}
			set
			{
				this.mostSaturatedAskForeBrush = value;
			}
		}
		
		public AppContext2.ColorBrush MostSaturatedAskBackBrush
		{
			get
			{
				return this.mostSaturatedAskBackBrush;
			}
			set
			{
				this.mostSaturatedAskBackBrush = value;
			}
		}
		
		public AppContext2.ColorBrush MostSaturatedBidForeBrush
		{
			get
			{
				return this.mostSaturatedBidForeBrush;
			}
			set
			{
				this.mostSaturatedBidForeBrush = value;
			}
		}
		
		public AppContext2.ColorBrush MostSaturatedBidBackBrush
		{
			get
			{
				return this.mostSaturatedBidBackBrush;
			}
			set
			{
				this.mostSaturatedBidBackBrush = value;
			}
		}
		
		/// <summary>
		/// Applied through SetHighlight to rows that are newer than the previous build in Raw
		/// time-ordered mode.
		/// </summary>
		public AppContext2.ColorBrush HighlightNewOrderForeBrush
		{
			get
			{
				return this.highlightNewOrderForeBrush;
			}
			set
			{
				this.highlightNewOrderForeBrush = value;
			}
		}
		
		public AppContext2.ColorBrush HighlightNewOrderBackBrush
		{
			get
			{
				return this.highlightNewOrderBackBrush;
			}
			set
			{
				this.highlightNewOrderBackBrush = value;
			}
		}
		
		/// <summary>
		/// Flat brushes for Histogram rows. ThemeChanged sets them to the most-saturated colours of
		/// each side.
		/// </summary>
		public AppContext2.ColorBrush AskBarBackBrush
		{
			get
			{
				return this.askBarBackBrush;
			}
			set
			{
				this.askBarBackBrush = value;
			}
		}
		
		public AppContext2.ColorBrush AskBarForeBrush
		{
			get
			{
				return this.askBarForeBrush;
			}
			set
			{
				this.askBarForeBrush = value;
			}
		}
		
		public AppContext2.ColorBrush BidBarBackBrush
		{
			get
			{
				return this.bidBarBackBrush;
			}
			set
			{
				this.bidBarBackBrush = value;
			}
		}
		
		public AppContext2.ColorBrush BidBarForeBrush
		{
			get
			{
				return this.bidBarForeBrush;
			}
			set
			{
				this.bidBarForeBrush = value;
			}
		}
		
		/// <summary>
		/// Level2 panel GUID
		/// </summary>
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
		/// Market maker of the last clicked quote row. SetInstrument resets it to an empty string.
		/// </summary>
		public string SelectedSymbolName
		{
			get
			{
				return this.selectedSymbolName;
			}
			private set
			{
				this.selectedSymbolName = value;
			}
		}
		
		/// <summary>
		/// Works only together with Raw display mode: it turns on timestamp scanning and the
		/// new-row highlight in BuildItems.
		/// </summary>
		public bool UseTimeOrdering
		{
			get
			{
				return this.useTimeOrdering;
			}
			set
			{
				this.useTimeOrdering = value;
			}
		}
		
		/// <summary>
		/// Only the asks grid stores this flag, but OnCellPaint reads it to anchor the size bars to
		/// the right edge in the bids grid.
		/// </summary>
		public bool RightToLeftBars
		{
			get
			{
				return this.asksTable.RightToLeftBars;
			}
			set
			{
				this.asksTable.RightToLeftBars = value;
			}
		}
		
		/// <summary>
		/// Stored in the item settings shared by all rows, so a change shows after the next
		/// rebuild.
		/// </summary>
		public bool IsAggregated
		{
			get
			{
				return this.itemSettings.Aggregated;
			}
			set
			{
				this.itemSettings.Aggregated = value;
			}
		}
		
		/// <summary>
		/// When false, clicks still select a price and may place orders, but SymbolPriceClick is
		/// not raised from HandlePriceClick.
		/// </summary>
		public bool RaiseClickEvents
		{
			get
			{
				return this.raiseClickEvents;
			}
			set
			{
				this.raiseClickEvents = value;
			}
		}
		
		/// <summary>
		/// The value is kept even before the status bar exists and is applied to it whenever the
		/// bar is present.
		/// </summary>
		public bool BottomBarVisible
		{
			get
			{
				return this.bottomBarVisible;
			}
			set
			{
				this.bottomBarVisible = value;
				if (this.statusBar != null)
				{
					this.statusBar.Visible = this.bottomBarVisible;
				}
			}
		}
		
		/// <summary>
		/// After showing or hiding the order-entry strip, it asks the top panel to update its
		/// toolbar icons.
		/// </summary>
		public bool AccountPanelVisible
		{
			get
			{
				return this.accountPanelVisible;
			}
			set
			{
				this.accountPanelVisible = value;
				if (this.orderEntry != null)
				{
					this.orderEntry.Visible = this.accountPanelVisible;
				}
				if (this.topPanel != null)
				{
					this.topPanel.UpdateToolbarIcons();
				}
			}
		}
		
		/// <summary>
		/// When false, BuildItems adds no own-order rows, and SetAccount no longer flags a redraw.
		/// </summary>
		public bool ShowOwnOrders
		{
			get
			{
				return this.showOwnOrders;
			}
			set
			{
				this.showOwnOrders = value;
			}
		}
		
		/// <summary>
		/// Click on table row to place order
		/// </summary>
		public bool TradingEnabled
		{
			// Read from the bids grid and written to both. OnTableMouseClick, HandleDrop and
			// OnTableDragEnter all check it before trading.
			get
			{
				return this.bidsTable.TradingEnabled;
			}
			set
			{
				this.bidsTable.TradingEnabled = value;
				this.asksTable.TradingEnabled = value;
			}
		}
		
		/// <summary>
		/// While true, RedrawTables skips drawing and leaves NeedsRedraw set.
		/// </summary>
		public bool IsUpdatesPaused
		{
			get
			{
				return this.isUpdatesPaused;
			}
			set
			{
				this.isUpdatesPaused = value;
			}
		}
		
		/// <summary>
		/// Set by quotes, order events and many setters. OnRefreshTimer clears it and redraws on
		/// its next tick.
		/// </summary>
		public bool NeedsRedraw
		{
			get
			{
				return this.needsRedraw;
			}
			set
			{
				this.needsRedraw = value;
			}
		}
		
		/// <summary>
		/// Makes row clicks in HandleTradeClick use order type 10073, or 10033 when
		/// Utils.UseStopLimitOrders is also set.
		/// </summary>
		public bool UseStopOrderType
		{
			get
			{
				return this.useStopOrderType;
			}
			set
			{
				this.useStopOrderType = value;
			}
		}
		
		/// <summary>
		/// Stored in the shared item settings, so every row item uses it after the next rebuild.
		/// </summary>
		public int DisplayPrecision
		{
			get
			{
				return this.itemSettings.Precision;
			}
			set
			{
				this.itemSettings.Precision = value;
			}
		}
		
		public double FixedVolumeScale
		{
			get
			{
				return this.fixedVolumeScale;
			}
			set
			{
				this.fixedVolumeScale = value;
			}
		}
		
		/// <summary>
		/// Clicked price
		/// </summary>
		public double SelectedPrice
		{
			get
			{
				return this.selectedPrice;
			}
			private set
			{
				this.selectedPrice = value;
			}
		}
		
		/// <summary>
		/// The list itself is exposed, so callers can change it directly; AddPriceLevel and
		/// RemovePriceLevel keep it free of near-duplicates.
		/// </summary>
		public System.Collections.Generic.List<double> PriceLevels
		{
			get
			{
				return this.priceLevels;
			}
			private set
			{
				this.priceLevels = value;
			}
		}
		
		public System.Collections.Generic.List<string> MarketMakerKeys
		{
			get
			{
				return this.marketMakerKeys;
			}
			private set
			{
				this.marketMakerKeys = value;
			}
		}
		
		public QuickTables.GridSizeMode GridLayoutMode
		{
			get
			{
				return this.bidsTable.GridLayoutMode;
			}
			set
			{
				this.bidsTable.GridLayoutMode = (this.asksTable.GridLayoutMode = value);
			}
		}
		
		/// <summary>
		/// Changing it does not flag a redraw, so the new colouring appears after the next event
		/// that sets NeedsRedraw.
		/// </summary>
		public ColoringMethod DepthMode
		{
			get
			{
				return this.depthMode;
			}
			set
			{
				this.depthMode = value;
			}
		}
		
		public CoreTypes.Level2Mode DisplayMode
		{
			get
			{
				return this.displayMode;
			}
			set
			{
				// An equal value returns early. Otherwise both grids are emptied, so rows built
				// under the old mode disappear until the next tick rebuilds them.
				if (this.displayMode == value)
				{
					return;
				}
				this.displayMode = value;
				this.asksTable.ClearItems();
				this.bidsTable.ClearItems();
				this.NeedsRedraw = true;
			}
		}
		
		/// <summary>
		/// Instrument subscribed to show quotes and leve2
		/// </summary>
		public Calendar.Instrument2 Instrument2
		{
			get
			{
				return this.instrument;
			}
			set
			{
				// The old instrument is unsubscribed before the field changes; then flags and
				// grids reset, and the new instrument is stored, described, handed to the status
				// bar and subscribed. Errors are logged, and any steps that already ran stay
				// applied.
				try
				{
					this.UnsubscribeInstrument(this.instrument);
					// Flags are rebuilt from nothing: Sorted when the route reports sorted market
					// data, and both source flags in separated-source mode.
					this.viewFlags = default(CoreTypes.Level2ViewFlags);
					Route route = (value == null) ? null : ((Calendar.InstrumentBase)value).DataCache.GetRoutes().GetRoute(value.RouteId);
					if (route != null && route.SortedMD.HasValue && route.SortedMD.Value)
					{
						this.viewFlags |= CoreTypes.Level2ViewFlags.Sorted;
					}
					if (Route.IsSeparatedSourceMode(value))
					{
						this.viewFlags |= CoreTypes.Level2ViewFlags.SeparatedSources;
						this.viewFlags |= CoreTypes.Level2ViewFlags.ShowSources;
					}
					// Null-safe, because the constructor assigns Instrument2 before it creates the
					// grids.
					this.ClearTables();
					this.instrument = value;
					this.symbolDescriptor = ((this.instrument == null) ? null : AppContext2.AppContext.CurrentUser().Connection.DCache.GetSymbolDescriptor(this.instrument.Exp2));
					this.statusBar.Instrument = this.instrument;
					this.SubscribeInstrument(this.instrument);
					// Stop orders are allowed on the grids when the instrument allows 10073, the
					// order type HandleTradeClick uses when UseStopOrderType is set.
					bool flag6 = (this.instrument != null) && this.instrument.IsAllowOrderType(10073);
					if (this.bidsTable != null)
					{
						this.bidsTable.StopOrdersAllowed = flag6;
					}
					if (this.asksTable != null)
					{
						this.asksTable.StopOrdersAllowed = flag6;
					}
					this.NeedsRedraw = true;
					this.UpdateTableTitles();
				}
				catch (System.Exception ex)
				{
					Utils.Log(ex, "Level2Panel::Instrument(set)");
				}
			}
		}
		
		/// <summary>
		/// Account using for trading in scalper
		/// </summary>
		public Account CurrentAccount
		{
			// Null until the order-entry strip exists. TryGetLevel2, GroupOrders and
			// IsClickOrderTypeAllowed all take this account.
			get
			{
				return ((this.orderEntry == null) ? null : this.orderEntry.GetSelectedAccount());
			}
		}
		
		public Grid.AccountToolStrip HeaderStyle
		{
			get
			{
				return this.bidsTable.HeaderStyle;
			}
			set
			{
				this.bidsTable.HeaderStyle = (this.asksTable.HeaderStyle = value);
			}
		}
		
		/// <summary>
		/// Acceptable classes to drop events
		/// </summary>
		public System.Type[] AcceptedDropTypes
		{
			get
			{
				return this.acceptedDropTypes;
			}
			set
			{
				this.acceptedDropTypes = value;
			}
		}
		
		/// <summary>
		/// Level2 panel with instrument set
		/// </summary>
		public Level2Panel(Calendar.Instrument2 instr, MarketDepthPanel parent)
		{
			// Each side gets five empty brush slots. ThemeChanged fills them near the end of the
			// constructor, and the layer properties return null before that.
			this.backBrushes = new System.Collections.Generic.Dictionary<OrderSide, AppContext2.ColorBrush[]>
			{
				{
					OrderSide.Bid,
					new AppContext2.ColorBrush[5]
				},
				{
					OrderSide.Ask,
					new AppContext2.ColorBrush[5]
				}
			};
			this.foreBrushes = new System.Collections.Generic.Dictionary<OrderSide, AppContext2.ColorBrush[]>
			{
				{
					OrderSide.Bid,
					new AppContext2.ColorBrush[5]
				},
				{
					OrderSide.Ask,
					new AppContext2.ColorBrush[5]
				}
			};
			this.accountPanelVisible = true;
			this.bottomBarVisible = true;
			this.scrollMaximum = -1;
			// MaxValue, so the first time-ordered build highlights nothing.
			this.lastBidTimestamp = System.DateTime.MaxValue;
			this.lastAskTimestamp = System.DateTime.MaxValue;
			this.itemSettings = new QuickTableColumns.Level2ItemSettings();
			this.selectedSymbolName = string.Empty;
			this.raiseClickEvents = true;
			this.showOwnOrders = true;
			this.fixedVolumeScale = 200.0;
			this.selectedPrice = -1.0;
			this.priceLevels = new System.Collections.Generic.List<double>();
			this.marketMakerKeys = new System.Collections.Generic.List<string>();
			this.depthMode = ColoringMethod.Histogram;
			this.Guid = Theming.IdGenerator.NewId();
			// An outer fill panel holds the grid area and a 27-pixel status bar docked at its
			// bottom. The toolbar and the order-entry strip are added directly to this control
			// later.
			System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
			panel.Dock = System.Windows.Forms.DockStyle.Fill;
			panel.TabStop = false;
			this.Controls.Add(panel);
			this.tablesPanel = new System.Windows.Forms.Panel();
			this.tablesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tablesPanel.Resize += this.OnTablesResize;
			this.tablesPanel.TabStop = false;
			panel.Controls.Add(this.tablesPanel);
			this.statusBar = new Trading.PositionInfo.StatusBarControl(null);
			this.statusBar.Size = new System.Drawing.Size(base.Width, 27);
			this.statusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			panel.Controls.Add(this.statusBar);
			// Assigned before the grids exist, which is why the setter, ClearTables and
			// UpdateTableTitles check the grids for null. The status bar already exists here
			// because the setter uses it unconditionally.
			this.Instrument2 = instr;
			this.parentPanel = parent;
			this.bidsTable = this.CreateTable();
			// Initial width only; OnTablesResize keeps it at half of the grid area.
			this.bidsTable.Width = 100;
			this.bidsTable.Dock = System.Windows.Forms.DockStyle.Left;
			this.bidsTable.AllowDrop = true;
			this.bidsTable.Name = "FBidsGridQ";
			this.bidsTable.DragDrop += this.OnTableDragDrop;
			this.bidsTable.DragEnter += this.OnTableDragEnter;
			this.bidsTable.TabStop = false;
			this.asksTable = this.CreateTable();
			this.asksTable.AllowDrop = true;
			this.asksTable.Name = "AsksControl";
			this.asksTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.asksTable.DragDrop += this.OnTableDragDrop;
			this.asksTable.DragEnter += this.OnTableDragEnter;
			this.asksTable.TabStop = false;
			this.scrollBar = new AppContext2.VerticalScroller();
			this.scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.scrollBar.AddValueChangedHandler(new System.EventHandler(this.OnScrollBarValueChanged));
			this.scrollBar.SetSmallChange(1);
			this.scrollBar.SetLargeChange(1);
			this.scrollBar.VisibleChanged += this.OnScrollBarVisibleChanged;
			this.scrollBar.Visible = false;
			this.scrollBar.TabStop = false;
			// WinForms docks children from the end of the collection. The scroller therefore takes
			// the right edge, the bids grid the left, and the asks grid, added first, fills the
			// rest.
			this.tablesPanel.Controls.AddRange(new System.Windows.Forms.Control[]
			{
				this.asksTable,
				this.bidsTable,
				this.scrollBar
			});
			// The toolbar docks at the top and the order-entry strip at the bottom of this
			// control, outside the panel that holds the grids.
			this.topPanel = new OrderEntry.MdTopPanel(false, -1, -1);
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			base.Controls.Add(this.topPanel);
			this.orderEntry = new OrderEntry2.MarketDepthOrderEntry(AppContext2.AppContext.CurrentUser().Connection, AppContext2.AppContext.CurrentUser().GetSettings());
			this.orderEntry.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.orderEntry.QuoteReceived += this.OnOrderEntryQuote;
			base.Controls.Add(this.orderEntry);
			this.YellowBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Yellow);
			this.RedBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Red);
			this.BlackBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Black);
			this.DarkBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Black);
			this.bidsTable.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;
			this.asksTable.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;
			this.RightToLeftBars = true;
			// Fills the layer brush arrays, the bar and order brushes and the owned GDI brushes.
			// It must run before the first timer tick builds rows.
			this.ThemeChanged();
			// One delegate serves several order events. Dispose removes handlers built from the
			// same method and target, which compare equal to these.
			System.Action<DataCache, Calendar.Order> orderHandler = new System.Action<DataCache, Calendar.Order>(this.OnOrderChanged);
			this.scrollBar.SubscribeForParentContainerMouseEvents(null);
			AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().AdpriviTecddedHandler(orderHandler);
			AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().AddOrderChangedHandler(orderHandler);
			AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().AddOrderRemovedHandler(orderHandler);
			AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().AddOrderFilledHandler(new AppContext2.OrderEventHandler(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().AddOrderRejectedHandler(new AppContext2.OrderEventHandler(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().AddOrderCancelledHandler(new AppContext2.OrderEventHandler(this.OnOrderChanged));
			AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().AddOrderReplacedHandler(orderHandler);
			// The first tick comes after 100 ms and then one every 200 ms, all on the thread pool.
			this.refreshTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnRefreshTimer));
			this.refreshTimer.Change(100, 200);
		}
		
		/// <summary>
		/// A non-positive maximum is clamped to 1 with the value set to 1. Otherwise the maximum is
		/// set before the value, so the value is assigned within the new range. UpdateScrollBar
		/// queues it through BeginInvoke.
		/// </summary>
		private void SetScrollRange(int value, int maximum)
		{
			if (maximum <= 0)
			{
				this.scrollBar.Value = 1;
				this.scrollBar.SetMaximum(1);
				this.scrollMaximum = 1;
			}
			else
			{
				this.scrollBar.SetMaximum(maximum);
				this.scrollMaximum = maximum;
				this.scrollBar.Value = value;
			}
		}
		
		/// <summary>
		/// Re-themes both grids and restores the fixed highlight brushes. DarkBrush, the fore
		/// colour of market-maker rows, is black like BlackBrush. Errors are logged.
		/// </summary>
		private void ApplyDefaultTableParameters()
		{
			try
			{
				this.asksTable.ThemeChanged();
				this.bidsTable.ThemeChanged();
				this.YellowBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Yellow);
				this.RedBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Red);
				this.BlackBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Black);
				this.DarkBrush = AppContext2.BrushCache.FromColor(System.Drawing.Color.Black);
			}
			catch (System.Exception ex)
			{
				Utils.Log(ex, "Level2Panel::ApplyDefaultTableParamaeters");
			}
		}
		
		/// <summary>
		/// Only Level2Quotes events are requested. A null instrument is ignored, so callers may
		/// pass an unset field.
		/// </summary>
		private void SubscribeInstrument(Calendar.Instrument2 instr)
		{
			if (instr != null)
			{
				instr.SubscribeListener(this, AppContext2.QuoteEvent.Level2Quotes);
			}
		}
		
		private void UnsubscribeInstrument(Calendar.Instrument2 instr)
		{
			if (instr != null)
			{
				instr.UnsubscribeListener(this, AppContext2.QuoteEvent.Level2Quotes);
			}
		}
		
		/// <summary>
		/// Used while the grids may not exist yet, during construction.
		/// </summary>
		private void ClearTables()
		{
			if (this.bidsTable != null)
			{
				this.bidsTable.ClearItems();
			}
			if (this.asksTable != null)
			{
				this.asksTable.ClearItems();
			}
		}
		
		/// <summary>
		/// Both grids share the same handlers, and each handler tells them apart by comparing the
		/// sender with bidsTable or asksTable.
		/// </summary>
		private QuickTableColumns.Level2Grid CreateTable()
		{
			QuickTableColumns.Level2Grid table = new QuickTableColumns.Level2Grid();
			table.GridLayoutMode = QuickTables.GridSizeMode.Fill;
			table.TabStop = false;
			table.CellPaint += this.OnCellPaint;
			table.ColumnResized += this.OnTableColumnResized;
			table.ColumnsMoved += this.OnTableColumnsMoved;
			table.ColumnVisibilityChanged += this.OnTableColumnVisibilityChanged;
			table.MouseClick += this.OnTableMouseClick;
			return table;
		}
		
		/// <summary>
		/// Called on the timer thread. It builds rows for both sides from the depth book and the
		/// user's orders grouped by GroupOrders, replaces each grid's items, then updates the
		/// scroller. With no book found, the grids keep their previous rows. Errors are logged.
		/// </summary>
		private void RedrawTables()
		{
			// While paused, the pending redraw flag is kept set, so updates received during the
			// pause are shown once updates resume.
			if (this.IsUpdatesPaused)
			{
				this.NeedsRedraw = true;
				return;
			}
			try
			{
				CoreTypes.Level2Stack bidsStack;
				CoreTypes.Level2Stack asksStack;
				if (this.TryGetLevel2(out bidsStack, out asksStack))
				{
					System.Collections.Generic.List<CoreTypes.OrderStack> currentOrdersInfo = App.Scalper.ScalperControl.GroupOrders(this.CurrentAccount, this.instrument, new System.Func<Calendar.Order, double>(this.GetUnknownPrice), -1.0, null, null);
					System.Collections.Generic.List<QuickTableColumns.Level2Row> bids = this.BuildItems(bidsStack, currentOrdersInfo, true);
					this.bidsTable.ClearItems();
					this.bidsTable.AddItems(bids);
					System.Collections.Generic.List<QuickTableColumns.Level2Row> asks = this.BuildItems(asksStack, currentOrdersInfo, false);
					this.asksTable.ClearItems();
					this.asksTable.AddItems(asks);
					this.UpdateScrollBar(true);
				}
			}
			catch (System.Exception ex)
			{
				Utils.Log(ex, "Level2Panel::RedrawTables");
				return;
			}
		}
		
		/// <summary>
		/// Price callback for GroupOrders that returns -1 for every order.
		/// </summary>
		private double GetUnknownPrice(Calendar.Order o)
		{
			return -1.0;
		}
		
		/// <summary>
		/// Turns one side's depth into grid rows. Levels come from GetLevels with the current flags
		/// and are aggregated unless the mode is Raw, then own orders are merged in and re-sorted.
		/// A first pass finds the size or timestamp range that the colouring needs. A second pass
		/// builds rows while tracking cumulative size, volume-weighted average price and a 0 to 4
		/// stack level.
		/// </summary>
		private System.Collections.Generic.List<QuickTableColumns.Level2Row> BuildItems(CoreTypes.Level2Stack lev2Collect, System.Collections.Generic.List<CoreTypes.OrderStack> currentOrdersInfo, bool isBid)
		{
			OrderSide interaction_index = isBid ? OrderSide.Bid : OrderSide.Ask;
			int precission = this.Instrument2.getPrecision();
			System.Collections.Generic.List<CoreTypes.Level2Entry> listOfLevels = lev2Collect.GetLevels(this.viewFlags);
			if (this.DisplayMode != CoreTypes.Level2Mode.Raw)
			{
				listOfLevels = CoreTypes.Level2Stack.Aggregate(listOfLevels, this.displayMode, false, null, -1.0, -1);
			}
			double minVolume = 0.0;
			// mintVolume starts at the first level's size and ends as the smallest size. minVolume
			// starts at 0 and ends as the largest, so volumeDelta later spans from smallest to
			// largest.
			double mintVolume = (listOfLevels.Count == 0) ? 0.0 : listOfLevels[0].Quote.Size;
			if (this.ShowOwnOrders && currentOrdersInfo != null)
			{
				// Works on a copy, so adding order rows does not change the list that GetLevels or
				// Aggregate returned.
				listOfLevels = new System.Collections.Generic.List<CoreTypes.Level2Entry>(listOfLevels.ToArray());
				try
				{
					for (int i = 0; i < currentOrdersInfo.Count; i++)
					{
						CoreTypes.OrderStack ordersInfo = currentOrdersInfo[i];
						if (ordersInfo.Orders.Count > 0)
						{
							for (int j = 0; j < ordersInfo.Orders.Count; j++)
							{
								// Together these two checks keep only orders for this table's
								// side: side 10000 on the bid table and side 10001 on the ask
								// table.
								if (!isBid || ordersInfo.Orders[j].GetSide() == 10000)
								{
									if (isBid || ordersInfo.Orders[j].GetSide() == 10001)
									{
										// Each order becomes its own row, carrying that order's
										// amount and the grouped stack's price. IsLimit later
										// picks the limit or stop colours.
										CoreTypes.OrderStack stackTemplate = new CoreTypes.OrderStack
										{
											Orders = new System.Collections.Generic.List<Calendar.Order>(new Calendar.Order[]
											{
												ordersInfo.Orders[j]
											}),
											Amount = ordersInfo.Orders[j].GetAmount(),
											Price = ordersInfo.Price,
											IsLimit = true
										};
										CoreTypes.OrderLevelEntry quote = new CoreTypes.OrderLevelEntry(stackTemplate);
										listOfLevels.Add(quote);
									}
								}
							}
						}
						if (ordersInfo.StopOrders.Count > 0)
						{
							for (int j = 0; j < ordersInfo.StopOrders.Count; j++)
							{
								if (!isBid || ordersInfo.StopOrders[j].GetSide() == 10000)
								{
									if (isBid || ordersInfo.StopOrders[j].GetSide() == 10001)
									{
										CoreTypes.OrderStack stackTemplate2 = new CoreTypes.OrderStack
										{
											Orders = new System.Collections.Generic.List<Calendar.Order>(new Calendar.Order[]
											{
												ordersInfo.StopOrders[j]
											}),
											Amount = ordersInfo.StopOrders[j].Amount,
											Price = ordersInfo.Price,
											IsLimit = false
										};
										CoreTypes.OrderLevelEntry item = new CoreTypes.OrderLevelEntry(stackTemplate2);
										listOfLevels.Add(item);
									}
								}
							}
						}
					}
					if (listOfLevels.Count > 0)
					{
						// Re-sorted with the side's comparer, so order rows sit among the quote
						// levels by the comparer's ordering.
						listOfLevels.Sort(new CoreTypes.Level2EntryComparer(isBid, this.viewFlags));
					}
				}
				catch
				{
				}
			}
			double bidsDelta = 0.0;
			double bidsMin = 0.0;
			double bidsMax = 0.0;
			double avrgPrice = 0.0;
			int stackLevel = -1;
			double lastAskPrice = double.NaN;
			int itemIndex = 0;
			System.DateTime maxTimestamp = System.DateTime.MinValue;
			System.DateTime minTimestamp = System.DateTime.MaxValue;
			// Size range pass: sizes 100, 400 and 250 give a largest of 400 and a smallest of 100.
			// FixedScale then replaces the largest with FixedVolumeScale lots, for example 200 ×
			// 100 = 20000.
			if (this.DepthMode == ColoringMethod.Standard || this.DepthMode == ColoringMethod.FixedScale || this.DepthMode == ColoringMethod.Histogram)
			{
				for (int i = 0; i < listOfLevels.Count; i++)
				{
					if (listOfLevels[i].Quote != null)
					{
						minVolume = ((listOfLevels[i].Quote.Size > minVolume) ? listOfLevels[i].Quote.Size : minVolume);
						mintVolume = ((listOfLevels[i].Quote.Size < mintVolume) ? listOfLevels[i].Quote.Size : mintVolume);
					}
				}
				if (this.DepthMode == ColoringMethod.FixedScale)
				{
					minVolume = this.FixedVolumeScale * this.Instrument2.LotSize;
				}
			}
			// Timestamp range pass, needed for TimeBased colouring and for the new-row highlight
			// in Raw time-ordered mode.
			if (this.DepthMode == ColoringMethod.TimeBased || (this.displayMode == CoreTypes.Level2Mode.Raw && this.UseTimeOrdering))
			{
				for (int i = 0; i < listOfLevels.Count; i++)
				{
					if (listOfLevels[i].Quote != null)
					{
						maxTimestamp = ((((QuoteMessage)listOfLevels[i].Quote).cTime > maxTimestamp) ? ((QuoteMessage)listOfLevels[i].Quote).cTime : maxTimestamp);
						minTimestamp = ((((QuoteMessage)listOfLevels[i].Quote).cTime < minTimestamp) ? ((QuoteMessage)listOfLevels[i].Quote).cTime : minTimestamp);
					}
				}
			}
			// Outside Raw time-ordered mode the stored timestamps go back to MaxValue, so turning
			// the mode on again highlights nothing on its first build.
			if (this.displayMode != CoreTypes.Level2Mode.Raw || !this.UseTimeOrdering)
			{
				this.lastBidTimestamp = System.DateTime.MaxValue;
				this.lastAskTimestamp = System.DateTime.MaxValue;
			}
			System.TimeSpan time_delta = maxTimestamp - minTimestamp;
			double volumeDelta = minVolume - mintVolume;
			System.Collections.Generic.List<QuickTableColumns.Level2Row> result = new System.Collections.Generic.List<QuickTableColumns.Level2Row>();
			for (int i = 0; i < listOfLevels.Count; i++)
			{
				// Caps each side at 10000 rows.
				if (i >= 10000)
				{
					break;
				}
				CoreTypes.Level2Entry entry = listOfLevels[i];
				CoreTypes.OrderLevelEntry stackTemplate3 = entry as CoreTypes.OrderLevelEntry;
				// Own-order rows take the limit or stop brushes. They add nothing to the
				// cumulative size and do not move the stack level.
				if (stackTemplate3 != null)
				{
					QuickTableColumns.OrderLevelItem item = new QuickTableColumns.OrderLevelItem(this.instrument, stackTemplate3.Stack, itemIndex, this.itemSettings);
					item.SetBackBrush(((stackTemplate3.Stack.IsLimit ? this.LimitOrderBackBrush : this.StopOrderBackBrush)).GetBrush());
					item.SetForeBrush(((stackTemplate3.Stack.IsLimit ? this.LimitOrderForeBrush : this.StopOrderForeBrush)).GetBrush());
					result.Add(item);
				}
				else
				{
					Quote2Message quote2message = entry.Quote;
					// Only real quotes with a price add to the running totals: sizes 2 at 10 and
					// then 3 at 11 give cumulative 2 with average 10, then cumulative 5 with
					// average (10×2 + 11×3) / 5 = 10.6. bidsDelta holds the running size and
					// bidsMax the new average; avrgPrice and bidsMin keep the previous ones.
					if (quote2message.QuoteType == Leve2QuoteType.Quote && !double.IsNaN(quote2message.Price))
					{
						bidsDelta += quote2message.Size;
						bidsMax = (avrgPrice * bidsMin + quote2message.Price * quote2message.Size) / (bidsMin + quote2message.Size);
					}
					entry.SetCumulativeSize(bidsDelta);
					entry.SetAveragePrice(bidsMax);
					avrgPrice = bidsMax;
					bidsMin = bidsDelta;
					QuickTableColumns.Level2Item level2Item = new QuickTableColumns.Level2Item(this.instrument, quote2message, itemIndex, this.itemSettings, this.symbolDescriptor, entry.GetCumulativeSize(), entry.GetAveragePrice());
					double price = quote2message.Price;
					// The level advances only when the price, rounded to the instrument precision,
					// differs from the last level's price by at least one PointSize, cycling 0, 1,
					// 2, 3, 4, 0. With PointSize 0.01, prices 1.00, 1.00 and 1.01 get levels 0, 0
					// and 1. Decimal arithmetic keeps the difference exact.
					if (double.IsNaN(lastAskPrice) || double.IsNaN(price) || System.Math.Abs((decimal)System.Math.Round(lastAskPrice, precission) - (decimal)System.Math.Round(price, precission)) >= (decimal)this.Instrument2.PointSize)
					{
						lastAskPrice = price;
						stackLevel = ((stackLevel == 4) ? -1 : stackLevel);
						stackLevel++;
					}
					string mmkey = quote2message.MMkey;

					// Colour priority: a highlighted price first, then a market-maker key, then
					// the DepthMode rules.
					if (this.FindPriceLevel(price) >= 0)
					{ 
						level2Item.SetBackBrush(this.YellowBrush.GetBrush());
						level2Item.SetForeBrush(this.BlackBrush.GetBrush());
					}
					else
					{
						if (this.MarketMakerKeys.Contains(mmkey))
						{
							level2Item.SetBackBrush(this.RedBrush.GetBrush());
							level2Item.SetForeBrush(this.DarkBrush.GetBrush());
						}
						else
						{
							if (this.DepthMode == ColoringMethod.Standard || this.DepthMode == ColoringMethod.FixedScale)
							{
								// Standard and FixedScale shade the side's most-saturated back
								// colour by size through GetBarColor.
								level2Item.SetBackBrush(AppContext2.BrushCache.CreateBrush(Level2Panel.GetBarColor(this.MostSaturatedBidBackBrush.GetColor(), this.MostSaturatedAskBackBrush.GetColor(), isBid, mintVolume, volumeDelta, entry.Quote.Size)));
								level2Item.SetForeBrush((isBid ? this.MostSaturatedBidForeBrush : this.MostSaturatedAskForeBrush).GetBrush());
							}
							else
							{
								if (this.DepthMode == ColoringMethod.TimeBased)
								{
									// Alpha grows with the quote time inside the range. With a
									// range of 10:00:00 to 10:00:10, a quote at 10:00:05 gives 0.5
									// and alpha 25 + 115 = 140. When all quotes share one time,
									// the ratio is 0/0 = NaN and alpha stays at 25.
									System.Drawing.Color value = isBid ? this.MostSaturatedBidBackBrush.GetColor() : this.MostSaturatedAskBackBrush.GetColor();
									System.TimeSpan value2 = ((QuoteMessage)entry.Quote).cTime - minTimestamp;
									double value3 = value2.TotalMilliseconds / time_delta.TotalMilliseconds;
									System.Drawing.Color value4 = System.Drawing.Color.FromArgb(System.Math.Min(double.IsNaN(value3) ? 25 : (25 + (int)(230.0 * value3)), 255), (int)value.R, (int)value.G, (int)value.B);
									level2Item.SetBackBrush(AppContext2.BrushCache.CreateBrush(value4));
									level2Item.SetForeBrush((isBid ? this.MostSaturatedBidForeBrush : this.MostSaturatedAskForeBrush).GetBrush());
								}
								else
								{
									if (this.DepthMode == ColoringMethod.Conditions)
									{
										// Layer colours come first. ColorRowBySource sets the
										// order of the conditions: when it is set, source runs
										// first, so volume conditions can still recolour the row
										// or the size cell after it; otherwise volume runs first
										// and source last.
										level2Item.SetBackBrush(this.backBrushes[interaction_index][stackLevel].GetBrush());
										level2Item.SetForeBrush(this.foreBrushes[interaction_index][stackLevel].GetBrush());
										string source = entry.Quote.Source;
										double size = entry.Quote.Size;
										if (this.parentPanel.ColorRowBySource)
										{
											this.ApplySourceConditions(level2Item, source);
											this.ApplyVolumeConditions(level2Item, size);
										}
										else
										{
											this.ApplyVolumeConditions(level2Item, size);
											this.ApplySourceConditions(level2Item, source);
										}
									}
									else
									{
										if (this.DepthMode == ColoringMethod.Histogram)
										{
											// Histogram rows use the flat bar brushes. OnCellPaint
											// draws the size bars later, scaled by the largest
											// size stored here for this side.
											if (isBid)
											{
												this.bidMaxVolume = minVolume;
											}
											else
											{
												this.askMaxVolume = minVolume;
											}
											level2Item.SetBackBrush(((isBid ? this.BidBarBackBrush : this.AskBarBackBrush)).GetBrush());
											level2Item.SetForeBrush(((isBid ? this.BidBarForeBrush : this.AskBarForeBrush)).GetBrush());
										}
										else
										{
											// Any other mode uses the layer brushes for the
											// current stack level.
											level2Item.SetBackBrush(this.backBrushes[interaction_index][stackLevel].GetBrush());
											level2Item.SetForeBrush(this.foreBrushes[interaction_index][stackLevel].GetBrush());
										}
									}
								}
							}
						}
					}
					// In Raw time-ordered mode, quotes newer than the newest one in this side's
					// previous build are highlighted as new.
					if (this.displayMode == CoreTypes.Level2Mode.Raw && this.UseTimeOrdering && ((QuoteMessage)entry.Quote).cTime > ((isBid ? this.lastBidTimestamp : this.lastAskTimestamp)))
					{
						level2Item.SetHighlight(this.HighlightNewOrderForeBrush.GetBrush(), this.HighlightNewOrderBackBrush.GetBrush());
					}
					result.Add(level2Item);
				}
			}
			// Stores this build's newest timestamp per side for the next comparison.
			if (this.displayMode == CoreTypes.Level2Mode.Raw && this.UseTimeOrdering)
			{
				if (isBid)
				{
					this.lastBidTimestamp = maxTimestamp;
				}
				else
				{
					this.lastAskTimestamp = maxTimestamp;
				}
			}
			return result;
		}
		
		/// <summary>
		/// In lots mode the size is divided by LotSize, or by 1 without an instrument, so 500 with
		/// a lot size of 100 is compared as 5. Only the first matching condition applies: to the
		/// whole row when ColorRowByVolume is set, otherwise to the Size cell alone.
		/// </summary>
		private void ApplyVolumeConditions(QuickTableColumns.Level2Item level2Item, double volume)
		{
			if (AppContext2.AppContext.CurrentUser().GetSettings().IsLotsMode())
			{
				volume /= (double)((this.Instrument2 == null) ? 1 : this.Instrument2.LotSize);
			}
			for (int i = 0; i < this.parentPanel.VolumeConditions.Count; i++)
			{
				Condition<double> condition = this.parentPanel.VolumeConditions[i];
				if (Utils.Compare(volume, condition.Value, condition.ComparingSymbol, -1))
				{
					if (this.parentPanel.ColorRowByVolume)
					{
						level2Item.SetBackBrush(condition.BackColorBrush);
						level2Item.SetForeBrush(condition.ForeColorBrush);
						return;
					}
					level2Item.SetCellBackBrush(QuickTableColumns.Level2Column.Size, condition.BackColorBrush);
					level2Item.SetCellForeBrush(QuickTableColumns.Level2Column.Size, condition.ForeColorBrush);
					return;
				}
			}
		}
		
		/// <summary>
		/// Runs only in Raw mode, where each row has its own source. The first matching condition
		/// colours the whole row or just the Source cell, depending on ColorRowBySource.
		/// </summary>
		private void ApplySourceConditions(QuickTableColumns.Level2Item level2Item, string source)
		{
			if (this.DisplayMode != CoreTypes.Level2Mode.Raw)
			{
				return;
			}
			for (int i = 0; i < this.parentPanel.SourceConditions.Count; i++)
			{
				Condition<string> condition = this.parentPanel.SourceConditions[i];
				if (Utils.Compare(source, condition.Value, condition.ComparingSymbol))
				{
					if (this.parentPanel.ColorRowBySource)
					{
						level2Item.SetBackBrush(condition.BackColorBrush);
						level2Item.SetForeBrush(condition.ForeColorBrush);
						return;
					}
					level2Item.SetCellBackBrush(QuickTableColumns.Level2Column.Source, condition.BackColorBrush);
					level2Item.SetCellForeBrush(QuickTableColumns.Level2Column.Source, condition.ForeColorBrush);
					return;
				}
			}
		}
		
		/// <summary>
		/// Acts only on a quote row under the mouse. It records the market maker and price, builds
		/// click arguments with the table's side (plus both prices for instruments using unspread
		/// prices), switches the order entry to type 10030 when allowed, and raises
		/// SymbolPriceClick if RaiseClickEvents is set. Errors are swallowed, and the order entry
		/// is refreshed either way.
		/// </summary>
		private void HandlePriceClick(QuickTableColumns.Level2Grid level2Control)
		{
			if (level2Control == null || this.orderEntry == null)
			{
				return;
			}
			QuickTableColumns.Level2Item clickedItem = (level2Control == null) ? null : (level2Control.HoveredRow as QuickTableColumns.Level2Item);
			if (clickedItem == null)
			{
				return;
			}
			this.SelectedSymbolName = clickedItem.MarketMaker;
			this.SelectedPrice = clickedItem.Price;
			this.NeedsRedraw = true;
			try
			{
				string fullName = (this.instrument == null) ? null : this.instrument.FullName;
				ClickPriceEventArgs mousePriceInfo = null;
				// Without a full name no arguments are built, so no event is raised.
				if (fullName != null)
				{
					mousePriceInfo = new ClickPriceEventArgs(this.SelectedPrice);
					mousePriceInfo.ClickedVolume = level2Control.ClickedVolume;
					mousePriceInfo.Side = ((level2Control == this.bidsTable) ? ClickPriceEventArgs.OrderEventSide.Bid : ClickPriceEventArgs.OrderEventSide.Ask);
					if (this.instrument.UseUnsprededPriceInMarketDepthOE)
					{
						mousePriceInfo.UnspreadPrice = clickedItem.UnspreadPrice;
						mousePriceInfo.SpreadPrice = level2Control.SpreadPrice;
					}
				}
				if (this.IsClickOrderTypeAllowed())
				{
					this.orderEntry.SelectOrderTypeItem(10030);
				}
				if (this.RaiseClickEvents && mousePriceInfo != null && this.OnClickSymbolPrice != null)
				{
					this.OnClickSymbolPrice(this, mousePriceInfo);
				}
			}
			catch
			{
			}
			this.orderEntry.Refresh();
		}
		
		/// <summary>
		/// A quote row places an order at the row's price rounded to the point size, with side
		/// 10000 for a buy and 10001 for a sell. An own-order row instead cancels that order.
		/// </summary>
		private void HandleTradeClick(QuickTableColumns.Level2Row hoveredItem, bool isBuy)
		{
			QuickTableColumns.Level2Item level2Item = hoveredItem as QuickTableColumns.Level2Item;
			if (level2Item != null)
			{
				int orderType = this.UseStopOrderType ? 10073 : 10030;
				int bS = isBuy ? 10000 : 10001;
				double triggerPrice = (double)this.Instrument2.RoundPriceToNearestPointSize(level2Item.Price);
				double limitPrice = 0.0;
				// Stop-limit: the rounded price becomes the limit, and the trigger moves
				// StopLimitOffset pips beyond it, up for a buy and down for a sell. With price
				// 1.2000, offset 2 and pip size 0.0001, a buy triggers at 1.2002 and a sell at
				// 1.1998.
				if (this.UseStopOrderType && Utils.UseStopLimitOrders)
				{
					orderType = 10033;
					if (bS == 10000)
					{
						limitPrice = triggerPrice;
						triggerPrice += Utils.StopLimitOffset * (double)this.Instrument2.PipsSize;
					}
					else
					{
						limitPrice = triggerPrice;
						triggerPrice -= Utils.StopLimitOffset * (double)this.Instrument2.PipsSize;
					}
				}
				// Outside lots mode the quantity is divided by LotSize, so 500 with a lot size of
				// 100 is passed as 5.
				double amount = (double)this.orderEntry.Quantity;
				if (!AppContext2.AppContext.CurrentUser().GetSettings().IsLotsMode())
				{
					amount /= this.Instrument2.LotSize;
				}
				// The placed-from value is set to MarketDepth only for this placement and restored
				// afterwards.
				int placedFromValue = this.orderEntry.OrderProcessor.GetPlacedFromValue();
				// Nothing is placed when validation fails for the selected account, instrument and
				// order type.
				if (AppContext2.OrderService.ValidateOrder(new System.Collections.Generic.List<Account>
				{
					this.orderEntry.GetAccount()
				}, this.instrument, orderType, this.orderEntry.OrderProcessor.ProductType, -1, -1, -1, false, false, false, true, null, true, false).IsValid)
				{
					this.orderEntry.OrderProcessor.SetPlacedFrom(PlacedFrom.MarketDepth);
					Calendar.IOrderProcessor processor = this.orderEntry.OrderProcessor;
					Calendar.Instrument2 instrument = this.instrument;
					Account account = this.orderEntry.GetAccount();
					int orderType2 = orderType;
					double triggerPrice2 = triggerPrice;
					int orderSide = bS;
					double amount2 = amount;
					int duration = this.orderEntry.Duration;
					ProductType productType = this.orderEntry.OrderProcessor.ProductType;
					double limitPrice2 = limitPrice;
					bool flag = false;
					bool flag2 = false;
					double limFullSpreadValue = 0.0;
					double? stpSpreadAmount = null;
					bool flag3 = false;
					double orderFee = 0.0;
					System.DateTime? gtdTime = null;
					bool flag4 = false;
					double minProfitAmount = 0.0;
					int fastTrade = 0;
					// Product conversion is skipped unless the utility setting or the
					// configuration asks for it.
					bool skipProductConvert = !Utils.IsProductConversionEnabled() && !Config.ConfigLoader.IsConversionRequired();
					App.Scalper.ScalperControl.PlaceOrder(processor, instrument, account, orderType2, triggerPrice2, orderSide, amount2, duration, productType, limitPrice2, flag, flag2, limFullSpreadValue, stpSpreadAmount, flag3, orderFee, gtdTime, flag4, minProfitAmount, fastTrade, skipProductConvert);
					this.orderEntry.OrderProcessor.SetPlacedFromValue(placedFromValue);
					return;
				}
			}
			else
			{
				QuickTableColumns.OrderLevelItem orderItem = hoveredItem as QuickTableColumns.OrderLevelItem;
				if (orderItem != null)
				{
					this.CancelOrder(orderItem.Order);
				}
			}
		}
		
		/// <summary>
		/// Returns false without an account or an instrument. Otherwise it checks whether the order
		/// types available for them include 10030.
		/// </summary>
		private bool IsClickOrderTypeAllowed()
		{
			if (this.CurrentAccount == null || this.Instrument2 == null)
			{
				return false;
			}
			System.Collections.Generic.List<int> possibleOrdersTypesByInstrument = Panels.OrderEntryBase.PopulateOrderTypes(new System.Collections.Generic.List<Account>
			{
				this.CurrentAccount
			}, this.Instrument2, null, null);
			return possibleOrdersTypesByInstrument.Contains(10030);
		}
		
		/// <summary>
		/// The cancel runs on the thread pool with a one-element list of order ids. A null order is
		/// ignored.
		/// </summary>
		private void CancelOrder(Calendar.Order orderToCancel)
		{
			if (orderToCancel == null)
			{
				return;
			}
			System.Collections.Generic.List<string> orderIds = new System.Collections.Generic.List<string>
			{
				orderToCancel.Id
			};
			AppContext2.ThreadPoolHelper.QueueWork(new System.Threading.WaitCallback(this.CancelOrdersWorker), orderIds);
		}
		
		/// <summary>
		/// Checks the argument type and the current instrument when it runs, since the instrument
		/// may have changed after the work was queued.
		/// </summary>
		private void CancelOrdersWorker(object obj)
		{
			if (!(obj is System.Collections.Generic.List<string>))
			{
				return;
			}
			if (this.instrument == null)
			{
				return;
			}
			((Calendar.InstrumentBase)this.instrument).DataCache.GetOrderManager().CancelOrders((System.Collections.Generic.List<string>)obj, (Dispatch.ResultCallback)null, (System.Collections.Generic.List<Localization.CacheFilter>)null, PlacedFrom.MarketDepth);
		}
		
		/// <summary>
		/// Looks the book up by instrument and current account. Both outputs stay null and the
		/// result is false when either lookup fails.
		/// </summary>
		private bool TryGetLevel2(out CoreTypes.Level2Stack bids, out CoreTypes.Level2Stack asks)
		{
			bids = null;
			asks = null;
			if (this.instrument != null)
			{
				Calendar.MarketPairQuote pairQuote = Calendar.ProductLookup.Find(this.instrument, this.CurrentAccount);
				if (pairQuote != null)
				{
					bids = pairQuote.Bids;
					asks = pairQuote.Asks;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The first dropped quote row that carries an order stack, while trading is enabled,
		/// queues StartCancelOrdersAsync with the stack's first order, the price of the row under
		/// the cursor and null; the method then returns even if no row is hit. Only when no such
		/// row is dropped are all objects passed to DropRequested.
		/// </summary>
		private void HandleDrop(object[] args, object sender)
		{
			object[] array = args;
			for (int i = 0; i < array.Length; i++)
			{
				object o = array[i];
				App.Assets.Level2QuoteRow quoteRow = o as App.Assets.Level2QuoteRow;
				if (quoteRow != null && quoteRow.Stack != null && this.TradingEnabled)
				{
					CoreTypes.OrderStack ordersInfo = quoteRow.Stack;
					System.Collections.Generic.List<Calendar.Order> list = new System.Collections.Generic.List<Calendar.Order>();
					// While trading is locked the order list stays empty, but it is still queued
					// if a target price is found.
					if (ordersInfo.Orders.Count > 0 && !Utils.IsTradingLocked())
					{
						list.Add(ordersInfo.Orders[0]);
					}
					QuickTables.QuickTable2 table = (QuickTables.QuickTable2)sender;
					System.Drawing.Point p = table.PointToClient(System.Windows.Forms.Cursor.Position);
					QuickTables.GridHitInfo hitInfo = table.HitTest(p);
					if (hitInfo.RowIndex != -1)
					{
						App.Assets.Level2QuoteRow targetRow = (App.Assets.Level2QuoteRow)table.Rows[hitInfo.RowIndex].Tag;
						// The price comes from the target row's quote, or from its order stack
						// when it has no quote. A value of 0 means neither exists, and nothing is
						// queued.
						double targetPrice = 0.0;
						if (targetRow.Quote != null)
						{
							targetPrice = targetRow.Quote.Price;
						}
						else
						{
							if (targetRow.Stack != null)
							{
								targetPrice = targetRow.Stack.Price;
							}
						}
						if (targetPrice != 0.0)
						{
							AppContext2.ThreadPoolHelper.QueueWork(new System.Threading.WaitCallback(App.Scalper.ScalperControl.StartCancelOrdersAsync), new object[]
							{
								list,
								targetPrice,
								null
							});
						}
					}
					return;
				}
			}
			if (this.DropOperation != null)
			{
				this.DropOperation(args);
			}
		}
		
		/// <summary>
		/// Resets the layout of both grids together, keeping them aligned.
		/// </summary>
		public void ResetTableLayout()
		{
			this.bidsTable.ResetLayout();
			this.asksTable.ResetLayout();
		}
		
		/// <summary>
		/// Prefixes the value column titles with the instrument's Exp2 text. It is skipped until
		/// both the grid and an instrument exist.
		/// </summary>
		public void UpdateTableTitles()
		{
			if (this.bidsTable != null && this.instrument != null)
			{
				this.bidsTable.SetColumnTitle(QuickTableColumns.Level2Column.Value, this.instrument.Exp2 + " " + Localization.Localizer.Translate("panel.level2.value"));
				this.bidsTable.SetColumnTitle(QuickTableColumns.Level2Column.TotalValue, this.instrument.Exp2 + " " + Localization.Localizer.Translate("panel.level2.Total value"));
			}
			if (this.asksTable != null && this.instrument != null)
			{
				this.asksTable.SetColumnTitle(QuickTableColumns.Level2Column.Value, this.instrument.Exp2 + " " + Localization.Localizer.Translate("panel.level2.value"));
				this.asksTable.SetColumnTitle(QuickTableColumns.Level2Column.TotalValue, this.instrument.Exp2 + " " + Localization.Localizer.Translate("panel.level2.Total value"));
			}
		}
		
		/// <summary>
		/// Hides or shows the column in both grids, so they keep the same columns.
		/// </summary>
		public void SetColumnHidden(QuickTableColumns.Level2Column type, bool isHidden)
		{
			if (this.bidsTable != null)
			{
				this.bidsTable.SetColumnHidden(type, isHidden);
			}
			if (this.asksTable != null)
			{
				this.asksTable.SetColumnHidden(type, isHidden);
			}
		}
		
		/// <summary>
		/// Update scroller
		/// </summary>
		public void UpdateScrollBar(bool waitForTableRedraw = false)
		{
			try
			{
				if (base.Created)
				{
					bool useScroller = false;
					int tableRowsCount = System.Math.Max(this.asksTable.RowCount, this.bidsTable.RowCount) + 1;
					if (this.parentPanel != null)
					{
						useScroller = this.parentPanel.ShowScrollBar;
					}
					if (useScroller)
					{
						// scrollBarVisible mirrors the scroller through OnScrollBarVisibleChanged,
						// so Show and Hide are queued only when the state changes.
						if (!this.scrollBarVisible)
						{
							this.scrollBar.BeginInvoke(new System.Action(this.scrollBar.Show));
						}
					}
					else
					{
						if (this.scrollBarVisible)
						{
							this.scrollBar.BeginInvoke(new System.Action(this.scrollBar.Hide));
						}
					}
					// Range work happens only when the row count changed. The scroller is the
					// invoke target once it is created; before that, this panel is.
					if (this.scrollMaximum != tableRowsCount)
					{
						System.Windows.Forms.Control control = this.scrollBar;
						if (!this.scrollBar.Created)
						{
							control = this;
						}
						if (tableRowsCount > 0)
						{
							int curValue = this.scrollBar.Value;
							// The value is clamped to the new maximum: value 30 with 12 rows in
							// each grid becomes 13.
							curValue = ((curValue > tableRowsCount) ? tableRowsCount : curValue);
							int max = tableRowsCount;
							control.BeginInvoke(new System.Action(() =>
							{
								this.SetScrollRange(curValue, max);
							}));
						}
						else
						{
							control.BeginInvoke(new System.Action(() => 
							{
								this.SetScrollRange(0, 0);
							}));
						}
					}
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Points the order entry at the instrument first, then switches the subscription through
		/// Instrument2, clears the selection, and sends the last bid as a click when the instrument
		/// uses unspread prices.
		/// </summary>
		public void SetInstrument(Calendar.Instrument2 ins)
		{
			if (this.orderEntry != null)
			{
				this.orderEntry.SetSymbol(ins);
			}
			this.Instrument2 = ins;
			this.NeedsRedraw = true;
			this.SelectedSymbolName = "";
			this.SelectedPrice = -1.0;
			this.RaiseLastBidPrice();
		}
		
		/// <summary>
		/// "All" is ignored. Own-order rows depend on the account, so a redraw is flagged only
		/// while they are shown.
		/// </summary>
		public void SetAccount(string account)
		{
			if (account == "All")
			{
				return;
			}
			if (this.orderEntry != null)
			{
				this.orderEntry.SetAccount(account);
			}
			if (this.ShowOwnOrders)
			{
				this.NeedsRedraw = true;
			}
		}
		
		/// <summary>
		/// Applies only to NumberFormat instruments that use unspread prices. It sends the last bid
		/// as both the unspread and the spread price on the bid side, with a click price of 0, and
		/// does not check RaiseClickEvents. Without a last quote it sets lastBidPricePending so
		/// that OnOrderEntryQuote can retry.
		/// </summary>
		public void RaiseLastBidPrice()
		{
			if (this.instrument is Calendar.NumberFormat && ((Calendar.NumberFormat)this.instrument).UseUnsprededPriceInMarketDepthOE)
			{
				if (this.instrument.LastQuote == null)
				{
					this.lastBidPricePending = true;
					return;
				}
				ClickPriceEventArgs clickArgs = new ClickPriceEventArgs(0.0);
				clickArgs.UnspreadPrice = new double?(this.instrument.LastQuote.Bid);
				clickArgs.SpreadPrice = new double?(this.instrument.LastQuote.Bid);
				clickArgs.Side = ClickPriceEventArgs.OrderEventSide.Bid;
				if (this.OnClickSymbolPrice != null)
				{
					this.OnClickSymbolPrice(this, clickArgs);
				}
			}
		}
		
		/// <summary>
		/// Refreshes the toolbar option buttons and the order-entry contents, then flags a redraw
		/// so own-order rows follow any account change.
		/// </summary>
		public void RefreshAccountPanel()
		{
			if (this.topPanel != null)
			{
				this.topPanel.RefreshOptionButtons();
			}
			if (this.orderEntry != null)
			{
				this.orderEntry.PopulatePanel();
			}
			this.NeedsRedraw = true;
		}
		
		/// <summary>
		/// Reloads every theme-derived brush and colour, then flags a redraw. Rows already built
		/// keep their old brushes until the next tick rebuilds them.
		/// </summary>
		public void ThemeChanged()
		{
			if (this.topPanel != null)
			{
				this.topPanel.ThemeChanged();
			}
			if (this.orderEntry != null)
			{
				this.orderEntry.ThemeChanged();
			}
			if (this.statusBar != null)
			{
				this.statusBar.ThemeChanged();
			}
			// Runs before the focus and back colours below are set on the grids, so those values
			// are the last ones applied.
			this.ApplyDefaultTableParameters();
			this.FocusedItemColor = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_focused_item_color;
			AppContext2.ColorBrush[] array = this.backBrushes[OrderSide.Bid];
			array[0] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Bids_BackColor);
			array[1] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Bids_BackColor);
			array[2] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Bids_BackColor);
			array[3] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Bids_BackColor);
			array[4] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Bids_BackColor);
			AppContext2.ColorBrush[] array2 = this.backBrushes[OrderSide.Ask];
			array2[0] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Offers_BackColor);
			array2[1] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Offers_BackColor);
			array2[2] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Offers_BackColor);
			array2[3] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Offers_BackColor);
			array2[4] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Offers_BackColor);
			AppContext2.ColorBrush[] array3 = this.foreBrushes[OrderSide.Bid];
			array3[0] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Bids_ForeColor);
			array3[1] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Bids_ForeColor);
			array3[2] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Bids_ForeColor);
			array3[3] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Bids_ForeColor);
			array3[4] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Bids_ForeColor);
			AppContext2.ColorBrush[] array4 = this.foreBrushes[OrderSide.Ask];
			array4[0] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer0_Offers_ForeColor);
			array4[1] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer1_Offers_ForeColor);
			array4[2] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer2_Offers_ForeColor);
			array4[3] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer3_Offers_ForeColor);
			array4[4] = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_Layer4_Offers_ForeColor);
			this.TableBackColor = AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_TableBackColor;
			if (this.scrollBar != null)
			{
				// Growing and then shrinking the width by one pixel leaves the size unchanged but
				// puts the scroller through its resize handling again.
				this.scrollBar.Width = this.scrollBar.Width + 1;
				this.scrollBar.Width = this.scrollBar.Width - 1;
			}
			this.MostSaturatedAskForeBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedAskForeColor);
			this.MostSaturatedAskBackBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedAskBackColor);
			this.MostSaturatedBidForeBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedBidForeColor);
			this.MostSaturatedBidBackBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedBidBackColor);
			// The histogram bar brushes reuse the most-saturated colours.
			this.AskBarForeBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedAskForeColor);
			this.AskBarBackBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedAskBackColor);
			this.BidBarForeBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedBidForeColor);
			this.BidBarBackBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.MostSaturatedBidBackColor);
			this.HighlightNewOrderBackBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.HighLightNewOrderBackColor);
			this.HighlightNewOrderForeBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.HighLightNewOrderForeColor);
			this.LimitOrderBackBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.LimitOrderColorBack);
			this.LimitOrderForeBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.LimitOrderColorFore);
			this.StopOrderBackBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.StopOrderColorBack);
			this.StopOrderForeBrush = AppContext2.BrushCache.FromColor(AppContext2.ThemeManager.Current2().ThemePalette.StopOrderColorFore);
			// The previous SolidBrush objects belong to this panel, so they are disposed before
			// new ones replace them.
			if (this.rowBackBrush != null) this.rowBackBrush.Dispose();
			if (this.sizeBarBrush != null) this.sizeBarBrush.Dispose();
			if (this.histogramForeBrush != null) this.histogramForeBrush.Dispose();
			this.rowBackBrush = new System.Drawing.SolidBrush(AppContext2.ThemeManager.Current2().ThemePalette.TableRowBackColor);
			this.sizeBarBrush = new System.Drawing.SolidBrush(AppContext2.ThemeManager.Current2().ThemePalette.ScalperSizeRendererSizeBarColor);
			this.histogramForeBrush = new System.Drawing.SolidBrush(AppContext2.ThemeManager.Current2().ThemePalette.MarketDepth_SizeHistogram_DefaultForeColor);
			this.NeedsRedraw = true;
		}
		
		/// <summary>
		/// Translates the grid captions, rebuilds the column titles, and passes localization on to
		/// the toolbar tooltips, order entry and status bar.
		/// </summary>
		public void Localize()
		{
			if (this.bidsTable != null)
			{
				this.bidsTable.Localize();
				this.bidsTable.Text = Localization.Localizer.Translate("FLev2Panel.FBidsGridQ.TableName");
			}
			if (this.asksTable != null)
			{
				this.asksTable.Localize();
				this.asksTable.Text = Localization.Localizer.Translate("FLev2Panel.FAsksGridQ.TableName");
			}
			this.UpdateTableTitles();
			if (this.topPanel != null)
			{
				this.topPanel.UpdateTooltips();
			}
			if (this.orderEntry != null)
			{
				this.orderEntry.Localize();
			}
			if (this.statusBar != null)
			{
				this.statusBar.Localize();
			}
		}
		
		/// <summary>
		/// Both grids receive every key.
		/// </summary>
		public void ForwardKeys(System.Windows.Forms.Keys KeysPressed, bool keyDown)
		{
			this.bidsTable.ProcessKeys(KeysPressed, keyDown);
			this.asksTable.ProcessKeys(KeysPressed, keyDown);
		}
		
		/// <summary>
		/// Linear search with a 1e-9 tolerance, so 1.1 and 1.1000000001 count as equal. Returns -1
		/// when the price is absent.
		/// </summary>
		public int FindPriceLevel(double price)
		{
			for (int i = 0; i < this.PriceLevels.Count; i++)
			{
				if (System.Math.Abs(this.PriceLevels[i] - price) < 0.000000001)
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Skips prices already present within the tolerance, so the list holds no near-duplicates.
		/// </summary>
		public void AddPriceLevel(double price)
		{
			if (this.FindPriceLevel(price) < 0)
			{
				this.PriceLevels.Add(price);
			}
		}
		
		public void RemovePriceLevel(double price)
		{
			int index = this.FindPriceLevel(price);
			if (index >= 0)
			{
				this.PriceLevels.RemoveAt(index);
			}
		}
		
		/// <summary>
		/// Exact, case-sensitive match; duplicates are skipped.
		/// </summary>
		public void AddMarketMakerKey(string value)
		{
			if (!this.MarketMakerKeys.Contains(value))
			{
				this.MarketMakerKeys.Add(value);
			}
		}
		
		/// <summary>
		/// Only marks the grids for redraw, so all quotes that arrive within one 200 ms tick lead
		/// to a single rebuild. The status bar quote is refreshed at once.
		/// </summary>
		public void newQuote(QuoteMessage message)
		{
			this.NeedsRedraw = true;
			if (this.statusBar != null)
			{
				this.statusBar.RefreshQuote();
			}
		}
		
		/// <summary>
		/// Server time is in 100 ns ticks, so this returns true once more than 0.1 s, or 0.3 s when
		/// doubled, has passed since the last recorded order change. The current time goes out
		/// through now.
		/// </summary>
		public bool IsRefreshDue(bool doubled, out long now)
		{
			now = Utils.GetServerTime().Ticks;
			long elapsed = now - this.lastOrderChangeTicks;
			if (elapsed > (doubled ? 3000000 : 1000000))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Updates the order entry's lot display, then replays the last quote, each day bar and the
		/// book's price message into the toolbar. It needs both an instrument and the toolbar, and
		/// errors are swallowed.
		/// </summary>
		public void ReloadQuoteData(bool showLots)
		{
			try
			{
				if (this.orderEntry != null)
				{
					this.orderEntry.UpdateLots(showLots);
				}
				this.NeedsRedraw = true;
				Quote1Message lastQuote = null;
				if (this.Instrument2 != null && this.topPanel != null)
				{
					lastQuote = this.Instrument2.GetLastQuote(QuoteValid.FollowStockpile);
					this.topPanel.newQuote(lastQuote);
					AppContext2.Level2Book level2Book = (this.Instrument2 == null || ((Calendar.InstrumentBase)this.Instrument2).DataCache == null) ? null : ((AppContext2.Level2Book)((Calendar.InstrumentBase)this.Instrument2).DataCache.GetLevel2Book());
					if (level2Book != null)
					{
						InstrumentDayBarMessage[] array = this.Instrument2.InstrumentDayInfo.GetDayBars();
						for (int i = 0; i < array.Length; i++)
						{
							InstrumentDayBarMessage dayBar = array[i];
							this.topPanel.newQuote(dayBar);
						}
						InstrumentPricesMessage pMes = level2Book.GetPrices((this.Instrument2 == null) ? null : this.Instrument2.InstrumentDescription);
						if (pMes != null)
						{
							this.topPanel.newQuote(pMes);
						}
					}
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Per-tick refresh of the status bar quote, the toolbar's mouse-trading button and the
		/// order entry. Errors are swallowed.
		/// </summary>
		public void TickUpdate()
		{
			try
			{
				if (this.statusBar != null)
				{
					this.statusBar.RefreshQuote();
				}
				if (this.topPanel != null)
				{
					this.topPanel.RefreshMouseTradingButton();
				}
				if (this.orderEntry != null)
				{
					this.orderEntry.Tick();
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Called every fourth timer tick, on the timer thread.
		/// </summary>
		public void RecalculateTotals()
		{
			if (this.orderEntry != null)
			{
				this.orderEntry.RecalculateTotal();
			}
			if (this.topPanel != null)
			{
				this.topPanel.FlushPendingUpdates();
			}
			if (this.statusBar != null)
			{
				this.statusBar.UpdateTotals();
			}
		}
		
		/// <summary>
		/// Builds a Level2 element with Asks and Bids children holding each grid's settings, plus
		/// MDTopPanelSett when the toolbar has a layout. On error, the partly filled element is
		/// still returned after logging.
		/// </summary>
		public System.Xml.XmlElement SaveSettings()
		{
			System.Xml.XmlElement xmlElement = Localization.XmlDocumentFactory.Document.CreateElement("Level2");
			try
			{
				System.Xml.XmlElement xmlElement2 = Localization.XmlDocumentFactory.Document.CreateElement("Asks");
				xmlElement2.AppendChild(this.asksTable.SettingsXml);
				xmlElement.AppendChild(xmlElement2);
				System.Xml.XmlElement xmlElement3 = Localization.XmlDocumentFactory.Document.CreateElement("Bids");
				xmlElement3.AppendChild(this.bidsTable.SettingsXml);
				xmlElement.AppendChild(xmlElement3);
				if (this.topPanel != null && this.topPanel.LayoutXml != null)
				{
					System.Xml.XmlElement xmlElement4 = Localization.XmlDocumentFactory.Document.CreateElement("MDTopPanelSett");
					xmlElement4.AppendChild(this.topPanel.LayoutXml);
					xmlElement.AppendChild(xmlElement4);
				}
			}
			catch (System.Exception e)
			{
				Utils.Log(e);
			}
			return xmlElement;
		}
		
		/// <summary>
		/// Reads the first child of each known element in any order and ignores other names.
		/// applyOnlyTable skips the toolbar layout. Errors are logged by message only.
		/// </summary>
		public void LoadSettings(System.Xml.XmlElement xml, bool applyOnlyTable)
		{
			try
			{
				for (int i = 0; i < xml.ChildNodes.Count; i++)
				{
					if (xml.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && xml.ChildNodes[i].Name == "Asks")
					{
						this.asksTable.SettingsXml = (((xml.ChildNodes[i] as System.Xml.XmlElement).ChildNodes[0] as System.Xml.XmlElement));
					}
					if (xml.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && xml.ChildNodes[i].Name == "Bids")
					{
						this.bidsTable.SettingsXml = (((xml.ChildNodes[i] as System.Xml.XmlElement).ChildNodes[0] as System.Xml.XmlElement));
					}
					if (!applyOnlyTable && xml.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && xml.ChildNodes[i].Name == "MDTopPanelSett" && (xml.ChildNodes[i] as System.Xml.XmlElement).ChildNodes.Count > 0 && this.topPanel != null)
					{
						this.topPanel.LayoutXml = (((xml.ChildNodes[i] as System.Xml.XmlElement).ChildNodes[0] as System.Xml.XmlElement));
					}
				}
			}
			catch (System.Exception e)
			{
				Utils.Log("Level2Panel::XMLSettings::Set = " + e.Message, System.Array.Empty<object>());
			}
		}
		
		/// <summary>
		/// Places order type 10030 with side 10001, the sell value in HandleTradeClick, at the last
		/// quote's ask-spread price for the order entry's quantity. It does nothing without a last
		/// quote.
		/// </summary>
		public void PlaceAskSpreadOrder()
		{
			double amount = (double)this.orderEntry.Quantity;
			double price = 0.0;
			if (this.instrument.LastQuote != null)
			{
				price = this.instrument.LastQuote.AskSpread(this.orderEntry.GetAccount(), this.instrument);
				App.Scalper.ScalperControl.PlaceOrder(this.orderEntry.OrderProcessor, this.instrument, this.orderEntry.GetAccount(), 10030, price, 10001, amount, this.orderEntry.Duration, this.orderEntry.OrderProcessor.ProductType, 0.0, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, true);
			}
		}
		
		/// <summary>
		/// The mirror of PlaceAskSpreadOrder: side 10000 at the bid-spread price.
		/// </summary>
		public void PlaceBidSpreadOrder()
		{
			double amount = (double)this.orderEntry.Quantity;
			double price = 0.0;
			if (this.instrument.LastQuote != null)
			{
				price = this.instrument.LastQuote.BidSpread(this.orderEntry.GetAccount(), this.instrument);
				App.Scalper.ScalperControl.PlaceOrder(this.orderEntry.OrderProcessor, this.instrument, this.orderEntry.GetAccount(), 10030, price, 10000, amount, this.orderEntry.Duration, this.orderEntry.OrderProcessor.ProductType, 0.0, false, false, 0.0, null, false, 0.0, null, false, 0.0, 0, true);
			}
		}
		
		/// <summary>
		/// Prefers the connection's source list when it has entries. Otherwise it collects the
		/// non-empty sources from every level on both sides, without duplicates. The result is an
		/// empty list when there is no book either.
		/// </summary>
		public System.Collections.Generic.List<string> GetDistinctSources()
		{
			System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
			IOrderEntryView.ISourceList sourceList = AppContext2.AppContext.CurrentUser().Connection.DCache.GetSourceList(this.Instrument2);
			if (sourceList != null && sourceList.GetCount() > 0)
			{
				return sourceList.GetSources();
			}
			CoreTypes.Level2Stack bidsStack;
			CoreTypes.Level2Stack asksStack;
			if (this.TryGetLevel2(out bidsStack, out asksStack))
			{
				System.Collections.Generic.IEnumerable<CoreTypes.Level2Entry> orders = bidsStack.GetAllLevels();
				System.Collections.Generic.IEnumerable<CoreTypes.Level2Entry> orders2 = asksStack.GetAllLevels();
				result = (from v in orders.Union(orders2)
				where !System.String.IsNullOrEmpty(v.Quote.Source)
				select v.Quote.Source).Distinct().ToList<string>();
			}
			return result;
		}
		
		/// <summary>
		/// Returns scalper columns
		/// </summary>
		public QuickTables.ColumnSet GetBidsGrid()
		{
			return this.bidsTable;
		}
		
		/// <summary>
		/// Apply scalper columns
		/// </summary>
		/// <param name="columns">Columns to apply</param>
		public void ApplyGridColumns(System.Collections.Generic.List<QuickTables.TableColumnInfo> columns)
		{
			this.bidsTable.ApplyColumns(columns);
			this.asksTable.ApplyColumns(columns);
		}
		
		/// <summary>
		/// Timer callback on a pool thread. It redraws when flagged and, every fourth tick,
		/// recalculates totals.
		/// </summary>
		private void OnRefreshTimer(object obj)
		{
			if (this.timerBusy)
			{
				return;
			}
			this.timerBusy = true;
			this.tickCounter++;
			if (this.NeedsRedraw)
			{
				// Cleared before the redraw. A quote arriving during RedrawTables sets the flag
				// again and is drawn on the next tick.
				this.NeedsRedraw = false;
				this.RedrawTables();
			}
			// tickCounter runs 1, 2, 3, 4; at 4 it resets and totals are recalculated, about every
			// 800 ms.
			if (this.tickCounter > 3)
			{
				this.tickCounter = 0;
				this.RecalculateTotals();
			}
			this.timerBusy = false;
		}
		
		/// <summary>
		/// Ignores orders for other instruments. The stored time moves only when more than 0.1 s
		/// has passed since it was last set: changes at 0, 0.05 and 0.12 s leave it at 0, 0 and
		/// 0.12 s.
		/// </summary>
		private void OnOrderChanged(DataCache sender, Calendar.Order order)
		{
			if (order != null && Calendar.NumberFormat.IsSameInstrument(order.InstrumentId, this.instrument))
			{
				long ticks = Utils.GetServerTime().Ticks;
				if (ticks - this.lastOrderChangeTicks > 1000000L)
				{
					this.lastOrderChangeTicks = ticks;
				}
				this.NeedsRedraw = true;
			}
		}
		
		/// <summary>
		/// Retries the pending last-bid click once the first Quote1Message arrives.
		/// </summary>
		private void OnOrderEntryQuote(object sender, QuoteMessage message)
		{
			if (message is Quote1Message && this.lastBidPricePending)
			{
				this.lastBidPricePending = false;
				this.RaiseLastBidPrice();
			}
		}
		
		/// <summary>
		/// Keeps scrollBarVisible current, which UpdateScrollBar reads to avoid queuing needless
		/// Show and Hide calls.
		/// </summary>
		private void OnScrollBarVisibleChanged(object sender, System.EventArgs e)
		{
			this.scrollBarVisible = this.scrollBar.Visible;
		}
		
		/// <summary>
		/// Both grids follow the scroller's value, so they scroll together.
		/// </summary>
		private void OnScrollBarValueChanged(object sender, System.EventArgs e)
		{
			this.bidsTable.SetFirstVisibleRow(this.scrollBar.Value);
			this.asksTable.SetFirstVisibleRow(this.scrollBar.Value);
		}
		
		/// <summary>
		/// The bids grid takes half of the grid area, and the asks grid fills what remains beside
		/// the scroller.
		/// </summary>
		private void OnTablesResize(object sender, System.EventArgs e)
		{
			if (this.bidsTable != null)
			{
				this.bidsTable.Width = this.tablesPanel.Width / 2;
			}
			this.UpdateScrollBar(false);
		}
		
		/// <summary>
		/// In Histogram mode, paints the Size cell of quote rows itself: the row background, a bar
		/// whose width is volume divided by the side's largest size times the cell width, then the
		/// text. Handled stops the grid's own painting. With largest 500, volume 250 and width 80,
		/// the bar is 40 pixels, starting at X + 40 in the bids grid when RightToLeftBars is set.
		/// </summary>
		private void OnCellPaint(object sender, QuickTableColumns.Level2PaintEventArgs ev)
		{
			if (this.DepthMode != ColoringMethod.Histogram)
			{
				return;
			}
			if (ev.Column != QuickTableColumns.Level2Column.Size)
			{
				return;
			}
			QuickTableColumns.Level2Item level2Item = ev.Item as QuickTableColumns.Level2Item;
			if (level2Item == null)
			{
				return;
			}
			QuickTableColumns.Level2Grid grid = (QuickTableColumns.Level2Grid)sender;
			bool isAskTable = grid == this.asksTable;
			double maxVolume = isAskTable ? this.askMaxVolume : this.bidMaxVolume;
			ev.Graphics.FillRectangle(this.rowBackBrush, ev.Bounds);
			if (maxVolume != 0.0)
			{
				if (ev.Bounds.Width != 0)
				{
					int width = (int)(level2Item.Volume / maxVolume * (double)ev.Bounds.Width);
					System.Drawing.Rectangle rect;
					if (this.RightToLeftBars && !isAskTable)
					{
						rect = new System.Drawing.Rectangle(ev.Bounds.X + ev.Bounds.Width - width, ev.Bounds.Y, width, ev.Bounds.Height);
					}
					else
					{
						rect = new System.Drawing.Rectangle(ev.Bounds.X, ev.Bounds.Y, width, ev.Bounds.Height);
					}
					ev.Graphics.FillRectangle(this.sizeBarBrush, rect);
				}
			}
			if (this.histogramForeBrush != null)
			{
				Ui2.ComboHelper.DrawText(ev.Graphics, ev.Text, grid.Font, this.histogramForeBrush, ev.TextBounds, ev.Format);
			}
			ev.Handled = true;
		}
		
		/// <summary>
		/// Mirrors a column resize onto the other grid.
		/// </summary>
		private void OnTableColumnResized(object sender, QuickTableColumns.ColumnResizedEventArgs e)
		{
			QuickTableColumns.Level2Grid otherTable = (sender == this.bidsTable) ? this.asksTable : this.bidsTable;
			if (otherTable != null)
			{
				otherTable.ResizeColumn(e.Column, e.Width);
			}
		}
		
		/// <summary>
		/// Both moved columns are replayed, so a swap in one grid is repeated in the other.
		/// </summary>
		private void OnTableColumnsMoved(object sender, QuickTableColumns.ColumnsMovedEventArgs e)
		{
			QuickTableColumns.Level2Grid otherTable = (sender == this.bidsTable) ? this.asksTable : this.bidsTable;
			if (otherTable != null)
			{
				otherTable.MoveColumn(e.FirstColumn, e.FirstIndex);
				otherTable.MoveColumn(e.SecondColumn, e.SecondIndex);
			}
		}
		
		/// <summary>
		/// Mirrors column visibility onto the other grid.
		/// </summary>
		private void OnTableColumnVisibilityChanged(object sender, QuickTableColumns.ColumnVisibilityEventArgs e)
		{
			QuickTableColumns.Level2Grid otherTable = (sender == this.bidsTable) ? this.asksTable : this.bidsTable;
			if (otherTable != null)
			{
				otherTable.SetColumnVisible(e.Column, e.Visible);
			}
		}
		
		/// <summary>
		/// Does nothing while trading is locked or disabled, or when no row is under the mouse. The
		/// left button buys and any other button sells, and a click on an own-order row cancels
		/// that order whatever the button.
		/// </summary>
		private void OnTableMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (Utils.IsTradingLocked())
			{
				return;
			}
			if (!this.TradingEnabled)
			{
				return;
			}
			QuickTableColumns.Level2Grid grid = (QuickTableColumns.Level2Grid)sender;
			QuickTableColumns.Level2Row hoveredRow = grid.HoveredRow;
			if (hoveredRow == null)
			{
				return;
			}
			this.HandlePriceClick(grid);
			this.HandleTradeClick(hoveredRow, e.Button == System.Windows.Forms.MouseButtons.Left);
		}
		
		/// <summary>
		/// Accepts an object array or a single string. The loop body always returns, so only the
		/// first element decides: Move for a quote row with an order stack while trading is
		/// enabled, Copy for an exact type match in AcceptedDropTypes, and None otherwise. An empty
		/// array gets Copy.
		/// </summary>
		private void OnTableDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			object[] array = null;
			if (e.Data.GetDataPresent(typeof(object[])))
			{
				array = (object[])e.Data.GetData(typeof(object[]));
			}
			else
			{
				if (e.Data.GetDataPresent(typeof(string)))
				{
					array = new object[]
					{
						e.Data.GetData(typeof(string))
					};
				}
			}
			if (array != null && this.AcceptedDropTypes != null)
			{
				object[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					object o = array2[i];
					bool flag = true;
					App.Assets.Level2QuoteRow quoteRow = o as App.Assets.Level2QuoteRow;
					if (quoteRow != null && quoteRow.Stack != null && this.TradingEnabled)
					{
						e.Effect = System.Windows.Forms.DragDropEffects.Move;
						return;
					}
					System.Type[] array4 = this.AcceptedDropTypes;
					for (int j = 0; j < array4.Length; j++)
					{
						System.Type type = array4[j];
						if (o.GetType() == type)
						{
							flag = false;
						}
					}
					if (flag)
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
			e.Effect = System.Windows.Forms.DragDropEffects.None;
		}
		
		/// <summary>
		/// A string takes precedence over an object array. If string data is present but null,
		/// nothing is handled, because the array branch is not tried.
		/// </summary>
		private void OnTableDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(string)))
			{
				object data = e.Data.GetData(typeof(string));
				if (data != null)
				{
					this.HandleDrop(new object[]
					{
						data
					}, sender);
					return;
				}
			}
			else
			{
				if (e.Data.GetDataPresent(typeof(object[])))
				{
					object[] array = (object[])e.Data.GetData(typeof(object[]));
					if (array != null)
					{
						this.HandleDrop(array, sender);
					}
				}
			}
		}
		
		/// <summary>
		/// Called when [mouse wheel].
		/// </summary> 
		protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			try
			{
				int steps = e.Delta / 120;
				int newValue = this.scrollBar.Value - steps;
				if (newValue > -1 && newValue <= this.scrollMaximum)
				{
					this.scrollBar.Value = newValue;
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Disposes the specified disposing.
		/// </summary> 
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (this.refreshTimer != null)
				{
					this.refreshTimer.Change(-1, -1);
					this.refreshTimer.Dispose();
				}
				System.Action<DataCache, Calendar.Order> orderHandler = new System.Action<DataCache, Calendar.Order>(this.OnOrderChanged);
				AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().RemoveOrderAddedHandler(orderHandler);
				AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().RemoveOrderChangedHandler(orderHandler);
				AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().RemoveOrderRemovedHandler(orderHandler);
				AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().RemoveOrderFilledHandler(new AppContext2.OrderEventHandler(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().RemoveOrderRejectedHandler(new AppContext2.OrderEventHandler(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().RemoveOrderCancelledHandler(new AppContext2.OrderEventHandler(this.OnOrderChanged));
				AppContext2.AppContext.CurrentUser().Connection.GetOrderEvents().RemoveOrderReplacedHandler(orderHandler);
				this.UnsubscribeInstrument(this.instrument);
				if (disposing)
				{
					// Goes through the Instrument2 setter, which also empties the grids and clears
					// the status bar's instrument.
					this.Instrument2 = null;
					if (this.rowBackBrush != null) this.rowBackBrush.Dispose();
					if (this.sizeBarBrush != null) this.sizeBarBrush.Dispose();
					if (this.histogramForeBrush != null) this.histogramForeBrush.Dispose();
				}
				if (this.topPanel != null)
				{
					this.topPanel.Detach();
				}
				if (this.orderEntry != null)
				{
					this.orderEntry.QuoteReceived -= this.OnOrderEntryQuote;
				}
				base.Dispose(disposing);
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Get color for Mode - STANDARD.
		/// </summary>
		public static System.Drawing.Color GetBarColor(System.Drawing.Color MostSaturatedBidBackColor, System.Drawing.Color MostSaturatedAskBackColor, bool isBidTable, double minVolume, double deltaVolume, double size)
		{
			System.Drawing.Color baseColor = isBidTable ? MostSaturatedBidBackColor : MostSaturatedAskBackColor;
			double normalized_value = (size - minVolume) / deltaVolume;
			int alpha = double.IsNaN(normalized_value) ? 25 : (25 + (int)(230.0 * normalized_value));
			alpha = System.Math.Min(alpha, 255);
			alpha = ((deltaVolume < 0.0) ? 255 : alpha);
			return System.Drawing.Color.FromArgb(alpha, (int)baseColor.R, (int)baseColor.G, (int)baseColor.B);
		}
		
		/// <summary>
		/// Leaves the scroller at maximum 1 and value 1, through the non-positive branch of
		/// SetScrollRange.
		/// </summary>
		private void ResetScrollRange()
		{
			this.SetScrollRange(0, 0);
		}
	}
}
