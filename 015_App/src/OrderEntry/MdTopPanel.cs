/*
 * Provides the top strip of a market-data window: a quote panel, symbol and account lookups, and
 * trading toggle buttons. The constructor picks one of two layouts. Normal mode docks the quote
 * panel in the main panel and sizes the control to fit it. Options mode puts the quote panel
 * inside a fixed 64 px header and shows the option info and settings buttons. Choosing an account
 * or symbol raises the public selection events, reconfigures the quote panel and re-subscribes to
 * the instrument's level-1 quotes. Quote callbacks only set a dirty flag, so a caller must call
 * FlushPendingUpdates to push quotes to the screen, and Detach must run before the control is
 * dropped so subscriptions are released.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
namespace OrderEntry
{
  public partial class MdTopPanel : UserControl, 
    IQuoteListener,
    Localization.IThemeListener,
    Localization.IStatusListener
  {
    bool itemsPanelVisible;
    bool tradingButtonsVisible;
    bool headerVisible;
    DataCache dataCache;
    /// <summary>
    /// Account name requested through SetAccount; RefreshAccounts prefers it once and then clears
    /// it.
    /// </summary>
    string pendingAccountName;
    /// <summary>
    /// Instrument waiting to be resolved; SetSymbolAsync stores it when the lookup has no items
    /// yet, and UpdateSymbolForAccounts resolves and clears it. It is also the value behind
    /// SelectedInstrument.
    /// </summary>
    InstrumentDescription instrument;
    /// <summary>
    /// Description of the last non-null symbol chosen, used by RefreshMouseTradingButton to check
    /// whether the instrument is a portfolio.
    /// </summary>
    InstrumentDescription instrumentDescription;
    Account selectedAccount;
    /// <summary>
    /// Instrument whose quote events are currently hooked; UnsubscribeQuotes unhooks from this same
    /// instance, so it is replaced only after unsubscribing.
    /// </summary>
    Calendar.Instrument2 symbolSource;
    QuotePanel quotePanel;

    /// <summary>
    /// maxColumn and maxRow are passed straight to the quote panel; -1 is their default.
    /// </summary>
    public MdTopPanel(bool OptionsMode = false, int maxColumn = -1, int maxRow = -1)
    {
      this.itemsPanelVisible = true;
      this.tradingButtonsVisible = true;
      this.headerVisible = true;
      this.OptionsMode = OptionsMode;
      // Designer controls exist only after InitializeComponent, so every use of them comes after
      // this call.
      this.InitializeComponent();
      this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
      this.dataCache = AppContext2.AppContext.CurrentUser().Cache;
      this.quotePanel = new QuotePanel(QuotePanel.QuotePanelMode.Left, maxColumn, maxRow, OptionsMode);
      this.quotePanel.TabStop = false;
      if (!OptionsMode)
      {
        this.optionInfoButton.Visible = this.optionSettingsButton.Visible = false;
        this.mainPanel.Controls.Add((Control) this.quotePanel);
        this.quotePanel.Dock = DockStyle.Top;
      }
      else
      {
        // Options layout: the header is fixed at 64 px, the lookups sit at the top and the 32 px
        // quote panel sits below them at y 24. The main panel is hidden because the quote panel
        // lives in the header.
        this.optionInfoButton.Visible = this.optionSettingsButton.Visible = true;
        this.headerPanel.Controls.Add((Control) this.quotePanel);
        this.headerPanel.Dock = DockStyle.Top;
        this.optionSettingsButton.Text = this.optionSettingsButton.Text = "";
        this.optionInfoButton.Visible = true;
        this.optionSettingsButton.Visible = true;
        this.optionInfoButton.Click += new EventHandler(this.OnOptionInfoButtonClick);
        this.optionSettingsButton.Click += new EventHandler(this.OnOptionSettingsButtonClick);
        this.quotePanel.Size = new Size(this.headerPanel.Width, 32);
        this.quotePanel.Location = new Point(0, 24);
        this.quotePanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.quotePanel.UpdateInterval = 1500;
        this.Height = this.headerPanel.Height = 64;
        this.symbolLookup.Top = 0;
        this.accountLookup.Top = 0;
        this.mainPanel.Visible = false;
      }
      // Height changes reported by the quote panel are applied in OnQuotePanelHeightChanged, which
      // resizes this control only outside options mode.
      this.quotePanel.HeightChanged += new QuotePanel.QuotePanelHeightChangedHandler(this.OnQuotePanelHeightChanged);
      this.quotePanel.Refresh();
      this.quotePanel.ShowHeader = false;
      this.mouseTradingButton.ImageAlign = ContentAlignment.MiddleCenter;
      this.orderEntryButton.ImageAlign = ContentAlignment.MiddleCenter;
      this.orderEntryButton.Visible = !this.OptionsMode;
      this.quotePanel.SendToBack();
      this.CreateStatusLabel();
      this.accountLookup.ShowSelectAll = false;
      // The account lookup is shown only when it holds more than one account; RefreshAccounts
      // reevaluates this after loading accounts.
      this.accountLookup.Visible = this.HasMultipleAccounts();
      this.Padding = new Padding(0, 0, 0, 3);
      this.UpdateHeight();
      this.UpdateTooltips();
    }

    public bool ItemsPanelVisible
    {
      get
      {
        return this.itemsPanelVisible;
      }
      set
      {
        // The field is set before AddQuoteListener runs, because that method checks it and would
        // do nothing while it is still false.
        this.itemsPanelVisible = value;
        if (this.quotePanel != null)
          this.quotePanel.Visible = this.itemsPanelVisible;
        // A hidden quote panel stops receiving level-1 quotes, and showing it again resubscribes
        // the current symbol.
        if (this.itemsPanelVisible)
          this.AddQuoteListener();
        else
          this.RemoveQuoteListener();
        this.UpdateHeight();
      }
    }
    
    public bool TradingButtonsVisible
    {
      get
      {
        return this.tradingButtonsVisible;
      }
      set
      {
        // One value drives the symbol lookup, the option buttons and the stored flag together.
        this.symbolLookup.Visible = this.optionInfoButton.Visible = this.optionSettingsButton.Visible = this.tradingButtonsVisible = value;
        // The mouse trading and order entry buttons are never shown in options mode.
        this.mouseTradingButton.Visible = this.orderEntryButton.Visible = value && !this.OptionsMode;
        this.accountLookup.Visible = value && this.HasMultipleAccounts();
        // The quote panel sits at y 24 below the buttons when they are shown, and moves up to y 0
        // when they are hidden.
        if (value)
        {
          this.quotePanel.Location = new Point(0, 24);
          this.quotePanel.BringToFront();
        }
        else
        {
          this.quotePanel.Location = new Point(0, 0);
        }
      }
    }

    public bool HeaderVisible
    {
      get
      {
        return this.headerVisible;
      }
      set
      {
        this.headerPanel.Visible = this.headerVisible = value;
      }
    }

    /// <summary>
    /// Expands the comma-separated account selection: each name is taken as an account group and
    /// replaced by its members, or, when it has no members, looked up as an account id. Unknown ids
    /// and duplicates are skipped, and an empty selection gives an empty list. Example: "G1,A2"
    /// where G1 holds A1 and A2 gives [A1, A2], with the second A2 skipped.
    /// </summary>
    public List<Account> SelectedAccounts
    {
      get
      {
        List<Account> accounts = new List<Account>();
        string[] names = this.accountLookup.SelectedItems.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < names.Length; i++)
        {
          string[] members = this.dataCache.AccountGroups().GetMembers(names[i]);
          if (members != null && members.Length != 0)
          {
            foreach (string id in members)
            {
              Account account = this.dataCache.Accounts().GetById(id);
              if (account != null && !accounts.Contains(account))
                accounts.Add(account);
            }
          }
          else
          {
            Account account = this.dataCache.Accounts().GetById(names[i]);
            if (account != null && !accounts.Contains(account))
              accounts.Add(account);
          }
        }
        return accounts;
      }
    }
    
    public InstrumentDescription SelectedInstrument
    {
      get
      {
        return this.instrument;
      }
      set
      {
        this.instrument = value;
        // The lookup's data provider also receives the instrument as its default, but only when
        // both exist.
        if (this.symbolLookup != null && this.symbolLookup.LookupDataProvider != null)
          this.symbolLookup.LookupDataProvider.DefaultInstrument = this.instrument;
      }
    }
    
    private void OnOptionSettingsButtonClick(object sender, EventArgs e)
    {
      // The settings button is always left checked, while the info button below toggles.
      this.optionSettingsButton.Checked = true;
      if (this.OptionSettingsClick == null)
        return;
      this.OptionSettingsClick((object) sender, e);
    }

    private void OnOptionInfoButtonClick(object sender, EventArgs e)
    {
      this.optionInfoButton.Checked = !this.optionInfoButton.Checked;
      if (this.OptionInfoClick == null)
        return;
      this.OptionInfoClick((object) sender, e);
    }

    public event Action<string> AccountSelectionChanged;

    public event Action<Calendar.Instrument2> SymbolSelectionChanged;

    /// <summary>
    /// In master lookup mode the forward base instrument of the selection is returned instead of
    /// the selection itself.
    /// </summary>
    public Calendar.Instrument2 CurrentSymbol
    {
      get
      {
        Calendar.Instrument2 symbol = this.symbolLookup.SelectedInstrument;
        if (symbol != null && this.symbolLookup.IsMasterLookupMode)
          symbol = symbol.ForwardBaseInstrument;
        return symbol;
      }
    }

    public AccountLookup.AdvancedLookup AccountLookupControl
    {
      get
      {
        return (AccountLookup.AdvancedLookup) this.accountLookup;
      }
    }

    bool mouseTradingVisible;

    public bool ShowMouseTradingButton
    {
      get
      {
        return this.mouseTradingVisible;
      }
      set
      {
        this.mouseTradingVisible = value;
        if (this.mouseTradingButton != null)
          this.mouseTradingButton.Visible = this.mouseTradingVisible;
      }
    }

    bool optionsMode;

    public bool OptionsMode
    {
      get
      {
        return this.optionsMode;
      }
      private set
      {
        this.optionsMode = value;
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Items are loaded before updates start, so the first update has items to fill.
      this.quotePanel?.LoadItems();
      this.quotePanel?.StartUpdates(1);
    }

    public event EventHandler OptionInfoClick;

    public event EventHandler OptionSettingsClick;

    /// <summary>
    /// Toggling acts only when the parent is a Level2Panel; otherwise only the icons are refreshed
    /// from the default unchecked state.
    /// </summary>
    private void OnMouseTradingButtonClick(object sender, EventArgs e)
    {
      if (this.Parent is AccountsUi.Level2Panel)
        ((AccountsUi.Level2Panel) this.Parent).TradingEnabled = !((AccountsUi.Level2Panel) this.Parent).TradingEnabled;
      this.UpdateToolbarIcons();
    }

    private void OnOrderEntryButtonClick(object sender, EventArgs e)
    {
      if (this.Parent is AccountsUi.Level2Panel)
        ((AccountsUi.Level2Panel) this.Parent).AccountPanelVisible = !((AccountsUi.Level2Panel) this.Parent).AccountPanelVisible;
      this.UpdateToolbarIcons();
    }

    public void UpdateToolbarIcons()
    {
      // Both states default to false when the parent is not a Level2Panel.
      bool flag1 = false;
      bool flag2 = false;
      if (this.Parent is AccountsUi.Level2Panel)
      {
        flag1 = ((AccountsUi.Level2Panel) this.Parent).TradingEnabled;
        flag2 = ((AccountsUi.Level2Panel) this.Parent).AccountPanelVisible;
      }
      if (this.mouseTradingButton != null)
      {
        this.mouseTradingButton.Checked = flag1;
        // The checked bitmap is used only when trading is enabled and the application is not in
        // read-only mode.
        this.mouseTradingButton.Image = (Image) (flag1 && !Utils.IsReadOnlyMode() ? AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.mouse_trading_button_checked.png", false) : AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.mouse_trading_button_regular.png", false));
        this.mouseTradingButton.SetToolStripItemImages((Image) AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png", false), (Image) AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png", false));
        this.mouseTradingButton.Refresh();
      }
      if (this.orderEntryButton == null)
        return;
      this.orderEntryButton.Checked = flag2;
      this.orderEntryButton.Image = (Image) (flag2 ? AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false) : AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_regular.png", false));
      this.orderEntryButton.SetToolStripItemImages((Image) AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false), (Image) AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
      this.orderEntryButton.Refresh();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    public void UpdateTooltips()
    {
      // Child controls are localized first, then each control's tooltip is set from its
      // localization key.
      this.quotePanel?.Localize();
      this.symbolLookup?.Localize();
      AppSettings.ToolTipHelper.ToolTipService().SetToolTip((Control) this.accountLookup, Localization.Localizer.Localize("panel.MDTopPanel.usersLookup.ToolTip"), false, false);
      AppSettings.ToolTipHelper.ToolTipService().SetToolTip((Control) this.symbolLookup, Localization.Localizer.Localize("panel.MDTopPanel.symbolsLookup.ToolTip"), false, false);
      AppSettings.ToolTipHelper.ToolTipService().SetToolTip((Control) this.mouseTradingButton, Localization.Localizer.Localize("Scalper.mouseTradingButton.tooltip"), false, false);
      AppSettings.ToolTipHelper.ToolTipService().SetToolTip((Control) this.orderEntryButton, Localization.Localizer.Localize("panel.MDTopPanel.orderEntryButton.ToolTip"), false, false);
      AppSettings.ToolTipHelper.ToolTipService().SetToolTip((Control) this.optionInfoButton, Localization.Localizer.Localize("panel.MDTopPanel.optionInfoButton.ToolTip"), false, false);
      AppSettings.ToolTipHelper.ToolTipService().SetToolTip((Control) this.optionSettingsButton, Localization.Localizer.Localize("panel.MDTopPanel.optionSettingsButton.ToolTip"), false, false);
    }
    
    public void ThemeChanged()
    {
      this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
      this.quotePanel?.ThemeChanged();
      this.accountLookup?.ThemeChanged();
      this.symbolLookup?.ApplyTheme();
      if (this.optionSettingsButton != null)
      {
        // The normal and checked images of each option button are set to the same theme bitmap.
        this.optionSettingsButton.ImageCheked = (Image)(this.optionSettingsButton.Image = (Image) AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.icon_settings.png", false));
        this.optionInfoButton.ImageCheked = (Image)(this.optionInfoButton.Image = (Image) AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_new.png", false));
      }
      // Toolbar icons are reloaded last so they come from the new palette.
      this.UpdateToolbarIcons();
    }

    private void OnQuotePanelHeightChanged(int height)
    {
      if (this.quotePanel != null)
        this.quotePanel.Height = height;
      // In options mode the control keeps its fixed 64 px height, so only the quote panel is
      // resized.
      if (this.OptionsMode)
        return;
      this.UpdateHeight();
    }

    bool quoteDirty;

    public void FlushPendingUpdates()
    {
      // The flag is cleared before UpdateQuote runs, so a quote that arrives during the update
      // marks the panel dirty again for the next flush. RefreshView runs on every call, whether or
      // not a quote arrived.
      if (this.quoteDirty)
      {
        this.quoteDirty = false;
        this.quotePanel?.UpdateQuote();
      }
      this.quotePanel?.RefreshView();
    }

    /// <summary>
    /// The height is the header height plus, when shown outside options mode, the quote panel height and a 5 px gap. For
    /// example, 25 + 40 + 5 = 70.
    /// </summary>
    public void UpdateHeight()
    {
      int num = this.HeaderVisible && this.headerPanel != null ? this.headerPanel.Height : 0;
      if (this.ItemsPanelVisible && this.quotePanel != null && !this.OptionsMode)
        num += this.quotePanel.Height + 5;
      this.Height = num;
    }
    
    /// <summary>
    /// Enables mouse trading only when the app is not read-only, the selected account has the
    /// trading permission, the instrument is not a portfolio and, under a Level2Panel, its trading
    /// panel allows trading. The button is checked only when it is enabled and the parent's trading
    /// is on. Any exception is logged and leaves the button as it was.
    /// </summary>
    public void RefreshMouseTradingButton()
    {
      try
      {
        this.quotePanel?.UpdateTradingState();
        bool flag1 = !Utils.IsReadOnlyMode();
        if (this.selectedAccount != null)
          flag1 &= ((DataCacheBusinessObject) this.selectedAccount).FDataCache.Permissions().IsAllowed("FUNCTION_TRADING", this.selectedAccount);
        if (flag1 && ((Localization.InstrumentsManager) AppContext2.AppContext.CurrentUser().Cache.Instruments()).GetInstrument(this.instrumentDescription) is Calendar.IPortfolio)
          flag1 = false;
        bool flag2 = false;
        AccountsUi.Level2Panel parent = this.Parent as AccountsUi.Level2Panel;
        if (parent != null)
        {
          flag2 = parent.TradingEnabled;
          flag1 &= parent.TradingPanel != null && parent.TradingPanel.IsTradingAllowed;
        }
        // The comparison must come before the assignment below, so icons are reloaded only when
        // the enabled state really changes.
        if (this.mouseTradingButton.Enabled != flag1)
          this.UpdateToolbarIcons();
        this.mouseTradingButton.Enabled = flag1;
        this.mouseTradingButton.Checked = flag1 & flag2;
      }
      catch (Exception ex)
      {
        Utils.LogException(ex);
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      this.UpdateStatusLabelLocation();
    }

    private void UpdateStatusLabelLocation()
    {
      if (this.statusLabel == null)
        return;
      // The status label follows the account lookup when that lookup has accounts to show,
      // otherwise the symbol lookup. Example: a lookup with Right 200 and Top 0 puts the label at
      // (210, 3).
      Control control = (Control) this.symbolLookup;
      if (this.HasMultipleAccounts())
        control = (Control) this.accountLookup;
      this.statusLabel.Location = new Point(control.Right + 10, control.Top + 3);
    }

    public void RefreshOptionButtons()
    {
      if (this.OptionsMode)
        this.optionInfoButton.Visible = AppContext2.AppContext.CurrentUser().Cache.DCache.Permissions().isAllowedForMyUser("FUNCTION_TRADING") && !Localization.Localizer.HasValue("panel.MDTopPanel.optionInfoButton.ToolTip");
      // Accounts are reloaded every time, whether or not the control is in options mode.
      this.RefreshAccounts();
    }

    public void Detach()
    {
      try
      {
        // Quotes are unsubscribed first, while symbolSource and the quote panel are still set. Any
        // exception during the release is swallowed.
        this.UnsubscribeQuotes();
        if (this.quotePanel != null)
        {
          this.quotePanel.HeightChanged -= new QuotePanel.QuotePanelHeightChangedHandler(this.OnQuotePanelHeightChanged);
          this.quotePanel.Release();
          this.quotePanel = (QuotePanel) null;
        }
        // A null dataCache makes OnAccountLookupLostFocus ignore later focus changes.
        this.dataCache = (DataCache) null;
      }
      catch
      {
      }
    }

    private void RefreshAccounts()
    {
      // The account to select is the pending name, then the current selection string, then the
      // default account id, whichever is first to resolve to a known account; null selects
      // nothing.
      List<Account> accounts = Orders2.AccountQueries.GetAccounts(this.dataCache, (DataCache) null, false);
      string selectedItems = this.accountLookup.SelectedItems;
      Account accountById = (Account) null;
      if (!string.IsNullOrEmpty(this.pendingAccountName))
        accountById = AppContext2.AppContext.CurrentUser().Cache.Accounts().GetById(this.pendingAccountName);
      if (accountById == null && !string.IsNullOrEmpty(selectedItems))
        accountById = AppContext2.AppContext.CurrentUser().Cache.Accounts().GetById(selectedItems);
      if (accountById == null && !string.IsNullOrEmpty(Utils.DefaultAccountId))
        accountById = AppContext2.AppContext.CurrentUser().Cache.Accounts().GetById(Utils.DefaultAccountId);
      this.accountLookup.AddItemsWithClear(new List<object>((IEnumerable<object>) accounts), true, accountById);
      // The pending name is used once only, whether or not it resolved.
      this.pendingAccountName = (string) null;
      // Unlike the constructor, visibility here also requires the trading buttons to be shown.
      this.accountLookup.Visible = this.HasMultipleAccounts() && this.TradingButtonsVisible;
      this.UpdateStatusLabelLocation();
    }

    private bool HasMultipleAccounts()
    {
      // Counts the items loaded into the lookup, so it is false until RefreshAccounts has added at
      // least two.
      return this.accountLookup.Items.Count > 1;
    }

    /// <summary>
    /// This is async void and is not awaited by its caller, so it can finish after
    /// OnSelectedAccountChanged has returned. With no accounts selected it only refreshes the
    /// symbol lookup.
    /// </summary>
    private async void UpdateSymbolForAccounts()
    {
      List<Account> accounts = this.SelectedAccounts;
      if (accounts == null || accounts.Count == 0)
        this.RefreshSymbolLookup();
      else
      {
        Calendar.Instrument2 symbol = (Calendar.Instrument2) null;
        // A pending instrument is resolved once and then cleared; without one, the lookup is reset
        // with a null symbol.
        if (this.instrument != (InstrumentDescription) null)
        {
          symbol = await ((Localization.InstrumentsManager) AppContext2.AppContext.CurrentUser().Cache.Instruments()).GetInstrumentAsync(this.instrument);
          this.instrument = (InstrumentDescription) null;
        }
        if (this.symbolLookup != null)
        {
          // Stocks, futures and spreads are offered, and spreads are removed in options mode.
          LookupFilters.InstrumentTypeFilter filter = LookupFilters.InstrumentTypeFilter.Stocks | LookupFilters.InstrumentTypeFilter.Futures | LookupFilters.InstrumentTypeFilter.Spreads;
          if (this.OptionsMode)
            filter &= ~LookupFilters.InstrumentTypeFilter.Spreads;
          this.symbolLookup.SetInstrumentTypeFilter(filter);
          this.symbolLookup.Reset(symbol, false);
        }
      }
    }

    private void OnSelectedAccountChanged(string s)
    {
      Account account = this.dataCache.Accounts().GetById(s);
      // The same account selected again is ignored. An unknown id resolves to null, so it is also
      // ignored while no account is selected.
      if (this.selectedAccount == account)
        return;
      // The event is raised and the symbol update started before selectedAccount is stored, so
      // handlers still see the previous account through this field.
      Action<string> accountChanged = this.AccountSelectionChanged;
      if (accountChanged != null)
        accountChanged(s);
      this.UpdateSymbolForAccounts();
      if (this.quotePanel != null)
        this.quotePanel.Accounts = this.SelectedAccounts;
      this.selectedAccount = account;
      if (this.OptionsMode)
        return;
      // Outside options mode the mouse trading button is hidden for users who have the permission
      // that hides trading buttons.
      this.ShowMouseTradingButton = !AppContext2.AppContext.CurrentUser().Cache.DCache.Permissions().isAllowedForMyUser("FUNCTION_HIDE_TRADING_BUTTONS_IN_MDTOP");
    }

    private void OnSymbolSelected(object sender)
    {
      Calendar.Instrument2 symb = this.CurrentSymbol;
      this.ChangeSymbol(symb);
    }

    private void ChangeSymbol(Calendar.Instrument2 symb)
    {
      Action<Calendar.Instrument2> symbolChanged = this.SymbolSelectionChanged;
      if (symbolChanged != null)
        symbolChanged(symb);
      // The quote panel is pointed at the new symbol and cleared before it is rebuilt, so it shows
      // no values from the old symbol.
      if (this.quotePanel != null)
      {
        this.quotePanel.Instrument = symb;
        this.quotePanel.ClearValues();
        this.quotePanel.UpdateItems();
      }
      // A null symbol keeps the previous instrument description for the portfolio check.
      if (symb != null)
        this.instrumentDescription = symb?.InstrumentDescription;
      // The old symbolSource must be unsubscribed before SubscribeQuotes replaces it; otherwise
      // its handlers would stay hooked.
      this.UnsubscribeQuotes();
      this.SubscribeQuotes();
    }

    public void SubscribeQuotes()
    {
      this.symbolSource = this.CurrentSymbol;
      // Marks the quote dirty so the next FlushPendingUpdates redraws the panel for the new symbol
      // even if no quote arrives.
      this.newQuote((QuoteMessage) null);
      // Events are hooked only when the instrument has a data cache. symbolSource is still stored
      // otherwise, and the later unhooking in UnsubscribeQuotes then does nothing, since removing
      // an unattached delegate has no effect in C#.
      if (((Calendar.InstrumentBase) this.symbolSource)?.DataCache != null)
      {
        this.AddQuoteListener();
        this.symbolSource.NewQuote += new System.Action(this.MarkQuoteDirty);
        this.symbolSource.Level1.OnCbAuctionStartChanged += new System.Action(this.MarkQuoteDirty);
        this.symbolSource.Update += new EventHandler(this.OnSymbolUpdate);
      }
    }

    private void AddQuoteListener()
    {
      // Nothing is subscribed while the quote panel is hidden; setting ItemsPanelVisible to true
      // calls this again.
      if (!this.itemsPanelVisible)
        return;
      this.symbolSource?.SubscribeListener((IQuoteListener) this, AppContext2.QuoteEvent.Level1);
    }

    private void OnSymbolUpdate(object sender, EventArgs e)
    {
      this.MarkQuoteDirty();
    }

    private void MarkQuoteDirty()
    {
      this.quoteDirty = true;
    }

    public void UnsubscribeQuotes()
    {
      if (this.symbolSource == null)
        return;
      this.RemoveQuoteListener();
      // New delegate instances remove the earlier handlers because delegates compare equal when
      // target and method match.
      this.symbolSource.NewQuote -= new System.Action(this.MarkQuoteDirty);
      this.symbolSource.Level1.OnCbAuctionStartChanged -= new System.Action(this.MarkQuoteDirty);
      this.symbolSource.Update -= new EventHandler(this.OnSymbolUpdate);
    }

    private void RemoveQuoteListener()
    {
      this.symbolSource?.UnsubscribeListener((IQuoteListener) this, AppContext2.QuoteEvent.Level1);
    }

    public void SetAccount(string account)
    {
      try
      {
        // The name is kept even if the lookup rejects it, so the next RefreshAccounts can select
        // it once the account list is loaded. Any exception is swallowed.
        this.pendingAccountName = account;
        if (this.accountLookup.SelectedItems != account)
          this.accountLookup.SelectedItems = account;
      }
      catch
      {
      }
    }

    public void RefreshSymbolLookup()
    {
      this.symbolLookup.Refresh();
    }

    /// <summary>
    /// This is async void and returns at once to callers. Nothing happens while the cache is
    /// disconnected.
    /// </summary>
    public async void SetSymbolAsync(InstrumentDescription symbol)
    {
      try
      {
        if (!AppContext2.AppContext.CurrentUser().Cache.IsConnected())
          return;
        // With an empty lookup the description is only stored; UpdateSymbolForAccounts resolves it
        // after accounts are chosen.
        if (this.symbolLookup.ItemsProperty.Count == 0)
          this.instrument = symbol;
        else
        {
          Calendar.Instrument2 found = await ((Localization.InstrumentsManager) AppContext2.AppContext.CurrentUser().Cache.Instruments()).GetInstrumentAsync(symbol);
          // The lookup is changed only when the resolved instrument differs from its current
          // selection; SelectInstrumentAsync is not awaited.
          if (found != null && this.symbolLookup.SelectedInstrument != found)
            this.symbolLookup.SelectInstrumentAsync(found);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Listener callback for level-1 quotes: the message is ignored and only the dirty flag is set,
    /// leaving the redraw to FlushPendingUpdates.
    /// </summary>
    public void newQuote(QuoteMessage message)
    {
      this.quoteDirty = true;
    }

    public XmlElement LayoutXml
    {
      get
      {
        // Returns null once Detach has released the quote panel.
        if (this.quotePanel != null)
          return this.quotePanel.XmlSettings;
        return (XmlElement) null;
      }
      set
      {
        try
        {
          if (value == null)
            return;
          // Only an element named "DetailQuoteItems" is applied; any other element is ignored, and
          // errors are logged.
          if (this.quotePanel != null && value.Name == "DetailQuoteItems")
            this.quotePanel.XmlSettings = value;
        }
        catch (Exception ex)
        {
          Utils.LogException(ex);
        }
      }
    }

    private void OnAccountLookupLostFocus(object sender, EventArgs e)
    {
      if (this.dataCache == null)
        return;
      // The whole selection string is passed on; OnSelectedAccountChanged resolves it as one
      // account id.
      this.OnSelectedAccountChanged(this.accountLookup.SelectedItems);
    }

    AdvancedLabel statusLabel;

    private void CreateStatusLabel()
    {
      this.statusLabel = new AdvancedLabel();
      // The label stays hidden until ChangeStatus receives a non-empty message.
      this.statusLabel.Visible = false;
      this.statusLabel.AutoSize = true;
      this.headerPanel.Controls.Add((Control) this.statusLabel);
    }

    public void ChangeStatus(Localization.StatusMessage status)
    {
      // Status changes arriving before the control's handle exists are dropped.
      if (!this.Created)
        return;
      if (Ui2.ComboHelper.InvokeControl.InvokeRequired)
      {
        // Calls from another thread are re-posted through the shared invoke control and handled
        // again on its thread.
        Ui2.ComboHelper.InvokeControl.BeginInvoke((Delegate) new Action<Localization.StatusMessage>(this.ChangeStatus), new object[1]
        {
          (object) status
        });
      }
      else
      {
        // A null status or an empty message hides the label; any other message replaces its text
        // and shows it.
        if (status == null || string.IsNullOrEmpty(status.message))
        {
          this.statusLabel.Visible = false;
        }
        else
        {
          this.statusLabel.Text = status.message;
          this.statusLabel.Visible = true;
        }
      }
    }
  }
}
