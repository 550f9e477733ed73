/*
 * A dialog that sets up a trading strategy: its instrument, period, account and parameters, which
 * it then hands back to the strategy. Use the internal constructor to open it on an existing
 * strategy, or call OnDefineStrategyClicked to load a new one from a picked script. Both paths
 * store the strategy in strat and build parameter editors on scrollablePanelNew2 through
 * GetProperties and SetProps. On OK, OnOkClicked reads the edited fields back through
 * GetExtensionParameters and the controls' Tag bindings, copies them and the chosen account into
 * the strategy's Properties, and passes that list to callBack. ShowStrategyForEdit reshapes the
 * same form into a compact edit layout without the strategy picker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using AccountLookup;
using App.Panels;
using Charting;
using Core2;
using Data2;
using Parties;
using Resources;
using Scripting;
using TableItems;

namespace App.StrategyParams
{
    using TimeFrame = Parties.TimeFrame;
    using PropertyHelper = Indicators.ScriptIndicator;
    using InstrumentCache = App.DataSource.InstrumentCache;
    using TimeFrameHelper = Builder.TimeFrameHelper;
    // The strategy picked in the script lookup: its project entry (module file and settings document).
    using MetaClassInformation = ProjectModel.ProjectEntry;
    using InstrumentSortType = SymbolOptions.SymbolOptions2;
    public class StrategyParamsScreen : AdvancedForm, IColorsEntity, ChartSymbol
    {
        /// <summary>
        /// Parent window for the script picker opened by OnDefineStrategyClicked; it is passed
        /// through as is, so it may be null.
        /// </summary>
        private IWin32Window ownerWindow;
        /// <summary>
        /// The strategy being edited, shared by every handler. It stays null until a constructor,
        /// ShowStrategyForEdit or a successful pick sets it, and OnOkClicked refuses to apply while
        /// it is null.
        /// </summary>
        private IAccountPerformItems strat;
        private string strInstrument;
        /// <summary>
        /// The form's only tab, hosting strategyParamsPanel; OnOkClicked applies values only while
        /// the tab at index 0 is selected.
        /// </summary>
        private AdvancedTabItem tabAddStrat;
        /// <summary>
        /// Chart passed to the internal constructor; on OK it becomes the strategy's MainChart
        /// before callBack runs, and is skipped when null.
        /// </summary>
        private global::Charting.AdvancedChartControl amchart;
        private bool scrollButOnProps;
        /// <summary>
        /// Project entry last chosen in the script picker; GetSelectedDefinition may swap it for
        /// the entry found among the session's strategy projects.
        /// </summary>
        private MetaClassInformation m_selectStrat;

        internal TradeHistory.DataCache2 DataCache { get { return UserSession.Current.DCache; } }

        /// <summary>The window the script picker opens over.</summary>
        internal IWin32Window OwnerPanel
        {
            get { return ownerWindow; }
            set { ownerWindow = value; }
        }

        /// <summary>The strategy defined or edited here (the program's strategy).</summary>
        internal Indicators.CustomColumnFactory Strategy
        {
            // Yields null both when no strategy is set and when strat is of another type.
            get { return strat as Indicators.CustomColumnFactory; }
        }

        /// <summary>
        /// Edit layout: the strategy picker group, tab strip and remote-hosting row are hidden, the
        /// account row is shown with the strategy's account selected, and the form is given a fixed
        /// smaller size.
        /// </summary>
        public void ShowStrategyForEdit(IAccountPerformItems strategy)
        {
            labIsRemoteHost.Visible = chIsRemotingHosting.Visible = false;
            // Shrinks the settings panel by the hidden checkbox's height so the rows below close
            // up.
            panel1.Height -= chIsRemotingHosting.Height;
            strat = strategy;
            groupPanel1.Visible = false;
            tabStrip.Visible = false;
            // Index 0 stays selected even with the strip hidden, because OnOkClicked applies
            // values only on that tab.
            tabStrip.SelectedTabIndex = 0;
            FillAccountLookup();
            strategyLookup.SelectedItem = strat.Account;

            // These three moves shift the account row up 17 pixels into the space freed by the
            // hidden remote-hosting row.
            strategyLookup.Location = new Point(strategyLookup.Location.X, strategyLookup.Location.Y - 17);
            labStrategyAccount.Location = new Point(labStrategyAccount.Location.X, labStrategyAccount.Location.Y - 17);
            StratAmountButton.Location = new Point(StratAmountButton.Location.X, StratAmountButton.Location.Y - 17);
            strategyParamsPanel.Dock = DockStyle.Fill;
            scrollablePanelNew2.Size = new Size(scrollablePanelNew2.Size.Width, 185);
            this.Width = 360;
            this.Height = 350;
        }

        #region Generated Fields

        private Panel strategyParamsPanel;
        private Panel funcPanel;
        private AdvancedButton cancelButton;
        private AdvancedButton okButton;
        private IContainer components;
        private AdvancedLabel instrumentLabel;
        private AdvancedComboBox periodCombo;
        private AdvancedLabel labelX2;
        private AdvancedLabel labStrategy;
        private AdvancedButton butDefineStrategy;
        private Controls2.GenericGroupPanel groupPanel1;
        private Controls2.GenericGroupPanel groupPanel2;
        private AdvancedLabel labStrategyAccount;
        private AdvancedButton StratAmountButton;
        private AdvancedTabStrip tabStrip;
        private TableLayoutPanel strategyParams;
        private Panel panel1;
        private AdvancedButton butStoreStrategy;
        private AdvancedSymbolLookup instrumentsLookup;
        private AdvancedCheckBox chIsRemotingHosting;
        private AdvancedLabel labIsRemoteHost;
        private AdvancedControls.AdvancedScrollablePanel scrollablePanelNew2;
        private AccountLookup2 strategyLookup;
        /// <summary>
        /// Write-only switch that shows or hides the account label, lookup and settings button
        /// together. The constructor hides them and FillAccountLookup shows them.
        /// </summary>
        private bool varAccount_Visible { set { labStrategyAccount.Visible = strategyLookup.ShowEnabled = StratAmountButton.Visible = value; } }
        #endregion

        /// <summary>
        /// Builds the controls, then applies theme colours, the default period and the translated
        /// texts; the other constructor runs this first.
        /// </summary>
        public StrategyParamsScreen()
        {
            strInstrument = string.Empty;
            InitializeComponent();
            tabStrip.addButton.Visible = false;
            tabStrip.actionButton.Visible = false;
            tabAddStrat = new AdvancedTabItem("Add Strategy");
            tabAddStrat.AttachedControl = strategyParamsPanel;
            tabStrip.TabItems.Add(tabAddStrat);
            tabStrip.SelectedTabItem = tabAddStrat;
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            funcPanel.BackColor = Color.Transparent;
            StratAmountButton.Image = Localizer.GetImage("resources.Settings.scripts.png");
            // The symbol lookup accepts every instrument type and starts with nothing selected.
            instrumentsLookup.SetInstrumentTypeFilter(InstrumentSortType.All);
            instrumentsLookup.ResetLookup(null, false);

            strategyParams.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            scrollablePanelNew2.SetBackColor(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);
            strategyParamsPanel.Dock = DockStyle.Fill;
            // The list is filled with every period string, and then the entries produced for two
            // specific period codes are removed.
            periodCombo.Items.AddRange(TimeFrameHelper.GetPeriodStrings());
            periodCombo.Items.Remove(TimeFrameHelper.PeriodToString(2011));
            periodCombo.Items.Remove(TimeFrameHelper.PeriodToString(10093));

            // Selects the second entry by default; with fewer than two entries nothing is selected
            // and SelectedPeriod returns null.
            if (periodCombo.Items.Count > 1)
                periodCombo.SelectedIndex = 1;
            // Limits the lookup to one account with no "all" entry, which GetAccount relies on
            // when it expects exactly one selection.
            strategyLookup.AllowMultySelect = false;
            strategyLookup.UseAllItem = false;
            varAccount_Visible = false;

            // Theme and texts are applied only after InitializeComponent and the tab setup,
            // because both touch those controls.
            ThemeChanged();

            RefreshGuiLang();
        }

        /// <summary>
        /// Sets every visible caption from the translation table. labStrategy starts with the
        /// "define a strategy" prompt, which OnDefineStrategyClicked replaces with the strategy's
        /// name.
        /// </summary>
        private void RefreshGuiLang()
        {
            tabAddStrat.Text = Localization2.Translate("screen.StrategyParams.AddStrategy");

            groupPanel1.Text = Localization2.Translate("screen.StrategyParams.SpecifyStrategy");
            groupPanel2.Text = Localization2.Translate("screen.StrategyParams.StrategyOptions");
            instrumentLabel.Text = Localization2.Translate("screen.StrategyParams.Instrument");
            labelX2.Text = Localization2.Translate("screen.StrategyParams.Period");
            labIsRemoteHost.Text = Localization2.Translate("screen.StrategyParams.IsRemoteHosting");
            labStrategyAccount.Text = Localization2.Translate("screen.StrategyParams.StrategyAccount");
            okButton.Text = Localization2.Translate("screen.StrategyParams.OK");
            cancelButton.Text = Localization2.Translate("screen.StrategyParams.Cancel");
            butDefineStrategy.Text = Localization2.Translate("screen.StrategyParams.DefineStrategy");
            butStoreStrategy.Text = Localization2.Translate("screen.StrategyParams.Store");
            labStrategy.Text = Localization2.Translate("screen.StrategyParams.YouNeedDefine");
            strategyLookup?.Localize();
        }

        /// <summary>The instrument chosen in the symbol lookup.</summary>
        public InstrumentDescription SelectedInstrument => instrumentsLookup.SelectedInstrument?.InstrumentDescription;

        /// <summary>The period chosen in the period list (its display name among the chart periods').</summary>
        public TimeFrame SelectedPeriod
        {
            get
            {
                // The selected text is looked up in the chart periods' DisplayNames, and the same
                // index is used in GetPeriods(), so the two arrays must be parallel. For example,
                // the third display name gives index 2 and TimeFrame(GetPeriods()[2], 1). With no
                // selection, or text not among DisplayNames, the index is -1 and the result is
                // null.
                int index = Array.IndexOf(Charting4.ChartPeriods.DefaultPeriods.DisplayNames, periodCombo.SelectedItem as string);
                return index < 0 ? null : new TimeFrame(Charting4.ChartPeriods.DefaultPeriods.GetPeriods()[index], 1);
            }
        }

        /// <summary>
        /// Shows the account row, reloads the current user's accounts, and selects the strategy's
        /// account, or the first account when no strategy is set. An empty list leaves nothing
        /// selected.
        /// </summary>
        private void FillAccountLookup()
        {
            varAccount_Visible = true;
            fillAccounts(strategyLookup);
            if (strat != null)
            {
                strategyLookup.SelectedItem = strat.Account;
            }
            else
            {
                if (strategyLookup.Items.Count > 0)
                    strategyLookup.SelectedItem = strategyLookup.Items[0];
            }
        }

        /// <summary>
        /// Opens the form on an existing strategy. The strategy must be a PropertyHelper, or the
        /// casts below throw InvalidCastException; a null strategy leaves the defaults from the
        /// parameterless constructor.
        /// </summary>
        internal StrategyParamsScreen(IAccountPerformItems strategy, global::Charting.AdvancedChartControl chart)
            : this()
        {
            strat = strategy;
            if (chart != null)
                amchart = chart;
            if (strat != null)
            {
                // Shows the strategy's own period by matching its string form against the list
                // entries.
                periodCombo.SelectedItem = TimeFrameHelper.PeriodToString(((PropertyHelper)strat).Period);

                // Selects, without waiting, the instrument that the session's instrument cache
                // finds for the strategy's description.
                instrumentsLookup.SelectInstrumentInternalAsync(UserSession.Current.GetInstrumentCache().FindInstrument(((PropertyHelper)strat).InstrumentDescription), false);

                // Builds the editors from copies of the strategy's properties, so editing does not
                // touch the strategy until OK.
                ArrayList props = GetProperties(strat);
                SetProps(props);
            }

            // The program hosts no strategy remotely and stores none on a server: the remote-hosting
            // row and the store button stay hidden.
            labIsRemoteHost.Visible = chIsRemotingHosting.Visible = false;
            butStoreStrategy.Visible = false;

        }

        /// <summary>
        /// Also called from the constructor; it reapplies the window background and lets both
        /// lookups reload their theme resources.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            instrumentsLookup.LoadThemeResources();
            strategyLookup.ThemeChanged();
        }

        /// <summary>
        /// Drops the properties that the form edits elsewhere or does not expose (the emulator
        /// group, mode, session times, period, symbol, account) and builds editors for the rest on
        /// scrollablePanelNew2. Any exception is shown to the user rather than propagated.
        /// </summary>
        private void SetProps(ArrayList props)
        {
            try
            {
                for (int i = 0; i < props.Count; i++)
                {
                    PropertyItem prop = props[i] as PropertyItem;
                    if (prop.Group == "property.Emulator" || prop.Name == "Mode" ||
                       prop.Name == "Trade24" || prop.Name == "StartTime" || prop.Name == "StopTime" || prop.Name == "Period" ||
                       prop.Name == "Symbol" || prop.Name == "Account")
                    {
                        // This removes the entry from a local copy, so the strategy's own list
                        // still holds the excluded properties afterwards.
                        props.Remove(prop);
                        // Steps back so the element that moved into the freed slot is checked
                        // next. For example, with [Mode, Length], i=0 removes Mode, i becomes -1
                        // and then 0 again, so Length is not skipped.
                        i--;
                    }
                }
                App.Binding.PropertiesForm.BuildPropertyControls(scrollablePanelNew2, props, null, null, false, true, false, -1, null, 8, 15);
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// The OK button has DialogResult.OK, so the form closes after this handler unless
        /// DialogResult is reset to None. That reset happens when no strategy is set and when any
        /// exception is caught, so the dialog stays open.
        /// </summary>
        public void OnOkClicked(object sender, EventArgs e)
        {
            try
            {
                if (tabStrip.SelectedTabIndex == 0)
                {
                    if (strat == null)
                    {
                        OrderEntry2.AdvancedMessageBox.ShowWithFocus(Localization2.Translate("screen.StrategyParams.YouNeedDefine") +
                       "!", Localization2.Translate("screen.StrategyParams.AddStrategy"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error,
                       true, null, null, true, "", OrderEntry2.MessageBoxOptions.Default);
                        this.DialogResult = DialogResult.None;
                        return;
                    }

                    // Works on the strategy's own Properties list, not a copy, so the assignments
                    // below change the strategy before callBack receives the same list.
                    var props = ((PropertyHelper)strat).Properties;

                    var account = PropertyItem.Find(props, "Account");
                    if (account != null)
                    {
                        // Stores the whole SelectedItems collection, not a single account, as the
                        // Account value.
                        account.Value = strategyLookup.SelectedItems;
                    }

                    // Only controls whose Tag is a binding of its field contribute, so parameters
                    // without an editor keep their current values.
                    foreach (PropertyItem prop in GetExtensionParameters())
                    {
                        // Matches edited fields by name; a field with no property of that name is
                        // ignored.
                        account = PropertyItem.Find(props, prop.Name);
                        if (account != null)
                        {
                            account.Value = prop.Value;
                        }
                    }

                    if (amchart != null)
                    {
                        ((PropertyHelper)strat).MainChart = amchart;
                    }
                    ((PropertyHelper)strat).callBack(props);
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
                this.DialogResult = DialogResult.None;
            }
        }

        private void strategyTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strategyType = periodCombo.Items[periodCombo.SelectedIndex].ToString();
        }

        /// <summary>
        /// Opens the strategy picker; a cancelled pick returns null and leaves the form unchanged.
        /// Otherwise the loaded strategy replaces strat, its editors are built, its name is shown,
        /// and the account list is refilled for it.
        /// </summary>
        public void OnDefineStrategyClicked(object sender, EventArgs e)
        {
            try
            {
                var selectStrategy = ScriptsLookupScreen.PickScript(ScriptLookupMode.Strategy, false, true, ownerWindow);
                if (selectStrategy != null)
                {
                    m_selectStrat = selectStrategy;
                    // GetStrategy reads the current period and instrument, so those choices take
                    // effect only if made before defining the strategy.
                    strat = GetStrategy();
                    if (strat != null)
                    {
                        ArrayList props = new ArrayList();
                        props = GetProperties(strat);
                        SetProps(props);
                        labStrategy.Text = ((PropertyHelper)strat).Name;
                        FillAccountLookup();
                        scrollButOnProps = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.ShowException(ex);
            }

		}

        /// <summary>
        /// Loads a strategy from the selected definition's module file and settings document, and
        /// returns null when nothing is selected or the load yields nothing.
        /// </summary>
        private IAccountPerformItems GetStrategy()
        {
            var metaType = GetSelectedDefinition();
            if (metaType != null)
            {
                var strategy = Indicators.CustomColumnFactory.Load(metaType.FileName, metaType.Document);
                if (strategy == null)
                    return null;
                // Mode, time frame and instrument are set right after creation, before the
                // properties are read to fill the form.
                strategy.Mode = Indicators.CustomColumnFactory.ModeOff;
                if (SelectedPeriod != null)
                    strategy.TimeFrameInfo = strategy.TimeFrameInfo.CopyWith(SelectedPeriod.Period);
                // The instrument is resolved through the session's instrument cache from the
                // lookup's current selection, which may be null.
                strategy.InstrumentDescription = UserSession.Current.GetInstrumentCache().GetByDescriptionOrDefault(SelectedInstrument).InstrumentDescription;
                return strategy;
            }
            return null;
        }

        /// <summary>
        /// Returns null until a script has been picked; otherwise it returns the picked entry,
        /// refreshed from the session's strategy projects when a project with that file exists
        /// there.
        /// </summary>
        internal MetaClassInformation GetSelectedDefinition()
        {
            if (m_selectStrat != null)
            {
                // The definition is looked up again by its file among the session's strategy
                // projects.
                var meta = App.Panels.ScriptManager.For(TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore)?.FindProject(m_selectStrat.FileName, global::Runtime.Shared.ProjectType.Strategy);
                if (meta != null)
                {
                    // A definition that differs from the picked one is replaced by the cached copy,
                    // so the strategy is built from the current definition rather than the one
                    // shown at pick time.
                    if (!ReferenceEquals(meta, m_selectStrat))
                    {
                        IAccountPerformItems modifyStrategy = Indicators.CustomColumnFactory.Load(meta.FileName, meta.Document);
                        if(modifyStrategy!=null)
                            modifyStrategy.Dispose();

                        m_selectStrat = meta;

                    }
                }
            }
            return m_selectStrat;
        }

        private ArrayList GetProperties(IAccountPerformItems strategy)
        {
            // The editors are built over settings fields: each of the strategy's properties is
            // copied into one through its saved form.
            ArrayList properties = new ArrayList();
            // Throws InvalidCastException if the strategy is not a PropertyHelper.
            foreach (DynProperty property in ((PropertyHelper)strategy).Properties)
                properties.Add(new AppPaths.ConnectionField(property.ToXmlNode()));

            return properties;
        }

        /// <summary>
        /// Collects the bound fields of the editors SetProps built, in control order. Only controls
        /// in the scrollable panel's collection are checked, and a control without a
        /// BindingRelation Tag is skipped.
        /// </summary>
        internal ArrayList GetExtensionParameters()
        {
            var prop = new ArrayList();
            Control.ControlCollection controls = scrollablePanelNew2.GetControls();
            for (int i = 0; i < controls.Count; i++)
                if (controls[i].Tag is App.Binding.BindingRelation)
                    prop.Add(((App.Binding.BindingRelation)controls[i].Tag).Field);
            return prop;
        }
        /// <summary>
        /// Passes the given list straight to the strategy's callBack; a null strategy is ignored.
        /// </summary>
        internal void UpdateStrategyProperties(IAccountPerformItems strat, ArrayList newProps)
        {
            if (strat != null)
            {
                ((PropertyHelper)strat).callBack(newProps);
            }
        }

        /// <summary>
        /// Copies the current user's accounts into the lookup. A failure while reading or adding
        /// them is shown, and the lookup keeps what it already had.
        /// </summary>
        private void fillAccounts(AccountLookup2 accountLookup)
        {
            try
            {
                List<Account> accounts = new List<Account>(TradeHistory.TradeApplication.Instance.TradeManager.GetAccountsOfCurrentUser().Values);
                accountLookup.AddItems(accounts, true, null, true);
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        private void snFile_Click(object sender, EventArgs e)
        {
            if (strat != null)
            {
                using (var f = new StrategyName(((PropertyHelper)strat).Name))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        if (!String.IsNullOrEmpty(f.strategyName))
                        {
                            fillAccounts(strategyLookup);
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// AdvancedLookup control get method for account
        /// </summary>
        public Account GetAccount()
        {
            // Returns null for no selection and for more than one; otherwise it returns the single
            // selected account.
            if (strategyLookup.SelectedItems.Count != 1)
                return null;
            return strategyLookup.SelectedItems[0];
        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.instrumentLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.periodCombo = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.labelX2 = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.labStrategy = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.funcPanel = new System.Windows.Forms.Panel();
            this.okButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.strategyParamsPanel = new System.Windows.Forms.Panel();
            this.groupPanel2 = new Controls2.GenericGroupPanel();
            this.scrollablePanelNew2 = new AdvancedControls.AdvancedScrollablePanel();
            this.strategyParams = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.StratAmountButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.strategyLookup = new AccountLookup2();
            this.labIsRemoteHost = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.chIsRemotingHosting = new AdvancedCheckBox();
            this.instrumentsLookup = new AdvancedSymbolLookup(null, TradeHistory.SubscriptionFlags.Default, this);
            this.labStrategyAccount = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.groupPanel1 = new Controls2.GenericGroupPanel();
            this.butStoreStrategy = new AdvancedButton();
            this.butDefineStrategy = new AdvancedButton();
            this.tabStrip = new AdvancedTabStrip();
            this.funcPanel.SuspendLayout();
            this.strategyParamsPanel.SuspendLayout();
            this.groupPanel2.SuspendLayout();
            this.scrollablePanelNew2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // instrumentLabel
            // 
            this.instrumentLabel.AntiAlias = false;
            this.instrumentLabel.BackColor = System.Drawing.Color.Transparent;
            this.instrumentLabel.Location = new System.Drawing.Point(11, 4);
            this.instrumentLabel.Name = "instrumentLabel";
            this.instrumentLabel.Size = new System.Drawing.Size(83, 16);
            this.instrumentLabel.TabIndex = 42;
            this.instrumentLabel.Text = "Instrument:";
            // 
            // periodCombo
            // 
            this.periodCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.periodCombo.FocusCuesEnabled = false;
            this.periodCombo.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.periodCombo.FormattingEnabled = true;
            this.periodCombo.DropDownHeight = 300;
            this.periodCombo.Location = new System.Drawing.Point(135, 26);
            this.periodCombo.Name = "periodCombo";
            this.periodCombo.Size = new System.Drawing.Size(165, 21);
            this.periodCombo.TabIndex = 0;
            this.periodCombo.SelectedIndexChanged += new System.EventHandler(this.strategyTypeCombo_SelectedIndexChanged);
            // 
            // labelX2
            // 
            this.labelX2.AntiAlias = false;
            this.labelX2.Location = new System.Drawing.Point(11, 26);
            this.labelX2.Name = "labelX2";
            this.labelX2.Size = new System.Drawing.Size(133, 16);
            this.labelX2.TabIndex = 7;
            this.labelX2.Text = "Period:";
            // 
            // labStrategy
            // 
            this.labStrategy.AntiAlias = false;
            this.labStrategy.Location = new System.Drawing.Point(11, 8);
            this.labStrategy.Name = "labStrategy";
            this.labStrategy.Size = new System.Drawing.Size(156, 16);
            this.labStrategy.TabIndex = 6;
            this.labStrategy.Text = "You need to define strategy";
            // 
            // funcPanel
            // 
            this.funcPanel.Controls.Add(this.okButton);
            this.funcPanel.Controls.Add(this.cancelButton);
            this.funcPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.funcPanel.Location = new System.Drawing.Point(0, 459);
            this.funcPanel.Name = "funcPanel";
            this.funcPanel.Size = new System.Drawing.Size(392, 44);
            this.funcPanel.TabIndex = 92;
            // 
            // okButton
            // 
            this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.okButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(175, 11);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 25);
            this.okButton.TabIndex = 90;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.OnOkClicked);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(281, 11);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 25);
            this.cancelButton.TabIndex = 89;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            // 
            // strategyParamsPanel
            // 
            this.strategyParamsPanel.Controls.Add(this.groupPanel2);
            this.strategyParamsPanel.Controls.Add(this.groupPanel1);
            this.strategyParamsPanel.Location = new System.Drawing.Point(5, 32);
            this.strategyParamsPanel.Name = "strategyParamsPanel";
            this.strategyParamsPanel.Padding = new System.Windows.Forms.Padding(1);
            this.strategyParamsPanel.Size = new System.Drawing.Size(383, 427);
            this.strategyParamsPanel.TabIndex = 94;
            // 
            // groupPanel2
            // 
            this.groupPanel2.Controls.Add(this.scrollablePanelNew2);
            this.groupPanel2.Controls.Add(this.panel1);
            this.groupPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupPanel2.Location = new System.Drawing.Point(1, 55);
            this.groupPanel2.Name = "groupPanel2";
            this.groupPanel2.Size = new System.Drawing.Size(381, 370);
            this.groupPanel2.TabIndex = 93;
            this.groupPanel2.Text = "Strategy options";
            // 
            // scrollablePanelNew2
            // 
            this.scrollablePanelNew2.AutoScroll = true;
            this.scrollablePanelNew2.GetControls().Add(this.strategyParams);
            this.scrollablePanelNew2.Dock = System.Windows.Forms.DockStyle.Top;
            this.scrollablePanelNew2.Location = new System.Drawing.Point(0, 93);
            this.scrollablePanelNew2.Name = "scrollablePanelNew1";
            this.scrollablePanelNew2.Size = new System.Drawing.Size(379, 259);
            this.scrollablePanelNew2.TabIndex = 45;
            this.scrollablePanelNew2.Text = "scrollablePanelNew1";
            // 
            // strategyParams
            // 
            this.strategyParams.AutoSize = true;
            this.strategyParams.ColumnCount = 3;
            this.strategyParams.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.strategyParams.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.strategyParams.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.strategyParams.Dock = System.Windows.Forms.DockStyle.Top;
            this.strategyParams.Location = new System.Drawing.Point(0, 0);
            this.strategyParams.Name = "extParamsPanel";
            this.strategyParams.Padding = new System.Windows.Forms.Padding(2, 0, 30, 0);
            this.strategyParams.RowCount = 1;
            this.strategyParams.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 380F));
            this.strategyParams.Size = new System.Drawing.Size(362, 380);
            this.strategyParams.TabIndex = 44;
            this.strategyParams.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.StratAmountButton);
            this.panel1.Controls.Add(this.strategyLookup);
            this.panel1.Controls.Add(this.labIsRemoteHost);
            this.panel1.Controls.Add(this.chIsRemotingHosting);
            this.panel1.Controls.Add(this.instrumentsLookup);
            this.panel1.Controls.Add(this.periodCombo);
            this.panel1.Controls.Add(this.labStrategyAccount);
            this.panel1.Controls.Add(this.instrumentLabel);
            this.panel1.Controls.Add(this.labelX2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(379, 93);
            this.panel1.TabIndex = 43;
            // 
            // StratAmountButton
            // 
            this.StratAmountButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.StratAmountButton.Location = new System.Drawing.Point(305, 65);
            this.StratAmountButton.Name = "StratAmountButton";
            this.StratAmountButton.Size = new System.Drawing.Size(21, 21);
            this.StratAmountButton.TabIndex = 97;
            this.StratAmountButton.Click += new System.EventHandler(this.snFile_Click);
            // 
            // strategyLookup
            // 
            this.strategyLookup.UseAllItem = true;
            this.strategyLookup.Location = new System.Drawing.Point(135, 66);
            this.strategyLookup.MinimumSize = new System.Drawing.Size(47, 21);
            this.strategyLookup.Name = "stratAccountLookup";
            this.strategyLookup.Size = new System.Drawing.Size(165, 21);
            this.strategyLookup.TabIndex = 46;
            this.strategyLookup.Text = "lookup1";
            // 
            // labIsRemoteHost
            // 
            this.labIsRemoteHost.AntiAlias = false;
            this.labIsRemoteHost.Location = new System.Drawing.Point(11, 48);
            this.labIsRemoteHost.Name = "labIsRemoteHost";
            this.labIsRemoteHost.Size = new System.Drawing.Size(118, 16);
            this.labIsRemoteHost.TabIndex = 45;
            this.labIsRemoteHost.Text = "Is remote hosting:";
            // 
            // chIsRemotingHosting
            // 
            this.chIsRemotingHosting.Location = new System.Drawing.Point(133, 48);
            this.chIsRemotingHosting.Name = "chIsRemotingHosting";
            this.chIsRemotingHosting.Size = new System.Drawing.Size(19, 19);
            this.chIsRemotingHosting.TabIndex = 44;
            // 
            // instrumentsLookup
            // 
            this.instrumentsLookup.Location = new System.Drawing.Point(135, 4);
            this.instrumentsLookup.MinimumSize = new System.Drawing.Size(47, 21);
            this.instrumentsLookup.Name = "symbolsLookup";
            this.instrumentsLookup.Size = new System.Drawing.Size(165, 21);
            this.instrumentsLookup.TabIndex = 43;
            this.instrumentsLookup.Text = "lookup1";
            // 
            // labStrategyAccount
            // 
            this.labStrategyAccount.AntiAlias = false;
            this.labStrategyAccount.BackColor = System.Drawing.Color.Transparent;
            this.labStrategyAccount.Location = new System.Drawing.Point(11, 69);
            this.labStrategyAccount.Name = "stratAccountLabel";
            this.labStrategyAccount.Size = new System.Drawing.Size(156, 16);
            this.labStrategyAccount.TabIndex = 42;
            this.labStrategyAccount.Text = "Strategy account:";
            // 
            // groupPanel1
            // 
            this.groupPanel1.Controls.Add(this.butStoreStrategy);
            this.groupPanel1.Controls.Add(this.labStrategy);
            this.groupPanel1.Controls.Add(this.butDefineStrategy);
            this.groupPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupPanel1.Location = new System.Drawing.Point(1, 1);
            this.groupPanel1.Name = "groupPanel1";
            this.groupPanel1.Size = new System.Drawing.Size(381, 54);
            this.groupPanel1.TabIndex = 92;
            this.groupPanel1.Text = "Specify strategy";
            // 
            // butDefineStrategy
            // 
            this.butDefineStrategy.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.butDefineStrategy.Cursor = System.Windows.Forms.Cursors.Hand;
            this.butDefineStrategy.Location = new System.Drawing.Point(188, 3);
            this.butDefineStrategy.Name = "butDefineStrategy";
            this.butDefineStrategy.Size = new System.Drawing.Size(114, 23);
            this.butDefineStrategy.TabIndex = 89;
            this.butDefineStrategy.Text = "Define strategy";
            this.butDefineStrategy.Click += new System.EventHandler(this.OnDefineStrategyClicked);
            // 
            // tabStrip
            // 
            this.tabStrip.CanReorderTabs = false;
            this.tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabStrip.Location = new System.Drawing.Point(0, 0);
            this.tabStrip.Name = "tabStrip";
            this.tabStrip.Text = "tabStrip";
            // 
            // StrategyParamsScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(392, 503);
            this.Controls.Add(this.funcPanel);
            this.Controls.Add(this.strategyParamsPanel);
            this.Controls.Add(this.tabStrip);
            this.Name = "StrategyParamsScreen";
            this.Text = "StrategyParamsScreen";
            this.funcPanel.ResumeLayout(false);
            this.strategyParamsPanel.ResumeLayout(false);
            this.groupPanel2.ResumeLayout(false);
            this.scrollablePanelNew2.ResumeLayout(false);
            this.scrollablePanelNew2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.groupPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
