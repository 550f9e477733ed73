/*
 * A right-docked panel with two read-only tables of risk data. A one-row daily loss limit table
 * sits at the top, then a 15-pixel spacer, and a risk rules table fills the rest. ReloadRows
 * rebuilds both tables from the RiskInfoManager. It also rewrites the max-risk-per-trade column
 * title so the account currency is appended. RefreshGrids pushes pending updates to both tables.
 * ThemeChanged and Localize pass theme and language changes on to the tables.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Core2;
using QuickTableControls;
using Resources;
using RiskManagement;
using RiskTableItems;

namespace App.Trading.Protective
{
    internal class RiskRulesPanel : UserControl, IThemeAware, ILocalizable
    {
        private SessionSettings _settings;
        private QuickTable dailyLossTable;
        private QuickTable riskRulesTable;
        private RiskInfoManager _riskInfoManager;
        private IContainer components;

        public RiskRulesPanel(SessionSettings settings, RiskInfoManager riskInfoManager)
        {
            _settings = settings;
            _riskInfoManager = riskInfoManager;
            InitializeComponent ();
            
            // The panel's own width comes from AdjustWidth, not from its content.
            Dock = DockStyle.Right;
            Padding = new Padding(0, 12, 0, 12);
            
            dailyLossTable = new QuickTable();
            // The parameterless item holds no data, but it carries the same static column
            // definitions that real daily loss rows use.
            dailyLossTable.BindTable(new DailyLossLimitItem(), null);
            dailyLossTable.HideSearchPanel = false;
            dailyLossTable.HeaderVisible = true;
            dailyLossTable.DisplayMode = TableSelectionMode.None;
            dailyLossTable.AllowTotal = false;
            dailyLossTable.ColumnMenuButtonVisible = false;
            dailyLossTable.ColumnTitlesClickable = false;
            dailyLossTable.ColoringRowsEnabled = false;
            dailyLossTable.CheckBoxes = false;
            dailyLossTable.ColumnSelection = ColumnSelectMode.Single;
            dailyLossTable.Dock = DockStyle.Top;
            dailyLossTable.TabStop = false;
            dailyLossTable.EnableStyles = true;
            dailyLossTable.EnableGridLines = false;
            dailyLossTable.Height = 42;
            
            riskRulesTable = new QuickTable();
            riskRulesTable.BindTable(new RiskRuleItem(), null);
            riskRulesTable.HideSearchPanel = false;
            riskRulesTable.HeaderVisible = true;
            riskRulesTable.DisplayMode = TableSelectionMode.None;
            riskRulesTable.AllowTotal = false;
            riskRulesTable.ColumnMenuButtonVisible = false;
            riskRulesTable.ColumnTitlesClickable = false;
            riskRulesTable.ColoringRowsEnabled = false;
            riskRulesTable.CheckBoxes = false;
            riskRulesTable.ColumnSelection = ColumnSelectMode.Single;
            riskRulesTable.Dock = DockStyle.Fill;
            riskRulesTable.TabStop = false;
            riskRulesTable.EnableStyles = true;
            riskRulesTable.EnableGridLines = false;
            
            // WinForms docks the last-added control first, so the daily loss table takes the top
            // and the spacer goes below it. The rules table, added first, fills what remains;
            // reordering these Add calls changes the layout.
            Controls.Add(riskRulesTable);
            Controls.Add(new Panel() { Height = 15, Dock = DockStyle.Top });
            Controls.Add(dailyLossTable);
            
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Width is the parent width minus 342, so a 600-pixel parent gives 258. A detached panel
        /// whose result is exactly 0 gets 290 instead.
        /// </summary>
        public void AdjustWidth(int parentWidth, bool isDetached)
        {
            int newWidth = parentWidth - 342;
            if (isDetached && newWidth == 0)
            {
                newWidth = 290;
            }
            
            Width = newWidth;
        }

        public void ReloadRows()
        {
            dailyLossTable.ResetRows();
            // The literal is stored as the row's localization key and also becomes its ItemId; the
            // first column shows its localized text.
            dailyLossTable.GetOrCreateRow(new DailyLossLimitItem("Daily loss limit", _riskInfoManager.GetDailyLossLimitInfo(), _settings));
            riskRulesTable.ResetRows();
            // There is one row per rule index. Each row reads its values from the manager by that
            // index, and its ItemId is the index as a string.
            for(int i=0; i<_riskInfoManager.GetRuleCount(); i++)
            {
                riskRulesTable.GetOrCreateRow(new RiskRuleItem(_riskInfoManager, i, _settings));
            }
            
            // The currency may have changed along with the data, so the column title is rebuilt
            // after every reload.
            RefreshMaxRiskPerTradeHeader();
        }

        public void ThemeChanged()
        {
            if (dailyLossTable != null)
            {
                dailyLossTable.ThemeChanged();
                // The table border is set to the window background colour.
                dailyLossTable.BorderColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
            }
            
            if (riskRulesTable != null)
            {
                riskRulesTable.ThemeChanged();
                riskRulesTable.BorderColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
            }
        }

        public void Localize()
        {
            dailyLossTable?.Localize();
            riskRulesTable?.Localize();
            // Runs after the tables localize so the title keeps its currency suffix.
            RefreshMaxRiskPerTradeHeader();
        }
        
        public void RefreshGrids()
        {
            // Pushes the latest row values into both grids.
            dailyLossTable.ProcessUpdates();
            riskRulesTable?.ProcessUpdates();
        }
        
        private void RefreshMaxRiskPerTradeHeader()
        {
            if (riskRulesTable == null)
                return;
            
            string maxRiskPerTradeKey = "panel.RiskCalculator.RiskRuleItem.MaxRiskPerTrade";
            // The same key both finds the column and looks up its localized title. The method
            // returns early if the table or the column is missing.
            QuickTableColumn header = riskRulesTable.FindColumn(maxRiskPerTradeKey);
            if (header == null)
                return;
            
            string localizedText = Localizer.GetString(maxRiskPerTradeKey);
            string currency = _riskInfoManager.GetCurrency();
            // With currency "USD" the title becomes "<title>, USD"; with a null or empty currency
            // it is the localized title alone.
            header.HeaderText = !string.IsNullOrEmpty(currency) 
                ? $"{localizedText}, {currency}" 
                : localizedText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
