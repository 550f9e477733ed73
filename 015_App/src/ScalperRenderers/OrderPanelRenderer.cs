/*
 * Wraps an InfoPresenter that draws the order panel's buttons and its toggle arrow, and forwards
 * drawing, theme, language, instrument and mouse input to it. The mouse handlers treat a point on
 * the arrow as consumed, and ScalperControl reads the same test through ContainsPoint.
 */
namespace ScalperRenderers
{
    using System.Drawing;
    using System.Windows.Forms;
    using Charting;
    using Instruments2;

    internal partial class OrderPanelRenderer : RendererBase
    {
        private const int buttonsWidth = 300;
        private const int buttonsHeight = 94;
        private const int myOrderPositionButtonWidth = 92;
        private const int myOrderPositionButtonHeight = 24;

        public OrderPanelRenderer(Control parentControl)
        {
            // The presenter is themed and localized at construction, so the first Draw already has
            // its colors and text.
            placeOrderRenderer = new InfoPresenter(parentControl);
            placeOrderRenderer.ThemeChanged();
            placeOrderRenderer.Localize();
        }

        public bool ContainsPoint(int x, int y) => this.placeOrderRenderer.HitTestArrow(x, y);

        public override void Draw(Graphics gr)
        {
            base.Draw(gr);
            Rectangle screenRect = Bounds;
            // Both rectangles are anchored to the bottom-left at X 0, and only Bounds.Height is
            // used. Example: a height of 500 puts the 300×94 buttons at y 406 and the 92×24
            // position button at y 476.
            var sendOrderButtonsRectangle = new Rectangle(0, screenRect.Height - buttonsHeight, buttonsWidth, buttonsHeight);
            var myOrderPositionButtonRectangle = new Rectangle(0, screenRect.Height - myOrderPositionButtonHeight, myOrderPositionButtonWidth, myOrderPositionButtonHeight);
            this.placeOrderRenderer.SetRectangles(sendOrderButtonsRectangle, myOrderPositionButtonRectangle);
            this.placeOrderRenderer.Draw(gr);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.placeOrderRenderer.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            this.placeOrderRenderer.Localize();
        }

        /// <summary>
        /// A left click on the arrow is consumed; every other click goes to base.
        /// </summary>
        public override bool ProcessMouseClick(MouseEventArgs e) =>
            this.placeOrderRenderer.HitTestArrow(e.X, e.Y) && e.Button == MouseButtons.Left || base.ProcessMouseClick(e);

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            if (!placeOrderRenderer.HitTestArrow(e.X, e.Y) || e.Button != MouseButtons.Left)
            {
                return base.ProcessMouseDown(e);
            }

            // A left press on the arrow toggles the panel and is consumed.
            placeOrderRenderer.TryToggle(true);
            return true;
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            // The presenter sees every move, and the return value tells whether the pointer is on
            // the arrow.
            this.placeOrderRenderer.MouseMove(e.X, e.Y);
            return this.placeOrderRenderer.HitTestArrow(e.X, e.Y);
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            // The button release is consumed only on the arrow, and base is never called.
            return this.placeOrderRenderer.HitTestArrow(e.X, e.Y);
        }

        public override void Dispose()
        {
            placeOrderRenderer.Dispose();
            base.Dispose();
        }

        public void SetInstrument(Trading.Orders.IInstrument instrument)
        {
            placeOrderRenderer.TryApplyInstrument(instrument);
        }
    }
}
