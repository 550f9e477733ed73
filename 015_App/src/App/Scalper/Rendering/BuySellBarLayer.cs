/*
 * Draws the stop labels of the buy and sell mouse-trading renderers on the ladder, skipping either
 * renderer when it is null.
 */
using Localization;
using Scalper;
using System.Drawing;
using System.Windows.Forms;

namespace App.Scalper.Rendering
{
	partial class BuySellBarLayer : LadderRendererBase
	{
		public BuySellBarLayer(ScalperLadder model, MouseTradingRenderer buy, MouseTradingRenderer sell)
			: base(model)
		{
			this.buyRenderer = buy;
			this.sellRenderer = sell;
		}

		/// <summary>
		/// The buy label is drawn before the sell label, so the sell label is on top where they
		/// overlap.
		/// </summary>
		public override void Draw(Graphics gr)
		{
			if (this.buyRenderer != null)
				this.buyRenderer.DrawStopLabel(gr);

			if (this.sellRenderer != null)
				this.sellRenderer.DrawStopLabel(gr);
		}
	}
}
