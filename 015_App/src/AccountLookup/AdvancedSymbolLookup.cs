/*
 * A symbol lookup control drawn as a themed button that hosts an upper-casing text box. Typing
 * marks a search as pending, and ticks of the shared theme timer later run it through the
 * InstrumentDataProvider and show the shared lookup form. The current selection lives in the
 * provider: the control listens to the provider's SelectionChanged and StateChanged, and
 * OnSelectionChanged then refreshes delay, icons, text, tooltips and layout. Painting picks
 * brushes by enabled, focused and hovered state, and draws the drop-down strip, a multi-selection
 * summary and the delay and type icons. Enter searches, Escape restores the text, and Up/Down step
 * through the lookup list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.AccountExplorer;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Response;
using LorbeVik.Cache.Utils;
using LorbeVik.Data.Chart;
using LorbeVik.Fixing.Shared;
using LorbeVik.GlobalTime;
using LorbeVik.Instrument;
using LorbeVik.Interface.Base;
using LorbeVik.Localization;
using LorbeVik.Logging;
using LorbeVik.Orders;
using LorbeVik.Service;
using LorbeVik.Utils;
using LorbeVik.Utils.Cache;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments.Extentions;
using LorbeVik.Cache.Instruments.Utils;
using App.Panels;
using Bindings2;
using Controls2;
using Core2;
using Data2;
using Instruments2;
using Rendering;
using Resources;
using SymbolLookup;
using ApplicationHost = Charting.UserSession;
using DropDownButtonClickHandler = AccountLookup.LookupChangedHandler;
using InstrumentSortType = SymbolOptions.SymbolOptions2;
using SyntheticInstrument = Trading.Orders.SyntheticBasket;

namespace AccountLookup
{
    [ScreenName("AdvancedSymbolLookupNew")]
    public partial class AdvancedSymbolLookup : Button, IContainsFocusSource, ILocalizable, Controls2.IToolTipHost, CellBase, ChartSymbol
    {
        /// <summary>
        /// Returns the identifier created once in the constructor by GuidFactory; it does not
        /// change for the life of the instance.
        /// </summary>
        public String Guid => instanceGuid;

        #region Events

        /// <summary>
        /// Raised from OnSelectionChanged after delay and icons are refreshed but before the text
        /// box text is rewritten, so handlers see the new selection while the old text is still
        /// shown.
        /// </summary>
        public event ScreenEventHandler SymbolChanged;
        /// <summary>
        /// When any handler is attached, a click in the drop-down strip calls it instead of opening
        /// the shared drop-down form (see OnMouseClick).
        /// </summary>
        public event DropDownButtonClickHandler DropDownButtonClick;
        /// <summary>
        /// Raised by ProcessCmdKey after Escape has reset the provider's search and put the
        /// selected instrument's display text back.
        /// </summary>
        public event ScreenEventHandler EscapePressed;
        /// <summary>
        /// Raised by ConfirmSearchAsync only after the awaited search has finished, whether or not
        /// an instrument was found.
        /// </summary>
        public event ScreenEventHandler EnterKeyPressed;
        /// <summary>
        /// Raised from OnTimerTick, after UpdateDelay, on each tick once the tick counter read
        /// there exceeds 15.
        /// </summary>
        public event ScreenEventHandler QuoteDelayUpdated;
        #endregion

        #region Properties

        /// <summary>
        /// Synthetic baskets get the localized not-allowed text, matching OnMouseClick, which opens
        /// no details panel for them; other instruments get the description hint. Both strings are
        /// filled in by Localize.
        /// </summary>
        private string InfoTooltipText
        {
            get
            {
                if (SelectedInstrument is SyntheticInstrument)
                {
                    return syntheticText;
                }
                else
                {
                    return descriptionText;
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol lookup data provider.
        /// </summary>
        /// <value>The symbol lookup data provider.</value>
        public InstrumentDataProvider DataProvider
        {
            get { return dataProvider; }
            // Private setter; swap providers through SetLookupDataProvider so the selection and
            // state handlers move with the provider.
            private set { dataProvider = value; }
        }

        /// <summary>
        /// While the pointer is over the icon area the alternate image is drawn; both images come
        /// from UpdateInstrumentIcons and are null when there is no single selection.
        /// </summary>
        private Image CurrentInstrumentIcon
        {
            get
            {
                if (isDropDownHovered)
                {
                    return instrumentIconAlt;
                }
                return instrumentIcon;
            }
        }

        /// <summary>
        /// Title and body keys of the invalid-symbol tooltip shown by the IsValid setter; they are
        /// passed through Localization2.Translate, not shown as they are.
        /// </summary>
        private string SymbolNotExistKey
        {
            get => "AdvancedSymbolLookup.SymbolNotExist";
        }

        private string IncorrectSymbolKey
        {
            get { return "AdvancedSymbolLookup.IncorrectSymbol"; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [symbol exist].
        /// </summary>
        /// <value><c>true</c> if [symbol exist]; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            // Every assignment, even of the same value, clears or re-shows the tooltip and
            // repaints. False pops a tooltip anchored to the text box's screen rectangle; true
            // removes it.
            set
            {
                isValid = value;
                if (isValid)
                {
                    TooltipTypes.ToolTipR.Instance().SetToolTip(textBox, null, false, false);
                }
                else
                {
                    TooltipTypes.ToolTipR.Instance().Show(textBox, Charting.Localization2.Translate(IncorrectSymbolKey), Charting.Localization2.Translate(SymbolNotExistKey), textBox.RectangleToScreen(textBox.ClientRectangle), true, true);
                }

                ApplyColors();

                Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the current selected symbol.
        /// </summary>
        /// <value>The current symbol.</value>
        public Trading.Orders.IInstrument SelectedInstrument
        {
            get
            {
                // Dispose sets the provider to null, so after disposal the getter returns null
                // instead of dereferencing it.
                if (isDisposed)
                {
                    return null;
                }

                return DataProvider.SelectedInstrument;
            }
            private set
            {
                if (isDisposed)
                {
                    return;
                }

                // A non-null value is written into the provider (only when it differs), marks the
                // lookup valid and rewrites the text and icons. Null only marks the lookup invalid
                // and leaves the provider's selection as it is.
                if (value != null)
                {
                    if (value != DataProvider.SelectedInstrument)
                    {
                        DataProvider.SelectedInstrument = value;
                    }

                    IsValid = true;
                    // Read back through the getter, so the text and icons follow what the provider
                    // holds after the assignment.
                    Trading.Orders.IInstrument instrument = SelectedInstrument;
                    if (instrument != null)
                    {
                        textBox.Text = GetDisplayText(instrument);

                        UpdateInstrumentIcons();
                    }
                }
                else
                {
                    IsValid = false;
                }

                // While focused, the whole text is re-selected so the next keystroke replaces it.
                if (isFocused)
                {
                    textBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Never returns null: a new empty list comes back when there is no provider or the
        /// provider has no list.
        /// </summary>
        public List<Trading.Orders.IInstrument> Instruments
        {
            get { return DataProvider?.SelectedInstruments ?? new List<Trading.Orders.IInstrument>(); }
        }

        /// <summary>
        /// The setter needs a non-null value, since it upper-cases it and uses its length; the
        /// caret is moved to the end of the new text.
        /// </summary>
        public override string Text
        {
            get { return textBox.Text; }
            // The text box upper-cases set text as well as typed text (CharacterCasing.Upper: the Windows edit control
            // converts what it is given); Mono's text box converts only typed keys, so the text is given upper-cased.
            set { textBox.Text = textBox.CharacterCasing == CharacterCasing.Upper ? value.ToUpper() : value; textBox.SelectionStart = value.Length; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is lookup option master.
        /// </summary>
        /// <value><c>true</c> if this instance is lookup option master; otherwise, <c>false</c>.</value>
        public bool IsOptionMasterMode { get { return DataProvider?.IsOptionMasterLookupMode ?? false; } }

        /// <summary>
        /// Gets the type of the lookup instrument.
        /// </summary>
        /// <value>The type of the lookup instrument.</value>
        public LookupInstrumentType InstrumentTypeFilter { get { return DataProvider?.InputMode ?? default(LookupInstrumentType); } }

        /// <summary>
        /// Gets or sets a value indicating whether lookup multi select mode.
        /// </summary>
        /// <value><c>true</c> if lookup multi select mode; otherwise, <c>false</c>.</value>
        public bool IsListModeEnabled
        {
            get
            {
                return isListMode;
            }
            // The setter only stores the flag; layout, text box visibility and painting pick up
            // the new mode the next time they run.
            set
            {
                if (isListMode == value)
                {
                    return;
                }
                isListMode = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether all items are selected.
        /// </summary>
        /// <value><c>true</c> if all items are selected; otherwise, <c>false</c>.</value>
        public bool IsAllSelected
        {
            get
            {
                return DataProvider?.IsAllSelected ?? false;
            }
        }

        /// <summary>
        /// Reads null and ignores writes while no provider is attached; InstrumentTypes below
        /// follows the same pattern.
        /// </summary>
        public byte? LookupLimit { get { return DataProvider?.LookupLimit; } set { if (DataProvider != null) DataProvider.LookupLimit = value; } }

        /// <summary>
        /// Minutes of quote delay shown for the selected instrument. A change refreshes the
        /// control's tooltip so it shows the delay message or the plain hint.
        /// </summary>
        private int CurrentDelay
        {
            get
            {
                return delayMinutes;
            }
            set
            {
                if (value == delayMinutes)
                {
                    return;
                }

                delayMinutes = value;
                UpdateTooltip();
            }
        }

        public HashSet<InstrumentTypeEnum> InstrumentTypes { get { return DataProvider?.InstrumentTypes; } set { if (DataProvider != null) DataProvider.InstrumentTypes = value; } }

        /// <summary>
        /// Shift for text.
        /// </summary>
        private int TextOffset
        {
            // Left edge of the text box: 35 pixels leave room for the instrument icon drawn at x 5
            // in IconArea; 8 pixels are used when there is no icon.
            get
            {
                if (instrumentIcon == null)
                {
                    return 8;
                }

                return 35;
            }
        }

        /// <summary>
        /// Room kept for the drop-down strip: 25 pixels only while hovered or focused, otherwise 0.
        /// With Width 100 and focus, clicks at x above 75 hit the strip; without hover or focus no
        /// x can exceed Width, so the strip cannot be clicked.
        /// </summary>
        private int DropDownWidth
        {
            get
            {
                if (isMouseHovered || isFocused)
                {
                    return 25;
                }

                return 0;
            }
        }

        /// <summary>
        /// Reads false and ignores writes while no provider is attached.
        /// </summary>
        public bool IsSearchOnly
        {
            get { return DataProvider?.IsSearchOnly ?? false; }
            set { if (DataProvider != null) DataProvider.IsSearchOnly = value; }
        }

        /// <summary>
        /// In list mode exactly one chosen instrument counts as a single selection; otherwise any
        /// selected instrument does. This gates delay, icons, icon hover and the icon tooltip area.
        /// </summary>
        private bool HasSingleSelection
        {
            get { return IsListModeEnabled ? Instruments.Count == 1 : SelectedInstrument != null; }
        }

        /// <summary>
        /// Only stores the flag in isReadOnlyOverride; no other member in this class reads it.
        /// </summary>
        public bool IsClearOnEscape
        {
            get { return isReadOnlyOverride; }
            set { isReadOnlyOverride = value; }
        }

        /// <summary>
        /// True only while OnMouseClick is opening the instrument details panel; it is set and
        /// cleared around that one synchronous call.
        /// </summary>
        public bool IsUpdatingSelection
        {
            get { return isUpdatingSelection; }
            private set { isUpdatingSelection = value; }
        }
        #endregion

        /// <summary>
        /// Initializes the <see cref="AdvancedSymbolLookup" /> class.
        /// </summary>
        static AdvancedSymbolLookup()
        {
            // Reads the shared lookup form's Instance2 once per type, before any instance is
            // built, so whatever its getter sets up has run before searches use the form.
            var _ = SymbolLookupForm.Instance2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedSymbolLookup" /> class.
        /// </summary>
        public AdvancedSymbolLookup(InstrumentDataProvider lookupDataProvider, ApplicationHost dataCache = null, TradeHistory.SubscriptionFlags subscriptions = TradeHistory.SubscriptionFlags.OnlyFixed, ChartSymbol accountProvider = null)
        {
            isValid = true;               // symbol is in lookup list.
            // Starts at -1 until a value is set through ToolStripItemGroupIndex.
            toolStripGroupIndex = -1;

            instanceGuid = GuidFactory.NewGuid();
            // The shared formats are cloned so that setting Trimming here does not change the
            // RenderResources instances other code draws with.
            trimmingStringFormat = RenderResources.TypographicFormat.Clone() as StringFormat;
            trimmingStringFormat.Trimming = StringTrimming.EllipsisCharacter;
            wrapStringFormat = RenderResources.DefaultFormat.Clone() as StringFormat;
            wrapStringFormat.Trimming = StringTrimming.EllipsisCharacter;

            // Falls back to the current user session when no host is passed.
            ApplicationHost cache = dataCache ?? global::Charting.UserSession.Current;
            instrumentSubscriptions = subscriptions;
            this.accountProvider = accountProvider;


            // The "All" entry is built only when a host with a DCache exists. Otherwise
            // allInstrument stays null and SearchAsync never adds an All entry to results.
            if (cache != null && cache.DCache != null)
            {
                // Create non fixed ALL instrument
                var instrMsg = new com.TalnoNor.Trading.message.InstrumentMessage();
                instrMsg.Name = "All";
                instrMsg.InstrType = InstrumentTypeEnum.NON_FIXED;
                instrMsg.TypeId = -1;
                instrMsg.Id = "All";
                instrMsg.ForwardBaseInstrument = "All";
                instrMsg.Exp2 = "fakeNonFixedInstrument";
                instrMsg.InstrDateSettingsList = new List<com.TalnoNor.Trading.cache.InstrDateSettings>();
                // Registers a trading-session entry under the same name, with an empty value,
                // before the CachedInstrument is built from the message.
                CachedInstrument.AddTradingSessionMessage(instrMsg.Name, "");
                allInstrument = new CachedInstrument(null, cache.DCache, instrMsg, "All", -1);
            }

            // Hooks the provider before the text box exists. OnProviderStateChanged returns early
            // until the control's handle is created.
            SetLookupDataProvider(lookupDataProvider);

            textBox = new TextBox();
            textBox.Visible = true;
            textBox.BorderStyle = BorderStyle.None;
            // Multiline is switched on while the 18-pixel minimum and height are applied, then off
            // again, because a single-line text box takes its height from its font.
            textBox.Multiline = true;
            textBox.MinimumSize = new Size(0, 18);
            textBox.Size = new Size(textBox.Size.Width, 18);
            textBox.Multiline = false;
            textBox.Bounds = new Rectangle(3, 3, 50, 20);
            textBox.LostFocus += OnTextBoxLostFocus;
            textBox.GotFocus += OnTextBoxGotFocus;
            textBox.MouseEnter += OnTextBoxMouseEnter;
            textBox.MouseLeave += OnTextBoxMouseLeave;
            textBox.KeyUp += OnTextBoxKeyUp;
            textBox.KeyPress += OnTextBoxKeyPress;
            textBox.TextChanged += OnTextBoxTextChanged;
            textBox.MouseClick += OnTextBoxMouseClick;
            textBox.CharacterCasing = CharacterCasing.Upper;
            Controls.Add(textBox);

            // The button surface itself is not a tab stop; focus that reaches it is passed on to
            // the text box in OnGotFocus.
            TabStop = false;

            MaximumSize = new Size(100, 25);
            MinimumSize = new Size(21, 25);

            // The shared theme refresh timer drives the delayed search after typing and the
            // periodic delay refresh; Dispose unhooks this handler.
            ThemeManager.Instance.RefreshTimer.Tick += OnTimerTick;

            LoadThemeResources();

            // Registers the text box with the tooltip manager with empty text; UpdateTextTooltip
            // later replaces it.
            TooltipTypes.ToolTipR.Instance().SetToolTip(textBox, string.Empty, null, default(Rectangle), false, false);

            Localize();
        }

        public AdvancedSymbolLookup(ApplicationHost dataCache = null, TradeHistory.SubscriptionFlags subscriptions = TradeHistory.SubscriptionFlags.OnlyFixed, ChartSymbol accountProvider = null) :
            this(new InstrumentDataProvider(), dataCache, subscriptions, accountProvider)
        {

        }

        /// <summary>
        /// Moves both handlers from the old provider to the new one; null leaves the control
        /// detached. The old provider is not disposed here, unlike in Dispose.
        /// </summary>
        public void SetLookupDataProvider(InstrumentDataProvider lookupDataProvider)
        {
            if (DataProvider != null)
            {
                DataProvider.SelectionChanged -= OnSelectionChanged;
                DataProvider.StateChanged -= OnProviderStateChanged;
            }
            DataProvider = lookupDataProvider;
            if (DataProvider != null)
            {
                DataProvider.SelectionChanged += OnSelectionChanged;
                DataProvider.StateChanged += OnProviderStateChanged;
            }
        }

        /// <summary>
        /// Ignored until the handle exists. Off the UI thread it re-posts itself through
        /// BeginInvoke, then mirrors the provider's read-only flag and re-lays out, because
        /// read-only mode keeps room for the non-fixed icon.
        /// </summary>
        private void OnProviderStateChanged()
        {
            if (!Created) return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnProviderStateChanged()));

                return;
            }

            textBox.ReadOnly = DataProvider.IsReadOnly;

            LayoutTextBox();
            Refresh();
        }

        /// <summary>
        /// Marshals through the shared ComboBoxHelper.UiThreadControl rather than this control, and
        /// only once this control is created.
        /// </summary>
        private void OnSelectionChanged()
        {
            if (Created && ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new Action(OnSelectionChanged));

                return;
            }

            // Clears any pending typed search so the timer does not overwrite the new selection
            // with a search for the old text.
            hasPendingSearch = false;

            // With a single selection the delay and icons are refreshed; with zero or several,
            // both icons are cleared so painting and layout reserve no icon space.
            if (HasSingleSelection)
            {
                UpdateDelay();
                UpdateInstrumentIcons();
            }
            else
            {
                instrumentIcon = null;
                instrumentIconAlt = null;
            }

            SymbolChanged?.Invoke(this);

            // When the control is not yet created and the call came from another thread, nothing
            // runs past SymbolChanged; the text box is touched only on the UI thread.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
                return;

            if (textBox != null)
            {
                // The All state disables the text box and shows the literal "All", selected.
                // SelectInstrumentInternalAsync or LoadInstrumentsAsync enable it again.
                if (IsAllSelected)
                {
                    textBox.Enabled = false;
                    textBox.Text = "All";
                    textBox.SelectAll();
                }
                else
                {
                    textBox.Text = GetDisplayText(SelectedInstrument);
                }

                UpdateTextBoxVisibility();
            }

            UpdateTextTooltip();
            LayoutTextBox();
        }

        /// <summary>
        /// Hidden only in list mode with two or more selected and All not chosen; OnPaint then
        /// draws the count summary in its place. For example, three selected instruments hide it,
        /// and one or All show it.
        /// </summary>
        private void UpdateTextBoxVisibility()
        {
            var visible = !isListMode || DataProvider == null || DataProvider.SelectedInstruments.Count <= 1 || DataProvider.IsAllSelected;
            textBox.Visible = visible;
        }

        private string GetDisplayText(Trading.Orders.IInstrument instrument)
        {
            // In option master mode the forward base instrument's name is shown instead of the
            // option's. A null instrument gives an empty string.
            // With no instrument yet, the name of the description the owner forced on the model is shown.
            return (IsOptionMasterMode ? instrument?.ForwardBaseInstrument : instrument)?.DisplayName
                ?? (instrument == null ? DataProvider?.ForcedDescription?.InstrumentName : null) ?? string.Empty;
        }

        /// <summary>
        /// Starts a provider reset without awaiting it, puts the description's name in the text
        /// box, then awaits the search by that description. A null description only resets.
        /// </summary>
        public async Task SelectInstrumentAsync(InstrumentDescription instDescr)
        {
            ResetLookup();
            if (instDescr != null)
            {
                textBox.Text = instDescr.InstrumentName;
                await SearchInstrumentAsync(instDescr);
            }
            return;
        }

        /// <summary>
        /// ResetAsync is not awaited, so the reset may still be running when selectAll is applied.
        /// selectAll has an effect only in list mode with the All item allowed.
        /// </summary>
        public void ResetLookup(Trading.Orders.IInstrument lastSymbol = null, bool selectAll = false)
        {
            if (DataProvider != null)
                DataProvider.ResetAsync(lastSymbol);
            if (selectAll)
            {
                SelectAllIfAllSelected();
            }
            return;
        }

        /// <summary>
        /// Unlike ResetLookup, this awaits the provider reset, so callers resume only after it
        /// completes.
        /// </summary>
        public async Task ReloadInstrumentsAsync()
        {
            if (DataProvider != null)
                await DataProvider.ResetAsync(null);
        }
        /// <summary>
        /// Marks the text as needing a search; OnTimerTick runs it after the delay count, while
        /// focused.
        /// </summary>
        public void SetPendingSearch()
        {
            hasPendingSearch = true;
        }

        /// <summary>
        /// Reloads every themed bitmap, pen and brush from the current theme, so call it again
        /// after a theme change. It ends by refreshing icons, text colours and painting.
        /// </summary>
        public void LoadThemeResources()
        {
            var theme = AppContext2.Instance.ThemeColors;
            var colors = theme.Colors;

            delayIcon = theme.GetBitmap("common_icons.IndicatorDelays.png", false);
            dropDownIcon = theme.GetBitmap("components.lookup.combobox_split_button_default.png", false);
            borderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderPen;
            hoverPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderHoverPen;
            activePen = AppContext2.Instance.ThemeColors.Brushes.InputBorderActivePen;
            disabledPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderDisabledPen;
            backgroundBrush = AppContext2.Instance.ThemeColors.Brushes.InputAlternativeBackgroundBrush;
            hoverBrush = AppContext2.Instance.ThemeColors.Brushes.InputAlternativeBackgroundHoverBrush;
            activeBrush = AppContext2.Instance.ThemeColors.Brushes.InputAlternativeBackgroundActiveBrush;
            disabledBrush = AppContext2.Instance.ThemeColors.Brushes.InputAlternativeBackgroundDisabledBrush;
            // A new solid brush is created on every call, unlike the pens and brushes taken from
            // the theme.
            countTextBrush = BrushFactory.CreateSolidBrush(colors.AdvancedCombobox_ForegroundDisabledColor);
            nonFixedDelayIcon = theme.GetBitmap("components.lookup.12x14_icon _non_fixed_ list_delay.png", false);
            menuIconNormal = theme.GetBitmap("b_toolbar.toolStripMenuIcons.select_symbol_regular.png", false);
            menuIconHover = theme.GetBitmap("b_toolbar.toolStripMenuIcons.select_symbol_hover.png", false);
            UpdateInstrumentIcons();
            ApplyColors();
            Refresh();
        }

        /// <summary>
        /// Sets the text box font, the three localized tooltip texts and the tool strip item text,
        /// then refreshes the tooltip before the text is redone.
        /// </summary>
        public void Localize()
        {
            textBox.Font = AppContext2.Instance.GetFonts().DefaultFont;
            descriptionText = Charting.Localization2.Translate("AdvancedSymbolLookUpNew.SymbolInfo.descr");
            syntheticText = Charting.Localization2.Translate("IsAllowedResponceReason.NotAllowedForSynthetic");
            tooltipText = Charting.Localization2.Translate("panel.newOrderEntry.symbolsLookup.ToolTip");
            UpdateTooltip();

            ToolStripItemText = Charting.Localization2.Translate("autoHideToolStripItem.symbolLookUp");
            // The text is rewritten only when it differs, so the caret and selection are left
            // alone; in the All state "All" is kept.
            if (SelectedInstrument != null)
            {
                if (!IsAllSelected)
                {
                    var text = GetDisplayText(SelectedInstrument);
                    if (text != textBox.Text)
                    {
                        textBox.Text = text;
                    }
                }
            }
        }

        /// <summary>
        /// Priority: hovering the icon shows the info text; otherwise a positive delay shows the
        /// localized delay message with the minutes filled in (15 gives "15"); otherwise the plain
        /// hint is shown.
        /// </summary>
        private void UpdateTooltip()
        {
            if (isDropDownHovered)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this, InfoTooltipText, true, true);

                return;
            }

            if (CurrentDelay > 0)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this, Localizer.GetString("general.DelayedforXXminutes", new[] { CurrentDelay.ToString() }, null), false, false);
            }
            else
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this, tooltipText, false, false);
            }
        }

        /// <summary>
        /// The full text becomes the text box's tooltip only when its measured width exceeds the
        /// room left of the drop-down strip. For example, with Width 100 and focus, text wider than
        /// 75 pixels gets a tooltip.
        /// </summary>
        private void UpdateTextTooltip()
        {
            var measuredText = System.Windows.Forms.TextRenderer.MeasureText(textBox.Text, textBox.Font);
            if (measuredText.Width > Width - DropDownWidth)
            {

                TooltipTypes.ToolTipR.Instance().SetToolTip(textBox, textBox.Text, null, default(Rectangle), false, false);
            }
            else
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(textBox, null, false, false);
            }
        }

        /// <summary>
        /// Tries, in order, the All shortcut, the provider's search by description, then a lookup
        /// by the typed name. It returns true only when an instrument (or All) ended up selected.
        /// </summary>
        private async Task<bool> SearchInstrumentAsync(InstrumentDescription instDescr = null, bool skipSearchByName = false)
        {
            // When All is allowed, trimmed input matching "ALL" in any case selects the All state
            // without searching.
            if (allowAllItem && textBox.Text.Trim().ToUpper() == "ALL".ToUpper())
            {
                DataProvider.IsAllSelected = true;

                textBox.Text = "All";
                textBox.SelectAll();

                return true;
            }

            var response = await DataProvider.FindInstrumentsAsync(instDescr, skipSearchByName);

            // A cancelled search returns false and leaves the selection and validity untouched.
            if (response != null && response.IsCancelled)
                return false;

            // When the provider returns a list, its first entry is selected. An empty list assigns
            // null, which marks the lookup invalid. The name fallback below runs only when no list
            // came back.
            if (response?.Instruments != null)
            {
                var value = response.Instruments.Count > 0 ? response.Instruments[0] : null;

                SelectedInstrument = value;

                return value != null;
            }

            // Fallback by the current text; a null result leaves the selection and validity
            // unchanged.
            var instrument = await DataProvider.FindByNameAsync(textBox.Text, true);
            if (instrument != null)
            {
                SelectedInstrument = instrument;
            }

            return instrument != null;
        }

        /// <summary>
        /// Awaits the search before raising EnterKeyPressed, so handlers see the selection the
        /// search produced.
        /// </summary>
        public async Task ConfirmSearchAsync()
        {
            await SearchInstrumentAsync();
            EnterKeyPressed?.Invoke(this);
        }

        /// <summary>
        /// Enables the text box again, since it may have been disabled by All or by a
        /// multi-instrument list.
        /// </summary>
        public async Task SelectInstrumentInternalAsync(Trading.Orders.IInstrument instrument, bool skipSearchByName = false)
        {
            textBox.Enabled = true;

            if (instrument != null)
            {
                textBox.Text = GetDisplayText(instrument);
                var found = await SearchInstrumentAsync(instrument.InstrumentDescription, skipSearchByName);
                // In option master mode a failed search still selects the given instrument
                // directly.
                if (IsOptionMasterMode && !found)
                {
                    SelectedInstrument = instrument;
                }
            }
        }

        /// <summary>
        /// Clears the Portfolio flag when the session lacks the portfolio function and the SpotFx
        /// flag when analytics is on, then hands the mask to the provider. For example,
        /// Portfolio|SpotFx with both conditions true becomes an empty mask.
        /// </summary>
        public void SetInstrumentTypeFilter(InstrumentSortType lookupInstrumentType)
        {
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_INSTRUMENT_PORTFOLIO", null))
            {
                lookupInstrumentType &= ~InstrumentSortType.Portfolio;
            }

            if (Utils.IsAnalyticsEnabled)
            {
                lookupInstrumentType &= ~InstrumentSortType.SpotFx;
            }

            if (DataProvider != null)
            {
                DataProvider.InstrumentTypeMask = lookupInstrumentType;
            }
        }

        /// <summary>
        /// The enabled state is applied on the UI thread, using a blocking Invoke when needed: more
        /// than one instrument disables typing.
        /// </summary>
        public async Task LoadInstrumentsAsync(List<Trading.Orders.IInstrument> list)
        {
            Action updateEnabled = () =>
            {
                if (list.Count > 1)
                {
                    textBox.Enabled = false;
                }
                else
                {
                    textBox.Enabled = true;
                }
            };

            if (textBox.InvokeRequired)
            {
                textBox.Invoke(updateEnabled);
            }
            else
            {
                updateEnabled();
            }

            // Each entry is resolved in order through the instrument cache, one await at a time;
            // the rebuilt list then replaces the provider's selected list in one assignment. A
            // null entry passes a null description.
            var newList = new List<Trading.Orders.IInstrument>();
            for (int i = 0; i < list.Count; i++)
            {
                var instr = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(list[i]?.InstrumentDescription);
                newList.Add(instr);
            }
            DataProvider.SelectedInstruments = newList;

        }

        /// <summary>
        /// Takes the largest delay the day info reports for the subscription flags. The override is
        /// used only when that is zero: info 0 and override 15 give 15, info 10 and override 15
        /// give 10. It repaints only on change.
        /// </summary>
        private void UpdateDelay()
        {
            var instrumentDayInfo = SelectedInstrument?.InstrumentDayInfo?.GetDayInfo();

            var msDelay = instrumentDayInfo?.GetMaxDelay(instrumentSubscriptions) ?? 0;

            if (msDelay == 0 && delayMinutesOverride > 0)
                msDelay = delayMinutesOverride;

            if (CurrentDelay == msDelay)
                return;

            CurrentDelay = msDelay;
            Invalidate();
        }

        /// <summary>
        /// Has an effect only in list mode with All allowed; otherwise it does nothing.
        /// </summary>
        public void SelectAllIfAllSelected()
        {
            if (isListMode && allowAllItem)
            {
                DataProvider.IsAllSelected = true;
            }
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.Forms.Control.MouseClick" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.Windows.Forms.MouseEventArgs" /> that contains the event data.</param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Clicks in the drop-down strip raise FilterRequested first, then call the
            // DropDownButtonClick handler if one is attached, or else clear hover and open the
            // shared drop-down form.
            if (!DataProvider.IsReadOnly && e.X > Width - DropDownWidth)
            {
                FilterRequested?.Invoke(this);
                if (DropDownButtonClick != null)
                {
                    DropDownButtonClick.Invoke();
                }
                else
                {
                    isMouseHovered = false;
                    AdvancedSymbolLookupDropDownForm.Instance.ShowForm(Point.Empty, this);

                }
            }

            // In option master mode the details panel is opened for the forward base instrument
            // rather than the option.
            var instrument = SelectedInstrument;

            if (IsOptionMasterMode)
                instrument = SelectedInstrument?.ForwardBaseInstrument;

            // A click while the icon is hovered opens the details panel with this control's
            // account; synthetic baskets open nothing.
            if (isDropDownHovered && instrument != null)
            {
                if (!(instrument is SyntheticInstrument))
                {
                    IsUpdatingSelection = true;
                    InstrumentDetailsPanel.OpenInstrumentDetailsPanel(instrument.InstrumentDescription, this, GetAccount());
                    IsUpdatingSelection = false;
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.Forms.Control.MouseDown" /> event.
        /// </summary>
        /// <param name="mevent">A <see cref="T:System.Windows.Forms.MouseEventArgs" /> that contains the event data.</param>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            // Marks a press inside the strip so OnPaint fills it with the active pen's brush while
            // pressed; any mouse up clears the mark.
            if (!DataProvider.IsReadOnly && mevent.X > Width - DropDownWidth)
            {
                isMouseDownInButton = true;
            }
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.Forms.Control.MouseUp" /> event.
        /// </summary>
        /// <param name="mevent">A <see cref="T:System.Windows.Forms.MouseEventArgs" /> that contains the event data.</param>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            isMouseDownInButton = false;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control" /> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // A second call does nothing. The timer handler is unhooked first, so no tick runs
            // against the disposed provider. Clearing the provider makes SelectedInstrument return
            // null afterwards.
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;

            ThemeManager.Instance.RefreshTimer.Tick -= OnTimerTick;

            if (DataProvider != null)
            {
                DataProvider.Dispose();
                DataProvider = null;
            }

            allInstrument?.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the <see cref="E:Resize" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            // Both layout and the overflow tooltip depend on Width.
            base.OnResize(e);
            LayoutTextBox();
            UpdateTextTooltip();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint" /> event.
        /// </summary>
        /// <param name="pevent">A <see cref="T:System.Windows.Forms.PaintEventArgs" /> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            // State priority for the fill and frame is disabled, then focused, then hovered, the
            // same as ApplyColors. The border rectangle is shrunk by the pen width so its right
            // and bottom edges stay inside the client area.
            base.OnPaint(pevent);
            Graphics g = pevent.Graphics;
            Rectangle contentArea = ClientRectangle;

            // determine border & background colors
            Brush fillBrush = backgroundBrush;
            Pen framePen = borderPen;
            if (!Enabled)
            {
                fillBrush = disabledBrush;
                framePen = disabledPen;
            }
            else if (isFocused)
            {
                fillBrush = activeBrush;
                framePen = activePen;
            }
            else if (isMouseHovered)
            {
                fillBrush = hoverBrush;
                framePen = hoverPen;
            }

            // paint background
            pevent.Graphics.FillRectangle(fillBrush, new Rectangle(0, 0, Width, Height));

            // paint border
            g.DrawRectangle(framePen,
                new Rectangle(contentArea.X, contentArea.Y, contentArea.Width - (int)framePen.Width, contentArea.Height - (int)framePen.Width));

            // draw dropdown button part
            if (isMouseHovered || isFocused)
            {
                if (dropDownIcon != null)
                {
                    // The strip spans the rightmost DropDownWidth pixels at full height, less the
                    // pen width.
                    var dropdownLocation = new Point(contentArea.Right - DropDownWidth, 0);
                    var dropdownArea = new Rectangle(dropdownLocation, new Size(DropDownWidth - (int)framePen.Width, contentArea.Height - (int)framePen.Width));
                    // center the dropdown image on dropdownArea
                    Point imageDropdownLocation = ThemeManager.CenterImageOrigin(dropdownArea, dropDownIcon.Size);

                    // fill dropdown background with focus color 
                    if (isFocused && framePen != null)
                    {
                        // Only while focused is the strip filled and framed; a press inside it
                        // uses the active pen's brush.
                        g.FillRectangle(isMouseDownInButton ? framePen.Brush : backgroundBrush, dropdownArea);
                        g.DrawRectangle(framePen, dropdownArea);
                    }

                    g.DrawImageUnscaled(dropDownIcon, imageDropdownLocation);
                }
            }

            // At most ten names are joined, with newlines turned into spaces. For example, twelve
            // selected instruments draw "12 Items (" followed by the first ten comma-separated
            // names and ")".
            if (isListMode && DataProvider.SelectedInstruments.Count > 1 && !DataProvider.IsAllSelected)
            {
                string text = string.Empty;
                for (int i = 0; i < Math.Min(10, DataProvider.SelectedInstruments.Count); i++)
                {
                    text += GetItemText(DataProvider.SelectedInstruments[i], false).Replace('\n', ' ') + ",";
                }

                text = DataProvider.SelectedInstruments.Count + " Items (" + text.TrimEnd(',') + ")";

                if (!string.IsNullOrEmpty(text))
                {
                    // The text area is moved 5 pixels right and 1 down and, while drawing,
                    // excludes the drop-down strip; the width is restored after the call.
                    contentArea.X += 5;
                    contentArea.Width -= 5;
                    contentArea.Y += 1;
                    contentArea.Width -= DropDownWidth;
                    g.DrawString(text, textBox.Font, countTextBrush, contentArea, RenderResources.DefaultFormat);
                    contentArea.Width += DropDownWidth;
                }
            }

            // Read-only mode draws only the non-fixed icon, 7 pixels left of the strip; the delay
            // and type icons are drawn only with a single selection.
            if (DataProvider.IsReadOnly)
            {
                pevent.Graphics.DrawImageUnscaled(nonFixedDelayIcon, Width - DropDownWidth - 7 - nonFixedDelayIcon.Width, 3);
            }
            else
            {
                if (HasSingleSelection)
                {
                    if (CurrentDelay > 0)
                    {
                        // The delay icon sits 3 pixels left of the strip and 3 from the top;
                        // LayoutTextBox narrows the text box to match.
                        pevent.Graphics.DrawImageUnscaled(delayIcon, Width - DropDownWidth - 3 - delayIcon.Width, 3);
                    }

                    Image instrumentTypeIco = CurrentInstrumentIcon;

                    if (instrumentTypeIco != null)
                    {
                        pevent.Graphics.DrawImageUnscaledAndClipped(instrumentTypeIco, ThemeManager.CenterImageRect(IconArea, instrumentTypeIco.Size));
                    }

                    // Layout runs again during paint so the text box width follows the delay icon
                    // appearing or disappearing.
                    LayoutTextBox();
                }
            }
        }

        /// <summary>
        /// The icon's own size, 5 pixels from the left and centred vertically. It is empty when
        /// there is no icon, so the hover test in OnMouseMove never matches.
        /// </summary>
        private Rectangle IconArea
        {
            get
            {
                if (instrumentIcon != null)
                {
                    return new Rectangle(ClientRectangle.X + 5, ClientRectangle.Height / 2 - instrumentIcon.Height / 2, instrumentIcon.Width, instrumentIcon.Height);
                }
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Handles the <see cref="E:MouseMove" /> event.
        /// </summary>
        /// <param name="mevent">A <see cref="T:System.Windows.Forms.MouseEventArgs" /> that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            base.OnMouseMove(mevent);

            // Icon hover is tracked only with a single selection; otherwise the last hover state
            // is kept.
            if (!HasSingleSelection)
            {
                return;
            }

            bool flag = isDropDownHovered;
            // Analytics mode turns icon hover off altogether.
            isDropDownHovered = IconArea.Contains(mevent.Location) && !Utils.IsAnalyticsEnabled;

            // Only a change hides the current tip, swaps the control's tooltip and repaints.
            if (isDropDownHovered != flag)
            {
                AdvancedControls.ToolTipForm.Instance.HideTip();

                UpdateTooltip();
                Invalidate();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:EnabledChanged" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // Text colours and painting both depend on Enabled.
            base.OnEnabledChanged(e);
            ApplyColors();

            Refresh();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Keeps the text box hidden or shown by the same rule as after a selection change.
            UpdateTextBoxVisibility();
        }

        /// <summary>
        /// Called when focus is gotten.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Focus is moved into the text box. Its GotFocus calls back here, and this check stops
            // the loop.
            if (!textBox.Focused)
            {
                textBox.Focus();
            }

            // SetFocus sets isSettingText while typing the first character; skipping the flag then
            // keeps that character from being selected and overwritten.
            if (!isSettingText)
                needsSelectAll = true;

            isFocused = true;
            Refresh();
            ApplyColors();
        }

        /// <summary>
        /// Called when focus is lost.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            if (isDisposed)
            {
                return;
            }

            // Focus moving between the control, its text box and the drop-down form does not count
            // as leaving. Only real leaving clears focus state and restores the text through
            // ResetTextBox.
            if (textBox.Focused || Focused || AdvancedSymbolLookupDropDownForm.Instance.ContainsFocus)
            {
                return;
            }

            base.OnLostFocus(e);

            isFocused = false;
            Refresh();
            ApplyColors();

            ResetTextBox();
        }

        /// <summary>
        /// Called when mouse is in control.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // The text box's MouseEnter is forwarded here too, so hovering either surface counts.
            isMouseHovered = true;

            LayoutTextBox();
            Refresh();
            ApplyColors();
        }

        /// <summary>
        /// Called when mouse leaves is control.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // When the pointer moves from the text box onto the button surface it is still inside,
            // so the leave is ignored. Hover ends only once the cursor is outside the displayed
            // rectangle.
            if (RectangleToScreen(DisplayRectangle).Contains(Cursor.Position))
                return;

            base.OnMouseLeave(e);

            isDropDownHovered = isMouseHovered = false;

            LayoutTextBox();
            ApplyColors();
            Refresh();
        }

        /// <summary>
        /// Converts WM_KEYDOWN Win32 message constants into instances of <see cref="T:System.Windows.Forms.Keys" />
        /// if the message corresponds to a command key.
        /// </summary>
        /// <param name="msg">A Win32 message constant (<see cref="T:System.Windows.Forms.Message" />).</param>
        /// <param name="keyData">A <see cref="T:System.Windows.Forms.Keys" /> value representing the key to process.</param>
        /// <returns>true if the character was processed by the control; otherwise, false.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (isDisposed)
            {
                return false;
            }

            // In read-only mode every key goes to the base handling, so no search, reset or
            // stepping happens.
            if (DataProvider.IsReadOnly)
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }

            // The search is not awaited, so EnterKeyPressed fires later, when it completes; the
            // key still goes on to the base handling.
            if (keyData == Keys.Return)
            {
                ConfirmSearchAsync();
            }
            else if (keyData == Keys.Escape)
            {
                // Drops the current search results, marks the lookup valid and puts back the
                // selected instrument's text.
                DataProvider.ResetSearch();

                IsValid = true;
                textBox.Text = GetDisplayText(SelectedInstrument);

                EscapePressed?.Invoke(this);
            }

            // Up passes 1, which moves towards the start of the lookup list, and Down passes -1,
            // towards the end. Both keys are consumed by returning true.
            if (keyData == Keys.Up || keyData == Keys.Down)
            {
                if (keyData == Keys.Up)
                {
                    MoveSelection(1);
                }
                else
                {
                    MoveSelection(-1);
                }

                Refresh();

                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Updates the colors.
        /// </summary>
        public void ApplyColors()
        {
            // Same state priority as OnPaint, applied to the text box so it blends with the
            // painted background.
            var backColor = AppContext2.Instance.ThemeColors.Colors.TextBox_BackGround_Color;
            var foreColor = AppContext2.Instance.ThemeColors.Colors.TextBox_ForeGround_Color;

            if (!Enabled)
            {
                backColor = AppContext2.Instance.ThemeColors.Colors.TextBox_BackGround_Disabled_Color;
                foreColor = AppContext2.Instance.ThemeColors.Colors.TextBox_ForeGround_Disabled_Color;
            }
            else if (isFocused)
            {
                backColor = AppContext2.Instance.ThemeColors.Colors.TextBox_BackGround_Active_Color;
                foreColor = AppContext2.Instance.ThemeColors.Colors.TextBox_ForeGround_Active_Color;
            }
            else if (isMouseHovered)
            {
                backColor = AppContext2.Instance.ThemeColors.Colors.TextBox_BackGround_Hover_Color;
                foreColor = AppContext2.Instance.ThemeColors.Colors.TextBox_ForeGround_Hover_Color;
            }

            textBox.BackColor = backColor;
            textBox.ForeColor = foreColor;
        }

        /// <summary>
        /// Text box mouse and focus events are forwarded to the control's own handlers, so hover
        /// and focus state cover both surfaces.
        /// </summary>
        private void OnTextBoxMouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        private void OnTextBoxMouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }

        private void OnTextBoxGotFocus(object sender, EventArgs e)
        {
            OnGotFocus(e);
        }

        private void OnTextBoxLostFocus(object sender, EventArgs e)
        {
            OnLostFocus(e);
        }

        private void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            // Forwarded so subscribers to this control's TextChanged see edits in the inner text
            // box.
            OnTextChanged(e);
        }

        private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            // Only letters, digits, punctuation, Backspace, '\x16' and '=' mark a search as
            // pending; other keys change nothing here.
            if (!Char.IsLetterOrDigit(e.KeyChar) && !Char.IsPunctuation(e.KeyChar) && e.KeyChar != (char)ConsoleKey.Backspace
                && e.KeyChar != '\x16' && e.KeyChar != '=')
            {
                return;
            }

            hasPendingSearch = true;
        }

        private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Shift+Insert, Ctrl+V and Delete change the text without a matching KeyPress, so they
            // mark the search here.
            if (e.KeyCode == Keys.Insert && e.Modifiers == Keys.Shift ||
                (e.KeyCode == Keys.V && e.Modifiers == Keys.Control || e.KeyCode == Keys.Delete))
            {
                hasPendingSearch = true;
            }
        }

        public void FocusTextBox(bool setFocus = true, bool selectAll = true)
        {
            // Acts once per focus gain, when OnGotFocus has set needsSelectAll; later calls do
            // nothing until focus comes back.
            if (needsSelectAll)
            {
                needsSelectAll = false;

                if (selectAll)
                {
                    textBox.SelectAll();
                }

                if (setFocus)
                {
                    textBox.Focus();
                }
            }
        }

        private void OnTextBoxMouseClick(object sender, MouseEventArgs e)
        {
            var selectAll = string.IsNullOrEmpty(textBox.SelectedText); // prevent cleaning selection
            // A selection the user has already dragged out is kept, and only focus is set.
            FocusTextBox(true, selectAll);
        }

        /// <summary>
        /// Selects the next/previous availiable symbol using combination up/down arrows.
        /// Did not loops to end/begin.
        /// </summary>
        /// <param name="scrollOffset">The scroll offset.</param>
        public void MoveSelection(int scrollOffset)
        {
            // Scroll only if active field
            if (!textBox.Enabled)
                return;

            // An empty or missing lookup list leaves the selection unchanged.
            if (DataProvider.LookupInstruments == null || DataProvider.LookupInstruments.Count == 0)
                return;

            // IndexOf gives -1 when the selection is not in the list. Down then gives index 0 and
            // Up gives -2, clamped to 0, so either key selects the first entry.
            var current = DataProvider.LookupInstruments.IndexOf(DataProvider.SelectedInstrument);
            int i = current;
            i -= scrollOffset;

            // Clamps to the list ends without wrapping. For example, in a five-entry list at index
            // 0, Up gives -1, clamped to 0, which equals the current index, so nothing changes.
            bool reachBegin = i <= 0;
            bool reachEnd = i >= DataProvider.LookupInstruments.Count - 1;
            if (reachBegin)
            {
                i = 0;
            }
            else if (reachEnd)
            {
                i = DataProvider.LookupInstruments.Count - 1;
            }

            if (i == current)
            {
                return;
            }

            Trading.Orders.IInstrument value = DataProvider.LookupInstruments[i];
            // Fake (placeholder) entries are skipped by stepping further in the same direction. If an edge
            // is reached first, the selection stays where it was.
            if (value.OptionType == OptionTypeEnum.Fake)
            {
                // Down (-1) steps forward through the list and Up (1) steps backward, the same way
                // the first step went.
                var scrolloper = scrollOffset < 0 ? 1 : -1;

                do
                {
                    if (reachBegin || reachEnd)
                    {
                        return;
                    }

                    i += scrolloper;

                    reachBegin = i <= 0;
                    reachEnd = i >= DataProvider.LookupInstruments.Count - 1;

                    value = DataProvider.LookupInstruments[i];
                }
                while (value.OptionType == OptionTypeEnum.Fake);
            }

            SelectedInstrument = value;
        }

        protected void LayoutTextBox()
        {
            // Width is Width - DropDownWidth - 1 - TextOffset, minus icon room. For example, Width
            // 100, focused, with a type icon and a 16-pixel delay icon gives 100 - 25 - 1 - 35 -
            // 21 = 18 pixels.
            var textBoxWidth = Width - DropDownWidth - 1 - TextOffset;

            if (DataProvider != null)
            {
                if (DataProvider.IsReadOnly)
                {
                    // Read-only mode keeps 10 pixels plus the non-fixed icon width, whatever the
                    // selection.
                    textBoxWidth -= 10 + nonFixedDelayIcon.Width;
                }
                else
                {
                    if (!isListMode || Instruments.Count == 1)
                    {
                        textBoxWidth -= (SelectedInstrument != null && CurrentDelay > 0 ? 5 + delayIcon.Width : 0);
                    }
                }
            }

            // Vertically centred, then moved 1 pixel and AdvancedTextBox.TopOffset down.
            textBox.Bounds = new Rectangle(TextOffset, ((Height - textBox.Height) / 2) + 1 + AdvancedTextBox.TopOffset, textBoxWidth, Height - 3);
        }

        protected void ResetTextBox()
        {
            if (isDisposed)
            {
                return;
            }

            // Restores the text for All or the selection, drops search results, marks the lookup
            // valid, puts the caret at the start and hides the lookup form. Any exception is
            // swallowed, so a failure leaves the remaining steps undone.
            try
            {
                if (DataProvider.IsAllSelected)
                {
                    textBox.Text = "All";
                }
                else
                {
                    textBox.Text = GetDisplayText(SelectedInstrument);
                }

                DataProvider.ResetSearch();

                IsValid = true;

                textBox.SelectionLength = textBox.SelectionStart = 0;
                textBox.ScrollToCaret();

                if (SymbolLookupForm.Instance2.Visible)
                {
                    SymbolLookupForm.Instance2.HideForm(null);
                }
            }
            catch
            {
            }
        }

        protected void OnTimerTick(object sender, EventArgs e)
        {
            // Delay after typing: the search runs only after more than ten ticks with input
            // pending while focused and SearchOnType is set. The counter is reset only when the
            // search fires, and the search is not awaited.
            if (hasPendingSearch && isFocused && SearchOnType)
            {
                pendingTickCount++;
                if (pendingTickCount > 10)
                {
                    hasPendingSearch = false;
                    pendingTickCount = 0;
                    SearchAsync(textBox.Text);
                }
            }

            // Delay and QuoteDelayUpdated refresh on every tick once the counter passes 15.
            if (tickCounter++ > 15)
            {
                UpdateDelay();

                QuoteDelayUpdated?.Invoke(this);
            }
        }

        private async Task SearchAsync(string patern)
        {
            if (DataProvider == null) return;

            // The shared form's items are refreshed before the search is sent.
            SymbolLookupForm.Instance2.RefreshItems();

            var response = await DataProvider.SearchAsync(patern, null, null, true, true, InstrumentTypeFilter);
            var list = response.Instruments;

            if (response.IsCancelled)
                return;

            // A null list hides the lookup form and leaves validity as it was.
            if (list == null)
            {
                SymbolLookupForm.Instance2.HideForm(null);
            }
            else
            {
                LastLookupResult = response;

                // In list mode the All entry is added when the pattern is part of "All", ignoring
                // case: "al", "L" and the empty pattern all match.
                if (isListMode && allowAllItem && "All".IndexOf(patern, StringComparison.OrdinalIgnoreCase) >= 0 && allInstrument != null)
                {
                    response.Instruments.Add(allInstrument);
                }

                // No results hide the form, mark the lookup invalid and clear the stored result;
                // any results show the form beside this control.
                if (LastLookupResult.Instruments.Count == 0)
                {
                    SymbolLookupForm.Instance2.HideForm(null);

                    IsValid = false;
                    LastLookupResult = null;

                }
                else
                {
                    IsValid = true;
                    SymbolLookupForm.Instance2.ShowForm(Point.Empty, this);
                }
            }
        }

        private void UpdateInstrumentIcons()
        {
            // Icons are built only for a real selection outside the All state; the second image is
            // the alternate one drawn while the icon is hovered.
            if (SelectedInstrument != null && !DataProvider.IsAllSelected)
            {
                instrumentIcon = App.Rendering.InstrumentImageCache.GetInstrumentTypeImageFor(SelectedInstrument, false, App.Runtime.ScaleMode.UI);
                instrumentIconAlt = App.Rendering.InstrumentImageCache.GetInstrumentTypeImageFor(SelectedInstrument, true, App.Runtime.ScaleMode.UI);
            }
            else
            {
                instrumentIcon = null;
                instrumentIconAlt = null;
            }
        }

        #region Items

        /// <summary>
        /// Gets a value indicating whether the lookup list is empty.
        /// </summary>
        /// <value><c>true</c> if the lookup list is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            get
            {
                // Needs an attached provider with a non-null lookup list.
                return DataProvider.LookupInstruments.Count == 0;
            }
        }

        /// <summary>
        /// Gets or sets the last lookup result.
        /// </summary>
        /// <value>The last lookup result.</value>
        public LookupResult LastLookupResult
        {
            get { return lastLookupResult; }
            set { lastLookupResult = value; }
        }

        /// <summary>
        /// Gets the text of the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="lower">if set to <c>true</c> [lower].</param>
        /// <returns>Item text.</returns>
        public virtual string GetItemText(object item, bool lower)
        {
            // The lower flag has no effect here; non-instrument items give an empty string.
            return item != null ? GetDisplayText(item as Trading.Orders.IInstrument) : string.Empty;
        }

        /// <summary>
        /// Selects the specified selection.
        /// </summary>
        /// <param name="selection">The selection.</param>
        public void SelectInstrument(object selection)
        {
            // Anything that is not an instrument, null included, is ignored.
            var instrument = selection as Trading.Orders.IInstrument;
            if (instrument != null)
            {
                Text = GetDisplayText(instrument);
                // With SearchOnItem set, the instrument is confirmed by a description search that
                // skips the name lookup and is not awaited; otherwise it is assigned directly.
                if (SearchOnItem)
                    SearchInstrumentAsync(instrument?.InstrumentDescription, true);
                else
                    SelectedInstrument = instrument;
            }
        }

        /// <summary>
        /// Selects the instrument with the specified description.
        /// </summary>
        /// <param name="instrumentDescription">The instrument description.</param>
        public void SelectInstrument(InstrumentDescription instrumentDescription)
        {
            object instrument = null;
            if (instrumentDescription != null)
            {
                // Resolved by tradable and route ids; a null description leaves the instrument
                // null, so the call below does nothing.
                instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(instrumentDescription.TradableId, instrumentDescription.RouteId);
            }

            SelectInstrument(instrument);
        }

        #endregion
        #region Tool strip

        /// <summary>
        /// Sets the focus.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        public void SetFocus(KeyPressEventArgs e)
        {
            // isSettingText keeps OnGotFocus from arming select-all, so the typed character stays
            // unselected and the next keystroke adds to it. The text becomes that one character.
            isSettingText = true;
            try
            {
                textBox.Focus();
                Text = string.Empty + e.KeyChar;
            }
            catch
            {
            }
            finally
            {
                isSettingText = false;
            }
        }

        /// <summary>
        /// Gets or sets the text of tool strip item.
        /// </summary>
        /// <value>The text of the tool strip item.</value>
        public string ToolStripItemText
        {
            get { return toolStripText; }
            set { toolStripText = value; }
        }

        /// <summary>
        /// Sets the ToolStripItem images.
        /// </summary>
        /// <param name="normalStateImage">The normal state image.</param>
        /// <param name="hoverStateImage">The hover state image.</param>
        public void SetToolStripItemImages(Image normalStateImage, Image hoverStateImage)
        {
        }

        /// <summary>
        /// Gets the toolstrip item.
        /// </summary>
        /// <returns>ToolStripItem.</returns>
        public ToolStripItem GetToolstripItem()
        {
            // A new item is built on every call, taking the control's Tag and Enabled; without a
            // menu icon it falls back to the control's Image.
            var item = new ToolStripMenuItem(ToolStripItemText)
            {
                Tag = Tag,
                Enabled = Enabled,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Image = menuIconNormal ?? Image
            };

            // Hover swapping is wired only when both menu icons are loaded.
            if (menuIconNormal != null && menuIconHover != null)
            {
                item.MouseEnter += delegate (object obj, EventArgs e)
                {
                    item.Image = menuIconHover;
                };

                item.MouseLeave += delegate (object obj, EventArgs e)
                {
                    item.Image = menuIconNormal;
                };
            }

            // Clicking the item opens the shared drop-down form for this control.
            item.Click += delegate (object obj, EventArgs e)
            {
                
                AdvancedSymbolLookupDropDownForm.Instance.ShowForm(Point.Empty,  this);
            };
            return item;
        }

        /// <summary>
        /// Gets or sets the index of the toolstrip item group.
        /// </summary>
        /// <value>The index of the toolstrip item group.</value>
        public virtual int ToolStripItemGroupIndex
        {
            // Starts at -1 from the constructor.
            get { return toolStripGroupIndex; }
            set { toolStripGroupIndex = value; }
        }

        #endregion

        #region Tooltip

        /// <summary>
        /// Gets or sets the tooltip direction.
        /// </summary>
        /// <value>The tooltip direction.</value>
        public AdvancedControls.TooltipPlacement TooltipDirection
        {
            get { return tooltipDirection; }
            set { tooltipDirection = value; }
        }

        /// <summary>
        /// Gets the tooltip area.
        /// </summary>
        /// <value>The tooltip area.</value>
        public Rectangle TooltipArea
        {
            get
            {
                // While the icon is hovered, the area is the measured info text, placed 44 pixels
                // left of the icon and 2 pixels above it, in screen coordinates.
                if (isDropDownHovered && HasSingleSelection)
                {
                    using (var graphics = CreateGraphics())
                    {
                        var instrumentTypeIco = IconArea;
                        var size = graphics.MeasureString(InfoTooltipText, AppContext2.Instance.GetFonts().DefaultFont);

                        var locationTextLocation = new Point(instrumentTypeIco.X - 44, instrumentTypeIco.Y - 2);
                        var locationTextArea = new Rectangle(locationTextLocation, Size.Round(size));
                        return RectangleToScreen(locationTextArea);
                    }
                }

                // Otherwise it is the drop-down strip. Bounds are in parent coordinates, so the
                // parent converts them, falling back to this control; without hover or focus the
                // strip has zero width.
                var controlPlace = new Rectangle(Bounds.Right - DropDownWidth, Bounds.Top, DropDownWidth, Bounds.Height);
                return Parent?.RectangleToScreen(controlPlace) ?? RectangleToScreen(controlPlace);
            }
        }

        #endregion

        #region Account

        /// <summary>
        /// Gets the account.
        /// </summary>
        /// <returns>TerminalAccount.</returns>
        public Account GetAccount()
        {
            // Null when no account provider was given to the constructor.
            return accountProvider?.GetAccount();
        }

        #endregion

        #region Delay

        /// <summary>
        /// Sets delay
        /// </summary>
        /// <param name="delay"></param>
        public void SetDelayMinutes(int delay)
        {
            // The override applies only while the instrument reports no delay; 0 turns the
            // override off.
            delayMinutesOverride = delay;
            UpdateDelay();
        }

        #endregion

        #region Focus

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:System.Windows.Forms.Control"/> contains focus.
        /// </summary>
        /// <value><c>true</c> if this instance contains focus; otherwise, <c>false</c>.</value>
        bool IContainsFocusSource.ContainsFocus
        {
            // Forwards the control's own ContainsFocus, which includes focus held by the inner
            // text box.
            get { return ContainsFocus; }
        }

        #endregion
    }
}
