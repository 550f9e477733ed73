/*
 * Hosts a compact account bar that shows the selected account's type badge, a name/number label
 * and three chosen balance values, and opens a hover popup that lists every balance item. A lazily
 * created AccountDetailsPanel owns the selected account and produces every value shown.
 * ResizeWidget lays out the hit rectangles from measured text, OnPaint draws into them, and the
 * mouse and drag handlers map the cursor onto a HoverArea. The Hovered setter turns each hover
 * change into showing or hiding the dropdown menu or the details popup. Dragging a row out of the
 * popup onto one of the three slots replaces that slot, and SavedState persists the slot keys,
 * account id and column widths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using AccountDetails;
using AccountMenu;
using App.ModifyOrders;
using App.Toolbar;
using Grid;
using OptionBasketUi;

namespace AccountDetails2
{
    [PanelName("AccountDetailsWidget")]
    public class AccountDetailsWidget : UserControl, Globals.IThemeLocalizable, Globals.ILocalizableScreen, Common.IMultiSelector, Common.IWindowState<ChangeStateCommand>, Common.IWidgetItem
    {
        #region Fields

        /// <summary>
        /// Upper bound, in pixels, for the measured text width of one value slot; ResizeWidget adds
        /// the 8-pixel icon padding on both sides, so a slot is at most 184 pixels wide.
        /// </summary>
        private const int MaxWidgetItemWidth = 168;
        /// <summary>
        /// Value id compared as a string in GetForecdataBrushDependingOnValues; for this id the
        /// formatted text is parsed and a result of at most 1 picks the positive brush.
        /// </summary>
        private const int MarginRatioValueId = 116;
        /// <summary>
        /// Value id compared as a string in GetForecdataBrushDependingOnValues; for this id zero
        /// and negative raw values both pick the negative brush.
        /// </summary>
        private const int ExposureValueId = 128;

        /// <summary>
        /// Hover areas whose hover opens the details popup; ShowWidgetPopup checks this set again
        /// after its delay.
        /// </summary>
        private static readonly HashSet<HoverArea> detailsPopupAreas;

        private Font accountButtonDescriptionFont;

        /// <summary>
        /// Readonly brushes that are created once with an empty color and recolored by
        /// ThemeChanged, unlike the other brushes, which ThemeChanged replaces.
        /// </summary>
        private readonly SolidBrush hoverBrush;
        private readonly SolidBrush unhoverBrush;
        private SolidBrush positiveValueBrush;
        private SolidBrush negativeValueBrush;
        private SolidBrush selectedItemRowForegroundBrush;
        private SolidBrush selectedItemForegroundBrush;

        private SolidBrush backDefaultTPButtonBrush;
        private SolidBrush backLiveTPButtonBrush;
        private SolidBrush backContestTPButtonBrush;
        private Pen columnSplitterUnsensitivePen;
        private Pen columnSplitterUnsensitivePenLive;
        private Pen columnSplitterUnsensitivePenContest;

        private SolidBrush nameColorBrush;
        private SolidBrush accountTypeTextBrush;
        private SolidBrush accountNumberBrush;

        private Image refreshButtonImage;
        private Image refreshWhiteButtonImage;
        private Image hoverInactiveButtonImage;
        private Image activeButtonImage;
        private Image dropdownArrowImage;
        private Image widgetSplitterImage;
        private Pen columnSplitterDarkPen;
        private Pen columnSplitterPen;
        private Image dragDropDefaultImage;
        private Image dragDropHoverImage;

        /// <summary>
        /// Account selector hosted at the top of the dropdown menu while it is open and
        /// HasMultipleAccounts is true.
        /// </summary>
        private AccountSelectorControl toolTipWindow;
        /// <summary>
        /// Floating tooltip that follows the cursor while a balance row is dragged out of the
        /// popup.
        /// </summary>
        private readonly DragDropTooltip customDragDropToolTip;
        /// <summary>
        /// Details panel shown as the hover popup; it stays null until the first AccountsChanged
        /// event, and most layout and drawing code returns early or relies on it being set.
        /// </summary>
        private AccountDetailsPanel toolTipForm;

        /// <summary>
        /// Current content of the three value slots, rebuilt by UpdateWidgetItems and replaced one
        /// at a time by OnDragDrop.
        /// </summary>
        private WidgetItem leftWidgetItem;
        private WidgetItem centerWidgetItem;
        private WidgetItem rightWidgetItem;

        private readonly StringFormat nameWidgetItemStringFormat;
        private readonly StringFormat accountNumberWidgetItemStringFormat;
        private readonly StringFormat accountTypeStringFormat;

        /// <summary>
        /// Hit rectangle of the link icon; it is computed in DrawWidgetItemNameButton on every
        /// paint, so it stays empty until the first paint.
        /// </summary>
        private Rectangle refreshButtonRectangle;
        private Rectangle accountsDropdownButton;
        private Rectangle accountCompactLabel;
        private Rectangle leftWidgetItemButton;
        private Rectangle centerWidgetItemButton;
        private Rectangle rightWidgetItemButton;

        private bool isDragging;
        private bool isMouseOver;
        private HoverArea hovered;

        /// <summary>
        /// Upper-cased localized title drawn above the account number in the compact label.
        /// </summary>
        private string nameWidgetItemText;
        /// <summary>
        /// Tooltip text last sent by UpdateHoveredArea, kept so the tooltip is only shown again
        /// when the text changes.
        /// </summary>
        private string accountNumberWidgetItemText;

        /// <summary>
        /// Keys restored from SavedState or set by a drop; an empty or null key makes
        /// UpdateWidgetItems fall back to its default keys.
        /// </summary>
        private string widgetLeftValueId;
        private string widgetMiddleValueId;
        private string widgetRightValueId;

        /// <summary>
        /// Column widths restored from SavedState and held until CreateDetailsPanel applies them,
        /// after which they are cleared.
        /// </summary>
        private double? widgetNameColumnWidth;
        private double? widgetValueColumnWidth;

        /// <summary>
        /// Localized not-available text; a value formatted to exactly this string gets the default
        /// brush.
        /// </summary>
        private string notAvailableString;

        private IContainer components;

        #endregion

        #region Properties

        public Menus.ThemedDropDownMenu DropDownMenu { get; private set; }

        public string Guid { get; private set; }

        /// <summary>
        /// Reads and writes go through the details panel, so before it exists the getter returns
        /// null and the setter does nothing.
        /// </summary>
        public Account SelectedAccount
        {
            get
            {
                return toolTipForm?.GetAccount();
            }
            set
            {
                toolTipForm?.SetLinkedAccount(value);
            }
        }

        /// <summary>
        /// Repaints only when the flag actually changes; the painted layout switches between value
        /// slots and drop targets.
        /// </summary>
        private bool IsDragging
        {
            get
            {
                return isDragging;
            }
            set
            {
                if (isDragging != value)
                {
                    isDragging = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// A change first updates popups and tooltip through UpdateHoveredArea and then repaints at
        /// once with Refresh rather than queuing an Invalidate.
        /// </summary>
        private HoverArea Hovered
        {
            get
            {
                return hovered;
            }
            set
            {
                if (hovered != value)
                {
                    hovered = value;
                    UpdateHoveredArea();
                    Refresh();
                }
            }
        }

        private bool IsMouseOver
        {
            get
            {
                return isMouseOver;
            }
            set
            {
                if (isMouseOver != value)
                {
                    isMouseOver = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// True while the pointer is over the widget, a drag is in progress, or either popup is
        /// visible; OnPaint then draws the bordered highlight.
        /// </summary>
        private bool IsHighlighted
        {
            get
            {
                return IsMouseOver || IsDragging || DropDownMenu.Visible || (toolTipForm != null && toolTipForm.Visible);
            }
        }

        /// <summary>
        /// Queried fresh on every use, so the answer follows account changes without caching.
        /// </summary>
        private bool HasMultipleAccounts
        {
            get
            {
                return Session.AppContext.GetCurrent().Connection.GetAccountManager().GetAccountCount() > 1;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the fixed set of popup-opening areas once for all instances.
        /// </summary>
        static AccountDetailsWidget()
        {
            detailsPopupAreas = new HashSet<HoverArea>
            {
                HoverArea.LeftItem,
                HoverArea.CenterItem,
                HoverArea.RightItem,
                HoverArea.AccountLabel
            };
        }

        /// <summary>
        /// Order matters here: brushes, the drag tooltip and the string formats must exist before
        /// ThemeChanged and Localize use them, and InitializeDropDown runs before Localize so
        /// FillAccountDropdownToolStrip finds the menu.
        /// </summary>
        public AccountDetailsWidget()
        {
            hoverBrush = new SolidBrush(Color.Empty);
            unhoverBrush = new SolidBrush(Color.Empty);

            customDragDropToolTip = new DragDropTooltip();

            nameWidgetItemText = string.Empty;
            accountNumberWidgetItemText = string.Empty;

            Guid = Common.Ids.NewId();

            DoubleBuffered = true;
            AllowDrop = true;

            nameWidgetItemStringFormat = new StringFormat
            {
                FormatFlags = StringFormatFlags.NoWrap,
                Trimming = StringTrimming.EllipsisCharacter,
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Far
            };

            accountNumberWidgetItemStringFormat = new StringFormat
            {
                FormatFlags = StringFormatFlags.NoWrap,
                Trimming = StringTrimming.EllipsisCharacter,
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Near
            };

            accountTypeStringFormat = Common.Formats.BaseWindowFormat.Clone() as StringFormat;

            InitializeComponent();

            InitializeDropDown();

            // At this point the details panel is still null, so the ResizeWidget call inside
            // Localize returns before it needs the theme images that ThemeChanged loads next.
            Localize();
            ThemeChanged();

            RightToLeft = RightToLeft.No;

            // Both subscriptions are removed again in Dispose.
            MainWindow.Events.AccountsChanged += OnAccountsChanged;
            MainWindow.Events.TotalsRecalculationRequested += ToolTipFormOnTickTimer;
        }

        /// <summary>
        /// The first AccountsChanged event creates the details panel; later events only
        /// reinitialize and repopulate the existing one.
        /// </summary>
        public void OnAccountsChanged(object sender, EventArgs e)
        {
            if (toolTipForm == null)
            {
                CreateDetailsPanel();
                return;
            }

            toolTipForm.ReInitialize();
            toolTipForm.populate();
        }

        /// <summary>
        /// Reinitializes the panel if present, relocalizes the menu items and recomputes the layout
        /// and width.
        /// </summary>
        public void RefreshWidget()
        {
            toolTipForm?.ReInitialize();
            FillAccountDropdownToolStrip();
            ResizeWidget();
        }

        /// <summary>
        /// Creates the popup panel, applies pending column widths from SavedState once, builds the
        /// value slots and then wires the panel's close, hover-out, reinitialize and row-drag
        /// events back into this widget.
        /// </summary>
        private void CreateDetailsPanel()
        {
            // The terminal's IsCreatingPanel flag is held true for the whole setup and cleared
            // after UpdateWidgetItems.
            dm.Terminal.Instance.IsCreatingPanel = true;
            toolTipForm = new AccountDetailsPanel(Session.AppContext.GetCurrent(), Session.AppContext.GetCurrent().GetActiveAccount());
            PanelRegistry.OpenPanels.Add(toolTipForm);

            toolTipForm.ShowInTaskbar = false;
            // The deferred-creation flag is set only around populate and the default-settings
            // save, and is cleared before the saved widths are applied.
            toolTipForm.defferedPanelCreation = true;

            toolTipForm.SetPanelMode(null);

            toolTipForm.populate();
            // Default settings are saved only when populate did not load a stored layout.
            if (!toolTipForm.loaded)
            {
                toolTipForm.SaveDeafaultSettings(true);
            }

            toolTipForm.defferedPanelCreation = false;

            // Restored widths go into column 0 (name) and column 1 (value); nulling them keeps a
            // later re-creation from reapplying stale values.
            if (widgetNameColumnWidth.HasValue)
            {
                toolTipForm.tradePerformancePanel.tableColumns[0].persentageWidth = widgetNameColumnWidth.Value;
                widgetNameColumnWidth = null;
            }

            if (widgetValueColumnWidth.HasValue)
            {
                toolTipForm.tradePerformancePanel.tableColumns[1].persentageWidth = widgetValueColumnWidth.Value;
                widgetValueColumnWidth = null;
            }

            // Slots are built only after populate so FindBalanceItemsByKey can resolve the keys.
            UpdateWidgetItems();

            dm.Terminal.Instance.IsCreatingPanel = false;

            toolTipForm.Deactivate += ToolTipFormDeactivate;
            toolTipForm.MouseLeave += ToolTipFormMouseLeave;
            toolTipForm.onReinitializeWidget += UpdateWidgetItems;

            toolTipForm.tradePerformancePanel.ItemDragStarted += ItemDragStarted;
            toolTipForm.tradePerformancePanel.ItemDragCompleted += ItemDragCompleted;
            toolTipForm.tradePerformancePanel.CustomDrawCell += DrawCell;
            toolTipForm.tradePerformancePanel.GiveFeedback += GiveFeedback;
        }
        #endregion

        #region Dropdown ToolStripMenu

        /// <summary>
        /// Creates the account selector and the themed dropdown menu and connects their events; the
        /// menu's base items come from BuildDropDownItems, and account entries are added and
        /// removed around each opening.
        /// </summary>
        private void InitializeDropDown()
        {
            toolTipWindow = new AccountSelectorControl();
            toolTipWindow.AccountsSelected += ToolTipWindowOnAccountChanged;
            toolTipWindow.LinkCheckedChanged += ToolTipWindowOnLinkCheckedChanged;
            toolTipWindow.CloseRequested += ToolTipWindowOnCloseRequested;

            DropDownMenu = new Menus.ThemedDropDownMenu();
            DropDownMenu.Renderer = Session.MenuRenderer.GetInstance();

            List<ToolbarAction> widgetToolStripFields = BuildDropDownItems();
            DropDownMenu.Items.AddRange(MainWindow.CreateMenuItems<ToolStripMenuItem>(widgetToolStripFields, null).ToArray());

            DropDownMenu.MouseLeave += ToolTipFormMouseLeave;
            DropDownMenu.Opening += ContextMenuStripDropDownOpening;
            DropDownMenu.Closing += ContextMenuStripClosing;
            DropDownMenu.Closed += DropdownClosed;
            DropDownMenu.ItemClicked += DropdownItemClicked;
        }

        /// <summary>
        /// Builds the fixed action list in menu order, with two separators; the asset balances
        /// entry is added only when account linking is not enabled.
        /// </summary>
        internal static List<ToolbarAction> BuildDropDownItems()
        {
            List<ToolbarAction> widgetToolStripFields = new List<ToolbarAction>();

            if (!Session.AccountLinkingSettings.IsEnabled())
            {
                widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_ASSET_BALANCES_PANEL"]);
            }
            widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_TRADEPERFORMANCEPANEL"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_NEW_TRADEPERFORMANCEPANEL"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["ACCOUNT_WITHDRAWAL"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["ACCOUNT_TRANSFER"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_NEWREPORTSPANEL"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_NAMEACCOUNTOPERATIONPANEL"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_NAME_PRODUCTS_PANEL"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["PANELS_NAME_MANAGED_ACCOUNT_STATISTICS_PANEL"]);
            widgetToolStripFields.Add(new SeparatorAction());
            widgetToolStripFields.Add(ToolbarAction.Actions["ENVIROMENT_TRADING_PASSWORD"]);
            widgetToolStripFields.Add(ToolbarAction.Actions["ENVIROMENT_PASSWORD"]);
            widgetToolStripFields.Add(new SeparatorAction());
            widgetToolStripFields.Add(ToolbarAction.Actions["ACCOUNT_CLOSEACCOUNT"]);
            return widgetToolStripFields;
        }

        /// <summary>
        /// Relocalizes each non-separator item, refreshes its checked state, and shows the last
        /// separator found only if either password action has a non-empty label key and is visible.
        /// </summary>
        private void FillAccountDropdownToolStrip()
        {
            if (DropDownMenu != null)
            {
                DropDownMenu.RightToLeft = Globals.Strings.IsRightToLeft() ? RightToLeft.Yes : RightToLeft.No;
                bool containsEnvelopes = false;
                ToolStripItem containsSeparator = null;
                for (int i = 0; i < DropDownMenu.Items.Count; i++)
                {
                    if (DropDownMenu.Items[i] is ToolStripSeparator)
                    {
                        // The loop keeps overwriting this, so it ends as the last separator in the
                        // menu, the one above the close-account item.
                        containsSeparator = DropDownMenu.Items[i];
                    }
                    else
                    {
                        ToolbarItemHelper.LocalizeItem(DropDownMenu.Items[i]);
                        ToolbarItemHelper.UpdateCheckedState(DropDownMenu.Items[i]);

                        if (DropDownMenu.Items[i].Tag is ToolbarAction info)
                        {
                            if (info.Id == "ENVIROMENT_TRADING_PASSWORD" ||
                                info.Id == "ENVIROMENT_PASSWORD")
                            {
                                containsEnvelopes |= !Globals.Strings.IsEmpty(info.LabelKey) && info.Visible;
                            }
                        }
                    }
                }
                if (containsSeparator != null)
                {
                    containsSeparator.Visible = containsEnvelopes;
                }
            }
        }

        /// <summary>
        /// Hides the popup when it loses activation, except in design mode.
        /// </summary>
        private void ToolTipFormDeactivate(object sender, EventArgs e)
        {
            if (PanelNameAttribute.DesignTime.IsDesignMode())
            {
                return;
            }

            if (toolTipForm != null && toolTipForm.Visible)
            {
                toolTipForm.Visible = false;
            }
        }

        /// <summary>
        /// Ignores leaving into the dropdown menu; the hover state is cleared only when the cursor
        /// is outside both the widget and the compact label.
        /// </summary>
        private void ToolTipFormMouseLeave(object sender, EventArgs e)
        {
            if (DropDownMenu.Bounds.Contains(System.Windows.Forms.Cursor.Position))
            {
                return;
            }

            if (!RectangleToScreen(ClientRectangle).Contains(System.Windows.Forms.Cursor.Position))
            {
                if (!RectangleToScreen(accountCompactLabel).Contains(System.Windows.Forms.Cursor.Position))
                {
                    Hovered = HoverArea.None;
                    IsMouseOver = false;
                }
            }
        }

        /// <summary>
        /// Resolves the three slot keys through the panel and rebuilds the slots, then relays out
        /// and repaints; any exception is logged and leaves the previous slots in place.
        /// </summary>
        private void UpdateWidgetItems()
        {
            if (toolTipForm != null)
            {
                try
                {
                    // These defaults apply when nothing was restored or dropped for a slot.
                    string leftValueId = !string.IsNullOrEmpty(widgetLeftValueId) ? widgetLeftValueId : "2";
                    string middleValueId = !string.IsNullOrEmpty(widgetMiddleValueId) ? widgetMiddleValueId : "5";
                    string rightValueId = !string.IsNullOrEmpty(widgetRightValueId) ? widgetRightValueId : "15";

                    (BalanceItem leftItem, BalanceItem middleItem, BalanceItem rightItem) = toolTipForm.FindBalanceItemsByKey(leftValueId, middleValueId, rightValueId);

                    // A key that finds no item still yields a slot, with null key and value id,
                    // which later draws as empty text.
                    leftWidgetItem = new WidgetItem(leftItem?.DescriptionKey, leftItem?.ValueId, leftItem?.TooltipKey);
                    centerWidgetItem = new WidgetItem(middleItem?.DescriptionKey, middleItem?.ValueId, middleItem?.TooltipKey);
                    rightWidgetItem = new WidgetItem(rightItem?.DescriptionKey, rightItem?.ValueId, rightItem?.TooltipKey);

                    ResizeWidget();
                    Invalidate();
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "AccountDetailsWidget::UpdateWidgetItems");
                }
            }
        }

        /// <summary>
        /// Does nothing while the widget is hidden or the portfolio cache is not ready; otherwise
        /// it repaints and refreshes the popup's rows only when the popup is visible.
        /// </summary>
        public void RefreshIfVisible()
        {
            if (!Visible || !Session.AppContext.GetCurrent().Connection.DCache.IsPortfolioReady())
            {
                return;
            }
            Refresh();
            if (toolTipForm != null && toolTipForm.Visible)
            {
                toolTipForm.UpdateItemsAsync();
            }
        }

        /// <summary>
        /// Handler for the totals recalculation event; it recalculates only while the popup is on
        /// screen.
        /// </summary>
        private void ToolTipFormOnTickTimer()
        {
            if (toolTipForm != null && toolTipForm.Visible)
            {
                toolTipForm.RecalculateTotal();
            }
        }
        #endregion

        #region ResizeAndLocalization

        /// <summary>
        /// Lays the five hit rectangles out left to right, each starting at the previous Right,
        /// then sets Width to the last Right plus padding. For example, an account type text 40
        /// wide and a 16-pixel flag give a dropdown button 8+40+2+16+8 = 74 wide.
        /// </summary>
        private void ResizeWidget()
        {
            if (toolTipForm == null)
            {
                return;
            }
            // The 8-pixel padding is added on both sides of every measured block; the top of 2 and
            // height of Height-4 leave a 2-pixel margin above and below.
            int iconSize = 8;
            int top = 2;
            int height = Height - 4;

            // Placeholder width that is overwritten inside the using block.
            accountsDropdownButton = new Rectangle(Padding.Left, top, 70, height);
            using (Graphics g = CreateGraphics())
            {
                // The arrow image width is used as the flag width when no flag image exists for
                // the account's instrument type.
                int flagWidth = dropdownArrowImage.Width;
                Image flagImg = Session.CountryFlags.GetFlagImage(SelectedAccount.PrefferedInstrumentType, false, Session.IconSize.Small);
                if (flagImg != null)
                {
                    flagWidth = flagImg.Width;
                }

                accountsDropdownButton = new Rectangle(Padding.Left, top, iconSize + AccountMenuItem.MeasureAccountTypeWidth(g, AccountMenuItem.GetAccountTypeText(SelectedAccount), accountButtonDescriptionFont) + 2 + flagWidth + iconSize, height);
                // The label's width is capped at 86, so a name 90 wide gives min(8+90+8, 86) = 86
                // and the text is trimmed with an ellipsis.
                accountCompactLabel = new Rectangle(accountsDropdownButton.Right, top, Math.Min(iconSize + itemNameWidth(g) + iconSize, 86), height);
                leftWidgetItemButton = new Rectangle(accountCompactLabel.Right, top, iconSize + widgetItemValueWidth(g, leftWidgetItem) + iconSize, height);
                centerWidgetItemButton = new Rectangle(leftWidgetItemButton.Right, top, iconSize + widgetItemValueWidth(g, centerWidgetItem) + iconSize, height);
                rightWidgetItemButton = new Rectangle(centerWidgetItemButton.Right, top, iconSize + widgetItemValueWidth(g, rightWidgetItem) + iconSize, height);
            }

            // Setting Width raises OnSizeChanged, which runs this method again; the second pass
            // computes the same width, so no further resize event follows.
            Width = rightWidgetItemButton.Right + Padding.Right;
        }

        /// <summary>
        /// The label width is the wider of the upper-cased title and the account text, each
        /// measured in the widget font plus 2 pixels.
        /// </summary>
        private int itemNameWidth(Graphics gr)
        {
            int titleWidth = (int)gr.MeasureString(nameWidgetItemText.ToUpperInvariant(), Font).Width + 2;
            int descriptionWidth = (int)gr.MeasureString(SelectedAccount.ToString(), Font).Width + 2;

            return Math.Max(titleWidth, descriptionWidth);
        }

        /// <summary>
        /// A missing slot takes no width; otherwise the slot is as wide as the wider of its
        /// upper-cased title and upper-cased formatted value, capped at MaxWidgetItemWidth. For
        /// example, a title 60 wide and a value 200 wide give 168.
        /// </summary>
        private int widgetItemValueWidth(Graphics gr, WidgetItem widgetItem)
        {
            if (widgetItem == null)
            {
                return 0;
            }

            int valueTitleWidth = (int)gr.MeasureString(widgetItem.DescriptionText.ToUpperInvariant(), Font).Width + 2;
            int valueDescriptionWidth = (int)gr.MeasureString(toolTipForm.GetFormattedValue(widgetItem.ValueId, null, null).ToUpperInvariant(), Font).Width + 2;

            return Math.Min(Math.Max(valueTitleWidth, valueDescriptionWidth), MaxWidgetItemWidth);
        }

        /// <summary>
        /// Custom cell drawing for the popup's grid. Column 0 recolors only the rows currently
        /// shown in one of the three slots, using different brushes for selected and unselected
        /// rows. Column 1 colors unselected rows by the value's sign. Any case that returns without
        /// setting Handled leaves drawing to the grid.
        /// </summary>
        private void DrawCell(Graphics gr, GridCellEventArgs ev)
        {
            switch (ev.Column)
            {
                case 0:
                    {
                        string valueId = ev.Item?.ItemId;
                        if (string.IsNullOrEmpty(valueId) || (!valueId.Equals(leftWidgetItem?.ValueId) &&
                                                              !valueId.Equals(centerWidgetItem?.ValueId) &&
                                                              !valueId.Equals(rightWidgetItem?.ValueId)))
                        {
                            return;
                        }

                        Brush forecolor = ev.Grid.SelectedItems.Contains(ev.Item) ? selectedItemForegroundBrush : selectedItemRowForegroundBrush;

                        gr.DrawString(ev.Cell.Text, ev.Font, forecolor, ev.Bounds, ev.Format);

                        ev.Handled = true;
                    }
                    break;
                case 1:
                    if (!ev.Grid.SelectedItems.Contains(ev.Item))
                    {
                        // Called with isForWidget false, so a null result (empty id, not-available
                        // text, unparsable or zero value) falls through to the grid's own drawing.
                        SolidBrush forecolor = GetForecdataBrushDependingOnValues(ev.Item.ItemId, false);

                        if (forecolor != null)
                        {
                            gr.DrawString(ev.Cell.Text, ev.Font, forecolor, ev.Bounds, ev.Format);

                            ev.Handled = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears entries left from a previous opening, then adds per-opening content. When
        /// HasMultipleAccounts is false and more than one account comes back from GetAccounts(true,
        /// true, false), each account is inserted at the top with a separator after it; otherwise
        /// the account selector is hosted at index 0.
        /// </summary>
        private void ContextMenuStripDropDownOpening(object sender, CancelEventArgs e)
        {
            PopulateAccountAfterClosire();

            if (!HasMultipleAccounts)
            {
                List<Account> potentialAccounts = Session.AppContext.GetCurrent().Connection.GetAccountManager().GetAccounts(true, true, false);
                if (potentialAccounts.Count > 1)
                {
                    // Flags are drawn in the account items only if at least one account has an
                    // identified instrument type.
                    bool flagsAllowed = potentialAccounts.Exists(acc => acc.PrefferedInstrumentType != InstrumentName.UNIDENTIFIED);

                    for (int i = 0; i < potentialAccounts.Count; i++)
                    {
                        AccountMenuItem button = new AccountMenuItem(potentialAccounts[i], flagsAllowed)
                        {
                            Checked = ReferenceEquals(SelectedAccount, potentialAccounts[i])
                        };
                        button.Click += AccountChanged;
                        DropDownMenu.Items.Insert(i, button);
                    }
                    DropDownMenu.Items.Insert(potentialAccounts.Count, new ToolStripSeparator());
                }
            }
            else
            {
                toolTipWindow.SetAccount(SelectedAccount);
                toolTipWindow.LinkChecked = toolTipForm.LinkButtonChecked;
                toolTipWindow.LinkingAvailable = !qgYB.LinkingPolicy.IsLinkingDisabled();
                // The hosted selector matches the menu's display width at a fixed height of 38
                // pixels.
                toolTipWindow.Size = new Size(DropDownMenu.DisplayRectangle.Width, 38);
                ToolStripControlHost host = new ToolStripControlHost(toolTipWindow);
                DropDownMenu.Items.Insert(0, host);
            }
        }

        /// <summary>
        /// Only in design mode, a close is cancelled while the cursor is over the dropdown button.
        /// </summary>
        private void ContextMenuStripClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (PanelNameAttribute.DesignTime.IsDesignMode())
            {
                if (RectangleToScreen(accountsDropdownButton).Contains(System.Windows.Forms.Cursor.Position))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// A close caused by clicking an item is skipped here, because DropdownItemClicked and
        /// AccountChanged call this method themselves with CloseCalled.
        /// </summary>
        private void DropdownClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                return;
            }

            PopulateAccountAfterClosire();
            Hovered = HoverArea.None;
            IsMouseOver = false;
        }

        /// <summary>
        /// Account entries are skipped because their own Click handler, AccountChanged, performs
        /// the cleanup.
        /// </summary>
        private void DropdownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem is AccountMenuItem)
            {
                return;
            }

            DropdownClosed(DropDownMenu, new ToolStripDropDownClosedEventArgs(ToolStripDropDownCloseReason.CloseCalled));
        }

        /// <summary>
        /// Removes and unhooks every inserted account entry, then the hosted selector. The
        /// separator is removed only after the last account entry; since the accounts sat at the
        /// top, the first separator in the menu is the one inserted after them.
        /// </summary>
        private void PopulateAccountAfterClosire()
        {
            List<AccountMenuItem> accounts = DropDownMenu.Items.OfType<AccountMenuItem>().ToList();
            for (int i = 0; i < accounts.Count; i++)
            {
                accounts[i].Click -= AccountChanged;
                DropDownMenu.Items.Remove(accounts[i]);

                if (i == accounts.Count - 1)
                {
                    ToolStripSeparator separator = DropDownMenu.Items.OfType<ToolStripSeparator>().First();
                    DropDownMenu.Items.Remove(separator);
                }
            }
            ToolStripControlHost host = DropDownMenu.Items.OfType<ToolStripControlHost>().FirstOrDefault();
            if (host != null)
            {
                DropDownMenu.Items.Remove(host);
            }
        }

        /// <summary>
        /// Moves focus back to the menu after the link toggle so it stays open and responsive.
        /// </summary>
        private void ToolTipWindowOnLinkCheckedChanged(object sender, bool isChecked)
        {
            toolTipForm.LinkButtonChecked = isChecked;
            DropDownMenu.Focus();
        }

        private void ToolTipWindowOnCloseRequested()
        {
            DropDownMenu.Hide();
        }

        /// <summary>
        /// Only the first account of the selection is used, and the hover state is cleared so the
        /// menu does not reopen.
        /// </summary>
        private void ToolTipWindowOnAccountChanged(object sender, List<Account> selectedAccounts)
        {
            SelectedAccount = selectedAccounts[0];
            IsMouseOver = false;
            Hovered = HoverArea.None;
            Refresh();
        }

        /// <summary>
        /// Switches the panel to the clicked account only if it differs by reference, then runs the
        /// same cleanup as a closed menu; a sender without an account only triggers the cleanup.
        /// </summary>
        private void AccountChanged(object sender, EventArgs e)
        {
            AccountMenuItem button = sender as AccountMenuItem;
            if (button?.Account == null)
            {
                DropdownClosed(DropDownMenu,
                    new ToolStripDropDownClosedEventArgs(ToolStripDropDownCloseReason.CloseCalled));
                return;
            }
            if (!ReferenceEquals(SelectedAccount, button.Account))
            {
                SelectedAccount = button.Account;
                Refresh();
            }
            DropdownClosed(DropDownMenu,
                new ToolStripDropDownClosedEventArgs(ToolStripDropDownCloseReason.CloseCalled));
        }
        #endregion

        #region Paint

        /// <summary>
        /// Paints the rounded background, the account button and label, and then either the three
        /// drop targets while dragging or the value slots with splitters between them. The clip set
        /// to the rounded path keeps all later drawing inside the rounded shape until ResetClip at
        /// the end.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            bool hasWidget = IsHighlighted;

            Rectangle roundedRectangle = new Rectangle(Padding.Left, 2, ClientRectangle.Width - (Padding.Left + Padding.Right), ClientRectangle.Height - 4);

            Brush hoveredBackgroundBrush = GetBackgroundColor(true);
            Pen hoveredBorderPen = GetBorderColor();

            if (hasWidget)
            {
                // When highlighted, the outline uses a 6-pixel radius on a rectangle one pixel
                // smaller, so the right and bottom strokes stay inside the client area.
                using (GraphicsPath graphicsPath = Session.AppStyle.CreateRoundedPath(new Rectangle(roundedRectangle.X, roundedRectangle.Y, roundedRectangle.Width - 1, roundedRectangle.Height - 1), 6, Session.RoundedCorners.All, true))
                {
                    e.Graphics.DrawPath(hoveredBorderPen, graphicsPath);
                    e.Graphics.SetClip(graphicsPath);
                    e.Graphics.FillRectangle(hoveredBackgroundBrush, roundedRectangle);
                }
            }
            else
            {
                // When not highlighted, only a fill is drawn, with an 11-pixel radius and no
                // border.
                using (GraphicsPath graphicsPath = Session.AppStyle.CreateRoundedPath(roundedRectangle, 11, Session.RoundedCorners.All, true))
                {
                    e.Graphics.SetClip(graphicsPath);
                    e.Graphics.FillRectangle(hoveredBackgroundBrush, roundedRectangle);
                }
            }

            DrawWidgetItemNameButton(e.Graphics);
            DrawWidgetSpecialButtons(e.Graphics);

            if (IsDragging)
            {
                DrawEmbeddedTooltipButton(e.Graphics, leftWidgetItemButton, Hovered == HoverArea.LeftDropTarget);
                DrawEmbeddedTooltipButton(e.Graphics, centerWidgetItemButton, Hovered == HoverArea.CenterDropTarget);
                DrawEmbeddedTooltipButton(e.Graphics, rightWidgetItemButton, Hovered == HoverArea.RightDropTarget);
            }
            else
            {
                // A splitter always follows the compact label; later splitters appear only when at
                // least one slot to their right is displayed.
                DrawEmbeddedTooltipButtonDragDrop(e.Graphics, accountCompactLabel.Right);
                bool displayFirst = leftWidgetItem != null && !leftWidgetItemButton.IsEmpty;
                bool displaySecond = centerWidgetItem != null && !centerWidgetItemButton.IsEmpty;
                bool displayThird = rightWidgetItem != null && !rightWidgetItemButton.IsEmpty;

                if (displayFirst)
                {
                    DrawWidgetItem(e.Graphics, leftWidgetItem, leftWidgetItemButton);

                    if (displaySecond || displayThird)
                    {
                        DrawEmbeddedTooltipButtonDragDrop(e.Graphics, leftWidgetItemButton.Right);
                    }
                }

                if (displaySecond)
                {
                    DrawWidgetItem(e.Graphics, centerWidgetItem, centerWidgetItemButton);
                    if (displayThird)
                    {
                        DrawEmbeddedTooltipButtonDragDrop(e.Graphics, centerWidgetItemButton.Right);
                    }
                }

                if (displayThird)
                {
                    DrawWidgetItem(e.Graphics, rightWidgetItem, rightWidgetItemButton);
                }
            }

            e.Graphics.ResetClip();
        }

        /// <summary>
        /// Width and height changes redo the layout, because the height drives every rectangle.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ResizeWidget();
        }

        #region Mouse Events

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            IsMouseOver = true;
        }

        /// <summary>
        /// Maps the cursor to a HoverArea by testing rectangles in order; the link icon lies inside
        /// the dropdown button and is tested first, and only when HasMultipleAccounts is false and
        /// linking is not disabled. A point in no rectangle leaves Hovered unchanged.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (refreshButtonRectangle.Contains(e.Location) && !HasMultipleAccounts && !qgYB.LinkingPolicy.IsLinkingDisabled())
            {
                Hovered = HoverArea.LinkButton;
                return;
            }
            if (accountsDropdownButton.Contains(e.Location))
            {
                Hovered = HoverArea.AccountsDropDown;
                return;
            }
            if (accountCompactLabel.Contains(e.Location))
            {
                Hovered = HoverArea.AccountLabel;
                return;
            }
            if (leftWidgetItemButton.Contains(e.Location))
            {
                Hovered = IsDragging ? HoverArea.LeftDropTarget : HoverArea.LeftItem;
                return;
            }
            if (centerWidgetItemButton.Contains(e.Location))
            {
                Hovered = IsDragging ? HoverArea.CenterDropTarget : HoverArea.LeftItem;
                return;
            }
            if (rightWidgetItemButton.Contains(e.Location))
            {
                Hovered = IsDragging ? HoverArea.RightDropTarget : HoverArea.RightItem;
            }
        }

        /// <summary>
        /// Keeps the hover when the cursor has moved into the visible dropdown or the visible
        /// popup, so moving onto a popup does not close it.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if ((DropDownMenu.Visible && DropDownMenu.Bounds.Contains(System.Windows.Forms.Cursor.Position))
                || (toolTipForm.Visible && toolTipForm.Bounds.Contains(System.Windows.Forms.Cursor.Position)))
            {
                return;
            }

            Hovered = HoverArea.None;
            IsMouseOver = false;
        }

        /// <summary>
        /// A click toggles the panel's link state only while the link icon is hovered and linking
        /// is allowed.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (Hovered == HoverArea.LinkButton && !qgYB.LinkingPolicy.IsLinkingDisabled())
            {
                toolTipForm.LinkButtonChecked = !toolTipForm.LinkButtonChecked;
            }
        }

        #endregion

        #region Painting functions

        /// <summary>
        /// Turns the current HoverArea into popup actions: it hides whichever popup no longer
        /// matches, starts the delayed open for the one that does, and updates the tooltip over the
        /// compact label. The details panel must already exist, because its Visible flag is read
        /// directly.
        /// </summary>
        private void UpdateHoveredArea()
        {
            bool isDropdownHovered = false;
            bool isWidgetItemHovered = false;
            string widgetItemText = string.Empty;
            Rectangle nameArea = Rectangle.Empty;
            switch (Hovered)
            {
                case HoverArea.AccountsDropDown:
                    isDropdownHovered = true;
                    break;

                case HoverArea.AccountLabel:
                    isWidgetItemHovered = true;
                    nameArea = accountCompactLabel;
                    widgetItemText = SelectedAccount?.ToString() ?? string.Empty;
                    break;

                case HoverArea.LeftItem:
                case HoverArea.CenterItem:
                case HoverArea.RightItem:
                    isWidgetItemHovered = true;
                    break;
            }

            // Hiding comes before showing, so moving straight from the dropdown button onto a slot
            // closes the menu before the popup timer starts.
            if (!isDropdownHovered && DropDownMenu.Visible)
            {
                DropDownMenu.Hide();
            }

            if (!isWidgetItemHovered && toolTipForm.Visible)
            {
                toolTipForm.Visible = false;
            }

            if (isDropdownHovered && !DropDownMenu.Visible)
            {
                ShowAccountsDropdownPopup();
            }
            else if (isWidgetItemHovered && !toolTipForm.Visible)
            {
                ShowWidgetPopup();
            }

            // Any area other than the label gives empty text and an empty rectangle, so leaving
            // the label sends one update and later moves send none.
            if (accountNumberWidgetItemText != widgetItemText)
            {
                accountNumberWidgetItemText = widgetItemText;
                TooltipTypes.ToolTipR.GetInstance().ShowTooltip(this, accountNumberWidgetItemText, PanelNameAttribute.TooltipKind.Simple, RectangleToScreen(nameArea), true, false);
            }
        }

        /// <summary>
        /// Waits 500 ms and opens the menu below the widget only if the dropdown button is still
        /// hovered, so a quick pass over it opens nothing.
        /// </summary>
        private async void ShowAccountsDropdownPopup()
        {
            await Task.Delay(500);

            if (Hovered == HoverArea.AccountsDropDown)
            {
                DropDownMenu.Show(this, new Point(accountsDropdownButton.X, Bottom - 2));
                // The main form is activated after the menu is shown, using null-conditional
                // access for each step.
                dm.Terminal.Instance?.Components?.MainForm?.Activate();
            }
        }

        /// <summary>
        /// Waits 500 ms and opens the details popup below the widget's left edge only if the hover
        /// is still in one of detailsPopupAreas.
        /// </summary>
        private async void ShowWidgetPopup()
        {
            await Task.Delay(500);

            if (detailsPopupAreas.Contains(Hovered))
            {
                Point position = PointToScreen(new Point(ClientRectangle.X, Bottom - 2));

                toolTipForm.Location = position;
                toolTipForm.Width = 336;
                // The popup is 336 wide and 546 tall with its toolbar or 505 without.
                toolTipForm.Height = toolTipForm.ShowToolBar ? 546 : 505;
                toolTipForm.OpenAsPopup();
            }
        }
        #endregion

        #region Draw special areas

        /// <summary>
        /// Draws the account button: a highlight when it, the link icon or the menu is active, then
        /// the account-type badge, the link icon centered above the badge, and either an instrument
        /// hint with the arrow or the plain arrow to the badge's right. It also refreshes
        /// refreshButtonRectangle for OnMouseMove.
        /// </summary>
        private void DrawWidgetItemNameButton(Graphics gr)
        {
            Rectangle widgetRectangle = accountsDropdownButton;

            if (Hovered == HoverArea.AccountsDropDown || Hovered == HoverArea.LinkButton || DropDownMenu.Visible)
            {
                Brush hoveredBackgroundBrush = GetBackgroundColor(true);
                Pen hoveredBorderPen = GetBorderColor();

                using (GraphicsPath graphicsPath = Session.AppStyle.CreateRoundedPath(new Rectangle(widgetRectangle.X, widgetRectangle.Y, widgetRectangle.Width - 1, widgetRectangle.Height - 1), 6, Session.RoundedCorners.All, true))
                {
                    gr.DrawPath(hoveredBorderPen, graphicsPath);
                    gr.FillPath(hoveredBackgroundBrush, graphicsPath);
                }
            }

            widgetRectangle.Inflate(-8, 0);

            string widgetButtonText = AccountMenuItem.GetAccountTypeText(SelectedAccount);

            // The badge starts 2 pixels below the vertical middle, is 13 tall and as wide as the
            // measured account-type text, matching the width reserved in ResizeWidget.
            Rectangle widgetButtonDescription = new Rectangle(widgetRectangle.X, widgetRectangle.Y + widgetRectangle.Height / 2 + 2, AccountMenuItem.MeasureAccountTypeWidth(gr, widgetButtonText, accountButtonDescriptionFont), 13);
            Session.AppStyle.DrawRoundedShadow(gr, widgetButtonDescription, 9, 1f);

            Brush valueColorBrush = GetBackgroundColor(false);
            using (GraphicsPath activeFlagPath = Session.AppStyle.CreateRoundedPath(widgetButtonDescription, 9, Session.RoundedCorners.All, true))
            {
                gr.FillPath(valueColorBrush, activeFlagPath);

                // The one-pixel shift moves the text and the link icon slightly right and up
                // relative to the filled badge.
                widgetButtonDescription.X += 1;
                widgetButtonDescription.Y -= 1;

                int topOffset = Rendering.TextMetrics.GetTopOffset(accountButtonDescriptionFont, widgetButtonText);
                Rectangle accountDescriptionRect = new Rectangle(widgetButtonDescription.X, widgetButtonDescription.Y + topOffset, widgetButtonDescription.Width, widgetButtonDescription.Height);
                gr.DrawString(widgetButtonText, accountButtonDescriptionFont,
                    accountTypeTextBrush, accountDescriptionRect, accountTypeStringFormat);

                bool linkingEnabled = AccountDetailsPanel.IsLinkingEnabled;
                Image widgetDropButton = linkingEnabled ? refreshWhiteButtonImage : refreshButtonImage;
                if (!HasMultipleAccounts && Hovered == HoverArea.LinkButton && !qgYB.LinkingPolicy.IsLinkingDisabled())
                {
                    widgetDropButton = linkingEnabled ? activeButtonImage : hoverInactiveButtonImage;
                }

                // The icon is centered over the badge and sits 2 pixels above it. For example, a
                // badge at x 9 and 40 wide with a 16-wide icon gives x = 9 + 20 - 8 = 21.
                refreshButtonRectangle = new Rectangle(widgetButtonDescription.X + widgetButtonDescription.Width / 2 - widgetDropButton.Width / 2, widgetButtonDescription.Y - 2 - widgetDropButton.Height, widgetDropButton.Width, widgetDropButton.Height);
                gr.DrawImageUnscaledAndClipped(widgetDropButton, refreshButtonRectangle);

                Image accountTypeImage = dropdownArrowImage;
                // An identified instrument type draws a 28 by 13 hint right of the badge, with the
                // arrow centered in it horizontally and aligned with the link icon vertically; the
                // early return keeps the plain arrow from being drawn as well.
                if (SelectedAccount.PrefferedInstrumentType != InstrumentName.UNIDENTIFIED)
                {
                    Rectangle pHintRect = new Rectangle(widgetButtonDescription.Right + 2, widgetButtonDescription.Y + 1, 28, 13);
                    Rectangle flagImageRect = new Rectangle(pHintRect.X + (pHintRect.Width / 2) - (accountTypeImage.Width / 2),
                                                    refreshButtonRectangle.Y + (refreshButtonRectangle.Height / 2) - (accountTypeImage.Height / 2),
                                                    accountTypeImage.Width, accountTypeImage.Height);

                    Session.CountryFlags.DrawInstrumentTypeHint(gr, pHintRect,
                        SelectedAccount.PrefferedInstrumentType, null, null);
                    gr.DrawImageUnscaledAndClipped(accountTypeImage, flagImageRect);
                    return;
                }

                Rectangle accountTypeImageRectangle = new Rectangle(widgetButtonDescription.Right + 2,
                                                refreshButtonRectangle.Y + (refreshButtonRectangle.Height / 2) - (accountTypeImage.Height / 2),
                                                accountTypeImage.Width, accountTypeImage.Height);
                gr.DrawImageUnscaledAndClipped(accountTypeImage, accountTypeImageRectangle);
            }
        }

        /// <summary>
        /// Draws the title in the top half of the compact label and, when an account exists, its
        /// text in the bottom half, each inset 8 pixels horizontally; the string formats align them
        /// to the middle line from above and below.
        /// </summary>
        private void DrawWidgetSpecialButtons(Graphics gr)
        {
            Rectangle nameRect = new Rectangle(accountCompactLabel.X, accountCompactLabel.Y, accountCompactLabel.Width, accountCompactLabel.Height / 2);
            nameRect.Inflate(-8, 0);

            Session.TextDrawing.DrawText(gr, nameWidgetItemText, Font,
                                 nameColorBrush, nameRect, nameWidgetItemStringFormat, 2);

            Account account = SelectedAccount;
            if (account != null)
            {
                Rectangle accountNumberRect = new Rectangle(accountCompactLabel.X, accountCompactLabel.Y + accountCompactLabel.Height / 2, accountCompactLabel.Width, accountCompactLabel.Height / 2);
                accountNumberRect.Inflate(-8, 0);

                Session.TextDrawing.DrawText(gr, account.ToString(), Font,
                    accountNumberBrush, accountNumberRect, accountNumberWidgetItemStringFormat, 2);
            }
        }

        /// <summary>
        /// Draws a slot's upper-cased title in the top half and its formatted value in the bottom
        /// half, colored by sign through the widget brushes.
        /// </summary>
        private void DrawWidgetItem(Graphics gr, WidgetItem item, Rectangle itemRect)
        {
            Rectangle titleRect = new Rectangle(itemRect.X, itemRect.Y, itemRect.Width, itemRect.Height / 2);
            titleRect.Inflate(-8, 0);

            gr.DrawString(item.DescriptionText, Font, nameColorBrush, titleRect, nameWidgetItemStringFormat);

            Rectangle descriptionRect = new Rectangle(itemRect.X, itemRect.Y + itemRect.Height / 2, itemRect.Width, itemRect.Height / 2);
            descriptionRect.Inflate(-8, 0);

            gr.DrawString(toolTipForm.GetFormattedValue(item.ValueId, null, null), Font,
                GetForecdataBrushDependingOnValues(item.ValueId, true), descriptionRect, accountNumberWidgetItemStringFormat);
        }

        /// <summary>
        /// Draws one drop target box; the hovered target uses the active border pen and hover
        /// image. The box is shrunk by the pen width so its right and bottom edges stay within the
        /// slot.
        /// </summary>
        private void DrawEmbeddedTooltipButton(Graphics gr, Rectangle rectangle, bool isHovered)
        {
            Pen separatorPen = isHovered ? columnSplitterPen : columnSplitterDarkPen;
            Image imageClip = isHovered ? dragDropHoverImage : dragDropDefaultImage;

            Rectangle btnRectangle = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width - (int)separatorPen.Width, rectangle.Height - (int)separatorPen.Width);

            gr.DrawRectangle(separatorPen, btnRectangle);
            gr.DrawImage(imageClip, Session.AppStyle.CenterRectangle(btnRectangle, imageClip.Size));
        }

        /// <summary>
        /// Draws the splitter image so it ends at x and spans the full control height.
        /// </summary>
        private void DrawEmbeddedTooltipButtonDragDrop(Graphics gr, int x)
        {
            Image imageClip = widgetSplitterImage;
            Rectangle imageClipRect = new Rectangle(x - imageClip.Width, 0, imageClip.Width, Height);

            gr.DrawImageUnscaledAndClipped(imageClip, imageClipRect);
        }

        /// <summary>
        /// False returns the account-type brush used for the badge; true returns the translucent
        /// background for the account's type, with demo, unknown types and a null account all using
        /// the default brush.
        /// </summary>
        private Brush GetBackgroundColor(bool isTransparent)
        {
            if (!isTransparent)
            {
                return AccountMenuItem.GetAccountTypeBrush(SelectedAccount);
            }

            Account activeAccount = SelectedAccount;
            if (activeAccount == null)
            {
                return backDefaultTPButtonBrush;
            }

            switch (activeAccount.Type)
            {
                case AccountSeal.DEMO: return backDefaultTPButtonBrush;
                case AccountSeal.LIVE: return backLiveTPButtonBrush;
                case AccountSeal.CONTEST: return backContestTPButtonBrush;
                default: return backDefaultTPButtonBrush;
            }
        }

        /// <summary>
        /// Border pen per account type, with the same fallbacks as GetBackgroundColor.
        /// </summary>
        private Pen GetBorderColor()
        {
            Account activeAccount = SelectedAccount;
            if (activeAccount == null)
            {
                return columnSplitterUnsensitivePen;
            }

            switch (activeAccount.Type)
            {
                case AccountSeal.DEMO: return columnSplitterUnsensitivePen;
                case AccountSeal.LIVE: return columnSplitterUnsensitivePenLive;
                case AccountSeal.CONTEST: return columnSplitterUnsensitivePenContest;
                default: return columnSplitterUnsensitivePen;
            }
        }
        #endregion

        /// <summary>
        /// Chooses the text brush for a value. isForWidget picks the widget brushes with
        /// nameColorBrush as the default, which makes the result non-null; otherwise the default is
        /// null. Empty ids, not-available text and unparsable raw values get the default. The
        /// margin-ratio id is judged by its formatted text, the exposure id treats zero as
        /// negative, and any other id uses the sign with zero getting the default.
        /// </summary>
        private SolidBrush GetForecdataBrushDependingOnValues(string valueId, bool isForWidget = false)
        {
            SolidBrush defaultValueBrush = null;

            SolidBrush positiveBrush;
            SolidBrush negativeBrush;

            if (isForWidget)
            {
                defaultValueBrush = nameColorBrush;

                positiveBrush = hoverBrush;
                negativeBrush = unhoverBrush;
            }
            else
            {
                positiveBrush = positiveValueBrush;
                negativeBrush = negativeValueBrush;
            }

            if (string.IsNullOrEmpty(valueId))
            {
                return defaultValueBrush;
            }

            if (toolTipForm.GetFormattedValue(valueId, null, null) == notAvailableString)
            {
                return defaultValueBrush;
            }

            // For example, formatted text "0.85" gives the positive brush and "1.2" the negative
            // one; text that does not parse falls through to the raw-value checks below.
            if (valueId == MarginRatioValueId.ToString())
            {
                string marginText = toolTipForm.GetFormattedValue(valueId, null, null);
                if (marginText != null && double.TryParse(marginText.ToString(), out double margin))
                {
                    return margin <= 1 ? positiveBrush : negativeBrush;
                }
            }

            object value = toolTipForm.GetRawValue(valueId);
            if (value == null || !double.TryParse(value.ToString(), out double number))
            {
                return defaultValueBrush;
            }

            if (valueId == ExposureValueId.ToString())
            {
                return number <= 0 ? negativeBrush : positiveBrush;
            }

            if (number != 0)
            {
                if (number > 0)
                {
                    return positiveBrush;
                }

                return negativeBrush;
            }

            return defaultValueBrush;
        }
        #endregion

        #region Drag and Drop
        /// <summary>
        /// Chooses a drop target by horizontal band with 5 pixels of slack past each slot. For
        /// example, with the left slot ending at 200 and the center at 300, x 203 targets left, 250
        /// targets center and 400 targets right; anything left of the left slot, outside the
        /// dropdown button, also targets left.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            Point clientPoint = PointToClient(new Point(drgevent.X, drgevent.Y));

            if (accountsDropdownButton.Contains(clientPoint))
            {
                Hovered = HoverArea.AccountsDropDown;
                return;
            }

            if (clientPoint.X <= leftWidgetItemButton.Right + 5)
            {
                Hovered = HoverArea.LeftDropTarget;
                return;
            }

            if (clientPoint.X <= centerWidgetItemButton.Right + 5)
            {
                Hovered = HoverArea.CenterDropTarget;
                return;
            }

            Hovered = HoverArea.RightDropTarget;
        }

        /// <summary>
        /// Copy is allowed only when the payload holds a BalanceItem, as found by
        /// GetDroppedWidgetItem.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            BalanceItem droppedWidgetItem = GetDroppedWidgetItem(drgevent);

            drgevent.Effect = droppedWidgetItem == null ? DragDropEffects.None : DragDropEffects.Copy;
        }

        protected override void OnDragLeave(EventArgs e)
        {
            Hovered = HoverArea.None;
        }

        /// <summary>
        /// Replaces the slot under the current drop target with the dropped item and records its
        /// DescriptionKey as that slot's key for SavedState and later rebuilds.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            BalanceItem droppedWidgetItem = GetDroppedWidgetItem(drgevent);

            switch (Hovered)
            {
                case HoverArea.LeftDropTarget:
                    {
                        leftWidgetItem = new WidgetItem(droppedWidgetItem.DescriptionKey, droppedWidgetItem.ValueId, droppedWidgetItem.TooltipKey);
                        widgetLeftValueId = droppedWidgetItem.DescriptionKey;

                        break;
                    }
                case HoverArea.CenterDropTarget:
                    {
                        centerWidgetItem = new WidgetItem(droppedWidgetItem.DescriptionKey, droppedWidgetItem.ValueId, droppedWidgetItem.TooltipKey);
                        widgetMiddleValueId = droppedWidgetItem.DescriptionKey;

                        break;
                    }
                case HoverArea.RightDropTarget:
                    {
                        rightWidgetItem = new WidgetItem(droppedWidgetItem.DescriptionKey, droppedWidgetItem.ValueId, droppedWidgetItem.TooltipKey);
                        widgetRightValueId = droppedWidgetItem.DescriptionKey;

                        break;
                    }
            }
            // The new slot may change width, so the layout is redone before repainting.
            ResizeWidget();
            Invalidate();
        }

        /// <summary>
        /// Returns the first BalanceItem in an object[] payload, or null when the payload is not an
        /// object[] or holds none.
        /// </summary>
        private BalanceItem GetDroppedWidgetItem(DragEventArgs drgevent)
        {
            object[] dropItems = null;
            if (drgevent.Data.GetDataPresent(typeof(object[])))
            {
                dropItems = (object[])drgevent.Data.GetData(typeof(object[]));
            }

            if (dropItems != null)
            {
                for (int i = 0; i < dropItems.Count(); i++)
                {
                    if (dropItems[i] is BalanceItem)
                    {
                        return dropItems[i] as BalanceItem;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Custom Managed drag/drop

        /// <summary>
        /// Enters drag mode, which repaints the slots as drop targets, and shows the floating
        /// tooltip 5 pixels below and right of the cursor with the first selected balance row's
        /// title, value and sign color.
        /// </summary>
        private void ItemDragStarted(object sender, EventArgs e)
        {
            IsDragging = true;

            BalanceItem draggedItem = toolTipForm.tradePerformancePanel.SelectedItems.OfType<BalanceItem>().FirstOrDefault();

            if (draggedItem != null)
            {
                Point cursorPos = System.Windows.Forms.Cursor.Position;

                customDragDropToolTip.Left = cursorPos.X + 5;
                customDragDropToolTip.Top = cursorPos.Y + 5;

                customDragDropToolTip.ShowTooltip(
                    Globals.Strings.GetString(draggedItem.DescriptionKey),
                    toolTipForm.GetFormattedValue(draggedItem.ItemId, null, null), GetForecdataBrushDependingOnValues(draggedItem.ValueId, true).Color);
                customDragDropToolTip.Show();
            }
        }

        /// <summary>
        /// Leaves drag mode and hides the floating tooltip.
        /// </summary>
        private void ItemDragCompleted(object sender, EventArgs e)
        {
            IsDragging = false;
            customDragDropToolTip.Hide();
        }

        /// <summary>
        /// Keeps the floating tooltip 5 pixels past the cursor on every drag feedback event.
        /// </summary>
        private void GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            Point p = System.Windows.Forms.Cursor.Position;
            customDragDropToolTip.Left = p.X + 5;
            customDragDropToolTip.Top = p.Y + 5;
        }
        #endregion

        #region IXmlable methods

        /// <summary>
        /// A slot that has not been built yet writes the key last restored for it, so the
        /// DescriptionKey is read only from slots that exist.
        /// </summary>
        public XmlElement SavedState
        {
            get
            {
                // The account attribute is written only when an account exists, and the column
                // widths only when the panel exists.
                XmlElement xml = Globals.XmlStore.Document.CreateElement("AccoutDetailsWidget");
                xml.SetAttribute("leftWidgetRowKey", leftWidgetItem != null ? leftWidgetItem.DescriptionKey : widgetLeftValueId);
                xml.SetAttribute("centerWidgetRowKey", centerWidgetItem != null ? centerWidgetItem.DescriptionKey : widgetMiddleValueId);
                xml.SetAttribute("rightWidgetRowKey", rightWidgetItem != null ? rightWidgetItem.DescriptionKey : widgetRightValueId);

                if (SelectedAccount != null)
                {
                    xml.SetAttribute("account", SelectedAccount.AccountId);
                }

                if (toolTipForm != null)
                {
                    xml.SetAttribute("nameColumnWidth", toolTipForm.tradePerformancePanel.tableColumns[0].persentageWidth.ToString());
                    xml.SetAttribute("valueColumnWidth", toolTipForm.tradePerformancePanel.tableColumns[1].persentageWidth.ToString());
                }

                return xml;
            }

            // Stores the three slot keys for the next UpdateWidgetItems, hands the saved account
            // id to AccountDetailsPanel.PendingAccountLogin, and keeps parsed column widths for
            // CreateDetailsPanel.
            set
            {
                try
                {
                    if (value == null)
                    {
                        return;
                    }

                    // GetNamedItem returns null for a missing attribute, so a missing slot key
                    // throws here and the catch below skips every later attribute.
                    widgetLeftValueId = value.Attributes.GetNamedItem("leftWidgetRowKey").Value;
                    widgetMiddleValueId = value.Attributes.GetNamedItem("centerWidgetRowKey").Value;
                    widgetRightValueId = value.Attributes.GetNamedItem("rightWidgetRowKey").Value;

                    if (value.Attributes["account"] != null)
                    {
                        string accountId = value.Attributes.GetNamedItem("account").Value;
                        if (!string.IsNullOrEmpty(accountId))
                        {
                            AccountDetailsPanel.PendingAccountLogin = accountId;
                        }
                    }

                    double columnValue;
                    if (value.Attributes["nameColumnWidth"] != null && double.TryParse(value.Attributes.GetNamedItem("nameColumnWidth").Value, out columnValue))
                    {
                        widgetNameColumnWidth = columnValue;
                    }
                    if (value.Attributes["valueColumnWidth"] != null && double.TryParse(value.Attributes.GetNamedItem("valueColumnWidth").Value, out columnValue))
                    {
                        widgetValueColumnWidth = columnValue;
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }
        #endregion

        #region Theme, Locale

        /// <summary>
        /// Rebuilds every themed brush, pen and image from the current theme, then passes the
        /// change to the drag tooltip, the panel and the selector, and refreshes the menu if it is
        /// open.
        /// </summary>
        public void ThemeChanged()
        {
            Theme theme = Session.AppStyle.GetInstance().CurrentTheme;
            ThemeColors colors = theme.Colors;

            // Alpha 61 out of 255 makes the per-type backgrounds mostly transparent, while the
            // matching pens use the same colors at full opacity.
            int transparency = 61;

            backDefaultTPButtonBrush = BrushFactory.CreateSolidBrush(
                Color.FromArgb(transparency, colors.AccountDetailsWidget_DemoColor));

            columnSplitterUnsensitivePen = BrushFactory.CreatePen(
                colors.AccountDetailsWidget_DemoColor);

            backLiveTPButtonBrush = BrushFactory.CreateSolidBrush(
                Color.FromArgb(transparency, colors.AccountDetailsWidget_LiveColor));

            columnSplitterUnsensitivePenLive = BrushFactory.CreatePen(
                colors.AccountDetailsWidget_LiveColor);

            backContestTPButtonBrush = BrushFactory.CreateSolidBrush(
                Color.FromArgb(transparency, colors.AccountDetailsWidget_ContestColor));

            columnSplitterUnsensitivePenContest = BrushFactory.CreatePen(
                colors.AccountDetailsWidget_ContestColor);

            nameColorBrush = BrushFactory.CreateSolidBrush(
                colors.AccountDetailsWidget_ForegroundColor);

            accountTypeTextBrush = BrushFactory.CreateSolidBrush(
                colors.AccountDetailsWidget_AccountTypeForegroundColor);

            accountNumberBrush = BrushFactory.CreateSolidBrush(
                colors.AccountDetailsWidget_AccountForegroundColor);

            columnSplitterDarkPen = BrushFactory.CreatePen(
                colors.Window_DarkBorderColor);
            columnSplitterPen = BrushFactory.CreatePen(
                colors.Window_ActiveBorderColor);

            selectedItemRowForegroundBrush = BrushFactory.CreateSolidBrush(
                colors.AccountDetailsWidget_SelectedItem_DefaultRow_ForegroundColor);

            selectedItemForegroundBrush = BrushFactory.CreateSolidBrush(
                colors.AccountDetailsWidget_SelectedItem_SelectedRow_ForegroundColor);

            positiveValueBrush = BrushFactory.CreateSolidBrush(colors.TableValueUpForeColor);
            negativeValueBrush = BrushFactory.CreateSolidBrush(colors.TableValueDownForeColor);

            // These two brushes are recolored in place, since they are readonly, and carry the
            // same up and down colors as the grid brushes.
            hoverBrush.Color = colors.TableValueUpForeColor;
            unhoverBrush.Color = colors.TableValueDownForeColor;

            refreshButtonImage = theme.GetBitmap("a_header.account_details_widget_account.png", false);
            refreshWhiteButtonImage = theme.GetBitmap("a_header.account_details_widget_account_linked.png", false);
            hoverInactiveButtonImage = theme.GetBitmap("a_header.account_details_widget_account_linked_inactive_hover.png", false);
            activeButtonImage = theme.GetBitmap("a_header.account_details_widget_account_linked_active_hover.png", false);
            dropdownArrowImage = theme.GetBitmap("a_header.account_details_widget_arrow.png", false);
            widgetSplitterImage = theme.GetBitmap("a_header.account_details_widget_separator.png", false);
            dragDropDefaultImage = theme.GetBitmap("a_header.account_details_widget_drag_drop_default.png", false);
            dragDropHoverImage = theme.GetBitmap("a_header.account_details_widget_drag_drop_hover.png", false);

            customDragDropToolTip?.ThemeChanged();

            toolTipForm?.ThemeChanged();

            toolTipWindow?.ThemeChanged();

            if (DropDownMenu != null && DropDownMenu.Visible)
            {
                DropDownMenu.Refresh();
            }
        }

        /// <summary>
        /// Fonts and the title are set before ResizeWidget, because the layout is measured with
        /// them; the slots and the panel are relocalized and the menu labels refreshed.
        /// </summary>
        public void Localize()
        {
            Font = Session.AppStyle.GetInstance().GetFonts().GetDefaultFont();
            accountButtonDescriptionFont = Session.AppStyle.GetInstance().GetFonts().GetMediumFont();

            nameWidgetItemText = Globals.Strings.GetString("accountDetailsWidget.DropdownButton").ToUpperInvariant();

            toolTipForm?.Localize();

            leftWidgetItem?.Localize();
            centerWidgetItem?.Localize();
            rightWidgetItem?.Localize();

            notAvailableString = Globals.Strings.GetString("general.N_A");

            ResizeWidget();
            FillAccountDropdownToolStrip();

            Invalidate();
        }
        #endregion

        #region IWindowState

        /// <summary>
        /// The refresh-button command sets the hover to the account label, which opens the details
        /// popup after the usual delay.
        /// </summary>
        public void ProcessCommand(ChangeStateCommand command, params object[] parameters)
        {
            if (command == ChangeStateCommand.RefreshButton)
            {
                Hovered = HoverArea.AccountLabel;
            }
        }

        /// <summary>
        /// Accepts any string Enum.TryParse can turn into a ChangeStateCommand; other strings are
        /// ignored.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters)
        {
            if (Enum.TryParse(command, out ChangeStateCommand changeStateCommand))
            {
                ProcessCommand(changeStateCommand, parameters);
            }
        }
        #endregion

        #region Clear resources

        /// <summary>
        /// Unsubscribes the two application events added in the constructor before disposing
        /// components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MainWindow.Events.AccountsChanged -= OnAccountsChanged;
                MainWindow.Events.TotalsRecalculationRequested -= ToolTipFormOnTickTimer;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
        #endregion

        #region Nested types

        /// <summary>
        /// Hover targets: three value slots, the dropdown button, the link icon and the compact
        /// label, plus three drop targets used only while dragging.
        /// </summary>
        private enum HoverArea
        {
            None,
            LeftItem,
            CenterItem,
            RightItem,
            AccountsDropDown,
            LinkButton,
            AccountLabel,
            LeftDropTarget,
            CenterDropTarget,
            RightDropTarget
        }

        /// <summary>
        /// A slot's display data, built from a balance item's keys; its texts start as empty
        /// strings and are replaced only for non-empty keys, so DescriptionText is never null when
        /// measured or drawn.
        /// </summary>
        private class WidgetItem : Globals.ILocalizableScreen
        {
            public WidgetItem(string descriptionKey, string valueId, string tooltipKey)
            {
                DescriptionText = string.Empty;
                TooltipText = string.Empty;
                ValueId = string.Empty;
                DescriptionKey = descriptionKey;
                ValueId = valueId;
                TooltipKey = tooltipKey;
                Localize();
            }

            public string DescriptionKey { get; private set; }

            public string TooltipKey { get; private set; }

            public string DescriptionText { get; private set; }

            public string TooltipText { get; private set; }

            public string ValueId { get; private set; }

            /// <summary>
            /// Reruns the string lookups, so a language change updates the title and tooltip while
            /// the value id stays the same.
            /// </summary>
            public void Localize()
            {
                if (!string.IsNullOrEmpty(DescriptionKey))
                {
                    DescriptionText = Globals.Strings.GetString(DescriptionKey).ToUpperInvariant();
                }
                if (!string.IsNullOrEmpty(TooltipKey))
                {
                    TooltipText = Globals.Strings.GetString(TooltipKey);
                }
            }
        }

        #endregion
    }
}
