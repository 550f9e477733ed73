using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The order entry's controls and state, which its pieces share (the designer part of the
	/// panel, NewStyleOrderEntryPanel2.Designer.cs, creates most controls; the ones no piece creates are
	/// created here, as the designer did).
	/// </summary>
	public partial class NewStyleOrderEntryPanel2
	{
		// The order being entered is the base's order processor; the pieces name it orderModel and editedOrder.
		protected IOrderProcessor orderModel { get { return orderProcessor; } }
		protected IOrderProcessor editedOrder { get { return orderProcessor; } }
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel CounterpartyLabel;
		protected Account account;
		protected ComboBox accountAdvancedComboBox = new ComboBox();
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel accountLabel;
		protected AppSettings.ScrollablePanel advancedControlPanel;
		protected Panel advancedControlsPanel = new Panel();
		protected Panel advancedPanel = new Panel();
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel amountLabel;
		protected AdvancedPanel amountPanel;
		protected int amountPrecision;
		protected bool autoFill;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton butSizeSettings;
		protected Panel buttonsPanel;
		protected ToolStripMenuItem buyRadio = new ToolStripMenuItem();
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton buySideCheckBox;
		protected bool canClosePositions;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
		protected bool cancelOnly;
		protected AdvancedPanel cancelPanel;
		protected Label cancelRequestLabel = new Label();
		protected Panel cancelRequestPanel = new Panel();
		protected Label channelLabel = new Label();
		protected ToolStripMenuItem chartMenuItem;
		protected AccountLookup.AccountLookup2 cmbAccount;
		protected System.ComponentModel.Container components;
		protected Panel containerPanel = new Panel();
		protected Grid.AccountToolStrip contextMenuStrip;
		protected bool controlsBlocked;
		protected int controlsWidth;
		protected ToolStripMenuItem copyPanelMenuItem;
		protected Label counterpartyLabel = new Label();
		protected string currAccountText;
		protected bool currAllowTrailingStopForSL;
		protected object currCustomData;
		protected OrderMarketDataControl currMarketDataControlNew;
		protected string currOppositeText;
		protected string currSettingsText;
		protected SltpPanel currSlTpControl;
		protected string currStoredText;
		protected Instrument2 currSymbol;
		protected string currTag;
		protected Account currentAccount;
		protected int currentFromOperation;
		protected Instrument2 currentInstrument;
		protected int currentOrderType;
		protected decimal? currentPrice;
		protected decimal? currentStopPrice;
		protected int? currentTif;
		protected Panel custOEPanel = new Panel();
		protected double depthQuantity;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel disclosedLabel;
		protected Panel disclosedPanel = new Panel();
		protected Label disclosedQtyLabel = new Label();
		protected NumericInput disclosedQtyNumeric;
		protected double disclosedQuantity;
		protected bool disposed;
		protected string entrySource;
		protected Label extraLabel = new Label();
		protected Panel floatPanel = new Panel();
		protected ComboBox groupFilterComboBox = new ComboBox();
		protected ComboBox groupSelectComboBox = new ComboBox();
		protected bool hasOrderTypes;
		protected Panel headerPanel = new Panel();
		protected bool hideAccounts;
		protected bool hidePlaceButtons;
		protected HintProvider hintProvider;
		protected AppSettings.ClickableImageBox imageRiskDetailsPanel;
		protected Label infoLabel = new Label();
		protected Panel infoPanel = new Panel();
		protected Panel initialMarginPanel = new Panel();
		protected Instrument2 instrument;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel instrumentLabel;
		protected bool instrumentLocked;
		protected InstrumentTypeEnum instrumentType;
		protected bool instrumentUpdatePending;
		protected bool isBuyAllowed;
		protected bool isCopyAllowed;
		protected bool isCounterpartyAllowedForClient;
		protected bool isDialogMode;
		protected bool isExternalSource;
		protected bool isLoadingSettings;
		protected bool isPopulating;
		protected bool isPopulatingTifs;
		protected bool isSellAllowed;
		protected bool isUpdatingLots;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labAmount;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labCancelInfo;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labSLApprox;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labSLApproxValue;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labSLRisk;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labSLRiskValue;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labTPApprox;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labTPApproxValue;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labTPRisk;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labTPRiskValue;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labelProductType;
		protected Account lastAccount;
		protected Instrument2 lastInstrument;
		protected Quote1Message lastLevel1Quote;
		protected int lastOrderTypeId;
		protected Quote1Message lastQuote;
		protected Account lastSelectedAccount;
		protected Instrument2 lastSymbol;
		protected Quote1Message lastValidQuote;
		protected int leftOffset;
		protected ToolStripMenuItem level2MenuItem;
		protected static bool limitOrderButtonsVisible;
		protected int limitPrice;
		protected long lotsUpdateStamp;
		protected ComboBox mainMamComboBox = new ComboBox();
		protected MarginInfoControl marginInfoControl;
		protected ToolStripMenuItem marginInfoMenuItem;
		protected ToolStripMenuItem marginRadioButton = new ToolStripMenuItem();
		protected double maxQuantity;
		protected ToolStripSeparator menuSeparator;
		protected double minQuantity;
		protected ToolStripMenuItem newMenuItem;
		protected bool oE_AddBidAddAsk;
		protected bool oE_ShowBuyMarketSellMarket;
		protected bool oE_ShowSellBidBuyASk;
		protected bool oE_Small;
		protected bool optionLiquidationPermitted;
		protected bool optionTradingPermitted;
		protected ToolStripMenuItem optionsMenuItem;
		protected Panel optionsPanel = new Panel();
		protected Account orderAccount;
		protected List<Account> orderAccounts;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox orderClassSubTypeComboBox;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox orderClassTypeComboBox;
		protected Panel orderInfoPanel = new Panel();
		protected System.Collections.Hashtable orderParams;
		protected Panel orderParamsPanel = new Panel();
		protected int orderType;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel orderTypeLabel;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox orderTypeList;
		protected Panel orderTypeParamsPanel = new Panel();
		protected Panel overlayPanel = new Panel();
		protected Panel panel1;
		protected bool panelActive;
		protected ToolStrip panelContextMenu = new ToolStrip();
		protected AdvancedPanel panelRiskSL;
		protected AdvancedPanel panelRiskTP;
		protected Panel parametersPanel = new Panel();
		protected string pendingAccountName;
		protected Quote1Message pendingQuote;
		protected decimal? pendingSlOffset;
		protected decimal? pendingTpOffset;
		protected Panel placeButtonsPanel = new Panel();
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton placeOrderButton;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel powerOfAttorneyLabel;
		protected Panel powerOfAttorneyPanel = new Panel();
		protected Quote1Message previousQuote;
		protected Color priceDownColor;
		protected double priceFactor;
		protected string priceFormat;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox productType;
		protected Label productTypeLabel = new Label();
		protected List<ProductType> productTypes;
		protected Panel propertiesPanel = new Panel();
		protected double quantity;
		protected string quantityFormat;
		protected Label quantityLabel = new Label();
		protected OrderEntry.NumericComboControl quantityNumeric;
		protected bool rebuilding;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel receivedByLabel;
		protected static Color riskDefaultColor;
		protected bool riskDetailsExpanded;
		protected Label riskDetailsLabel = new Label();
		protected AdvancedPanel riskDetailsPanel;
		protected static Color riskHoverColor;
		protected Panel riskPanel = new Panel();
		protected AdvancedPanel risksPanel;
		protected int selectedAccountConditionalOrdersLimit;
		protected int selectedAccountHistoryLimit;
		protected int selectedTradeMode;
		protected ToolStripMenuItem sellRadio = new ToolStripMenuItem();
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton sellSideCheckBox;
		protected bool sendExecOpt;
		protected bool sendWhileLocked;
		protected AdvancedPanel separatorPanelSymbol;
		protected Label setRisksLabel = new Label();
		protected bool showStopLoss;
		protected bool showTakeProfit;
		protected bool showingTicket;
		protected int sideAction;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel sideLabel;
		protected Label slApproxLossLabel = new Label();
		protected Label slLossValueLabel = new Label();
		protected Label slRiskLabel = new Label();
		protected Label slRiskValueLabel = new Label();
		protected bool slTpEditAvailable;
		protected OrderEntry.SltpPanel sltpPanel = new OrderEntry.SltpPanel();
		protected decimal stopPrice;
		protected Label strategyLabel = new Label();
		protected Instrument2 subscribedSymbol;
		protected Label symbolLabel = new Label();
		protected AccountLookup.AdvancedSymbolLookup symbolsLookup;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel tifLabel;
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox tiffButtonList;
		protected Label titleLabel = new Label();
		protected com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel toAccountLabel;
		protected AdvancedPanel toAccountPanel;
		protected AccountLookup.UserLookup toUsersLookup;
		protected Label tpApproxProfitLabel = new Label();
		protected Label tpProfitValueLabel = new Label();
		protected Label tpRiskLabel = new Label();
		protected Label tpRiskValueLabel = new Label();
		protected Account trackedAccount;
		protected List<Account> trackedAccounts;
		protected bool tradeViaOe;
		protected ToolStripMenuItem tradesMenuItem;
		protected bool trailingStopEnabled;
		protected Label typeLabel = new Label();
		protected bool updatingTif;
		protected bool useSlTp;
		protected AccountLookup.UserLookup usersLookup;
		protected decimal volume;
		protected AdvancedComboBox accountCombo = new AdvancedComboBox();
		protected AdvancedComboBox channelCombo = new AdvancedComboBox();
		protected AdvancedButton buyButton = new AdvancedButton();
		protected AdvancedButton sellButton = new AdvancedButton();
		protected AdvancedButton sendButton = new AdvancedButton();
		protected AdvancedButton cancelRequestButton = new AdvancedButton();
		protected AdvancedButton riskDetailsButton = new AdvancedButton();
		protected ToolStrip menuStrip = new ToolStrip();
		protected PictureBox statusPictureBox = new PictureBox();
		protected Panel priceBox = new Panel();
		protected Panel quantityBox = new Panel();
		protected Panel stopLossBox = new Panel();
		protected Panel takeProfitBox = new Panel();
		protected Panel separatorPanel2 = new Panel();
		protected Panel pnlAdditionalInHeader = new Panel();
		protected Label amountHint = new Label();

		/// <summary>A place-order hook: gets the order's parameters instead of the panel sending it.</summary>
		public delegate void OrderEventHandler(object sender, Hashtable orderParams);
		/// <summary>Told the order type of an order about to be sent.</summary>
		public delegate void BeforeSubmitOrderHandler(int orderType);

		// The handlers behind the panel's events (PlaceOrderRequested, QuoteReceived, OrderTypeChanged, DefaultSet).
		private OrderEventHandler OnPlaceOrder;
		private Action<object, QuoteMessage> OnQuote;
		private EventHandler OrderTypeCanged;
		private EventHandler SetDefaultEvent;

		// The order type picked in the order-type list, and the properties it edits.
		protected OrderType2 selectedOrderType;
		protected ArrayList dynProperties;
		protected ArrayList advancedProperties;
		protected ArrayList orderProperties;
		protected Dictionary<int, ArrayList> recoverableProperties = new Dictionary<int, ArrayList>();
		protected List<ProductType> availableProductTypes = new List<ProductType>();
		protected Hashtable dialogParams;
		// Where the order-type parameter panel is parked while no order type shows parameters.
		protected Point hiddenLocation = new Point(-10000, -10000);
		protected Point advancedPanelLocation;
		protected AdvancedComboBox CounterpartyList;
		protected SlTpControl sltpControl;
		protected AdvancedComboBox tifButtonList { get { return tiffButtonList; } }
		protected OrderEntry.NumericComboControl quantityControl { get { return quantityNumeric; } }

		// The designer pieces create one control for each of these lists (InitializeComponent2 the tif,
		// product type and counterparty lists, InitializeComponent the order types); the other pieces
		// reach the same control under other names.
		protected AdvancedComboBox receivedByList = new AdvancedComboBox();
		protected AdvancedComboBox powerOfAttorneyList = new AdvancedComboBox();
		protected AdvancedComboBox tifList { get { return tiffButtonList; } }
		protected AdvancedComboBox tifCombo { get { return tiffButtonList; } }
		protected AdvancedComboBox tifAdvancedComboBox { get { return tiffButtonList; } }
		protected AdvancedComboBox productTypeCombo { get { return productType; } }
		protected AdvancedComboBox productTypeList { get { return productType; } }
		protected AdvancedComboBox productTypeAdvancedComboBox { get { return productType; } }
		protected AdvancedComboBox counterpartyCombo { get { return CounterpartyList; } }
		protected AdvancedComboBox counterpartyList { get { return CounterpartyList; } }
		protected AdvancedComboBox counterpartyAdvancedComboBox { get { return CounterpartyList; } }
		protected AdvancedComboBox orderTypeCombo { get { return orderTypeList; } }
		protected AdvancedComboBox advancedComboOrderType { get { return orderTypeList; } }
		protected AdvancedComboBox receivedByCombo { get { return receivedByList; } }
		protected AdvancedComboBox trandingIdeaReceivedByAdvancedComboBox { get { return receivedByList; } }
	}
}
