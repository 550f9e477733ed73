/*
 * A Windows Forms panel that edits a strategy's optimization setup and shows the results. Three
 * editable tables (variables, limits and targets) are filled from the script's BackTestSettings
 * and write edits back, either through CurrentSettings or through scriptItem and its
 * OptimizationSettings entries. The shared runner reports results through events. Those handlers
 * add rows to the optimization or walk-forward table and set only the chartDirty and
 * optimizationIndexesDirty flags; RefreshChartIfNeeded and RefreshOptionsState act on those flags
 * later. The constructor subscribes to the runner and ReleaseResources unsubscribes, so the two
 * must stay paired. Setting ScriptItem rebuilds every table, and ViewMode picks the result table
 * that the delete, export, clear and apply commands work on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AccountSelection;
using Bindings2;
using Builder;
using ChartActions;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.builder.cache;
using com.TalnoNor.Trading.util;
using Common;
using Controls2;
using Optimization;
using OptimizerChartData;
using OptimizerCharts;
using AdvancedCharts;
using Performance;
using ProjectWizard;
using QuickTableControls;
using Resources;
using RssManagement;
using Runtime.Shared;
using ScriptParameters;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;

namespace BuilderPanels
{
    using PropertyHelper = Indicators.ScriptIndicator;
    using GroupedParameterRange = Optimization.ListParameter;
    using ParameterRange = Optimization.OptimizationParameter2;
    using OptimizedParameter = Bytecode.InputItem;
    using GroupRow = QuickTableControls.GroupRow;
    [ScreenName("AdvancedVerticalScrollbar")]
    public partial class OptimizerPanel : UserControl, IThemeable, CellBase
    {
        /// <summary>
        /// Identifier created once in the constructor by GuidFactory and never reassigned
        /// afterwards.
        /// </summary>
        public string Guid => guid;

        /// <summary>
        /// The settings object the panel edits. It can differ from CurrentSettings, which always
        /// reads the app's active item.
        /// </summary>
        public BackTestSettings ScriptItem
        {
            get { return scriptItem; }
            set
            {
                // The field must be assigned before RebuildVariables runs, because the rebuild
                // reads parameters, constraints, optimization settings and stored results from it.
                scriptItem = value;
                // RebuildVariables marshals itself onto the UI thread when needed, so this setter
                // can be called from a worker thread. In that case the rebuild runs later rather
                // than before the setter returns.
                RebuildVariables();
            }
        }

        /// <summary>
        /// Builds a new list on each read, in table row order, taking the OptTarget from each
        /// TargetRow. Assigning it to Targets hands the settings a fresh list rather than the
        /// table's own storage.
        /// </summary>
        private List<OptTarget> TargetList
        {
            get
            {
                List<OptTarget> list = new List<OptTarget>();
                foreach (TableRow row in targetsTable.Rows)
                {
                    // Every row in this table is expected to hold a TargetRow, because
                    // RefreshTargetsTable is the only code shown that adds rows to it.
                    list.Add(((TargetRow)row.Item).Target);
                }

                return list;
            }
        }

        /// <summary>
        /// Read on every use, so it follows the app's current selection. It can be null when no
        /// item is active, and most callers check for that.
        /// </summary>
        private BackTestSettings CurrentSettings => Charting.AppContext.Instance.ActiveItem;

        /// <summary>
        /// Switches the panel between optimization and walk-forward display. Every method that
        /// picks a table by viewMode treats any value other than Optimization as walk-forward.
        /// </summary>
        public FilePerformanceType ViewMode
        {
            get { return viewMode; }
            set
            {
                viewMode = value;
                // Tab 0 is the chart tab, the first tab added in the constructor. The chart plots
                // only resultsTable, so the tab is hidden in walk-forward mode.
                tabStrip.TabItems[0].Visible = viewMode == FilePerformanceType.Optimization;
                resultsTable.Visible = viewMode == FilePerformanceType.Optimization;
                walkForwardTable.Visible = viewMode == FilePerformanceType.WalkForward;
                tabStrip.Refresh();
                // parentPanel is the panel passed to the constructor. The search control is
                // re-bound so that it filters whichever result table is now visible.
                if (parentPanel != null)
                {
                    parentPanel.SetUpSearchControl(viewMode == FilePerformanceType.Optimization ? resultsTable : walkForwardTable, null, false);
                }
            }
        }

        /// <summary>
        /// Handles the remove button in column 3 of a limit row; the constructor wires it to
        /// limitsTable.AfterButtonItem.
        /// </summary>
        private void OnLimitRemoved(ITableItem item, int index)
        {
            // The row is dropped from the table before SyncConstraints runs, so the rebuilt
            // constraint list no longer holds this constraint.
            changedLimits.Remove(item);
            limitsTable.RemoveRow(item.ItemId);
            SyncConstraints();

            // The constraint is also removed from scriptItem's own list, but only if that list
            // still contains it. A list that SyncConstraints has just replaced will not.
            if (item is ConstraintItem constr && constr.Constraint != null && scriptItem.Constraints.Contains(constr.Constraint))
            {
                scriptItem.Constraints.Remove(constr.Constraint);
            }
        }

        /// <summary>
        /// Rebuilds the active item's Constraints from the limits table, in row order, as a
        /// brand-new list. Rows that are not ConstraintItem are skipped. With no active item,
        /// nothing is written.
        /// </summary>
        private void SyncConstraints()
        {
            var list = new List<ValueConstration>();
            foreach (TableRow row in limitsTable.Rows)
            {
                ConstraintItem constr = row.Item as ConstraintItem;
                if (constr != null)
                {
                    list.Add(constr.Constraint);
                }
            }

            if (CurrentSettings != null)
            {
                CurrentSettings.Constraints = list;
            }
        }

        /// <summary>
        /// Applies one cell edit to a constraint, records it as changed and pushes the whole
        /// constraint list back to the active item.
        /// </summary>
        private void OnLimitEdited(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            ConstraintItem constr = (ConstraintItem)item;

            // index is the edited column. SetConstraintValue maps that column onto the
            // constraint's fields.
            constr.SetConstraintValue(index, value);

            // Removing and then adding keeps one entry per item in changedLimits and moves the
            // most recently edited item to the end.
            changedLimits.Remove(item);
            changedLimits.Add(item);

            SyncConstraints();

            // Re-reads the item into its row so the cells show the value as the constraint stored
            // it, not only as typed.
            constr.Row.RefreshColumns(constr);
            limitsTable.RequestRepaint();
        }

        /// <summary>
        /// Applies a target cell edit, writes all targets back to the active item, and then
        /// re-derives the targets check-all box.
        /// </summary>
        private void OnTargetEdited(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            TargetRow targetRow = (TargetRow)item;

            targetRow.SetTargetValue(index, value);

            targetRow.Row.RefreshColumns(targetRow);
            targetsTable.RequestRepaint();

            // Assigned after the row refresh, so the new list already contains the edited value.
            CurrentSettings.Targets = TargetList;

            // Counts targets whose show flag is set. The box is ticked only when every row is
            // shown and the box is enabled. For example, 5 of 6 shown leaves it unticked.
            int c = 0;

            for (int i = 0; i < targetsTable.Rows.Count; i++)
            {
                TargetRow targetRow2 = targetsTable.Rows[i].Item as TargetRow;
                if (targetRow2 != null && targetRow2.Target.show)
                {
                    c++;
                }
            }

            // suppressCheckAll makes OnTargetsCheckAllChanged return at once, so setting Checked
            // here does not push the box's state back onto every row.
            suppressCheckAll = true;
            targetsCheckAllCheckBox.Checked = c == targetsTable.Rows.Count && targetsCheckAllCheckBox.Enabled;
            suppressCheckAll = false;
        }

        /// <summary>
        /// Applies a variable cell edit. A precision edit (column 4) reshapes and rounds the min
        /// and max cells. Afterwards the check-all box is re-derived and the item's range is saved
        /// to the script's settings.
        /// </summary>
        private void OnVariableEdited(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            OptimizerItem optimizerItem = (OptimizerItem)item;

            optimizerItem.SetOptimizerValue(index, value);

            // Column 4 is the precision cell, which SetupVariableRow creates only for Double
            // parameters.
            if (index == 4)
            {
                TableRow r = variablesTable.FindRow(item.ItemId);

                if (r != null)
                {
                    // Columns 2 and 3 are the range's lower and upper cells, which
                    // SetupVariableRow set up with the same precision. Here they are updated to
                    // the new precision.
                    r.Cells[2, true].Style.DecimalPlaces = optimizerItem.Parameter.Precision;
                    r.Cells[3, true].Style.DecimalPlaces = optimizerItem.Parameter.Precision;

                    // With precision p the step is 10^-p. For example, precision 2 gives an
                    // increment of 0.01 and precision 0 gives 1.
                    r.Cells[2, true].Style.Increment = (decimal)Math.Pow(10, -optimizerItem.Parameter.Precision);
                    r.Cells[3, true].Style.Increment = (decimal)Math.Pow(10, -optimizerItem.Parameter.Precision);

                    // This replaces the descriptor-based minimum that SetupVariableRow set with
                    // 10^-p. For example, precision 3 makes 0.001 the smallest value the editor
                    // accepts.
                    r.Cells[2, true].Style.Minimum = (decimal)Math.Pow(10, -optimizerItem.Parameter.Precision);
                    r.Cells[3, true].Style.Minimum = (decimal)Math.Pow(10, -optimizerItem.Parameter.Precision);

                    // Existing cell values are rounded to the new precision. For example, 12.3456
                    // becomes 12.35 at precision 2. The rounded values are written through
                    // SetOptimizerValue so the item and the cells agree.
                    if (r.Cells[2, true].Value is double)
                    {
                        optimizerItem.SetOptimizerValue(2, Math.Round((double)r.Cells[2, true].Value, optimizerItem.Parameter.Precision));
                    }

                    if (r.Cells[3, true].Value is double)
                    {
                        optimizerItem.SetOptimizerValue(3, Math.Round((double)r.Cells[3, true].Value, optimizerItem.Parameter.Precision));
                    }

                    // Pushes the item's rounded values back into the row's cells.
                    r.updateItem(optimizerItem);
                }
            }

            optimizerItem.Row.RefreshColumns(optimizerItem);

            variablesTable.RequestRepaint();

            // Same all-enabled test as for targets. The box is ticked only when every variable row
            // is enabled.
            int c = 0;

            for (int i = 0; i < variablesTable.Rows.Count; i++)
            {
                OptimizerItem optimizerItem2 = variablesTable.Rows[i].Item as OptimizerItem;

                if (optimizerItem2 != null && optimizerItem2.Enabled)
                {
                    c++;
                }
            }

            suppressCheckAll = true;
            variablesCheckAllCheckBox.Checked = c == variablesTable.Rows.Count && variablesCheckAllCheckBox.Enabled;
            suppressCheckAll = false;

            // Column 0 edits call UpdateColumnHeaders, which shows a parameter's result column
            // only while its item is Enabled.
            if (index == 0)
            {
                UpdateColumnHeaders();
            }

            // Saving happens last, so the stored Min, Max and Precision are the rounded values.
            SaveVariableSettings(optimizerItem);
        }

        /// <summary>
        /// Copies a variable's Use flag, Min, Max and Precision into the script's matching
        /// OptimizationSettings entry. RebuildVariables reads those same four fields back, so edits
        /// survive a rebuild.
        /// </summary>
        private void SaveVariableSettings(OptimizerItem paramItem)
        {
            try
            {
                InputVarDescriptorOptimizatorSettings inputVarDescriptorOptimizatorSettings = null;
                // Entries are matched by Name against the descriptor's Address, and the first
                // match wins. If no entry matches, nothing is saved; no new entry is created here.
                for (int i = 0; i < scriptItem.OptimizationSettings.Count; i++)
                {
                    if (scriptItem.OptimizationSettings[i].Name == paramItem.Descriptor.Address)
                    {
                        inputVarDescriptorOptimizatorSettings = scriptItem.OptimizationSettings[i];
                        break;
                    }
                }

                // Any exception in the lookup or the copy is swallowed, so a failed save never
                // interrupts the edit that triggered it.
                if (inputVarDescriptorOptimizatorSettings != null)
                {
                    inputVarDescriptorOptimizatorSettings.Use = paramItem.Enabled;
                    inputVarDescriptorOptimizatorSettings.Min = paramItem.Parameter.Min;
                    inputVarDescriptorOptimizatorSettings.Max = paramItem.Parameter.Max;
                    inputVarDescriptorOptimizatorSettings.Precision = paramItem.Parameter.Precision;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The panel that hosts both result tables. The constructor docks resultsTable and
        /// walkForwardTable into it.
        /// </summary>
        internal Control TablePanel => tablePanel;

        /// <summary>
        /// Builds the tab strip, the four tables, the chart and the combo boxes, and subscribes to
        /// the shared runner. ReleaseResources removes the same four runner handlers.
        /// </summary>
        public OptimizerPanel(ChartActionToolStrip popupMenu, ObbemexOptimizerPanel panel)
        {
            this.appContext = Charting.AppContext.Instance;
            // -1 means no optimization index has been chosen. OnAxisComboChanged replaces it once
            // the index combo is selected.
            optimizationIndex = -1;
            optimizationIndexes = new List<int>();
            changedLimits = new List<ITableItem>();
            guid = GuidFactory.NewGuid();
            // The designer controls must exist before any of the code below uses them.
            InitializeComponent();
            parentPanel = panel;
            tabStrip.addButton.Visible = false;
            tabStrip.actionButton.Visible = false;
            chartTab = new AdvancedTabItem("Chart");
            chartTab.AttachedControl = chartPanel;
            chartTab.AllowClose = false;
            chartTab.Tag = "TABCHART";
            tableTab = new AdvancedTabItem("Table");
            tableTab.AttachedControl = tablePanel;
            tableTab.AllowClose = false;
            tableTab.Tag = "TABTABLE";
            tabStrip.TabItems.AddTabItem(chartTab);
            tabStrip.TabItems.AddTabItem(tableTab);
            // The chart tab is selected first and then the table tab, so the panel opens with the
            // table tab selected.
            tabStrip.SelectedTabItem = chartTab;
            tabStrip.SelectedTabItem = tableTab;
            runner = BuilderManager.Instance.Runner;
            // These handlers can fire while an optimization or walk-forward run is going, and they
            // stay attached until ReleaseResources.
            runner.ResultAdded += OnResultAdded;
            runner.OptimizationFinished += OnOptimizationFinished;
            runner.WalkForward.OptimizationCompleted += OnWalkForwardResult;
            runner.WalkForward.BacktestingCompleted += OnWalkForwardResult;
            // Translated names of the 16 target kinds, in fixed order. Limit rows use this list
            // for their column 0 dropdown.
            targetNames = new List<string>();
            string[] array = new string[16]
            {
                "Profit", "GrossProfit", "ProfitFactor", "PayoffRatio", "AverageProfit", "AnnualizedGain", "MaxDrawDown", "RecoveryRatio", "SharpeRatio", "RelDrawDown",
                "Trades", "WinLossRatio", "AvgTradePerDay", "AvgWin", "AvgLoss", "ExpectedPayoff"
            };
            foreach (string key in array)
            {
                targetNames.Add(Charting.Localization2.Translate("enum.Target." + key));
            }

            // TargetNames is static on ConstraintItem, so every limit row across the app reads the
            // same list. SetupRowEditors uses it for new rows.
            ConstraintItem.TargetNames = targetNames;
            variableNames = new List<string>();
            addButton.Text = "Add limit";
            // The variables table gets its row template from a blank OptimizerItem. Its rows are
            // created later by RebuildVariables.
            variablesTable = new QuickTable();
            variablesTable.BindTable(new OptimizerItem(), panel);
            variablesTable.AfterEditItem += OnVariableEdited;
            variablesTable.PopupMenu = popupMenu;
            variablesTable.ColoringRowsEnabled = false;
            variablesTable.AllowTotal = false;
            variablesTable.ShowFilterRow = false;
            variablesPanel.Controls.Add(variablesTable);
            variablesTable.Dock = DockStyle.Fill;
            // Freezing column 0 keeps it in place while the table scrolls sideways.
            variablesTable.tableColumns[0].Frozen = true;
            limitsTable = new QuickTable();
            limitsTable.BindTable(new ConstraintItem(), panel);
            limitsTable.AfterEditItem += OnLimitEdited;
            // AfterButtonItem reports clicks on the column 3 button that SetupRowEditors styles
            // with the remove icon.
            limitsTable.AfterButtonItem += OnLimitRemoved;
            limitsTable.PopupMenu = popupMenu;
            limitsTable.AllowGrouping = false;
            limitsTable.ColoringRowsEnabled = false;
            limitsTable.AllowTotal = false;
            limitsTable.ShowFilterRow = false;
            // Column 3 is the remove button column, so it is frozen and cannot be resized.
            limitsTable.tableColumns[3].Frozen = true;
            limitsTable.tableColumns[3].Resizable = false;
            limitsPanel.Controls.Add(limitsTable);
            limitsTable.Dock = DockStyle.Fill;
            targetsTable = new QuickTable();
            targetsTable.BindTable(new TargetRow(), panel);
            targetsTable.AfterEditItem += OnTargetEdited;
            targetsTable.PopupMenu = popupMenu;
            targetsTable.ColoringRowsEnabled = false;
            targetsTable.AllowTotal = false;
            targetsPanel.Controls.Add(targetsTable);
            targetsTable.Dock = DockStyle.Fill;
            targetsTable.ShowColumnMenu = false;
            // One fixed column, with reordering, sorting and the column menu turned off, keeps
            // target rows in the order the settings list gives.
            targetsTable.FixedColumns = 1;
            targetsTable.AllowColumnReorder = false;
            targetsTable.ShowColumnMenu = false;
            targetsTable.AllowSorting = false;
            targetsTable.tableColumns[0].Frozen = true;
            // One OptimizationRow template is shared by both result tables, so they have the same
            // column set and indexes.
            resultTemplate = new OptimizationRow();
            resultsTable = new QuickTable();
            resultsTable.BindTable(resultTemplate, panel);
            // resultsTable is sorted by column 2 and walkForwardTable by column 1.
            resultsTable.SortColumnIndex = 2;
            resultsTable.ShowFilterRow = false;
            resultsTable.AllowGrouping = false;
            resultsTable.AllowMultiSelect = true;
            resultsTable.AllowDelete = true;
            resultsTable.AllowTotal = false;
            resultsTable.AllowGrouping = false;
            resultsTable.PopupMenu = popupMenu;
            resultsTable.RowDoubleClicked += OnResultDoubleClicked;
            resultsTable.RemoveSelectedItem += OnResultRemoved;
            TablePanel.Controls.Add(resultsTable);
            resultsTable.Dock = DockStyle.Fill;
            resultsTable.BringToFront();
            // Columns 34 to 37 are hidden in the optimization table. ArrangeWalkForwardColumns
            // shows them in the walk-forward table and moves them to display positions 1 to 4.
            resultsTable.tableColumns[34].Hidden = true;
            resultsTable.tableColumns[35].Hidden = true;
            resultsTable.tableColumns[36].Hidden = true;
            resultsTable.tableColumns[37].Hidden = true;
            walkForwardTable = new QuickTable();
            // The walk-forward table binds to the same template, so the column indexes used in
            // ArrangeWalkForwardColumns match resultsTable's.
            walkForwardTable.BindTable(resultTemplate, panel);
            // The walk-forward's results are kept with its search until a window ends; the table shows them.
            runner.ResultView = walkForwardTable;
            walkForwardTable.SortColumnIndex = 1;
            walkForwardTable.AllowGrouping = true;
            walkForwardTable.AllowDelete = true;
            walkForwardTable.AllowGrouping = false;
            walkForwardTable.PopupMenu = popupMenu;
            walkForwardTable.AllowMultiSelect = true;
            walkForwardTable.AllowTotal = false;
            walkForwardTable.ShowColumnMenu = false;
            walkForwardTable.Visible = false;
            TablePanel.Controls.Add(walkForwardTable);
            walkForwardTable.Dock = DockStyle.Fill;
            walkForwardTable.BringToFront();
            // Must run after walkForwardTable has been created, because the method returns early
            // while the field is null.
            ArrangeWalkForwardColumns();
            TablePanel.Dock = DockStyle.Fill;
            // The chart starts with an empty series collection. RefreshChart later supplies the X
            // and Y series.
            chart = new AdvancedObbemexOptimizerChart(new Charting.SeriesCollection());
            chart.ContextMenuStrip = new ChartActionToolStrip();
            chart.Dock = DockStyle.Fill;
            chartPanel.Controls.Add(chart);
            chart.BringToFront();
            chartPanel.Dock = DockStyle.Fill;
            yFieldComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            xFieldComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            optimIndexComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            typeGraphComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // The item order here, Line, Histogram and Point, is the order OnChartTypeChanged
            // reads values from.
            typeGraphComboBox.Items.Clear();
            typeGraphComboBox.Items.Add(new ComboItem(Charting.Localization2.Translate("ObbemexOptimizerControl.Line"), OptimizationChartType.Line));
            typeGraphComboBox.Items.Add(new ComboItem(Charting.Localization2.Translate("ObbemexOptimizerControl.Gistogramm"), OptimizationChartType.Histogram));
            typeGraphComboBox.Items.Add(new ComboItem(Charting.Localization2.Translate("ObbemexOptimizerControl.Point"), OptimizationChartType.Point));
            // Selecting index 0 raises OnChartTypeChanged. The chart already exists at this point,
            // so chartType becomes Line and chartDirty is set.
            typeGraphComboBox.SelectedIndex = 0;
            optimIndexComboBox.Visible = false;
            optimizerIndexLabel.Visible = false;
            // Column 33 is hidden in both result tables. RefreshOptimizationIndexes and
            // OnResultAdded still read its value.
            resultsTable.tableColumns[33].Hidden = true;
            walkForwardTable.tableColumns[33].Hidden = true;
            // Needs variablesTable, which now exists but is still empty. Every parameter column is
            // therefore hidden until RebuildVariables fills the table.
            UpdateColumnHeaders();
            RefreshLocalizedTexts();
            chartTopPanel.ContextMenuStrip = new ChartActionToolStrip();
        }

        /// <summary>
        /// F1 opens a localized help page whenever the selected tab has a string Tag. Both tabs
        /// carry one, and the same table help key is used for either.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (tabStrip.SelectedTabItem != null && tabStrip.SelectedTabItem.Tag is string)
            {
                string text = null;
                // Localizer.IsHidden can suppress the key. In that case text stays null and the
                // event is not marked handled.
                if (!Localizer.IsHidden("ObbemexOptimizerControl.TABTABLE.helpIndex"))
                {
                    text = Charting.Localization2.Translate("ObbemexOptimizerControl.TABTABLE.helpIndex");
                }

                // The event is marked handled only after a page has been opened, so an empty text
                // lets default help processing continue.
                if (!string.IsNullOrEmpty(text))
                {
                    ComboBoxHelper.OpenUrl(text);
                    hevent.Handled = true;
                }
            }
        }

        /// <summary>
        /// Swaps display positions in the walk-forward table. Columns 34 to 37 move to positions 1
        /// to 4 and columns 1 to 4 move to 34 to 37, while columns 0 and 5 to 33 keep their own
        /// index as position.
        /// </summary>
        public void ArrangeWalkForwardColumns()
        {
            if (walkForwardTable == null)
            {
                return;
            }

            // These four columns are hidden in resultsTable but must be visible here.
            walkForwardTable.tableColumns[34].Visible = true;
            walkForwardTable.tableColumns[35].Visible = true;
            walkForwardTable.tableColumns[36].Visible = true;
            walkForwardTable.tableColumns[37].Visible = true;
            walkForwardTable.tableColumns[1].Visible = false;
            walkForwardTable.tableColumns[1].Visible = true;
            walkForwardTable.tableColumns[0].DisplayIndex = 0;
            walkForwardTable.tableColumns[1].DisplayIndex = 34;
            walkForwardTable.tableColumns[2].DisplayIndex = 35;
            walkForwardTable.tableColumns[3].DisplayIndex = 36;
            walkForwardTable.tableColumns[4].DisplayIndex = 37;
            walkForwardTable.tableColumns[5].DisplayIndex = 5;
            walkForwardTable.tableColumns[6].DisplayIndex = 6;
            walkForwardTable.tableColumns[7].DisplayIndex = 7;
            walkForwardTable.tableColumns[8].DisplayIndex = 8;
            walkForwardTable.tableColumns[9].DisplayIndex = 9;
            walkForwardTable.tableColumns[10].DisplayIndex = 10;
            walkForwardTable.tableColumns[11].DisplayIndex = 11;
            walkForwardTable.tableColumns[12].DisplayIndex = 12;
            walkForwardTable.tableColumns[13].DisplayIndex = 13;
            walkForwardTable.tableColumns[14].DisplayIndex = 14;
            walkForwardTable.tableColumns[15].DisplayIndex = 15;
            walkForwardTable.tableColumns[16].DisplayIndex = 16;
            walkForwardTable.tableColumns[17].DisplayIndex = 17;
            walkForwardTable.tableColumns[18].DisplayIndex = 18;
            walkForwardTable.tableColumns[19].DisplayIndex = 19;
            walkForwardTable.tableColumns[20].DisplayIndex = 20;
            walkForwardTable.tableColumns[21].DisplayIndex = 21;
            walkForwardTable.tableColumns[22].DisplayIndex = 22;
            walkForwardTable.tableColumns[23].DisplayIndex = 23;
            walkForwardTable.tableColumns[24].DisplayIndex = 24;
            walkForwardTable.tableColumns[25].DisplayIndex = 25;
            walkForwardTable.tableColumns[26].DisplayIndex = 26;
            walkForwardTable.tableColumns[27].DisplayIndex = 27;
            walkForwardTable.tableColumns[28].DisplayIndex = 28;
            walkForwardTable.tableColumns[29].DisplayIndex = 29;
            walkForwardTable.tableColumns[30].DisplayIndex = 30;
            walkForwardTable.tableColumns[31].DisplayIndex = 31;
            walkForwardTable.tableColumns[32].DisplayIndex = 32;
            walkForwardTable.tableColumns[33].DisplayIndex = 33;
            // After the swap, the column at display position 1 is column 34. For example, a user
            // reading left to right sees 0, 34, 35, 36, 37, 5, 6, and so on.
            walkForwardTable.tableColumns[34].DisplayIndex = 1;
            walkForwardTable.tableColumns[35].DisplayIndex = 2;
            walkForwardTable.tableColumns[36].DisplayIndex = 3;
            walkForwardTable.tableColumns[37].DisplayIndex = 4;
            // The new DisplayIndex values take effect only after SortColumns and
            // CollectUpdateColumns are called.
            walkForwardTable.SortColumns();
            walkForwardTable.CollectUpdateColumns();
        }

        /// <summary>
        /// Adds or updates a walk-forward row for a finished optimization or backtesting step and
        /// gives it its alternating band color.
        /// </summary>
        private void OnWalkForwardResult(Indicators.IScriptRuntime strat)
        {
            // Both walk-forward events pass a runtime whose OptimizationResult is an
            // OptimizationRow. Any other type throws an invalid cast here.
            OptimizationRow optimizationRow = (OptimizationRow)strat.OptimizationResult;
            TableRow row = walkForwardTable.GetOrCreateRow(optimizationRow);
            // A row with StepIndex 0 flips the band, so all steps of one run share a color. For
            // example, steps 0,1,2,0,1 produce one band of three rows and then a second band of
            // two.
            if (optimizationRow.PerformItems.StepIndex == 0)
            {
                alternateRow = !alternateRow;
            }

            // When alternateRow is true the row keeps the default color; when it is false it gets
            // the theme's alternative row color.
            row.BackColor = (alternateRow ? Color.Empty : AppContext2.Instance.ThemeColors.Colors.TableAlternativeRowBackColor);
            walkForwardTable.RequestRepaint();
        }

        /// <summary>
        /// Rebuilds the targets table from the active item's Targets and re-derives the check-all
        /// box. With no active item the table is left empty.
        /// </summary>
        public void RefreshTargetsTable()
        {
            int num = 0;
            targetsTable.ResetRows();
            if (CurrentSettings != null)
            {
                foreach (OptTarget target in CurrentSettings.Targets)
                {
                    TargetRow row = new TargetRow(target);
                    TableRow arg = targetsTable.GetOrCreateRow(row);
                    SetupRowEditors(arg, row);
                    // Counts the targets marked as shown for the check-all test below.
                    if (target.show)
                    {
                        num++;
                    }
                }
            }

            // With zero rows, 0 == 0, so the box is ticked whenever it is enabled.
            suppressCheckAll = true;
            targetsCheckAllCheckBox.Checked = num == targetsTable.Rows.Count && targetsCheckAllCheckBox.Enabled;
            suppressCheckAll = false;
            // The sort runs after all rows have been added, not after each one.
            targetsTable.SortRowsAsync(null);
        }

        /// <summary>
        /// A double-click applies the selected row. ApplyOptimizationResult ignores its sender and
        /// args, so nulls are passed.
        /// </summary>
        private void OnResultDoubleClicked(QuickTable table, TableRow row)
        {
            ApplyOptimizationResult(null, null);
        }

        /// <summary>
        /// After rows are deleted from a table, the index list is rebuilt from
        /// scriptItem.ResultList so the index combo only offers indexes that remain.
        /// </summary>
        private void OnResultRemoved(object sender, EventArgs e)
        {
            RefreshOptimizationIndexes();
        }

        /// <summary>
        /// Runs when the runner finishes. It clears the active view's table, empties resultsTable,
        /// redraws the chart and then records completion on the item, but only if the item is the
        /// one this panel shows.
        /// </summary>
        private void OnOptimizationFinished(BackTestSettings item)
        {
            // ClearResults releases the PerformItems of the rows in the table ViewMode selects and
            // clears that view's list on the active item. resultsTable is then reset whatever the
            // view mode.
            ClearResults();
            resultsTable.ResetRows();
            RefreshChart();
            // Reference equality means results for another settings object leave this panel's item
            // untouched.
            if (item == scriptItem)
            {
                item.OptimizationCompleted = true;
                // ElementCount takes the population size that GetPopulationSize reports for the
                // finished run.
                item.ElementCount = item.GetPopulationSize();

                // Saves a snapshot of the current variable rows in table order onto the item.
                List<OptimizerItem> list = new List<OptimizerItem>();
                for (int i = 0; i < variablesTable.Rows.Count; i++)
                {
                    list.Add((OptimizerItem)variablesTable.Rows[i].Item);
                }
                item.OptimizerItems = list;
            }
        }

        /// <summary>
        /// Receives each result from the runner. It adds the row to resultsTable, records its
        /// optimization index and flags the chart for a redraw instead of drawing it at once.
        /// </summary>
        private void OnResultAdded(BackTestSettings settings, Indicators.IScriptRuntime strat)
        {
            try
            {
                // Results are dropped unless they belong to this panel's own settings object.
                if (scriptItem != settings)
                {
                    return;
                }

                if (strat == null || strat.OptimizationResult == null)
                {
                    return;
                }

                OptimizationRow optimizationRow = (OptimizationRow)strat.OptimizationResult;

                resultsTable.GetOrCreateRow(optimizationRow);

                // Column 33 holds the optimization index as a string. A value that is not a string
                // or does not parse is ignored. For example, "3" adds 3 once, and "abc" adds
                // nothing.
                object value = optimizationRow.getValue(33);
                if (value is string)
                {
                    int key = -1;
                    if (int.TryParse((string)value, out key))
                    {
                        if (!optimizationIndexes.Contains(key))
                        {
                            // The list is not sorted here; RefreshOptimizationIndexes sorts its
                            // list. The dirty flag makes RefreshOptionsState rebuild the combo
                            // later.
                            optimizationIndexes.Add(key);
                            optimizationIndexesDirty = true;
                        }
                    }
                }

                // The chart is redrawn only when RefreshChartIfNeeded runs, so a burst of results
                // costs one redraw.
                chartDirty = true;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Releases the runtime of every selected result row in the active view and removes those
        /// rows from the matching list on the active item, then asks the table to queue its
        /// removals.
        /// </summary>
        public void DeleteSelectedResults(object sender, EventArgs e)
        {
            try
            {
                BackTestSettings settings = CurrentSettings;
                List<OptimizationRow> list = new List<OptimizationRow>();
                // The walk-forward view pairs its table with TradeList and the optimization view
                // pairs with ResultList.
                QuickTable table = ((viewMode != FilePerformanceType.Optimization) ? walkForwardTable : resultsTable);
                List<ITableItem> list2 = ((viewMode != FilePerformanceType.Optimization) ? settings.TradeList : settings.ResultList);
                for (int i = 0; i < table.SelectedRows.Count; i++)
                {
                    OptimizationRow optimizationRow = table.SelectedRows[i] as OptimizationRow;
                    if (optimizationRow == null)
                    {
                        continue;
                    }

                    try
                    {
                        // A row joins the removal list only after Release succeeds, so a row whose
                        // release throws stays in the settings list.
                        optimizationRow.PerformItems.Release();
                        list.Add(optimizationRow);
                    }
                    catch
                    {
                    }
                }

                for (int j = 0; j < list.Count; j++)
                {
                    if (list2 != null)
                    {
                        list2.Remove(list[j]);
                    }
                }

                // Any exception in the whole method, including a null active item, is swallowed.
                if (table != null)
                {
                    table.QueueRemovals();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the active view's results, then rebuilds the optimization index list from what is
        /// left in scriptItem.ResultList.
        /// </summary>
        public void ResetResults(object sender, EventArgs e)
        {
            ClearResults();
            RefreshOptimizationIndexes();
        }

        /// <summary>
        /// Opens a name and value list for the single selected row, built from the columns that are
        /// currently visible. Nothing happens unless exactly one row is selected.
        /// </summary>
        public void ExportSelectedResult(object sender, EventArgs e)
        {
            try
            {
                QuickTable table = ((viewMode != FilePerformanceType.Optimization) ? walkForwardTable : resultsTable);
                // Both selection collections are checked; the code reads the row from SelectedRows
                // and the cell values from SelectedTableRows.
                if (table.SelectedRows.Count != 1)
                {
                    return;
                }

                if (table.SelectedTableRows.Count == 0)
                {
                    return;
                }

                OptimizationRow optimizationRow = table.SelectedRows[0] as OptimizationRow;
                if (optimizationRow == null || optimizationRow.PerformItems == null)
                {
                    return;
                }

                List<ComboItem> list = new List<ComboItem>();
                for (int i = 0; i < table.tableColumns.Count; i++)
                {
                    // Hidden columns are left out, so the dialog lists what the user sees, in
                    // column index order rather than display order.
                    if (table.tableColumns[i].Visible)
                    {
                        string text = table.tableColumns[i].HeaderText;
                        object value = table.SelectedTableRows[0].Item.getValue(i);
                        if (value != null)
                        {
                            // The column's kind from its ColumnParams (as at the x/y field lists) is the table column's Alignment.
                            if (table.tableColumns[i].Alignment == ColumnAlignment.Time)
                            {
                                // Time columns hold ticks. Only the time of day is shown; for
                                // example, a tick value at 14:07:09 on any date becomes
                                // "14:07:09".
                                value = new DateTime((long)value).ToString("HH:mm:ss");
                            }
                            else if (table.tableColumns[i].Alignment != ColumnAlignment.Text)
                            {
                                // Any column that is not text is converted to double and rounded
                                // to 2 places. For example, 1.23456 becomes 1.23.
                                value = Math.Round(Convert.ToDouble(value), 2);
                            }
                        }

                        list.Add(new ComboItem(text, value));
                    }
                }

                // The suggested name is "OptimizeItem_" followed by the server time formatted as
                // day_month_year_(hour_minute_second).
                string text2 = "OptimizeItem_" + Utils.ServerTime.ToString("dd_MMM_yyyy_(HH_mm_ss)");
                ResultViewDialog.ShowList(list, false, text2);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Queues RecolorWalkForwardRows as a background job. That method re-posts itself to the UI
        /// thread before touching rows.
        /// </summary>
        private void RecolorWalkForwardRowsAsync()
        {
            Utils.QueueJob(new Charting.WorkItem(new WaitCallback(RecolorWalkForwardRows), null));
        }

        /// <summary>
        /// Queued as a background job and carried out on the UI thread. It re-sorts the rows, then repeats the same run-by-run
        /// alternation as OnWalkForwardResult over every row. Group rows are skipped and keep their
        /// own color.
        /// </summary>
        private void RecolorWalkForwardRows(object obj)
        {
            // When called off the UI thread, it posts itself with BeginInvoke and returns. The
            // recoloring then runs later on the UI thread.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new WaitCallback(RecolorWalkForwardRows), obj);
                return;
            }

            try
            {
                // The sort comes first so that bands follow the rows' sorted order.
                walkForwardTable.SortRowsAsync(null);
                Color tableAlternativeRowBackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeRowBackColor;
                for (int i = 0; i < walkForwardTable.Rows.Count; i++)
                {
                    TableRow row = walkForwardTable.Rows[i];
                    // Group rows carry no OptimizationRow, so casting them would fail.
                    if (!(row is GroupRow))
                    {
                        if (((OptimizationRow)row.Item).PerformItems.StepIndex == 0)
                        {
                            alternateRow = !alternateRow;
                        }

                        row.BackColor = (alternateRow ? Color.Empty : tableAlternativeRowBackColor);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Makes the selected result current. Its runtime goes to every IPanel and to the
        /// resultApplied callback, and its parameter values are copied into scriptItem. The app
        /// then switches to Backtest mode and the backtester panel is loaded with the item.
        /// </summary>
        public void ApplyOptimizationResult(object sender, EventArgs e)
        {
            try
            {
                // Only the first selected row is used when several rows are selected.
                QuickTable table = ((viewMode != FilePerformanceType.Optimization) ? walkForwardTable : resultsTable);
                OptimizationRow optimizationRow = ((table.SelectedRows.Count > 0) ? (table.SelectedRows[0] as OptimizationRow) : null);
                if (optimizationRow == null)
                {
                    return;
                }

                if (scriptItem == null)
                {
                    return;
                }

                Charting.AppContext context = Charting.AppContext.Instance;
                Indicators.IScriptRuntime result = optimizationRow.PerformItems;
                // IsApplying stays true while the panels and the callback receive the runtime, and
                // is cleared before the script's parameters are changed.
                optimizationRow.PerformItems.IsApplying = true;
                for (int i = 0; i < context.MainDockPanel.Panels.Count; i++)
                {
                    if (context.MainDockPanel.Panels[i] is IPanel)
                    {
                        ((IPanel)context.MainDockPanel.Panels[i]).CurrentPerformItems = result;
                    }
                }

                // resultApplied is raised only when something has subscribed to it.
                if (resultApplied != null)
                {
                    resultApplied(result);
                }

                optimizationRow.PerformItems.IsApplying = false;
                // Copies the result's parameter values into the script's parameters.
                scriptItem.ApplyParameterValues(optimizationRow.PerformItems);
                // A new list holding the parameters as they are after the apply, kept as
                // OptimizedParameters.
                scriptItem.OptimizedParameters = new List<OptimizedParameter>(scriptItem.Parameters);
                // The mode is switched before SetTestItem is called.
                context.BuildMode = BuildMode.Backtest;
                BuilderBackTesterPanel backTesterPanel = context.BackTesterPanel;
                BuilderBackTesterPanel backTesterPanel2 = context.BackTesterPanel;
                // A fresh SelectedResultInfo replaces any earlier selection, so only the newest
                // applied result is recorded.
                scriptItem.SelectedResult = new SelectedResultInfo();
                scriptItem.SelectedResult.PerformItems = optimizationRow.PerformItems;
                // The null-conditional call skips the backtester when the context has none.
                backTesterPanel?.SetTestItem(scriptItem, true);
                backTesterPanel2?.SetTestItem(scriptItem, true);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Empties the table for the current view and the matching list on the active item. It
        /// first releases each row's runtime and resets the walk-forward color alternation.
        /// </summary>
        private void ClearResults()
        {
            // Resetting alternateRow to false means the first walk-forward row after a clear flips
            // it to true and gets the default color.
            alternateRow = false;
            QuickTable table = ((viewMode != FilePerformanceType.Optimization) ? walkForwardTable : resultsTable);
            BackTestSettings settings = CurrentSettings;
            List<ITableItem> list = null;
            if (settings != null)
            {
                list = ((viewMode != FilePerformanceType.Optimization) ? settings.TradeList : settings.ResultList);
                // SelectedResultIndex is reset to 0 only while the runner is not running, so a
                // clear during a run keeps the current selection.
                if (!runner.IsRunning)
                {
                    settings.SelectedResultIndex = 0;
                }
            }

            // Release runs before ResetRows because the row items are no longer reachable
            // afterwards. Errors from Release are swallowed so the clear still happens.
            try
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    OptimizationRow optimizationRow = table.Rows[i].Item as OptimizationRow;
                    if (optimizationRow != null)
                    {
                        optimizationRow.PerformItems.Release();
                    }
                }
            }
            catch
            {
            }

            // With no active item, list stays null and only the table is reset.
            list?.Clear();
            table?.ResetRows();
        }

        /// <summary>
        /// Returns the table under the mouse cursor and stores its localized name in
        /// activeTableName. It returns null and clears the name when the cursor is over none of the
        /// tables.
        /// </summary>
        public QuickTable GetActiveTable()
        {
            // Cursor.Position is in screen coordinates. Each table converts it with PointToClient
            // before the hit test.
            Point position = Cursor.Position;
            if (variablesTable.Bounds.Contains(variablesTable.PointToClient(position)))
            {
                activeTableName = Charting.Localization2.Translate("Panels.BackTester.variables");
                return variablesTable;
            }

            if (limitsTable.Bounds.Contains(limitsTable.PointToClient(position)))
            {
                activeTableName = Charting.Localization2.Translate("Panels.BackTester.limits");
                return limitsTable;
            }

            if (targetsTable.Bounds.Contains(targetsTable.PointToClient(position)))
            {
                activeTableName = Charting.Localization2.Translate("Panels.BackTester.targets");
                return targetsTable;
            }

            // In walk-forward mode only walkForwardTable is tested among the result tables, and in
            // optimization mode only resultsTable, so a hidden table is never returned.
            if (viewMode == FilePerformanceType.WalkForward)
            {
                if (walkForwardTable.Bounds.Contains(walkForwardTable.PointToClient(position)))
                {
                    activeTableName = Charting.Localization2.Translate("builder.ribbon.WalkForward");
                    return walkForwardTable;
                }

                activeTableName = null;
                return null;
            }

            if (resultsTable.Bounds.Contains(resultsTable.PointToClient(position)))
            {
                activeTableName = Charting.Localization2.Translate("builder.ribbon.Optimization");
                return resultsTable;
            }

            activeTableName = null;
            return null;
        }

        /// <summary>
        /// Detaches the four runner handlers that the constructor attached and drops the panel's
        /// references. After this, RefreshChart returns at once because chart is null.
        /// </summary>
        public void ReleaseResources()
        {
            try
            {
                if (runner != null)
                {
                    // The runner is shared through BuilderManager, so without this the runner
                    // would keep calling into a released panel.
                    runner.ResultAdded -= OnResultAdded;
                    runner.OptimizationFinished -= OnOptimizationFinished;
                    runner.WalkForward.OptimizationCompleted -= OnWalkForwardResult;
                    runner.WalkForward.BacktestingCompleted -= OnWalkForwardResult;
                    runner = null;
                }

                // With appContext null, RefreshOptionsState skips every read-only and enable
                // update.
                appContext = null;
                scriptItem = null;
                if (chart != null)
                {
                    chart.Dispose();
                    chart = null;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Reapplies the current theme to icons, tables, chart and splitters, then recolors the
        /// walk-forward bands with the new alternative color.
        /// </summary>
        public void ThemeChanged()
        {
            // The remove icons are reloaded, because SetupRowEditors copied the previous bitmaps
            // into each limit row's column 3 style.
            removeImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            chartTopPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            if (variablesTable != null)
            {
                variablesTable.ThemeChanged();
            }

            if (resultsTable != null)
            {
                resultsTable.ThemeChanged();
            }

            if (limitsTable != null)
            {
                limitsTable.ThemeChanged();
                // Existing limit rows keep their old images until they are patched here. New rows
                // take removeImage from SetupRowEditors.
                foreach (TableRow item in limitsTable.Rows)
                {
                    if (item.Item is ConstraintItem)
                    {
                        item.Cells[3, true].Style.Image = removeImage;
                        item.Cells[3, true].Style.HoverImage = removeHoverImage;
                    }
                }
            }

            if (targetsTable != null)
            {
                targetsTable.ThemeChanged();
            }

            if (walkForwardTable != null)
            {
                walkForwardTable.ThemeChanged();
            }

            if (chart != null)
            {
                chart.ThemeChanged();
            }

            mainSplitter?.ThemeChanged();
            targetsSplitter?.ThemeChanged();
            limitsSplitter?.ThemeChanged();
            // Row colors were assigned when rows were added, so they must be recomputed to pick up
            // the new theme color.
            RecolorWalkForwardRowsAsync();
        }

        /// <summary>
        /// Re-translates every label, tab, button and tooltip. When limitsTable exists it also
        /// rebuilds the target names and updates each limit row's column 0 dropdown.
        /// </summary>
        public void RefreshLocalizedTexts()
        {
            // When limitsTable is null, the target names are not rebuilt and
            // ConstraintItem.TargetNames stays as it was.
            if (limitsTable != null)
            {
                targetNames = new List<string>();
                string[] array = new string[16]
                {
                    "Profit", "GrossProfit", "ProfitFactor", "PayoffRatio", "AverageProfit", "AnnualizedGain", "MaxDrawDown", "RecoveryRatio", "SharpeRatio", "RelDrawDown",
                    "Trades", "WinLossRatio", "AvgTradePerDay", "AvgWin", "AvgLoss", "ExpectedPayoff"
                };
                foreach (string key in array)
                {
                    targetNames.Add(Charting.Localization2.Translate("enum.Target." + key));
                }

                ConstraintItem.TargetNames = targetNames;
                // Column 0 of each limit row gets the new list, and the row is refreshed so that
                // its displayed target name is re-read.
                foreach (TableRow row in limitsTable.Rows)
                {
                    if (row != null && row.Item != null)
                    {
                        row.Cells[0, true].Style.Items = targetNames;
                        row.RefreshColumns(row.Item);
                    }
                }
            }

            variablesLabel.Text = Charting.Localization2.Translate("Panels.BackTester.variables");
            limitsLabel.Text = Charting.Localization2.Translate("Panels.BackTester.limits");
            targetsLabel.Text = Charting.Localization2.Translate("Panels.BackTester.targets");
            targetsCheckAllCheckBox.Text = variablesCheckAllCheckBox.Text = Charting.Localization2.Translate("Panels.BackTester.checkall");
            addButton.Text = Charting.Localization2.Translate("Panels.BackTester.addLimit");
            tableTab.Text = Charting.Localization2.Translate("Panels.BackTester.table");
            chartTab.Text = Charting.Localization2.Translate("Panels.BackTester.chart");
            typeGraphLabel.Text = Charting.Localization2.Translate("Panels.BackTester.Type Graph");
            optimizerIndexLabel.Text = Charting.Localization2.Translate("Panels.BackTester.Optimizer index");
            variablesCheckAllCheckBox.Text = Charting.Localization2.Translate("Panels.BackTester.checkall");
            addButton.Text = Charting.Localization2.Translate("Panels.BackTester.addLimit");
            tableTab.Text = Charting.Localization2.Translate("Panels.BackTester.table");
            chartTab.Text = Charting.Localization2.Translate("Panels.BackTester.chart");
            addButton.Tooltip = Charting.Localization2.Translate("Panels.BackTester.addLimit.ToolTip");
            TooltipTypes.ToolTipR.Instance().SetToolTip(typeGraphComboBox, Charting.Localization2.Translate("ObbemexOptimizerControl.cbTypeGraph.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(xFieldComboBox, Charting.Localization2.Translate("ObbemexOptimizerControl.Axis.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(yFieldComboBox, Charting.Localization2.Translate("ObbemexOptimizerControl.Axis.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(optimIndexComboBox, Charting.Localization2.Translate("ObbemexOptimizerControl.cbOptimIndex.ToolTip"), false, false);
            // chart is null after ReleaseResources, so the no-data message is only set while the
            // chart exists.
            if (chart != null)
            {
                chart.NoDataMessage = Charting.Localization2.Translate("Chart.No data to display!");
            }
        }

        /// <summary>
        /// Rebuilds the variables and limits tables from scriptItem, restoring each variable's
        /// saved range clamped to the descriptor's bounds. It then refreshes the check-all box,
        /// column headers, result tables and targets.
        /// </summary>
        internal void RebuildVariables()
        {
            // Re-posts itself to the UI thread when called from elsewhere, so the table work below
            // always runs on that thread.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.BeginInvoke(new MethodInvoker(RebuildVariables));
                return;
            }

            // The tables are emptied before the null check, so a null scriptItem or null
            // Parameters leaves an empty variables table and returns before the limits and targets
            // tables are touched.
            variableNames.Clear();
            variablesTable.ResetRows();
            if (scriptItem == null || scriptItem.Parameters == null)
            {
                return;
            }

            // num counts enabled variables for the check-all test at the end.
            int num = 0;
            // IsLiveUpdating stays true during the bulk insert and is turned off once all rows are
            // in.
            variablesTable.IsLiveUpdating = true;
            List<OptimizedParameter> parameters = scriptItem.Parameters;
            // Walks the parameters from last to first. The row order that results decides which
            // result column UpdateColumnHeaders assigns to each parameter.
            for (int num2 = parameters.Count - 1; num2 >= 0; num2--)
            {
                OptimizedParameter descriptor = parameters[num2];
                // Only Int and Double parameters become optimizer rows; other types are skipped.
                if (descriptor.DataType != ScriptDataTypes.Int && descriptor.DataType != ScriptDataTypes.Double)
                {
                    continue;
                }

                ParameterRange range = null;
                if (descriptor.ChoiceValues != null)
                {
                    // A choice list with a single value leaves nothing to vary, so the parameter
                    // is skipped. A list of two or more becomes a GroupedParameterRange.
                    if (descriptor.ChoiceValues.Count == 1)
                    {
                        continue;
                    }

                    range = new GroupedParameterRange(descriptor.ChoiceValues);
                }
                else
                {
                    range = new ParameterRange();
                }

                // Index keeps the parameter's position in scriptItem.Parameters, so a row can be
                // traced back to its parameter whatever order the rows end up in.
                range.Index = num2;
                range.DisplayName = descriptor.GetDisplayName();
                // Without a display name, the address after its first dot is used. For example,
                // "Strategy.Period" becomes "Period", and "Period" with no dot stays as it is.
                if (string.IsNullOrEmpty(range.DisplayName))
                {
                    string text = descriptor.Address;
                    int num3 = text.IndexOf('.');
                    if (num3 > -1)
                    {
                        text = text.Remove(0, num3 + 1);
                    }

                    range.DisplayName = text;
                }

                OptimizerItem optimizerItem = new OptimizerItem(range, descriptor);
                InputVarDescriptorOptimizatorSettings inputVarDescriptorOptimizatorSettings = null;
                // Saved settings are matched by Address, the same key that SaveVariableSettings
                // writes.
                for (int i = 0; i < scriptItem.OptimizationSettings.Count; i++)
                {
                    if (scriptItem.OptimizationSettings[i].Name == descriptor.Address)
                    {
                        inputVarDescriptorOptimizatorSettings = scriptItem.OptimizationSettings[i];
                        break;
                    }
                }

                // When saved settings exist, they override the defaults for Enabled, Min, Max and
                // Precision.
                if (inputVarDescriptorOptimizatorSettings != null)
                {
                    optimizerItem.Enabled = inputVarDescriptorOptimizatorSettings.Use;
                    optimizerItem.Parameter.Min = inputVarDescriptorOptimizatorSettings.Min;
                    optimizerItem.Parameter.Max = inputVarDescriptorOptimizatorSettings.Max;
                    optimizerItem.Parameter.Precision = inputVarDescriptorOptimizatorSettings.Precision;
                }

                // Both ends are clamped into the descriptor's [Min, Max]. For example, with bounds
                // [1, 100], a saved range of 0 to 150 becomes 1 to 100, and a saved Min of 120
                // becomes 100.
                if (optimizerItem.Parameter.Min < descriptor.Min)
                {
                    optimizerItem.Parameter.Min = descriptor.Min;
                }

                if (optimizerItem.Parameter.Max < descriptor.Min)
                {
                    optimizerItem.Parameter.Max = descriptor.Min;
                }

                if (optimizerItem.Parameter.Min > descriptor.Max)
                {
                    optimizerItem.Parameter.Min = descriptor.Max;
                }

                if (optimizerItem.Parameter.Max > descriptor.Max)
                {
                    optimizerItem.Parameter.Max = descriptor.Max;
                }

                // Step always comes from the descriptor; it is not taken from the saved settings.
                optimizerItem.Parameter.Step = descriptor.Increment;
                if (optimizerItem.Enabled)
                {
                    num++;
                }

                // SetupVariableRow needs the row, so the row is created first and its editors
                // configured afterwards.
                TableRow row = variablesTable.GetOrCreateRow(optimizerItem);
                SetupVariableRow(row, optimizerItem.Parameter, descriptor);
            }

            // Limits are rebuilt from scriptItem.Constraints, in list order.
            limitsTable.ResetRows();
            for (int j = 0; j < scriptItem.Constraints.Count; j++)
            {
                ValueConstration item = scriptItem.Constraints[j];
                TableRow row2 = limitsTable.GetOrCreateRow(new ConstraintItem(item));
                SetupRowEditors(row2, row2.Item);
            }

            variablesTable.IsLiveUpdating = false;
            variablesTable.RequestRepaint();
            // The check-all box is enabled only when there are rows, and ticked only when every
            // row is enabled. suppressCheckAll stops the change from flowing back into the rows.
            suppressCheckAll = true;
            variablesCheckAllCheckBox.Enabled = variablesTable.Rows.Count > 0;
            variablesCheckAllCheckBox.Checked = num == variablesTable.Rows.Count && variablesCheckAllCheckBox.Enabled;
            suppressCheckAll = false;
            // Headers must be updated after the variable rows exist, because row j names result
            // column FixedColumnCount + j.
            UpdateColumnHeaders();
            // addResults is true, so stored results are reloaded into both result tables rather
            // than cleared.
            RefreshResultTables(addResults: true);
            variablesTable.ResetAlerts(true);
            RefreshTargetsTable();
            // Any edit still open in the limits table is ended, because the table's rows have all
            // been replaced.
            if (limitsTable.IsEditing)
            {
                limitsTable.EndEdit(true);
            }
        }

        /// <summary>
        /// Reloads both result tables from scriptItem. When addResults is false it clears the
        /// stored result lists instead. Afterwards it resets banding, recomputes the optimization
        /// indexes and flags the chart.
        /// </summary>
        public void RefreshResultTables(bool addResults = true)
        {
            resultsTable.IsLiveUpdating = true;
            resultsTable.ResetRows();
            List<ITableItem> list = null;
            // Stored optimization results are shown only when ResultsInstrument is set and its
            // InstrumentDescription equals the current instrument's. Otherwise an empty list is
            // used and the results table stays empty.
            if (scriptItem.ResultsInstrument != null && scriptItem.Instrument.InstrumentDescription.Equals(((PropertyHelper)scriptItem.ResultsInstrument).InstrumentDescription))
            {
                list = scriptItem.ResultList;
            }
            else
            {
                list = new List<ITableItem>();
            }

            // With addResults false the table stays empty and scriptItem.ResultList is cleared,
            // even when the instrument check above failed.
            if (addResults)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    resultsTable.GetOrCreateRow(list[i]);
                }
            }
            else
            {
                scriptItem.ResultList.Clear();
            }

            resultsTable.IsLiveUpdating = false;
            resultsTable.RequestRepaint();
            walkForwardTable.IsLiveUpdating = true;
            walkForwardTable.ResetRows();
            if (addResults)
            {
                // Walk-forward rows come from TradeList, with no instrument check.
                list = scriptItem.TradeList;
                for (int j = 0; j < list.Count; j++)
                {
                    walkForwardTable.GetOrCreateRow(list[j]);
                }
            }
            else
            {
                scriptItem.TradeList.Clear();
            }

            walkForwardTable.IsLiveUpdating = false;
            walkForwardTable.RequestRepaint();
            // Banding restarts from false before the queued recolor walks all walk-forward rows.
            alternateRow = false;
            RecolorWalkForwardRowsAsync();
            // RefreshOptimizationIndexes reads scriptItem.ResultList, so it sees the list as
            // reloaded or cleared above.
            RefreshOptimizationIndexes();
            // Only the flag is set; RefreshChartIfNeeded does the redraw.
            chartDirty = true;
        }

        /// <summary>
        /// Names the parameter columns of both result tables after the variable rows and shows only
        /// those whose variable is enabled. It then rebuilds the axis field lists.
        /// </summary>
        public void UpdateColumnHeaders()
        {
            QuickTable[] array = new QuickTable[2] { resultsTable, walkForwardTable };
            foreach (QuickTable table in array)
            {
                // Parameter columns start right after the fixed result columns. Up to 100 are
                // managed.
                int num = OptimizationRow.FixedColumnCount;
                for (int j = 0; j < 100; j++)
                {
                    QuickTableColumn column = table.tableColumns[num + j];
                    // Columns beyond the number of variables are hidden and unavailable. For
                    // example, with 3 variables, columns FixedColumnCount+3 through
                    // FixedColumnCount+99 are switched off.
                    if (j >= variablesTable.Rows.Count)
                    {
                        column.Hidden = true;
                        column.IsAvailable = false;
                        continue;
                    }

                    OptimizerItem optimizerItem = variablesTable.Rows[j].Item as OptimizerItem;
                    if (optimizerItem != null)
                    {
                        column.HeaderText = optimizerItem.Parameter.DisplayName;
                        column.HeaderHint = optimizerItem.Parameter.DisplayName;
                        // The key is the display name with its spaces removed. For example, "Fast
                        // Period" becomes "FastPeriod".
                        column.Key = optimizerItem.Parameter.DisplayName.Replace(" ", "");
                        // Disabled variables have their column hidden and made unavailable.
                        column.Hidden = !optimizerItem.Enabled;
                        column.IsAvailable = optimizerItem.Enabled;
                    }
                }

                // Rows are refreshed and the column menu rebuilt so that new names and visibility
                // appear without waiting for a new row.
                table.UpdateAllItems(false);
                table.RequestRepaint();
                table.RebuildColumnMenu();
            }

            // Visible parameter columns feed the axis combos, so the combos are rebuilt after the
            // headers change.
            RefreshAxisFields();
        }

        /// <summary>
        /// Appends the limits as a "conditions" element of constraint XML, then each table's
        /// AlertsXml under its own element name. LoadState reads these names back.
        /// </summary>
        internal XmlElement SaveState(XmlElement element)
        {
            // Elements are created through the shared settings document, so they can be appended
            // under the caller's element.
            XmlNode xmlNode = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("conditions");
            for (int i = 0; i < limitsTable.Rows.Count; i++)
            {
                ConstraintItem constraintItem = limitsTable.Rows[i].Item as ConstraintItem;
                if (constraintItem != null)
                {
                    xmlNode.AppendChild(constraintItem.Constraint.ToXml());
                }
            }

            // The conditions element is appended even when there are no limit rows, so its child
            // list is then empty.
            element.AppendChild(xmlNode);
            if (resultsTable != null)
            {
                XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("resultsTable");
                xmlElement.AppendChild(resultsTable.AlertsXml);
                element.AppendChild(xmlElement);
            }

            if (walkForwardTable != null)
            {
                XmlElement xmlElement2 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("walkForwardTable");
                xmlElement2.AppendChild(walkForwardTable.AlertsXml);
                element.AppendChild(xmlElement2);
            }

            if (variablesTable != null)
            {
                XmlElement xmlElement3 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("variablesTable");
                xmlElement3.AppendChild(variablesTable.AlertsXml);
                element.AppendChild(xmlElement3);
            }

            if (limitsTable != null)
            {
                XmlElement xmlElement4 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("constrTable");
                xmlElement4.AppendChild(limitsTable.AlertsXml);
                element.AppendChild(xmlElement4);
            }

            if (targetsTable != null)
            {
                XmlElement xmlElement5 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("targetsTable");
                xmlElement5.AppendChild(targetsTable.AlertsXml);
                element.AppendChild(xmlElement5);
            }

            return element;
        }

        /// <summary>
        /// Restores what SaveState wrote. Each element name selects a table, and its first child
        /// becomes that table's AlertsXml. Element names that match no table are skipped.
        /// </summary>
        internal void LoadState(XmlElement value)
        {
            foreach (XmlNode childNode in value.ChildNodes)
            {
                string name = childNode.Name;
                // Only "conditions" falls through to the limit rebuild below; every other name is
                // handled or skipped here.
                if (!(name == "conditions"))
                {
                    if (name == "resultsTable")
                    {
                        // The first child is cast to XmlElement, matching the single child that
                        // SaveState appends.
                        resultsTable.AlertsXml = (XmlElement)childNode.ChildNodes[0];
                        continue;
                    }

                    if (name == "walkForwardTable")
                    {
                        walkForwardTable.AlertsXml = (XmlElement)childNode.ChildNodes[0];
                        continue;
                    }

                    if (name == "variablesTable")
                    {
                        variablesTable.AlertsXml = (XmlElement)childNode.ChildNodes[0];
                        continue;
                    }

                    if (name == "constrTable")
                    {
                        limitsTable.AlertsXml = (XmlElement)childNode.ChildNodes[0];
                        continue;
                    }

                    if (name == "targetsTable")
                    {
                        targetsTable.AlertsXml = (XmlElement)childNode.ChildNodes[0];
                    }

                    continue;
                }

                // Limit rows are replaced by the saved constraints. CurrentSettings.Constraints is
                // not updated here, because SyncConstraints is not called.
                limitsTable.ResetRows();
                foreach (XmlNode childNode2 in childNode.ChildNodes)
                {
                    ConstraintItem constraintItem = new ConstraintItem(ValueConstration.FromXml(childNode2));
                    TableRow row = limitsTable.GetOrCreateRow(constraintItem);
                    SetupRowEditors(row, constraintItem);
                }
            }
        }

        /// <summary>
        /// Creates the cell editors for a limit row or a target row. Other item types are left
        /// untouched.
        /// </summary>
        private void SetupRowEditors(TableRow row, ITableItem item)
        {
            // Limit rows get a target dropdown (column 0), a condition dropdown (column 1), a
            // number editor (column 2) and a remove button (column 3).
            if (item is ConstraintItem)
            {
                CellStyle style = new CellStyle();
                style.Items = ConstraintItem.TargetNames;
                style.Kind = 27;
                row.Cells[0, true].Style = style;
                row.Cells[0, true].IsEnabled = false;
                style = new CellStyle();
                // The condition dropdown lists the ConditionTypes keys in the dictionary's own
                // enumeration order.
                string[] array = new string[ConstraintItem.ConditionTypes.Count];
                ConstraintItem.ConditionTypes.Keys.CopyTo(array, 0);
                style.Items = new List<string>(array);
                style.Kind = 27;
                row.Cells[1, true].Style = style;
                row.Cells[1, true].IsEnabled = false;
                style = new CellStyle();
                // The value editor allows -999999 to 999999 with 2 decimals in steps of 0.01.
                style.Kind = 1;
                style.Minimum = -999999m;
                style.Maximum = 999999m;
                style.DecimalPlaces = 2;
                style.Increment = 0.01m;
                row.Cells[2, true].Style = style;
                row.Cells[2, true].IsEnabled = false;
                style = new CellStyle();
                // The button style carries the current theme's remove icons. ThemeChanged patches
                // them on existing rows.
                style.Kind = 174;
                style.Image = removeImage;
                style.HoverImage = removeHoverImage;
                row.Cells[3, true].Style = style;
                row.Cells[3, true].IsEnabled = false;
            }

            // Target rows: column 0 uses the same cell Kind as the variables' column 0, column 1
            // keeps a default style, and column 2 takes whole numbers from -1000 to 1000.
            if (item is TargetRow)
            {
                CellStyle style2 = new CellStyle();
                style2.Kind = 4;
                row.Cells[0, true].Style = style2;
                row.Cells[0, true].IsEnabled = false;
                style2 = new CellStyle();
                // Column 1 is the only cell here with IsEnabled set to true.
                row.Cells[1, true].Style = style2;
                row.Cells[1, true].IsEnabled = true;
                style2 = new CellStyle();
                style2.Kind = 0;
                style2.Minimum = -1000m;
                style2.Maximum = 1000m;
                style2.Increment = 1m;
                row.Cells[2, true].Style = style2;
                row.Cells[2, true].IsEnabled = false;
            }
        }

        /// <summary>
        /// Writes all three tables back to the active item: constraints and optimizer items in row
        /// order, and targets through TargetList.
        /// </summary>
        public void SaveSettingsToScript()
        {
            try
            {
                // Reads the active item directly. Any failure, such as no active item or a row of
                // another type, is swallowed, and the remaining assignments are skipped.
                BackTestSettings settings = Charting.AppContext.Instance.ActiveItem;
                List<ValueConstration> list = new List<ValueConstration>();
                for (int i = 0; i < limitsTable.Rows.Count; i++)
                {
                    list.Add(((ConstraintItem)limitsTable.Rows[i].Item).Constraint);
                }

                settings.Constraints = list;
                List<OptimizerItem> list2 = new List<OptimizerItem>();
                for (int j = 0; j < variablesTable.Rows.Count; j++)
                {
                    list2.Add((OptimizerItem)variablesTable.Rows[j].Item);
                }

                settings.OptimizerItems = list2;
                settings.Targets = TargetList;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs RebuildVariables and swallows any exception, so callers never see a failed rebuild.
        /// </summary>
        public void RebuildVariablesSafe()
        {
            try
            {
                RebuildVariables();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Configures a variable row's editors. Column 0 comes first; for a non-grouped range,
        /// columns 2 and 3 get numeric editors bounded by the descriptor with the range's
        /// precision, and Double parameters also get a precision editor in column 4.
        /// </summary>
        private void SetupVariableRow(TableRow row, ParameterRange Parameter, OptimizedParameter descr)
        {
            try
            {
                // A null row or range leaves the row unstyled.
                if (row == null || Parameter == null)
                {
                    return;
                }

                if (row != null)
                {
                    CellStyle style = new CellStyle();
                    style.Kind = 4;
                    row.Cells[0, true].Style = style;
                    row.Cells[0, true].IsEnabled = false;
                    // Choice-list ranges stop after column 0, so their min, max and precision
                    // cells keep the table's default style.
                    if (Parameter is GroupedParameterRange)
                    {
                        return;
                    }

                    // Min and max editors share the descriptor's bounds. For example, with
                    // precision 1 they step by 0.1.
                    style = new CellStyle();
                    style.Kind = 1;
                    if (descr != null)
                    {
                        style.Minimum = (decimal)descr.Min;
                        style.Maximum = (decimal)descr.Max;
                    }

                    style.DecimalPlaces = Parameter.Precision;
                    // Increment is 10^-precision, matching what OnVariableEdited sets when
                    // precision changes.
                    style.Increment = (decimal)Math.Pow(10, -Parameter.Precision);
                    row.Cells[2, true].Style = style;
                    row.Cells[2, true].IsEnabled = false;
                    style = new CellStyle();
                    style.Kind = 1;
                    if (descr != null)
                    {
                        style.Minimum = (decimal)descr.Min;
                        style.Maximum = (decimal)descr.Max;
                    }

                    style.DecimalPlaces = Parameter.Precision;
                    style.Increment = (decimal)Math.Pow(10, -Parameter.Precision);
                    row.Cells[3, true].Style = style;
                    row.Cells[3, true].IsEnabled = false;
                    // Only Double parameters get a precision editor, limited to 0 through 6
                    // decimals. Int parameters have no column 4 editor.
                    if (descr != null && descr.DataType == ScriptDataTypes.Double)
                    {
                        style = new CellStyle();
                        style.Kind = 0;
                        style.Minimum = 0m;
                        style.Maximum = 6m;
                        row.Cells[4, true].Style = style;
                        row.Cells[4, true].IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Assigns the text only when it differs, which avoids a needless Text change on the
        /// control.
        /// </summary>
        private void SetTextIfChanged(Control label, string newText)
        {
            if (label.Text != newText)
            {
                label.Text = newText;
            }
        }

        /// <summary>
        /// Adds an empty constraint row with its editors, marks it as changed and writes the
        /// constraint list to the active item at once.
        /// </summary>
        private void OnAddLimitClick(object sender, EventArgs e)
        {
            // The new constraint starts with ConstraintItem's default values until the user edits
            // its cells.
            ConstraintItem constraintItem = new ConstraintItem();
            TableRow row = limitsTable.GetOrCreateRow(constraintItem);
            SetupRowEditors(row, constraintItem);
            changedLimits.Add(constraintItem);
            SyncConstraints();
        }

        /// <summary>
        /// Proxy for the add-limit button's Enabled state. RefreshOptionsState turns it off while
        /// an optimization runs or when no item is active.
        /// </summary>
        public bool AddLimitEnabled
        {
            get
            {
                return addButton.Enabled;
            }
            set
            {
                addButton.Enabled = value;
            }
        }

        /// <summary>
        /// Shared handler for the X, Y and optimization index combos. It stores the chosen column
        /// index or optimization index and flags the chart for redraw.
        /// </summary>
        private void OnAxisComboChanged(object sender, EventArgs e)
        {
            try
            {
                ComboItem comboItem = ((AdvancedComboBox)sender).SelectedItem as ComboItem;
                if (comboItem == null)
                {
                    return;
                }
                // The X and Y items carry column indexes as int values. A non-int value falls back
                // to column 0.
                if (sender == xFieldComboBox || sender == yFieldComboBox)
                {
                    int num = 0;
                    if (comboItem.value is int)
                    {
                        num = (int)comboItem.value;
                    }

                    if (sender == xFieldComboBox)
                    {
                        xColumnIndex = num;
                    }
                    else if (sender == yFieldComboBox)
                    {
                        yColumnIndex = num;
                    }
                }
                else if (sender == optimIndexComboBox)
                {
                    // Index combo items always carry int values, set by
                    // RefreshOptimizationIndexCombo.
                    optimizationIndex = (int)comboItem.value;
                }

                // The redraw is deferred to RefreshChartIfNeeded, as with new results.
                chartDirty = true;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the X and Y field lists from the result columns and restores the previous
        /// selections by list position. It re-posts itself to the UI thread when needed.
        /// </summary>
        private void RefreshAxisFields()
        {
            try
            {
                if (xFieldComboBox.InvokeRequired)
                {
                    xFieldComboBox.BeginInvoke(new RefreshHandler(RefreshAxisFields));
                    return;
                }
                // Previous selections are remembered by position, not by column, so the selection
                // moves if the list changes shape.
                int selectedIndex = xFieldComboBox.SelectedIndex;
                int selectedIndex2 = yFieldComboBox.SelectedIndex;
                xFieldComboBox.Items.Clear();
                yFieldComboBox.Items.Clear();
                // For fixed columns, ColumnDefinitions decides eligibility. Columns past its
                // length are the parameter columns.
                ColumnParams[] array = OptimizationRow.ColumnDefinitions;
                for (int i = 0; i < resultsTable.tableColumns.Count; i++)
                {
                    ComboItem comboItem = null;
                    // Fixed columns are offered only if their alignment is Time or Number.
                    if (i < array.Length)
                    {
                        if (array[i].Alignment == ColumnAlignment.Time || array[i].Alignment == ColumnAlignment.Number)
                        {
                            // Three fixed columns are skipped even though they are numeric.
                            if (array[i].HeaderKey == "builder.strategytester.initdep" || array[i].HeaderKey == "builder.strategytester.histvol" || array[i].HeaderKey == "builder.strategytester.OptimizationIndex")
                            {
                                continue;
                            }

                            comboItem = new ComboItem(Charting.Localization2.Translate(array[i].HeaderKey), i);
                        }
                    }
                    else if (!resultsTable.tableColumns[i].Hidden)
                    {
                        // Parameter columns are offered only while not hidden, which
                        // UpdateColumnHeaders ties to the variable being enabled.
                        comboItem = new ComboItem(resultsTable.tableColumns[i].HeaderText, i);
                    }

                    if (comboItem != null)
                    {
                        xFieldComboBox.Items.Add(comboItem);
                        // The Y list leaves out any item whose text contains "time" in any letter
                        // case, so time columns can only be used as X.
                        if (!comboItem.ToString().ToLower().Contains("time"))
                        {
                            yFieldComboBox.Items.Add(comboItem);
                        }
                    }
                }

                // With no earlier selection, X starts at the first item and Y at the second. Y
                // index 1 is in the Y list, so the two axes start on different fields.
                if (selectedIndex == -1)
                {
                    selectedIndex = 0;
                }

                if (selectedIndex2 == -1)
                {
                    selectedIndex2 = 1;
                }

                xFieldComboBox.SelectedIndex = selectedIndex;
                yFieldComboBox.SelectedIndex = selectedIndex2;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the sorted, distinct list of optimization indexes from column 33 of
        /// scriptItem.ResultList and flags the combo for rebuild.
        /// </summary>
        private void RefreshOptimizationIndexes()
        {
            try
            {
                // The list is cleared first, so a null scriptItem leaves it empty.
                optimizationIndexes.Clear();
                if (scriptItem == null)
                {
                    return;
                }

                List<ITableItem> list = scriptItem.ResultList;
                for (int i = 0; i < list.Count; i++)
                {
                    // Only string values that parse as int are kept. For example, "2","5","2"
                    // gives [2, 5].
                    object value = list[i].getValue(33);
                    if (value is string)
                    {
                        int result = -1;
                        if (int.TryParse((string)value, out result) && !optimizationIndexes.Contains(result))
                        {
                            optimizationIndexes.Add(result);
                        }
                    }
                }

                // The list is sorted here, so the combo shows the indexes in ascending order.
                optimizationIndexes.Sort();
                optimizationIndexesDirty = true;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Refills the index combo from optimizationIndexes. It keeps the previous choice if that
        /// value is still present and otherwise selects the first entry.
        /// </summary>
        private void RefreshOptimizationIndexCombo()
        {
            try
            {
                // The previous item is captured before Clear, since the clear drops the selection.
                ComboItem comboItem = optimIndexComboBox.SelectedItem as ComboItem;
                optimIndexComboBox.Items.Clear();
                for (int i = 0; i < optimizationIndexes.Count; i++)
                {
                    optimIndexComboBox.Items.Add(new ComboItem(optimizationIndexes[i].ToString(), optimizationIndexes[i]));
                }

                bool flag = false;
                if (comboItem != null)
                {
                    // The selection is matched by value. For example, with a previous choice of 4
                    // and new items [1, 4, 7], 4 stays selected; with a previous choice of 9,
                    // SelectValue finds no match and the first item, 1, is selected instead.
                    flag = ComboBoxHelper.SelectValue(optimIndexComboBox, comboItem.value);
                }

                if (!flag && optimIndexComboBox.Items.Count > 0)
                {
                    optimIndexComboBox.SelectedIndex = 0;
                }

                // The combo is enabled only with two or more indexes, because a single index
                // leaves nothing to choose.
                optimIndexComboBox.Enabled = optimIndexComboBox.Items.Count != 0 && optimIndexComboBox.Items.Count != 1;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Redraws the chart at most once per call, and only if something marked it dirty since the
        /// last redraw. It also updates resultsTable's aggregates on every call.
        /// </summary>
        public void RefreshChartIfNeeded()
        {
            if (chartDirty)
            {
                chartDirty = false;
                RefreshChart();
            }

            // UpdateAggregates runs on every call, whether the chart was redrawn or not.
            if (resultsTable != null)
            {
                resultsTable.UpdateAggregates();
            }
        }

        /// <summary>
        /// Applies the deferred combo rebuild, then brings the tables' read-only state and the
        /// buttons' enabled state in line with whether an optimization is running.
        /// </summary>
        public void RefreshOptionsState()
        {
            // The flag is cleared before the rebuild, so one rebuild covers all results added
            // since the last call.
            if (optimizationIndexesDirty)
            {
                optimizationIndexesDirty = false;
                RefreshOptimizationIndexCombo();
            }

            if (appContext != null)
            {
                // ReadOnly is written and the table repainted only on a change, so repeated calls
                // cost nothing when the state is unchanged.
                if (targetsTable != null && targetsTable.ReadOnly != appContext.IsOptimizing)
                {
                    targetsTable.ReadOnly = appContext.IsOptimizing;
                    targetsTable.RequestRepaint();
                }

                if (variablesTable != null && variablesTable.ReadOnly != appContext.IsOptimizing)
                {
                    variablesTable.ReadOnly = appContext.IsOptimizing;
                    variablesTable.RequestRepaint();
                }

                if (limitsTable != null && limitsTable.ReadOnly != appContext.IsOptimizing)
                {
                    limitsTable.ReadOnly = appContext.IsOptimizing;
                    limitsTable.RequestRepaint();
                }

                // The check-all boxes and the add-limit button need both an idle optimizer and an
                // active item.
                BackTestSettings settings = CurrentSettings;
                variablesCheckAllCheckBox.Enabled = !appContext.IsOptimizing && settings != null;
                targetsCheckAllCheckBox.Enabled = !appContext.IsOptimizing && settings != null;
                AddLimitEnabled = !appContext.IsOptimizing && settings != null;
            }
        }

        /// <summary>
        /// Plots one point per resultsTable row, using the selected X and Y columns. The points are
        /// sorted by X and sent to the chart as an X series and a Y series.
        /// </summary>
        public void RefreshChart()
        {
            try
            {
                // Does nothing when the chart has been disposed or the table does not exist.
                if (resultsTable == null || chart == null)
                {
                    return;
                }

                // An empty collection is sent when there are no rows, which clears the chart.
                Charting.SeriesCollection chartData = new Charting.SeriesCollection();
                if (resultsTable.Rows.Count > 0)
                {
                    List<ChartPoint> list = new List<ChartPoint>();
                    // The dictionary keeps each distinct X once, and iterating its Keys yields the
                    // X values in ascending order.
                    SortedDictionary<double, ChartPoint> sortedDictionary = new SortedDictionary<double, ChartPoint>();
                    for (int i = 0; i < resultsTable.Rows.Count; i++)
                    {
                        OptimizationRow optimizationRow = resultsTable.Rows[i].Item as OptimizationRow;
                        if (optimizationRow == null)
                        {
                            continue;
                        }

                        double num = 0.0;
                        double num2 = 0.0;
                        // Only the X and Y columns are read. If both combos pick the same column,
                        // that value fills both coordinates.
                        for (int j = 0; j < resultsTable.tableColumns.Count; j++)
                        {
                            if (j != xColumnIndex && j != yColumnIndex)
                            {
                                continue;
                            }

                            object value = optimizationRow.getValue(j);
                            QuickTableComparingType dataType = optimizationRow.GetDataType(j);
                            // Only Double, Int and Long columns are plotted. Any other data type
                            // leaves the coordinate at 0.
                            switch (dataType)
                            {
                                case QuickTableComparingType.Double:
                                    if (j == xColumnIndex)
                                    {
                                        num = (double)value;
                                    }

                                    if (j == yColumnIndex)
                                    {
                                        num2 = (double)value;
                                    }

                                    break;
                                case QuickTableComparingType.Int:
                                    if (j == xColumnIndex)
                                    {
                                        num = (int)value;
                                    }

                                    if (j == yColumnIndex)
                                    {
                                        num2 = (int)value;
                                    }

                                    break;
                                case QuickTableComparingType.Long:
                                    {
                                        // Long values, such as time columns stored as ticks, are
                                        // widened to double.
                                        long num3 = (long)value;
                                        if (j == xColumnIndex)
                                        {
                                            num = num3;
                                        }

                                        if (j == yColumnIndex)
                                        {
                                            num2 = num3;
                                        }

                                        break;
                                    }
                            }
                        }

                        // Every row gives a point, including rows whose values stayed at 0.
                        ChartPoint point = new ChartPoint(num, num2);
                        list.Add(point);
                        // For equal X values, the dictionary keeps only the last point, but it is
                        // used only for its keys.
                        sortedDictionary[num] = point;
                    }

                    // Orders the points by X while keeping rows with equal X in table order. For
                    // example, (3,a),(1,b),(3,c) becomes (1,b),(3,a),(3,c).
                    List<ChartPoint> list2 = new List<ChartPoint>();
                    foreach (double key in sortedDictionary.Keys)
                    {
                        for (int k = 0; k < list.Count; k++)
                        {
                            if (key == list[k].X)
                            {
                                list2.Add(list[k]);
                            }
                        }
                    }

                    // Level 0 of the series holds the X values, level 1 the Y values.
                    Charting.Series xSeries = new Charting.Series();
                    Charting.Series ySeries = new Charting.Series();
                    foreach (ChartPoint point in list2)
                    {
                        xSeries.Values.Add(point.X);
                        ySeries.Values.Add(point.Y);
                    }

                    chartData.Series.Add(xSeries);
                    chartData.Series.Add(ySeries);
                }

                // When the table is empty, an empty series is still sent, so the chart clears and
                // shows its no-data text.
                chart?.SelectChartType(chartData, chartType);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Stores the selected chart type and flags a redraw. It only runs while the chart exists.
        /// </summary>
        private void OnChartTypeChanged(object sender, EventArgs e)
        {
            try
            {
                // Combo values are the OptimizationChartType values added in the constructor.
                if (chart != null && typeGraphComboBox.SelectedItem is ComboItem comboItem)
                {
                    chartType = (OptimizationChartType)comboItem.value;
                    chartDirty = true;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Sets every variable's Enabled flag to the check-all state, saves each one to the script
        /// settings, and updates the result columns.
        /// </summary>
        private void OnVariablesCheckAllChanged(object sender, EventArgs e)
        {
            // True while code sets the box to match the rows, so those changes are not applied
            // back to the rows.
            if (suppressCheckAll)
            {
                return;
            }

            if (variablesTable != null && variablesTable.Rows != null)
            {
                for (int i = 0; i < variablesTable.Rows.Count; i++)
                {
                    OptimizerItem optimizerItem = variablesTable.Rows[i].Item as OptimizerItem;
                    if (optimizerItem != null)
                    {
                        optimizerItem.Enabled = variablesCheckAllCheckBox.Checked;
                        optimizerItem.Row.RefreshColumns(optimizerItem);
                    }

                    // This runs for every row, including ones that are not OptimizerItem.
                    // SaveVariableSettings swallows the resulting exception.
                    SaveVariableSettings(optimizerItem);
                }

                // The active item's Targets are also re-synced from the targets table.
                if (CurrentSettings != null)
                {
                    CurrentSettings.Targets = TargetList;
                }

                variablesTable.RequestRepaint();
                // Enabled decides which parameter columns are visible, so the headers and axis
                // fields are rebuilt.
                UpdateColumnHeaders();
            }
        }

        /// <summary>
        /// Sets every target's column 0 value to the check-all state and writes all targets to the
        /// active item.
        /// </summary>
        private void OnTargetsCheckAllChanged(object sender, EventArgs e)
        {
            if (suppressCheckAll)
            {
                return;
            }

            if (targetsTable != null && targetsTable.Rows != null)
            {
                for (int i = 0; i < targetsTable.Rows.Count; i++)
                {
                    TargetRow targetRow = targetsTable.Rows[i].Item as TargetRow;
                    if (targetRow != null)
                    {
                        // Column 0 of a target row is the same cell that RefreshTargetsTable
                        // counts through the show flag.
                        targetRow.SetTargetValue(0, targetsCheckAllCheckBox.Checked);
                        targetRow.Row.RefreshColumns(targetRow);
                    }
                }

                if (CurrentSettings != null)
                {
                    CurrentSettings.Targets = TargetList;
                }

                targetsTable.RequestRepaint();
                // The headers and axis fields are refreshed here as well, just as for the
                // variables box.
                UpdateColumnHeaders();
            }
        }

        /// <summary>
        /// Saves the selected rows of the active result table to a file through ResultsFileDialog.
        /// The name is built from server time.
        /// </summary>
        public void ExportResults(object sender, EventArgs e)
        {
            try
            {
                QuickTable table = (viewMode != FilePerformanceType.Optimization) ? walkForwardTable : resultsTable;
                List<OptimizationRow> list = new List<OptimizationRow>();
                // Each selected row is cast to OptimizationRow. A row of another type throws, and
                // the catch below logs it.
                foreach (OptimizationRow selected in table.SelectedRows)
                {
                    list.Add(selected);
                }

                // Nothing is exported when no rows are selected.
                if (list == null || list.Count == 0)
                {
                    return;
                }

                // Same name pattern as ExportSelectedResult: "OptimizeItem_" followed by the
                // formatted server time.
                string resultPath = "OptimizeItem_" + Utils.ServerTime.ToString("dd_MMM_yyyy_(HH_mm_ss)");
                ResultsFileDialog.Run(list, resultPath, false);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Loads rows from a file into resultsTable and replaces its contents, but only when the
        /// dialog returns OK.
        /// </summary>
        public void ImportResults(object sender, EventArgs e)
        {
            try
            {
                List<OptimizationRow> list = new List<OptimizationRow>();
                string resultPath = "OptimizeItem_" + Utils.ServerTime.ToString("dd_MMM_yyyy_(HH_mm_ss)");
                // The final argument, true, sets the dialog to import, and the dialog fills list
                // with the loaded rows.
                if (ResultsFileDialog.Run(list, resultPath, true) == DialogResult.OK)
                {
                    // Only the table is refilled. scriptItem.ResultList and the optimization index
                    // list are left as they were.
                    resultsTable.ResetRows();
                    foreach (OptimizationRow item in list)
                    {
                        resultsTable.GetOrCreateRow(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Disposes the designer components container, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the designer controls. The left side stacks the variables, targets
        /// and limits containers with splitters, and the right side holds the chart, the table and
        /// the tab strip; the event handlers for the combos, check boxes and add button are wired
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.resultsPanel = new System.Windows.Forms.Panel();
            this.chartPanel = new System.Windows.Forms.Panel();
            this.chartTopPanel = new AdvancedPanel();
            this.typeGraphLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.typeGraphComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.xLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.yLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.optimizerIndexLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.xFieldComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.optimIndexComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.yFieldComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.tablePanel = new System.Windows.Forms.Panel();
            this.tabPanel = new System.Windows.Forms.Panel();
            this.tabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
            this.variablesContainer = new System.Windows.Forms.Panel();
            this.variablesCheckAllCheckBox = new AdvancedCheckBox();
            this.variablesLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.variablesPanel = new AdvancedPanel();
            this.targetsCheckAllCheckBox = new AdvancedCheckBox();
            this.targetsContainer = new System.Windows.Forms.Panel();
            this.targetsLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.targetsPanel = new AdvancedPanel();
            this.limitsContainer = new System.Windows.Forms.Panel();
            this.addButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.limitsLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.limitsPanel = new AdvancedPanel();
            this.splitterPanelTop = new System.Windows.Forms.Panel();
            this.limitsSplitter = new Controls2.AdvancedSplitter();
            this.targetsSplitter = new Controls2.AdvancedSplitter();
            this.splitterPanelBottom = new System.Windows.Forms.Panel();
            this.mainSplitter = new Controls2.AdvancedSplitter();
            this.resultsPanel.SuspendLayout();
            this.chartPanel.SuspendLayout();
            ((System.Windows.Forms.Control)this.chartTopPanel).SuspendLayout();
            this.tabPanel.SuspendLayout();
            this.variablesContainer.SuspendLayout();
            this.targetsContainer.SuspendLayout();
            this.limitsContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.addButton).BeginInit();
            this.splitterPanelTop.SuspendLayout();
            this.splitterPanelBottom.SuspendLayout();
            this.SuspendLayout();
            this.resultsPanel.Controls.Add(this.chartPanel);
            this.resultsPanel.Controls.Add(this.tablePanel);
            this.resultsPanel.Controls.Add(this.tabPanel);
            this.resultsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsPanel.Location = new System.Drawing.Point(0, 0);
            this.resultsPanel.Name = "resultsPanel";
            this.resultsPanel.Size = new System.Drawing.Size(677, 574);
            this.resultsPanel.TabIndex = 120;
            this.chartPanel.Controls.Add(this.chartTopPanel);
            this.chartPanel.Location = new System.Drawing.Point(14, 15);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Size = new System.Drawing.Size(867, 92);
            this.chartPanel.TabIndex = 117;

            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.typeGraphLabel);
            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.typeGraphComboBox);
            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.xLabel);
            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.yLabel);
            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.optimizerIndexLabel);
            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.xFieldComboBox);
            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.optimIndexComboBox);
            ((System.Windows.Forms.Control)this.chartTopPanel).Controls.Add(this.yFieldComboBox);


            ((System.Windows.Forms.Control)this.chartTopPanel).Dock = System.Windows.Forms.DockStyle.Top;
            ((System.Windows.Forms.Control)this.chartTopPanel).Location = new System.Drawing.Point(0, 0);
            ((System.Windows.Forms.Control)this.chartTopPanel).Name = "chartTopPanel";
            ((System.Windows.Forms.Control)this.chartTopPanel).Size = new System.Drawing.Size(867, 32);
            ((System.Windows.Forms.Control)this.chartTopPanel).TabIndex = 5;

            //labTypeGraph

            ((System.Windows.Forms.Control)this.typeGraphLabel).BackColor = System.Drawing.Color.Transparent;
            this.typeGraphLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.typeGraphLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.typeGraphLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ((System.Windows.Forms.Control)this.typeGraphLabel).Location = new System.Drawing.Point(424, 4);
            ((System.Windows.Forms.Control)this.typeGraphLabel).Name = "labTypeGraph";
            this.typeGraphLabel.ShowToolTip = false;
            ((System.Windows.Forms.Control)this.typeGraphLabel).Size = new System.Drawing.Size(71, 23);
            ((System.Windows.Forms.Control)this.typeGraphLabel).TabIndex = 14;
            ((System.Windows.Forms.Control)this.typeGraphLabel).Text = "Type Graph:";
            ((System.Windows.Forms.Label)this.typeGraphLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.typeGraphLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.typeGraphLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            this.typeGraphComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeGraphComboBox.DroppedDown = false;
            ((System.Windows.Forms.Control)this.typeGraphComboBox).Location = new System.Drawing.Point(501, 6);
            this.typeGraphComboBox.MaxDisplayedItems = 10;
            this.typeGraphComboBox.MaxDropDownWidth = 400;
            this.typeGraphComboBox.MinDropDownWidth = 20;
            ((System.Windows.Forms.Control)this.typeGraphComboBox).Name = "cbTypeGraph";
            this.typeGraphComboBox.SelectedIndex = -1;
            this.typeGraphComboBox.SelectedItem = null;
            ((System.Windows.Forms.Control)this.typeGraphComboBox).Size = new System.Drawing.Size(120, 21);
            ((System.Windows.Forms.Control)this.typeGraphComboBox).TabIndex = 13;
            this.typeGraphComboBox.SelectedIndexChanged += new System.EventHandler(this.OnChartTypeChanged);

            //labX
            ((System.Windows.Forms.Control)this.xLabel).BackColor = System.Drawing.Color.Transparent;
            this.xLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.xLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.xLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ((System.Windows.Forms.Control)this.xLabel).Location = new System.Drawing.Point(0, 4);
            ((System.Windows.Forms.Control)this.xLabel).Name = "labX";
            this.xLabel.ShowToolTip = false;
            ((System.Windows.Forms.Control)this.xLabel).Size = new System.Drawing.Size(17, 23);
            ((System.Windows.Forms.Control)this.xLabel).TabIndex = 12;
            ((System.Windows.Forms.Control)this.xLabel).Text = "X:";
            ((System.Windows.Forms.Label)this.xLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.xLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.xLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;

            ((System.Windows.Forms.Control)this.yLabel).BackColor = System.Drawing.Color.Transparent;
            this.yLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.yLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.yLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ((System.Windows.Forms.Control)this.yLabel).Location = new System.Drawing.Point(213, 4);
            ((System.Windows.Forms.Control)this.yLabel).Name = "labY";
            this.yLabel.ShowToolTip = false;
            ((System.Windows.Forms.Control)this.yLabel).Size = new System.Drawing.Size(17, 23);
            ((System.Windows.Forms.Control)this.yLabel).TabIndex = 11;
            ((System.Windows.Forms.Control)this.yLabel).Text = "Y:";
            ((System.Windows.Forms.Label)this.yLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.yLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.yLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            ((System.Windows.Forms.Control)this.optimizerIndexLabel).BackColor = System.Drawing.Color.Transparent;
            this.optimizerIndexLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.optimizerIndexLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.optimizerIndexLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ((System.Windows.Forms.Control)this.optimizerIndexLabel).Location = new System.Drawing.Point(424, 4);
            ((System.Windows.Forms.Control)this.optimizerIndexLabel).Name = "labOptimizerIndex";
            this.optimizerIndexLabel.ShowToolTip = false;
            ((System.Windows.Forms.Control)this.optimizerIndexLabel).Size = new System.Drawing.Size(94, 23);
            ((System.Windows.Forms.Control)this.optimizerIndexLabel).TabIndex = 10;
            ((System.Windows.Forms.Control)this.optimizerIndexLabel).Text = "Optimizer index:";
            ((System.Windows.Forms.Label)this.optimizerIndexLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.optimizerIndexLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.optimizerIndexLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            this.xFieldComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.xFieldComboBox.DroppedDown = false;
            ((System.Windows.Forms.Control)this.xFieldComboBox).Location = new System.Drawing.Point(23, 6);
            this.xFieldComboBox.MaxDisplayedItems = 10;
            this.xFieldComboBox.MaxDropDownWidth = 400;
            this.xFieldComboBox.MinDropDownWidth = 20;
            ((System.Windows.Forms.Control)this.xFieldComboBox).Name = "cbXField";
            this.xFieldComboBox.SelectedIndex = -1;
            this.xFieldComboBox.SelectedItem = null;
            ((System.Windows.Forms.Control)this.xFieldComboBox).Size = new System.Drawing.Size(170, 21);
            ((System.Windows.Forms.Control)this.xFieldComboBox).TabIndex = 9;
            this.xFieldComboBox.SelectedIndexChanged += new System.EventHandler(this.OnAxisComboChanged);
            this.optimIndexComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.optimIndexComboBox.DroppedDown = false;
            ((System.Windows.Forms.Control)this.optimIndexComboBox).Location = new System.Drawing.Point(524, 6);
            this.optimIndexComboBox.MaxDisplayedItems = 10;
            this.optimIndexComboBox.MaxDropDownWidth = 400;
            this.optimIndexComboBox.MinDropDownWidth = 20;
            ((System.Windows.Forms.Control)this.optimIndexComboBox).Name = "cbOptimIndex";
            this.optimIndexComboBox.SelectedIndex = -1;
            this.optimIndexComboBox.SelectedItem = null;
            ((System.Windows.Forms.Control)this.optimIndexComboBox).Size = new System.Drawing.Size(68, 21);
            ((System.Windows.Forms.Control)this.optimIndexComboBox).TabIndex = 7;
            this.optimIndexComboBox.SelectedIndexChanged += new System.EventHandler(this.OnAxisComboChanged);
            this.yFieldComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.yFieldComboBox.DroppedDown = false;
            ((System.Windows.Forms.Control)this.yFieldComboBox).Location = new System.Drawing.Point(236, 6);
            this.yFieldComboBox.MaxDisplayedItems = 10;
            this.yFieldComboBox.MaxDropDownWidth = 400;
            this.yFieldComboBox.MinDropDownWidth = 20;
            ((System.Windows.Forms.Control)this.yFieldComboBox).Name = "cbYField";
            this.yFieldComboBox.SelectedIndex = -1;
            this.yFieldComboBox.SelectedItem = null;
            ((System.Windows.Forms.Control)this.yFieldComboBox).Size = new System.Drawing.Size(170, 21);
            ((System.Windows.Forms.Control)this.yFieldComboBox).TabIndex = 5;
            this.yFieldComboBox.SelectedIndexChanged += new System.EventHandler(this.OnAxisComboChanged);
            this.tablePanel.Location = new System.Drawing.Point(15, 31);
            this.tablePanel.Name = "tablePanel";
            this.tablePanel.Size = new System.Drawing.Size(96, 168);
            this.tablePanel.TabIndex = 116;
            this.tabPanel.Controls.Add(this.tabStrip);
            this.tabPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tabPanel.Location = new System.Drawing.Point(0, 549);
            this.tabPanel.Name = "tabPanel";
            this.tabPanel.Size = new System.Drawing.Size(677, 25);
            this.tabPanel.TabIndex = 115;
            ((System.Windows.Forms.Control)this.tabStrip).Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.Windows.Forms.Control)this.tabStrip).ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
            ((System.Windows.Forms.Control)this.tabStrip).Location = new System.Drawing.Point(0, 0);
            ((System.Windows.Forms.Control)this.tabStrip).Name = "tabStrip";
            this.tabStrip.SelectedTabIndex = -1;
            this.tabStrip.SelectedTabItem = null;
            this.tabStrip.ShowTooltips = false;
            ((System.Windows.Forms.Control)this.tabStrip).Size = new System.Drawing.Size(677, 25);
            ((System.Windows.Forms.Control)this.tabStrip).TabIndex = 4;
            this.tabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.Chart;
            this.variablesContainer.Controls.Add(this.variablesCheckAllCheckBox);
            this.variablesContainer.Controls.Add(this.variablesLabel);
            this.variablesContainer.Controls.Add(this.variablesPanel);
            this.variablesContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.variablesContainer.Location = new System.Drawing.Point(0, 0);
            this.variablesContainer.MinimumSize = new System.Drawing.Size(220, 100);
            this.variablesContainer.Name = "Panel1";
            this.variablesContainer.Size = new System.Drawing.Size(400, 237);
            this.variablesContainer.TabIndex = 120;

            ((System.Windows.Forms.Control)this.variablesCheckAllCheckBox).Location = new System.Drawing.Point(-2, 0);
            ((System.Windows.Forms.Control)this.variablesCheckAllCheckBox).Name = "variablesCheckAllCheckBox";
            ((System.Windows.Forms.Control)this.variablesCheckAllCheckBox).Size = new System.Drawing.Size(75, 21);
            ((System.Windows.Forms.Control)this.variablesCheckAllCheckBox).TabIndex = 5;
            ((System.Windows.Forms.Control)this.variablesCheckAllCheckBox).Text = "Check All";
            ((System.Windows.Forms.CheckBox)this.variablesCheckAllCheckBox).CheckedChanged += new System.EventHandler(this.OnVariablesCheckAllChanged);
            ((System.Windows.Forms.Control)this.variablesLabel).Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.variablesLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.variablesLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.variablesLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ((System.Windows.Forms.Control)this.variablesLabel).Location = new System.Drawing.Point(15, 0);
            ((System.Windows.Forms.Control)this.variablesLabel).Name = "variablesLabel";
            this.variablesLabel.ShowToolTip = false;
            ((System.Windows.Forms.Control)this.variablesLabel).Size = new System.Drawing.Size(385, 21);
            ((System.Windows.Forms.Control)this.variablesLabel).TabIndex = 2;
            ((System.Windows.Forms.Control)this.variablesLabel).Text = "Strategy variables:";
            ((System.Windows.Forms.Label)this.variablesLabel).TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.variablesLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            this.variablesLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            ((System.Windows.Forms.Control)this.variablesPanel).Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ((System.Windows.Forms.Control)this.variablesPanel).Location = new System.Drawing.Point(0, 24);
            ((System.Windows.Forms.Control)this.variablesPanel).Name = "variablesPanel";
            ((System.Windows.Forms.Control)this.variablesPanel).Size = new System.Drawing.Size(400, 212);
            ((System.Windows.Forms.Control)this.variablesPanel).TabIndex = 0;
            ((System.Windows.Forms.Control)this.targetsCheckAllCheckBox).Location = new System.Drawing.Point(-2, 0);
            ((System.Windows.Forms.Control)this.targetsCheckAllCheckBox).Name = "targetsCheckAllCheckBox";
            ((System.Windows.Forms.Control)this.targetsCheckAllCheckBox).Size = new System.Drawing.Size(75, 21);
            ((System.Windows.Forms.Control)this.targetsCheckAllCheckBox).TabIndex = 5;
            ((System.Windows.Forms.Control)this.targetsCheckAllCheckBox).Text = "Check All";
            ((System.Windows.Forms.CheckBox)this.targetsCheckAllCheckBox).CheckedChanged += new System.EventHandler(this.OnTargetsCheckAllChanged);
            this.targetsContainer.Controls.Add(this.targetsCheckAllCheckBox);
            this.targetsContainer.Controls.Add(this.targetsLabel);
            this.targetsContainer.Controls.Add(this.targetsPanel);
            this.targetsContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.targetsContainer.Location = new System.Drawing.Point(0, 242);
            this.targetsContainer.MinimumSize = new System.Drawing.Size(220, 100);
            this.targetsContainer.Name = "Panel2";
            this.targetsContainer.Size = new System.Drawing.Size(400, 201);
            this.targetsContainer.TabIndex = 120;
            ((System.Windows.Forms.Control)this.targetsLabel).Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.targetsLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.targetsLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.targetsLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ((System.Windows.Forms.Control)this.targetsLabel).Location = new System.Drawing.Point(15, 0);
            ((System.Windows.Forms.Control)this.targetsLabel).Name = "targetsLabel";
            this.targetsLabel.ShowToolTip = false;
            ((System.Windows.Forms.Control)this.targetsLabel).Size = new System.Drawing.Size(385, 21);
            ((System.Windows.Forms.Control)this.targetsLabel).TabIndex = 3;
            ((System.Windows.Forms.Control)this.targetsLabel).Text = "Targets:";
            ((System.Windows.Forms.Label)this.targetsLabel).TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.targetsLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            this.targetsLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            ((System.Windows.Forms.Control)this.targetsPanel).Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ((System.Windows.Forms.Control)this.targetsPanel).Location = new System.Drawing.Point(0, 24);
            ((System.Windows.Forms.Control)this.targetsPanel).Name = "targetsPanel";
            ((System.Windows.Forms.Control)this.targetsPanel).Size = new System.Drawing.Size(400, 176);
            ((System.Windows.Forms.Control)this.targetsPanel).TabIndex = 0;
            this.limitsContainer.Controls.Add(this.addButton);
            this.limitsContainer.Controls.Add(this.limitsLabel);
            this.limitsContainer.Controls.Add(this.limitsPanel);
            this.limitsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.limitsContainer.Location = new System.Drawing.Point(0, 448);
            this.limitsContainer.Name = "Panel3";
            this.limitsContainer.Size = new System.Drawing.Size(400, 126);
            this.limitsContainer.TabIndex = 120;
            ((System.Windows.Forms.Control)this.addButton).AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.addButton.Checked = false;
            ((System.Windows.Forms.Control)this.addButton).Cursor = System.Windows.Forms.Cursors.Default;
            this.addButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.addButton.Image = null;
            ((System.Windows.Forms.Label)this.addButton).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            ((System.Windows.Forms.LinkLabel)this.addButton).LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            ((System.Windows.Forms.Control)this.addButton).Location = new System.Drawing.Point(0, 0);
            this.addButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            ((System.Windows.Forms.Control)this.addButton).Name = "addButton";
            ((System.Windows.Forms.Control)this.addButton).Size = new System.Drawing.Size(75, 21);
            ((System.Windows.Forms.Control)this.addButton).TabIndex = 4;
            this.addButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            ((System.Windows.Forms.Control)this.addButton).Text = "buttonX1";
            this.addButton.Tooltip = null;
            this.addButton.TooltipSubButton = null;
            ((System.Windows.Forms.Control)this.addButton).Click += new System.EventHandler(this.OnAddLimitClick);
            ((System.Windows.Forms.Control)this.limitsLabel).Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.limitsLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.limitsLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.limitsLabel.CustomShadowColor = System.Drawing.Color.Empty;
            ((System.Windows.Forms.Control)this.limitsLabel).Location = new System.Drawing.Point(15, 0);
            ((System.Windows.Forms.Control)this.limitsLabel).Name = "limitsLabel";
            this.limitsLabel.ShowToolTip = false;
            ((System.Windows.Forms.Control)this.limitsLabel).Size = new System.Drawing.Size(363, 21);
            ((System.Windows.Forms.Control)this.limitsLabel).TabIndex = 3;
            ((System.Windows.Forms.Control)this.limitsLabel).Text = "Optimizer limits:";
            ((System.Windows.Forms.Label)this.limitsLabel).TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.limitsLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            this.limitsLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            ((System.Windows.Forms.Control)this.limitsPanel).Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ((System.Windows.Forms.Control)this.limitsPanel).Location = new System.Drawing.Point(0, 24);
            ((System.Windows.Forms.Control)this.limitsPanel).Name = "limitsPanel";
            ((System.Windows.Forms.Control)this.limitsPanel).Size = new System.Drawing.Size(400, 102);
            ((System.Windows.Forms.Control)this.limitsPanel).TabIndex = 1;
            this.splitterPanelTop.Controls.Add(this.limitsContainer);
            this.splitterPanelTop.Controls.Add(this.limitsSplitter);
            this.splitterPanelTop.Controls.Add(this.targetsContainer);
            this.splitterPanelTop.Controls.Add(this.targetsSplitter);
            this.splitterPanelTop.Controls.Add(this.variablesContainer);
            this.splitterPanelTop.Dock = System.Windows.Forms.DockStyle.Left;
            this.splitterPanelTop.Location = new System.Drawing.Point(0, 0);
            this.splitterPanelTop.Name = "splitterPanelTop";
            this.splitterPanelTop.Size = new System.Drawing.Size(400, 574);
            this.splitterPanelTop.TabIndex = 120;
            ((System.Windows.Forms.Control)this.limitsSplitter).Dock = System.Windows.Forms.DockStyle.Top;
            ((System.Windows.Forms.Control)this.limitsSplitter).Location = new System.Drawing.Point(0, 443);
            ((System.Windows.Forms.Splitter)this.limitsSplitter).MinExtra = 50;
            ((System.Windows.Forms.Splitter)this.limitsSplitter).MinSize = 50;
            ((System.Windows.Forms.Control)this.limitsSplitter).Name = "splitterPanel23";
            ((System.Windows.Forms.Control)this.limitsSplitter).Size = new System.Drawing.Size(400, 5);
            ((System.Windows.Forms.Control)this.limitsSplitter).TabIndex = 122;
            ((System.Windows.Forms.Splitter)this.limitsSplitter).TabStop = false;
            ((System.Windows.Forms.Control)this.targetsSplitter).Dock = System.Windows.Forms.DockStyle.Top;
            ((System.Windows.Forms.Control)this.targetsSplitter).Location = new System.Drawing.Point(0, 237);
            ((System.Windows.Forms.Splitter)this.targetsSplitter).MinExtra = 40;
            ((System.Windows.Forms.Splitter)this.targetsSplitter).MinSize = 40;
            ((System.Windows.Forms.Control)this.targetsSplitter).Name = "splitterPanel12";
            ((System.Windows.Forms.Control)this.targetsSplitter).Size = new System.Drawing.Size(400, 5);
            ((System.Windows.Forms.Control)this.targetsSplitter).TabIndex = 122;
            ((System.Windows.Forms.Splitter)this.targetsSplitter).TabStop = false;
            this.splitterPanelBottom.Controls.Add(this.resultsPanel);
            this.splitterPanelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitterPanelBottom.Location = new System.Drawing.Point(405, 0);
            this.splitterPanelBottom.Name = "splitterPanelBottom";
            this.splitterPanelBottom.Size = new System.Drawing.Size(677, 574);
            this.splitterPanelBottom.TabIndex = 120;
            ((System.Windows.Forms.Control)this.mainSplitter).Location = new System.Drawing.Point(400, 0);
            ((System.Windows.Forms.Splitter)this.mainSplitter).MinSize = 290;
            ((System.Windows.Forms.Control)this.mainSplitter).Name = "splitContainer1";
            ((System.Windows.Forms.Control)this.mainSplitter).Size = new System.Drawing.Size(5, 574);
            ((System.Windows.Forms.Control)this.mainSplitter).TabIndex = 122;
            ((System.Windows.Forms.Splitter)this.mainSplitter).TabStop = false;
            base.Controls.Add(this.splitterPanelBottom);
            base.Controls.Add(this.mainSplitter);
            base.Controls.Add(this.splitterPanelTop);
            base.Name = "ObbemexOptimizerControl";
            base.Size = new System.Drawing.Size(1082, 574);
            this.resultsPanel.ResumeLayout(false);
            this.chartPanel.ResumeLayout(false);
            ((System.Windows.Forms.Control)this.chartTopPanel).ResumeLayout(false);
            this.tabPanel.ResumeLayout(false);
            this.variablesContainer.ResumeLayout(false);
            this.targetsContainer.ResumeLayout(false);
            this.limitsContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.addButton).EndInit();
            this.splitterPanelTop.ResumeLayout(false);
            this.splitterPanelBottom.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
