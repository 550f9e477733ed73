using AccountSelection;
using Controls2;
using QuickTableControls;
using Resources;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.commons.options;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OptionCharts;

namespace OrderEntry2
{
    // The option trader's model; the bare name is also the namespace OptionTrader (OptionTrader/Ui).
    using OptionTrader = PricingLibrary.OptionTrader;
    // The spacer labels between the analyzer's groups: the program's themed label.
    using ThemedLabel = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;

	/// <summary>
	/// The fields of OptionTraderAnalyzerControl that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class OptionTraderAnalyzerControl
	{
		private OptionTrader optionTrader;
		private bool panelVisible;
		private AdvancedLabel topLabel;
		private AdvancedComboBox linesCombo;
		private AdvancedLabel linesLabel;
		private AdvancedLabel volatilityChangeLabel;
		private AdvancedControls.NumericControl volatilityChangeNumeric;
		private QuickTable quickTableLineProps;
		private AdvancedLabel changeLabel;
		private AdvancedComboBox chartTypeCombo;
		private AdvancedLabel chartTypeLabel;
		private AdvancedComboBox cbox_ProbabilityCalculationType;
		private AdvancedLabel lb_ProbabilityCalculationType;
		private AdvancedLabel daysLabel;
		private AdvancedControls.NumericControl daysNumeric;
		private AdvancedLabel modeLabel;
		private AdvancedButton calculatorButton;
		private ThemedLabel probabilitySpacerLabel;
		private ThemedLabel topSpacerLabel;
		private ThemedLabel calculatorSpacerLabel;
		private AdvancedControls.AdvancedPanel rightPanel;
		private AdvancedButton shevronButton;
		private App.Pricing.QuoteSnapshot tradeSettings;
		private ProbabilityAnalyzer probabilityAnalyzer;
		private AdvancedButton refreshButton;
		private OptionChart optionChart;
		private bool needUpdate;
		private bool needUpdateProbability;
		// The chart's state: the type the calculation uses and the one shown, the base price of the
		// last calculation and its thread, the line whose properties are edited, the chevron images.
		private ChartTypeModel chartType;
		private ChartTypeModel displayedChartType;
		private double basePrice;
		private Thread calculationThread;
		private MarketDepth.DoubleItem selectedLine;
		private Bitmap imgShow;
		private Bitmap imgShowHover;
		private Bitmap imgShowPush;
		private Bitmap imgHide;
		private Bitmap imgHideHover;
		private Bitmap imgHidePush;
		private System.ComponentModel.IContainer components;
	}
}
