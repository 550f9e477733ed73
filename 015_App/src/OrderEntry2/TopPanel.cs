/*
 * A header bar for a market-depth or quote view, holding a symbol lookup, an account lookup,
 * mouse-trading and order-entry toggle buttons, option info and settings buttons, and a
 * DetailQuoteDesign quote grid. Picking a symbol in the lookup goes through CurrentSymbol into
 * ChangeSymbol, which raises SymbolChanged, hands the instrument to the grid and moves the quote
 * subscriptions to it. Quote and instrument events only set a dirty flag, and the grid is redrawn
 * when FlushPendingUpdates is called. Account picks go through ChangeAccount, which raises
 * AccountChanged only when the first selected account changes. Options mode is fixed in the
 * constructor and must be set before InitializeComponent, which reads it.
 */
using AccountLookup;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using Positions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using ApplicationHost = Charting.UserSession;
// The plain instrument lookup (all instruments), under the name the header builds its market-depth lookup with.
using InstrumentLookupDataProvider = AccountLookup.InstrumentDataProvider;
// The session's account data (AppSession().AccountData), which the panel keeps for its account list.
using AccountData = Charting.UserSession;

namespace OrderEntry2
{
    public partial class TopPanel :
                                UserControl,
                                IQuoteListener,
                                Resources.IThemeable,
                                Charting.IStatusChangeable,
                                App.Panels.ChartSymbol
    {
        private IContainer components = null;
        private DetailQuoteDesign mQuoteDesign;
        /// <summary>
        /// Backing field for IsExpanded; it decides whether the quote grid is shown and whether a
        /// market-depth listener is subscribed.
        /// </summary>
        private bool mShowHeader = true;
        private bool mShowOptionButtons = true;
        /// <summary>
        /// Backing field for HeaderVisible, which UpdateHeight reads to decide whether the button
        /// row's height counts.
        /// </summary>
        private bool mShowHeader2 = true;
        private AccountData mUserData;
        /// <summary>
        /// Login requested through SetAccounts. RefreshAccounts gives it first priority when
        /// choosing the preselected account, then clears it, so it applies once.
        /// </summary>
        private string forcedAccLogin;
        /// <summary>
        /// Instrument description waiting to be resolved. It is stored while the symbol lookup is
        /// still empty and cleared once GetInstrumentFromSearchInstrumentAsync has looked it up.
        /// </summary>
        private LorbeVik.Cache.Instruments.InstrumentDescription mSearchInstrumentDescription;
        /// <summary>
        /// Description of the last non-null symbol chosen; UpdateMouseTradingState looks it up to
        /// check whether the instrument has a tradable route.
        /// </summary>
        private LorbeVik.Cache.Instruments.InstrumentDescription forcedSymbolID;
        private bool mMouseTradingVisible;
        private AdvancedLabel statusLabel;
        /// <summary>
        /// Dirty flag set by every quote or instrument event and consumed by FlushPendingUpdates,
        /// so bursts of events cause one grid refresh.
        /// </summary>
        private bool mDoUpdateQuote;
        /// <summary>
        /// First account of the last selection handled by ChangeAccount; it is used to skip
        /// repeated notifications and for the trading-permission check.
        /// </summary>
        private Account mAccount;
        /// <summary>
        /// Instrument whose events and listener are currently attached; UnsubscribeSymbol detaches
        /// from this one, not from the lookup's current selection.
        /// </summary>
        private IInstrument mInstrument;
        private AccountLookup2 accountsLookup;
        private AdvancedSymbolLookup symbolLookup;
        private AdvancedButton mouseTradingButton;
        private AdvancedButton oeButton;
        private Panel headerPanel;
        private ButtonPanel buttonPanel;
        private Controls2.DoubleBufferedPanel mainPanel;
        private AdvancedButton optionSettingsButton;
        private AdvancedButton optionInfoButton;

        /// <summary>
        /// Shows or hides the quote grid. Showing subscribes the market-depth listener and hiding
        /// unsubscribes it, so a collapsed header receives no depth data.
        /// </summary>
        public bool IsExpanded
        {
            get { return mShowHeader; }
            set
            {
                // Must be assigned before AddQuoteListener, which only subscribes while this flag
                // is true.
                mShowHeader = value;
                if (mQuoteDesign != null) mQuoteDesign.Visible = mShowHeader;
                if (mShowHeader)
                {
                    AddQuoteListener();
                }
                else
                {
                    RemoveQuoteListener();
                }
                UpdateHeight();
            }
        }
        /// <summary>
        /// The setter uses the lookups, buttons and quote grid without null checks, so it needs
        /// them all to exist.
        /// </summary>
        public bool ShowOptionButtons
        {
            get { return mShowOptionButtons; }
            set
            {
                symbolLookup.Visible = optionInfoButton.Visible = optionSettingsButton.Visible = mShowOptionButtons = value;
                // The mouse-trading and order-entry toggles never appear in options mode, even
                // when the buttons are shown.
                mouseTradingButton.Visible = oeButton.Visible = value && !IsOptionsMode;
                accountsLookup.ShowEnabled = value && HasMultipleAccounts();
                if (value)
                {
                    // With the button row shown, the grid sits 24 px down, under that row; with it
                    // hidden, the grid moves to the top.
                    mQuoteDesign.Location = new Point(0, 24);
                    mQuoteDesign.BringToFront();
                }
                else
                {
                    mQuoteDesign.Location = new Point(0, 0);
                }
            }
        }
        /// <summary>
        /// Height is not recomputed here; UpdateLayout or UpdateHeight picks up the change.
        /// </summary>
        public bool HeaderVisible
        {
            get { return mShowHeader2; }
            set
            {
                headerPanel.Visible = mShowHeader2 = value;
            }
        }

        public List<Account> SelectedAccounts
        {
            get { return accountsLookup.SelectedItems; }
        }
        /// <summary>
        /// The getter returns the pending description, which is null again once it has been
        /// resolved; CurrentSymbol gives the instrument that is actually selected.
        /// </summary>
        public LorbeVik.Cache.Instruments.InstrumentDescription SelectedInstrument
        {
            get
            {
                return mSearchInstrumentDescription;
            }
            set
            {
                mSearchInstrumentDescription = value;
                // The lookup's data provider also gets the description as its forced entry, when
                // the provider exists.
                if (symbolLookup != null && symbolLookup.DataProvider != null)
                {
                    symbolLookup.DataProvider.ForcedDescription = mSearchInstrumentDescription;
                }
            }
        }
        // The names the market-depth panel gives these members when it drives this panel as the
        // depth table's header bar.
        public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription
        {
            get { return SelectedInstrument; }
            set { SelectedInstrument = value; }
        }

        /// <summary>
        /// Starts the asynchronous selection and does not wait for it; failures are swallowed
        /// inside SetInstrumentAsync.
        /// </summary>
        public void SetSymbol(LorbeVik.Cache.Instruments.InstrumentDescription symbol)
        {
            _ = SetInstrumentAsync(symbol);
        }

        public void UpdateLayout()
        {
            UpdateHeight();
        }

        public event Action<Account> AccountChanged;
        public event Action<IInstrument> SymbolChanged;
        /// <summary>
        /// In option-master mode the lookup holds an option root, and this returns its
        /// ForwardBaseInstrument, so listeners and the grid get the underlying instrument.
        /// </summary>
        public IInstrument CurrentSymbol
        {
            get
            {
                var instr = symbolLookup.SelectedInstrument;
                if (instr != null && symbolLookup.IsOptionMasterMode)
                    return instr.ForwardBaseInstrument;
                return instr;
            }
        }

        internal AccountLookup2 AccountSelector
        {
            get { return accountsLookup; }
        }
        /// <summary>
        /// The value is stored even before the button exists, but it is only applied to the button
        /// when the button is present.
        /// </summary>
        public bool MouseTradingVisible
        {
            get { return mMouseTradingVisible; }
            set
            {
                mMouseTradingVisible = value;
                if (mouseTradingButton != null)
                    mouseTradingButton.Visible = mMouseTradingVisible;
            }
        }
        public bool IsOptionsMode { get; private set; }
        public Font HeaderFont
        {
            get { return mQuoteDesign.ItemFont; }
            set { mQuoteDesign.ItemFont = value; }
        }
        public Padding HeaderPadding
        {
            get { return headerPanel.Padding; }
            set { headerPanel.Padding = value; }
        }
        /// <summary>
        /// Once the control is loaded, the grid gets a redraw (unless it is being edited) and one
        /// layout pass.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (mQuoteDesign != null)
            {
                mQuoteDesign.RequestRedrawIfNotEditing();

                mQuoteDesign.UpdateLayout(1);

            }

        }

        public event EventHandler OptionInfoClicked;
        public event EventHandler OptionSettingsClicked;

        private void OptionInfoButton_Click(object sender, EventArgs e)
        {
            // The info button toggles its checked state on each click.
            optionInfoButton.Checked = !optionInfoButton.Checked;
            if (OptionInfoClicked != null)
            {
                OptionInfoClicked(sender, e);
            }
        }
        private void OptionSettingsButton_Click(object sender, EventArgs e)
        {
            // The settings button is set to checked and is not toggled back here.
            optionSettingsButton.Checked = true;
            if (OptionSettingsClicked != null)
            {
                OptionSettingsClicked(sender, e);
            }
        }


        /// <summary>
        /// maxColumn and maxRow are passed straight to the quote grid, and -1 is their default.
        /// </summary>
        public TopPanel(bool OptionsMode = false, int maxColumn = -1, int maxRow = -1)
        {
            // Assigned first because InitializeComponent reads it to choose the option or the
            // instrument lookup provider.
            IsOptionsMode = OptionsMode;

            InitializeComponent();
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            mUserData = global::Charting.UserSession.Current;
            mQuoteDesign = new DetailQuoteDesign(DetailQuoteDesign.DetailLayout.optionsDetailQuoteDesign, maxColumn, maxRow, OptionsMode);
            mQuoteDesign.TabStop = false;



            // In normal mode the grid docks at the top of mainPanel, under the header. In options
            // mode it goes inside the header panel, and mainPanel is hidden.
            if (!OptionsMode)
            {
                optionInfoButton.Visible = optionSettingsButton.Visible = false;
                mainPanel.Controls.Add(mQuoteDesign);
                mQuoteDesign.Dock = DockStyle.Top;
            }
            else
            {
                optionInfoButton.Visible = optionSettingsButton.Visible = true;
                headerPanel.Controls.Add(mQuoteDesign);
                headerPanel.Dock = DockStyle.Top;
                optionSettingsButton.Text = "";
                optionInfoButton.Visible = true;
                optionSettingsButton.Visible = true;
                optionInfoButton.Click += OptionInfoButton_Click;
                optionSettingsButton.Click += OptionSettingsButton_Click;
                // The options grid is 32 px high, placed under the 24 px button row and stretched
                // by its anchors. The control and header are fixed at 64 px.
                mQuoteDesign.Size = new Size(headerPanel.Width, 32);
                mQuoteDesign.Location = new Point(0, 24);
                mQuoteDesign.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                mQuoteDesign.MaximumItemWidth = 1500;
                Height = headerPanel.Height = 64;
                symbolLookup.Top = 0;
                accountsLookup.Top = 0;
                mainPanel.Visible = false;
            }

            // Height changes of the grid go to UpdateHeight(int), which resizes the grid and,
            // outside options mode, the whole control.
            mQuoteDesign.ControlHeightChanged += new DetailQuoteDesign.HeightChangedHandler(UpdateHeight);
            mQuoteDesign.Refresh();
            mQuoteDesign.IsEditMode = false;


            mouseTradingButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            oeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            oeButton.Visible = !IsOptionsMode;
            mQuoteDesign.SendToBack();
            CreateStatusLabel();

            accountsLookup.UseAllItem = false;
            // Only one account, or none, leaves the account selector disabled.
            accountsLookup.ShowEnabled = HasMultipleAccounts();
            Padding = new Padding(0, 0, 0, 3);

            UpdateHeight();
            ApplyLocalization();
        }

        /// <summary>
        /// Resolves the pending description through the instrument cache and clears it. It then
        /// resets the lookup to the result, or to null when nothing was pending. The lookup's type
        /// filter allows all types, minus the Options flag in options mode.
        /// </summary>
        private async Task GetInstrumentFromSearchInstrumentAsync()
        {
            IInstrument symb = null;

            if (mSearchInstrumentDescription != null)
            {
                symb = await ((global::App.DataSource.InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).GetInstrumentAsync(mSearchInstrumentDescription);
                mSearchInstrumentDescription = null;
            }
            if (symbolLookup != null)
            {
                global::SymbolOptions.SymbolOptions2 settings = global::SymbolOptions.SymbolOptions2.All;
                if (IsOptionsMode)
                    settings &= ~global::SymbolOptions.SymbolOptions2.Options;

                symbolLookup.SetInstrumentTypeFilter(settings);
                symbolLookup.ResetLookup(symb, false);
            }
        }
        /// <summary>
        /// Does nothing while the session is disconnected, and in that case the description is not
        /// kept. While the lookup is empty, the description is stored and resolved later by
        /// GetInstrumentFromSearchInstrumentAsync.
        /// </summary>
        public async Task SetInstrumentAsync(LorbeVik.Cache.Instruments.InstrumentDescription symbol)
        {
            if (global::Charting.UserSession.Current.IsConnected)
            {
                try
                {
                    if (symbolLookup.IsEmpty)
                    { mSearchInstrumentDescription = symbol; return; }
                    if (IsOptionsMode == true)
                    {
                        // In options mode the description is resolved to its option instrument;
                        // otherwise it is resolved as a plain instrument.
                        IInstrument folder = await ((global::App.DataSource.InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).GetOptionInstrumentAsync(symbol);
                        // The instrument is reselected only when it differs from the current
                        // selection, which avoids a redundant lookup change and resubscription.
                        if (folder != null && symbolLookup.SelectedInstrument != folder)
                        {
                            symbolLookup.SelectInstrumentInternalAsync(folder, false);
                        }
                    }
                    else
                    {
                        IInstrument ti = await ((global::App.DataSource.InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).GetInstrumentAsync(symbol);
                        if (ti != null && symbolLookup.SelectedInstrument != ti)
                        {
                            symbolLookup.SelectInstrumentInternalAsync(ti, false);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Toggles mouse trading on the parent only when the parent is a Level2Panel, then updates
        /// the button's checked state to match.
        /// </summary>
        private void mouseTradingButton_Click(object sender, EventArgs e)
        {
            if (Parent is Level2Panel)
            {
                ((Level2Panel)Parent).IsTradingEnabled = !((Level2Panel)Parent).IsTradingEnabled;
            }
            RefreshButtonStates();
        }
        /// <summary>
        /// Toggles the parent's order-entry footer in the same way as the mouse-trading toggle.
        /// </summary>
        private void oeButton_Click(object sender, EventArgs e)
        {
            if (Parent is Level2Panel)
            {
                ((Level2Panel)Parent).IsFooterVisible = !((Level2Panel)Parent).IsFooterVisible;
            }
            RefreshButtonStates();
        }
        /// <summary>
        /// The parent Level2Panel is the only source of truth for both toggles; with any other
        /// parent, both buttons show as unchecked.
        /// </summary>
        public void RefreshButtonStates()
        {
            bool mouseTradingRequired = false;
            bool orderEntryRequired = false;
            if (Parent is Level2Panel)
            {
                mouseTradingRequired = ((Level2Panel)Parent).IsTradingEnabled;
                orderEntryRequired = ((Level2Panel)Parent).IsFooterVisible;
            }
            if (mouseTradingButton != null)
            {
                mouseTradingButton.Checked = mouseTradingRequired;
                mouseTradingButton.Refresh();
            }

            if (oeButton != null)
            {
                oeButton.Checked = orderEntryRequired;
                oeButton.Refresh();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Localization
        /// <summary>
        /// Updates the grid and both lookups, then sets the translated tooltips on each header
        /// control.
        /// </summary>
        public void ApplyLocalization()
        {
            if (mQuoteDesign != null)
                mQuoteDesign.ApplyLocalization();
            if (symbolLookup != null)
                symbolLookup.Localize();
            accountsLookup?.Localize();

            TooltipTypes.ToolTipR.Instance().SetToolTip(accountsLookup, Charting.Localization2.Translate("panel.MDTopPanel.usersLookup.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(symbolLookup, Charting.Localization2.Translate("panel.MDTopPanel.symbolsLookup.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(mouseTradingButton, Charting.Localization2.Translate("Scalper.mouseTradingButton.tooltip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(oeButton, Charting.Localization2.Translate("panel.MDTopPanel.orderEntryButton.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(optionInfoButton, Charting.Localization2.Translate("panel.MDTopPanel.optionInfoButton.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(optionSettingsButton, Charting.Localization2.Translate("panel.MDTopPanel.optionSettingsButton.ToolTip"), false, false);

        }
        #endregion

        #region Theme change
        /// <summary>
        /// Reloads the background and every button image from the current theme. Only the
        /// mouse-trading button gets separate disabled images.
        /// </summary>
        public void ThemeChanged()
        {
            Theme theme = AppContext2.Instance.ThemeColors;
            com.TalnoNor.Trading.ThemeColors colors = theme.Colors;
            BackColor = colors.Window_BackgroundColor;

            if (mQuoteDesign != null)
                mQuoteDesign.ThemeChanged();

            if (accountsLookup != null)
                accountsLookup.ThemeChanged();

            if (symbolLookup != null)
                symbolLookup.LoadThemeResources();

            if (optionInfoButton != null)
            {
                Bitmap normal = theme.GetBitmap("common_icons.icon_info_default.png", false);
                Bitmap over = theme.GetBitmap("common_icons.icon_info_hover.png", false);
                AdvancedControls.ButtonStyleMap colorStates = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);
                colorStates.SetImages(normal, over, normal, normal);
                // The checked images match the normal ones, so the info and settings buttons look
                // the same whether or not they are checked.
                colorStates.SetCheckedImages(normal, normal, normal, normal);
                optionInfoButton.ApplyStyles(colorStates);
            }

            if (optionSettingsButton != null)
            {
                Bitmap normal = theme.GetBitmap("common_icons.icon_settings_default.png", false);
                Bitmap over = theme.GetBitmap("common_icons.icon_settings_hover.png", false);
                AdvancedControls.ButtonStyleMap colorStates = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);
                colorStates.SetImages(normal, over, normal, normal);
                colorStates.SetCheckedImages(normal, normal, normal, normal);
                optionSettingsButton.ApplyStyles(colorStates);
            }


            if (mouseTradingButton != null)
            {
                Bitmap normal = theme.GetBitmap("p_visual_trading.mouse_trading_button_default.png", false);
                Bitmap over = theme.GetBitmap("p_visual_trading.mouse_trading_button_hover.png", false);
                Bitmap checkednormal = theme.GetBitmap("p_visual_trading.mouse_trading_button_checked.png", false);
                Bitmap disablednormal = theme.GetBitmap("p_visual_trading.mouse_trading_button_disabled.png", false);
                Bitmap checkeddisablednormal = theme.GetBitmap("p_visual_trading.mouse_trading_button_checked_disabled.png", false);
                AdvancedControls.ButtonStyleMap colorStates = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);
                colorStates.SetImages(normal, over, normal, disablednormal);
                colorStates.SetCheckedImages(checkednormal, checkednormal, checkednormal, checkeddisablednormal);
                mouseTradingButton.ApplyStyles(colorStates);
                mouseTradingButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png", false), theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png", false));
            }

            if (oeButton != null)
            {
                Bitmap normal = theme.GetBitmap("p_visual_trading.chart_trading_button_default.png", false);
                Bitmap over = theme.GetBitmap("p_visual_trading.chart_trading_button_hover.png", false);
                Bitmap checkednormal = theme.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                AdvancedControls.ButtonStyleMap colorStates = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);

                colorStates.SetImages(normal, over, normal, normal);
                colorStates.SetCheckedImages(checkednormal, checkednormal, checkednormal, checkednormal);
                oeButton.ApplyStyles(colorStates);
                oeButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false), theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
            }
            // Runs last so the checked states set from the parent stay in place after the new
            // styles are applied.
            RefreshButtonStates();
        }
        #endregion

        /// <summary>
        /// Handler for the grid's height change. In options mode the header stays fixed at 64 px,
        /// so only the grid is resized.
        /// </summary>
        void UpdateHeight(int height)
        {
            if (mQuoteDesign != null)
            {
                mQuoteDesign.Height = height;
            }

            if (!IsOptionsMode)
                UpdateHeight();
        }
        /// <summary>
        /// A burst of quote events between calls leads to a single RefreshQuotes. Time fields are
        /// updated on every call, even when no quote arrived.
        /// </summary>
        public void FlushPendingUpdates()
        {
            if (mDoUpdateQuote)
            {
                mDoUpdateQuote = false;
                mQuoteDesign?.RefreshQuotes();
            }
            mQuoteDesign?.UpdateTimeFields();
        }

        /// <summary>
        /// Adds the header height, when shown, and the expanded grid height plus a 5 px margin
        /// outside options mode. For example, a 25 px header and a 48 px grid give 78; a hidden
        /// header with a collapsed grid gives 0.
        /// </summary>
        public void UpdateHeight()
        {
            int height = HeaderVisible && headerPanel != null ? headerPanel.Height : 0;

            if (IsExpanded && mQuoteDesign != null && !IsOptionsMode)
            {
                height = height + mQuoteDesign.Height + 5;
            }

            Height = height;
        }
        /// <summary>
        /// Enabled needs four things: the app is not read-only, the account's rules allow
        /// FUNCTION_TRADING, the instrument has a tradable route, and a parent Level2Panel shows
        /// its chart's mouse-trading button. An account with no data cache counts as not allowed.
        /// </summary>
        public void UpdateMouseTradingState()
        {
            try
            {
                mQuoteDesign?.RequestLimitRefresh();
                bool mAllowed = !Utils.IsReadOnlyMode;
                if (mAccount != null)
                {
                    mAllowed &= mAccount.FDataCache?.Rules.IsAllowed("FUNCTION_TRADING", mAccount) ?? false;
                }
                if (mAllowed && ((global::App.DataSource.InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(forcedSymbolID) is IInstrument nonTradable && !nonTradable.RouteIsTradable) // an instrument on no trading route (an index feed) cannot be traded
                {
                    mAllowed = false;
                }

                bool flag = false;
                Level2Panel tabPage = this.Parent as Level2Panel;
                if (tabPage != null)
                {
                    flag = tabPage.IsTradingEnabled;
                    // Without a Level2Panel parent, this check is skipped and the button stays
                    // unchecked.
                    mAllowed &= tabPage.MainChartPanel != null &&
                        tabPage.MainChartPanel.mouseTradingButtonVisible;
                }
                // RefreshButtonStates runs only when the enabled state flips, and the checked
                // value it sets is overridden just below.
                if (mouseTradingButton.Enabled != mAllowed)
                {
                    RefreshButtonStates();
                }
                mouseTradingButton.Enabled = mAllowed;
                mouseTradingButton.Checked = mAllowed && flag;



            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateStatusLocation();
        }
        /// <summary>
        /// Puts the status text 10 px right of the account lookup when there are several accounts,
        /// otherwise right of the symbol lookup, and 3 px lower.
        /// </summary>
        private void UpdateStatusLocation()
        {
            if (statusLabel != null)
            {
                Control ctrl = symbolLookup;
                if (HasMultipleAccounts())
                {
                    ctrl = accountsLookup;
                }
                statusLabel.Location = new Point(ctrl.Right + 10, ctrl.Top + 3);
            }
        }
        /// <summary>
        /// In options mode the info button shows only when the user may trade and its tooltip key
        /// is not hidden. Accounts are then reloaded, and any pending instrument is resolved.
        /// </summary>
        public void ApplyPermissions()
        {
            if (IsOptionsMode)
            {
                optionInfoButton.Visible = global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_TRADING") && !Localization.Localizer.IsHidden("panel.MDTopPanel.optionInfoButton.ToolTip");
            }
            RefreshAccounts();
            GetInstrumentFromSearchInstrumentAsync();
        }
        /// <summary>
        /// After this call mQuoteDesign and mUserData are null. The members that null-check them
        /// then do nothing, and any exception here is swallowed.
        /// </summary>
        public void ReleaseResources()
        {
            try
            {
                UnsubscribeSymbol();
                if (mQuoteDesign != null)
                {
                    // A new delegate built from the same instance and method compares equal, so
                    // this removes the handler added in the constructor.
                    mQuoteDesign.ControlHeightChanged -= new DetailQuoteDesign.HeightChangedHandler(UpdateHeight);
                    mQuoteDesign.Detach(); mQuoteDesign = null;
                }
                mUserData = null;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Chooses the account to preselect in this order: the login from SetAccounts, the current
        /// selection's names used as a login, then the application's current login. For example,
        /// SetAccounts with account A before the list loads makes the next refresh select A.
        /// </summary>
        private void RefreshAccounts()
        {
            List<Account> accList = mUserData.GetAccountCache().GetFilteredAccounts(false, true, false);
            string newAccNames = Account.GetAccountsNames(accountsLookup.SelectedItems);
            Account account = null;
            if (!string.IsNullOrEmpty(forcedAccLogin))
            {
                account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(forcedAccLogin);
            }
            if (account == null && !string.IsNullOrEmpty(newAccNames))
            {
                account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(newAccNames);
            }
            if (account == null && !string.IsNullOrEmpty(Utils.CurrentAccountLogin))
            {
                account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(Utils.CurrentAccountLogin);
            }
            accountsLookup.AddItems(accList, true, account, true);

            forcedAccLogin = null;
            // The selector is enabled only when there is more than one account and the option
            // buttons are shown.
            accountsLookup.ShowEnabled = (HasMultipleAccounts() && ShowOptionButtons);
            UpdateStatusLocation();
        }


        /// <summary>
        /// Zero or one account counts as single, which disables the selector and anchors the status
        /// label to the symbol lookup.
        /// </summary>
        private bool HasMultipleAccounts()
        {
            return accountsLookup.Items.Count > 1;
        }

        /// <summary>
        /// Always marks the quotes dirty, so the next flush redraws even when no instrument is
        /// selected. The direct cast requires a non-null instrument to be a CachedInstrument, and
        /// an instrument without a data cache gets no subscriptions.
        /// </summary>
        public void SubscribeToSymbol()
        {
            mInstrument = CurrentSymbol;
            newQuote(null);

            if (((CachedInstrument)mInstrument)?.DataCache != null)
            {
                AddQuoteListener();
                // New quotes, auction-start changes and instrument updates all just set the dirty
                // flag.
                mInstrument.NewQuote += OnQuoteChanged;
                mInstrument.Level1.OnCbAuctionStartChanged += OnQuoteChanged;
                mInstrument.Update += OnInstrumentUpdated;
            }

        }

        /// <summary>
        /// Subscribes only while the header is expanded; a null instrument makes this a no-op.
        /// </summary>
        private void AddQuoteListener()
        {
            if (mShowHeader)
            {
                mInstrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.MarketDepth, TradeHistory.SubscriptionSource.Default, true);
            }
        }

        private void OnInstrumentUpdated(object sender, EventArgs e)
        {
            OnQuoteChanged();
        }

        private void OnQuoteChanged()
        {
            mDoUpdateQuote = true;
        }

        /// <summary>
        /// mInstrument is not cleared here, so a later SubscribeToSymbol call replaces it.
        /// </summary>
        public void UnsubscribeSymbol()
        {
            if (mInstrument == null)
                return;

            RemoveQuoteListener();
            mInstrument.NewQuote -= OnQuoteChanged;
            mInstrument.Level1.OnCbAuctionStartChanged -= OnQuoteChanged;
            mInstrument.Update -= OnInstrumentUpdated;
        }

        private void RemoveQuoteListener()
        {
            mInstrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.MarketDepth, TradeHistory.SubscriptionSource.Default);
        }


        /// <summary>
        /// The first account's login is kept for RefreshAccounts, and the selection is replaced
        /// only when it differs. An empty list clears the forced login and then sets an empty
        /// selection. A null list throws, and the exception is swallowed.
        /// </summary>
        public void SetAccounts(List<Account> accounts)
        {
            try
            {
                forcedAccLogin = accounts.Any() ? Account.GetFirstAccount(accounts).AccountLogin : null;
                if (Account.GetAccountsNames(accountsLookup.SelectedItems) != forcedAccLogin)
                {
                    accountsLookup.SelectedItems = accounts;
                }
            }
            catch
            {
            }
        }

        public void RefreshSymbolLookup()
        {
            symbolLookup.Refresh();
        }

        /// <summary>
        /// Listener callback for quote messages; the message is ignored and the redraw waits for
        /// FlushPendingUpdates.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            mDoUpdateQuote = true;
        }

        /// <summary>
        /// The getter returns null once the grid is released. The setter applies only an element
        /// named DetailQuoteItems, ignores any other element, and logs errors.
        /// </summary>
        public XmlElement XmlSettings
        {
            get
            {
                if (mQuoteDesign != null)
                    return mQuoteDesign.XmlSettings;
                return null;
            }
            set
            {
                try
                {
                    if (value != null)
                    {
                        if (mQuoteDesign != null && value.Name == "DetailQuoteItems")
                        {
                            mQuoteDesign.XmlSettings = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Leaving the account selector runs the account change again; ChangeAccount returns early
        /// if the first account did not change.
        /// </summary>
        private void accountsLookup_LostFocus(object sender, EventArgs e)
        {
            if (mUserData == null)
                return;

            ChangeAccount(accountsLookup.SelectedItems);
        }
        #region Status
        /// <summary>
        /// The label starts hidden and sizes itself to its text inside the header panel.
        /// </summary>
        private void CreateStatusLabel()
        {
            statusLabel = new AdvancedLabel();
            statusLabel.Visible = false;
            statusLabel.AutoSize = true;
            headerPanel.Controls.Add(statusLabel);
        }

        /// <summary>
        /// Ignored until the control's handle exists. Calls from other threads are posted to the UI
        /// thread, and a null or empty status hides the label.
        /// </summary>
        public void ChangeStatus(Charting.TextContainer status)
        {
            if (!Created)
                return;

            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new Action<Charting.TextContainer>(ChangeStatus), status);
                return;
            }

            if (status == null || string.IsNullOrEmpty(status.Text))
            {
                statusLabel.Visible = false;
                return;
            }

            statusLabel.Text = status.Text;
            statusLabel.Visible = true;
        }
        #endregion

        #region Accounts
        public Account GetAccount()
        {
            return Account.GetFirstAccount(SelectedAccounts);
        }

        /// <summary>
        /// Only the first selected account is compared with the previous one, so changing the other
        /// selected accounts raises no event. AccountChanged is raised before mAccount is updated.
        /// </summary>
        private void ChangeAccount(List<Account> accounts)
        {
            Account newAccount = Account.GetFirstAccount(accounts);
            if (mAccount == newAccount)
                return;

            if (AccountChanged != null)
            {
                AccountChanged(newAccount);
            }
            if (mQuoteDesign != null)
            {
                // The grid gets the whole selection, not just the first account.
                mQuoteDesign.Accounts = SelectedAccounts;
            }
            mAccount = newAccount;
            if (!IsOptionsMode)
            {
                // The mouse-trading button is hidden for users that have
                // FUNCTION_HIDE_TRADING_BUTTONS_IN_MDTOP.
                MouseTradingVisible = !global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_HIDE_TRADING_BUTTONS_IN_MDTOP");
            }
        }
        #endregion

        #region Symbol
        /// <summary>
        /// Reads CurrentSymbol rather than the raw selection, so an option-master pick is forwarded
        /// as its base instrument.
        /// </summary>
        private void OnSymbolLookupChanged(object sender)
        {
            var sym = CurrentSymbol;
            ChangeSymbol(sym);
        }
        /// <summary>
        /// Listeners are told first, then the grid gets the instrument and its caches are cleared.
        /// The subscription moves last: the old instrument, still in mInstrument, is detached
        /// before SubscribeToSymbol attaches the new one.
        /// </summary>
        private void ChangeSymbol(IInstrument symb)
        {
            if (SymbolChanged != null)
            {
                SymbolChanged(symb);
            }
            if (mQuoteDesign != null)
            {
                mQuoteDesign.Instrument = symb;
                mQuoteDesign.RequestRedraw();
                mQuoteDesign.ClearCaches();
            }
            if (symb != null)
            {
                // A null symbol keeps the previous description, so the tradability check keeps
                // using the last real instrument.
                forcedSymbolID = (symb != null) ? symb.InstrumentDescription : null;
            }
            UnsubscribeSymbol();
            SubscribeToSymbol();
        }

        #endregion

        /// <summary>
        /// Builds the header controls. IsOptionsMode picks an option lookup subscribing to option
        /// chains, or the plain instrument lookup subscribing to market depth. Lookups are aligned
        /// left and buttons right in a single 25 px row. headerPanel is added after mainPanel
        /// because WinForms docks controls from the back of the z-order forward, so the header
        /// takes the top and mainPanel fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            headerPanel = new Panel();
            buttonPanel = new ButtonPanel();
            optionSettingsButton = new AdvancedButton();
            optionInfoButton = new AdvancedButton();
            if (IsOptionsMode)
                symbolLookup = new AdvancedSymbolLookup(new OptionLookupDataProvider(), (ApplicationHost)null, TradeHistory.SubscriptionFlags.OptionChain, this);
            else
                symbolLookup = new AdvancedSymbolLookup(new InstrumentLookupDataProvider(), (ApplicationHost)null, TradeHistory.SubscriptionFlags.MarketDepth, this);
            accountsLookup = new AccountLookup2();
            mouseTradingButton = new AdvancedButton();
            oeButton = new AdvancedButton();
            mainPanel = new Controls2.DoubleBufferedPanel();
            headerPanel.SuspendLayout();
            ((ISupportInitialize)optionSettingsButton).BeginInit();
            ((ISupportInitialize)optionInfoButton).BeginInit();
            ((ISupportInitialize)mouseTradingButton).BeginInit();
            ((ISupportInitialize)oeButton).BeginInit();
            SuspendLayout();
            // 
            // buttonPanel
            // 
            buttonPanel.Rows = 1;
            buttonPanel.Dock = DockStyle.Top;
            buttonPanel.Height = 25;
            Positions.ButtonPanel.SetToolbarPanelAlignment(symbolLookup, AutoHideToolstripPanelAlignment.Left);
            Positions.ButtonPanel.SetToolbarPanelAlignment(accountsLookup, AutoHideToolstripPanelAlignment.Left);
            Positions.ButtonPanel.SetToolbarPanelAlignment(mouseTradingButton, AutoHideToolstripPanelAlignment.Right);
            Positions.ButtonPanel.SetToolbarPanelAlignment(optionSettingsButton, AutoHideToolstripPanelAlignment.Right);
            Positions.ButtonPanel.SetToolbarPanelAlignment(optionInfoButton, AutoHideToolstripPanelAlignment.Right);
            Positions.ButtonPanel.SetToolbarPanelAlignment(oeButton, AutoHideToolstripPanelAlignment.Right);
            buttonPanel.Buttons.Add(symbolLookup);
            buttonPanel.Buttons.Add(accountsLookup);
            buttonPanel.Buttons.Add(mouseTradingButton);
            buttonPanel.Buttons.Add(oeButton);
            buttonPanel.Buttons.Add(optionInfoButton);
            buttonPanel.Buttons.Add(optionSettingsButton);
            // 
            // headerPanel
            // 
            headerPanel.Controls.Add(buttonPanel);
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Location = new Point(0, 0);
            headerPanel.Name = "headerPanel";
            headerPanel.Padding = new Padding(0, 0, 0, 0);
            headerPanel.Size = new Size(518, 25);
            headerPanel.TabIndex = 100;
            // 
            // optionSettingsButton
            // 
            optionSettingsButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            optionSettingsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            optionSettingsButton.MaximumSize = new Size(25, 25);
            optionSettingsButton.Name = "optionSettingsButton";
            optionSettingsButton.Size = new Size(25, 25);
            optionSettingsButton.TabIndex = 4;
            optionSettingsButton.Visible = false;
            // 
            // optionInfoButton
            // 
            optionInfoButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            optionInfoButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            optionInfoButton.MaximumSize = new Size(25, 25);
            optionInfoButton.Name = "optionInfoButton";
            optionInfoButton.Size = new Size(25, 25);
            optionInfoButton.TabIndex = 3;
            optionInfoButton.Visible = false;
            // 
            // symbolLookup
            // 
            symbolLookup.MinimumSize = new Size(47, 21);
            symbolLookup.Name = "MD_TOP_PANEL_INSTRUMENT_LOOKUP_NAME";
            symbolLookup.Size = new Size(200, 25);
            symbolLookup.TabIndex = 0;
            symbolLookup.SymbolChanged += new Resources.ScreenEventHandler(OnSymbolLookupChanged);
            // 
            // accountsLookup
            // 
            accountsLookup.DropDownStyle = ComboBoxStyle.DropDownList;
            accountsLookup.DroppedDown = false;
            accountsLookup.MaxDisplayedItems = 10;
            accountsLookup.MaxDropDownWidth = 400;
            accountsLookup.MinDropDownWidth = 20;
            accountsLookup.MinimumSize = new Size(47, 25);
            accountsLookup.Name = "MD_TOP_PANEL_ACCOUNT_LOOKUP_NAME";
            accountsLookup.SelectedIndex = -1;
            accountsLookup.SelectedItem = null;
            accountsLookup.Size = new Size(200, 25);
            accountsLookup.TabIndex = 1;
            accountsLookup.SelectedItemsChanged += new Action<List<Account>>(ChangeAccount);
            accountsLookup.LostFocus += new EventHandler(accountsLookup_LostFocus);
            // 
            // mouseTradingButton
            // 
            mouseTradingButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            mouseTradingButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            mouseTradingButton.MaximumSize = new Size(25, 25);
            mouseTradingButton.Name = "mouseTradingButton";
            mouseTradingButton.Size = new Size(25, 25);
            mouseTradingButton.TabIndex = 2;
            mouseTradingButton.Click += new EventHandler(mouseTradingButton_Click);
            // 
            // oeButton
            // 
            oeButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            oeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            oeButton.MaximumSize = new Size(25, 25);
            oeButton.Name = "oeButton";
            oeButton.Size = new Size(25, 25);
            oeButton.TabIndex = 3;
            oeButton.Click += new EventHandler(oeButton_Click);
            // 
            // mainPanel
            // 
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Location = new Point(0, 22);
            mainPanel.Name = "mainPanel";
            mainPanel.Padding = new Padding(0, 0, 0, 0);
            mainPanel.Size = new Size(518, 57);
            mainPanel.TabIndex = 4;
            mainPanel.AutoSize = false;
            mainPanel.Visible = true;
            // 
            // TopPanel
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(mainPanel);
            Controls.Add(headerPanel);
            Name = "MDTopPanel";
            Size = new Size(718, 73);
            headerPanel.ResumeLayout(false);
            ((ISupportInitialize)optionSettingsButton).EndInit();
            ((ISupportInitialize)optionInfoButton).EndInit();
            ((ISupportInitialize)mouseTradingButton).EndInit();
            ((ISupportInitialize)oeButton).EndInit();
            ResumeLayout(false);
        }
    }
}
