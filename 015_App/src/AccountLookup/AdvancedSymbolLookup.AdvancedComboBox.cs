/*
 * Implements a symbol lookup control built on a Button that hosts an upper-casing text box and
 * works with an InstrumentProvider and the drop-down returned by LookupDropDown.GetInstance().
 * Typing marks the text as edited. The theme's shared timer then calls SearchAutocomplete, which
 * fills AutocompleteItemsProperty and opens or refreshes the drop-down. Enter, a drop-down pick or
 * a given description runs UpdateLookup, which resolves the text into the provider's current
 * symbol. The provider's LookupChanged and BusyChanged events come back through OnLookupChanged
 * and OnBusyChanged, which move to the UI thread and update the text, icons, tooltips and text box
 * bounds. Painting, text box colours and layout all read the same focused, hasMouse, isCompact and
 * busy state, and the class answers IAdvancedCombobox callbacks that draw and size the drop-down
 * items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox;

using AppSettings;
using Calendar;
using InstrumentFilters;
using Localization;
using Panels;
using Theming;
using Ui2;


namespace AccountLookup
{

    [ControlName("AdvancedSymbolLookupNew")]
    public class AdvancedSymbolLookup : Button, IAdvancedCombobox, IFocusable, ILocalizable, IToolStripMenuObject, ITooltipedControl, IContentControl
    {
        /// <summary>
        /// Win32 mouse-wheel message id, matched in WndProc so the wheel moves the drop-down
        /// selection while it is open.
        /// </summary>
        private const int WM_MOUSEWHEEL = 0x020A;

        /// <summary>
        /// These brushes, formats and fonts are static, so every lookup instance shares them. They
        /// are set by ReInitThemeColor from the static constructor and again on each theme change.
        /// </summary>
        private static SolidBrush itemBackgroundBrush;
        private static SolidBrush itemSelectedBrush;
        private static StringFormat nearFormat;
        private static StringFormat farFormat;
        private static Font descriptionFont;
        private static Brush descriptionBrush;
        private static Brush exchangeBrush;
        private static Brush searchPatternBrush;

        /// <summary>
        /// Per-instance id taken from IdGenerator in the constructor and exposed read-only through
        /// Guid.
        /// </summary>
        private string guid;
        private string symbolInfoText;
        private string notAllowedForSyntheticText;
        private string lookupTooltipText;
        private InstrumentProvider lookupDataProvider;
        private TextBox txtSymbol;

        private Image instrumentImage;
        private Image instrumentHoverImage;
        private Image delayImage;
        private Image dropDownButtonImage;
        private Image loadingImage;
        private Image toolStripImage;
        private Image toolStripHoverImage;

        private Pen borderPen;
        private Pen borderHoverPen;
        private Pen borderActivePen;
        private Pen borderDisabledPen;
        private Brush backgroundBrush;
        private Brush backgroundHoverBrush;
        private Brush backgroundActiveBrush;
        private Brush backgroundDisabledBrush;

        /// <summary>
        /// Starts true so no error tooltip shows before the first lookup. The IsValid setter is the
        /// path that shows or hides that tooltip.
        /// </summary>
        private bool isValid = true;
        /// <summary>
        /// True while the cursor is over the instrument icon. It switches the icon to its hover
        /// image, the tooltip to the symbol-info text, and enables click-to-open details.
        /// </summary>
        private bool isExpandImage;
        private bool isDisposing;
        private bool focused;
        private bool hasMouse;
        private bool dropDownButtonPressed;
        /// <summary>
        /// Set through the DroppedDown setter when closing, but written directly by
        /// SearchAutocomplete when it opens or closes the drop-down itself.
        /// </summary>
        private bool isDroppedDown;
        /// <summary>
        /// Set by key handling when the user changes the text, and read by OnAutocompleteTick to
        /// decide when to search.
        /// </summary>
        private bool isSymbolEdited;
        private bool isCompact;
        /// <summary>
        /// Raised only inside SetFocus, so OnGotFocus does not arm select-all when focus comes from
        /// a typed key.
        /// </summary>
        private bool isSettingFocus;
        private bool selectAllTextOnFocus;
        private bool allowAllSymbols;
        private int delayMinutes;
        /// <summary>
        /// Counts shared-timer ticks while an edit is pending. It is zeroed only when a search
        /// fires, so ticks left over from an earlier edit that stopped short of the threshold still
        /// count.
        /// </summary>
        private int tickCounter;
        private int toolStripItemGroupIndex = -1;
        /// <summary>
        /// The "All" pseudo-instrument offered in autocomplete. It stays null when the constructor
        /// finds no data cache, and SearchAutocomplete checks for that.
        /// </summary>
        private NumberFormat allSymbolsInstrument;
        private ArrayListCustom autocompleteItems;
        private string toolStripItemText;
        private TooltipDirection2 tooltipDirection;

        public string Guid
        {
            get
            {
                return this.guid;
            }
        }

        public event SymbolEventHandler SymbolSelected;
        public event DropDownButtonClickHandler DropDownButtonClick;
        public event SymbolEventHandler EscapePressedEvent;
        public event SymbolEventHandler EnterPressedEvent;

        /// <summary>
        /// Portfolio instruments get the not-allowed text instead of the symbol-info text.
        /// OnMouseClick also refuses to open details for them.
        /// </summary>
        private string GetImageTooltipText()
        {
            if (this.SelectedInstrument is IPortfolio)
                return notAllowedForSyntheticText;
            return symbolInfoText;
        }

        public InstrumentProvider LookupDataProvider
        {
            get { return lookupDataProvider; }
            private set { lookupDataProvider = value; }
        }

        private Image CurrentInstrumentImage
        {
            get
            {
                // Hover state picks the highlighted icon. Both images are loaded together whenever
                // the selection changes.
                if (isExpandImage) return instrumentHoverImage;
                return instrumentImage;
            }
        }

        private string SymbolNotExistKey
        {
            get { return "AdvancedSymbolLookup.SymbolNotExist"; }
        }

        private string IncorrectSymbolKey
        {
            get { return "AdvancedSymbolLookup.IncorrectSymbol"; }
        }

        public bool IsValid
        {
            get { return isValid; }
            // Setting the value always shows or hides the error tooltip and recolours the text
            // box, even if the value is unchanged. False shows the localized "incorrect symbol"
            // and "symbol does not exist" texts under the text box.
            set
            {
                isValid = value;
                if (isValid)
                {
                    ErrorTooltip.Hide(txtSymbol);
                }
                else
                {
                    ErrorTooltip.Show(
                        txtSymbol, Localizer.GetText(IncorrectSymbolKey), Localizer.GetText(SymbolNotExistKey),
                        ErrorTooltipPlacement.Default, true, null, null, null, null, null, false);
                }
                ReInitControlColors();
                this.Refresh();
            }
        }

        public Instrument2 SelectedInstrument
        {
            get
            {
                // Once Dispose has started the provider may already be null, so both accessors
                // stop here.
                if (isDisposing) return null;
                return this.LookupDataProvider.CurrentSymbol;
            }
            private set
            {
                if (isDisposing) return;
                // A null value does not clear the provider's symbol. It only marks the input
                // invalid, which shows the error tooltip, and leaves the last symbol in place.
                if (value != null)
                {
                    // The reference check avoids reassigning the same object to the provider.
                    if (!ReferenceEquals(value, this.LookupDataProvider.CurrentSymbol)) this.LookupDataProvider.CurrentSymbol = value;
                    this.IsValid = true;

                    // The symbol is read back from the provider rather than taken from value, so
                    // the text and icons show whatever the provider now holds.
                    var instrument = SelectedInstrument;
                    if (instrument != null)
                    {
                        txtSymbol.Text = GetDisplayName(instrument);
                        this.instrumentImage = InstrumentImageProvider.GetInstrumentImage(instrument, false, IconSize.Default);
                        this.instrumentHoverImage = InstrumentImageProvider.GetInstrumentImage(instrument, true, IconSize.Default);
                    }
                }
                else
                {
                    this.IsValid = false;
                }
                // When the control has focus, the new text is selected so the next keystroke
                // replaces it.
                if (focused) txtSymbol.SelectAll();
            }
        }

        public List<Instrument2> Instruments
        {
            get
            {
                // With no provider a new empty list is returned on each call, so adding to it
                // changes nothing.
                return this.LookupDataProvider?.SelectedInstruments ?? new List<Instrument2>();
            }
        }

        public bool DroppedDown
        {
            get { return this.isDroppedDown; }
            set
            {
                // Changes are ignored while the provider is busy, and setting the current value
                // again does nothing. Opening only records the flag, because SearchAutocomplete
                // shows the drop-down.
                if (LookupDataProvider != null && this.LookupDataProvider.IsBusy || this.isDroppedDown == value)
                {
                    return;
                }
                this.isDroppedDown = value;
                if (!isDroppedDown)
                {
                    // Closing clears any pending edit so the autocomplete timer does not reopen
                    // the list at once. It then detaches the drop-down and drops the item list.
                    isSymbolEdited = false;
                    LookupDropDown.GetInstance().Unregister();
                    if (this.AutocompleteItemsProperty != null)
                    {
                        this.AutocompleteItemsProperty.Clear();
                        this.AutocompleteItemsProperty = null;
                    }
                }
            }
        }

        public override string Text
        {
            get
            {
                return txtSymbol.Text;
            }
            set
            {
                txtSymbol.Text = value;
                // The caret moves to the end of the new text, so SetFocus can seed the box with
                // one typed character and the user keeps typing after it.
                txtSymbol.SelectionStart = value.Length;
            }
        }

        public bool IsMasterLookupMode
        {
            get
            {
                return this.LookupDataProvider?.IsOptionMasterLookupMode ?? false;
            }
        }

        public LookupControlModeEnum LookupMode
        {
            get
            {
                return this.LookupDataProvider?.LookupMode ?? LookupControlModeEnum.Default;
            }
        }

        public bool IsCompact
        {
            get
            {
                return this.isCompact;
            }
            set
            {
                if (this.isCompact == value)
                {
                    return;
                }
                this.isCompact = value;
            }
        }

        public bool IsAllSymbolsSelected
        {
            get
            {
                return this.LookupDataProvider?.IsAllSelected ?? false;
            }
        }

        public byte? Precision
        {
            get
            {
                return this.LookupDataProvider?.Precision;
            }
            set
            {
                if (this.LookupDataProvider != null)
                {
                    this.LookupDataProvider.Precision = value;
                }
            }
        }

        private int DelayMinutes
        {
            get { return delayMinutes; }
            set
            {
                // The tooltip is re-registered only when the delay really changes, since OnPaint
                // assigns this property on every repaint of a delayed instrument.
                if (value == delayMinutes)
                    return;

                delayMinutes = value;
                ChangeTimeBasedLookupTooltip();
            }
        }

        public HashSet<InstrumentTypeEnum> InstrumentTypes
        {
            get
            {
                return this.LookupDataProvider?.LookupInstrumentTypes;
            }
            set
            {
                if (this.LookupDataProvider != null)
                {
                    this.LookupDataProvider.LookupInstrumentTypes = value;
                }
            }
        }

        private int ImageOffset
        {
            get
            {
                // Left edge of the text box: 8 px with no icon, 35 px when the instrument icon is
                // drawn at x 5 before it.
                if (instrumentImage == null) return 8;
                return 35;
            }
        }

        private int DropDownButtonOffset
        {
            get
            {
                // The 25 px drop-down button strip exists only while the control is hovered or
                // focused. Otherwise the offset is 0, and the click tests against Width - 0 can
                // never match.
                return hasMouse || focused ? 25 : 0;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.LookupDataProvider?.IsReadOnly ?? false;
            }
            set
            {
                if (this.LookupDataProvider != null)
                {
                    this.LookupDataProvider.IsReadOnly = value;
                }
            }
        }

        private bool IsOneItemSelected
        {
            get
            {
                // In normal mode a current symbol counts as one selected item. In compact mode the
                // count of selected instruments must be exactly 1, so 0 items or 3 items both give
                // false.
                if (!IsCompact)
                {
                    return SelectedInstrument != null;
                }
                return this.Instruments.Count == 1;
            }
        }

        static AdvancedSymbolLookup()
        {
            // Both brushes start transparent. ReInitThemeColor on the next line sets their real
            // colours from the palette.
            itemBackgroundBrush = new SolidBrush(Color.Transparent);
            itemSelectedBrush = new SolidBrush(Color.Transparent);
            nearFormat = Utils.FormatText.Clone() as StringFormat;
            nearFormat.Trimming = StringTrimming.EllipsisCharacter;
            farFormat = Utils.FormatTextFarView.Clone() as StringFormat;
            farFormat.Trimming = StringTrimming.EllipsisCharacter;
            // The handler is registered once per type, not per instance, and is never removed.
            ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(ReInitThemeColor));
            ReInitThemeColor();
        }

        public AdvancedSymbolLookup(InstrumentProvider lookupDataProvider, DataCache2 dataCache = null)
        {
            guid = IdGenerator.NewId();

            // An explicit cache takes precedence over the current user's cache. Without a usable
            // cache no "All" item is built.
            DataCache2 cache = dataCache ?? AppContext2.AppContext.CurrentUser().DataCache;
            if (cache != null && cache.DCache != null)
            {
                InstrumentMessage message = new InstrumentMessage();
                message.Name = "All";
                // The -1 type ids and the fixed "All" names mark this message as a
                // pseudo-instrument rather than a tradable one. The registered name lets
                // NumberFormat resolve "All".
                message.InstrType = (InstrumentTypeEnum)(-1);
                message.TypeId = -1;
                message.Id = "All";
                message.ForwardBaseInstrument = "All";
                message.Exp2 = "fakeNonFixedInstrument";
                message.InstrDateSettingsList = new List<InstrDateSettings>();
                NumberFormat.RegisterName(message.Name, "");
                allSymbolsInstrument = new NumberFormat(null, cache.DCache, message, "All", -1);
            }
            // The provider is attached before the text box exists. A LookupChanged raised during
            // attachment would still find txtSymbol null, and OnLookupChanged checks for that.
            SetDataProvider(lookupDataProvider);

            this.txtSymbol = new TextBox();
            this.txtSymbol.Visible = true;
            this.txtSymbol.BorderStyle = BorderStyle.None;
            // A single-line WinForms TextBox takes its height from its font, so the 18 px height
            // is set while Multiline is on and Multiline is then switched off.
            this.txtSymbol.Multiline = true;
            this.txtSymbol.MinimumSize = new Size(0, 18);
            this.txtSymbol.Size = new Size(txtSymbol.Size.Width, 18);
            this.txtSymbol.Multiline = false;
            this.txtSymbol.Bounds = new Rectangle(3, 3, 50, 20);
            // The text box forwards focus, mouse-enter and mouse-leave to this control's own
            // overrides, so the two act as one widget. Key events feed the edit flag.
            this.txtSymbol.LostFocus += txtSymbol_LostFocus;
            this.txtSymbol.GotFocus += txtSymbol_GotFocus;
            this.txtSymbol.MouseEnter += txtSymbol_MouseEnter;
            this.txtSymbol.MouseLeave += txtSymbol_MouseLeave;
            this.txtSymbol.KeyUp += txtSymbol_KeyUp;
            this.txtSymbol.KeyPress += txtSymbol_KeyPress;
            this.txtSymbol.TextChanged += txtSymbol_TextChanged;
            this.txtSymbol.MouseClick += txtSymbol_MouseClick;
            this.txtSymbol.CharacterCasing = CharacterCasing.Upper;
            this.Controls.Add(this.txtSymbol);
            // The Button itself is not a tab stop. Focus reaches the text box directly, or
            // OnGotFocus forwards it there.
            this.TabStop = false;

            this.MaximumSize = new Size(100, 25);
            this.MinimumSize = new Size(21, 25);
            // The shared theme timer drives the autocomplete delay. Dispose detaches this handler.
            ThemeManager.Current2().GetSharedTimer().Tick += OnAutocompleteTick;
            ApplyTheme();
            // The text box starts with an empty tooltip. ChangeLookupResultTooltip later puts the
            // full text there only when it is too wide to show.
            ToolTipHelper.ToolTipService().registerControl(txtSymbol, string.Empty, TooltipDirection, new Rectangle(), false, false);
            Localize();
        }

        public AdvancedSymbolLookup(DataCache2 dataCache = null) : this(new InstrumentProvider(), dataCache)
        {

        }

        public void SetDataProvider(InstrumentProvider lookupDataProvider)
        {
            // Handlers are moved from the old provider to the new one, so a replaced provider no
            // longer updates this control.
            if (LookupDataProvider != null)
            {
                LookupDataProvider.LookupChanged -= OnLookupChanged;
                LookupDataProvider.BusyChanged -= OnBusyChanged;
            }
            this.LookupDataProvider = lookupDataProvider;
            if (LookupDataProvider != null)
            {
                LookupDataProvider.LookupChanged += OnLookupChanged;
                LookupDataProvider.BusyChanged += OnBusyChanged;
            }
        }

        private void OnBusyChanged()
        {
            // Busy changes before the handle exists are ignored. BeginInvoke needs a handle, and
            // the first layout runs later anyway.
            if (!this.Created)
                return;

            if (this.InvokeRequired)
            {
                // BeginInvoke posts the call, so a provider thread never blocks waiting for the
                // UI. The method re-enters itself on the UI thread.
                this.BeginInvoke((MethodInvoker)delegate { this.OnBusyChanged(); });
                return;
            }
            // Editing is locked while a lookup runs. Bounds are recomputed because the busy icon
            // takes width from the text box.
            txtSymbol.ReadOnly = LookupDataProvider.IsBusy;
            UpdateTextBounds();
            this.Refresh();
        }

        private void OnLookupChanged()
        {
            // Calls from other threads are posted through the main form. If the handle is not yet
            // created, the method runs on the calling thread.
            if (this.Created && ComboHelper.MainForm.InvokeRequired)
            {
                ComboHelper.MainForm.BeginInvoke(new Action(OnLookupChanged));
                return;
            }

            // A selection coming from the provider is not a user edit, so it must not start an
            // autocomplete search.
            isSymbolEdited = false;

            if (txtSymbol != null)
            {
                if (IsAllSymbolsSelected)
                {
                    // "All" disables the text box and shows the literal text. The box is enabled
                    // again in SelectInstrumentAsync or SetItemsAsync.
                    txtSymbol.Enabled = false;
                    txtSymbol.Text = "All";
                    txtSymbol.SelectAll();
                }
                else
                {
                    txtSymbol.Text = GetDisplayName(SelectedInstrument);
                }
                UpdateTextBoxVisibility();
            }

            if (IsOneItemSelected)
            {
                // The delay is refreshed only for a single selection. The setter re-registers the
                // delay tooltip when the minutes differ.
                this.DelayMinutes = SelectedInstrument.InstrumentDayInfo.GetDelayMinutes();
                this.instrumentImage = InstrumentImageProvider.GetInstrumentImage(SelectedInstrument, false, IconSize.Default);
                this.instrumentHoverImage = InstrumentImageProvider.GetInstrumentImage(SelectedInstrument, true, IconSize.Default);
            }
            else
            {
                this.instrumentImage = null;
                this.instrumentHoverImage = null;
            }
            // Subscribers are told after the text and icons are updated, but before the tooltip
            // and bounds are recomputed.
            SymbolSelected?.Invoke(this);
            ChangeLookupResultTooltip();
            UpdateTextBounds();
        }

        private void UpdateTextBoxVisibility()
        {
            // In compact mode the text box is hidden only while several real instruments are
            // selected. OnPaint then draws the "N Items (...)" summary in its place.
            bool mustVisible = !isCompact || LookupDataProvider == null || LookupDataProvider.SelectedInstruments.Count <= 1 || LookupDataProvider.IsAllSelected;
            txtSymbol.Visible = mustVisible;
        }

        public static string GetDisplayName(Instrument2 instrument)
        {
            // A null instrument gives an empty string, so callers can assign the result to the
            // text box directly.
            return instrument?.DisplayName ?? string.Empty;
        }

        public async void SelectByDescription(InstrumentDescription instDescr)
        {
            // The last symbol is cleared before the new description is resolved.
            Reset(null, false);

            if (instDescr != null)
            {
                txtSymbol.Text = instDescr.InstrumentName;
                await UpdateLookup(instDescr);
            }
        }

        public void Reset(Instrument2 lastSymbol = null, bool selectAll = false)
        {
            if (LookupDataProvider != null)
            {
                // Stores lastSymbol, which may be null, in the provider. RestoreLastSymbol uses it
                // later on Escape and when focus is lost.
                this.LookupDataProvider.SetLastSymbol(lastSymbol);
            }
            if (selectAll)
            {
                // "All" is applied only in compact mode with all-symbols allowed.
                // ApplyAllSelection checks both.
                ApplyAllSelection();
            }
        }

        /// <summary>
        /// Loads the per-instance pens, brushes and icons from the current palette. It then
        /// recolours the text box and repaints, so it can be called again after a theme switch.
        /// </summary>
        public void ApplyTheme()
        {
            txtSymbol.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;

            this.delayImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.IndicatorDelays.png", IconSize.Default);

            this.dropDownButtonImage = ThemeManager.Current2().ThemePalette.GetBitmap("components.lookup.combobox_split_button_default.png", false);
            this.borderPen = ThemeManager.Current2().ThemePalette.Input_Border_ColorPen;
            this.borderHoverPen = ThemeManager.Current2().ThemePalette.Input_Border_Hover_ColorPen;
            this.borderActivePen = ThemeManager.Current2().ThemePalette.Input_Border_Active_ColorPen;
            this.borderDisabledPen = ThemeManager.Current2().ThemePalette.Input_Border_Disabled_ColorPen;
            this.backgroundBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_ColorBrush;
            this.backgroundHoverBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Hover_ColorBrush;
            this.backgroundActiveBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Active_ColorBrush;
            this.backgroundDisabledBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Disabled_ColorBrush;
            this.loadingImage = ThemeManager.Current2().ThemePalette.GetBitmap("components.lookup.12x14_icon _non_fixed_ list_delay.png", false);
            this.toolStripImage = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.select_symbol_regular.png", false);
            this.toolStripHoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.select_symbol_hover.png", false);

            ReInitControlColors();
            this.Refresh();
        }

        /// <summary>
        /// Updates only the static item-drawing resources. It runs once at type load and again on
        /// every theme change.
        /// </summary>
        private static void ReInitThemeColor()
        {
            itemBackgroundBrush.Color = ThemeManager.Current2().ThemePalette.DropdownMenu_BackgroundColor;
            itemSelectedBrush.Color = ThemeManager.Current2().ThemePalette.TreeSelection_Fill;
            descriptionFont = ThemeManager.Current2().ThemePalette.Font_10px_regular;
            descriptionBrush = ThemeManager.Current2().ThemePalette.InstrumentLookup_DescptionForegoundBrush;
            exchangeBrush = ThemeManager.Current2().ThemePalette.InstrumentLookup_ExchangeForegroundBrush;
            searchPatternBrush = ThemeManager.Current2().ThemePalette.SymbolLookupSearchPatternForegroundBrush;
        }

        public void Localize()
        {
            symbolInfoText = Localizer.GetText("AdvancedSymbolLookUpNew.SymbolInfo.descr");
            notAllowedForSyntheticText = Localizer.GetText("IsAllowedResponceReason.NotAllowedForSynthetic");
            this.lookupTooltipText = Localizer.GetText("panel.newOrderEntry.symbolsLookup.ToolTip");
            ChangeTimeBasedLookupTooltip();
            ToolStripItemText = Localizer.GetText("autoHideToolStripItem.symbolLookUp");
            // The text is refreshed only for a real instrument and only when the localized display
            // name differs. This keeps the caret and selection when nothing changed.
            if (SelectedInstrument != null && !IsAllSymbolsSelected)
            {
                string dispName = GetDisplayName(SelectedInstrument);
                if (dispName != txtSymbol.Text)
                {
                    txtSymbol.Text = dispName;
                }
            }
        }

        private void ChangeTimeBasedLookupTooltip()
        {
            // Order of precedence: icon hover shows the symbol-info tooltip, then a data delay
            // shows "delayed for N minutes", otherwise the general lookup tooltip shows.
            if (isExpandImage)
            {
                ToolTipHelper.ToolTipService().registerControl(this, GetImageTooltipText(), true, true);
                return;
            }
            if (DelayMinutes > 0)
            {
                ToolTipHelper.ToolTipService().registerControl(this, Localizer.GetText("general.DelayedforXXminutes", new[] { DelayMinutes.ToString() }, null), false, false);
                return;
            }
            ToolTipHelper.ToolTipService().registerControl(this, this.lookupTooltipText, false, false);
        }

        private void ChangeLookupResultTooltip()
        {
            // The full symbol goes into a tooltip only when its measured width is greater than the
            // control width minus the button strip. For example, 90 px of text in a 100 px control
            // with a 25 px strip registers it, because 90 > 75.
            if (TextRenderer.MeasureText(txtSymbol.Text, txtSymbol.Font).Width > this.Width - DropDownButtonOffset)
            {
                ToolTipHelper.ToolTipService().registerControl(txtSymbol, txtSymbol.Text, TooltipDirection, new Rectangle(), false, false);
            }
            else
            {
                ToolTipHelper.ToolTipService().unRegisterControl(txtSymbol);
            }
        }

        private async Task UpdateLookup(InstrumentDescription instDescr = null)
        {
            // Typing "all" in any case and with surrounding spaces selects the all-symbols mode
            // without asking the provider. This applies only when allowAllSymbols is on.
            if (this.allowAllSymbols && txtSymbol.Text.Trim().ToUpper() == "All".ToUpper())
            {
                this.LookupDataProvider.IsAllSelected = true;
                this.txtSymbol.Text = "All";
                this.txtSymbol.SelectAll();
                return;
            }

            LookupResult result = await this.LookupDataProvider.GetLookupInstrumentsAsync(instDescr);

            // A canceled lookup leaves everything as it was, because a newer request has taken its
            // place.
            if (result != null && result.IsCanceled)
                return;

            if (result != null && result.Instruments != null)
            {
                // A non-null list always decides the outcome. An empty list assigns null, which
                // marks the input invalid and shows the error tooltip.
                Instrument2 si = result.Instruments.Count > 0 ? result.Instruments[0] : (null);
                SelectedInstrument = si;
                return;
            }

            // The by-name lookup is used only when the provider returned no list at all. When it
            // finds nothing, the current selection and validity stay as they were.
            Instrument2 instrument = await this.LookupDataProvider.GetInstrumentByNameAsync(this.txtSymbol.Text, "", "", true);

            if (instrument != null)
            {
                SelectedInstrument = instrument;
            }
        }

        /// <summary>
        /// async void, so ProcessCmdKey returns at once. EnterPressedEvent fires only after the
        /// lookup finishes.
        /// </summary>
        public async void CommitEntryAsync()
        {
            if (isDroppedDown)
            {
                // The highlighted drop-down item is read before the drop-down closes, because
                // closing detaches it.
                var instrument = LookupDropDown.GetInstance().GetLookupSelection() as Instrument2;
                DroppedDown = false;
                if (instrument != null)
                {
                    txtSymbol.Text = GetDisplayName(instrument);
                    await UpdateLookup(instrument?.InstrumentDescription);
                }
                else
                {
                    await UpdateLookup();
                }
            }
            else
            {
                await UpdateLookup();
            }

            EnterPressedEvent?.Invoke(this);
        }

        public async void SelectInstrumentAsync(Instrument2 instrument)
        {
            // The text box is enabled first, because it may have been disabled by the "All" mode
            // or by a multi-item selection.
            txtSymbol.Enabled = true;
            DroppedDown = false;
            if (instrument != null)
            {
                txtSymbol.Text = GetDisplayName(instrument);
                await UpdateLookup(instrument?.InstrumentDescription);
            }
        }

        public void SetInstrumentTypeFilter(LookupInstrumentType lookupInstrumentType)
        {
            // Flag arithmetic: without the portfolio function the Combined bit is removed, and in
            // simple mode the HideIceberg bit is removed. Other bits pass through unchanged.
            if (!AppContext2.AppContext.CurrentUser().DataCache.IsFunctionAllowed("FUNCTION_INSTRUMENT_PORTFOLIO", null))
            {
                lookupInstrumentType &= ~LookupInstrumentType.Combined;
            }
            if (Utils.IsSimpleMode)
            {
                lookupInstrumentType &= ~LookupInstrumentType.HideIceberg;
            }
            if (LookupDataProvider != null)
                LookupDataProvider.InstrumentTypeFilter = lookupInstrumentType;
        }

        public async void SetItemsAsync(List<Instrument2> list)
        {
            Action applyEnabledState = () =>
            {
                // More than one item disables typing, because the compact summary stands for the
                // selection. The action is marshalled because this method can be called off the UI
                // thread.
                if (list.Count > 1)
                {
                    txtSymbol.Enabled = false;
                    return;
                }
                txtSymbol.Enabled = true;
            };
            if (txtSymbol.InvokeRequired)
            {
                txtSymbol.Invoke(applyEnabledState);
            }
            else
            {
                applyEnabledState();
            }

            var instruments = new List<Instrument2>();
            // Each instrument is reloaded from the cache by its description, one await at a time,
            // so the list keeps the input order. A null entry passes a null description.
            for (int i = 0; i < list.Count; i++)
            {
                var instrumentLoader = (IInstrumentLoader)AppContext2.AppContext.CurrentUser().DataCache.GetInstrumentCache();
                instruments.Add(await instrumentLoader.GetInstrumentAsync(list[i]?.InstrumentDescription));
            }
            // The provider receives the reloaded instruments, not the objects that were passed in.
            LookupDataProvider.SelectedInstruments = instruments;
        }

        public void ApplyAllSelection()
        {
            if (isCompact && allowAllSymbols)
            {
                LookupDataProvider.IsAllSelected = true;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only a click inside the right-hand strip while idle counts as a button press. A
            // subscribed DropDownButtonClick handler replaces the default drop-down form.
            if (!LookupDataProvider.IsBusy && e.X > Width - DropDownButtonOffset)
            {
                if (DropDownButtonClick != null)
                {
                    DropDownButtonClick();
                }
                else
                {
                    // Hover is cleared before the modal-style form opens, because this control
                    // will not see a mouse-leave in between.
                    hasMouse = false;
                    AdvancedSymbolLookupDropDownForm.Instance.ShowForm(Point.Empty, this);
                }
            }
            // Clicking the hovered icon opens the instrument details panel. Portfolio instruments
            // are excluded.
            if (isExpandImage && SelectedInstrument != null && !(SelectedInstrument is IPortfolio))
            {
                WatchlistInstrumentDetailsPanel.ShowForInstrument(SelectedInstrument.InstrumentDescription, this);
            }
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            if (!LookupDataProvider.IsBusy && mevent.X > Width - DropDownButtonOffset)
            {
                // Records the press only inside the button strip, so OnPaint fills the strip with
                // the border colour until mouse up.
                dropDownButtonPressed = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            dropDownButtonPressed = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose can be re-entered. The flag also makes SelectedInstrument, ProcessCmdKey,
            // OnLostFocus and RestoreText do nothing from here on.
            if (isDisposing)
            {
                return;
            }

            isDisposing = true;

            // The drop-down is closed while the provider still exists, because the setter reads
            // its busy state.
            DroppedDown = false;
            // Without this line the shared theme timer would keep a reference to this control and
            // keep calling its handler.
            ThemeManager.Current2().GetSharedTimer().Tick -= OnAutocompleteTick;
            if (LookupDataProvider != null)
            {
                LookupDataProvider.Dispose();
                LookupDataProvider = null;
            }
            ((IDisposable)allSymbolsInstrument)?.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateTextBounds();
            ChangeLookupResultTooltip();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Graphics graphics = pevent.Graphics;
            Rectangle innerRect = this.ClientRectangle;

            // State priority for painting: disabled, then focused, then hovered.
            // ReInitControlColors uses the same order for the text box.
            Brush background = backgroundBrush;
            Pen border = borderPen;
            if (!this.Enabled)
            {
                background = backgroundDisabledBrush;
                border = borderDisabledPen;
            }
            else if (focused)
            {
                background = backgroundActiveBrush;
                border = borderActivePen;
            }
            else if (this.hasMouse)
            {
                background = backgroundHoverBrush;
                border = borderHoverPen;
            }

            pevent.Graphics.FillRectangle(background, new Rectangle(0, 0, Width, Height));

            // The rectangle shrinks by the pen width so the right and bottom edges fall inside the
            // client area.
            graphics.DrawRectangle(border, new Rectangle(innerRect.X, innerRect.Y, innerRect.Width - (int)border.Width, innerRect.Height - (int)border.Width));

            if (this.hasMouse || this.focused)
            {
                if (dropDownButtonImage != null)
                {
                    Point point = new Point(innerRect.Right - DropDownButtonOffset, 0);
                    // The button strip is DropDownButtonOffset wide. It is painted only while
                    // hovered or focused, which is also when that offset is 25 instead of 0.
                    Rectangle rectDropDownButton = new Rectangle(point, new Size(DropDownButtonOffset - (int)border.Width, innerRect.Height - (int)border.Width));

                    Point ptDrawImage = ThemeManager.GetCenteredPoint(rectDropDownButton, dropDownButtonImage.Size);
                    if (focused && border != null)
                    {
                        graphics.FillRectangle(dropDownButtonPressed ? border.Brush : backgroundBrush, rectDropDownButton);

                        graphics.DrawRectangle(border, rectDropDownButton);
                    }
                    graphics.DrawImageUnscaled(dropDownButtonImage, ptDrawImage);
                }
            }

            // Compact summary of up to 10 names. For three selected items it draws "3 Items
            // (AAA,BBB,CCC)" with line breaks in names turned into spaces.
            if (isCompact && LookupDataProvider.SelectedInstruments.Count > 1 && !LookupDataProvider.IsAllSelected)
            {
                string text = string.Empty;
                for (int i = 0; i < Math.Min(10, LookupDataProvider.SelectedInstruments.Count); i++)
                {
                    text += GetItemText(LookupDataProvider.SelectedInstruments[i], false).Replace('\n', ' ') + ",";
                }
                text = LookupDataProvider.SelectedInstruments.Count + " Items (" + text.TrimEnd(',') + ")";
                if (!String.IsNullOrEmpty(text))
                {
                    // The rectangle is inset and narrowed by the button strip for the text. Only
                    // the strip width is added back afterwards.
                    innerRect.X += 5;
                    innerRect.Width -= 5;
                    innerRect.Y += 1;
                    innerRect.Width -= DropDownButtonOffset;
                    graphics.DrawString(text, this.txtSymbol.Font, ThemeManager.Current2().ThemePalette.DropDown_TextDisableBrush,
                        innerRect, LookupDropDown.GetInstance().FormatText);
                    innerRect.Width += DropDownButtonOffset;
                }
            }

            if (LookupDataProvider.IsBusy)
            {
                // While busy, the loading icon sits 7 px left of the button strip. The early
                // return skips the delay and instrument icons.
                pevent.Graphics.DrawImageUnscaled(loadingImage, Width - DropDownButtonOffset - 7 - loadingImage.Width, 3);
                return;
            }

            if (IsOneItemSelected)
            {
                if (SelectedInstrument.InstrumentDayInfo.GetDelayMinutes() > 0)
                {
                    // Paint keeps DelayMinutes in step with the instrument's current delay, so the
                    // delay tooltip follows changes without a separate event.
                    if (this.DelayMinutes != SelectedInstrument.InstrumentDayInfo.GetDelayMinutes())
                    {
                        this.DelayMinutes = SelectedInstrument.InstrumentDayInfo.GetDelayMinutes();
                    }

                    pevent.Graphics.DrawImageUnscaled(delayImage, Width - DropDownButtonOffset - 3 - delayImage.Width, 3);
                }

                Image img = CurrentInstrumentImage;
                if (img != null)
                {
                    pevent.Graphics.DrawImageUnscaledAndClipped(
                        img,
                        ThemeManager.GetCenteredRectangle(
                            ImageOffsetRectangle,
                            img.Size));
                }
                // Bounds are recomputed on every paint of a single selection, so the text box
                // width follows the delay icon coming and going.
                UpdateTextBounds();
            }
        }

        /// <summary>
        /// Icon hit area: the image size placed at x 5 and centred vertically. OnMouseMove and
        /// TooltipArea both use it.
        /// </summary>
        private Rectangle ImageOffsetRectangle => new Rectangle(
             this.ClientRectangle.X + 5,
             this.ClientRectangle.Height / 2 - instrumentImage.Height / 2,
             instrumentImage.Width, instrumentImage.Height);

        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            base.OnMouseMove(mevent);
            // Icon hover only exists when a single instrument is selected.
            if (!IsOneItemSelected) return;
            var needRefresh = isExpandImage;
            // Simple mode never enters icon hover, so neither the details click nor the info
            // tooltip is available there.
            isExpandImage = ImageOffsetRectangle.Contains(mevent.Location) && !Utils.IsSimpleMode;
            // Tooltips are reset and the control redrawn only when hover enters or leaves the
            // icon, not on every mouse move.
            if (isExpandImage != needRefresh)
            {
                ToolTipHelper.ToolTipService().hideAllTooltips();
                ChangeTimeBasedLookupTooltip();
                this.Invalidate();
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            ReInitControlColors();
            this.Refresh();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            UpdateTextBoxVisibility();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus given to the Button is passed to the text box. The text box's own GotFocus
            // leads back here.
            if (!txtSymbol.Focused)
            {
                txtSymbol.Focus();
            }
            // Arms a one-shot select-all for the next click, except when SetFocus is seeding the
            // text with a typed key.
            if (!isSettingFocus)
            {
                selectAllTextOnFocus = true;
            }
            focused = true;
            this.Refresh();
            ReInitControlColors();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (isDisposing) return;

            // Focus moving between the Button, its text box or the drop-down form is not a real
            // loss. Returning here keeps the list open and the edit intact.
            if (txtSymbol.Focused || this.Focused || AdvancedSymbolLookupDropDownForm.Instance.ContainsFocus)
            {
                return;
            }
            base.OnLostFocus(e);
            DroppedDown = false;
            focused = false;
            this.Refresh();
            ReInitControlColors();
            // A real loss discards any unfinished typing by putting back the current or last
            // committed symbol.
            RestoreText();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            hasMouse = true;
            UpdateTextBounds();
            this.Refresh();
            ReInitControlColors();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Moving from the Button onto its own text box raises a leave. The cursor test ignores
            // that, so hover only ends when the pointer really leaves the control.
            if (RectangleToScreen(this.DisplayRectangle).Contains(Cursor.Position))
                return;

            base.OnMouseLeave(e);
            isExpandImage = hasMouse = false;
            UpdateTextBounds();
            ReInitControlColors();
            this.Refresh();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (isDisposing)
            {
                return false;
            }

            // While a lookup is in flight every key gets default handling, so Enter and Escape
            // cannot start a second lookup or restore during one.
            if (LookupDataProvider.IsBusy)
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }

            if (keyData == Keys.Return)
            {
                CommitEntryAsync();
            }
            else if (keyData == Keys.Escape)
            {
                if (isDroppedDown)
                {
                    DroppedDown = false;
                }
                // Escape goes back to the provider's last symbol, clears the error state and shows
                // that symbol's name, throwing away the typed text.
                this.LookupDataProvider.RestoreLastSymbol();
                IsValid = true;
                txtSymbol.Text = GetDisplayName(SelectedInstrument);
                EscapePressedEvent?.Invoke(this);
            }

            // Up and Down are consumed here so the text box does not move its caret. Up passes 1,
            // which ScrollSelection subtracts, so the highlight moves one row towards the top.
            if (keyData == Keys.Up || keyData == Keys.Down)
            {
                if (keyData == Keys.Up)
                {
                    ScrollSelection(1);
                }
                else if (keyData == Keys.Down)
                {
                    ScrollSelection(-1);
                }

                this.Refresh();

                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            try
            {
                if (m.Msg == WM_MOUSEWHEEL && this.Enabled && isDroppedDown)
                {
                    // The signed high word of WParam is the wheel delta. Any size of delta is
                    // turned into one step, so +120 becomes 1 (up one row) and -240 becomes -1.
                    int wheelOffset = ((Int16)Win32Message.HiWord(m.WParam));
                    if (wheelOffset != 0) ScrollSelection(wheelOffset / Math.Abs(wheelOffset));
                    // Clearing the message id makes the base handler treat it as a no-op instead
                    // of a wheel event.
                    m.Msg = 0;
                }
            }
            catch { }

            // Every message, including a cleared wheel message, still goes through base.WndProc.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Colours the child text box to match OnPaint's background. The child paints itself, so it
        /// does not pick up the Button's brushes.
        /// </summary>
        public void ReInitControlColors()
        {
            var backgroundColor = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Color;
            var textColor = ThemeManager.Current2().ThemePalette.TextBox_ForeGround_Color;
            if (!this.Enabled)
            {
                backgroundColor = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Disabled_Color;
                textColor = ThemeManager.Current2().ThemePalette.TextBox_ForeGround_Disabled_Color;
            }
            else if (this.focused)
            {
                backgroundColor = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Active_Color;
                textColor = ThemeManager.Current2().ThemePalette.TextBox_ForeGround_Active_Color;
            }
            else if (this.hasMouse)
            {
                backgroundColor = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Hover_Color;
                textColor = ThemeManager.Current2().ThemePalette.TextBox_ForeGround_Hover_Color;
            }
            txtSymbol.BackColor = backgroundColor;
            txtSymbol.ForeColor = textColor;
        }

        private void txtSymbol_MouseLeave(object sender, EventArgs e)
        {
            this.OnMouseLeave(e);
        }

        private void txtSymbol_MouseEnter(object sender, EventArgs e)
        {
            this.OnMouseEnter(e);
        }

        private void txtSymbol_GotFocus(object sender, EventArgs e)
        {
            this.OnGotFocus(e);
        }

        private void txtSymbol_LostFocus(object sender, EventArgs e)
        {
            this.OnLostFocus(e);
        }

        private void txtSymbol_TextChanged(object sender, EventArgs e)
        {
            this.OnTextChanged(e);
        }

        // Flag which indicates that the symbol is being edited.
        private void txtSymbol_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Letters, digits, punctuation, backspace (8), the Ctrl+V control character (22) and
            // '=' count as edits. Arrow keys and other navigation keys do not start an
            // autocomplete search.
            if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar) || e.KeyChar == (char)8 || e.KeyChar == (char)(22) || e.KeyChar == '=')
            {
                isSymbolEdited = true;
            }
        }

        private void txtSymbol_KeyUp(object sender, KeyEventArgs e)
        {
            // Shift+Insert, Ctrl+V and Delete are checked on key up, since Delete and Shift+Insert
            // do not raise KeyPress with a character.
            if (e.KeyCode == Keys.Insert && e.Modifiers == Keys.Shift || e.KeyCode == Keys.V && e.Modifiers == Keys.Control || e.KeyCode == Keys.Delete)
            {
                isSymbolEdited = true;
            }
        }

        // Select all text from txtSymbol when mouse focus over control
        public void FocusTextBox(bool setFocus = true, bool selectAll = true)
        {
            // The select-all is one-shot: the first click after focus selects or focuses, and
            // later clicks place the caret normally.
            if (selectAllTextOnFocus)
            {
                selectAllTextOnFocus = false;
                if (selectAll) txtSymbol.SelectAll();
                if (setFocus) txtSymbol.Focus();
            }
        }

        private void txtSymbol_MouseClick(object sender, MouseEventArgs e)
        {
            // Select-all happens only when nothing is selected yet, so a selection the user
            // dragged on the first click is kept.
            bool isSelect = string.IsNullOrEmpty(txtSymbol.SelectedText);
            FocusTextBox(true, isSelect);
        }

        public void ScrollSelection(int scrollOffset)
        {
            // Returns unless the drop-down is open. Scrolling then needs a non-empty autocomplete
            // list and an enabled text box.
            if (!isDroppedDown)
            {
                return;
            }
            if ((!isDroppedDown && (LookupDataProvider.LookupInstruments == null || LookupDataProvider.LookupInstruments.Count == 0)) ||
                ((isDroppedDown && (AutocompleteItemsProperty == null || AutocompleteItemsProperty.Count == 0)
                || !txtSymbol.Enabled)))
            {
                return;
            }

            int index = LookupDataProvider.LookupInstruments.IndexOf(LookupDataProvider.CurrentSymbol);
            int newIndex = index;
            if (isDroppedDown)
            {
                // With the drop-down open, the starting point is the drop-down's highlighted row,
                // not the position of the current symbol.
                newIndex = LookupDropDown.GetInstance().GetSelectedIndex();
            }

            // The result is clamped to the list. With 5 items and row 4 highlighted, Down (-1)
            // gives 5, which is clamped to 4. With row 0 highlighted, Up (1) gives -1, which
            // becomes 0.
            newIndex -= scrollOffset;
            if (newIndex < 0)
            {
                newIndex = 0;
            }
            else if (isDroppedDown)
            {
                if (newIndex >= AutocompleteItemsProperty.Count)
                {
                    newIndex = AutocompleteItemsProperty.Count - 1;
                }
            }
            else if (newIndex >= LookupDataProvider.LookupInstruments.Count)
            {
                newIndex = LookupDataProvider.LookupInstruments.Count - 1;
            }

            if (newIndex != index || isDroppedDown)
            {
                // An open drop-down always gets the index written back and repainted, even when
                // the row did not change.
                if (isDroppedDown)
                {
                    LookupDropDown.GetInstance().SetSelectedIndex(newIndex);
                    LookupDropDown.GetInstance().Invalidate();
                }
                else
                {
                    SelectedInstrument = LookupDataProvider.LookupInstruments[newIndex];
                }
            }
        }

        // Set size for txtSymbol textbox with set new image position.
        protected void UpdateTextBounds()
        {
            // Width left for text. For example, a 100 px control, hovered (25) and with an icon
            // (35): 100 - 25 - 1 - 35 = 39 px. A delayed instrument then takes 5 px plus the delay
            // icon width, and busy mode takes 10 px plus the loading icon width instead.
            int txtWidth = this.Width - DropDownButtonOffset - 1 - ImageOffset;
            if (LookupDataProvider.IsBusy)
            {
                txtWidth -= 10 + loadingImage.Width;
            }
            else if (!isCompact || Instruments.Count == 1)
            {
                txtWidth -= SelectedInstrument != null && SelectedInstrument.InstrumentDayInfo.GetDelayMinutes() > 0 ? 5 + delayImage.Width : 0;
            }

            // Vertical placement centres the text box, then adds 1 px and
            // AdvancedTextBox.TopOffset.
            txtSymbol.Bounds = new Rectangle(ImageOffset, (this.Height - txtSymbol.Height) / 2 + 1 + AdvancedTextBox.TopOffset, txtWidth, this.Height - 3);
        }

        protected void RestoreText()
        {
            if (isDisposing)
            {
                return;
            }
            try
            {
                // The text is taken from the current state before RestoreLastSymbol runs.
                if (LookupDataProvider.IsAllSelected)
                {
                    txtSymbol.Text = "All";
                }
                else
                {
                    txtSymbol.Text = GetDisplayName(SelectedInstrument);
                }
                LookupDataProvider.RestoreLastSymbol();
                IsValid = true;
                // Clears the selection and scrolls back to the start, so a long name shows its
                // beginning.
                txtSymbol.SelectionLength = txtSymbol.SelectionStart = 0;
                txtSymbol.ScrollToCaret();
            }
            catch { }
        }

        protected void OnAutocompleteTick(object sender, EventArgs e)
        {
            // Debounce: a search starts only after more than 10 ticks of the shared timer with an
            // edit pending and focus held. It fires on the eleventh counted tick.
            if (isSymbolEdited && focused)
            {
                tickCounter++;
                if (tickCounter > 10)
                {
                    isSymbolEdited = false;
                    tickCounter = 0;
                    SearchAutocomplete(txtSymbol.Text);
                }
            }
        }

        private async void SearchAutocomplete(string patern)
        {
            if (LookupDataProvider == null)
            {
                return;
            }

            // The provider is captured once per search. A canceled result means a newer search has
            // replaced this one.
            LookupResult result = await LookupDataProvider.SearchAsync(patern, null, null, true, true, LookupMode);
            List<Instrument2> instruments = result.Instruments;
            if (result.IsCanceled)
            {
                return;
            }
            // A null list closes the drop-down by writing the field directly, so the DroppedDown
            // setter's cleanup does not run.
            if (instruments == null)
            {
                LookupDropDown.GetInstance().Unregister();
                isDroppedDown = false;
                return;
            }

            // A new list is built on every search. The "All" pseudo-instrument, when offered,
            // comes first, ahead of the provider's matches.
            AutocompleteItemsProperty = new ArrayListCustom();
            // The "All" pseudo-instrument is offered only in compact mode with all-symbols
            // allowed, and only when the typed pattern is a substring of "All" in any case (an
            // empty pattern, "A", "LL", "ALL"), as the text box is upper-cased.
            if (isCompact && allowAllSymbols && "All".IndexOf(patern, StringComparison.OrdinalIgnoreCase) >= 0 && allSymbolsInstrument != null)
            {
                AutocompleteItemsProperty.Add(allSymbolsInstrument);
            }
            if (instruments != null && instruments.Count > 0)
            {
                AutocompleteItemsProperty.AddRange(instruments);
            }
            // No items at all closes the drop-down and marks the input invalid, which shows the
            // error tooltip under the text box.
            if (AutocompleteItemsProperty == null || AutocompleteItemsProperty.Count <= 0)
            {
                LookupDropDown.GetInstance().Unregister();
                isDroppedDown = false;
                IsValid = false;
                return;
            }

            IsValid = true;
            if (isDisposing)
            {
                return;
            }
            // An open drop-down is refreshed in place. Otherwise it is opened. The pattern goes
            // along either way so matches can be highlighted.
            if (isDroppedDown)
            {
                LookupDropDown.GetInstance().UpdateItems(AutocompleteItemsProperty, patern);
            }
            else
            {
                isDroppedDown = true;
                LookupDropDown.GetInstance().Show(this, true, patern);
            }
        }

        public int MaxDisplayedItems
        {
            get { return 10; }
        }

        public int MinDropDownWidth
        {
            get { return 324; }
        }

        public int MaxDropDownWidth
        {
            // Depends on the icon offset: 350 + 35*4 + 20 + 27 = 537 px with an icon, and 350 +
            // 8*4 + 20 + 27 = 429 px without one.
            get { return 350 + ImageOffset * 4 + 20 + 27; }
        }

        public ArrayListCustom ItemsProperty
        {
            get
            {
                if (LookupDataProvider == null || LookupDataProvider.LookupInstruments == null)
                {
                    return null;
                }
                // Returns a fresh copy of the provider's lookup list on each call, or null when
                // there is none.
                ArrayListCustom items = new ArrayListCustom();
                items.AddRange(LookupDataProvider.LookupInstruments);
                return items;
            }
        }

        public ArrayListCustom AutocompleteItemsProperty
        {
            get { return autocompleteItems; }
            private set { autocompleteItems = value; }
        }

        public bool IsCustomDrawing
        {
            get { return true; }
        }

        public bool ForbideHideDropDown
        {
            get { return false; }
        }

        public void RiseCustomDrawing(object sender, AdvancedDrawItemEventArgs e)
        {
            // Rows are drawn from the autocomplete list by index. An item that is not an
            // Instrument2 draws nothing.
            Instrument2 instrument = AutocompleteItemsProperty[e.Index] as Instrument2;
            if (instrument != null)
            {
                e.Graphics.FillRectangle(e.IsSelected() ? itemSelectedBrush : itemBackgroundBrush, e.Bounds);
                int padding = 5;
                // Row layout: a 27x12 type icon at x 6, a 20x15 country flag 6 px from the right
                // edge, and the text between them. All three sit 5 px below the row top.
                Rectangle imageRect = new Rectangle(6, e.Bounds.Top + padding, 27, 12);
                Rectangle flagRect = new Rectangle(e.Bounds.Right - 20 - 6, e.Bounds.Top + padding, 20, 15);
                Rectangle textRect = new Rectangle(imageRect.Right + 3, e.Bounds.Top + padding - 3, flagRect.Left - imageRect.Right, e.Bounds.Height - padding * 2);
                Image image = InstrumentImageProvider.GetInstrumentImage(instrument, isExpandImage, IconSize.Default);
                if (image != null)
                {
                    e.Graphics.DrawImage(image, imageRect);
                }
                DrawItemText(textRect, instrument, e);
                Image flag = InstrumentImageProvider.GetCountryImage(instrument.CountryId, IconSize.Default);
                if (flag != null)
                {
                    e.Graphics.DrawImage(flag, flagRect);
                }
            }
        }

        private void DrawItemText(Rectangle textAreaRect, Instrument2 instrument, AdvancedDrawItemEventArgs e)
        {
            int maxWidth = 350;
            string name = instrument.DisplayName;
            string description = instrument.Description;
            string exchange = instrument.TradingExchange;
            Size nameSize = MeasureText(name, e.Graphics, txtSymbol.Font);
            Size exchangeSize = MeasureText(exchange, e.Graphics, txtSymbol.Font);
            Size descriptionSize = MeasureText(description, e.Graphics, descriptionFont);
            bool nameFits = true;
            bool exchangeFits = true;
            bool isHieroglyphic = Localizer.IsHieroglyphicLanguage();
            // Name plus exchange may use at most 350 px. For example, 220 and 160 are both cut to
            // 200 and 150. A name of 260 with an exchange of 120 gives the name 230. A name of 150
            // with an exchange of 250 gives the exchange 200.
            if (exchangeSize.Width + nameSize.Width > maxWidth)
            {
                if (nameSize.Width > 200 && exchangeSize.Width > 150)
                {
                    nameSize.Width = 200;
                    exchangeSize.Width = 150;
                    nameFits = exchangeFits = false;
                }
                else if (nameSize.Width > 200)
                {
                    nameSize.Width = maxWidth - exchangeSize.Width;
                    nameFits = false;
                }
                else
                {
                    exchangeSize.Width = maxWidth - nameSize.Width;
                    exchangeFits = false;
                }
            }

            Rectangle nameRect = new Rectangle(textAreaRect.X, textAreaRect.Y, nameSize.Width, nameSize.Height);
            // A cut name or exchange is moved 2 px down, except in hieroglyphic languages.
            if (!nameFits && !isHieroglyphic)
            {
                nameRect.Y += 2;
            }
            Rectangle exchangeRect = new Rectangle(nameRect.Right, textAreaRect.Y, textAreaRect.Right - nameRect.Right - 5, nameRect.Height);
            if (!exchangeFits && !isHieroglyphic)
            {
                exchangeRect.Y += 2;
            }

            // The text brush is created per row from the item's fore colour and disposed
            // afterwards. The shared static brushes are not disposed.
            using (SolidBrush textBrush = new SolidBrush(e.ForeColor))
            {
                SolidBrush highlightBackBrush = e.IsSelected() ? itemSelectedBrush : itemBackgroundBrush;
                bool hasPattern = !string.IsNullOrEmpty(e.SearchPattern);
                e.Graphics.DrawString(name, txtSymbol.Font, textBrush, nameRect, nearFormat);
                // The name is drawn plainly first. When it contains the search pattern
                // (case-insensitive), DrawHighlightedText then paints the matching part with the
                // pattern brush.
                if (hasPattern && TextTools.StringExtensions.Contains(name, e.SearchPattern, StringComparison.InvariantCultureIgnoreCase))
                {
                    ThemeManager.DrawHighlightedText(e.Graphics, highlightBackBrush, searchPatternBrush, name, e.SearchPattern, txtSymbol.Font, nameRect, nearFormat, true);
                }
                if (descriptionSize != Size.Empty)
                {
                    // The description sits under the name in the smaller font. Its width leaves
                    // room for the exchange column plus 5 px.
                    Rectangle descriptionRect = new Rectangle(textAreaRect.X, nameRect.Bottom, textAreaRect.Width - exchangeSize.Width - 5, descriptionSize.Height + 2);
                    e.Graphics.DrawString(description, descriptionFont, descriptionBrush, descriptionRect, nearFormat);
                    if (hasPattern && TextTools.StringExtensions.Contains(description, e.SearchPattern, StringComparison.InvariantCultureIgnoreCase))
                    {
                        ThemeManager.DrawHighlightedText(e.Graphics, highlightBackBrush, searchPatternBrush, description, e.SearchPattern, descriptionFont, descriptionRect, nearFormat, true);
                    }
                }
                if (exchangeSize != Size.Empty)
                {
                    e.Graphics.DrawString(exchange, txtSymbol.Font, exchangeBrush, exchangeRect, farFormat);
                }
            }
        }

        private static Size MeasureText(string text, Graphics gr, Font font)
        {
            Size size = Size.Empty;
            // Empty or null text measures as Size.Empty, which DrawItemText uses to skip drawing.
            // Other text gets 5 px of padding added to its width.
            if (!string.IsNullOrEmpty(text))
            {
                size = gr.MeasureString(text, font).ToSize();
                size.Width += 5;
            }
            return size;
        }

        public virtual string GetItemText(object item, bool lower)
        {
            if (item != null)
            {
                // Anything that is not an Instrument2 becomes null and yields an empty string
                // through GetDisplayName.
                return GetDisplayName(item as Instrument2);
            }
            return string.Empty;
        }

        public int GetMaxDropDownWidth()
        {
            int width = this.Width;
            // The scroll bar's width is taken off when there are more than MaxDisplayedItems (10)
            // items.
            if (AutocompleteItemsProperty.Count > MaxDisplayedItems)
            {
                width -= LookupDropDown.GetInstance().GetScrollBarWidth();
            }
            if (AutocompleteItemsProperty != null && AutocompleteItemsProperty.Count > 0)
            {
                try
                {
                    using (Graphics graphics = this.CreateGraphics())
                    for (int i = 0; i < AutocompleteItemsProperty.Count; i++)
                    {
                        Instrument2 instrument = AutocompleteItemsProperty[i] as Instrument2;
                        if (instrument != null)
                        {
                            int nameWidth = MeasureText(instrument.DisplayName, graphics, txtSymbol.Font).Width;
                            int exchangeWidth = MeasureText(instrument.TradingExchange, graphics, txtSymbol.Font).Width;
                            // Each item needs its name plus exchange, capped at 350, plus 71 px
                            // for icon, flag and padding. For example, 120 + 60 gives 251 px, and
                            // the widest item or the control width wins.
                            width = Math.Max(Math.Min(nameWidth + exchangeWidth, 350) + 24 + 20 + 27, width);
                        }
                    }
                }
                catch { }
            }
            // The result is clamped between MinDropDownWidth (324) and MaxDropDownWidth, so the
            // 251 px above becomes 324.
            if (width < MinDropDownWidth)
            {
                width = MinDropDownWidth;
            }
            if (width >= MaxDropDownWidth)
            {
                return MaxDropDownWidth;
            }
            return width;
        }

        public int SelectedIndex
        {
            get { return 0; }
        }

        public void SetSelection(object selection)
        {
            // The drop-down is closed first. A null selection only closes it.
            DroppedDown = false;
            Instrument2 instrument = selection as Instrument2;
            if (instrument != null)
            {
                Text = GetDisplayName(instrument);
                // The lookup is started without awaiting it, so this method returns before the new
                // symbol is applied.
                UpdateLookup(instrument?.InstrumentDescription);
            }
        }

        public void SetSelectionFromDescription(InstrumentDescription instrumentDescription)
        {
            Instrument2 instrument = null;
            if (instrumentDescription != null)
            {
                // Resolved from the instrument cache by tradable id and route id. A null
                // description goes on as null.
                instrument = AppContext2.AppContext.CurrentUser().DataCache.GetInstrumentCache().GetInstrument(instrumentDescription.TradableId, instrumentDescription.RouteId);
            }
            SetSelection(instrument);
        }

        public Control GetControl
        {
            get { return this; }
        }

        public int DropDownItemHeight
        {
            get { return 35; }
        }

        public void SetFocus(KeyPressEventArgs e)
        {
            // isSettingFocus stops OnGotFocus from arming select-all, which would otherwise select
            // the seeded character on the next click.
            isSettingFocus = true;
            try
            {
                txtSymbol.Focus();
                // The pressed key becomes the whole text, with the caret after it, so typing can
                // start on an unfocused lookup.
                Text = string.Empty + e.KeyChar.ToString();
            }
            catch { }
            finally
            {
                isSettingFocus = false;
            }
        }

        public string ToolStripItemText
        {
            get { return toolStripItemText; }
            set { toolStripItemText = value; }
        }

        public void SetToolStripItemImages(Image normalStateImage, Image hoverStateImage)
        {
        }

        public ToolStripItem GetToolstripItem()
        {
            // A new menu item is built on each call. It falls back to the Button's Image when no
            // theme image was loaded.
            ToolStripMenuItem item = new ToolStripMenuItem(ToolStripItemText)
            {
                Tag = this.Tag,
                Enabled = this.Enabled,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Image = toolStripImage == null ? this.Image : toolStripImage
            };
            // Hover swaps the image only when both theme images exist.
            if (toolStripImage != null && toolStripHoverImage != null)
            {
                item.MouseEnter += (obj, e) => item.Image = toolStripHoverImage;
                item.MouseLeave += (obj, e) => item.Image = toolStripImage;
            }
            // Clicking the menu item opens the same drop-down form as the button strip.
            item.Click += (obj, e) => AdvancedSymbolLookupDropDownForm.Instance.ShowForm(Point.Empty, this);
            return item;
        }

        public virtual int ToolStripItemGroupIndex
        {
            get { return toolStripItemGroupIndex; }
            set { toolStripItemGroupIndex = value; }
        }

        public TooltipDirection2 TooltipDirection
        {
            get { return tooltipDirection; }
            set { tooltipDirection = value; }
        }

        public Rectangle TooltipArea
        {
            get
            {
                // While the icon is hovered, the tooltip area is the info text's measured size
                // placed 44 px left of and 2 px above the icon, in screen coordinates.
                if (isExpandImage && IsOneItemSelected)
                {
                    using (Graphics graphics = this.CreateGraphics())
                    {
                        Rectangle imageRect = ImageOffsetRectangle;
                        SizeF textSize = graphics.MeasureString(GetImageTooltipText(), ThemeManager.Current2().ThemePalette.Font_7px_regular_hieroglyph);
                        Point location = new Point(imageRect.X - 44, imageRect.Y - 2);
                        return this.RectangleToScreen(new Rectangle(location, Size.Round(textSize)));
                    }
                }
                // Otherwise the area is the button strip, built in parent coordinates from Bounds.
                // It is converted through the parent when there is one, and through this control
                // when there is not.
                Rectangle area = new Rectangle(this.Bounds.Right - DropDownButtonOffset, this.Bounds.Top, DropDownButtonOffset, this.Bounds.Height);
                return this.Parent?.RectangleToScreen(area) ?? this.RectangleToScreen(area);
            }
        }

        /// <summary>
        /// These explicit members pass the base Control's Parent, Location and ContainsFocus
        /// through to the combobox and focus interfaces.
        /// </summary>
        Control IAdvancedCombobox.Parent
        {
            get { return this.Parent; }
        }

        Point IAdvancedCombobox.Location
        {
            get { return this.Location; }
        }

        bool IFocusable.ContainsFocus
        {
            get { return this.ContainsFocus; }
        }
    }
}
