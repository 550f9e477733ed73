/*
 * Defines the tool rows drawn in the scalper DOM's mouse-trading area and how they combine.
 * CreateTool turns an order into a single tool, ToolGroupBase.AddTool collects tools of its type
 * into a group, and a tool of a different type promotes the group to a DualToolPanel, which keeps
 * non-position tools in its left group and positions in its right group. AddTool and RemoveTool
 * return the object that should now stand in the caller's place, so callers keep the return value.
 * State flows down from a parent to its children on set and up from the first active child on get.
 * Drawing lays the buttons out from the right edge and the icon and text from the left.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using App.Scalper.Rendering;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element.Scalper.Renderers;
using com.TalnoNor.Trading.util;
using OrderEntry2;

namespace App.Scalper
{
	internal abstract class VisualToolBase : Localization.IVisualTool, IDisposable {

		/// <summary>
		/// Icons shared by every tool instance; the static constructor fills them and refills them
		/// whenever the theme changes.
		/// </summary>
		protected static Bitmap positionIcon;
		protected static Bitmap orderIcon;
		protected static Bitmap closeIcon;
		protected static Bitmap arrowIcon;

		/// <summary>
		/// State set directly on this tool; the getter reports it only when no child is active.
		/// </summary>
		private ToolButtonState storedState;

		protected SolidBrush textBrush;
		protected StringFormat textFormat;
		protected MouseTradingRenderer renderer;
		/// <summary>
		/// Optional children; the State setter copies the value to each one, and the getter lets
		/// the first active one override the stored state. Entries that are this same tool are
		/// skipped by both accessors, so a tool listed among its own children does not recurse.
		/// </summary>
		internal List<VisualToolBase> childTools;

		/// <summary>
		/// Identity used by RemoveTool; it is null here, so two tools that do not override it
		/// compare as equal.
		/// </summary>
		public virtual string Id {
			get {
				return null;
			}
		}

		public virtual ToolButtonState State {
			get {
				if(this.childTools != null) {
					// Example: children in NONE and CLOSE report CLOSE; when all are NONE the
					// stored state is returned.
					VisualToolBase activeChild = this.childTools.FirstOrDefault(
						tool => !object.ReferenceEquals(tool, this) && tool.State!=ToolButtonState.NONE);
					if(activeChild != null) {
						return activeChild.State;
					}
				}

				return this.storedState;
			}
			set {
				this.storedState = value;

				if(this.childTools != null) {
					foreach(var child in this.childTools) {
						if(!object.ReferenceEquals(child, this)) {
							// Setting a child goes through its own State setter, so nested groups
							// are updated all the way down.
							child.State = this.storedState;
						}
					}
				}
			}
		}

		public MouseTraidingRendererType RendererType {
			get {
				return this.renderer.RendererType;
			}
		}

		protected Account Account {
			get {
				return this.renderer.Account;
			}
		}

		public virtual bool AllowDrag {
			get {
				return false;
			}
		}

		public virtual bool AllowClose {
			get {
				return true;
			}
		}

		/// <summary>
		/// Runs once before any tool is first used; registering initBitmaps as a theme handler
		/// keeps the shared icons in step with the active theme.
		/// </summary>
		static VisualToolBase() {
			initBitmaps();
			AppContext2.ThemeManager.Current2().AddThemeChangedHandler(initBitmaps);
		}

		public VisualToolBase(MouseTradingRenderer traidingRenderer) {
			this.renderer = traidingRenderer;
		}

		public virtual void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam) {
		}

		public virtual void ThemeChanged() {
			// Cloned so that the flags set here do not change the shared default format; text
			// stays on one line and ends in an ellipsis when it does not fit.
			this.textFormat = (StringFormat)Utils.DefaultStringFormat.Clone();
			this.textFormat.FormatFlags|=StringFormatFlags.NoWrap;
			this.textFormat.Trimming=StringTrimming.EllipsisCharacter;

			this.textBrush = new SolidBrush(Color.White);
		}

		private static void initBitmaps() {
			positionIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.scalper_position_white.png", false);
			orderIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.scalper_order_white.png", false);
			closeIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.scalper_mouse_trading_close.png", false);
			arrowIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.arrow_down.png", false);
		}

		/// <summary>
		/// Default for a single tool: adding yields the new tool in place of this one, while group
		/// classes override this to merge.
		/// </summary>
		public virtual VisualToolBase AddTool(VisualToolBase newTool) {
			return newTool;
		}

		public virtual VisualToolBase RemoveTool(VisualToolBase toolToRemove) {
			// Returns null when the removed tool has this tool's Id, meaning the slot is now
			// empty; otherwise this tool stays.
			return this.Id==toolToRemove.Id ? null : this;
		}

		/// <summary>
		/// Maps an order to its row: positions to PositionTool, exit orders to a stop-loss or
		/// take-profit tool tied to parent, and other orders to OrderTool.
		/// </summary>
		public static VisualToolBase CreateTool(Calendar.Order order, Calendar.Order parent, MouseTradingRenderer traidingRenderer) {
			VisualToolBase tool = null;

			if(order is Calendar.IPosition) {
				tool = new PositionTool(order as Calendar.IPosition, traidingRenderer);
			} else if(order.GetOrderTypeCode()==10076) {
				tool = null;
			} else if(order.IsExitOrder()) {
				if(order.IsStopLoss()) {
					return new StopLossOrderRow(order, parent, traidingRenderer);
				}
				return new TakeProfitTool(order, parent, traidingRenderer);
			} else {
				tool = new OrderTool(order, traidingRenderer);
			}

			return tool;
		}

		public virtual bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController) {
			return false;
		}

		public virtual VisualToolBase ProcessAdditionalButtonClick(Point location, Rectangle cellRect, VisualTradingController visualTradingController) {
			return null;
		}

		public virtual VisualToolBase CreateSLTool() {
			return null;
		}

		public virtual VisualToolBase CreateTPTool() {
			return null;
		}

		/// <summary>
		/// The default drag target is the tool itself; OrderToolBase may return a new SL or TP tool
		/// instead.
		/// </summary>
		public virtual VisualToolBase GetDragTool(Point location, Rectangle cellRect) {
			return this;
		}

		/// <summary>
		/// Hover lasts while the pointer stays in the cell; OrderToolBase widens this to the TP and
		/// SL tabs.
		/// </summary>
		public virtual bool StillHover(Point location, Rectangle cellRect) {
			return cellRect.Contains(location);
		}

		public virtual bool IsValidNewPrice(double newPrice) {
			return true;
		}

		public virtual bool IsIconArea(int x) {
			return false;
		}

		public virtual bool IsButtonArea(int x) {
			return false;
		}

		public virtual void Dispose() {
			this.textBrush?.Dispose();
			this.textFormat?.Dispose();
		}
	}

	/// <summary>
	/// Holds two groups side by side in one cell: non-position tools on the left and position tools
	/// on the right.
	/// </summary>
	internal class DualToolPanel : VisualToolBase {

		private ToolGroup2 primaryTool;
		private ToolGroup secondaryTool;

		public override ToolButtonState State {
			get {
				return base.State;
			}
			set {
				base.State=value;

				// The value is pushed to both groups directly, in addition to any childTools
				// handled by the base setter.
				this.primaryTool.State=value;
				this.secondaryTool.State=value;
			}
		}

		public DualToolPanel(MouseTradingRenderer traidingRenderer)
			: base(traidingRenderer) {

		}

		public override void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam) {
			base.Draw(gr, cellRect, advParam);

			// The left half takes half the width. The right half starts 2 pixels further on and
			// takes what is left of the cell, for example 100 gives 0..50 and
			// 52..100.
			int widthForOne = cellRect.Width / 2;
			Rectangle compositeRect = new Rectangle(cellRect.X, cellRect.Y, widthForOne, cellRect.Height);
			Rectangle stopRect = new Rectangle(cellRect.X + widthForOne + 2, cellRect.Y, cellRect.Width - widthForOne - 2, cellRect.Height);

			this.primaryTool.Draw(gr, compositeRect, advParam);
			this.secondaryTool.Draw(gr, stopRect, advParam);
		}

		public override VisualToolBase AddTool(VisualToolBase newTool) {
			// Positions go to the secondary group and everything else to the primary group, each
			// group created on first use; the panel itself is returned so it stays in place.
			if(newTool is PositionTool) {
				if(this.secondaryTool==null) {
					this.secondaryTool=new ToolGroup(this.renderer);
				}

				this.secondaryTool.AddTool(newTool);
			} else {
				if(this.primaryTool==null) {
					this.primaryTool=new ToolGroup2(this.renderer);
				}

				this.primaryTool.AddTool(newTool);
			}

			return this;
		}

		public override VisualToolBase RemoveTool(VisualToolBase toolToRemove) {
			if(toolToRemove is PositionTool) {
				this.secondaryTool.RemoveTool(toolToRemove);
			} else {
				this.primaryTool.RemoveTool(toolToRemove);
			}

			// When one side is empty after the removal, RemoveTool is called again on the
			// remaining group so that its result, rather than the panel, replaces the panel.
			if(this.secondaryTool.Count==0) {
				return this.primaryTool.RemoveTool(toolToRemove);
			}
			if(this.primaryTool.Count==0) {
				return this.secondaryTool.RemoveTool(toolToRemove);
			}

			return this;
		}

		public override VisualToolBase ProcessAdditionalButtonClick(Point location, Rectangle cellRect, VisualTradingController visualTradingController) {
			Rectangle widthForOne = cellRect;
			// Click areas match the drawn halves, for example 100 gives 0..50 and 52..100;
			// clicks on the right are shifted left by half the width plus the 2-pixel gap into
			// the secondary group's coordinates.
			widthForOne.Width=cellRect.Width / 2;

			if(location.X<widthForOne.Width) {
				return this.primaryTool.ProcessAdditionalButtonClick(location, widthForOne, null);
			}

			Point retarted = new Point(location.X - widthForOne.Width - 2, location.Y);
			widthForOne.Width=cellRect.Width - widthForOne.Width - 2;
			return this.secondaryTool.ProcessAdditionalButtonClick(retarted, widthForOne, null);
		}

		public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController) {
			int widthForOne = cellRectWidth / 2;

			// This uses the same split as Draw: clicks left of half the width go to the primary
			// group with half the width, and other clicks are shifted by half plus the 2-pixel
			// gap; for width 100, x 60 becomes 8 in a 48-pixel group.
			if(location.X<widthForOne) {
				return this.primaryTool.ProcessButtonXClick(location, widthForOne, visualTradingController);
			}

			Point retarded = new Point(location.X - widthForOne - 2, location.Y);
			return this.secondaryTool.ProcessButtonXClick(retarded, cellRectWidth - widthForOne - 2, visualTradingController);
		}
	}

	/// <summary>
	/// Base for rows with a close button, an optional extra button, a left icon and info text
	/// filling the rest of the cell.
	/// </summary>
	internal abstract class ButtonedToolBase : VisualToolBase {

		/// <summary>
		/// When set, Draw paints the row gray instead of using the idle or active brush.
		/// </summary>
		protected bool isDisabled;
		protected SolidBrush idleBrush;
		protected SolidBrush activeBrush;
		/// <summary>
		/// Left edge of the icon from the last Draw that had room for it; it stays -1 until then.
		/// </summary>
		protected int iconLeft;
		/// <summary>
		/// Callback run by ToolGroupBase.RemoveTool when a group shrinks to one tool or none.
		/// </summary>
		internal Action removeTools;
		/// <summary>
		/// Rectangle of the last button drawn; for groups that is the arrow button, since it is
		/// drawn after the close button.
		/// </summary>
		protected Rectangle buttonRect;

		public virtual int Count {
			get {
				return 1;
			}
		}

		protected virtual string ToolInfoText {
			get {
				return string.Empty;
			}
		}

		public override bool IsIconArea(int x) {
			// With the default IconWidth of int.MaxValue and iconLeft at -1, any x from 0 upward
			// counts as icon area.
			return x>this.iconLeft && x<this.IconWidth + this.iconLeft;
		}

		protected virtual int IconWidth {
			get {
				return int.MaxValue;
			}
		}

		public ButtonedToolBase(MouseTradingRenderer traidingRenderer)
			: base(traidingRenderer) {
			this.iconLeft = -1;
		}

		public override void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam) {
			base.Draw(gr, cellRect, advParam);
			// Idle brush when the state is NONE and active brush otherwise; the disabled flag
			// overrides both with gray.
			SolidBrush backBrush = this.State==ToolButtonState.NONE ? this.idleBrush : this.activeBrush;

			int leftX = cellRect.X;
			int restWidth = cellRect.Width;

			if(this.isDisabled) {
				backBrush=(SolidBrush)Brushes.Gray;
			}

			// Buttons are drawn first from the right edge, each taking 16 pixels from restWidth.
			// Example with width 100 for a group: close button at 84..100, arrow at 68..84, icon
			// at 0..40 and text at 41..68.
			this.DrawXButton(gr, cellRect, backBrush, ref restWidth);
			this.DrawAdditionalButton(gr, cellRect, backBrush, ref restWidth);

			// The icon is drawn only when the remaining width exceeds IconWidth, which never holds
			// for the default int.MaxValue.
			if(restWidth>this.IconWidth) {
				this.iconLeft=leftX;
				Rectangle iconRect = new Rectangle(leftX, cellRect.Y, this.IconWidth, cellRect.Height);
				this.DrawIcon(gr, backBrush, iconRect);
				leftX+=this.IconWidth + 1;
				restWidth-=this.IconWidth + 1;
			}

			// Clamped at 0 because the buttons and icon can take more than the cell width.
			Rectangle restRect = new Rectangle(leftX, cellRect.Y, Math.Max(0, restWidth), cellRect.Height);

			if(restRect.Width>0) {
				gr.FillRectangle(backBrush, restRect);

				string infoText = this.ToolInfoText;

				if(!string.IsNullOrEmpty(infoText)) {
					if(gr.MeasureString(infoText, this.renderer.SummaryFont).Width>restRect.Width) {
						// When the text overflows while idle, the text width never grows past
						// the space left, so the text is clipped before it reaches the buttons.
						if(this.State==ToolButtonState.NONE && this.IconWidth<cellRect.Width) {
							restRect.Width=Math.Min(restRect.Width, cellRect.Width=cellRect.Width-(this.IconWidth + 1));
						}
					}

					gr.DrawString(infoText, this.renderer.SummaryFont, this.textBrush, restRect, this.textFormat);
				}
			}
		}

		protected virtual void DrawXButton(Graphics gr, Rectangle cellRect, SolidBrush	backBrush, ref int restWidth) {
			this.DrawButton(gr, cellRect, backBrush, ref restWidth, VisualToolBase.closeIcon);
		}

		protected virtual void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth) {

		}

		public override bool IsButtonArea(int x) {
			return this.buttonRect.Left<x && x<this.buttonRect.Right;
		}

		protected virtual void DrawButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth, Image buttonImage) {
			// Outside CLOSE the button is 16 pixels wide and covers the gap to the next element;
			// in CLOSE it is 15 pixels wide and the gap shows as a separator. Either way 16 pixels
			// are taken from restWidth.
			int addWidth = this.State!=ToolButtonState.CLOSE ? 1 : 0;

			this.buttonRect=new Rectangle(cellRect.Left + restWidth - 15 - addWidth, cellRect.Y, 15 + addWidth, cellRect.Height);

			gr.FillRectangle(backBrush, this.buttonRect);

			// The image is drawn only in CLOSE state, centered in the button and one pixel lower.
			if(this.State==ToolButtonState.CLOSE) {
				Rectangle closeRect = new Rectangle(this.buttonRect.X + (this.buttonRect.Width - buttonImage.Width) / 2,
													this.buttonRect.Y + (this.buttonRect.Height - buttonImage.Height) / 2 + 1,
													buttonImage.Width, buttonImage.Height);
				gr.DrawImageUnscaled(buttonImage, closeRect);
			}

			restWidth-=15 + 1;
		}

		protected virtual void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect) {
			gr.FillRectangle(backBrush, iconRect);
		}

		public virtual void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice) {

		}

		public virtual void DrawInnerTools(Graphics gr, Rectangle drawingRectangele, int height, DrawContext advParam) {

		}

		public virtual VisualToolBase GetToolByIndex(int index) {
			return null;
		}
	}

	/// <summary>
	/// Adds the TP and SL tabs that appear beside a single order or position row, from which a new
	/// take-profit or stop-loss can be dragged out.
	/// </summary>
	internal abstract class OrderToolBase : ButtonedToolBase {

		private SolidBrush lightBrush;
		private SolidBrush darkBrush;

		/// <summary>
		/// The order the tabs belong to: an OrderTool's BasicOrder, else a PositionTool's Position,
		/// else null.
		/// </summary>
		protected virtual Calendar.Order ParentOrder {
			get {
				Calendar.Order parentOrder = (this as OrderTool)?.BasicOrder;

				if(parentOrder==null) {
					if(this is PositionTool == false) {
						return null;
					}

					parentOrder=(this as PositionTool).Position;
				}

				return parentOrder;
			}
		}

		public virtual bool AllowSL {
			get {
				// The order service is asked again on every read, so each Draw and GetDragTool
				// call queries it.
				return AppContext2.OrderService.CanCreateStopLoss(ParentOrder).Allowed;
			}
		}

		public virtual bool AllowTP {
			get {
				return AppContext2.OrderService.CanCreateTakeProfit(ParentOrder).Allowed;
			}
		}

		public OrderToolBase(MouseTradingRenderer traidingRenderer)
			: base(traidingRenderer) {

		}

		public override void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam) {
			base.Draw(gr, cellRect, advParam);

			// Tabs are shown only while the row is in CLOSE state and not being dragged, and only
			// for a leg that has neither an attached order nor a price.
			if(this.ParentOrder != null)
				if(this.State==ToolButtonState.CLOSE) {
					if(advParam==null || advParam.Mode != DrawMode.Dragging) {
						Calendar.Order parentOrder = this.ParentOrder;

						// TOP renderers put TP above the row and SL below it, and the other type
						// flips them; each tab is 22 pixels wide and one row high.
						if(this.RendererType==MouseTraidingRendererType.TOP) {
							if(parentOrder.GetTakeProfitOrder()==null && double.IsNaN(parentOrder.GetTakeProfitPrice()) && this.AllowTP) {
								Rectangle tpRect = new Rectangle(cellRect.X, cellRect.Y - cellRect.Height, 22, cellRect.Height);
								gr.FillRectangle(this.lightBrush, tpRect);
								gr.DrawString("TP", this.renderer.SummaryFont, this.darkBrush, tpRect, this.textFormat);
							}

							if(parentOrder.GetStopLossOrder()==null && double.IsNaN(parentOrder.GetStopLossPrice()) && this.AllowSL) {
								Rectangle slRect = new Rectangle(cellRect.X, cellRect.Y + cellRect.Height, 22, cellRect.Height);
								gr.FillRectangle(this.lightBrush, slRect);
								gr.DrawString("SL", this.renderer.SummaryFont, this.darkBrush, slRect, this.textFormat);
							}
						} else {
							if(parentOrder.GetTakeProfitOrder()==null && double.IsNaN(parentOrder.GetTakeProfitPrice()) && this.AllowTP) {
								Rectangle tpRect = new Rectangle(cellRect.X, cellRect.Y + cellRect.Height, 22, cellRect.Height);
								gr.FillRectangle(this.lightBrush, tpRect);
								gr.DrawString("TP", this.renderer.SummaryFont, this.darkBrush, tpRect, this.textFormat);
							}

							if(parentOrder.GetStopLossOrder()==null && double.IsNaN(parentOrder.GetStopLossPrice()) && this.AllowSL) {
								Rectangle slRect = new Rectangle(cellRect.X, cellRect.Y - cellRect.Height, 22, cellRect.Height);
								gr.FillRectangle(this.lightBrush, slRect);
								gr.DrawString("SL", this.renderer.SummaryFont, this.darkBrush, slRect, this.textFormat);
							}
						}
					}
				}
		}

		public override VisualToolBase GetDragTool(Point location, Rectangle cellRect) {
			Calendar.Order parentOrder = this.ParentOrder;

			bool hasTP = parentOrder.GetTakeProfitOrder()!=null || !double.IsNaN(parentOrder.GetTakeProfitPrice());
			bool hasSL = parentOrder.GetStopLossOrder()!=null || !double.IsNaN(parentOrder.GetStopLossPrice());
			// The bands are one row high, directly above and below the cell. Example: Top 100 and
			// Height 20 give the band above for y 81..99 and the band below for y 120..139.
			bool isHoverTP = location.Y<cellRect.Top && cellRect.Top - location.Y<cellRect.Height;
			bool isHoverSL = location.Y>=cellRect.Bottom && location.Y - cellRect.Bottom<cellRect.Height;

			// The band above maps to TP and the band below to SL for TOP renderers, matching the
			// tabs drawn by Draw; other types swap them.
			if(this.RendererType==MouseTraidingRendererType.TOP) {
				if(isHoverTP && !hasTP && this.AllowTP) {
					return createTP();
				}
				if(isHoverSL && !hasSL && this.AllowSL) {
					return createSL();
				}
			} else {
				if(isHoverTP && !hasSL && this.AllowSL) {
					return createSL();
				}
				if(isHoverSL && !hasTP && this.AllowTP) {
					return createTP();
				}
			}

			// Outside the tabs, a drag starts only from inside the cell; otherwise the result is
			// null.
			if(cellRect.Contains(location)) {
				return base.GetDragTool(location, cellRect);
			}

			return null;
		}

		private VisualToolBase createSL() {
			// The returned tool is in creation mode and holds, as its child, a second row built
			// with the renderer's ToolActions, so State set on it also reaches that child.
			return new StopLossOrderRow(null, this.ParentOrder, this.renderer) {
				childTools=new List<VisualToolBase>() { new StopLossOrderRow(null, this.ParentOrder, this.renderer.ToolActions) },
				IsTPSLCreationMode=true
			};
		}

		private VisualToolBase createTP() {
			return new TakeProfitTool(null, this.ParentOrder, this.renderer) {
				childTools=new List<VisualToolBase>() { new TakeProfitTool(null, this.ParentOrder, this.renderer.ToolActions) },
				IsTPSLCreationMode=true
			};
		}

		public override bool StillHover(Point location, Rectangle cellRect) {
			if(base.StillHover(location, cellRect)) {
				return true;
			}

			// Keeps hover while the pointer is over a tab: x from 1 to 21 pixels right of the left
			// edge and y in the band above or below the cell.
			if(location.X>cellRect.Left && location.X - cellRect.Left<22) {
				if(location.Y<cellRect.Top && cellRect.Top - location.Y<cellRect.Height) {
					return true;
				}

				if(location.Y>=cellRect.Bottom && location.Y - cellRect.Bottom<cellRect.Height) {
					return true;
				}
			}

			return false;
		}

		public override void ThemeChanged() {
			base.ThemeChanged();

			this.lightBrush=new SolidBrush(Color.FromArgb(202, 202, 202));
			this.darkBrush=new SolidBrush(Color.FromArgb(103, 103, 103));
		}
	}

	/// <summary>
	/// Stacks tools of one type behind a single row that shows their count, a type icon and an
	/// arrow button; DrawInnerTools draws the members.
	/// </summary>
	internal abstract class ToolGroupBase<VisualTradingToolType> : ButtonedToolBase where VisualTradingToolType : ButtonedToolBase {

		protected List<VisualTradingToolType> toolList;

		public override int Count {
			get {
				return this.toolList.Count;
			}
		}

		/// <summary>
		/// Fixed at 40 pixels: 17 for the count text, then the image 2 pixels after it.
		/// </summary>
		protected override int IconWidth {
			get {
				return 40;
			}
		}

		protected virtual Image Image {
			get {
				return null;
			}
		}

		public ToolGroupBase(MouseTradingRenderer traidingRenderer)
			: base(traidingRenderer) {
			this.toolList=new List<VisualTradingToolType>();

			// The brushes depend on RendererType, which reads the renderer set by the base
			// constructor, so they are ready before the first Draw.
			this.ThemeChanged();
		}

		public override void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam) {
			base.Draw(gr, cellRect, advParam);
		}

		public override void DrawInnerTools(Graphics gr, Rectangle drawingRectangele, int height, DrawContext advParam) {
			// Draws members top to bottom, each one height pixels high with a 1-pixel gap; for
			// height 20 they start 0, 21 and 42 pixels from the top.
			int y = drawingRectangele.Top;

			foreach(VisualTradingToolType child in this.toolList) {
				Rectangle rect = new Rectangle(drawingRectangele.X, y, drawingRectangele.Width, height);
				child.Draw(gr, rect, advParam);
				y+=height + 1;
			}
		}

		public override void ThemeChanged() {
			base.ThemeChanged();

			// Blue shades for TOP renderers and red shades for the other type.
			this.idleBrush=new SolidBrush(this.RendererType==MouseTraidingRendererType.TOP ? Color.FromArgb(30, 81, 134) : Color.FromArgb(113, 42, 42));
			this.activeBrush=new SolidBrush(this.RendererType==MouseTraidingRendererType.TOP ? Color.FromArgb(49, 135, 223) : Color.FromArgb(190, 70, 70));
		}

		protected override void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect) {
			gr.FillRectangle(backBrush, iconRect);

			Rectangle countRect = new Rectangle(iconRect.X, iconRect.Y, iconRect.Width - 23, iconRect.Height);
			// Counts above 99 are shown as 99+ to fit the 17-pixel text area.
			string countText = this.Count<=99 ? this.Count.ToString() : "99+";
			gr.DrawString(countText, this.renderer.SummaryFont, this.textBrush, countRect, this.textFormat);

			Image img = this.Image;

			if(img!=null) {
				gr.DrawImage(img, countRect.Right + 2, iconRect.Y + (iconRect.Height - img.Height) / 2);
			}
		}

		protected override void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth) {
			this.DrawButton(gr, cellRect, backBrush, ref restWidth, VisualToolBase.arrowIcon);
		}

		public override VisualToolBase AddTool(VisualToolBase newTool) {
			// A tool of another type turns the group into a DualToolPanel holding the new tool and
			// every current member; the caller must store the returned panel in place of this
			// group.
			if(newTool is VisualTradingToolType == false) {
				DualToolPanel bigTool = new DualToolPanel(this.renderer);
				bigTool.AddTool(newTool);

				foreach(VisualTradingToolType child in this.toolList) {
					bigTool.AddTool(child);
				}

				return bigTool;
			}

			// Adding a member that is already in the list leaves the list unchanged.
			if(newTool is VisualTradingToolType && !this.toolList.Contains(newTool as VisualTradingToolType)) {
				this.toolList.Add(newTool as VisualTradingToolType);
			}
			return this;
		}

		public override VisualToolBase RemoveTool(VisualToolBase toolToRemove) {
			if(toolToRemove is VisualTradingToolType) {
				this.toolList.Remove(toolToRemove as VisualTradingToolType);
			}

			// Two or more members keep the group. With one member the group ends and that tool is
			// returned to stand alone, and with none the result is null; removeTools runs in both
			// of these last cases.
			if(this.toolList.Count>1) {
				return this;
			}

			if(this.toolList.Count==1) {
				this.removeTools?.Invoke();
				return this.toolList.First();
			}

			this.removeTools?.Invoke();
			return null;
		}

		public override VisualToolBase ProcessAdditionalButtonClick(Point location, Rectangle cellRect, VisualTradingController visualTradingController) {
			// Matches the arrow button drawn just left of the close button, measured from the
			// cell's left edge; for width 100 that is x 71..84.
			if(location.X>cellRect.Width - 30 && location.X<cellRect.Width - 15) {
				return this;
			}

			return null;
		}

		public override VisualToolBase GetToolByIndex(int index) {
			// An index outside the member list throws.
			return this.toolList[index];
		}

		public override bool IsButtonArea(int x) {
			return this.buttonRect.Left<x && x<this.buttonRect.Right * 2;
		}

		public override ToolButtonState State {
			get { 
				// Members are checked here instead of childTools, so an active member decides the
				// group's state, while the setter keeps the base behavior.
				VisualTradingToolType child = this.toolList.FirstOrDefault(
					tool => !ReferenceEquals(tool, this) && tool.State!=ToolButtonState.NONE);
				if(child!=null) {
					return child.State;
				}
				return base.State; 
			}
			set {
				base.State=value;
			} 
		}
	}
}
