namespace ScalperElements
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using PositionInfo;
    using Scalper;
    using ScalperRenderers;

    /// <summary>
    /// The fields of the ladder's ScalperControl: its renderers (InitRenderers creates them), the position bar,
    /// the layout and cursor state, and the base's model, settings and visual-trading controller under the names
    /// this piece gives them.
    /// </summary>
    internal partial class ScalperControl
    {
        private HeaderRenderer headerRenderer;
        private HighLowRenderer highLowRenderer;
        private ScalperPriceRenderer priceRenderer;
        private ScalperSizeRenderer sizeRenderer;
        private MouseTradingRenderer buyMouseTraidingRenderer;
        private MouseTradingRenderer sellMouseTraidingRenderer;
        private OrderPanelRenderer newOrderRenderer;
        private VisualTradingOverlay overlayRenderer;
        private LadderGridRenderer gridRenderer;
        private TradeButtonsRenderer tradeButtonsRenderer;
        // Made with the control: the base constructor's InitRenderers fills it before this class's constructor runs.
        private List<ColumnRenderer> columnRenderers = new List<ColumnRenderer>();
        private PositionInfoPanel positionInfo;

        private bool needsRepaint;
        private int autoScrollDelay;
        private bool mouseTraidingRenderersWidthsAssigned;
        private Cursor customCursor;
        private Resources.VisualTradingController visualTradingController => VisualTradingController;
    }
}
