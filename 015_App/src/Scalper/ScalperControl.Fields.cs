using System.Collections.Generic;
using System.Drawing;

namespace Scalper
{
	/// <summary>
	/// The fields of ScalperControl that its pieces create (the renderers and indicators, the order-entry
	/// control, the areas of the info panel and the buttons, the timer, the brushes).
	/// </summary>
	partial class ScalperControl
	{
		private ScalperRenderer scalperRenderer;
		private TickRenderer tickRenderer;
		private TimeSalesRenderer timeSalesRenderer;
		private VolumeBarPainter volumeBarPainter;
		private ScalperOverlayIndicator[] overlayIndicators;
		private ImpulseIndicator[] impulseIndicators;
		private OrderEntry.NewStyleOrderEntryPanel2 tradeDetailsUc;
		private PositionInfo.PositionInfoPanel positionInfoPanel;
		private Core2.ChartPanelHost panelHost;
		private System.Threading.Timer refreshTimer;

		private com.TalnoNor.Trading.util.ScalperTradingModel openPositionModel;
		private com.TalnoNor.Trading.util.ScalperTradingModel closePositionModel;
		private com.TalnoNor.Trading.util.ScalperTradingModel increasePositionModel;
		private com.TalnoNor.Trading.util.ScalperTradingModel decreasePositionModel;

		private Queue<double> priceHistory;
		private List<string> statusMessages;
		private List<string> errorMessages;

		private Rectangle infoPanelRect;
		private Rectangle infoCell1Rect;
		private Rectangle infoCell2Rect;
		private Rectangle infoCell3Rect;
		private Rectangle infoCell4Rect;
		private Rectangle infoCell5Rect;
		private Rectangle infoCell6Rect;
		private Rectangle infoCell7Rect;
		private Rectangle infoCell8Rect;
		private Rectangle infoCell9Rect;
		private Rectangle buttonsRect;
		private Rectangle leftButtonRect;
		private Rectangle middleButtonRect;
		private Rectangle rightButtonRect;

		private StringFormat centerFormat;
		private Pen infoGridPen;
		private SolidBrush infoGridBrush;
		private SolidBrush infoBackBrush;
		private SolidBrush infoLabelBrush;
		private SolidBrush infoValueBrush;
		private SolidBrush buySellBackBrush;
		private SolidBrush buySellTextBrush;
		private SolidBrush nonePnlBackBrush;
		private SolidBrush nonePnlTextBrush;
		private SolidBrush errorBrush;
		private SolidBrush tooltipErrorBackBrush;
		private SolidBrush tooltipErrorHeaderBrush;
		private SolidBrush labelBrush;
		private SolidBrush bidBrush;
		private SolidBrush askBrush;
		private SolidBrush lastTradeBrush;
		private SolidBrush positionBrush;
		private SolidBrush buyOrderBrush;
		private SolidBrush sellOrderBrush;
		private SolidBrush stopBrush;
		private SolidBrush targetBrush;

		// The collapsible instrument info box over the ladder (created by the constructor piece); the layout
		// and paint pieces reach it as infoOverlay.
		private Charting.InfoPresenter infoPresenter;
	}
}
