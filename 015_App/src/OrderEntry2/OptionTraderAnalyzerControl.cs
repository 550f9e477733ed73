/*
 * Draws an option chart for the trader's paper positions, docked beside a collapsible right-hand
 * settings panel. Events from the option trader and its position cache only set the needUpdate and
 * needUpdateProbability flags. Nothing is redrawn until a caller invokes RefreshChartIfNeeded,
 * which runs BuildChart to push positions and the shared tradeSettings snapshot into the chart
 * controller and pricing calculator. The five-row line table and the lines-mode controls write
 * into tradeSettings through UpdateLineProps. The probability controls drive a ProbabilityAnalyzer
 * whose Calculate runs on a background thread started by the refresh button, and
 * Properties/callBack save and restore all of these choices alongside the chart's and analyzer's
 * own settings.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.options;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountSelection;
using Bindings2;
using ChartAnalysis;
using Charting;
using Controls2;
using Instruments2;
using MarketDepth;
using OptionCharts;
using PricingLibrary;
using PricingModels;
using QuickTableControls;
using Resources;
using Screens;
// A chart line's pen (colour, stroke style, width): the chart's line style, as the scalper's settings name it too.
using PenSettings = ChartStyles.LineStyle;
// The picker's callback: a colour handler (the advanced controls' colour-changed delegate).
using ColorSelectedHandler = AdvancedControls.ColorChangedHandler;

#endregion

namespace OrderEntry2
{
    // The option trader's model; the bare name is also the namespace OptionTrader (OptionTrader/Ui).
    using OptionTrader = PricingLibrary.OptionTrader;
    // The spacer labels between the analyzer's groups: the program's themed label.
    using ThemedLabel = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;
    using Paper = Trading.Orders.PaperOrder;

    public partial class OptionTraderAnalyzerControl : UserControl, IPropertyProvider
    {
        /// <summary>
        /// Shows or hides every settings control together, then narrows or widens rightPanel and
        /// moves and re-skins the chevron so one button both collapses and expands the panel.
        /// </summary>
        public bool PanelVisible
        {
            get => panelVisible;

            set
            {
                panelVisible = value;

                // Before InitializeComponent has created the controls, the setter only stores the
                // value; the constructor re-applies it at the end with PanelVisible =
                // panelVisible.
                if (topLabel == null)
                {
                    return;
                }

                topLabel.Visible = panelVisible;
                linesCombo.Visible = panelVisible;
                linesLabel.Visible = panelVisible;
                volatilityChangeLabel.Visible = panelVisible;

                volatilityChangeNumeric.Visible = panelVisible;
                quickTableLineProps.Visible = panelVisible;

                changeLabel.Visible = panelVisible;
                chartTypeCombo.Visible = panelVisible;
                chartTypeLabel.Visible = panelVisible;

                cbox_ProbabilityCalculationType.Visible = panelVisible;
                lb_ProbabilityCalculationType.Visible = panelVisible;

                daysLabel.Visible = panelVisible;
                daysNumeric.Visible = panelVisible;
                modeLabel.Visible = panelVisible;

                calculatorButton.Visible = panelVisible;

                probabilitySpacerLabel.Visible = panelVisible;
                topSpacerLabel.Visible = panelVisible;
                calculatorSpacerLabel.Visible = panelVisible;

                if (panelVisible)
                {
                    // Setting MinimumSize and MaximumSize to the same width pins the right-docked
                    // panel at 158 pixels expanded (30 collapsed); the zero height leaves its
                    // height unconstrained.
                    rightPanel.MinimumSize = rightPanel.MaximumSize = new Size(158, 0);
                    shevronButton.Location = new Point(134, 5);
                    // While expanded the chevron shows the hide images, so a click collapses the
                    // panel; the else branch shows the show images.
                    shevronButton.ApplyImages(imgHide, imgHideHover, imgHide, imgHidePush, imgHidePush, null, false);
                }
                else
                {
                    rightPanel.MinimumSize = rightPanel.MaximumSize = new Size(30, 0);
                    shevronButton.Location = new Point(5, 5);
                    shevronButton.ApplyImages(imgShow, imgShowHover, imgShow, imgShowPush, imgShowPush, null, false);
                }
            }
        }

        public OptionTraderAnalyzerControl(OptionTrader optionTrader)
        {
            // The panel starts expanded, and the stored flag is what the closing PanelVisible call
            // applies.
            panelVisible = true;
            // The single settings snapshot that UpdateLineProps fills and BuildChart hands to the
            // calculator; GetChartData passes a clone of it.
            tradeSettings = new App.Pricing.QuoteSnapshot();

            InitializeComponent();

            // Created before daysNumeric, which is seeded from the analyzer's CalculationDays
            // below.
            probabilityAnalyzer = new ProbabilityAnalyzer();

            this.optionTrader = optionTrader;

            // Each subscription here has a matching unsubscription in Dispose; the handlers only
            // set flags, so a burst of quotes or position changes costs one rebuild at the next
            // RefreshChartIfNeeded.
            optionTrader.EditInstrumentChanged += OptionTrader_EditInstrumentChanged;
            optionTrader.Q1Changed += OptionTrader_Q1Changed;
            optionTrader.PaperPositionCache.PaperAdded += OnPositionAdded;
            optionTrader.PaperPositionCache.PaperChanged += OnPositionUpdated;
            optionTrader.PaperPositionCache.Refreshed += OnPositionsRefreshed;
            optionTrader.PaperPositionCache.PaperUpdated += OnPaperChanged;

            // Items carry ChartTypeModel values with empty text; LocalizeTexts fills in the
            // captions by matching each value.
            chartTypeCombo.Items.Add(new Utils.ComboItem(
                "", ChartTypeModel.PL));
            chartTypeCombo.Items.Add(new Utils.ComboItem(
                "", ChartTypeModel.Delta));
            chartTypeCombo.Items.Add(new Utils.ComboItem(
                "", ChartTypeModel.Gamma));
            chartTypeCombo.Items.Add(new Utils.ComboItem(
                "", ChartTypeModel.Vega));
            chartTypeCombo.Items.Add(new Utils.ComboItem(
                "", ChartTypeModel.Theta));
            chartTypeCombo.Items.Add(new Utils.ComboItem(
                "", ChartTypeModel.Rho));

            // The initial selection is made before the handler is attached, because
            // ChartTypeCombo_SelectedIndexChanged uses optionChart, which is only created further
            // down.
            chartTypeCombo.SelectedIndex = 0;
            chartTypeCombo.SelectedIndexChanged += ChartTypeCombo_SelectedIndexChanged;

            linesCombo.Items.Add(new Utils.ComboItem(
                "", LinesModel.VolatilityChange));
            linesCombo.Items.Add(new Utils.ComboItem(
                "", LinesModel.TimeChange));
            // Likewise set before subscribing: the lines handler calls FillLineRows, whose
            // UpdateLineProps indexes optionChart.GetLines().
            linesCombo.SelectedIndex = 0;
            linesCombo.SelectedIndexChanged += LinesCombo_SelectedIndexChanged;

            // The item order must follow the enum's numeric order, because the handler and the
            // saved settings use SelectedIndex rather than the stored item value.
            cbox_ProbabilityCalculationType.Items.Add(new Utils.ComboItem(
                Localization2.Translate("ProbabilityCalculationType.NONE"), (int)ProbabilityCalculationType.NONE));
            cbox_ProbabilityCalculationType.Items.Add(new Utils.ComboItem(
                Localization2.Translate("ProbabilityCalculationType.SINGLE"), (int)ProbabilityCalculationType.SINGLE));
            cbox_ProbabilityCalculationType.Items.Add(new Utils.ComboItem(
                Localization2.Translate("ProbabilityCalculationType.OR"), (int)ProbabilityCalculationType.OR));
            cbox_ProbabilityCalculationType.Items.Add(new Utils.ComboItem(
                Localization2.Translate("ProbabilityCalculationType.AND"), (int)ProbabilityCalculationType.AND));

            // Here the handler is attached first, so selecting index 0 does fire it;
            // SetProbabilityType then returns at once because optionChart is still null.
            cbox_ProbabilityCalculationType.SelectedIndexChanged += ProbabilityCombo_SelectedIndexChanged;
            cbox_ProbabilityCalculationType.SelectedIndex = 0;

            // The y positions given to this label and the next controls are provisional;
            // ArrangeLayout restacks them.
            daysLabel = new AdvancedLabel
            {
                Text = "Days",
                Size = new Size(rightPanel.Width, 20),
                Location = new Point(5, 319)
            };
            rightPanel.Controls.Add(daysLabel);

            daysNumeric = new AdvancedControls.NumericControl
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            // Accepts whole days from 1 to 99999 in steps of 1.
            daysNumeric.SetMinimum(1);
            daysNumeric.SetMaximum(99999);
            daysNumeric.SetIncrement(1);
            daysNumeric.Size = new Size(98, 25);
            daysNumeric.Location = new Point(5, 339);

            // Keeps probabilityAnalyzer.CalculationDays in step with every later edit.
            daysNumeric.ValueChanged += DaysNumeric_ValueChanged;

            // Seeded from the analyzer so the control starts showing the analyzer's own day count.
            AdvancedNumeric.SetNumericValue(daysNumeric.InnerNumeric, (decimal)probabilityAnalyzer.CalculationDays);
            rightPanel.Controls.Add(daysNumeric);

            modeLabel = new AdvancedLabel
            {
                Text = "Mode",
                Size = new Size(rightPanel.Width, 20),
                Location = new Point(5, 364),
            };
            rightPanel.Controls.Add(modeLabel);

            // Provisional as well; ArrangeLayout places it under the mode label.
            cbox_ProbabilityCalculationType.Location = new Point(5, 384);


            // Shares the mode row, at x 132 to the right of the probability combo; it starts a
            // background probability calculation.
            refreshButton = new AdvancedButton
            {
                Size = new Size(21, 21),
                Location = new Point(132, 384),
            };

            refreshButton.Click += RefreshButton_Click;
            refreshButton.Style = AdvancedButtonStyle.ToolBar;
            refreshButton.ImageAlign = ContentAlignment.MiddleCenter;
            rightPanel.Controls.Add(refreshButton);
            calculatorSpacerLabel = new ThemedLabel
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(5, 427),
                Size = new Size(rightPanel.Width - 10, 18)
            };
            rightPanel.Controls.Add(calculatorSpacerLabel);

            // Placed directly under the calculator spacer, whose Bottom is 427 + 18 = 445.
            calculatorButton = new AdvancedButton
            {
                Size = new Size(98, 20),
                Location = new Point(5, calculatorSpacerLabel.Bottom),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Text = "Calculator",
                Style = AdvancedButtonStyle.Standard,
                Checked = true
            };

            calculatorButton.Click += CalculatorButton_Click;

            rightPanel.Controls.Add(calculatorButton);

            // Both the header label and the chevron toggle the panel.
            topLabel.Click += ShevronButton_Click;
            shevronButton.Click += ShevronButton_Click;

            // Rows are DoubleItem objects. Column 0 toggles visibility, column 1 holds the shift,
            // column 2 is the colour swatch drawn in LineTable_DrawCell, and column 3 is the
            // width.
            quickTableLineProps.HeaderVisible = false;
            quickTableLineProps.BindTable(new DoubleItem(), null);
            quickTableLineProps.tableColumns[1].CellAlignment = DataGridViewContentAlignment.MiddleLeft;
            quickTableLineProps.AfterEditItem += LineTable_AfterEditItem;
            quickTableLineProps.DrawCell += LineTable_DrawCell;
            quickTableLineProps.CellClicked += LineTable_CellClicked;
            quickTableLineProps.AllowInsertedRows = true;
            quickTableLineProps.AllowDeletedRows = true;
            quickTableLineProps.IsSelectable = false;
            quickTableLineProps.CellBorder = CellBorderStyle2.Horizontal;
            quickTableLineProps.tableColumns[0].DisplayIndex = 0;
            quickTableLineProps.tableColumns[1].DisplayIndex = 1;
            // Columns 2 and 3 swap display positions, so the width column shows before the colour
            // swatch while the data indices stay the same.
            quickTableLineProps.tableColumns[2].DisplayIndex = 3;
            quickTableLineProps.tableColumns[3].DisplayIndex = 2;
            quickTableLineProps.SortColumns();

            // Keeps the line table stretched toward the panel's bottom whenever the panel is
            // resized.
            rightPanel.SizeChanged += RightPanel_SizeChanged;

            // The chart prices positions with a single Black-Scholes model.
            optionChart = new OptionChart(new List<App.Pricing.OptionPricingModel> { new App.Pricing.BlackScholesModel() }, optionTrader);

            optionChart.Dock = DockStyle.Fill;
            optionChart.ChartType = displayedChartType;
            Controls.Add(optionChart);
            optionChart.BringToFront();

            ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).RangePricesChanged += OnRangePricesChanged;
            // The X axis and the cross cursor get the same gray pen.
            optionChart.GetXAxis().ColorStyleWidth = new PenSettings(Color.Gray, 4, 1);
            optionChart.GetCrossCursor().ColorStyleWidth = new PenSettings(Color.Gray, 4, 1);
            // Every chart line starts green at width 1; FillLineRows then overwrites colour and
            // width from the table rows, keeping each line's dash style.
            foreach (ChartLine line in optionChart.GetLines())
            {
                line.ColorStyleWidth = new PenSettings(Color.Green, 0, 1);
            }
            // The order matters here. FillLineRows needs optionChart, ArrangeLayout needs
            // daysLabel, modeLabel and refreshButton, ApplyTheme needs refreshButton and
            // daysNumeric, and the PanelVisible call needs the spacer labels that ArrangeLayout
            // creates.
            FillLineRows();
            LocalizeTexts();
            ArrangeLayout();

            ApplyTheme();
            PanelVisible = panelVisible;
            InitializeLineColors();
        }

        /// <summary>
        /// Stacks the panel's controls top to bottom, each at the previous control's Bottom plus a
        /// 3-pixel gap. For example, the chevron's Bottom of 25 (y 5 + height 20) puts the top
        /// spacer at 25 and the chart-type label at 25 + 18 = 43.
        /// </summary>
        private void ArrangeLayout()
        {
            // Taken out and re-added below, after being repositioned under the new probability
            // spacer.
            rightPanel.Controls.Remove(lb_ProbabilityCalculationType);

            topSpacerLabel = new ThemedLabel
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(5, shevronButton.Bottom),
                Size = new Size(rightPanel.Width - 10, 18)
            };
            rightPanel.Controls.Add(topSpacerLabel);

            chartTypeLabel.Location = new Point(5, topSpacerLabel.Bottom);
            chartTypeCombo.Location = new Point(5, chartTypeLabel.Bottom);

            linesLabel.Location = new Point(5, chartTypeCombo.Bottom + 3);
            linesCombo.Location = new Point(5, linesLabel.Bottom);

            volatilityChangeLabel.Location = new Point(5, linesCombo.Bottom + 3);
            volatilityChangeNumeric.Location = new Point(5, volatilityChangeLabel.Bottom);

            changeLabel.Location = new Point(5, volatilityChangeNumeric.Bottom + 3);
            quickTableLineProps.Location = new Point(5, changeLabel.Bottom);

            // The probability section starts at a fixed y of 300 rather than chaining to the line
            // table. The table's height follows the panel, capped by its MaximumSize height of 96.
            probabilitySpacerLabel = new ThemedLabel
            {
                Location = new Point(5, 300),
                Size = new Size(rightPanel.Width - 10, 18)
            };
            lb_ProbabilityCalculationType.Text = Localization2.Translate("OptionAnalyzer.ProbabilityCalculationType");
            probabilitySpacerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rightPanel.Controls.Add(probabilitySpacerLabel);

            lb_ProbabilityCalculationType.Size = new Size(97, 21);
            lb_ProbabilityCalculationType.Location = new Point(5, probabilitySpacerLabel.Bottom);
            rightPanel.Controls.Add(lb_ProbabilityCalculationType);

            daysLabel.Location = new Point(5, lb_ProbabilityCalculationType.Bottom + 3);
            // Uses the label's top plus its 20-pixel height instead of Bottom.
            daysNumeric.Location = new Point(5, daysLabel.Location.Y + 20);
            modeLabel.Location = new Point(5, daysNumeric.Bottom + 3);

            cbox_ProbabilityCalculationType.Location = new Point(5, modeLabel.Bottom);
            // The refresh button shares the combo's row, at x 132.
            refreshButton.Location = new Point(132, modeLabel.Bottom);
        }

        private void CalculatorButton_Click(object sender, EventArgs e)
        {
            OptionCalculatorScreen.ShowOrActivate();
        }

        private void OptionTrader_Q1Changed(Quote1Message q1m)
        {
            // Only marks the chart dirty; the next RefreshChartIfNeeded rebuilds it.
            needUpdate = true;
        }

        /// <summary>
        /// Stops any running probability calculation, points the analyzer at the new instrument's
        /// forward base instrument (null when instr is null), and has the next BuildChart re-place
        /// the probability range.
        /// </summary>
        private void OptionTrader_EditInstrumentChanged(IInstrument instr)
        {
            if (calculationThread != null)
            {
                calculationThread.Abort();
                calculationThread = null;
            }

            probabilityAnalyzer.Instrument = instr?.ForwardBaseInstrument;

            needUpdateProbability = true;
        }

        private void LinesCombo_SelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // Switching modes rebuilds the rows, resetting shifts to 0, 10, 20, 30, 40, and zeroes
            // the shared numeric, whose meaning flips between days and volatility change.
            FillLineRows();
            volatilityChangeNumeric.SetValue(0m);
        }

        private void RightPanel_SizeChanged(object sender, EventArgs e)
        {
            // Height is the panel's bottom minus 4 minus the table's top. For example, a Bottom of
            // 540 and a Top of 199 give 337, which the table's maximum height of 96 then limits.
            quickTableLineProps.Height = rightPanel.Bottom - 4 - quickTableLineProps.Top;
        }

        /// <summary>
        /// Rebuilds exactly five rows keyed "0" to "4". UpdateLineProps, Properties and callBack
        /// find them with FindRow(i.ToString()), and row i drives chart line i and tradeSettings
        /// slot i.
        /// </summary>
        private void FillLineRows()
        {
            quickTableLineProps.ResetRows();

            for (int i = 0; i < 5; i++)
            {
                // Each row starts visible = false, dark green, width 10·i shift and key i, so row
                // 3 gets a shift of 30.
                TableRow r = quickTableLineProps.GetOrCreateRow(new DoubleItem(false, Color.FromArgb(55, 117, 14), 10 * i, i.ToString()));

                r.Cells[0, true].Style = new CellStyle();
                r.Cells[0, true].Style.Kind = 4;
                r.Cells[0, true].IsEnabled = false;

                r.Cells[1, true].Style = new CellStyle();
                r.Cells[1, true].Style.Kind = 1;
                r.Cells[1, true].IsEnabled = false;

                r.Cells[3, true].Style = new CellStyle();
                r.Cells[3, true].Style.Kind = 0;
                // The width column is limited to 1–10.
                r.Cells[3, true].Style.Maximum = 10m;
                r.Cells[3, true].Style.Minimum = 1m;
                r.Cells[3, true].IsEnabled = false;
            }

            // Pushes the fresh rows into the chart lines and tradeSettings.
            UpdateLineProps(null, null);
        }

        private void LineTable_CellClicked(QuickTable table, int columnIndex, int rowIndex)
        {
            // Only the colour swatch column (data index 2) opens the colour picker.
            if (columnIndex != 2)
                return;
            DoubleItem analizerLineProps = quickTableLineProps.Rows[rowIndex].Item as DoubleItem;

            if (analizerLineProps == null)
                return;

            // The picker reports back later through ApplyLineColor, so the clicked row is
            // remembered here.
            selectedLine = analizerLineProps;

            ((AdvancedControls.AdvancedPopupForm)ColorPickerForm.Current2()).ShowForm(
                Cursor.Position,
                new ColorPickerParam
                {
                    Color = analizerLineProps.LineColor,
                    ColorSelected = new ColorSelectedHandler(ApplyLineColor)
                });
        }

        /// <summary>
        /// Callback from the colour picker; it recolours the remembered row and propagates that
        /// colour to the chart line, the table and the info-window colours.
        /// </summary>
        public void ApplyLineColor(Color newValue)
        {

            // The picker can call back after the control is disposed, or before any row was
            // clicked.
            if (IsDisposed || selectedLine == null)
                return;

            selectedLine.LineColor = newValue;

            UpdateLineProps(null, null);
            quickTableLineProps.UpdateAllItems(false);

            needUpdate = true;

            UpdateCustomLinesColor();
        }

        /// <summary>
        /// Paints column 2 as a 3-pixel colour bar inset 5 pixels left and right and 7 from the
        /// top. For example, cell bounds (0, 0, 40, 18) give the bar (5, 7, 30, 3).
        /// </summary>
        private void LineTable_DrawCell(Graphics gr, CellPaintEventArgs ev)
        {
            if (ev.ColumnIndex != 2)
                return;

            using (var brush = new SolidBrush(((DoubleItem)ev.Item).LineColor))
                gr.FillRectangle(brush,
                    new Rectangle(ev.Cell.Bounds.X + 5, ev.Cell.Bounds.Y + 7, ev.Cell.Bounds.Width - 10, 3));

            // Handled stops the table's own painting of this cell.
            ev.Handled = true;
        }

        /// <summary>
        /// The index is the edited column. Column 0 flips visibility regardless of value, column 1
        /// unboxes value as a double shift, and column 3 unboxes it as an int width.
        /// </summary>
        private void LineTable_AfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            if (index == 0)
            {
                ((DoubleItem)item).IsVisible = !((DoubleItem)item).IsVisible;
                ((DoubleItem)item).Row.RefreshColumns(item);
            }
            else if (index == 1)
            {
                ((DoubleItem)item).Shift = (double)value;
                ((DoubleItem)item).Row.RefreshColumns(item);
            }
            else if (index == 3)
            {
                ((DoubleItem)item).LineWidth = (int)value;
                ((DoubleItem)item).Row.RefreshColumns(item);
            }

            // Every edit is pushed into the chart lines and tradeSettings, the chart is marked
            // dirty, and the custom-line colours are rebuilt from the visible rows.
            UpdateLineProps(null, null);
            needUpdate = true;

            UpdateCustomLinesColor();
        }

        private void ShevronButton_Click(object sender, EventArgs e)
        {
            PanelVisible = !PanelVisible;
        }

        private void OnPaperChanged(Paper paper, bool byQuote)
        {
            MarkNeedsUpdate();
        }

        private void OnPositionsRefreshed()
        {
            MarkNeedsUpdate();
            // A full refresh also clears the old plot on the next build.
            optionChart.IsForceClear = true;
        }

        private void OnPositionAdded(Paper paper)
        {
            MarkNeedsUpdate();
            // A new position also makes the next build re-place the probability range around the
            // new base price.
            needUpdateProbability = true;
        }

        private void OnPositionUpdated(Paper paper)
        {
            MarkNeedsUpdate();
        }

        private void MarkNeedsUpdate()
        {
            needUpdate = true;
        }

        /// <summary>
        /// Reloads both sets of chevron images, then applies the set matching the current panel
        /// state, so a theme change keeps the chevron pointing the right way.
        /// </summary>
        public void ApplyTheme()
        {
            imgHide = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_chevron_horizontal_hide_default.png", false);
            imgHideHover = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_chevron_horizontal_hide_hover.png", false);
            imgHidePush = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_chevron_horizontal_hide_click.png", false);
            imgShow = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_chevron_horizontal_show_default.png", false);
            imgShowHover = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_chevron_horizontal_show_hover.png", false);
            imgShowPush = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_chevron_horizontal_show_click.png", false);

            if (rightPanel != null)
            {
                rightPanel.LeftBorder.SetColor(AppContext2.Instance.ThemeColors.Colors.OptionMaster_RightPanelLeftBorderColor);
            }

            if (shevronButton != null && !panelVisible)
                shevronButton.ApplyImages(imgShow, imgShowHover, imgShow, imgShowPush, imgShowPush, null, false);
            else
                if (shevronButton != null)
                shevronButton.ApplyImages(imgHide, imgHideHover, imgHide, imgHidePush, imgHidePush, null, false);

            volatilityChangeNumeric.ThemeChanged();
            quickTableLineProps.ThemeChanged();
            topLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.LabelCustomForeColor;

            daysNumeric.ThemeChanged();
            refreshButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("l_about.16x16_icon_update.png", false);
            if (optionChart != null)
            {
                ((ChartHost)optionChart).ThemeChanged();
            }
        }

        public void OnLayoutComplete()
        {

        }

        /// <summary>
        /// Rebuilds when something marked the chart dirty, or when the chart's own ChartType no
        /// longer matches displayedChartType.
        /// </summary>
        public void RefreshChartIfNeeded()
        {
            if (needUpdate ||
                (optionChart != null && displayedChartType != optionChart.ChartType))
            {
                // Must run before BuildChart: GetAssetChartData compares displayedChartType with
                // chartType. For example, with the combo on Delta and the chart switched to PL,
                // the asset series is built for PL and the asset price line is shown.
                SetDisplayedChartType(optionChart.ChartType);

                BuildChart();

                needUpdate = false;
            }
        }

        internal void MarkChartDirty()
        {
            needUpdate = true;
        }

        #region AnalizeMethods

        /// <summary>
        /// Applies translated captions to the labels, table and combo items, matching each combo
        /// item by its stored enum value; UpdateLineProps supplies the mode-dependent label texts.
        /// </summary>
        public void LocalizeTexts()
        {
            ((ChartHost)optionChart).NoDataMessage = Localization2.Translate("OptionTradernalizer.Chart.NoDataToDisplay");
            topLabel.Text = Localization2.Translate("VolatilitySmile.Chart lines");
            chartTypeLabel.Text = Localization2.Translate("VolatilitySmile.Chart type");
            linesLabel.Text = Localization2.Translate("VolatilitySmile.Lines");
            quickTableLineProps.Localize();

            refreshButton.Tooltip = Localization2.Translate("OptionTraderAnalyzer.Probability.Refresh");

            UpdateLineProps(null, null);

            foreach (Utils.ComboItem item in chartTypeCombo.Items)
            {
                if ((ChartTypeModel)item.value == ChartTypeModel.PL)
                {
                    item.Text = Localization2.Translate("OptionsTrader.ChartTypeModel.PL");
                }
                else if ((ChartTypeModel)item.value == ChartTypeModel.Delta)
                {
                    item.Text = Localization2.Translate("OptionsTrader.ChartTypeModel.Delta");
                }
                else if ((ChartTypeModel)item.value == ChartTypeModel.Vega)
                {
                    item.Text = Localization2.Translate("OptionsTrader.ChartTypeModel.Vega");
                }
                else if ((ChartTypeModel)item.value == ChartTypeModel.Gamma)
                {
                    item.Text = Localization2.Translate("OptionsTrader.ChartTypeModel.Gamma");
                }
                else if ((ChartTypeModel)item.value == ChartTypeModel.Theta)
                {
                    item.Text = Localization2.Translate("OptionsTrader.ChartTypeModel.Theta");
                }
                else if ((ChartTypeModel)item.value == ChartTypeModel.Rho)
                {
                    item.Text = Localization2.Translate("OptionsTrader.ChartTypeModel.Rho");
                }
            }
            foreach (Utils.ComboItem item in linesCombo.Items)
            {
                if ((LinesModel)item.value == LinesModel.VolatilityChange)
                {
                    item.Text = Localization2.Translate("OptionsTrader.LinesModel.VolatilityChange");
                }
                else if ((LinesModel)item.value == LinesModel.TimeChange)
                {
                    item.Text = Localization2.Translate("OptionsTrader.LinesModel.TimeChange");
                }
            }

            if (daysLabel != null)
                daysLabel.Text = Localization2.Translate("OptionAnalyzer.DaysLabel");

            if (modeLabel != null)
                modeLabel.Text = Localization2.Translate("OptionAnalyzer.ModeLabel");

            if (calculatorButton != null)
            {
                calculatorButton.Text = Localization2.Translate("OptionAnalyzer.OptionCalculatorButton");
                TooltipTypes.ToolTipR.Instance().SetToolTip(calculatorButton, Localization2.Translate("OptionAnalyzer.OptionCalculatorButton.Tooltip"), false, false);
            }
        }

        ///<summary>
        ///Обновление линий на панели графика
        ///</summary>
        private void UpdateLineProps(object sender, EventArgs e)
        {
            // Lines by volatility share the day count (Date), lines by time the volatility change.
            tradeSettings.Mode = (LinesModel)((Utils.ComboItem)linesCombo.SelectedItem).value == LinesModel.VolatilityChange ? App.Pricing.PricingMode.Date : App.Pricing.PricingMode.Volatility;
            // In VolatilityChange mode the shared numeric holds whole T+ days (minimum 0). In
            // TimeChange mode it holds a volatility change with two decimals.
            tradeSettings.Price = (double)volatilityChangeNumeric.GetValue();

            // Row i configures chart line i and tradeSettings slot i; a missing row leaves that
            // line and slot unchanged.
            for (int i = 0; i < 5; i++)
            {
                var item = quickTableLineProps.FindRow(i.ToString());

                if (item != null && item.Item != null)
                {
                    var lineProps = item.Item as DoubleItem;

                    // Keeps the line's existing dash style and replaces only its colour and width.
                    PenSettings oldColorStyleWidth = optionChart.GetLines()[i].ColorStyleWidth;
                    optionChart.GetLines()[i].ColorStyleWidth =
                        new PenSettings(lineProps.LineColor, oldColorStyleWidth.dashStyle, lineProps.LineWidth);

                    // The mode decides what the numeric and the shift column mean. By volatility,
                    // shifts are volatility percentages (any value, 0.01 steps) and the numeric
                    // holds days. By time, shifts are whole days of at least 0 and the numeric
                    // holds a volatility change.
                    if ((LinesModel)((Utils.ComboItem)linesCombo.SelectedItem).value == LinesModel.VolatilityChange)
                    {
                        volatilityChangeLabel.Text = Localization2.Translate("VolatilitySmile.T+");
                        changeLabel.Text = Localization2.Translate("VolatilitySmile.Volatility, %");
                        volatilityChangeNumeric.SetMinimum(0m);
                        // These ranges replace the ±1000 limits set on the numeric when the
                        // control was built.
                        volatilityChangeNumeric.SetMaximum(decimal.MaxValue);
                        volatilityChangeNumeric.SetIncrement(1m);
                        volatilityChangeNumeric.SetDecimalPlaces(0);
                        item.Cells[1, true].Style.Minimum = decimal.MinValue;
                        item.Cells[1, true].Style.DecimalPlaces = 2;
                        item.Cells[1, true].Style.Increment = 0.01m;
                    }
                    else
                    {
                        volatilityChangeLabel.Text = Localization2.Translate("VolatilitySmile.Volatility change");
                        changeLabel.Text = Localization2.Translate("VolatilitySmile.T+, days");
                        volatilityChangeNumeric.SetMinimum(decimal.MinValue);
                        volatilityChangeNumeric.SetMaximum(decimal.MaxValue);
                        volatilityChangeNumeric.SetIncrement(0.01m);
                        volatilityChangeNumeric.SetDecimalPlaces(2);
                        item.Cells[1, true].Style.Minimum = 0m;
                        item.Cells[1, true].Style.DecimalPlaces = 0;
                        item.Cells[1, true].Style.Increment = 1m;
                        // A shift left over from volatility mode is clamped to at least 0 days;
                        // for example, −2.5 becomes 0.
                        if (lineProps.Shift < 0)
                            lineProps.Shift = 0;
                    }
                    // Flags and Values are indexed by the same i as the chart lines, so they must
                    // hold at least five entries.
                    tradeSettings.Flags[i] = lineProps.IsVisible;

                    tradeSettings.Values[i] = lineProps.Shift;
                }
            }
            // Redraws the table so clamped shifts and new cell formats show.
            quickTableLineProps.UpdateAllItems(false);

            // The labels are set again outside the loop, so they are right even when no row was
            // found.
            if ((LinesModel)((Utils.ComboItem)linesCombo.SelectedItem).value == LinesModel.VolatilityChange)
            {
                volatilityChangeLabel.Text = Localization2.Translate("VolatilitySmile.T+");
                changeLabel.Text = Localization2.Translate("VolatilitySmile.Volatility, %");
            }
            else
            {
                volatilityChangeLabel.Text = Localization2.Translate("VolatilitySmile.Volatility change");
                changeLabel.Text = Localization2.Translate("VolatilitySmile.T+, days");
            }

            needUpdate = true;
        }

        private void ChartTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo changes both the chart's displayed type and the chartType used for the
            // main series, so after a rebuild displayedChartType equals chartType and no asset
            // series is drawn.
            optionChart.ChartType = chartType = (ChartTypeModel)((Utils.ComboItem)chartTypeCombo.SelectedItem).value;
            // The old series uses a different scale, so the next build clears the plot.
            optionChart.IsForceClear = true;

            needUpdate = true;
        }

        ///<summary>
        ///Построение графика
        ///</summary>
        private void BuildChart()
        {
            try
            {
                // The controller's calculations are updated with the same positions, settings and
                // chartType used for the plotted series.
                List<Paper> positions = optionTrader.PaperPositionCache.AnalyzablePapers;
                ((OptionChartController)((ChartHost)optionChart).Controller).Calculations.Update(positions, tradeSettings, chartType);

                // GetChartData also writes the basePrice field through its out parameter; every
                // later step in this method reads that value.
                optionChart.SetData(GetChartData(positions, out basePrice));

                ((OptionChartController)((ChartHost)optionChart).Controller).SetBasePrice(basePrice);

                optionChart.SetAssetData(GetAssetChartData(positions));

                // Set by chart-type changes, full refreshes and SetDisplayedChartType; clearing
                // once and resetting the flag keeps later builds from wiping the plot.
                if (optionChart.IsForceClear)
                {
                    optionChart.SetXY(XYModel.NULL);// force clear
                    optionChart.IsForceClear = false;
                }

                // The cursor, the analyzer control and the probability analyzer all get the new
                // base price.
                optionChart.GetCrossCursor().SetBasePrice(basePrice);
                optionChart.GetAnalyzerControl().BasePrice = basePrice;
                probabilityAnalyzer.BasePrice = basePrice;

                if (optionTrader.GetEditInstrument() != null)
                {
                    IInstrument instrument = optionTrader.GetEditInstrument();
                    int precision = instrument.getPrecision();
                    decimal step = default(decimal);
                    // The precision read from the instrument is replaced by the one
                    // GetPrecisionAndIncrement returns.
                    Utils.GetPrecisionAndIncrement(instrument, out precision, out step, false, -1d, -1, -1, -1, -1d, -1, default(OffsetModeView?));

                    int chartPrecision = ((OptionChartController)((ChartHost)optionChart).Controller).Precision = precision;
                    optionChart.SetPricePrecision(chartPrecision);
                    ((PriceChart)optionChart).YPrecision = chartPrecision;
                    ((PriceChart)optionChart).SetYPrecision(chartPrecision);
                }

                // Runs after basePrice is set because the probability range is placed at ±1% of
                // it. For example, a base price of 200 gives 198–202 for OR and AND, and 202 at
                // both ends for SINGLE.
                if (needUpdateProbability)
                {
                    ApplyProbabilityType();

                    needUpdateProbability = false;
                }

                optionChart.GetInstrumentGraphSettingsConfigurator().EnsureIntervalIsSet();

                ((ChartHost)optionChart).RedrawState.NeedFullRedraw = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// The calculator reports the position's base price through the out parameter, which
        /// BuildChart stores in the basePrice field.
        /// </summary>
        private List<App.Pricing.PlotSeries> GetChartData(List<Paper> positions, out double basePrice)
        {
            // A clone of the settings is passed so later UI edits do not change the settings used
            // by this calculation. When there are no papers, SetData receives null.
            return App.Pricing.VolatilitySmileCalculator.BuildPositionSeries(chartType, positions, tradeSettings.Clone(), out basePrice);
        }

        /// <summary>
        /// Builds a second series only when the chart shows a different type from the combo's. It
        /// uses a fresh QuoteSnapshot, so no custom lines are included, and discards its base
        /// price; otherwise SetAssetData receives null.
        /// </summary>
        private List<App.Pricing.PlotSeries> GetAssetChartData(List<Paper> positions)
        {
            double basePrice;

            if (displayedChartType != chartType)
                return App.Pricing.VolatilitySmileCalculator.BuildPositionSeries(displayedChartType, positions, new App.Pricing.QuoteSnapshot(), out basePrice);

            return null;
        }

        /// <summary>
        /// Gives the info window its colours: pointed lines take the asset plot's colour, and the
        /// other listed item types share the main plot's colour list.
        /// </summary>
        private void InitializeLineColors()
        {
            var themeColors = new List<Color> { optionChart.GetPlot().ColorStyleWidth.lineColor };

            var colors = new Dictionary<InfoWindow.InfoWindowItemType, List<Color>>
            {
                { InfoWindow.InfoWindowItemType.PointedLines, new List<Color>{ optionChart.GetAssetPlot().ColorStyleWidth.lineColor } },
                { InfoWindow.InfoWindowItemType.OptionPLPair, themeColors },
                { InfoWindow.InfoWindowItemType.OptionPrices, themeColors },
                { InfoWindow.InfoWindowItemType.VerticalLine, themeColors },
                { InfoWindow.InfoWindowItemType.CustomDrawedHorizontalLine, themeColors },
                { InfoWindow.InfoWindowItemType.BigLine, themeColors },
                { InfoWindow.InfoWindowItemType.BlueZeroLine, themeColors },
            };

            ((OptionChartController)((ChartHost)optionChart).Controller).SetLineColors(colors);
        }

        /// <summary>
        /// Collects the colours of visible rows in row order. With only rows 0 and 2 visible the
        /// list holds two colours, so its indices need not match chart line indices.
        /// </summary>
        private void UpdateCustomLinesColor()
        {
            var customLinesColors = new List<Color>();

            foreach (TableRow item in quickTableLineProps.Rows)
            {
                var analizerLineProps = item.Item as DoubleItem;

                if (analizerLineProps != null && analizerLineProps.IsVisible)
                {
                    customLinesColors.Add(analizerLineProps.LineColor);
                }
            }

            ((OptionChartController)((ChartHost)optionChart).Controller).SetLineColors(new Dictionary<InfoWindow.InfoWindowItemType, List<Color>>
            {
                { InfoWindow.InfoWindowItemType.CustomLines, customLinesColors },
            });
        }

        /// <summary>
        /// Any type change clears the plot on the next build; the asset price line shows only while
        /// the displayed type differs from chartType.
        /// </summary>
        private void SetDisplayedChartType(ChartTypeModel type)
        {
            if (displayedChartType != type)
                optionChart.IsForceClear = true;

            displayedChartType = type;

            optionChart.ShowAssetPriceLine(displayedChartType != chartType);
        }

        #endregion

        #region settings bar PROPERTIES
        ///<summary>
        ///Properties
        ///</summary>
        public ArrayList Properties
        {
            get
            {
                // Starts from the chart's own property list and appends the analyzer's, so one
                // saved list restores all three objects.
                ArrayList result = optionChart.Properties;

                result.AddRange(probabilityAnalyzer.Properties);

                PropertyItem chartTypeComboProperty =
                    new PropertyItem("chartTypeCombo", (int)((Utils.ComboItem)chartTypeCombo.SelectedItem).value, 0, "property.hidden");
                result.Add(chartTypeComboProperty);

                PropertyItem linesComboProperty =
                    new PropertyItem("linesCombo", (int)((Utils.ComboItem)linesCombo.SelectedItem).value, 0, "property.hidden");
                result.Add(linesComboProperty);

                PropertyItem volatilityChangeNumericProperty =
                    new PropertyItem("volatilityChangeNumeric", (double)volatilityChangeNumeric.GetValue(), 1, "property.hidden");
                result.Add(volatilityChangeNumericProperty);

                // Saves the selected index, which callBack restores as an index.
                PropertyItem probabilityTypeProperty = new PropertyItem("cbox_ProbabilityCalculationType", cbox_ProbabilityCalculationType.SelectedIndex, 0, "property.hidden");
                result.Add(probabilityTypeProperty);

                for (int i = 0; i < 5; i++)
                {
                    var item = quickTableLineProps.FindRow(i.ToString());

                    if (item != null && item.Item != null)
                    {
                        var lineProps = item.Item as DoubleItem;

                        // Each line's visibility is stored in the pen's dash-style field, 0 for
                        // visible and 1 for hidden, because callBack reads it back from there.
                        PropertyItem newproplp =
                            new PropertyItem("AnalizerLineProps_" + i,
                                               new PenSettings(lineProps.LineColor, lineProps.IsVisible ? 0 : 1, lineProps.LineWidth),
                                               187,
                                               "property.hidden");
                        result.Add(newproplp);
                    }
                }

                return result;
            }
        }

        ///<summary>
        ///Список параметров
        ///</summary>
        public void callBack(ArrayList v)
        {
            // The chart and analyzer restore first; the days numeric is then re-synced from the
            // restored CalculationDays.
            optionChart.callBack(v);
            probabilityAnalyzer.callBack(v);
            AdvancedNumeric.SetNumericValue(daysNumeric.InnerNumeric, (decimal)probabilityAnalyzer.CalculationDays);

            PropertyItem chartTypeComboProp =
                            PropertyItem.Find(v, "chartTypeCombo");
            // Each entry is applied only when present and of the expected boxed type; anything
            // missing keeps the current value.
            if (chartTypeComboProp != null && chartTypeComboProp.Value is int)
            {
                ComboBoxHelper.SelectValue(chartTypeCombo, (ChartTypeModel)(int)chartTypeComboProp.Value);
            }

            PropertyItem linesComboProp =
                            PropertyItem.Find(v, "linesCombo");
            if (linesComboProp != null && linesComboProp.Value is int)
            {
                ComboBoxHelper.SelectValue(linesCombo, (LinesModel)(int)linesComboProp.Value);
            }

            PropertyItem volatilityChangeNumericProp =
                            PropertyItem.Find(v, "volatilityChangeNumeric");
            if (volatilityChangeNumericProp != null && volatilityChangeNumericProp.Value is double)
            {
                volatilityChangeNumeric.SetValue((decimal)(double)volatilityChangeNumericProp.Value);
            }

            PropertyItem probabilityTypeProp =
                PropertyItem.Find(v, "cbox_ProbabilityCalculationType");
            if (probabilityTypeProp != null && probabilityTypeProp.Value is int)
            {
                cbox_ProbabilityCalculationType.SelectedIndex = (int)probabilityTypeProp.Value;
            }

            for (int i = 0; i < 5; i++)
            {
                var item = quickTableLineProps.FindRow(i.ToString());

                if (item != null && item.Item != null)
                {
                    var lineProps = item.Item as DoubleItem;

                    PropertyItem newproplp =
                        PropertyItem.Find(v, "AnalizerLineProps_" + i);
                    // Reverses the encoding used in Properties: width comes from the pen's width,
                    // visible means dash style 0, and colour comes from the line colour.
                    if (newproplp != null && newproplp.Value is PenSettings)
                    {
                        var colorStyleWidth = (PenSettings)newproplp.Value;
                        lineProps.LineWidth = colorStyleWidth.width;
                        lineProps.IsVisible = colorStyleWidth.dashStyle == 0;
                        lineProps.LineColor = colorStyleWidth.lineColor;
                        item.RefreshColumns(lineProps);
                    }
                }
            }
            // Pushes the restored rows into the chart and tradeSettings, rebuilds both colour
            // maps, and forces a full redraw.
            UpdateLineProps(null, null);
            needUpdate = true;
            InitializeLineColors();
            UpdateCustomLinesColor();
            ((ChartHost)optionChart).RedrawState.NeedFullRedraw = true;
        }
        #endregion

        private void ApplyProbabilityType()
        {
            // Re-applies the current probability type so its range is re-placed around the latest
            // base price.
            SetProbabilityType(probabilityAnalyzer.ProbabilityType);
        }

        private void DaysNumeric_ValueChanged(object sender, EventArgs e)
        {
            probabilityAnalyzer.CalculationDays = (int)daysNumeric.GetValue();
        }

        ///<summary>
        ///Запуск вычислений
        ///</summary>
        private void RefreshButton_Click(object sender, EventArgs e)
        {
            // No calculation starts while the position cache is refreshing quotes.
            if (optionTrader.PaperPositionCache.IsRefreshingQuotes())
            {
                return;
            }

            // Only one probability calculation runs at a time; a running one is stopped before the
            // next starts.
            if (calculationThread != null)
            {
                calculationThread.Abort();
                calculationThread = null;
            }

            calculationThread = Core2.ThreadPool2.StartThread(new WaitCallback(CalculateProbability));
        }
        private void ProbabilityCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index maps straight to the enum, which is why the items were added in enum
            // order.
            SetProbabilityType((ProbabilityCalculationType)cbox_ProbabilityCalculationType.SelectedIndex);
        }

        /// <summary>
        /// Called by the analyzer control when its range changes, and by SetProbabilityType after
        /// it moves the range; the analyzer always receives the crosslines' current prices.
        /// </summary>
        private void OnRangePricesChanged(double price1, double price2)
        {
            probabilityAnalyzer.SetPriceRange(price1, price2);
            ((ChartHost)optionChart).RedrawState.NeedFullRedraw = true;
        }

        private void SetProbabilityType(ProbabilityCalculationType newProbCalcType)
        {
            if (optionChart == null)
                return;

            // Each call first resets the analyzer control: it is shown, dependent-control updates
            // are off, and both crossline captions are cleared before the type-specific range is
            // set.
            probabilityAnalyzer.ProbabilityType = newProbCalcType;
            ((ChartElement)optionChart.GetAnalyzerControl()).Visible = true;
            ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).CursorInterval.UpdateDependentControls = false;
            optionChart.GetAnalyzerControl().ProbabilityType = newProbCalcType;
            ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).CursorInterval.Crosslines[0].AdditionalText = string.Empty;
            ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).CursorInterval.Crosslines[1].AdditionalText = string.Empty;
            switch (newProbCalcType)
            {
                // NONE hides the analyzer control.
                case ProbabilityCalculationType.NONE:
                    {
                        ((ChartElement)optionChart.GetAnalyzerControl()).Visible = false;
                        break;
                    }
                // SINGLE is the only type that turns dependent-control updates back on; it puts
                // both crosslines at base price + 1%.
                case ProbabilityCalculationType.SINGLE:
                    {
                        ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).CursorInterval.UpdateDependentControls = true;
                        ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).SetRange(basePrice + (basePrice * 0.01),
                                                              basePrice + (basePrice * 0.01),
                                                              null);
                        break;
                    }
                // OR and AND both open a range from 1% below to 1% above the base price.
                case ProbabilityCalculationType.OR:
                    {
                        ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).SetRange(basePrice - (basePrice * 0.01),
                                                              basePrice + (basePrice * 0.01),
                                                              null);
                        break;
                    }
                case ProbabilityCalculationType.AND:
                    {
                        ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).SetRange(basePrice - (basePrice * 0.01),
                                                              basePrice + (basePrice * 0.01),
                                                              null);
                        break;
                    }

            }
            // Reads back where the crosslines now sit and hands those prices to the probability
            // analyzer.
            OnRangePricesChanged((((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).CursorInterval.Crosslines[0].Data),
                                                                (((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).CursorInterval.Crosslines[1].Data));
            ((ChartHost)optionChart).RedrawState.NeedFullRedraw = true;
        }

        /// <summary>
        /// Runs on the background thread started by the refresh button and writes its limits
        /// straight to the chart.
        /// </summary>
        private void CalculateProbability(object obj)
        {
            ProbabilityResult result = probabilityAnalyzer.Calculate();

            if (result == null)
            {
                // A null result clears both limits: the two-element array holds only nulls.
                optionChart.SetProbabilityLimits(new double?[2]);

                return;
            }

            // A type with no case here, such as NONE, leaves the chart's limits unchanged.
            switch (probabilityAnalyzer.ProbabilityType)
            {
                case ProbabilityCalculationType.SINGLE:
                case ProbabilityCalculationType.OR:
                    {
                        optionChart.SetProbabilityLimits(new double?[]
                                                                                 {
                                                                                     result.LowerLimit,
                                                                                     result.LowerLimit
                                                                                 });

                        break;
                    }
                // AND passes the lower and the upper limit.
                case ProbabilityCalculationType.AND:
                    {
                        optionChart.SetProbabilityLimits(new double?[]
                                                                                 {
                                                                                     result.LowerLimit,
                                                                                     result.UpperLimit
                                                                                 });
                        break;
                    }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Any running probability calculation is stopped first.
            if (calculationThread != null)
            {
                calculationThread.Abort();
                calculationThread = null;
            }

            // The range handler is detached before the chart is disposed.
            if (optionChart != null)
            {
                ((OptionAnalyzerControl)optionChart.GetAnalyzerControl()).RangePricesChanged -= OnRangePricesChanged;

                optionChart.Dispose();
                optionChart = null;
            }

            // Detaches every handler attached in the constructor, then drops the trader reference.
            optionTrader.EditInstrumentChanged -= OptionTrader_EditInstrumentChanged;
            optionTrader.Q1Changed -= OptionTrader_Q1Changed;

            optionTrader.PaperPositionCache.PaperAdded -= OnPositionAdded;
            optionTrader.PaperPositionCache.PaperChanged -= OnPositionUpdated;
            optionTrader.PaperPositionCache.Refreshed -= OnPositionsRefreshed;
            optionTrader.PaperPositionCache.PaperUpdated -= OnPaperChanged;

            optionTrader = null;

            if (disposing && components != null)
            {
                components.Dispose();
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
            components = new Container();
            chartTypeCombo = new AdvancedComboBox();
            chartTypeLabel = new AdvancedLabel();
            volatilityChangeNumeric = new AdvancedControls.NumericControl();
            volatilityChangeLabel = new AdvancedLabel();
            linesCombo = new AdvancedComboBox();
            linesLabel = new AdvancedLabel();
            rightPanel = new AdvancedControls.AdvancedPanel();
            cbox_ProbabilityCalculationType = new AdvancedComboBox();
            lb_ProbabilityCalculationType = new AdvancedLabel();
            changeLabel = new AdvancedLabel();
            quickTableLineProps = new QuickTable();
            shevronButton = new AdvancedButton();
            topLabel = new AdvancedLabel();
            ((ISupportInitialize)(volatilityChangeNumeric)).BeginInit();
            rightPanel.SuspendLayout();
            ((ISupportInitialize)(shevronButton)).BeginInit();
            SuspendLayout();
            // 
            // chartTypeCombo
            // 
            this.chartTypeCombo.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.chartTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.chartTypeCombo.DroppedDown = false;
            this.chartTypeCombo.Location = new Point(5, 50);
            this.chartTypeCombo.MaxDisplayedItems = 10;
            this.chartTypeCombo.MaxDropDownWidth = 400;
            this.chartTypeCombo.MinDropDownWidth = 20;
            this.chartTypeCombo.Name = "chartTypeCombo";
            this.chartTypeCombo.SelectedIndex = -1;
            this.chartTypeCombo.SelectedItem = null;
            this.chartTypeCombo.Size = new Size(98, 21);
            this.chartTypeCombo.TabIndex = 8;
            // 
            // chartTypeLabel
            // 
            this.chartTypeLabel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.chartTypeLabel.CustomBackColor = Color.Empty;
            this.chartTypeLabel.CustomForeColor = Color.Empty;
            this.chartTypeLabel.CustomShadowColor = Color.Empty;
            this.chartTypeLabel.Location = new Point(5, 30);
            this.chartTypeLabel.MinimumSize = new Size(50, 21);
            this.chartTypeLabel.Name = "chartTypeLabel";
            this.chartTypeLabel.ShowToolTip = false;
            this.chartTypeLabel.Size = new Size(98, 21);
            this.chartTypeLabel.TabIndex = 9;
            this.chartTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.chartTypeLabel.TextAlignment = StringAlignment.Near;
            this.chartTypeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // volatilityChangeNumeric
            // 
            this.volatilityChangeNumeric.SetDefaultValue(new decimal(new int[] {
            1,
            0,
            0,
            0}));
            this.volatilityChangeNumeric.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.volatilityChangeNumeric.SetResetOnDoubleClick(true);
            this.volatilityChangeNumeric.WheelIncrement = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.volatilityChangeNumeric.SetSpecialValueColor(Color.Empty);
            this.volatilityChangeNumeric.Location = new Point(5, 147);
            this.volatilityChangeNumeric.SetMaximum(new decimal(new int[] {
            1000,
            0,
            0,
            0}));
            this.volatilityChangeNumeric.SetMinimum(new decimal(new int[] {
            1000,
            0,
            0,
            int.MinValue}));
            this.volatilityChangeNumeric.Name = "volatilityChangeNumeric";
            this.volatilityChangeNumeric.Size = new Size(98, 25);
            this.volatilityChangeNumeric.TabIndex = 0;
            this.volatilityChangeNumeric.ValueChanged += new EventHandler(UpdateLineProps);
            // 
            // volatilityChangeLabel
            // 
            this.volatilityChangeLabel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.volatilityChangeLabel.CustomBackColor = Color.Empty;
            this.volatilityChangeLabel.CustomForeColor = Color.Empty;
            this.volatilityChangeLabel.CustomShadowColor = Color.Empty;
            this.volatilityChangeLabel.Location = new Point(4, 124);
            this.volatilityChangeLabel.MinimumSize = new Size(50, 21);
            this.volatilityChangeLabel.Name = "volatilityChangeLabel";
            this.volatilityChangeLabel.ShowToolTip = false;
            this.volatilityChangeLabel.Size = new Size(98, 21);
            this.volatilityChangeLabel.TabIndex = 1;
            this.volatilityChangeLabel.Text = "T+";
            this.volatilityChangeLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.volatilityChangeLabel.TextAlignment = StringAlignment.Near;
            this.volatilityChangeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // linesCombo
            // 
            this.linesCombo.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.linesCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.linesCombo.DroppedDown = false;
            this.linesCombo.Location = new Point(5, 99);
            this.linesCombo.MaxDisplayedItems = 10;
            this.linesCombo.MaxDropDownWidth = 400;
            this.linesCombo.MinDropDownWidth = 20;
            this.linesCombo.Name = "linesCombo";
            this.linesCombo.SelectedIndex = -1;
            this.linesCombo.SelectedItem = null;
            this.linesCombo.Size = new Size(98, 21);
            this.linesCombo.TabIndex = 4;
            // 
            // linesLabel
            // 
            this.linesLabel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.linesLabel.CustomBackColor = Color.Empty;
            this.linesLabel.CustomForeColor = Color.Empty;
            this.linesLabel.CustomShadowColor = Color.Empty;
            this.linesLabel.Location = new Point(5, 76);
            this.linesLabel.MinimumSize = new Size(50, 21);
            this.linesLabel.Name = "linesLabel";
            this.linesLabel.ShowToolTip = false;
            this.linesLabel.Size = new Size(97, 21);
            this.linesLabel.TabIndex = 5;
            this.linesLabel.Text = "Lines";
            this.linesLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.linesLabel.TextAlignment = StringAlignment.Near;
            this.linesLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // rightPanel
            // 
            this.rightPanel.Controls.Add(this.cbox_ProbabilityCalculationType);
            this.rightPanel.Controls.Add(this.lb_ProbabilityCalculationType);
            this.rightPanel.Controls.Add(this.chartTypeCombo);
            this.rightPanel.Controls.Add(this.volatilityChangeNumeric);
            this.rightPanel.Controls.Add(this.chartTypeLabel);
            this.rightPanel.Controls.Add(this.changeLabel);
            this.rightPanel.Controls.Add(this.volatilityChangeLabel);
            this.rightPanel.Controls.Add(this.quickTableLineProps);
            this.rightPanel.Controls.Add(this.linesCombo);
            this.rightPanel.Controls.Add(this.linesLabel);
            this.rightPanel.Controls.Add(this.shevronButton);
            this.rightPanel.Controls.Add(this.topLabel);
            this.rightPanel.Dock = DockStyle.Right;
            this.rightPanel.Location = new Point(622, 3);
            this.rightPanel.Name = "rightPanel";
            this.rightPanel.Size = new Size(108, 537);
            this.rightPanel.TabIndex = 4;
            // 
            // cbox_ProbabilityCalculationType
            // 
            this.cbox_ProbabilityCalculationType.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.cbox_ProbabilityCalculationType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbox_ProbabilityCalculationType.DroppedDown = false;
            this.cbox_ProbabilityCalculationType.Location = new Point(5, 324);
            this.cbox_ProbabilityCalculationType.MaxDisplayedItems = 10;
            this.cbox_ProbabilityCalculationType.MaxDropDownWidth = 400;
            this.cbox_ProbabilityCalculationType.MinDropDownWidth = 20;
            this.cbox_ProbabilityCalculationType.Name = "cbox_ProbabilityCalculationType";
            this.cbox_ProbabilityCalculationType.SelectedIndex = -1;
            this.cbox_ProbabilityCalculationType.SelectedItem = null;
            this.cbox_ProbabilityCalculationType.Size = new Size(73, 21);
            this.cbox_ProbabilityCalculationType.TabIndex = 10;
            // 
            // lb_ProbabilityCalculationType
            // 
            this.lb_ProbabilityCalculationType.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.lb_ProbabilityCalculationType.CustomBackColor = Color.Empty;
            this.lb_ProbabilityCalculationType.CustomForeColor = Color.Empty;
            this.lb_ProbabilityCalculationType.CustomShadowColor = Color.Empty;
            this.lb_ProbabilityCalculationType.Location = new Point(5, 300);
            this.lb_ProbabilityCalculationType.MinimumSize = new Size(50, 21);
            this.lb_ProbabilityCalculationType.Name = "lb_ProbabilityCalculationType";
            this.lb_ProbabilityCalculationType.ShowToolTip = false;
            this.lb_ProbabilityCalculationType.Size = new Size(97, 21);
            this.lb_ProbabilityCalculationType.TabIndex = 11;
            this.lb_ProbabilityCalculationType.Text = "";
            this.lb_ProbabilityCalculationType.TextAlign = ContentAlignment.MiddleLeft;
            this.lb_ProbabilityCalculationType.TextAlignment = StringAlignment.Near;
            this.lb_ProbabilityCalculationType.TextLineAlignment = StringAlignment.Center;
            // 
            // changeLabel
            // 
            this.changeLabel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.changeLabel.CustomBackColor = Color.Empty;
            this.changeLabel.CustomForeColor = Color.Empty;
            this.changeLabel.CustomShadowColor = Color.Empty;
            this.changeLabel.Location = new Point(4, 172);
            this.changeLabel.Name = "changeLabel";
            this.changeLabel.ShowToolTip = false;
            this.changeLabel.Size = new Size(100, 20);
            this.changeLabel.TabIndex = 4;
            this.changeLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.changeLabel.TextAlignment = StringAlignment.Near;
            this.changeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // quickTableLineProps
            // 
            this.quickTableLineProps.AllowDrop = true;
            this.quickTableLineProps.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.quickTableLineProps.BackColor = Color.FromArgb(225, 225, 225);
            this.quickTableLineProps.RowHeight = 18;
            this.quickTableLineProps.ShowGridLines = false;
            this.quickTableLineProps.Font = new Font("Tahoma", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.quickTableLineProps.SortColumnIndex2 = -1;
            this.quickTableLineProps.Location = new Point(5, 199);
            this.quickTableLineProps.MaximumSize = new Size(999, 96);
            this.quickTableLineProps.Name = "quickTableLineProps";
            this.quickTableLineProps.MaxRowCount = 0;
            this.quickTableLineProps.IsSelectable = true;
            this.quickTableLineProps.AllowReorder = false;
            this.quickTableLineProps.Size = new Size(99, 0);
            this.quickTableLineProps.SortColumnIndex = -1;
            this.quickTableLineProps.IsLiveUpdating = false;
            this.quickTableLineProps.TabIndex = 3;
            this.quickTableLineProps.Text = "quickTable1";
            this.quickTableLineProps.ShowToolTips = false;
            // 
            // shevronButton
            // 
            this.shevronButton.Checked = false;
            this.shevronButton.DialogResult = DialogResult.None;
            this.shevronButton.Image = null;
            this.shevronButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.shevronButton.ImageCheked = null;
            this.shevronButton.Location = new System.Drawing.Point(83, 5);
            this.shevronButton.MinimumDropDownSize = new Size(0, 0);
            this.shevronButton.Name = "shevronButton";
            this.shevronButton.Size = new Size(20, 20);
            this.shevronButton.TabIndex = 1;
            this.shevronButton.Style = AdvancedButtonStyle.ToolBar;
            this.shevronButton.Tooltip = null;
            this.shevronButton.TooltipSubButton = null;
            // 
            // topLabel
            // 
            this.topLabel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.topLabel.CustomBackColor = Color.Empty;
            this.topLabel.CustomForeColor = Color.Empty;
            this.topLabel.CustomShadowColor = Color.Empty;
            this.topLabel.Location = new Point(4, 6);
            this.topLabel.Name = "topLabel";
            this.topLabel.ShowToolTip = false;
            this.topLabel.Size = new Size(73, 20);
            this.topLabel.TabIndex = 0;
            this.topLabel.Text = "advancedLabe";
            this.topLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.topLabel.TextAlignment = StringAlignment.Near;
            this.topLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // OptionTraderAnalizerControl
            // 
            this.Controls.Add(this.rightPanel);
            this.Name = "OptionTraderAnalizerControl";
            this.Padding = new Padding(4, 3, 0, 5);
            this.Size = new Size(730, 545);
            ((ISupportInitialize)(this.volatilityChangeNumeric)).EndInit();
            this.rightPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.shevronButton)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
