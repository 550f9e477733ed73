/*
 * Shows a side panel of preview figures for the order that an order-entry form describes:
 * balances, margins, after-trade funds, fees, today's results and account extra info. SetOrder
 * stores the order inputs and marks them stale. RefreshAsync runs CalculateMarginInfo, which
 * builds the row set with BuildInfoRows and rebinds the grid. After that, the shared GUI timer and
 * the refresh button call RequestMarginUpdate, which recomputes each existing row's text through
 * GetInfoValue without rebuilding the rows. The static helpers take all state as parameters and
 * hand back the margin extra info, last initial margin and group-title currencies through ref
 * arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Linq;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Comissions;
using AppSettings;
using Calendar;
using Localization;
using NetTrader;
using Panels;
using QuickTables;

namespace OrderEntry
{
    public class MarginInfoControl : UserControl, ILocalizable, IThemeChangeable
    {
        #region private fields

        /// <summary>
        /// Disposed in Dispose only when it is non-null.
        /// </summary>
        private IContainer components = null;
        private AdvancedPanel borderedPanel;
        private QuickTable2 helpGrid;
        private TimerRefreshControl refreshButton;
        /// <summary>
        /// Counts GUI timer ticks. RequestMarginUpdate resets it to zero, so the 10-tick and
        /// 300-tick checks in MarginsTimer_Tick count from the last recompute.
        /// </summary>
        private int tickCounter;

        //current variables for Instrument information
        private List<QuickTableItem> DataGridItems;

        /// <summary>
        /// Backing value for IsVisible. ResizeForParent reads it rather than Visible.
        /// </summary>
        private bool isVisible;

        /// <summary>
        /// The order inputs from here to AdvancedOrderTypeParameters are written by SetOrder and
        /// read on the UI thread by CalculateMarginInfo, RequestMarginUpdate and the paint hook.
        /// AssetBalance and FeeAssetBalance may be null; formatting then falls back to the account.
        /// </summary>
        private Account Account;
        private AssetBalance AssetBalance;
        private AssetBalance FeeAssetBalance;
        private Instrument2 Instrument;
        private IOrderProcessor orderProcessor;
        private bool BuySideChecked;
        private decimal? PriceValue;
        private decimal? StopPriceValue;
        private decimal Amount;
        private ArrayList AdvancedOrderTypeParameters;
        private SessionSettings sessionSettings;
        private ProductType productType;
        /// <summary>
        /// Set by SetOrder or NeedsRefresh, and cleared only at the end of a completed
        /// RequestMarginUpdate. While it stays true, every tenth timer tick tries a recompute.
        /// </summary>
        private bool IsNeedRefreshMargin;

        //calculated values
        private Dictionary<string, IAdditionalInfo> AdditionalMaginInfo;
        /// <summary>
        /// Initial margin from the last "Init. margin" evaluation. The paint hook uses it as one of
        /// the candidates for the full bar width.
        /// </summary>
        private double LastMarginInit;

        /// <summary>
        /// Suffix added to the risk group title. BuildInfoRows rebuilds it on each row build.
        /// </summary>
        private string currencyForFormatGroup;
        /// <summary>
        /// Suffix added to the fee group title. CalculateMarginInfo sets it first, and the
        /// commission row lookup in BuildInfoRows may then overwrite it through ref.
        /// </summary>
        private string feeCurrencyForFormatGroup;

        /// <summary>
        /// One brush object reused for the bar fills. ThemeChanged copies the palette's
        /// TableValueBlueBackColorBrush colour into it, so it holds Color.Empty until the
        /// constructor calls ThemeChanged.
        /// </summary>
        private SolidBrush greenBackColor = new SolidBrush(Color.Empty);

        #endregion

        /// <summary>
        /// The setter assigns the same value to both isVisible and Visible in one chained
        /// assignment.
        /// </summary>
        public bool IsVisible
        {
            set
            {
                isVisible =
                this.Visible = value;
            }
            get
            {
                return isVisible;
            }
        }
        /// <summary>
        /// Passed through unchanged to DataCache.GetMargin on each margin row.
        /// </summary>
        private Action ProcessMarginCallback;

        /// <summary>
        /// Setting this to true makes the next tenth timer tick recompute the values of the
        /// existing rows.
        /// </summary>
        public bool NeedsRefresh
        {
            get { return IsNeedRefreshMargin; }
            set
            {
                IsNeedRefreshMargin = value;
            }
        }

        /// <summary>
        /// Builds the grid and a bottom strip holding the refresh button, then subscribes to the
        /// main form's GUI tick. It applies the theme and localization and finally hides the
        /// control. No rows exist until RefreshAsync is called.
        /// </summary>
        public MarginInfoControl(SessionSettings settings, IOrderProcessor orderProcessor, Action processMarginCallback)
        {
            InitComponent();

            sessionSettings = settings;
            this.orderProcessor = orderProcessor;
            ProcessMarginCallback = processMarginCallback;

            Width = 220;
            Dock = DockStyle.Right;
            borderedPanel.Padding = new Padding(0, 5, 5, 0);
            borderedPanel.TabStop = false;

            // Created after InitComponent because it is added into borderedPanel, which
            // InitComponent creates.
            helpGrid = new QuickTable2();
            helpGrid.InitializeColumns(new QuickTableItem(null, null, null, -1, null, null), null);

            helpGrid.UseGrouping = true;
            helpGrid.showRowHeader = true;
            helpGrid.SelectionType = QuickTables.SelectionMode.None;
            helpGrid.HeaderVisible = false;
            helpGrid.AllowTotal = false;
            helpGrid.ColumnAutoHide = false;
            helpGrid.ColumnAutoSize = false;
            helpGrid.AllowColumnReorder = false;
            helpGrid.AutoSortOnSortSymbolClick = true;
            helpGrid.AllowColumnResize = false;
            helpGrid.FillAvailableSpace = true;
            helpGrid.ShowGroupRows = true;
            helpGrid.GroupMode = GridGroupMode.ByGroup;
            helpGrid.SecondarySortColumnIndex = 2;
            helpGrid.SortedColumnIndex = 3;
            helpGrid.Dock = DockStyle.Fill;
            helpGrid.ColumnHeadersBackings = false;
            helpGrid.TabStop = false;
            // Group row titles come from helpGrid_ProtectedGroupRowClicked, which appends the
            // current currency suffixes to the localized group name.
            helpGrid.GroupFormatting += new QuickTable2.GroupFormatHandler(helpGrid_ProtectedGroupRowClicked);
            // Custom painting of value cells: proportional bars, red warnings and sign colouring,
            // done in helpGrid_BeforeProtectedPaintCell.
            helpGrid.beforeProtectedPaintCell += new QuickTable2.GridPaintHandler(helpGrid_BeforeProtectedPaintCell);
            helpGrid.ImageMarginAndClickableColumn = true;
            helpGrid.tableColumns[0].ALIGNMENT_VALUE = DataGridViewContentAlignment.MiddleLeft;
            helpGrid.tableColumns[0].ALIGNMENT_HEADER_VALUE = DataGridViewContentAlignment.MiddleLeft;
            helpGrid.tableColumns[1].ALIGNMENT_VALUE = DataGridViewContentAlignment.MiddleLeft;
            helpGrid.tableColumns[1].ALIGNMENT_HEADER_VALUE = DataGridViewContentAlignment.MiddleLeft;
            helpGrid.AllowContextMenu = false;
            helpGrid.RowHeadersHeight = 23;
            borderedPanel.Controls.Add(helpGrid);

            Panel panel = new Panel();
            panel.Height = 25;
            panel.BackColor = Color.Transparent;
            panel.Dock = DockStyle.Bottom;
            panel.Padding = new Padding(0, 3, 0, 3);
            borderedPanel.Controls.Add(panel);

            // MarginsTimer_Tick sets Progress to tickCounter / 10, which reaches 30 when
            // tickCounter hits 300, the forced recompute point.
            refreshButton = new TimerRefreshControl(30f, 1f);
            refreshButton.BackColor = Color.Transparent;
            refreshButton.Size = new Size(19, 19);
            refreshButton.Dock = DockStyle.Right;
            // A click recomputes at once through RequestMarginUpdate and so also restarts the tick
            // count.
            refreshButton.Click += RefreshTick;
            refreshButton.TabStop = false;
            panel.Controls.Add(refreshButton);

            tickCounter = 0;

            currencyForFormatGroup = string.Empty;

            feeCurrencyForFormatGroup = string.Empty;

            LastMarginInit = 0;
            // A subscription on the main form singleton. Dispose removes it; otherwise the form
            // would keep calling into a disposed control.
            MainForm.Instance.GuiTimerTick1Elapsed += new ActionCallback(MarginsTimer_Tick);

            ThemeChanged();
            Localize();
            // The control starts hidden. RequestMarginUpdate does nothing while it is not visible,
            // and ResizeForParent returns 0.
            IsVisible = false;
        }

        /// <summary>
        /// Only stores the inputs and flags a refresh; no calculation happens here. The flag makes
        /// the next tenth tick recompute values for the current rows. A change in which rows apply,
        /// such as a new account or instrument type, needs RefreshAsync.
        /// </summary>
        public void SetOrder(
            Account acc,
            AssetBalance assBal,
            AssetBalance feeAssBal,
            Instrument2 instr,
            bool buySide,
            decimal? price,
            decimal? stopPrice,
            decimal amount,
            ArrayList advancedOrderTypeParameters,
            ProductType productType)
        {
            Account = acc;
            AssetBalance = assBal;
            FeeAssetBalance = feeAssBal;
            Instrument = instr;
            BuySideChecked = buySide;
            PriceValue = price;
            StopPriceValue = stopPrice;
            Amount = amount;
            this.productType = productType;
            IsNeedRefreshMargin = true;
            AdvancedOrderTypeParameters = advancedOrderTypeParameters;
        }

        /// <summary>
        /// Returns at once. The work is only queued, so the grid is not rebuilt when this call
        /// returns.
        /// </summary>
        public void RefreshAsync()
        {
            ThreadPoolHelper.AddWorkItem(new WaitCallback(CalculateMarginInfo));
        }

        /// <summary>
        /// This is queued on a thread-pool thread through RefreshAsync and then moved to the UI
        /// thread, where it reads the order fields and works the grid.
        /// </summary>
        private void CalculateMarginInfo(object obj)
        {
            // Checked before the thread hop so that neither the thread-pool call nor the reposted
            // call touches a missing grid.
            if (helpGrid == null)
                return;

            if (InvokeRequired)
            {
                // Reposts the same method with the same argument. The second run sees
                // InvokeRequired as false and does the work.
                BeginInvoke(new WaitCallback(CalculateMarginInfo), obj);
                return;
            }

            // Worked out before BuildInfoRows, which may replace it again through the ref argument
            // when it asks for the fee group rows.
            feeCurrencyForFormatGroup = CommissionPlan.GetTargetCurrency(Account, Instrument, orderProcessor.GetTabCode() == 10000);

            // Replaces DataGridItems with a new list. If Instrument is null, BuildInfoRows returns
            // at once and the previous list stays.
            BuildInfoRows(
                Instrument,
                Account,
                AssetBalance,
                FeeAssetBalance,
                orderProcessor,
                BuySideChecked,
                Amount,
                PriceValue,
                StopPriceValue,
                sessionSettings,
                ProcessMarginCallback,
                AdvancedOrderTypeParameters,
                ref AdditionalMaginInfo,
                ref LastMarginInit,
                ref currencyForFormatGroup,
                ref feeCurrencyForFormatGroup,
                ref DataGridItems,
                productType);

            helpGrid.OnRowCountChanged();

            // The rebind flag is raised before clearing. It is lowered only inside the block
            // below, so with no account or no rows the grid stays empty and the flag stays set.
            helpGrid.MarginDataGridItemReBind = true;
            helpGrid.ClearItems();

            if (Account != null && DataGridItems != null)
            {
                // Rows whose key the localizer hides are not bound, but they stay in
                // DataGridItems, so RequestMarginUpdate still computes them.
                for (int i = 0; i < DataGridItems.Count; i++)
                    if (!Localizer.IsHidden(DataGridItems[i].RowKey))
                        helpGrid.AddItemToBind(DataGridItems[i]);

                // The sort columns are set again after binding so the new rows are ordered like
                // the initial setup.
                helpGrid.SortedColumnIndex = 3;
                helpGrid.SecondarySortColumnIndex = 2;
                helpGrid.ApplyFilter(null);
                helpGrid.MarginDataGridItemReBind = false;
            }

        }

        /// <summary>
        /// Builds the ordered rows in three groups and then computes each row's text. Group 1 is
        /// the risk rows and group 2 the commission rows; both are numbered by one running
        /// sortIndex. Group 3 is account extra info, which carries its own sort index and group.
        /// For example, a non-instant-delivery instrument that allows short positions gives 11 risk
        /// rows (indices 0–10), so the fee rows start at 11. Returns without touching any ref
        /// argument when Instrument is null.
        /// </summary>
        public static void BuildInfoRows(
            Instrument2 Instrument,
            Account Account,
            AssetBalance AssetBalance,
            AssetBalance FeeAssetBalance,
            IOrderProcessor orderProcessor,
            bool BuySideChecked,
            decimal Amount,
            decimal? PriceValue,
            decimal? StopPriceValue,
            SessionSettings sessionSettings,
            Action ProcessMarginCallback,
            ArrayList AdvancedOrderTypeParameters,
            ref Dictionary<string, IAdditionalInfo> AdditionalMaginInfo,
            ref double LastMarginInit,
            ref string currencyForFormatGroup,
            ref string feeCurrencyForFormatGroup,
            ref List<QuickTableItem> marginInfoItems,
            ProductType productType = default(ProductType))
        {
            if (Instrument == null)
                return;
            // Switches group 1 between the margin rows and the pay/receive rows.
            bool isInstantDeliveryInstr = Instrument.TradingBalance == 254;
            // For an asset "USD" this gives " USD". With no asset balance and base currency "EUR"
            // it gives "  - EUR", and with neither it gives a single space.
            currencyForFormatGroup = " " + (AssetBalance != null ? AssetBalance.Asset.Name : Account != null ? " - " + Account.BaseCurrency : "");
            var bidQuote = Instrument.Level1.getBid(Account);
            var askQuote = Instrument.Level1.getAsk(Account);
            decimal bidQuoteDec = (decimal)Utils.GetNan0(bidQuote, 0);
            decimal askQuoteDec = (decimal)Utils.GetNan0(askQuote, 0);
            // The preview price is computed once here and passed to every GetInfoValue call for
            // this build.
            double previewprrrice = (double)Utils.CalculatedMarketOrderUsed(null, orderProcessor.GetPriceBase(), BuySideChecked, bidQuoteDec, askQuoteDec, PriceValue ?? 0, StopPriceValue ?? 0, null, null);
            // Makes an empty List of an anonymous type. Later Adds with the same property names,
            // types and order compile against it.
            var ComissionGroup = Enumerable.Empty<object>()
                .Select(par => new { RowKey = string.Empty, GroupKey = string.Empty, SortIndex = 0, RowId = string.Empty })
                .ToList();
            List<string> marginKeys = new List<string>();
            int sortIndex = 0;
            //1 group
            if (!(Instrument is IPortfolio) && !Localizer.IsHidden("OrderEntry.InfoBlock.1.RiskGroup"))
            {
                marginKeys.Add("OrderEntry.InfoBlock.Balance");
                marginKeys.Add("OrderEntry.InfoBlock.Availible funds");
                marginKeys.Add("OrderEntry.InfoBlock.Margin availible");
                if (!isInstantDeliveryInstr)
                {
                    marginKeys.Add("OrderEntry.InfoBlock.Init. margin");
                    marginKeys.Add("OrderEntry.InfoBlock.Maint. margin");
                    marginKeys.Add("OrderEntry.InfoBlock.WarningMargin");
                    marginKeys.Add("OrderEntry.InfoBlock.Impact on portfolio");
                }
                if (isInstantDeliveryInstr)
                {
                    // This line runs only for instant-delivery instruments. A null Account counts
                    // as no commission item, as the group 2 and group 3 steps also check for null.
                    bool isComission = Account != null && !Account.CommissionPlan.GetCommissionItem(Instrument).IsEmpty;
                    // Tab code 10001 selects the receive rows and any other code the pay rows. The
                    // net row is added only when the account has a non-empty commission item for
                    // the instrument, and it comes before the gross row.
                    if (orderProcessor.GetTabCode() == 10001)
                    {
                        if (isComission)
                            marginKeys.Add("OrderEntry.InfoBlock.Net receive");
                        marginKeys.Add("OrderEntry.InfoBlock.Gross receive");
                    }
                    else
                    {
                        if (isComission)
                            marginKeys.Add("OrderEntry.InfoBlock.Net pay");
                        marginKeys.Add("OrderEntry.InfoBlock.Gross pay");
                    }
                }
                marginKeys.Add("OrderEntry.InfoBlock.After trade funds");
                marginKeys.Add("OrderEntry.InfoBlock.BlockedForStocksNew");
                if (!isInstantDeliveryInstr)
                {
                    marginKeys.Add("OrderEntry.InfoBlock.Spread in loss");
                    marginKeys.Add("OrderEntry.InfoBlock.Tick cost * Qty.");
                }
                // The short-positions row appears only when short positions are not allowed, and
                // it is the last risk row.
                if (!InstrumentDetailsPanel.IsShortPositionsAllowed(Instrument))
                    marginKeys.Add("InstrumentDetailsPanel.AllowShortPositions");
                // The post-increment gives each row the next index, so the order of the Add calls
                // above is the display order.
                foreach (string rowKey in marginKeys)
                    ComissionGroup.Add(new { RowKey = rowKey, GroupKey = "OrderEntry.InfoBlock.1.RiskGroup", SortIndex = sortIndex++, RowId = rowKey });
            }

            //2 group
            if (Account != null)
            {
                string orderComissionCurrency = CommissionItem.GetCommisionCurrency(Account, Instrument);
                List<string> rowComissionKeys = CommissionPlan.GetGroupRowComissionKeys(Account, Instrument, ref feeCurrencyForFormatGroup, currencyForFormatGroup, orderComissionCurrency, orderProcessor.GetTabCode() == 10000);
                // A null or empty key list adds nothing and leaves sortIndex unchanged.
                if (rowComissionKeys != null && rowComissionKeys.Count > 0)
                {
                    foreach (string rowKey in rowComissionKeys)
                        ComissionGroup.Add(new { RowKey = rowKey, GroupKey = "OrderEntry.InfoBlock.2.FeeGroup", SortIndex = sortIndex++, RowId = rowKey });
                }
            }

            //3 group params from Tradigbalance AccountAdditionalInfo
            if (Account != null)
                foreach (IAdditionalInfo ibli in Account.AccountAdditionalInfo.Values)
                    if (ibli.Group == AdditionalInfoType.HideRow || ibli.Group == AdditionalInfoType.ShowRow)
                        if (((AdditionalInfoItem)ibli).Visible)
                            ComissionGroup.Add(new
                            {
                                RowKey = ((AdditionalInfoItem)ibli).NameKey,
                                GroupKey = ((AdditionalInfoItem)ibli).GroupInfo,
                                SortIndex = ((AdditionalInfoItem)ibli).SortIndex,
                                RowId = ((AdditionalInfoItem)ibli).APIKey
                            });

            //4 row
            List<QuickTableItem> items = new List<QuickTableItem>();
            // Rows are computed in list order, and GetInfoValue replaces AdditionalMaginInfo on
            // each margin row. Rows after the margin rows therefore see the fresh margin extra
            // info, while rows before them see the dictionary from the previous build. A null
            // value means there was no account, no instrument or no last quote.
            foreach (var item in ComissionGroup)
            {
                string rowValue = GetInfoValue(
                    item.RowKey, previewprrrice, Instrument,   Account,  AssetBalance,  FeeAssetBalance,  orderProcessor,  BuySideChecked,  Amount,  PriceValue,  StopPriceValue,  sessionSettings,  ProcessMarginCallback,  AdvancedOrderTypeParameters,
                    ref AdditionalMaginInfo,
                    ref LastMarginInit,productType);
                // RequestMarginUpdate later uses each row's ItemId as the key passed to
                // GetInfoValue.
                items.Add(new QuickTableItem(item.RowKey, rowValue, item.GroupKey, item.SortIndex, sessionSettings, item.RowId));
            }
            // The ref target is replaced only after every row is built. An exception in any
            // GetInfoValue call leaves the caller's previous list in place.
            marginInfoItems = items;
        }

        /// <summary>
        /// Recomputes the text of the current rows without changing which rows exist. The tick
        /// count is reset even on the early return, so a skipped attempt still restarts the
        /// 300-tick cycle. The early return leaves IsNeedRefreshMargin set, so a hidden control
        /// retries every tenth tick.
        /// </summary>
        private void RequestMarginUpdate()
        {
            tickCounter = 0;
            if (helpGrid == null || Visible == false ||
                helpGrid.Items.Count == 0 || Instrument == null)
                return; //if hiden then no calculate

            helpGrid.MarginDataGridItemReBind = true;

            // -1 stands for a missing quote. Unlike BuildInfoRows, which reads Level1 bid and ask,
            // these come from the last quote's spread prices.
            decimal bidQuote = -1;
            decimal askQuote = -1;
            if (Instrument.LastQuote != null)
            {
                double rowBidQuote = Instrument.LastQuote.BidSpread(Account, Instrument);

                double rowAskQuote = Instrument.LastQuote.AskSpread(Account, Instrument);

                bidQuote = (decimal)Utils.GetNan0(rowBidQuote, -1);

                askQuote = (decimal)Utils.GetNan0(rowAskQuote, -1);
            }
            double previewPrice = (double)Utils.CalculatedMarketOrderUsed(null, orderProcessor.GetPriceBase(), BuySideChecked, bidQuote, askQuote, PriceValue ?? 0, StopPriceValue ?? 0, null, null);

            // An exception in one row shows "---" for that row only, and the other rows are still
            // computed.
            foreach (QuickTableItem item in DataGridItems)
            {
                try
                {
                    item.RowValue = GetInfoValue(
                        item.ItemId,
                        previewPrice == -1 ? double.NaN : previewPrice,
                        Instrument, Account, AssetBalance, FeeAssetBalance, orderProcessor, BuySideChecked, Amount, PriceValue, StopPriceValue, sessionSettings, ProcessMarginCallback, AdvancedOrderTypeParameters, ref AdditionalMaginInfo, ref LastMarginInit, productType);
                }
                catch
                {
                    item.RowValue = "---";
                }
            }
            helpGrid.MarginDataGridItemReBind = false;
            // Repaints all rows after the rebind flag is lowered. The refresh flag is cleared only
            // after a full pass.
            helpGrid.RebindAll(true);
            IsNeedRefreshMargin = false;
        }

        private void RefreshTick(object sender, EventArgs e)
        {
            RequestMarginUpdate();
        }

        /// <summary>
        /// Every tenth tick advances the button progress. It then recomputes if SetOrder flagged a
        /// change or if the count hit a multiple of 300. Example: count 10 gives Progress 1; count
        /// 300 gives Progress 30 and a forced recompute, which resets the count to 0. A click at
        /// count 50 also resets it, so the next forced recompute comes 300 ticks after that.
        /// </summary>
        private void MarginsTimer_Tick()
        {
            tickCounter++;
            if (tickCounter % 10 == 0)
            {
                refreshButton.Progress = tickCounter / 10;

                if (IsNeedRefreshMargin || tickCounter % 300 == 0)
                    RequestMarginUpdate();
            }

        }

        #region This control specific functionality

        /// <summary>
        /// Supplies the group row text from the current currency suffixes.
        /// </summary>
        string helpGrid_ProtectedGroupRowClicked(string groupValue)
        {
            return BuildGroupTitle(groupValue, currencyForFormatGroup, feeCurrencyForFormatGroup);
        }

        /// <summary>
        /// Paints value cells before the grid does. With an asset balance, the listed rows in
        /// column 1 get a bar scaled to the largest of available margin, balance and last initial
        /// margin. Example: available margin 800, balance 1000, initial margin 200, shown value 500
        /// and a cell 103 px wide give 500 / 1000 × 100 = 50 px. Setting preventDefaultDisplay
        /// stops the grid drawing the text again.
        /// </summary>
        void helpGrid_BeforeProtectedPaintCell(Graphics gr, CellPaintEventArgs ev)
        {
            try
            {
                if (AssetBalance != null && ev.Column == 1)
                {
                    if ((ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Balance" ||
                   (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Availible funds" ||
                   (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Margin availible" ||
                    (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.WarningMargin" ||
                     (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Init. margin" ||
                    (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Maint. margin" ||
                   (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Impact on portfolio" ||
                   (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.After trade funds" )
                    {
                        double max = AssetBalance.AvailableMargin;
                        double showedavailiblefunds = Math.Max(Math.Max(max, AssetBalance.Balance), LastMarginInit);
                        // Text that does not parse to a number, or a zero scale, leaves the cell
                        // to default painting. The zero check also keeps the width division from
                        // dividing by zero.
                        double value = Utils.GetNan(ev.cell.displayedText);
                        if (Double.IsNaN(value))
                            return;
                        if (showedavailiblefunds == 0)
                            return;
                        Brush brush = greenBackColor;
                        // Margin and impact rows turn red only when the value is above the
                        // available margin and NoHaveMarginCanTrade returns false. The else binds
                        // to the inner if; when the value is not above the margin, the brush set
                        // just above is kept.
                        if ((ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Init. margin" ||
                   (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Maint. margin" ||
                   (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Impact on portfolio")
                        {
                            // Quotes default to 0 when there is no last quote, but to -1 when a
                            // spread price is NaN.
                            decimal bidQuoteDec = 0;
                            decimal askQuoteDec = 0;
                            if (Instrument.LastQuote != null)
                            {
                                double rowBidQuote = Instrument.LastQuote.BidSpread(Account, Instrument);

                                double rowAskQuote = Instrument.LastQuote.AskSpread(Account, Instrument);
                                bidQuoteDec = (decimal)Utils.GetNan0(rowBidQuote, -1);
                                askQuoteDec = (decimal)Utils.GetNan0(rowAskQuote, -1);
                            }
                            double previewprrrice = (double)Utils.CalculatedMarketOrderUsed(null, orderProcessor.GetPriceBase(), BuySideChecked, bidQuoteDec, askQuoteDec, PriceValue ?? 0, StopPriceValue ?? 0, null, null);
                            if (value > max)
                                if (!AssetBalance.NoHaveMarginCanTrade(Account, Instrument, (double)Amount, orderProcessor.GetTabCode(), orderProcessor.GetPriceBase(), previewprrrice, StopPriceValue != null ? (double?)StopPriceValue : null, productType))
                            {
                                brush = ThemeManager.Current2().ThemePalette.TableValueRedBackColorBrush;
                            }
                            else
                                brush = greenBackColor;
                        }
                        // Negative after-trade funds are drawn red with a bar sized from the
                        // absolute value. For example, -250 draws like 250.
                        if ((ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.After trade funds" && value < 0)
                        {
                            brush = ThemeManager.Current2().ThemePalette.TableValueRedBackColorBrush;
                            value = Math.Abs(value);
                        }
                        int part = Convert.ToInt32(value / showedavailiblefunds * (ev.cell.displayedRectangle.Width - 3));
                        gr.FillRectangle(brush, ev.cell.displayedRectangle.X, ev.cell.displayedRectangle.Y + 2, part, ev.cell.displayedRectangle.Height - 4);
                        // The text is drawn after the fill so it stays readable on top of the bar.
                        gr.DrawString(ev.cell.displayedText, ev.cellStyleFont, ev.cellStyleForeBrush, ev.cell.displayedRectangle, ev.cellStringFormat);
                        ev.preventDefaultDisplay = true;
                    }
                    else if ((ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Spread in loss" || (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Availible funds" ||
                        (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Gross" || (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Net" ||
                        (ev.Item as QuickTableItem).RowKey == "OrderEntry.InfoBlock.Fee")
                    {
                        Brush color = null;
                        // A leading "-" gets the down colour. Text starting with "0" that parses
                        // to zero, such as "0.00", keeps the normal colour. Anything else, such as
                        // "0.5" or "12", gets the up colour.
                        if (ev.cell.displayedText.StartsWith("-"))
                        {
                            color = ThemeManager.Current2().ThemePalette.TableValueDownForeColorBrush;
                        }
                        else if (ev.cell.displayedText.StartsWith("0") && Utils.GetNan(ev.cell.displayedText) == 0)
                            color = ev.cellStyleForeBrush;
                        else
                        {
                            color = ThemeManager.Current2().ThemePalette.TableValueUpForeColorBrush;
                        }

                        gr.DrawString(ev.cell.displayedText, ev.cellStyleFont, color, ev.cell.displayedRectangle, ev.cellStringFormat);
                        ev.preventDefaultDisplay = true;
                    }
                }
                // Runs for every cell and column, with or without an asset balance. Extra-info
                // rows flagged UseColor get a full-width fill behind numeric text.
                if (Account != null)
                {
                    // request the item to decide on colouring the additional parameter
                    IAdditionalInfo item = null;
                    Account.AccountAdditionalInfo.TryGetValue((ev.Item as QuickTableItem).RowKey, out item);
                    if (item != null && ((AdditionalInfoItem)item).UseColor)
                    {
                        Brush color = greenBackColor;
                        if (Double.IsNaN(Utils.GetNan(ev.cell.displayedText)))
                            return;
                        gr.FillRectangle(color, ev.cell.displayedRectangle.X, ev.cell.displayedRectangle.Y + 2, ev.cell.displayedRectangle.Width, ev.cell.displayedRectangle.Height - 4);
                        gr.DrawString(ev.cell.displayedText, ev.cellStyleFont, ev.cellStyleForeBrush, ev.cell.displayedRectangle, ev.cellStringFormat);
                        ev.preventDefaultDisplay = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds a suffix to the localized group name. Example: a risk group name "Risk" with " USD"
        /// gives "Risk USD". The fee currency is left off when the localizer contains the
        /// HideFeeCurrency key. Other groups get no suffix.
        /// </summary>
        public static string BuildGroupTitle(string groupValue, string currencyForFormatGroup, string feeCurrencyForFormatGroup)
        {
            string result = Localizer.GetString(groupValue);
            switch (groupValue)
            {
                case "OrderEntry.InfoBlock.1.RiskGroup":
                    result += currencyForFormatGroup;
                    break;
                case "OrderEntry.InfoBlock.2.FeeGroup":
                    if (!Localizer.ContainsKey("OrderEntry.InfoBlock.2.FeeGroup.HideFeeCurrency"))
                        result += feeCurrencyForFormatGroup;
                    break;
                case "OrderEntry.InfoBlock.3.TodayResultsGroup":
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Turns a row key into display text by trying, in order, the fixed order rows, the
        /// commission plan lookups, today's results and then the two extra-info dictionaries. It
        /// returns "---" when nothing matches. Returns null, with no ref argument changed, when the
        /// account, instrument or last quote is missing. Values are formatted by the asset balance
        /// when there is one, otherwise by the account.
        /// </summary>
        public static string GetInfoValue(
            string key,
            double prrrice,
            Instrument2 Instrument,
            Account Account,
            AssetBalance AssetBalance,
            AssetBalance FeeAssetBalance,
            IOrderProcessor orderProcessor,
            bool BuySideChecked,
            decimal Amount,
            decimal? PriceValue,
            decimal? StopPriceValue,
            SessionSettings sessionSettings,
            Action ProcessMarginCallback,
            ArrayList AdvancedOrderTypeParameters,
            ref Dictionary<string, IAdditionalInfo> AdditionalMaginInfo,
            ref double LastMarginInit,
            ProductType productType
            )
        {

            var acc = Account;
            var instr = Instrument;
            if (acc == null || instr == null || instr.GetLastQuote(default(QuoteValid)) == null)
                return null;

            #region preresave params

            // Balance, funds, margin-available and blocked rows exist only per asset, so they show
            // "---" without an asset balance.
            if (key == "OrderEntry.InfoBlock.Balance")
            {
                if (AssetBalance == null)
                    return "---";
                return AssetBalance.formatTruncatePrice(Utils.getParameterValue(RowKey.Balance, acc, AssetBalance, null));
            }
            else if (key == "OrderEntry.InfoBlock.Availible funds")
            {
                if (AssetBalance == null)
                    return "---";
                return AssetBalance.formatTruncatePrice(Utils.getParameterValue(RowKey.AvailibleFunds, acc, AssetBalance, null));
            }
            else if (key == "OrderEntry.InfoBlock.Margin availible")
            {
                if (AssetBalance == null)
                    return "---";
                return AssetBalance.formatTruncatePrice(Utils.getParameterValue(RowKey.MarginAvailible, acc, AssetBalance, null));
            }
            else if (key == "OrderEntry.InfoBlock.BlockedForStocksNew")
            {

                if (acc == null || AssetBalance == null)
                    return "---";
                return AssetBalance.formatTruncatePrice(Utils.getParameterValue(RowKey.BlockedForStocksNew, acc, AssetBalance, null));
            }
            else if (key == "OrderEntry.InfoBlock.Init. margin" || key == "OrderEntry.InfoBlock.Maint. margin" || key == "OrderEntry.InfoBlock.WarningMargin")
            {
                // For price base 10034 a missing last quote shows "---" instead of a margin.
                if (orderProcessor.GetPriceBase() == 10034)
                    if (Instrument == null || Instrument.LastQuote == null)
                        return "---";
                MarginType type = MarginType.MarginInit;
                switch (key)
                {
                    case "OrderEntry.InfoBlock.Init. margin":
                        type = MarginType.MarginInit;
                        break;
                    case "OrderEntry.InfoBlock.Maint. margin":
                        type = MarginType.MarginMaint;
                        break;
                    case "OrderEntry.InfoBlock.WarningMargin":
                        type = MarginType.WarningMargin;
                        break;
                    default:
                        type = MarginType.MarginInit;
                        break;
                }
                // When amounts are not in units, the amount is divided by the instrument's TU
                // price; for example, 1000 at a TU price of 50 gives 20. A zero TU price makes the
                // decimal division throw, and RequestMarginUpdate shows that row as "---".
                decimal amount = Amount;
                if (!sessionSettings.AmountInUnit())
                    amount = amount / (decimal)acc.DataCache.GetTUPrice(Instrument != null ? Instrument.InstrumentDescription : null);
                // Each margin row passes a new dictionary to GetMargin. After a build, the ref
                // target holds the one from the last margin row evaluated, which the extra-info
                // lookup at the end of this method reads.
                AdditionalMaginInfo = new Dictionary<string, IAdditionalInfo>();
                var margin = acc.DataCache.GetMargin(acc, type, instr,
                    (double)amount, orderProcessor.GetTabCode(), prrrice, ProcessMarginCallback, orderProcessor.GetPriceBase(),
                    StopPriceValue != null ? (double?)StopPriceValue : null,
                    AdditionalMaginInfo,
                    AdvancedOrderTypeParameters,
                    productType
                    );
                // Only the initial margin is kept for the paint hook's bar scale.
                if (type == MarginType.MarginInit)
                    LastMarginInit = margin;
                if (AssetBalance == null)
                    return acc.formatTruncatePrice(margin);

                return AssetBalance.formatTruncatePrice(margin);
            }
            else if (key == "OrderEntry.InfoBlock.Impact on portfolio" || key == "OrderEntry.InfoBlock.After trade funds")
            {
                if (orderProcessor.GetPriceBase() == 10034)
                    if (Instrument == null || Instrument.LastQuote == null)
                        return "---";
                // Impact is after-trade funds minus the current available margin. Example: 1200
                // after trade and 1000 available give 200, shown with a leading "+".
                bool isImpactOnPortfolio = key == "OrderEntry.InfoBlock.Impact on portfolio";
                decimal amount = Amount;
                if (!sessionSettings.AmountInUnit())
                    amount = amount / (decimal)acc.DataCache.GetTUPrice(Instrument != null ? Instrument.InstrumentDescription : null);
                var afterTrade = acc.DataCache.GetAfterTradeFunds(acc, instr, (double)amount, orderProcessor.GetTabCode(), productType, prrrice, null, orderProcessor.GetPriceBase(),
                    StopPriceValue != null ? (double?)StopPriceValue : null);
                if (isImpactOnPortfolio)
                {
                    double res2 = (double)(AssetBalance != null ? ((decimal)afterTrade - (decimal)AssetBalance.AvailableMargin) : ((decimal)afterTrade - (decimal)acc.MarginAvailable));
                    // Shows zero when there is no preview price or when GetAfterTradeFunds returns
                    // -1.
                    string res = prrrice == 0 || afterTrade == -1 ?
                        (AssetBalance != null ? AssetBalance.formatTruncatePrice(0) : acc.formatTruncatePrice(0)) :
                        (AssetBalance != null ? AssetBalance.formatTruncatePrice((double)((decimal)afterTrade - (decimal)AssetBalance.AvailableMargin)) :
                        acc.formatTruncatePrice((double)((decimal)afterTrade - (decimal)acc.MarginAvailable)));

                    if (!res.StartsWith("-") && prrrice != 0 && afterTrade != -1 && res2>0)
                        return "+" + res;
                    return res;
                }
                else
                {
                    // Gets the total fee by calling this method again with the "Total fee" key and
                    // parses the text. If the text does not parse, TryParse leaves totalFee at 0
                    // and nothing is subtracted. Example: 5000 after trade and a fee text of
                    // "12.5" give 4987.5.
                    string afterTradeFundsBuySide = GetInfoValue("OrderEntry.InfoBlock.Total fee", prrrice, Instrument,   Account,  AssetBalance,  FeeAssetBalance,  orderProcessor,  BuySideChecked,  Amount,  PriceValue,  StopPriceValue,  sessionSettings,  ProcessMarginCallback,  AdvancedOrderTypeParameters,
                        ref AdditionalMaginInfo,
                        ref LastMarginInit,productType);
                    double totalFee = 0;
                    double.TryParse(afterTradeFundsBuySide, out totalFee);
                    if (afterTrade != -1)
                    {
                        if (AssetBalance == null)
                            return acc.formatTruncatePrice(afterTrade - totalFee);
                        return AssetBalance.formatTruncatePrice(afterTrade - totalFee);
                    }
                    else
                    {
                        if (AssetBalance == null)
                            return acc.formatTruncatePrice(0);
                        return AssetBalance.formatTruncatePrice(0);
                    }
                }
            }
            else if (key == "OrderEntry.InfoBlock.Spread in loss")
            {
                // Spread loss is the negative spread times the order quantity, lot size, cross
                // rate into the display currency and tick cost multiplier. Example: bid 1.1000,
                // ask 1.1002, quantity 2, lot 100000 and both factors 1 give -0.0002 × 200000 =
                // -40. The quantity comes from the order processor, not from Amount.
                if (instr.LastQuote == null)
                    return "---";

                double rowBidQuote = instr.LastQuote.BidSpread(Account, instr);

                double rowAskQuote = instr.LastQuote.AskSpread(Account, instr);

                if (Double.IsNaN(rowBidQuote) || Double.IsNaN(rowAskQuote))
                    return "---";
                double bidQuote = rowBidQuote;
                double spreadInLoss = -(double)((decimal)rowAskQuote - (decimal)bidQuote) * (orderProcessor.GetQty() * instr.LotSize) * AppContext2.AppContext.CurrentUser().CacheLocal.DCache.Rates.GetCrossPrice(instr.Exp2, AssetBalance != null ? AssetBalance.Asset.Name : acc.BaseCurrency, PriceType.Bid);
                spreadInLoss *= IPosition.getTickCostMultiplier(Instrument);
                if (AssetBalance == null)
                    return acc.formatTruncatePrice(spreadInLoss);

                return AssetBalance.formatTruncatePrice(spreadInLoss);
            }
            else if (key == "OrderEntry.InfoBlock.Tick cost * Qty.")
            {
                // With unit amounts, the amount is multiplied by the lot size. For price base
                // 10076 the price is the larger of the limit and stop prices, with a null stop
                // counted as 0. A null limit price compares false, so the stop price is used.
                // Otherwise the preview price is used.
                double tickcost = (double)Utils.getCurrentTickCost(instr, acc, sessionSettings.AmountInUnit() ? Amount * (decimal)instr.LotSize : Amount,
                    AssetBalance, orderProcessor.GetPriceBase() == 10076 ? (PriceValue > (StopPriceValue ?? 0) ? (double)PriceValue.Value : (double)(StopPriceValue ?? 0)) : prrrice);
                if (AssetBalance == null)
                    return acc.formatTruncatePrice(tickcost);

                return AssetBalance.formatTruncatePrice(tickcost);
            }
            else if (key == "InstrumentDetailsPanel.AllowShortPositions")
            {
                return InstrumentDetailsPanel.GetShortSellingText(instr, productType, sessionSettings);
            }
            #endregion
            #region Fee params common

            // Commission values are formatted by the fee asset balance without its currency, or by
            // the account when there is no fee asset balance.
            Func<double, string> formatPrice = (FeeAssetBalance != null) ?
                new Func<double, string>((f) => FeeAssetBalance.formatTruncatePriceWithOutAssetCurrency(f)) :
                new Func<double, string>((f) => Account.formatTruncatePrice(f));

            var commissionCurrencyName = CommissionItem.GetCommisionCurrency(Account, Instrument);
            // Returns a pair: whether the key was a commission row, and its text. A handled key
            // returns here.
            var result = CommissionPlan.TryGetMarginInfoComission(
                key, commissionCurrencyName, BuySideChecked, Amount, PriceValue ?? 0, StopPriceValue ?? 0, Account, Instrument, orderProcessor,
                AdvancedOrderTypeParameters,
                sessionSettings.AmountInUnit(), formatPrice);

            if (result.Item1)
                return result.Item2;
            string fee = "";
            // A second commission lookup for instant-delivery instruments, using the asset and fee
            // balances.
            if (CommissionPlan.TryGetValueForInstantDeliveryTool(
                key, commissionCurrencyName, BuySideChecked, Amount,
                PriceValue ?? 0, StopPriceValue ?? 0, AssetBalance, FeeAssetBalance, Account, Instrument,
                orderProcessor, sessionSettings.AmountInUnit(), out fee))
                return fee;
            #endregion

            #region Fee params today

            // Today's results come from the asset balance when present, otherwise from the
            // account.
            if (key == "OrderEntry.InfoBlock.Gross")
            {
                if (AssetBalance == null)
                    return acc.formatTruncatePrice((double)acc.TodayGrossPNL);
                return AssetBalance.formatTruncatePrice((double)AssetBalance.TodayGrossPNL);
            }
            else if (key == "OrderEntry.InfoBlock.Net")
            {
                if (AssetBalance == null)
                    return acc.formatTruncatePrice((double)acc.TodayRealizedPNL);
                return AssetBalance.formatTruncatePrice((double)AssetBalance.TodayRealizedPNL);
            }
            else if (key == "OrderEntry.InfoBlock.Fee")
            {
                if (AssetBalance == null)
                    return acc.formatTruncatePrice((double)acc.TodayFees);
                return AssetBalance.formatTruncatePrice((double)AssetBalance.TodayFees);
            }
            else if (key == "OrderEntry.InfoBlock.Trades")
            {
                // A null trade count shows the localized "Calculating" text instead of a number.
                if (AssetBalance == null)
                {
                    if (acc.TodayTrades == null)
                        return Localizer.GetString("general.Calculating");
                    return acc.TodayTrades.ToString();
                }
                if (AssetBalance.TodayTrades == null)
                    return Localizer.GetString("general.Calculating");
                return AssetBalance.TodayTrades.ToString();
            }

            #endregion

            #region Additional info

            // The margin extra info is checked before the account's own extra info, so a key found
            // in both shows the margin value. An empty result counts as not found.
            string res1 = GetAdditionalInfoValue(key, AdditionalMaginInfo, Instrument, Account, AssetBalance);
            if (!string.IsNullOrEmpty(res1))
                return res1;

            string res2 = GetAdditionalInfoValue(key, Account.AccountAdditionalInfo, Instrument, Account, AssetBalance);
            if (!string.IsNullOrEmpty(res2))
                return res2;

            #endregion
            return "---";
        }

        /// <summary>
        /// Formats one extra-info entry, or returns null when the dictionary is null or lacks the
        /// key. A double equal to double.MaxValue or double.MinValue shows "---". SimpleDecimal
        /// doubles use the asset balance or account format. AssetDecimal doubles use the asset
        /// found by AssetID through the instrument's data cache, falling back to the raw text when
        /// the asset is missing. Any other value is shown with ToString.
        /// </summary>
        private static string GetAdditionalInfoValue(string key, Dictionary<string, IAdditionalInfo> AccountAdditionalInfo, Instrument2 Instrument, Account Account, AssetBalance AssetBalance)
        {
            IAdditionalInfo info;
            if (AccountAdditionalInfo != null && AccountAdditionalInfo.TryGetValue(key, out info))
            {
                double result = 0;

                if (((AdditionalInfoItem)info).Value is double)
                {
                    result = (double)((AdditionalInfoItem)info).Value;

                    if (result == double.MaxValue || result == double.MinValue)
                        return "---";
                }

                switch (info.FormatType)
                {
                    case AdditionalIndoItemFormat.SimpleDecimal:
                        if (((AdditionalInfoItem)info).Value is double)
                        {
                            if (AssetBalance == null)
                                return Account.formatTruncatePrice(result);

                            return AssetBalance.formatTruncatePrice(result);
                        }
                        else
                            return ((AdditionalInfoItem)info).Value.ToString();

                    case AdditionalIndoItemFormat.AssetDecimal:
                        if (((AdditionalInfoItem)info).Value is double && Instrument != null && Instrument.DataCache != null && info.AssetID.HasValue)
                        {
                            var asset = Instrument.DataCache.getAsset(info.AssetID.Value);
                            if (asset == null)
                                return ((AdditionalInfoItem)info).Value.ToString();
                            return asset.formatTruncatePrice(result);
                        }
                        else
                            return ((AdditionalInfoItem)info).Value.ToString();
                    default:
                        return ((AdditionalInfoItem)info).Value.ToString();
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Returns the width in use, or 0 when hidden or without a grid. When detached and the
        /// parent is narrower than 525, the control takes the parent width minus 230; otherwise it
        /// takes 220. Example: a parent of 500 gives 270, and 600 gives 220.
        /// </summary>
        public int ResizeForParent(int parentWidth, bool attached)
        {
            if (helpGrid == null ||
                !this.IsVisible)
                return 0;
            if (parentWidth < 525 && !attached)
            {
                this.Width = parentWidth - 230;
            }
            else
            {
                this.Width = 220;
            }
            return this.Width;
        }

        #region IThemable members

        /// <summary>
        /// The palette colour is copied into the existing greenBackColor brush rather than
        /// replacing it, so the paint hook keeps using the same object.
        /// </summary>
        public void ThemeChanged()
        {
            if (helpGrid != null)
            {
                helpGrid.ThemeChanged();
                helpGrid.tableColumns[1].ValueColorBrush = ThemeManager.Current2().ThemePalette.ContentColorBrushAsync;
                helpGrid.BackgroundColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
                greenBackColor.Color = ThemeManager.Current2().ThemePalette.TableValueBlueBackColorBrush.Color;
            }
        }

        #endregion

        #region ILocalizable members

        public void Localize()
        {
            ToolTipHelper.ToolTipService().SetToolTip(refreshButton, Localizer.GetString("panel.newOrderEntry.RefreshMarginReq"), false, false);
        }

        #endregion

        #region Disposable members

        /// <summary>
        /// The GUI tick handler is removed on every Dispose call, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            MainForm.Instance.GuiTimerTick1Elapsed -= new ActionCallback(MarginsTimer_Tick);
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Builds the bordered panel that holds the grid and the button strip. The sizes set here
        /// are replaced by the constructor's width of 220 and right docking.
        /// </summary>
        private void InitComponent()
        {
            borderedPanel = new AdvancedPanel();
            SuspendLayout();
            borderedPanel.Dock = DockStyle.Fill;
            borderedPanel.Location = new Point(0, 0);
            borderedPanel.Name = "borderedPanel";
            borderedPanel.Size = new Size(293, 377);
            borderedPanel.TabIndex = 0;
            Controls.Add(borderedPanel);
            Name = "MarginInfoControl";
            Size = new Size(293, 377);
            ResumeLayout(false);
        }
    }
}
