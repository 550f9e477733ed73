/*
 * Shows performance figures for a builder script runtime in a container of a data table and a
 * chart. The runtime is held in a DataSeriesBase provider as its Item. The constructor switches
 * both views between algo and non-algo rows and periods according to isAlgo. The data is refreshed
 * when the runtime is assigned, and on populate while the runtime visualizes backtesting.
 * RecalculateTotal also refreshes it, but only once the runner has completed. destroy disposes the
 * provider, after which the runtime can no longer be read or set.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AccountPerformanceUi;
using App.Panels;
using Builder;
using Controls2;
using Core2;
using OrderEntry2;
using PerformanceModel;
using RssManagement;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountPerfomanceControl = com.TalnoNor.Trading.controls.element.AccountPerfomanceControl;

namespace BuilderPanels
{
    [ScreenName("BuilderPerformancePanel")]
    public partial class PerformancePanel : App.Panels.AccountPerformancePanel, IPanel
    {
        public override Indicators.IScriptRuntime CurrentPerformItems
        {
            get
            {
                if (this.dataProvider != null)
                    return this.dataProvider.Item;
                return null;
            }
            set
            {
                // After destroy the provider is null, so an assigned runtime is dropped and the
                // getter returns null.
                if (this.dataProvider != null)
                {
                    this.dataProvider.Item = value;
                    UpdateData(true);
                }
            }
        }
        #region Contstructors
        public PerformancePanel(AppContext app, Boolean isAlgo) : base(app)
        {
            // runner is null without a BuilderManager instance, and RecalculateTotal then never
            // refreshes.
            runner = BuilderManager.Instance?.Runner;
            this.isAlgoPerfomance = isAlgo;

            HelpTopic = "BuilderPerformancePanel.helpIndex";
            ((PerformanceContainer)performanceControl).ApplyAlgoMode(isAlgo);
            ThemeChanged();
            Localize();
            ScrollAllowed = false;
            MoveAllowed = false;
            CanAutoHide = false;
            AllowsFilter = false;
            UpdateData(true);
        }
        #endregion
        #region Common Properties
        protected override void InitializeAccountPerfomanceControl()
        {
            // Creating a PerformanceContainer here is what the cast in the constructor's
            // ApplyAlgoMode call relies on.
            performanceControl = new PerformanceContainer(this.Application, this.Application?.GetSettings());
            performanceControl.Dock = DockStyle.Fill;
            contentPanel.GetControls().Add(performanceControl);
        }

        public override void populate()
        {
            base.populate();
            // Refreshes only for a runtime that visualizes backtesting; otherwise base.populate
            // alone runs.
            if (dataProvider?.Item != null && dataProvider.Item.VisualizeBacktesting)
            {
                UpdateData(true);
            }
        }

        public override String ToString()
        {
            return "BUILDERPERFORMANCEPANEL";
        }
        public override String PanelHeader => Charting.Localization2.Translate("builder.performancePanel");

        protected override void InitializeDataProvider()
        {
            // The provider starts with a null item, so the panel has no runtime until
            // CurrentPerformItems is assigned.
            dataProvider = new global::AccountPerformance.DataSeriesBase(null);
        }
        #endregion
        #region Top panel
        protected override void InitializeTopPanel()
        {
            ShowToolBar = false;
            ConfigButtonVisible = false;
        }
        #endregion
        public override void destroy()
        {
            runner = null;
            // The provider is disposed and cleared before base.destroy runs.
            dataProvider?.Dispose();
            dataProvider = null;
            base.destroy();
        }
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            // Refresh happens only when a backtesting runtime is set and a runner exists and has
            // completed, so totals recalculated mid-run do not reload the data.
            if (dataProvider?.Item != null && dataProvider.Item.VisualizeBacktesting && runner != null
                && runner.IsCompleted)
            {
                UpdateData(true);
            }
        }
        public class PerformanceContainer : AccountPerformanceUi.AccountPerformancePanel
        {
            public PerformanceContainer(AppContext app, SessionSettings settings) : base(app, settings)
            {
            }
            /// <summary>
            /// These factory properties create the derived chart and data controls, so the casts in
            /// ApplyAlgoMode hold for controls built through them.
            /// </summary>
            protected override AccountPerformanceChartControl CreateChartControl => new PerformanceChartControl(FApp);

            protected override AccountPerformanceDataView CreateDataControl => new PerformanceDataControl(AppSettings);
            public void ApplyAlgoMode(Boolean isAlgo)
            {
                ((PerformanceDataControl)DataControl).ApplyAlgoToData(isAlgo);
                ((PerformanceChartControl)ChartControl).ApplyAlgoToChart(isAlgo);
            }
        }
        public class PerformanceDataControl : AccountPerformanceDataView
        {
            public PerformanceDataControl(SessionSettings settings) : base(settings)
            {
                // With margin trading, the last header cell is replaced by three cells: Gross P/L,
                // Projected balance and Open P/L. Without margin trading the header is hidden.
                if (Utils.isMarginTrading)
                {
                    header.Cells.Remove(header.Cells.Last());
                    header.Cells.Add(new PerformanceColumnInfo("", @"Gross P/L", "", "panel.AccountPerformance.GrossP/L", "panel.AccountPerformance.GrossP/L.Tooltip"));
                    header.Cells.Add(new PerformanceColumnInfo("", @"Projected balance", "", "panel.AccountPerformance.ProjectedBlanace", "panel.AccountPerformance.ProjectedBlanace.Tooltip"));
                    header.Cells.Add(new PerformanceColumnInfo("", @"Open P/L", "", "panel.AccountPerformance.OpenP/L", "panel.AccountPerformance.OpenP/L.Tooltip"));
                }
                else
                    header.Visible = false;
            }
            public void ApplyAlgoToData(Boolean isAlgo)
            {
                // The first two header cells report data only in algo mode.
                header.Cells[0].HasData = isAlgo;
                header.Cells[1].HasData = isAlgo;

                // Rows that are not AccountPerformanceRow, or have a type outside these five, keep
                // their current state; example: with isAlgo true a NetPL row is hidden and a
                // GrossPL row shown.
                for (Int32 i = 0; i < table.Rows.Count; i++)
                {
                    AccountPerformanceRow row = table.Rows[i].Item as AccountPerformanceRow;
                    if (row != null)
                    {
                        switch (row.DataType)
                        {
                            case AccountPerfomanceControl.AccountPerfomanceDataType.NetPL:
                            case AccountPerfomanceControl.AccountPerfomanceDataType.Fee:
                                {
                                    // Net P/L and Fee take the value !isAlgo, while Gross P/L,
                                    // Projected balance and Open P/L take isAlgo; the chained
                                    // assignment gives HasData and calc the same value, and
                                    // Hidden the opposite one.
                                    table.Rows[i].Hidden = !(row.HasData = row.calc = !isAlgo);
                                }
                                break;
                            case AccountPerfomanceControl.AccountPerfomanceDataType.GrossPL:
                            case AccountPerfomanceControl.AccountPerfomanceDataType.ProjectedBalance:
                            case AccountPerfomanceControl.AccountPerfomanceDataType.OpenPLFor100:
                                {
                                    table.Rows[i].Hidden = !(row.HasData = row.calc = isAlgo);
                                }
                                break;
                        }

                    }
                }
                // After all rows change, the table processes updates, refreshes group alerts and
                // repaints once.
                table.ProcessUpdates();
                table.RefreshGroupAlerts();
                table.RequestRepaint();
            }
        }
        public class PerformanceChartControl : AccountPerformanceChartControl
        {
            public PerformanceChartControl(AppContext app) : base(app)
            {
                // The chart is set to support resizing while it has no data.
                SupportResizeNoData = true;
            }
            public void ApplyAlgoToChart(Boolean isAlgo)
            {
                // Only non-algo mode changes the period list; with isAlgo true it is left as
                // built.
                if(!isAlgo)
                {
                    for (Int32 i = 0; i < comboPeriod.Items.Count; i++)
                    {
                        Utils.ComboItem item = (Utils.ComboItem)comboPeriod.Items[i];
                        if (item != null && (ChartKind)item.value == ChartKind.Fee)
                        {
                            // The loop returns right after the removal, so at most one Fee entry
                            // is removed and the shifted items are not visited.
                            comboPeriod.Items.Remove(item);
                            return;
                        }
                    }
                }
            }
        }
    }
}
