/*
 * Draws the action labels of the buy column and then the sell column, and skips either column when
 * it is null.
 */
namespace ScalperRenderers
{
    using System.Drawing;
    using Scalper2;

    internal partial class TradeButtonsRenderer : ScalperRendererBase
    {
        public TradeButtonsRenderer(ScalperLadder model, MouseTradingRenderer buy, MouseTradingRenderer sell)
            : base(model)
        {
            this.buyColumn = buy;
            this.sellColumn = sell;
        }

        public override void Draw(Graphics gr)
        {
            buyColumn?.DrawActionLabel(gr);
            sellColumn?.DrawActionLabel(gr);
        }
    }
}
