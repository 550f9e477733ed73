using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using LorbeVik.Abstractions.Instruments;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Settlement;
using LorbeVik.Trading.Brokers.Algorithmic;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.common;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.amConditions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.panels;
using com.TalnoNor.Trading.glcore;
using com.TalnoNor.Trading.resource;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    [Controls2.ScreenName("InstrumentDetailsPanel")]
    public partial class InstrumentDetailsPanel2 : MarketDepth.VerticalApplicationPanel, ILocalizable, Resources.IThemeable, IQuoteListener, IDetailsPanelProvider
    {
        /// <summary>
        /// Builds the same rows the details panel shows for this instrument and account, then
        /// flattens them into field key to display value. Duplicate keys keep the last row's value.
        /// The account must not be null because its default asset balance is read straight away.
        /// </summary>
        public static Dictionary<string, string> CreateDetailsDictionary(Instrument instrument, Account account)
        {
            Core2.SessionSettings sett = Core2.AppContext.AppSession().GetSessionSettings();
            VerticalPanelDataProvider2 VerticalPanelDataProvider = new VerticalPanelDataProvider2(sett);
            VerticalPanelDataProvider.Account = account;
            VerticalPanelDataProvider.AssetBalance = account.assetBalanceDefault;
            VerticalPanelDataProvider.PanelItemSource = GetPanelItems();
            // Starts empty and is passed into BuildPanelItems, so the contract tab gets no
            // dynamic-type items from this path.
            Dictionary<string, VerticalPanelDataProviderItem> dynTypesItem = new Dictionary<string, VerticalPanelDataProviderItem>();
            (Dictionary<string, VerticalPanelDataProviderItem> sessTypesItem, Dictionary<string, VerticalPanelDataProviderItem> mgnTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> fTypesItem, Dictionary<string, VerticalPanelDataProviderItem> tStCTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> rebTypesItem, Dictionary<string, VerticalPanelDataProviderItem> limWornTypesItem) = BuildPanelItemGroups();
            VerticalPanelDataProvider.SessionTabItems = new MarketDepth.SessionTabItemsProvider(ResolveProductTypeKey);
            VerticalPanelDataProvider.MarginTabItems = new MarketDepth.MarginTabItemsProvider(GetInstrumentItems);
            VerticalPanelDataProvider.ContractFaceTabItems = new MarketDepth.ContractFaceTabItemsProvider((VerticalPanelDataProvider2 vdataProvider, Core2.SessionSettings settings) => {
                return BuildPanelItems(vdataProvider, settings, sessTypesItem, mgnTypesItem, fTypesItem, tStCTypesItem, rebTypesItem, dynTypesItem, limWornTypesItem);
            });
            VerticalPanelDataProvider.NotesTabItems = new MarketDepth.NotesTabItemsProvider(ConfigureDataProvider);
            // The instrument is assigned after every tab provider is wired, so LoadItems sees a
            // complete provider when it builds rows.
            VerticalPanelDataProvider.Instrument = instrument;
            VerticalPanelDataProvider.LoadItems(VerticalPanelDataProvider, sett);
            Dictionary<string, string> instrumentFields = new Dictionary<string, string>();
            for (int i = 0; i < VerticalPanelDataProvider.Items.Count; i++)
            {
                MarketDepth.AccountDetailRow item = VerticalPanelDataProvider.Items[i];
                instrumentFields[item.FieldKey] = item.DataValue;
            }

            return instrumentFields;
        }
        /// <summary>
        /// Replaces the single placeholder key in the table list with one serialized row per
        /// pre-trade risk limit. The placeholder is removed even when there are no limits, so an
        /// instrument without limits shows no row for this key.
        /// </summary>
        private static void AddPretradeRiskRows(string key, List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, Core2.SessionSettings sett)
        {
            // The cast fails for any instrument that is not an InstrumentFormatter; the
            // null-conditional only covers a null instrument.
            List<PretradeRiskInfo> pretradeRiskInfos = ((InstrumentFormatter)VerticalPanelDataProvider.Instrument)?.PretradeRiskInfos;
            if (itemsForTable.Contains(key)) { itemsForTable.Remove(key); }
            if (pretradeRiskInfos == null || pretradeRiskInfos.Count == 0) { return; }
            for (int i = 0; i < pretradeRiskInfos.Count; i++)
            {
                PretradeRiskInfo pretradeRiskInfo = pretradeRiskInfos[i];
                var data = new SymbolInfoDataContainer<PretradeRiskInfo>(key, pretradeRiskInfo);
                itemsForTable.Add(data.Serialize());
            }
        }
    }

    [Controls2.ScreenName("MamManagerPanel")]
    public partial class MamManagerPanel : ApplicationPanelBase
    {
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            // One assignment sets both the grid headers and the base toolbar flag, so hiding the
            // toolbar also hides the headers.
            set { ContentPanel.HeadersVisible = base.ShowToolBar = value; }
        }
        public OrderEntry2.MamManagerControl ContentPanel
        {
            get { return managerControl; }
        }

        public MamManagerPanel(Core2.AppContext FApp) : base(Core2.AppContext.AppSession())
        {
            mainApp = FApp;
            AllowDocking = false;
            ShowInMenu = true;
            AllowLinking = false;
            IsResizable = true;
            this.UpdatePanelName();

            // The manager control is created before jbInit and ReInitialize because both go
            // through it.
            this.managerControl = new OrderEntry2.MamManagerControl(this);
            this.managerControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.managerControl);

            this.jbInit();
            this.ReInitialize();
            this.SetSizeLimited(1000, 600);
            this.PositionOnOwner();
            this.HelpTopic = "MamManagerPanel.helpIndex";
        }
        public override void ReInitialize()
        {
            base.ReInitialize();
            // Order entry is shown only when the account has the trading or positions-admin
            // function; with no symbol selector this whole step is skipped.
            if (managerControl.SymbolSelector != null)
            {
                if (Core2.AppContext.AppSession().AccountData.HasFunction("FUNCTION_TRADING") ||
                    Core2.AppContext.AppSession().AccountData.HasFunction("FUNCTION_POSITIONSADMIN"))
                {
                    managerControl.ShowOrderEntry();
                }
                else
                {
                    managerControl.HideOrderEntry();
                }

                managerControl.SymbolSelector.Reinitilize();
            }
        }

        public override void Localize()
        {
            base.Localize();
            if (managerControl != null)
            {
                managerControl.ApplyLocalization();
            }
        }

        public override void jbInit()
        {
            ProcessHotkeysMenu();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.BackColor = Core2.AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
            if (managerControl != null)
            {
                managerControl.ThemeChanged();
            }
        }

        public override string PanelHeader
        {
            get
            {
                return Resources.Localizer.GetString("panel.MamManagerPanel");
            }
        }

        public override void populate()
        {
            base.populate();
            // Account groups reload only once the base populate has reached the Populated state;
            // an earlier call returns without loading.
            if (panelState != FormActivation.PanelState.Populated) { return; }

            if (managerControl != null)
            {
                managerControl.ReloadAccountGroups();
            }
        }

        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
        }

        public override void UpdateItems()
        {
            if (managerControl != null)
            {
                managerControl.FlushPendingReload();
            }
        }

        public override void UpdateItemsAsync()
        {

        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (managerControl == null)
            {
                return;
            }

            // Quantities are committed after the base total is updated.
            managerControl.CommitQuantities();
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (managerControl == null)
            {
                return;
            }

            // Allocations are saved after the base total is recalculated.
            managerControl.SaveAllocations();
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (managerControl == null)
            {
                return;
            }

            managerControl.ApplySettings();
        }

        public override string ToString()
        {
            return "NAMEMAMMANAGERPANEL";
        }

        public override void destroy()
        {
            base.destroy();
            if (managerControl != null)
            {
                managerControl.Detach();
            }
        }

        public override Instruments2.Instrument GetLinkingSymbol()
        {
            // Returns null when no symbol selector exists, so linked panels receive no symbol.
            return managerControl.SymbolSelector != null ? managerControl.SymbolSelector.SelectedSymbol : null;
        }

        public override void SymbolLinking_In(LorbeVik.Cache.Instruments.InstrumentDescription newName, ApplicationPanelBase app = null)
        {
            base.SymbolLinking_In(newName, app);
            if (managerControl != null)
            {
                managerControl.OnInstrumentChanged(newName);
            }
        }

        public override XmlElement XmlSettings
        {
            get
            {
                return base.XmlSettings;
            }
            set
            {
                base.XmlSettings = value;
            }
        }

        public override QuickTableControls.IQuickTableHost GetColumns()
        {
            // The allocation grid is bound lazily on first request so the base column logic has a
            // table to work with.
            if (MainTable == null)
            {
                MainTable = managerControl.Grid;
            }
            return base.GetColumns();
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                // The control's properties are appended after the base ones; callBack passes the
                // same full list to both, so each must ignore keys it does not own.
                arrayList.AddRange(managerControl.Properties);
                return arrayList;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            managerControl.callBack(properties);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.Text = "MamManagerPanel";
        }
        #endregion

    }

    [Controls2.ScreenName("MatrixPanel")]
    public partial class MatrixPanel : ScalperPanel
    {
        public MatrixPanel(Core2.AppContext app) : base(app)
        {
            this.HelpTopic = "NewMatrixPanel.helpIndex";
        }

        public override string PanelHeader
        {
            get
            {
                return Resources.Localizer.GetString("panel.newMatrix");
            }
        }

        public override string ToString()
        {
            return "NEW_MATRIXPANEL";
        }

        public override void jbInit()
        {
            // Set before base.jbInit() runs so the base setup builds the matrix panel with an
            // external entry pane; the entry panel fetched just after is hosted and shown by this
            // panel.
            matrixPanel.UseExternalEntryPanel = true;
            base.jbInit();
            matrixEntryPanel = matrixPanel.getMatrixEntryPanel();
            Controls.Add(matrixEntryPanel);
            orderEntryButton = new AdvancedButton()
            {
                Style = AdvancedButtonStyle.Standard,
                ImageAlign = ContentAlignment.MiddleCenter,
                Tag = "OrderEntry",
                Size = new Size(25, 25),
                MainButtonGroupLocation = AdvancedButtonGroupLocation.Right,
                ToolStripItemGroupIndex = 0,
                AutoCheckOnClick = true,
                IsTradingButton = true
            };
            OrderEntry2.ButtonPanel.prepareAutoHideButton(this.orderEntryButton, AutoHideToolstripPanelAlignment.Right);
            this.orderEntryButton.CheckedChanged += new System.EventHandler(this.OnOrderEntryButtonCheckedChanged);
            topPanel.ButtonControls.Add(orderEntryButton);

            // Sends the toolbar to the back of the z-order so docking lays it out before the entry
            // pane added above.
            topPanel.SendToBack();

            exposureButton1.Visible = false;

            // Checking the button last raises CheckedChanged after the handler is attached, so the
            // entry pane is shown at startup; a saved "ShowOe" value applied in callBack can later
            // override it.
            this.orderEntryButton.Checked = true; //order entry button default value
        }

        /// <summary>
        /// Keeps the entry pane's visibility tied to the toggle; this is the only place it changes
        /// after setup.
        /// </summary>
        private void OnOrderEntryButtonCheckedChanged(object sender, System.EventArgs e)
        {
            matrixEntryPanel.Visible = orderEntryButton.Checked;
        }
        public override void preparePopup()
        {
            base.preparePopup();
            toolbarMenu.Visible =
            btnConfigTick.Visible = btnConfigStrike.Visible = toolStripSeparator14.Visible = btnConfigPrice.Visible = btnConfigVolume.Visible = false;
        }

        public override List<AccountSelection.ActionInfo> GetActions
        {
            get
            {
                // Under the condition Utils.IsL2() the panel offers no actions and returns null,
                // so callers must handle null as well as a list.
                return Utils.IsL2() ? null : matrixActions;
            }
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);

            if (matrixPanel != null)
                matrixPanel.Reincarnate(showLots);
        }

        /// <summary>
        /// Despite its name this cancels the most recent matrix-placed order for the selected
        /// instrument and account; it does not open an entry.
        /// </summary>
        public void OpenLongEntry()
        {
            Positions.OrdersPanel.CancelMostRecent(matrixPanel.SelectedInstrument, matrixPanel.SelectedAccount, PlacedFrom.MATRIX);
        }

        /// <summary>
        /// Despite its name this cancels all matrix-placed orders for the selected instrument and
        /// account.
        /// </summary>
        public void OpenShortEntry()
        {
            Positions.OrdersPanel.CancelAllForInstrument(matrixPanel.SelectedInstrument, matrixPanel.SelectedAccount, PlacedFrom.MATRIX);
        }

        public override void destroy()
        {
            // Detaches the handler before base teardown so a late CheckedChanged cannot touch a
            // disposed entry pane.
            if (orderEntryButton != null)
                orderEntryButton.CheckedChanged -= this.OnOrderEntryButtonCheckedChanged;
            base.destroy();
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList list = base.Properties;

                // Saves the toggle state under "ShowOe"; callBack reads the same key back, so the
                // two names must stay equal.
                list.Add(new PropertyItem("ShowOe", (object)orderEntryButton.Checked, 4, "property.hidden"));
                return list;
            }
            set => base.Properties = value;
        }
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            var obj = PropertyItem.Find(properties, "ShowOe");
            if (obj != null)
            {
                bool val;
                object value = obj.GetValue();
                // Only a boolean restores the toggle; a missing key or a value of any other type
                // leaves the current state as it is.
                if (value is bool)
                {
                    val = (bool)value;
                    orderEntryButton.Checked = val;
                }
            }


        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = Core2.AppContext2.Current2().ThemeColors;

            if (orderEntryButton != null)
            {
                // The second argument is false for every bitmap loaded here, so all button images
                // follow the same load rule.
                var toggleOn = theme.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                var toggleOff = theme.GetBitmap("p_visual_trading.chart_trading_button_default.png", false);
                var toggleHover = theme.GetBitmap("p_visual_trading.chart_trading_button_hover.png", false);

                var state = ButtonStyle2.FromStyle(AdvancedButtonStyle.Standard);

                // The unchecked image is used for normal, pressed and disabled backgrounds, with a
                // distinct image only on hover; the checked image serves as the border in every
                // state.
                state.SetBackground(toggleOff, toggleHover, toggleOff, toggleOff);
                state.SetBorder(toggleOn, toggleOn, toggleOn, toggleOn);

                this.orderEntryButton.ApplyStyles(state);

                this.orderEntryButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false), theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
            }
        }

        public override void Localize()
        {
            base.Localize();
            if (settingsButton != null)
            {
                settingsButton.Tooltip = Resources.Localizer.GetString("panel.matrix.menu.settings.Tooltip");
            }
            if (orderEntryButton != null)
            {
                orderEntryButton.Tooltip = Resources.Localizer.GetString("panel.MDTopPanel.orderEntryButton.ToolTip");
            }
        }
    }

}
