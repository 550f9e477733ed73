/*
 * A dialog that lets the user pick a strategy from the strategy book, or receive an existing one,
 * then set its instrument, period, account and other parameters before confirming.
 * DefineStrategyClicked or the internal constructor stores the strategy in currentStrategy.
 * FillProperties then builds editors for its property list, leaving out the fields the dialog sets
 * itself. OkClicked writes the instrument, period, account and extra values back into that list
 * and hands it to the strategy's callBack. ResolveAccount re-reads the stored strategyBookItem so
 * that CreateStrategy builds from its current source and revision.
 */
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AccountLookup;
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using CoreTypes;
using Entries;
using InstrumentTypes;
using Localization;
using OrderEntry;
using Orders2;
using Panels;
using Runtime.Shared;
using LorbeVik.Cache.Instruments;
using Ui3;
using WidgetKit;

namespace StrategyParamsUi
{
    public partial class StrategyParamsForm : AdvancedForm, IThemeListener
    {
        /// <summary>
        /// Read again from the current user's connection on each access; nothing is cached on the
        /// form.
        /// </summary>
        internal DataCache DataCache
        {
            get
            {
                return AppContext2.AppContext.CurrentUser().Connection.DCache;
            }
        }

        /// <summary>
        /// Turns the dialog into a compact single-strategy editor. It hides the remote-hosting row
        /// and the specify panel and tab strip, then lifts the account row 17 px and shrinks
        /// mainPanel by the checkbox height to close the gap. The moves are relative to the current
        /// positions, so every call shifts the controls again.
        /// </summary>
        public void ApplyStrategy(IStrategy strategy)
        {
            this.remoteHostingLabel.Visible = this.remoteHostingCheckBox.Visible = false;
            this.mainPanel.Height -= this.remoteHostingCheckBox.Height;

            this.currentStrategy = strategy;
            this.specifyPanel.Visible = false;
            this.tabStrip.Visible = false;
            this.tabStrip.SelectedTabIndex = 0;
            this.ShowAccountControls();
            this.stratAccountLookup.SelectedItems = this.currentStrategy.GetAccount();
            this.stratAccountLookup.Location = new System.Drawing.Point(this.stratAccountLookup.Location.X, this.stratAccountLookup.Location.Y - 17);
            this.stratAccountLabel.Location = new System.Drawing.Point(this.stratAccountLabel.Location.X, this.stratAccountLabel.Location.Y - 17);
            this.stratAmountButton.Location = new System.Drawing.Point(this.stratAmountButton.Location.X, this.stratAmountButton.Location.Y - 17);
            strategyParamsPanel.Dock = DockStyle.Fill;
            scrollablePanel.Size = new Size(this.scrollablePanel.Size.Width, 185);
            Width = 360;
            Height = 350;
        }

        /// <summary>
        /// The designer constructor. InitializeComponent must run before any control is touched,
        /// and Localize runs last so the translated texts replace the designer defaults.
        /// </summary>
        public StrategyParamsForm()
        {
            this.initialText = string.Empty;
            this.InitializeComponent();
            this.tabStrip.addButton.Visible = false;
            this.tabStrip.actionButton.Visible = false;
            addStrategyTab = new AdvancedTabItem("Add Strategy");
            addStrategyTab.AttachedControl = this.strategyParamsPanel;
            this.tabStrip.TabItems.Add(addStrategyTab);
            this.tabStrip.SelectedTabItem = addStrategyTab;
            this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;

            funcPanel.BackColor = Color.Transparent;
            this.stratAmountButton.Image = (Image)Localizer.GetImage("resources.Settings.scripts.png");
            ((IDataSettings)AppContext2.AppContext.CurrentUser().Connection.GetDataSettings()).SetInstrumentTypeAccess(InstrumentTypeFilter.Standard);
            symbolsLookup.SetInstrumentTypeFilter(InstrumentTypeFilter.All);
            symbolsLookup.Reset(null, false);

            extParamsPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor; 
            this.scrollablePanel.SetChildrenBackColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor);
            this.strategyParamsPanel.Dock = DockStyle.Fill;

            // The combo gets every period name except two removed entries. The second remaining
            // entry is preselected only when at least two remain; with a single item nothing is
            // selected.
            this.periodCombo.Items.AddRange(TimeFrameHelper.GetPeriodNames());
            this.periodCombo.Items.Remove(TimeFrameHelper.GetPeriodName(2011));
            this.periodCombo.Items.Remove(TimeFrameHelper.GetPeriodName(10093));
            if (this.periodCombo.Items.Count > 1)
            {
                this.periodCombo.SelectedIndex = 1;
            }

            // Account controls stay hidden until a strategy exists; ShowAccountControls makes them
            // visible again.
            this.stratAccountLookup.HideGlobalAccounts = false;
            this.stratAccountLookup.HideUnprotectedAccounts = false;
            this.stratAccountLookup.HideAllAccountsIfEnabled = false;
            this.AccountControlsVisible = false;
            this.ThemeChanged();
            this.Localize();
        }

        /// <summary>
        /// Called last in the constructor, so these translations overwrite the designer's
        /// placeholder texts.
        /// </summary>
        private void Localize()
        {
            this.addStrategyTab.Text = Localizer.Translate("screen.StrategyParams.AddStrategy");
            this.specifyPanel.Text = Localizer.Translate("screen.StrategyParams.SpecifyStrategy");
            this.optionsPanel.Text = Localizer.Translate("screen.StrategyParams.StrategyOptions");
            this.instrumentLabel.Text = Localizer.Translate("screen.StrategyParams.Instrument");
            this.periodLabel.Text = Localizer.Translate("screen.StrategyParams.Period");
            this.remoteHostingLabel.Text = Localizer.Translate("screen.StrategyParams.IsRemoteHosting");
            this.stratAccountLabel.Text = Localizer.Translate("screen.StrategyParams.StrategyAccount");
            this.okButton.Text = Localizer.Translate("screen.StrategyParams.OK");
            this.cancelButton.Text = Localizer.Translate("screen.StrategyParams.Cancel");
            this.defineStrategyButton.Text = Localizer.Translate("screen.StrategyParams.DefineStrategy");
            this.storeButton.Text = Localizer.Translate("screen.StrategyParams.Store");
            this.strategyLabel.Text = Localizer.Translate("screen.StrategyParams.YouNeedDefine");
        }

        /// <summary>
        /// Write-only switch that shows or hides the account label, lookup and amount button
        /// together.
        /// </summary>
        private bool AccountControlsVisible
        {
            set
            {
                stratAccountLabel.Visible = this.stratAccountLookup.Visible = this.stratAmountButton.Visible = value;
            }
        }

        /// <summary>
        /// Reloads the account list and then picks a selection. A strategy's own account wins;
        /// otherwise the first loaded item is chosen, and an empty list leaves the selection
        /// untouched.
        /// </summary>
        private void ShowAccountControls()
        {
            this.AccountControlsVisible = true;
            this.LoadAccounts(this.stratAccountLookup);
            if (this.currentStrategy != null)
            {
                this.stratAccountLookup.SelectedItems = this.currentStrategy.GetAccount();
            }
            else if (this.stratAccountLookup.Items.Count > 0)
            {
                this.stratAccountLookup.SelectedItems = this.stratAccountLookup.Items[0].ToString();
            }
        }

        /// <summary>
        /// Chains to the designer constructor, then loads an existing strategy: its period and
        /// instrument are selected and its properties get editors. A null chart leaves mainChart
        /// unset, so OkClicked does not assign one.
        /// </summary>
        internal StrategyParamsForm(IStrategy strategy, IAdvancedChart chart)
            : this()
        {
            this.currentStrategy = strategy;
            if (chart != null)
            {
                this.mainChart = chart;
            }

            if (this.currentStrategy != null)
            {
                this.periodCombo.SelectedItem = TimeFrameHelper.GetPeriodName(((InputVariableHelper)this.currentStrategy).Period);
                this.symbolsLookup.SelectInstrumentAsync(
                    ((IDataSettings)AppContext2.AppContext.CurrentUser().Connection.GetDataSettings()).FindInstrument(
                        ((InputVariableHelper)this.currentStrategy).InstrumentDescription));

                ArrayList props = this.GetProperties(this.currentStrategy);
                this.FillProperties(props);
            }

            // Remote hosting and the store button appear only when a remote shared server name is
            // configured.
            this.remoteHostingLabel.Visible = this.remoteHostingCheckBox.Visible =
                !string.IsNullOrEmpty(Utils.RemoteSharedServer);
            this.storeButton.Visible =
                !string.IsNullOrEmpty(Utils.RemoteSharedServer);
        }

        /// <summary>
        /// Also called from the constructor, so the form starts with the current palette before any
        /// theme change arrives.
        /// </summary>
        public void ThemeChanged()
        {
            this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            this.symbolsLookup.ApplyTheme();
            this.stratAccountLookup.ThemeChanged();
        }

        /// <summary>
        /// Property editors are built only for fields the user may change. Anything in the emulator
        /// group, and the named fields that OkClicked or the strategy set directly, is dropped
        /// first.
        /// </summary>
        private void FillProperties(ArrayList props)
        {
            try
            {
                // we need to remove the properties that must not be handled by user
                for (int i = 0; i < props.Count; i++)
                {
                    DynProperty prop = (DynProperty)props[i];
                    if (prop.Group == "property.Emulator" || prop.Name == "Mode" || prop.Name == "Trade24" ||
                        prop.Name == "StartTime" || prop.Name == "StopTime" || prop.Name == "Period" ||
                        prop.Name == "Symbol" || prop.Name == "Account")
                    {
                        // The list shrinks on removal, so i is stepped back to test the item that
                        // slid into this slot. For example, with [Mode, Risk], Mode goes at i=0, i
                        // becomes -1 then 0, and Risk is checked.
                        props.Remove(prop);
                        i--;
                    }
                }

                // Editors go into scrollablePanel; errors are reported through ProcessException
                // and not rethrown.
                ActionDispatcher.BuildPropertyEditors(scrollablePanel, props, null, null, false, true, false, -1, null, 8, 15);
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
            }
        }

        /// <summary>
        /// Acts only on the first tab. It copies the dialog's choices into the strategy's property
        /// list by name, then calls callBack with that list. Properties the list lacks are skipped
        /// silently.
        /// </summary>
        public void OkClicked(Object sender, EventArgs e)
        {
            // Any exception is reported and keeps the dialog open. A failure part-way keeps the
            // values written so far and skips callBack.
            try
            {
                if (this.tabStrip.SelectedTabIndex == 0)
                {
                    // With no strategy, a message is shown and DialogResult is reset to None so
                    // the OK button does not close the dialog.
                    if (this.currentStrategy == null)
                    {
                        AdvancedMessageBox.ShowWithOptions(Localizer.Translate("screen.StrategyParams.YouNeedDefine") + "!",
                                                Localizer.Translate("screen.StrategyParams.AddStrategy"), MessageBoxButtons.OK,
                                                com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.None,
                                                true, null, null, true);

                        this.DialogResult = DialogResult.None;
                        return;
                    }

                    // The instrument is null when the lookup has no selection, and that null is
                    // stored in Symbol.
                    InstrumentDescription instrument = this.symbolsLookup.SelectedInstrument?.InstrumentDescription;
                    ArrayList props = ((InputVariableHelper)this.currentStrategy).Properties;

                    DynProperty procComp = DynProperty.FindProperty(props, "Symbol");
                    if (procComp != null)
                    {
                        procComp.Value = instrument;
                    }

                    ((InputVariableHelper)this.currentStrategy).TimeFrameInfo =
                        ((InputVariableHelper)this.currentStrategy).TimeFrameInfo.SetValuesBy(
                            ((InputVariableHelper)this.currentStrategy).TimeFrameInfo.GetTimeFrame(),
                            AppContext2.AppContext.CurrentUser().Connection.GetHistoryType(((InputVariableHelper)this.currentStrategy).InstrumentDescription));

                    procComp = DynProperty.FindProperty(props, "Period");
                    if (procComp != null)
                    {
                        // The period is rebuilt from the combo's display text. With no item
                        // selected, ToString on null throws and the catch below reports it.
                        procComp.Value = TimeFrameHelper.ParsePeriod(((Object)this.periodCombo.SelectedItem).ToString());
                    }

                    procComp = DynProperty.FindProperty(props, "Account");
                    if (procComp != null)
                    {
                        procComp.Value = this.stratAccountLookup.SelectedItems;
                    }

                    // Values from editors tagged with PropertyTag in extParamsPanel overwrite
                    // entries with the same name. A name the strategy does not have is ignored.
                    ArrayList specProps = this.CollectExtraProperties();
                    foreach (DynProperty specProp in specProps)
                    {
                        procComp = DynProperty.FindProperty(props, specProp.Name);
                        if (procComp != null)
                        {
                            procComp.Value = specProp.Value;
                        }
                    }

                    if (this.mainChart != null)
                    {
                        ((InputVariableHelper)this.currentStrategy).MainChart = (IMainChart)this.mainChart;
                    }

                    ((InputVariableHelper)this.currentStrategy).callBack(props);
                }
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
                this.DialogResult = DialogResult.None;
            }
        }

        private void PeriodChanged(Object sender, EventArgs e)
        {
            String temp = ((Object)this.periodCombo.Items[this.periodCombo.SelectedIndex]).ToString();
        }

        /// <summary>
        /// Shows the strategy picker. Only a non-null choice replaces strategyBookItem, and only a
        /// successfully created strategy refreshes the editors, label and account controls.
        /// Cancelling leaves the previous strategy in place.
        /// </summary>
        public void DefineStrategyClicked(Object sender, EventArgs e)
        {
            try
            {
                StrategyBookItem item = StrategyBook.SelectStrategy(StrategyType.MultiThredded, false, true, this.strategyFilter);
                if (item != null)
                {
                    this.strategyBookItem = item;
                    this.currentStrategy = this.CreateStrategy(InstrumentDescription.DefaultInstrumentDescription);
                    if (this.currentStrategy != null)
                    {
                        ArrayList props = new ArrayList();
                        props = this.GetProperties(this.currentStrategy);
                        this.FillProperties(props);
                        this.strategyLabel.Text = ((InputVariableHelper)this.currentStrategy).Name;
                        this.ShowAccountControls();
                        this.strategyDefined = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
            }
        }

        /// <summary>
        /// Builds a fresh instance from the refreshed book item. Access type, a time frame set from
        /// 1, the given instrument and non-emulator mode are set before it is returned. Returns
        /// null when no book item has been chosen.
        /// </summary>
        private IStrategy CreateStrategy(InstrumentDescription symbol)
        {
            StrategyBookItem strategyBookItemsType = this.ResolveAccount();
            if (strategyBookItemsType != null)
            {
                IStrategy strategy =
                    IStrategy.GetStrategyInstanceByName(strategyBookItemsType.GetTypeName(),
                                                    strategyBookItemsType.GetSource());
                strategy.SetStrategyAccessType(0);
                ((InputVariableHelper)strategy).TimeFrameInfo = ((InputVariableHelper)strategy).TimeFrameInfo.SetValuesBy(1);
                ((InputVariableHelper)strategy).InstrumentDescription = symbol;
                strategy.SetEmulatorStrategy(false);
                return strategy;
            }


            return null;
        }

        /// <summary>
        /// Looks the stored item up again by path. When its source or revision has changed, a
        /// temporary instance is created and disposed, and the newer item replaces the stored one.
        /// If the lookup finds nothing, the old item is kept and returned.
        /// </summary>
        internal StrategyBookItem ResolveAccount()
        {
            if (this.strategyBookItem != null)
            {
                // parameters can be modified after the creation of the strategy object
                // that is why we have to recreate it
                StrategyBookItem newStrategy =
                    AppContext2.AppContext.CurrentUser().Connection.GetStrategyBook().FindItem(this.strategyBookItem.GetPath(), default(ProjectType));

                if (newStrategy != null)
                {
                    if (newStrategy.GetSource() != this.strategyBookItem.GetSource() || newStrategy.Revision != this.strategyBookItem.Revision)
                    {
                        IStrategy strategy = IStrategy.GetStrategyInstanceByName(newStrategy.GetTypeName(),
                                                                         newStrategy.GetSource());
                        if (strategy != null)
                        {
                            ((IEntryResource)strategy).Dispose();
                        }

                        this.strategyBookItem = newStrategy;
                    }
                }
            }

            return this.strategyBookItem;
        }

        private ArrayList GetProperties(IStrategy strategy)
        {
            return ((InputVariableHelper)strategy).Properties;
        }

        /// <summary>
        /// Scans only the direct children of extParamsPanel; controls without a PropertyTag are
        /// skipped.
        /// </summary>
        internal ArrayList CollectExtraProperties()
        {
            ArrayList res = new ArrayList();
            for (int i = 0; i < this.extParamsPanel.Controls.Count; i++)
            {
                if (this.extParamsPanel.Controls[i].Tag is PropertyTag)
                {
                    res.Add(((PropertyTag)this.extParamsPanel.Controls[i].Tag).Property);
                }
            }

            return res;
        }

        /// <summary>
        /// Passes the list straight to the strategy's callBack; a null strategy is a no-op.
        /// </summary>
        internal void ApplyProperties(IStrategy strat, ArrayList newProps)
        {
            if (strat != null)
            {
                ((InputVariableHelper)strat).callBack(newProps);
            }
        }

        /// <summary>
        /// Admins get every account and other users only their own, and the lookup's items are
        /// replaced by the new list. Query errors are reported and not rethrown.
        /// </summary>
        private void LoadAccounts(AdvancedAccountLookup accountLookup)
        {
            try
            {
                List<object> itemsToAdd = new List<object>();

                if (AppContext2.AppContext.CurrentUser().Connection.GetPermissions().IsAdmin())
                {
                    itemsToAdd.AddRange((List<object>)AccountQueries.GetAllAccounts(AppContext2.AppContext.CurrentUser().Connection, null));
                }
                else
                {
                    itemsToAdd.AddRange(AccountQueries.GetUserAccounts(AppContext2.AppContext.CurrentUser().Connection,
                                                null,
                                                true));
                }

                accountLookup.AddItemsWithClear(itemsToAdd, true, null);
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
            }
        }

        /// <summary>
        /// Does nothing without a strategy. When the amount dialog returns OK with a non-empty
        /// account, the lookup is reloaded and then set to that account.
        /// </summary>
        private void StratAmountClicked(Object sender, EventArgs e)
        {
            if (this.currentStrategy != null)
            {
                using (AmountDialog dlg = new AmountDialog(((InputVariableHelper)this.currentStrategy).Name))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        if (!string.IsNullOrEmpty(dlg.SelectedAccount))
                        {
                            this.LoadAccounts(this.stratAccountLookup);
                            this.stratAccountLookup.SelectedItems = dlg.SelectedAccount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only managed designer components are released here, and only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. mainPanel holds the instrument, period, remote-hosting and account
        /// rows, and optionsPanel stacks it above scrollablePanel. extParamsPanel starts hidden,
        /// and the OK and Cancel buttons carry OK and Cancel dialog results. OkClicked resets the
        /// OK result to keep the form open.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.instrumentLabel = new AdvancedLabel();
            this.periodCombo = new AdvancedComboBox();
            this.periodLabel = new AdvancedLabel();
            this.strategyLabel = new AdvancedLabel();
            this.funcPanel = new System.Windows.Forms.Panel();
            this.okButton = new AdvancedButton();
            this.cancelButton = new AdvancedButton();
            this.strategyParamsPanel = new System.Windows.Forms.Panel();
            this.optionsPanel = new AdvancedPanel();
            this.scrollablePanel = new ScrollablePanel();
            this.extParamsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.stratAmountButton = new AdvancedButton();
            this.stratAccountLookup = new AdvancedAccountLookup();
            this.remoteHostingLabel = new AdvancedLabel();
            this.remoteHostingCheckBox = new AdvancedCheckBox();
            this.symbolsLookup = new AdvancedSymbolLookup(null);
            this.stratAccountLabel = new AdvancedLabel();
            this.specifyPanel = new AdvancedPanel();
            this.storeButton = new AdvancedButton();
            this.defineStrategyButton = new AdvancedButton();
            this.tabStrip = new AdvancedTabStrip();
            this.funcPanel.SuspendLayout();
            this.strategyParamsPanel.SuspendLayout();
            this.optionsPanel.SuspendLayout();
            this.scrollablePanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.specifyPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // AdvancedLabel1
            //
            this.instrumentLabel.AntiAlias = false;
            this.instrumentLabel.BackColor = Color.Transparent;
            this.instrumentLabel.Location = new System.Drawing.Point(11, 4);
            this.instrumentLabel.Name = "instrumentLabel";
            this.instrumentLabel.Size = new System.Drawing.Size(83, 16);
            this.instrumentLabel.TabIndex = 42;
            this.instrumentLabel.Text = "Instrument:";
            //
            // periodCombo
            //
            this.periodCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.periodCombo.FocusCuesEnabled = false;
            this.periodCombo.ForeColor = Color.FromArgb(240, 240, 240);
            this.periodCombo.FormattingEnabled = true;
            this.periodCombo.DropDownHeight = 300;
            this.periodCombo.Location = new System.Drawing.Point(135, 26);
            this.periodCombo.Name = "periodCombo";
            this.periodCombo.Size = new System.Drawing.Size(165, 21);
            this.periodCombo.TabIndex = 0;
            this.periodCombo.SelectedIndexChanged += new System.EventHandler(this.PeriodChanged);
            //
            // labelX2
            //
            this.periodLabel.AntiAlias = false;
            this.periodLabel.Location = new System.Drawing.Point(11, 26);
            this.periodLabel.Name = "labelX2";
            this.periodLabel.Size = new System.Drawing.Size(133, 16);
            this.periodLabel.TabIndex = 7;
            this.periodLabel.Text = "Period:";
            //
            // labStrategy
            //
            this.strategyLabel.AntiAlias = false;
            this.strategyLabel.Location = new System.Drawing.Point(11, 8);
            this.strategyLabel.Name = "labStrategy";
            this.strategyLabel.Size = new System.Drawing.Size(156, 16);
            this.strategyLabel.TabIndex = 6;
            this.strategyLabel.Text = "You need to define strategy";
            //
            // funcPanel
            //
            this.funcPanel.Controls.Add(this.okButton);
            this.funcPanel.Controls.Add(this.cancelButton);
            this.funcPanel.Dock = DockStyle.Bottom;
            this.funcPanel.Location = new System.Drawing.Point(0, 459);
            this.funcPanel.Name = "funcPanel";
            this.funcPanel.Size = new System.Drawing.Size(392, 44);
            this.funcPanel.TabIndex = 92;
            //
            // okButton
            //
            this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Cursor = Cursors.Hand;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(175, 11);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 25);
            this.okButton.SubItemsExpandWidth = 14;
            this.okButton.TabIndex = 90;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.OkClicked);
            //
            // cancelButton
            //
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.Cursor = Cursors.Hand;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(281, 11);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 25);
            this.cancelButton.SubItemsExpandWidth = 14;
            this.cancelButton.TabIndex = 89;
            this.cancelButton.Text = "Cancel";
            //
            // strategyParamsPanel
            //
            this.strategyParamsPanel.Controls.Add(this.optionsPanel);
            this.strategyParamsPanel.Controls.Add(this.specifyPanel);
            this.strategyParamsPanel.Location = new System.Drawing.Point(5, 32);
            this.strategyParamsPanel.Name = "strategyParamsPanel";
            this.strategyParamsPanel.Padding = new Padding(1);
            this.strategyParamsPanel.Size = new System.Drawing.Size(383, 427);
            this.strategyParamsPanel.TabIndex = 94;
            //
            // groupPanel2
            //
            this.optionsPanel.Controls.Add(this.scrollablePanel);
            this.optionsPanel.Controls.Add(this.mainPanel);
            this.optionsPanel.Dock = DockStyle.Top;
            this.optionsPanel.Location = new System.Drawing.Point(1, 55);
            this.optionsPanel.Name = "groupPanel2";
            this.optionsPanel.Size = new System.Drawing.Size(381, 370);
            this.optionsPanel.TabIndex = 93;
            this.optionsPanel.Text = "Strategy options";
            //
            // scrollablePanelNew1
            //
            this.scrollablePanel.AutoScroll = true;
            this.scrollablePanel.GetInternalControlsCollection().Add(this.extParamsPanel);
            this.scrollablePanel.Dock = DockStyle.Top;
            this.scrollablePanel.Location = new System.Drawing.Point(0, 93);
            this.scrollablePanel.Name = "scrollablePanelNew1";
            this.scrollablePanel.Size = new System.Drawing.Size(379, 259);
            this.scrollablePanel.TabIndex = 45;
            this.scrollablePanel.Text = "scrollablePanelNew1";
            //
            // extParamsPanel
            //
            this.extParamsPanel.AutoSize = true;
            this.extParamsPanel.ColumnCount = 3;
            this.extParamsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.extParamsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.extParamsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.extParamsPanel.Dock = DockStyle.Top;
            this.extParamsPanel.Location = new System.Drawing.Point(0, 0);
            this.extParamsPanel.Name = "extParamsPanel";
            this.extParamsPanel.Padding = new Padding(2, 0, 30, 0);
            this.extParamsPanel.RowCount = 1;
            this.extParamsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 380F));
            this.extParamsPanel.Size = new System.Drawing.Size(362, 380);
            this.extParamsPanel.TabIndex = 44;
            this.extParamsPanel.Visible = false;
            //
            // panel1
            //
            this.mainPanel.Controls.Add(this.stratAmountButton);
            this.mainPanel.Controls.Add(this.stratAccountLookup);
            this.mainPanel.Controls.Add(this.remoteHostingLabel);
            this.mainPanel.Controls.Add(this.remoteHostingCheckBox);
            this.mainPanel.Controls.Add(this.symbolsLookup);
            this.mainPanel.Controls.Add(this.periodCombo);
            this.mainPanel.Controls.Add(this.stratAccountLabel);
            this.mainPanel.Controls.Add(this.instrumentLabel);
            this.mainPanel.Controls.Add(this.periodLabel);
            this.mainPanel.Dock = DockStyle.Top;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "panel1";
            this.mainPanel.Size = new System.Drawing.Size(379, 93);
            this.mainPanel.TabIndex = 43;
            //
            // StratAmountButton
            //
            this.stratAmountButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.stratAmountButton.Location = new System.Drawing.Point(305, 65);
            this.stratAmountButton.Name = "StratAmountButton";
            this.stratAmountButton.Size = new System.Drawing.Size(21, 21);
            this.stratAmountButton.SubItemsExpandWidth = 14;
            this.stratAmountButton.TabIndex = 97;
            this.stratAmountButton.Click += new System.EventHandler(this.StratAmountClicked);
            //
            // stratAccountLookup
            //
            this.stratAccountLookup.HideAllAccountsIfEnabled = true;
            this.stratAccountLookup.Location = new System.Drawing.Point(135, 66);
            this.stratAccountLookup.MinimumSize = new Size(47, 21);
            this.stratAccountLookup.Name = "stratAccountLookup";
            this.stratAccountLookup.Size = new System.Drawing.Size(165, 21);
            this.stratAccountLookup.TabIndex = 46;
            this.stratAccountLookup.Text = "lookup1";
            //
            // labIsRemoteHost
            //
            this.remoteHostingLabel.AntiAlias = false;
            this.remoteHostingLabel.Location = new System.Drawing.Point(11, 48);
            this.remoteHostingLabel.Name = "labIsRemoteHost";
            this.remoteHostingLabel.Size = new System.Drawing.Size(118, 16);
            this.remoteHostingLabel.TabIndex = 45;
            this.remoteHostingLabel.Text = "Is remote hosting:";
            //
            // chIsRemotingHosting
            //
            this.remoteHostingCheckBox.Location = new System.Drawing.Point(133, 48);
            this.remoteHostingCheckBox.Name = "chIsRemotingHosting";
            this.remoteHostingCheckBox.Size = new System.Drawing.Size(19, 19);
            this.remoteHostingCheckBox.TabIndex = 44;
            //
            // symbolsLookup
            //
            this.symbolsLookup.Location = new System.Drawing.Point(135, 4);
            this.symbolsLookup.MinimumSize = new Size(47, 21);
            this.symbolsLookup.Name = "symbolsLookup";
            this.symbolsLookup.Size = new System.Drawing.Size(165, 21);
            this.symbolsLookup.TabIndex = 43;
            this.symbolsLookup.Text = "lookup1";
            //
            // stratAccountLabel
            //
            this.stratAccountLabel.AntiAlias = false;
            this.stratAccountLabel.BackColor = Color.Transparent;
            this.stratAccountLabel.Location = new System.Drawing.Point(11, 69);
            this.stratAccountLabel.Name = "stratAccountLabel";
            this.stratAccountLabel.Size = new System.Drawing.Size(156, 16);
            this.stratAccountLabel.TabIndex = 42;
            this.stratAccountLabel.Text = "Strategy account:";
            //
            // groupPanel1
            //
            this.specifyPanel.Controls.Add(this.storeButton);
            this.specifyPanel.Controls.Add(this.strategyLabel);
            this.specifyPanel.Controls.Add(this.defineStrategyButton);
            this.specifyPanel.Dock = DockStyle.Top;
            this.specifyPanel.Location = new System.Drawing.Point(1, 1);
            this.specifyPanel.Name = "groupPanel1";
            this.specifyPanel.Size = new System.Drawing.Size(381, 54);
            this.specifyPanel.TabIndex = 92;
            this.specifyPanel.Text = "Specify strategy";
            //
            // butDefineStrategy
            //
            this.defineStrategyButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.defineStrategyButton.Cursor = Cursors.Hand;
            this.defineStrategyButton.Location = new System.Drawing.Point(188, 3);
            this.defineStrategyButton.Name = "butDefineStrategy";
            this.defineStrategyButton.Size = new System.Drawing.Size(114, 23);
            this.defineStrategyButton.SubItemsExpandWidth = 14;
            this.defineStrategyButton.TabIndex = 89;
            this.defineStrategyButton.Text = "Define strategy";
            this.defineStrategyButton.Click += new System.EventHandler(this.DefineStrategyClicked);
            //
            // tabStrip
            //
            this.tabStrip.CanReorderTabs = false;
            this.tabStrip.Dock = DockStyle.Top;
            this.tabStrip.Location = new System.Drawing.Point(0, 0);
            this.tabStrip.Name = "tabStrip";
            this.tabStrip.Text = "tabStrip";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(392, 503);
            this.Controls.Add(this.funcPanel);
            this.Controls.Add(this.strategyParamsPanel);
            this.Controls.Add(this.tabStrip);
            this.Name = "StrategyParamsScreen";
            this.Text = "StrategyParamsScreen";
            this.funcPanel.ResumeLayout(false);
            this.strategyParamsPanel.ResumeLayout(false);
            this.optionsPanel.ResumeLayout(false);
            this.scrollablePanel.ResumeLayout(false);
            this.scrollablePanel.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            this.specifyPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
