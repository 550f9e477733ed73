using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Scalper
{
	/// <summary>
	/// The state of ScalperControl that its pieces read and write (instrument, account and position, the
	/// ladder's prices and layout rectangles, the switches of its settings, colours, brushes, pens, fonts,
	/// cursors and texts). The settings pieces store and restore these through Properties and callBack.
	/// </summary>
	partial class ScalperControl
	{
		// What the ladder trades
		private Trading.Orders.IInstrument instrument;
		private com.TalnoNor.Trading.cache.Account account;
		private OrderTypes.Position2 currentPosition;
		private com.TalnoNor.Trading.controls.element.Scalper.ScalperProductType productType;

		// Prices
		private double bid;
		private double ask;
		private double bestBid;
		private double bestAsk;
		private double firstClickPrice = -1.0;
		private double lastClickPrice;
		private double positionPrice;
		private double scalperLevelPrice;
		private double fixedLevelPrice;
		private double m_entryStartDragPrice;
		private double mouseDownCenterPrice;
		private double maxBidVolume;
		private double maxAskVolume;
		private double totalBidVolume;
		private double totalAskVolume;
		private double limitPosition;
		private double highlightedPrice; // the hovered price the ladder highlights, -1 when none
		private Queue<double> centerQueue = new Queue<double>();

		// Order settings
		private double stopLossLimitOffset;
		private double stopLossStep;
		private double takeProfitStep;
		private double stopLossPercent;
		private double takeProfitPercent;
		private double stopLossValue;
		private double takeProfitValue;
		private double trailingStopValue;
		private double slippageTicks;
		private double defaultOffset;
		private double marketOffset;
		private double awayOffset;
		private double closerOffset;
		private int awayLevelCount;
		private int closerLevelCount;
		private double slPointsOffset;
		private double tpPointsOffset;
		private double slTicksOffset;
		private double tpTicksOffset;
		private double? slActivationPrice;
		private bool slTrailing;
		private com.TalnoNor.Trading.util.OffsetModeView offsetMode;
		private com.TalnoNor.Trading.util.OffsetModeView slOffsetMode;
		private com.TalnoNor.Trading.util.OffsetModeView tpOffsetMode;
		private com.TalnoNor.Trading.util.ScalperTradingModel buyTradingModel;
		private com.TalnoNor.Trading.util.ScalperTradingModel sellTradingModel;
		private com.TalnoNor.Trading.util.ScalperTradingModel closeTradingModel;
		private com.TalnoNor.Trading.util.ScalperTradingModel reverseTradingModel;
		private AutocenterType autocenterType;
		private CancelPopType m_primarySwitcher;
		private CancelPopType m_secondarySwitcher;
		private DragMode dragMode;
		private DragMode m_movementSource;
		// The quantity presets (the constructor makes three); the order pieces call them models, the
		// preset cells quantities.
		private ScalperModel[] quantityModels;
		private int activeModelIndex;
		private int selectedQuantityIndex;
		private int cooldownTicks;

		// Switches
		private bool useTicketRules;
		private bool isBookerMode;
		private bool isCompactMode;
		private bool isStrategyMode;
		private bool isFutureScalper;
		private bool isDerivative;
		private bool isLocked;
		private bool ignoreLock;
		private bool showSidePanel;
		private bool showPosition;
		private bool showStopLoss;
		private bool showTakeProfit;
		private bool showBidLine;
		private bool showAskLine;
		private bool showLastLine;
		private bool showPositionLine;
		private bool showLots;
		private bool showOrderEntry;
		private bool showVolumes;
		private bool showImpulse;
		private bool showBuyLines;
		private bool showSellLines;
		private bool showCloseColumn;
		private bool showProtectionRow;
		private bool showMajorGridLines;
		private bool showMinorGridLines;
		private bool weakGridVisible;
		private bool strongGridVisible;
		private bool autoCenter;
		private bool autoScroll;
		private bool needsAutocenter;
		private bool needsRebuild;
		private bool centeringInProgress;
		private bool aggregateLevels;
		private bool usePositionAmount;
		private bool usePositionQuantity;
		private bool stopOnShow;
		private bool tradingEnabled;
		private bool orderingEnabled;
		private bool canPlaceOrders;
		private bool canModifyOrders;
		private bool canClosePositions;
		private bool slTpEnabled;
		private bool slTpAllowed;
		private bool stopLossChecked;
		private bool takeProfitChecked;
		private bool stopLossAllowed;
		private bool takeProfitAllowed;
		private bool stopLossAvailable;
		private bool takeProfitAvailable;
		private bool cancewelroTofterClosePos;
		private bool cancelOrdersBeforeOpenPos;
		private bool scalperStopped;
		private OrderTypes.PositionBase selectedTrade;
		private bool selectedTradeActive;
		private bool copyLevel2Items;
		private bool useAlternateMessage;
		private bool useTraderHints;
		private bool isMouseOver;
		private bool isMouseInside;
		private bool dragStarted;
		private bool m_isInitialMovementInProgress;
		private bool m_positionWasMoved;
		private bool m_isMoveAllowed;
		private bool m_isDragAllowed;
		private bool m_showOrderLine;
		// The orders column takes clicks (HitTest's Line) while the ladder shows orders of its instrument (the
		// price levels the paint groups them into; the other rendering's hasOrders).
		private bool m_allowLineOrders => priceLevels.Count > 0;

		// Hit tests: the last one under the mouse, the one at mouse down, the one a drag started from
		private HitTestInfo2 hitInfo;
		private HitTestInfo2 hoverInfo;
		private HitTestInfo2 m_mouseInfo;
		private HitTestInfo2 m_lastMovementInfo;
		private HitTestInfo2 mouseDownHit;

		// Layout
		private int clientWidth;
		private int clientHeight;
		private int ladderWidth;
		private int marketDepthChartWidth;
		private int rowHeight;
		private int columnWidth;
		private int levelSpacing;
		private int topPadding;
		private int bottomPadding;
		private int leftPadding;
		private int minRowHeight;
		private int maxRowHeight;
		private int quantityLevels;
		private int tooltipWidth;
		private System.Collections.Generic.List<QuoteSnapshot> quoteHistory;
		private System.Collections.Generic.List<Quote3Record> tradeHistory;
		private int maxQuoteHistory;
		private int maxTradeHistory;
		private int quote3Depth;
		private int m_initMouseOffsetX;
		private int m_initMousePosX;
		private Rectangle ladderRect;
		private Rectangle headerRect;
		private Rectangle sidePanelRect;
		private Rectangle profileRect;
		private Rectangle splitterRect;
		private Rectangle backgroundRect;
		private Rectangle quantityRect1;
		private Rectangle quantityRect2;
		private Rectangle quantityRect3;
		private Rectangle stopLossRect;
		private Rectangle takeProfitRect;
		private Rectangle indicatorRect0;
		private Rectangle indicatorRect1;
		private Rectangle indicatorRect2;
		private Rectangle infoRect1;
		private Rectangle infoRect2;
		private Rectangle infoRect3;
		private Rectangle infoRect4;
		private Rectangle m_priceScaleArea;
		private Rectangle m_footerArea;
		private Rectangle m_buyArea;
		private Rectangle m_sellArea;
		private Rectangle m_orderMigrationArea;
		private Rectangle m_firstToolArea;
		private Rectangle m_secondToolArea;
		private Rectangle m_thirdToolArea;

		// Parts
		// The ladder's price scale, shared with the renderers; the layout and painting pieces call it priceScale.
		private PriceLadder.PriceLevelCalculator scaleSettings;
		private int centerLevel;
		private bool centerOnPrice;
		// The panel's "show cumulative" menu item reads and toggles the cumulative-volume bars as Cumulative.Enabled.
		public VolumeBarPainter Cumulative => volumeBarPainter;
		// The orders of the instrument grouped by price: the constructor piece (.3) creates the list, the paint piece (.4)
		// refills it as ordersByPrice, the mouse piece (.6) looks a price up in it as m_priceLevels.
		private List<PriceLevelInfo> priceLevels;

		// Colours, brushes, pens, fonts
		private Color bidColor;
		private Color askColor;
		private Color lastTradeColor;
		private Color positionColor;
		private Color buyOrderColor;
		private Color sellOrderColor;
		private Color stopColor;
		private Color targetColor;
		private Color gridColor;
		private Color textColor;
		private Color highlightColor;
		private Color weakGridColor;
		private Color strongGridColor;
		private Color gridLineColor;
		private Color textLineColor;
		private Color backgroundColor;
		private static SolidBrush buyActiveColor;
		private static SolidBrush sellActiveColor;
		// The info cells under the ladder (DrawLadderCells) are painted with the info brushes, pen and the regular
		// font that ThemeChanged makes (background, values, captions, borders); the separator beside the trader
		// buttons with the info grid's pen too.
		private Brush backgroundBrush => infoBackBrush;
		private Brush valueTextBrush => infoValueBrush;
		private Brush priceTextBrush => infoLabelBrush;
		private static Brush buyHintBrush;
		private static Brush sellHintBrush;
		private Brush bubbleBorderBrush;
		private Brush bubbleBackBrush;
		private Brush bubbleTitleBrush;
		private Brush bubbleTextBrush;
		private Pen majorGridPen;
		private Pen minorGridPen;
		private static Font hintFont;
		private Font regularFont;
		private Font boldFont;
		private static Font smallFont;
		private StringFormat textFormat;
		private StringFormat errorFormat;
		private Bitmap autoSlTpToggleImage;
		private Bitmap autoSlTpDefaultImage;

		// Cursors (the tool cursors are loaded once for all ladders)
		private static Cursor stopLossCursor;
		private static Cursor takeProfitCursor;
		private static Cursor marketCursor;
		private static Cursor closeCursor;
		private static Cursor grabCursor;
		private static Cursor groupActionCursor;
		private static Cursor ocoCursor;
		private Cursor hoverCursor;
		private Cursor m_movementCursor;
		private Cursor m_movementPrintCursor;
		private Cursor m_movementHorizontalCursor;
		private Cursor m_movementOCOHorizontalCursorRed;
		private Cursor m_movementOCOHorizontalCursorGreen;
		private Cursor m_movementLineCursor;
		private Cursor m_movementSplitCursor;
		private Cursor m_movingLimitOrderCursor;

		// Texts
		private string acc;
		private string titleText;
		private string tooltipHeader;
		private string tooltipText;
		private string errorText;
		private string errorTitle;
		private string alternateMessage;
		private string defaultMessage;
		private string minLotText;
		private string quantity1Text;
		private string quantity2Text;
		private string quantity3Text;
		private string stopLossText;
		private string takeProfitText;
		private string ticksText;
		private string quantityHeaderText;
		private string priceHeaderText;
		private string noDataText;
		private string loadingText;
		private string buyStopText;
		private string buyStopLimitText;
		private string sellStopText;
		private string sellStopLimitText;
		private string buyLimitText;
		private string sellLimitText;
		private string buyLimitHint;
		private string sellLimitHint;
		private string buyHint;
		private string sellHint;
		private string buyHintTrader;
		private string sellHintTrader;

		// Orders on their way: those dragged with the mouse (the move piece fills m_movementOrders, the
		// mouse-up and price pieces read them as draggedOrders), those whose move request is pending, the
		// ladder rows built from the book.
		private List<DraggingOrder> m_movementOrders = new List<DraggingOrder>();
		private List<DraggingOrder> modifyingOrders = new List<DraggingOrder>();
		private List<LadderItem> ladderItems;
		private HashSet<string> openedOrderIds = new HashSet<string>();
		private HashSet<string> m_placedOrderIds = new HashSet<string>();
	}
}
