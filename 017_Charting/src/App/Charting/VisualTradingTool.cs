/*
 * Holds the shared drawing resources and the mouse-hover handling for visual trading chart tools.
 * A static constructor builds one set of pens, brushes, images and cursors through
 * InitializeResources. It also passes that method as a delegate to the object returned by the same
 * call chain that supplies the colours, so the set can be rebuilt. The mouse handlers keep the hit
 * area under the pointer in the nested SelectionState, and GetTooltip reads it to choose a text.
 * FormatOrderPrice turns a price offset on an order or position into a formatted profit string.
 */
using com.TalnoNor.Trading.cache;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace App.Charting
{
	public abstract partial class VisualTradingTool : ChartTool, IDisposable
	{
		protected partial class SelectionState : ToolSelection
		{
			public SelectionState(ChartTool tool) : base(tool)
			{
			}
		}
		/// <summary>
		/// Runs once, before the type is first used. It builds the first resource set and then
		/// registers InitializeResources so that the object from the call chain can invoke it
		/// again.
		/// </summary>
		static VisualTradingTool()
		{
			ChartSettings = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n04a6a63d61ceee678eba2e0b().__n65e39ddcfbf95df985acc5b3();
			InitializeResources();
			__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n8c617affbdcd04bc6317ac79(new __n22a05ba3399ef1818feb1383.__nd42e93174d639afa9f755d81(InitializeResources));
		}
		/// <summary>
		/// Every cast of fqu to SelectionState in this class throws InvalidCastException unless fqu
		/// holds an instance of this nested type.
		/// </summary>
		protected override ToolSelection CreateSetection()
		{
			return new VisualTradingTool.SelectionState(this);
		}

		/// <summary>
		/// The null check lets the first InitializeResources call pass while every field is still
		/// null.
		/// </summary>
		private static void DisposeResource(IDisposable resource)
		{
			if (resource != null)
			{
				resource.Dispose();
			}
		}

		/// <summary>
		/// The ten items disposed here are exactly the ones this method creates with new or Clone.
		/// Images, brushes and cursors fetched from the resource source are only reassigned. After
		/// a rebuild, any reference taken earlier to one of those ten points at a disposed object.
		/// </summary>
		public static void InitializeResources()
		{
			DisposeResource(GrayPen);
			DisposeResource(GrayBrush);
			DisposeResource(BuyBrush);
			DisposeResource(SellBrush);
			DisposeResource(BuyLabelBitmap);
			DisposeResource(SellLabelBitmap);
			DisposeResource(SellPen);
			DisposeResource(BuyPen);
			DisposeResource(SlTpImage);
			DisposeResource(ThreeDotsImage);
			GrayPen = new Pen(Color.Gray);
			GrayBrush = new SolidBrush(Color.Gray);
			BuyBrush = new SolidBrush(__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Colors.BuyColor);
			SellBrush = new SolidBrush(__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Colors.SellColor);
			// Matrix33 scales alpha and the other entries stay at identity, so the label bitmaps
			// are copies of the source images at half opacity.
			ColorMatrix colorMatrix = new ColorMatrix();
			colorMatrix.Matrix33 = 0.5f;
			ImageAttributes imageAttributes = new ImageAttributes();
			imageAttributes.SetColorMatrix(colorMatrix);
			BuyLabelImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.trade_label_buy.png", false);
			SellLabelImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.trade_label_sell.png", false);
			BuyLabelBitmap = new Bitmap(BuyLabelImage.Width, BuyLabelImage.Height);
			// Each Graphics is disposed right after its single draw. The untouched sources stay
			// available as BuyLabelImage and SellLabelImage.
			Graphics graphics = Graphics.FromImage(BuyLabelBitmap);
			graphics.DrawImage(BuyLabelImage, new Rectangle(0, 0, BuyLabelImage.Width, BuyLabelImage.Height), 0, 0, BuyLabelImage.Width, BuyLabelImage.Height, GraphicsUnit.Pixel, imageAttributes);
			graphics.Dispose();
			SellLabelBitmap = new Bitmap(SellLabelImage.Width, SellLabelImage.Height);
			Graphics graphics2 = Graphics.FromImage(SellLabelBitmap);
			graphics2.DrawImage(SellLabelImage, new Rectangle(0, 0, SellLabelImage.Width, SellLabelImage.Height), 0, 0, SellLabelImage.Width, SellLabelImage.Height, GraphicsUnit.Pixel, imageAttributes);
			graphics2.Dispose();
			imageAttributes.Dispose();
			HoverCursor = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetCursor(__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Chart_BilletHoverCursor);
			SellActiveBackground = __n5edd23df8ede3d68730c487d.__n8b681d88d4d2aa027b330e6f.__nc40f237ecb5d282d7e79b498(__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Colors.ChartVisualTrading_sellBackgroundActiveColor);
			SellDefaultBackground = __n5edd23df8ede3d68730c487d.__n8b681d88d4d2aa027b330e6f.__nc40f237ecb5d282d7e79b498(__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Colors.ChartVisualTrading_sellBackgroundDefaultColor);
			SellBrushLight = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n61776ab794d9019e024ec175();
			SellBrushDark = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n4368a0bc304d8ac8b4345086();
			SellBrushAccent = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n440e4a4246a164d1a7eb3a86();
			BuyTextBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__nb181eab2da305471fc02981e();
			SellTextBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n11df9f1a6efcc8fcb78133d6();
			BuyActiveBackground = __n5edd23df8ede3d68730c487d.__n8b681d88d4d2aa027b330e6f.__nc40f237ecb5d282d7e79b498(__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Colors.ChartVisualTrading_buyBackgroundActiveColor);
			BuyDefaultBackground = __n5edd23df8ede3d68730c487d.__n8b681d88d4d2aa027b330e6f.__nc40f237ecb5d282d7e79b498(__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Colors.ChartVisualTrading_buyBackgroundDefaultColor);
			SellPenBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__nef2c1060a8c61d9938dfd55d();
			BuyPenBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n38118a147b415b34c82fe5cb();
			// These pens are created here and disposed on the next call. SellPenBrush and
			// BuyPenBrush are not disposed by this class.
			SellPen = new Pen(SellPenBrush);
			BuyPen = new Pen(BuyPenBrush);
			BuyFillBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n31056bee1544ed8c9d0285c2();
			SellFillBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n532e5a9d8874727198c777fd();
			BuyHoverBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__ne8114460985daeb40d49b809();
			SellHoverBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n2e8e8169c013cd5baf9f8a88();
			BuyOutlineBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__n86a96fce68eae95d4d38f7c8();
			SellOutlineBrush = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.Brushes.__nf46144202e2a2b4cb5da5449();
			ScalperPositionImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.scalper_position_white.png", false);
			ScalperOrderImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.scalper_order_white.png", false);
			// Clone gives this class its own copy, and that copy is the one DisposeResource frees
			// on the next call. The image returned by GetBitmap is left alone.
			SlTpImage = (Image)__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("components.sl_tp.10x14_tr_default.png", false).Clone();
			ThreeDotsImage = (Image)__n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("components.buttons.14x22_three_dots_button.png", false).Clone();
			CloseIconImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.icon_close.png", false);
			CloseLinkedIconImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.icon_close_linked.png", false);
			LinkedOrderIconImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.icon_linked_order.png", false);
			LinkepriviTecltIconImage = __n22a05ba3399ef1818feb1383.__nac80680fb670ddd05ad95656.__n1726a305706235c2965a0b20().__n499ae4182ea2f0d852ea6133.GetBitmap("p_visual_trading.icon_linked_order_alt.png", false);
			MoveCursor = g.ai.yh("p_visual_trading.cursor-move.png", 0, 0);
			MoveActiveCursor = g.ai.yh("p_visual_trading.cursor-move-active.png", 0, 0);
		}
		/// <summary>
		/// Unlike the mouse handlers, the setter only stores the value and sets no flag on a
		/// change.
		/// </summary>
		public virtual bool Hovered
		{
			get
			{
				return this.isHovered;
			}
			set
			{
				if (this.isHovered != value)
				{
					this.isHovered = value;
				}
			}
		}

		public virtual bool Visible
		{
			get
			{
				return true;
			}
		}

		internal override void SelectionChanged(ToolState state)
		{
		}

		/// <summary>
		/// Returns 0 when (x, y) hits fut.hua's client rectangle according to IsSelectCheck.
		/// Otherwise it returns -1, which includes the case where fut or fut.hua is null, as after
		/// Dispose.
		/// </summary>
		protected override int FindSelectedPoint(int x, int y)
		{
			if (this.fut != null && this.fut.hua != null && base.IsSelectCheck(x, y, this.fut.hua.ClientRectangle))
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Computes the profit an order or position would show at its open price shifted by offset,
		/// then formats it. When amount is not NaN, it replaces the item's own quantity. ordOrPos
		/// must be one of the two concrete types tested below, or the cast on the open-price line
		/// throws.
		/// </summary>
		public static string FormatOrderPrice(__n020def308be81b8a564d4735.__nbf16e170290ea0b11c3387fe ordOrPos, double offset, double amount = double.NaN)
		{
			bool plInQuoteCurrency = __n22a05ba3399ef1818feb1383.__n71987f956a71cf8c0ba7e9bf.__n8ceecee6df540fa968839fd6().__nb87e3826dd43b45f072ac44d.__na7cd2765edd6ed4577605c29("FUNCTION_PL_IN_QUOTE_CURRENCY");
			// The asset balance is looked up only in quote-currency mode and only when
			// __n1a4847ab647ae06113d3b4cd() returns a non-null value. It selects between the last
			// two formatting branches.
			AssetBalance assetBalance = (plInQuoteCurrency && ordOrPos.__n1a4847ab647ae06113d3b4cd() != null) ? ordOrPos.__n1a4847ab647ae06113d3b4cd().GetAssetBalanceByName(ordOrPos.__na4c459c828101668920746af().Exp2) : null;
			__n020def308be81b8a564d4735.__n0e9cf8044e192f315436c99a order = ordOrPos as __n020def308be81b8a564d4735.__n0e9cf8044e192f315436c99a;
			double openPrice = (order != null) ? order.__n1b376f6c257ac2be69cefb09() : ((__n020def308be81b8a564d4735.__n05da1e51003e46b29909d363)ordOrPos).__n1b376f6c257ac2be69cefb09();
			// Example: an open price of 1.2000 and an offset of 0.0050 give 1.2050 when
			// __n18119b8ae9bc2128179683e5() returns 10000, and 1.1950 otherwise.
			double targetPrice = (ordOrPos.__n18119b8ae9bc2128179683e5() == 10000) ? (openPrice + offset) : (openPrice - offset);
			// In quote-currency mode the cross price is fixed at 1.0; otherwise it is looked up.
			// In either mode, a position with a nonzero __nd37ac4d054ed74bd38ded0b8 overrides it
			// below.
			double crossPrice = plInQuoteCurrency ? 1.0 : ordOrPos.__n9322b001d64f45266f22399c().__n69916f8f1d1a218e0e4f23bd.GetCrossPrice(ordOrPos.__nfc96f4fcb3aeabd0f108c417.Exp2, ordOrPos.__n1a4847ab647ae06113d3b4cd().BaseCurrency, ordOrPos.__n18119b8ae9bc2128179683e5(), ordOrPos.__na4c459c828101668920746af().CrossRateForPositionsType);
			__n020def308be81b8a564d4735.__n05da1e51003e46b29909d363 position = ordOrPos as __n020def308be81b8a564d4735.__n05da1e51003e46b29909d363;
			if (position != null && position.__nd37ac4d054ed74bd38ded0b8 != 0.0)
			{
				crossPrice = position.__nd37ac4d054ed74bd38ded0b8;
			}
			double quantity = double.IsNaN(amount) ? ordOrPos.__ne220679c9d563fec5268a8d7() : amount;
			// All inputs are converted to decimal for the calculation, and only Item2 of the
			// returned pair is used as the profit.
			decimal profit = __n020def308be81b8a564d4735.__n84f6e5165bf8b347e7ca77ca.__n3075c5ced6a8812fc8e8fc9e(new __n020def308be81b8a564d4735.__n508d800a6c7a3a81e008d0dd(ordOrPos.__nfc96f4fcb3aeabd0f108c417, ordOrPos.__n1a4847ab647ae06113d3b4cd(), ordOrPos.__n18119b8ae9bc2128179683e5(), (decimal)quantity, (decimal)openPrice, (decimal)crossPrice, (decimal)targetPrice, null, null, ordOrPos.__n70aa2e203575343b5743e44d)).Item2;
			// There are three outputs. Outside quote-currency mode, the item's own formatter is
			// used. Inside it, the asset balance formats the value, or, when there is no asset
			// balance, the raw decimal is printed followed by a space and Exp2.
			if (!plInQuoteCurrency)
			{
				return ordOrPos.__n1a4847ab647ae06113d3b4cd().formatTruncatePrice((double)profit);
			}
			if (assetBalance == null)
			{
				return profit.ToString() + " " + ordOrPos.__na4c459c828101668920746af().Exp2;
			}
			return assetBalance.formatTruncatePrice((double)profit);
		}

		protected override int MinDistanceForStartMoving
		{
			get
			{
				return 5;
			}
		}

		/// <summary>
		/// Only after a successful base activation does this record the hit area under the pointer
		/// in his and the pointer's y in fqv.fsr. On failure neither value is touched.
		/// </summary>
		public override bool ProcessActivate(int x, int y, Rectangle screenRect)
		{
			if (base.ProcessActivate(x, y, screenRect))
			{
				((VisualTradingTool.SelectionState)this.fqu).his = this.GetCurrentSelection(x, y);
				this.fqv.fsr = y;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets e.fas only when the hit area changes, so moving within one area leaves the flag
		/// alone. OnMouseMove repeats the same logic.
		/// </summary>
		internal override void OnMouseEnter(ChartMouseArgs e)
		{
			VisualTradingTool.HitArea hitArea = this.GetCurrentSelection(e.Location.X, e.Location.Y);
			VisualTradingTool.SelectionState selection = (VisualTradingTool.SelectionState)this.fqu;
			if (selection.hit != hitArea)
			{
				selection.hit = hitArea;
				e.fas = true;
			}
		}

		internal override void OnMouseMove(ChartMouseArgs e)
		{
			VisualTradingTool.HitArea hitArea = this.GetCurrentSelection(e.Location.X, e.Location.Y);
			VisualTradingTool.SelectionState selection = (VisualTradingTool.SelectionState)this.fqu;
			if (selection.hit != hitArea)
			{
				selection.hit = hitArea;
				e.fas = true;
			}
		}

		/// <summary>
		/// Leaving always ends with hit set to None. The flag is set only if some area was hit
		/// before.
		/// </summary>
		internal override void OnMouseLeave(ChartMouseArgs e)
		{
			VisualTradingTool.SelectionState selection = (VisualTradingTool.SelectionState)this.fqu;
			if (selection.hit != VisualTradingTool.HitArea.None)
			{
				selection.hit = VisualTradingTool.HitArea.None;
				e.fas = true;
			}
		}

		internal virtual Cursor GetCursor(ChartMouseArgs e)
		{
			return null;
		}

		/// <summary>
		/// Reads the hit area stored by the mouse handlers. Only TrailingStop, StopLoss and
		/// TakeProfit produce a tooltip, each with text fetched by resource key and an empty
		/// rectangle.
		/// </summary>
		internal virtual TooltipInfo GetTooltip(ChartMouseArgs e)
		{
			switch (((VisualTradingTool.SelectionState)this.fqu).hit)
			{
			case VisualTradingTool.HitArea.TrailingStop:
				return new TooltipInfo(__n5edd23df8ede3d68730c487d.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("TradeTool.Trailing Stop"), (__n5f024f9269a7ff0a52a5d4b3.__n9b41ff996e3d8e087b05c766)4, default(Rectangle));
			case VisualTradingTool.HitArea.StopLoss:
				return new TooltipInfo(__n5edd23df8ede3d68730c487d.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("TradeTool.Drag to set SL order"), (__n5f024f9269a7ff0a52a5d4b3.__n9b41ff996e3d8e087b05c766)4, default(Rectangle));
			case VisualTradingTool.HitArea.TakeProfit:
				return new TooltipInfo(__n5edd23df8ede3d68730c487d.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("TradeTool.Drag to set TP order"), (__n5f024f9269a7ff0a52a5d4b3.__n9b41ff996e3d8e087b05c766)4, default(Rectangle));
			default:
				return null;
			}
		}

		/// <summary>
		/// Only clears fut, after which FindSelectedPoint returns -1. The shared static resources
		/// stay in place for the other tools.
		/// </summary>
		public virtual void Dispose()
		{
			this.fut = null;
		}
	}
}
