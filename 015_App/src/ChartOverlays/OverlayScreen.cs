/*
 * Dialog for choosing a chart overlay's instrument, history data type, drawing style, price scale,
 * colours and price-marker flag, then either adding a new overlay to the chart or writing the
 * choices back into an existing one. The constructor builds the controls, fills the combos from
 * the chart and the session's data cache, and seeds the colours from the current theme. Layout is
 * computed in code: InitializeSize stacks the visible rows top to bottom and sizes the panel and
 * form, and it runs again when the form is shown and whenever the style changes. The static entry
 * points ShowNewOverlayDialog and EditOverlay create the form and show it modally. Only on OK with
 * an instrument selected do they copy the control values into the overlay's series pens, brushes
 * and flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AccountLookup;
using Bindings2;
using ChartControls;
using Charting;
using Controls2;
using Core2;
using Data2;
using Instruments2;
using OrderEntry2;
using Resources;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
// The chart's overlay (what AdvancedChartControl.AddOverlay returns and keeps in its Overlays).
using AdvancedChartOverlay = Charting.InstrumentChartController;
using InstrumentSortType = SymbolOptions.SymbolOptions2;

namespace ChartOverlays
{
    [ScreenName("AdvancedChartOverlayScreen")]
    public partial class OverlayScreen : AdvancedForm, ISupportLocalizationDynamic
    {
        public OverlayScreen(Charting.AdvancedChartControl cw)
        {

            #region init Attributes

            // InitializeComponent does not create these four pickers or the elements map, so they
            // are built here and added to dataTypesPanel by hand a few lines below.
            dojiLabel = new AdvancedLabel();
            histogramLineLabel = new AdvancedLabel();
            dojiColor = new ColorButton();
            histogramLineColor = new ColorButton();
            elements = new Dictionary<OverlayPart, List<Control>>();
            #endregion
            InitializeComponent();
            isDrawCaptionSeparator = true;
            FormBorderStyle = FormBorderStyle.FixedSingle;

            dojiLabel.AutoSize = true;
            // The doji and histogram pickers take the solid-price picker's designer size, so all
            // single-colour buttons start equally wide.
            dojiColor.Size = histogramLineColor.Size = solidPriceColor.Size;
            dataTypesPanel.Controls.AddRange(new Control[] { dojiLabel, dojiColor, histogramLineLabel, histogramLineColor });
            histogramLineLabel.Width = 83;
            histogramLineLabel.Height = 21;
            // Must follow the creation of dojiLabel and histogramLineLabel, because Localize sets
            // their text as well.
            Localize();

            Icon = Localizer.GetIcon("resources.Panels.chartPanel.ico");

            // Theme defaults for a new overlay. LoadOverlay overwrites them when an existing
            // overlay is edited. The doji picker starts with the theme's hi-low colour and the
            // histogram picker with its forest colour.
            barsBodyColor.Value = (new ColorPair(AppContext2.Instance.ThemeColors.Colors.Chart_BarsUpColor, AppContext2.Instance.ThemeColors.Colors.Chart_BarsDownColor));
            barsBorderColor.Value = (new ColorPair(AppContext2.Instance.ThemeColors.Colors.Chart_BarsUpBorderColor, AppContext2.Instance.ThemeColors.Colors.Chart_BarsDownBorderColor));
            wickColor.Value = (new ColorPair(AppContext2.Instance.ThemeColors.Colors.Chart_WickUpBorderColor, AppContext2.Instance.ThemeColors.Colors.Chart_WickDownBorderColor));
            barsHiLowColor.SelectedColor = AppContext2.Instance.ThemeColors.Colors.Chart_SolidPriceColor;
            solidPriceColor.SelectedColor = AppContext2.Instance.ThemeColors.Colors.Chart_SolidPriceColor;
            dojiColor.SelectedColor = AppContext2.Instance.ThemeColors.Colors.Chart_BarsHiLowColor;
            histogramLineColor.SelectedColor = AppContext2.Instance.ThemeColors.Colors.Chart_BarsForestColor;

            // Runs before layout: if the cache offers no history types, the combo stays empty and
            // PositioningDataVisualElemetns hides the whole data row.
            LoadSourceTypes(cw);

            styleCombo.Items.Clear();
            styleCombo.Items.AddRange(new ComboItem[] {
                new ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingType.Candle.ToString().ToLower()), AdvancedChartDrawingType.Candle),
                new ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingType.Bar.ToString().ToLower()), AdvancedChartDrawingType.Bar),
                new ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingType.HiLow.ToString().ToLower()), AdvancedChartDrawingType.HiLow),
                new ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingType.Line.ToString().ToLower()), AdvancedChartDrawingType.Line),
                // The area style is the chart's solid (filled) line, the histogram its forest bars
                // (the overlay's solid-price and forest colours above).
                new ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingType.Solid.ToString().ToLower()), AdvancedChartDrawingType.Solid),
                new ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingType.Dot.ToString().ToLower()), AdvancedChartDrawingType.Dot),
                new ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingType.Forest.ToString().ToLower()), AdvancedChartDrawingType.Forest)});
            styleCombo.SelectedIndex = 0;

            priceScalingCombo.Items.Clear();
            // Each item carries a bool that is later written to the overlay's IsActive, with true
            // for the separate scale. Index 1 makes the separate scale the default.
            priceScalingCombo.Items.Add(new ComboItem(Localization2.Translate("OverlayScreen.Main scale"), false));
            priceScalingCombo.Items.Add(new ComboItem(Localization2.Translate("OverlayScreen.Separate scale"), true));
            priceScalingCombo.SelectedIndex = 1;

            // The lookup is created in code. Its bounds here are provisional, because
            // PositioningDataVisualElemetns moves it to (95, 10).
            symbolLookup = new AdvancedSymbolLookup(null, TradeHistory.SubscriptionFlags.NoDescriptionField, null);
            symbolLookup.MaximumSize = new System.Drawing.Size(200, symbolLookup.MaximumSize.Height);
            InitInstrumentLookup();
            symbolLookup.Bounds = new System.Drawing.Rectangle(sourceTypeCombo.Left, 9, sourceTypeCombo.Width, 21);
            dataTypesPanel.Controls.Add(symbolLookup);
            // Picking an instrument preselects that instrument's default history type in the data
            // combo.
            symbolLookup.SymbolChanged += OnInstrumentChanged;

            symbolLookup.TabIndex = 0;
            // The checkbox can be hidden through the localizer, but the layout still reserves its
            // row.
            priceMarkerCheckBox.Visible = !Localizer.IsHidden("OverlayScreen.priceMarkerCheckbox");
            // Must run before InitializeSize, because the data layout iterates the rows registered
            // here.
            InitVisualElements();
            styleCombo.SelectedIndex = 0;
            // The handler is attached only after the index is set, so the initial selection does
            // not trigger layout. InitializeSize below lays the form out explicitly instead.
            styleCombo.SelectedIndexChanged += OnTypeChanged;

            InitializeSize();

            ThemeChanged();
        }

        /// <summary>
        /// Layout is recomputed once the form is shown, so positions and heights follow the control
        /// states at that moment, for example after LoadOverlay has filled them.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {

            InitializeSize();
            base.OnShown(e);
        }
        /// <summary>
        /// The data layout skips rows whose label is hidden, so any visibility change must happen
        /// before PositioningDataVisualElemetns runs; that is why the style positioning comes
        /// first.
        /// </summary>
        void InitializeSize()
        {
            PositioningStyleVisualElemetns();
            PositioningDataVisualElemetns();
        }

        /// <summary>
        /// A new drawing style can change which colour rows apply, so the whole form is laid out
        /// again.
        /// </summary>
        private void OnTypeChanged(object sender, EventArgs e)
        {
            InitializeSize();
        }

        /// <summary>
        /// Each list holds a label followed by its picker, and the layout loop reads them in pairs
        /// at even indexes. This must run only once, because Dictionary.Add throws on a repeated
        /// key.
        /// </summary>
        void InitVisualElements()
        {
            elements.Add(OverlayPart.BarsBody, new List<Control> { barsBodyLabel, barsBodyColor });
            elements.Add(OverlayPart.BarsBorder, new List<Control> { barsBorderLabel, barsBorderColor });
            elements.Add(OverlayPart.Wick, new List<Control> { wickLabel, wickColor });
            elements.Add(OverlayPart.BarsHiLow, new List<Control> { barsHiLowLabel, barsHiLowColor });
            elements.Add(OverlayPart.SolidPrice, new List<Control> { solidPriceLabel, solidPriceColor });
            elements.Add(OverlayPart.Doji, new List<Control> { dojiLabel, dojiColor });
            elements.Add(OverlayPart.HistogramLine, new List<Control> { histogramLineLabel, histogramLineColor });
        }

        /// <summary>
        /// Labels sit at x = 10 and inputs at x = 95, and neededWidth is the 8-pixel vertical gap
        /// between rows. With 21-pixel controls the lookup spans y 10–31 and the data combo starts
        /// at 39 (bottom 60). The price combo then starts at 68 and the style combo at 97, and the
        /// colour rows begin at 126.
        /// </summary>
        void PositioningDataVisualElemetns()
        {
            int startY = 0;
            int neededWidth = 8;
            instrumentLabel.Location = new Point(10, 10);
            symbolLookup.Location = new Point(95, 10);
            sourceTypeCombo.Location = new Point(95, symbolLookup.Bottom + neededWidth);
            // Centres the label on its combo. With a 16-pixel label on a 21-pixel combo at y 39,
            // the label goes to 39 + 5/2 = 41 (integer division).
            dataLabel.Location = new Point(10, sourceTypeCombo.Top + (sourceTypeCombo.Height - dataLabel.Height) / 2);

            startY = sourceTypeCombo.Bottom;
            // With no history types, the price row moves up into the data row's place: startY
            // becomes 39 − 8 = 31, so the price combo lands at 39.
            if (sourceTypeCombo.Items.Count == 0)
            {
                startY = sourceTypeCombo.Top - neededWidth;
                dataLabel.Visible = false;
                sourceTypeCombo.Enabled = false;
                sourceTypeCombo.Visible = false;

            }
            priceScalingCombo.Location = new Point(95, startY + neededWidth);
            priceLabel.Location = new Point(10, priceScalingCombo.Top + (priceScalingCombo.Height - priceLabel.Height) / 2);
            styleCombo.Location = new Point(95, priceScalingCombo.Bottom + neededWidth);
            styleLabel.Location = new Point(10, styleCombo.Top + (styleCombo.Height - styleLabel.Height) / 2);
            startY = styleCombo.Bottom + neededWidth;

            int step = 33;
            // Rows stack 33 pixels apart in the dictionary's enumeration order. With all seven
            // rows visible, the checkbox ends up at 126 + 7 × 33 = 357.
            foreach (List<Control> kvp in elements.Values)
            {
                for (int i = 0; i < kvp.Count; i += 2)
                {
                    // Only the label's visibility is checked, and its picker at i + 1 is moved or
                    // skipped together with it.
                    if (!kvp[i].Visible)
                        continue;
                    kvp[i].Location = new Point(10, startY);
                    kvp[i + 1].Location = new Point(95, startY);
                    startY += step;
                }
            }
            priceMarkerCheckBox.Location = new Point(95, startY);

            startY = priceMarkerCheckBox.Bottom + neededWidth;
            // The panel ends 8 pixels below the checkbox, and the buttons sit 15 pixels below the
            // panel.
            dataTypesPanel.Height = startY;
            startY += 15;

            okButton.Location = new Point(18, startY);
            cancelButton.Location = new Point(okButton.Right + 7, startY);

            startY += okButton.Height + 17;
            // The form height is derived from the stacked content. For a 19-pixel checkbox at 357,
            // the panel ends at 384 and the buttons sit at 399. The height is then 399 + 25 + 17 +
            // 30 = 471.
            Height = startY + 30;
        }

        void InitInstrumentLookup()
        {
            // The type filter is applied before the lookup is reset, so the reset uses the
            // filtered instrument set.
            symbolLookup.SetInstrumentTypeFilter(global::SymbolOptions.SymbolOptions2.Other);
            symbolLookup.ResetLookup(null, false);
        }

        /// <summary>
        /// Returns true for any non-null instrument whose type is not BOND, and false for null.
        /// </summary>
        bool IsInstrumentFound(Trading.Orders.IInstrument instr)
        {
            if (instr != null && instr.InstrType != InstrumentTypeEnum.BOND)
                return true;
            return false;
        }

        /// <summary>
        /// A null selection leaves the data combo as it is.
        /// </summary>
        private void OnInstrumentChanged(object sender)
        {
            Trading.Orders.IInstrument cline = symbolLookup.SelectedInstrument;
            if (cline != null)
                ComboBoxHelper.SelectValue(sourceTypeCombo, cline.DefaultChartHistoryType);

        }

        /// <summary>
        /// The combo is rebuilt only when the cache returns a different number of types than it
        /// already holds. On the first call the combo is empty, so any non-empty array fills it,
        /// while an empty array leaves it empty. Exceptions are logged and swallowed, leaving the
        /// combo unchanged.
        /// </summary>
        public void LoadSourceTypes(Charting.AdvancedChartControl cw)
        {
            try
            {
                TradeHistory.DataCache2 cache = UserSession.Current.DCache;
                // The chart's period (minutes; 0 for ticks): the data cache lists the history types
                // it offers for that period.
                int settings = cw.CurrentTimeFrame != null ? cw.CurrentTimeFrame.Period : 0;
                sourceTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                int[] hiast = cache.GetHistoryTypes(settings);
                if (hiast != null && hiast.Length != sourceTypeCombo.Items.Count)
                {
                    ArrayList hiastar = new ArrayList(hiast);
                    // The types are sorted by ComboComparer before being listed, so the item order
                    // does not depend on the cache's order.
                    hiastar.Sort(new ComboComparer());
                    sourceTypeCombo.Items.Clear();
                    // For tick charts (period 0 or less), type 1 gets the BID/ASK caption. Every
                    // other type uses the "chart.view.source" key followed by its number.
                    for (int i = 0; i < hiastar.Count; i++)
                        if (settings <= 0 && (int)hiastar[i] == 1)
                            sourceTypeCombo.Items.Add(new ComboItem(Localization2.Translate("chart.view.sourceBID/ASK"), hiastar[i]));
                        else
                            sourceTypeCombo.Items.Add(new ComboItem(Localization2.Translate("chart.view.source" + hiastar[i]?.ToString()), hiastar[i]));
                    // After a rebuild, the chart's own history type is preselected when the chart
                    // has a time frame.
                    if (cw.CurrentTimeFrame != null)
                        ComboBoxHelper.SelectValue(sourceTypeCombo, cw.CurrentTimeFrame.HistoryType);
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Copies an existing overlay's settings into the controls. The instrument is selected
        /// asynchronously, and only when the overlay has one. Its IsActive flag picks the matching
        /// price-scaling item.
        /// </summary>
        internal void LoadOverlay(AdvancedChartOverlay over)
        {
            if (over.Instrument != null)
                symbolLookup.SelectInstrumentInternalAsync(over.Symbol, false);
            ComboBoxHelper.SelectValue(sourceTypeCombo, over.HistoryType);
            ComboBoxHelper.SelectValue(styleCombo, over.DrawingType);
            barsBodyColor.Value = (new ColorPair(over.Series.UpBrush.Color, over.Series.DownBrush.Color));
            barsBorderColor.Value = (new ColorPair(over.Series.upBorderPen.Color, over.Series.downBorderPen.Color));
            wickColor.Value = (new ColorPair(over.Series.wickUpPen.Color, over.Series.wickDownPen.Color));
            barsHiLowColor.SelectedColor = over.GetHiLowColor();
            solidPriceColor.SelectedColor = over.Series.GradientColor;
            dojiColor.SelectedColor = over.Series.dojiPen.Color;
            histogramLineColor.SelectedColor = over.Series.histogramLinePen.Color;
            priceMarkerCheckBox.Checked = over.ShowMarker;
            ComboBoxHelper.SelectValue(priceScalingCombo, over.IsActive);
        }

        public static void ShowNewOverlayDialog(Charting.AdvancedChartControl cw)
        {

            // With 10 or more overlays already on the chart, the user sees an error and no dialog
            // is opened.
            if (cw.Overlays.Count >= 10)
            {
                AdvancedMessageBox.ShowErrorDialog(Localization2.Translate("OverlayScreen.numberOverlaysError"), Localization2.Translate("OverlayScreen.Overlays"));
                return;
            }
            using (OverlayScreen form = new OverlayScreen(cw))
            {
                // Nothing is added on Cancel or when no instrument was selected.
                if (form.ShowDialog() == DialogResult.OK)
                    if (form.symbolLookup.SelectedInstrument != null)
                    {
                        // Falls back to the instrument's own history type when the data combo has
                        // no selection, for example when it was hidden as empty.
                        int tt = form.sourceTypeCombo.SelectedItem == null ? form.symbolLookup.SelectedInstrument.HistoryType : (int)((ComboItem)form.sourceTypeCombo.SelectedItem).value;
                        AdvancedChartOverlay over = cw.AddOverlay(form.symbolLookup.SelectedInstrument?.InstrumentDescription, true, (AdvancedChartDrawingType)((ComboItem)form.styleCombo.SelectedItem).value, tt);
                        // AddOverlay may return null, in which case the colours are not applied.
                        if (over != null)
                        {
                            over.Series.UpBrush = new SolidBrush(form.barsBodyColor.Value.FirstColor);
                            over.Series.DownBrush.Color = form.barsBodyColor.Value.SecondColor;
                            // In a new overlay, the dot pens share the border colours.
                            over.Series.dotUpPen.Color = over.Series.upBorderPen.Color = form.barsBorderColor.Value.FirstColor;
                            over.Series.dotDownPen.Color = over.Series.downBorderPen.Color = form.barsBorderColor.Value.SecondColor;

                            over.Series.wickUpPen.Color = form.wickColor.Value.FirstColor;
                            over.Series.wickDownPen.Color = form.wickColor.Value.SecondColor;

                            over.Series.dojiPen.Color = form.dojiColor.SelectedColor;
                            over.Series.histogramLinePen.Color = form.histogramLineColor.SelectedColor;
                            // The forest fill is a three-stop blend of the histogram colour with
                            // alpha 230, 90 and 230: denser at both ends and more transparent in
                            // the middle.
                            over.Series.forestBlend.Colors = new System.Drawing.Color[] { Color.FromArgb(230, form.histogramLineColor.SelectedColor), Color.FromArgb(90, form.histogramLineColor.SelectedColor), Color.FromArgb(230, form.histogramLineColor.SelectedColor) };
                            over.SetHiLowColor(form.barsHiLowColor.SelectedColor);
                            over.Series.GradientColor = form.solidPriceColor.SelectedColor;
                            over.ShowMarker = form.priceMarkerCheckBox.Checked;
                            over.IsActive = (bool)((ComboItem)form.priceScalingCombo.SelectedItem).value;
                        }
                    }
            }
        }

        /// <summary>
        /// Writes the dialog's values into the given overlay in place. Cancel, or OK with no
        /// instrument selected, leaves the overlay untouched.
        /// </summary>
        internal static void EditOverlay(Charting.AdvancedChartControl cw, AdvancedChartOverlay over)
        {
            using (OverlayScreen form = new OverlayScreen(cw))
            {
                form.LoadOverlay(over);
                // TopMost keeps the edit dialog above other windows while it is shown modally.
                form.TopMost = true;
                if (form.ShowDialog() == DialogResult.OK)
                    if (form.symbolLookup.SelectedInstrument != null)
                    {
                        over.Instrument = form.symbolLookup.SelectedInstrument?.InstrumentDescription;
                        over.HistoryType = form.sourceTypeCombo.SelectedItem == null ? form.symbolLookup.SelectedInstrument.HistoryType : (int)((ComboItem)form.sourceTypeCombo.SelectedItem).value;
                        over.DrawingType = (AdvancedChartDrawingType)((ComboItem)form.styleCombo.SelectedItem).value;

                        // When editing, the dot pens take the body colours, unlike the new-overlay
                        // path, which gives them the border colours.
                        over.Series.dotUpPen.Color = over.Series.UpBrush.Color = form.barsBodyColor.Value.FirstColor;
                        over.Series.dotDownPen.Color = over.Series.DownBrush.Color = form.barsBodyColor.Value.SecondColor;
                        over.Series.upBorderPen.Color = form.barsBorderColor.Value.FirstColor;
                        over.Series.downBorderPen.Color = form.barsBorderColor.Value.SecondColor;
                        over.Series.wickUpPen.Color = form.wickColor.Value.FirstColor;
                        over.Series.wickDownPen.Color = form.wickColor.Value.SecondColor;

                        over.SetHiLowColor(form.barsHiLowColor.SelectedColor);
                        over.Series.GradientColor = form.solidPriceColor.SelectedColor;
                        over.Series.dojiPen.Color = form.dojiColor.SelectedColor;
                        over.Series.histogramLinePen.Color = form.histogramLineColor.SelectedColor;
                        over.Series.forestBlend.Colors = new System.Drawing.Color[] { Color.FromArgb(230, form.histogramLineColor.SelectedColor), Color.FromArgb(90, form.histogramLineColor.SelectedColor), Color.FromArgb(230, form.histogramLineColor.SelectedColor) };
                        over.ShowMarker = form.priceMarkerCheckBox.Checked;
                        over.IsActive = (bool)((ComboItem)form.priceScalingCombo.SelectedItem).value;
                        // The overlay was changed in place, so the chart is asked to repaint to
                        // show the new settings.
                        cw.RequestRedraw();
                    }
            }
        }
        #region Form Handlers

        /// <summary>
        /// Setting DialogResult on a modal form closes it and makes ShowDialog return that value,
        /// which the static entry points test.
        /// </summary>
        void OnOkClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        void OnCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Each control text comes from an "OverlayScreen." key. The three up/down pair selectors
        /// share the same Up and Down captions.
        /// </summary>
        public void Localize() //localize dialog
        {
            instrumentLabel.Text = Localization2.Translate("OverlayScreen.instrumentLabel");
            dataLabel.Text = Localization2.Translate("OverlayScreen.dataLabel");
            priceLabel.Text = Localization2.Translate("OverlayScreen.priceLabel");
            styleLabel.Text = Localization2.Translate("OverlayScreen.styleLabel");
            dojiLabel.Text = Localization2.Translate("OverlayScreen.dojiLabel");
            histogramLineLabel.Text = Localization2.Translate("OverlayScreen.histogramLineLabel");
            barsBodyLabel.Text = Localization2.Translate("OverlayScreen.barsBodyLabel");
            barsBorderLabel.Text = Localization2.Translate("OverlayScreen.barsBorderLabel");
            wickLabel.Text = Localization2.Translate("OverlayScreen.wickLabel");
            barsHiLowLabel.Text = Localization2.Translate("OverlayScreen.barsHiLowLabel");
            solidPriceLabel.Text = Localization2.Translate("OverlayScreen.solidPriceLabel");
            priceMarkerCheckBox.Text = Localization2.Translate("OverlayScreen.priceMarkerCheckbox");
            okButton.Text = Localization2.Translate("OverlayScreen.okButton");
            cancelButton.Text = Localization2.Translate("OverlayScreen.cancelButton");

            Text = Localization2.Translate("OverlayScreen.name");

            barsBodyColor.FirstText = Localization2.Translate("propery.MainPriceRenderer.Up");
            barsBodyColor.SecondText = Localization2.Translate("propery.MainPriceRenderer.Down");

            barsBorderColor.FirstText = Localization2.Translate("propery.MainPriceRenderer.Up");
            barsBorderColor.SecondText = Localization2.Translate("propery.MainPriceRenderer.Down");

            wickColor.FirstText = Localization2.Translate("propery.MainPriceRenderer.Up");
            wickColor.SecondText = Localization2.Translate("propery.MainPriceRenderer.Down");
        }
        /// <summary>
        /// Releases the component container when there is one, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The positions and the panel and form sizes set here are replaced at
        /// runtime by PositioningDataVisualElemetns.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton = new AdvancedButton();
            this.okButton = new AdvancedButton();
            this.dataTypesPanel = new System.Windows.Forms.Panel();
            this.priceMarkerCheckBox = new AdvancedCheckBox();
            this.priceScalingCombo = new AdvancedComboBox();
            this.priceLabel = new AdvancedLabel();
            this.barsHiLowColor = new ColorButton();
            this.solidPriceColor = new ColorButton();
            this.barsBodyColor = new PairColorSelector();
            this.barsBorderColor = new PairColorSelector();
            this.wickColor = new PairColorSelector();
            this.barsBodyLabel = new AdvancedLabel();
            this.barsBorderLabel = new AdvancedLabel();
            this.wickLabel = new AdvancedLabel();
            this.barsHiLowLabel = new AdvancedLabel();
            this.solidPriceLabel = new AdvancedLabel();
            this.styleCombo = new AdvancedComboBox();
            this.sourceTypeCombo = new AdvancedComboBox();
            this.styleLabel = new AdvancedLabel();
            this.dataLabel = new AdvancedLabel();
            this.instrumentLabel = new AdvancedLabel();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
            this.dataTypesPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Checked = false;
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.Location = new System.Drawing.Point(152, 275);
            this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(138, 25);
            this.cancelButton.StandartContextMenuBehaviour = true;
            this.cancelButton.TabIndex = 114;
            this.cancelButton.TabStop = true;
            this.cancelButton.Style = AdvancedButtonStyle.CancelButton;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // okButton
            // 
            this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.okButton.Checked = false;
            this.okButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.okButton.Image = null;
            this.okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.okButton.Location = new System.Drawing.Point(10, 275);
            this.okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(138, 25);
            this.okButton.StandartContextMenuBehaviour = true;
            this.okButton.TabIndex = 113;
            this.okButton.TabStop = true;
            this.okButton.Style = AdvancedButtonStyle.Blue;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.OnOkClick);
            // 
            // dataTypesPanel
            // 
            this.dataTypesPanel.Controls.Add(this.priceMarkerCheckBox);
            this.dataTypesPanel.Controls.Add(this.priceScalingCombo);
            this.dataTypesPanel.Controls.Add(this.priceLabel);
            this.dataTypesPanel.Controls.Add(this.barsHiLowColor);
            this.dataTypesPanel.Controls.Add(this.solidPriceColor);
            this.dataTypesPanel.Controls.Add(this.barsBodyColor);
            this.dataTypesPanel.Controls.Add(this.barsBorderColor);
            this.dataTypesPanel.Controls.Add(this.wickColor);
            this.dataTypesPanel.Controls.Add(this.barsBodyLabel);
            this.dataTypesPanel.Controls.Add(this.barsBorderLabel);
            this.dataTypesPanel.Controls.Add(this.wickLabel);
            this.dataTypesPanel.Controls.Add(this.barsHiLowLabel);
            this.dataTypesPanel.Controls.Add(this.solidPriceLabel);
            this.dataTypesPanel.Controls.Add(this.styleCombo);
            this.dataTypesPanel.Controls.Add(this.sourceTypeCombo);
            this.dataTypesPanel.Controls.Add(this.styleLabel);
            this.dataTypesPanel.Controls.Add(this.dataLabel);
            this.dataTypesPanel.Controls.Add(this.instrumentLabel);
            this.dataTypesPanel.Location = new System.Drawing.Point(6, 10);
            this.dataTypesPanel.Name = "dataTypesPanel";
            this.dataTypesPanel.Size = new System.Drawing.Size(311, 270);
            this.dataTypesPanel.TabIndex = 0;
            // 
            // priceMarkerCheckBox
            // 
            this.priceMarkerCheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.priceMarkerCheckBox.Location = new System.Drawing.Point(91, 251);
            this.priceMarkerCheckBox.Name = "priceMarkerCheckBox";
            this.priceMarkerCheckBox.Size = new System.Drawing.Size(289, 19);
            this.priceMarkerCheckBox.TabIndex = 5;
            this.priceMarkerCheckBox.Text = "Show price marker";
            // 
            // priceScalingCombo
            // 
            this.priceScalingCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.priceScalingCombo.DroppedDown = false;
            this.priceScalingCombo.Location = new System.Drawing.Point(95, 62);
            this.priceScalingCombo.MaxDisplayedItems = 10;
            this.priceScalingCombo.MaxDropDownWidth = 400;
            this.priceScalingCombo.MinDropDownWidth = 20;
            this.priceScalingCombo.Name = "priceScalingCombo";
            this.priceScalingCombo.SelectedIndex = -1;
            this.priceScalingCombo.SelectedItem = null;
            this.priceScalingCombo.Size = new System.Drawing.Size(200, 21);
            this.priceScalingCombo.TabIndex = 2;
            // 
            // priceLabel
            // 
            this.priceLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.priceLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.priceLabel.Location = new System.Drawing.Point(10, 62);
            this.priceLabel.Name = "priceLabel";
            this.priceLabel.Size = new System.Drawing.Size(101, 16);
            this.priceLabel.TabIndex = 120;
            this.priceLabel.Text = "Price scaling:";
            this.priceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.priceLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.priceLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // property.barsHiLowColor
            // 
            this.barsHiLowColor.ShowDropDownArrow = true;
            this.barsHiLowColor.AutoSize = true;
            this.barsHiLowColor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.barsHiLowColor.BackColor = System.Drawing.Color.Transparent;
            this.barsHiLowColor.ShowColorName = true;
            this.barsHiLowColor.Location = new System.Drawing.Point(95, 197);
            this.barsHiLowColor.MinimumSize = new System.Drawing.Size(0, 21);
            this.barsHiLowColor.Name = "property.barsHiLowColor";
            this.barsHiLowColor.Size = new System.Drawing.Size(52, 21);
            this.barsHiLowColor.TabIndex = 4;
            // 
            // property.solidPriceColor
            // 
            this.solidPriceColor.ShowDropDownArrow = true;
            this.solidPriceColor.AutoSize = true;
            this.solidPriceColor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.solidPriceColor.BackColor = System.Drawing.Color.Transparent;
            this.solidPriceColor.ShowColorName = true;
            this.solidPriceColor.Location = new System.Drawing.Point(95, 224);
            this.solidPriceColor.MinimumSize = new System.Drawing.Size(0, 21);
            this.solidPriceColor.Name = "property.solidPriceColor";
            this.solidPriceColor.Size = new System.Drawing.Size(52, 21);
            this.solidPriceColor.TabIndex = 4;
            // 
            // barsBodyColor
            // 
            this.barsBodyColor.AutoSize = true;
            this.barsBodyColor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.barsBodyColor.BackColor = System.Drawing.Color.Transparent;
            this.barsBodyColor.Location = new System.Drawing.Point(95, 116);
            this.barsBodyColor.MinimumSize = new System.Drawing.Size(0, 21);
            this.barsBodyColor.Name = "barsBodyColor";
            this.barsBodyColor.Size = new System.Drawing.Size(200, 21);
            this.barsBodyColor.TabIndex = 4;
            // 
            // barsBorderColor
            // 
            this.barsBorderColor.AutoSize = true;
            this.barsBorderColor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.barsBorderColor.BackColor = System.Drawing.Color.Transparent;
            this.barsBorderColor.Location = new System.Drawing.Point(95, 143);
            this.barsBorderColor.MinimumSize = new System.Drawing.Size(0, 21);
            this.barsBorderColor.Name = "barsBorderColor";
            this.barsBorderColor.Size = new System.Drawing.Size(200, 21);
            this.barsBorderColor.TabIndex = 4;
            // 
            // colorPicker
            // 
            this.wickColor.AutoSize = true;
            this.wickColor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.wickColor.BackColor = System.Drawing.Color.Transparent;
            this.wickColor.Location = new System.Drawing.Point(95, 170);
            this.wickColor.MinimumSize = new System.Drawing.Size(0, 21);
            this.wickColor.Name = "colorPicker";
            this.wickColor.Size = new System.Drawing.Size(200, 21);
            this.wickColor.TabIndex = 4;
            // 
            // barsBodyLabel
            // 
            this.barsBodyLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.barsBodyLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.barsBodyLabel.Location = new System.Drawing.Point(10, 116);
            this.barsBodyLabel.Name = "barsBodyLabel";
            this.barsBodyLabel.Size = new System.Drawing.Size(72, 19);
            this.barsBodyLabel.TabIndex = 118;
            this.barsBodyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.barsBodyLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.barsBodyLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // barsBorderLabel
            // 
            this.barsBorderLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.barsBorderLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.barsBorderLabel.Location = new System.Drawing.Point(10, 143);
            this.barsBorderLabel.Name = "barsBorderLabel";
            this.barsBorderLabel.Size = new System.Drawing.Size(72, 19);
            this.barsBorderLabel.TabIndex = 118;
            this.barsBorderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.barsBorderLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.barsBorderLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // wickLabel
            // 
            this.wickLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.wickLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.wickLabel.Location = new System.Drawing.Point(10, 170);
            this.wickLabel.Name = "wickLabel";
            this.wickLabel.Size = new System.Drawing.Size(72, 19);
            this.wickLabel.TabIndex = 118;
            this.wickLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.wickLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.wickLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // barsHiLowLabel
            // 
            this.barsHiLowLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.barsHiLowLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.barsHiLowLabel.Location = new System.Drawing.Point(10, 197);
            this.barsHiLowLabel.Name = "barsHiLowLabel";
            this.barsHiLowLabel.Size = new System.Drawing.Size(72, 19);
            this.barsHiLowLabel.TabIndex = 118;
            this.barsHiLowLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.barsHiLowLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.barsHiLowLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // solidPriceLabel
            // 
            this.solidPriceLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.solidPriceLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.solidPriceLabel.Location = new System.Drawing.Point(10, 224);
            this.solidPriceLabel.Name = "solidPriceLabel";
            this.solidPriceLabel.Size = new System.Drawing.Size(72, 19);
            this.solidPriceLabel.TabIndex = 118;
            this.solidPriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.solidPriceLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.solidPriceLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // styleCombo
            // 
            this.styleCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.styleCombo.DroppedDown = false;
            this.styleCombo.Location = new System.Drawing.Point(95, 89);
            this.styleCombo.MaxDisplayedItems = 10;
            this.styleCombo.MaxDropDownWidth = 400;
            this.styleCombo.MinDropDownWidth = 20;
            this.styleCombo.Name = "styleCombo";
            this.styleCombo.SelectedIndex = -1;
            this.styleCombo.SelectedItem = null;
            this.styleCombo.Size = new System.Drawing.Size(200, 21);
            this.styleCombo.TabIndex = 3;
            // 
            // sourceTypeCombo
            // 
            this.sourceTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sourceTypeCombo.DroppedDown = false;
            this.sourceTypeCombo.Location = new System.Drawing.Point(95, 35);
            this.sourceTypeCombo.MaxDisplayedItems = 10;
            this.sourceTypeCombo.MaxDropDownWidth = 400;
            this.sourceTypeCombo.MinDropDownWidth = 20;
            this.sourceTypeCombo.Name = "sourceTypeCombo";
            this.sourceTypeCombo.SelectedIndex = -1;
            this.sourceTypeCombo.SelectedItem = null;
            this.sourceTypeCombo.Size = new System.Drawing.Size(200, 21);
            this.sourceTypeCombo.TabIndex = 1;
            // 
            // styleLabel
            // 
            this.styleLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.styleLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.styleLabel.Location = new System.Drawing.Point(10, 89);
            this.styleLabel.Name = "styleLabel";
            this.styleLabel.Size = new System.Drawing.Size(101, 16);
            this.styleLabel.TabIndex = 115;
            this.styleLabel.Text = "Style:";
            this.styleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.styleLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.styleLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // dataLabel
            // 
            this.dataLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.dataLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.dataLabel.Location = new System.Drawing.Point(10, 35);
            this.dataLabel.Name = "dataLabel";
            this.dataLabel.Size = new System.Drawing.Size(101, 16);
            this.dataLabel.TabIndex = 114;
            this.dataLabel.Text = "Data type:";
            this.dataLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dataLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.dataLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // instrumentLabel
            // 
            this.instrumentLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.instrumentLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.instrumentLabel.Location = new System.Drawing.Point(10, 10);
            this.instrumentLabel.Name = "instrumentLabel";
            this.instrumentLabel.Size = new System.Drawing.Size(80, 16);
            this.instrumentLabel.TabIndex = 113;
            this.instrumentLabel.Text = "Instrument:";
            this.instrumentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.instrumentLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.instrumentLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // OverlayScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(324, 350);
            this.Controls.Add(this.dataTypesPanel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.Name = "OverlayScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Overlay";
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
            this.dataTypesPanel.ResumeLayout(false);
            this.dataTypesPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Created in the constructor rather than by InitializeComponent, and placed on
        /// dataTypesPanel there.
        /// </summary>
        private AdvancedSymbolLookup symbolLookup;
        private AdvancedLabel dojiLabel;
        private AdvancedLabel histogramLineLabel;
        private ColorButton dojiColor;
        private ColorButton histogramLineColor;
        /// <summary>
        /// Maps each overlay part to its label/picker pairs, and PositioningDataVisualElemetns
        /// stacks the visible ones in this order.
        /// </summary>
        private Dictionary<OverlayPart, List<Control>> elements;
        private System.ComponentModel.IContainer components = null;
        private AdvancedButton cancelButton;
        private AdvancedButton okButton;
        private System.Windows.Forms.Panel dataTypesPanel;
        private AdvancedLabel dataLabel;
        private AdvancedLabel instrumentLabel;
        private AdvancedLabel styleLabel;
        private AdvancedLabel barsBodyLabel;
        private AdvancedLabel barsBorderLabel;
        private AdvancedLabel wickLabel;
        private AdvancedLabel barsHiLowLabel;
        private AdvancedLabel solidPriceLabel;
        /// <summary>
        /// FirstColor holds the up colour and SecondColor the down colour, matching the Up/Down
        /// captions set in Localize.
        /// </summary>
        private PairColorSelector barsBodyColor;
        private PairColorSelector barsBorderColor;
        private PairColorSelector wickColor;
        private ColorButton barsHiLowColor;
        private ColorButton solidPriceColor;
        /// <summary>
        /// Its items carry the bool that becomes the overlay's IsActive.
        /// </summary>
        private AdvancedComboBox priceScalingCombo;
        private AdvancedLabel priceLabel;
        private AdvancedCheckBox priceMarkerCheckBox;
        private AdvancedComboBox styleCombo;
        /// <summary>
        /// Its items carry the int history type that becomes the overlay's HistoryType.
        /// </summary>
        private AdvancedComboBox sourceTypeCombo;
        #endregion
    }
}
