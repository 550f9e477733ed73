/*
 * Builds the hoverable tools that the scalper's mouse-trading view draws for positions and
 * protective orders, and merges tools that share one cell. CreateTool turns an order or position
 * into a tool. AddTool and RemoveTool each return the tool that should now occupy the cell:
 * itself, a new container, a single survivor or null. A SplitTool puts an order group on the left
 * and a PositionGroupTool on the right. IconTool lays out each cell from the right edge: close
 * button, an optional extra button, an icon, then info text. Hover state spreads through linked
 * tools; images and brushes are rebuilt on theme change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.TalnoNor.Trading.account.tools;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.assets;
using com.TalnoNor.Trading.controllers;
using com.TalnoNor.Trading.account.positions;
using com.TalnoNor.Trading.controls.element.Scalper.Renderers;
using trading.pkg.com.TalnoNor.TalnoNorTrading;

namespace Scalper
{
    internal partial class PositionTool : OrderLevelTool
    {
        /// <summary>
        /// Identity of the tool. RemoveTool compares it, and AddTool uses it to treat a second tool
        /// for the same position as a replacement rather than a new group member.
        /// </summary>
        public override string Id
        {
            get
            {
                return position.GetId();
            }
        }

        /// <summary>
        /// Empty without a position. A currency-priced instrument is formatted with the cached
        /// asset of the position's currency; when that asset is missing, the price gets two
        /// decimals plus the currency code, e.g. 1234.5 in USD gives "1,234.50 USD" under comma
        /// grouping. Any other instrument uses the account's truncating formatter.
        /// </summary>
        protected override string ToolInfoText
        {
            get
            {
                if (position == null)
                {
                    return string.Empty;
                }

                double price = Price;
                if (position.GetInstrument().IsCurrencyPriced)
                {
                    var asset = global::Charting.UserSession.Current
                        .DCache.FindAssetByName(position.GetCurrency());
                    if (asset == null)
                    {
                        return $"{price:N2} {position.GetCurrency()}";
                    }
                    else
                    {
                        return asset.formatPrice(price);
                    }
                }
                else
                {
                    return position.GetAccount().formatTruncatePrice(price);
                }                    
            }
        }

        /// <summary>
        /// Falls back to 0 when there is no position. PositionGroupTool sums these values for its
        /// own info text.
        /// </summary>
        public double Price
        {
            get
            {
                return position?.GetPrice(true) ?? 0d;
            }
        }

        /// <summary>
        /// Replaces the int.MaxValue default, so IconTool.Draw shows the icon once more than 22 px
        /// remain after the buttons.
        /// </summary>
        protected override int IconWidth
        {
            get
            {
                return 22;
            }
        }

        /// <summary>
        /// Returns the IsBlocked flag of the close check for this single position.
        /// ProcessButtonXClick sends a close request only when this is true.
        /// </summary>
        public override bool AllowClose
        {
            get
            {
                return TradeHistory.TradeAllowance
                    .CanClosePositions(new[] { this.position }, true).IsBlocked;
            }
        }
        /// <summary>
        /// The position must be stored before ThemeChanged runs, because ThemeChanged reads its
        /// side to pick the brushes that the first Draw needs.
        /// </summary>
        public PositionTool(OrderTypes.Position2 position, ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
        {
            this.position = position;

            ThemeChanged();
        }

        /// <summary>
        /// The inactive brush is used while State is Normal and the active one otherwise; both come
        /// from one pair of colours when the side equals 10000 and from another pair for any other
        /// side.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            inactiveBrush = new SolidBrush(position.GetSide() == 10000 ? Color.FromArgb(30, 81, 134) : Color.FromArgb(113, 42, 42));
            activeBrush = new SolidBrush(position.GetSide() == 10000 ? Color.FromArgb(49, 135, 223) : Color.FromArgb(190, 70, 70));
        }

        /// <summary>
        /// Centres the shared position image in the icon area; e.g. a 22 px wide area and a 16 px
        /// image put the image 3 px from the left.
        /// </summary>
        protected override void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect)
        {
            gr.FillRectangle(backBrush, iconRect);
            var positionIcon = BaseTradingTool.positionImage;
            gr.DrawImage(positionIcon, iconRect.X + (iconRect.Width - positionIcon.Width) / 2, iconRect.Y + (iconRect.Height - positionIcon.Height) / 2);
        }

        /// <summary>
        /// An order joining this position creates a split cell with both. A position with the same
        /// Id replaces this tool. A different position creates a group holding both. Any other tool
        /// goes to the base, which returns the new tool.
        /// </summary>
        public override BaseTradingTool AddTool(BaseTradingTool newTool)
        {
            if (newTool is OrderTool)
            {
                SplitTool uTool = new SplitTool(this.renderer);
                uTool.AddTool(newTool);
                uTool.AddTool(this);
                return uTool;
            }else if (newTool is PositionTool)
            {
                if (position.GetId() == ((PositionTool)newTool).position.GetId())
                {
                    return newTool;
                }
                var newtool = new PositionGroupTool(this.renderer);
                newtool.AddTool(newTool);
                newtool.AddTool(this);
                return newtool;
            }
            return base.AddTool(newTool);
        }

        /// <summary>
        /// The close zone is the rightmost 15 px, with both bounds exclusive; for a width of 100
        /// that is X 86 to 99. A hit returns true even when no close request is sent, so the click
        /// still counts as handled.
        /// </summary>
        public override bool ProcessButtonXClick(Point location, int cellRectWidth, Resources.VisualTradingController visualTradingController)
        {
            if (location.X > (cellRectWidth - 15) && location.X < (cellRectWidth))
            {
                if (this.AllowClose && visualTradingController != null)
                {
                    visualTradingController.VisualTrading(position, ChartStyles.VisualTradingAction.PositionClose, null);
                }                
                return true;
            }
            return false;
        }
    }
    internal abstract partial class BaseTradingTool : Resources.IVisualTradingTool, IDisposable
    //IVisualTradingTool - это интерфейс который содержит все кнопки которые нажимаются когда мы наводим мышку на инструмент (перетаскивание, закрытие, sl, tp и прочий функционал)
    {
        public MouseTraidingRendererType RendererType
        { //свойство возвращающее тип терминала (СЛТП или КЛАССИЧЕСКИЙ)
            get { return renderer.RendererType; }
        }
        /// <summary>
        /// Taken from the renderer on each access, so it follows the renderer's current account.
        /// </summary>
        protected Account Account
        {
            get { return renderer.Account; }
        }
        
        /// <summary>
        /// With the null default, RemoveTool on two tools that both return null Ids treats them as
        /// equal, because two null strings compare equal.
        /// </summary>
        public virtual string Id
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// The getter reports the first linked tool, other than this one, that is not Normal, and
        /// otherwise its own state. The setter stores the value and pushes it to every other linked
        /// tool, so a tool and its linked copy hover together.
        /// </summary>
        public virtual ToolState State /// Возвращает состояние инструмента или задает его (например когда на него наводим курсор то State = HOVER)
        {
            get
            {
                if (linkedTools != null)
                {
                    var innerToolHovered = linkedTools.FirstOrDefault((tool) => { return tool != this && tool.State != ToolState.Normal; });
                    if (innerToolHovered != null)
                    {
                        return innerToolHovered.State;
                    }
                }

                return state;
            }
            set
            {
                state = value;
                if (linkedTools != null)
                {
                    foreach (var tool in linkedTools)
                    {
                        if (tool != this)
                        {
                            tool.State = state;
                        }                        
                    }
                }
            }
        }
        /// <summary>
        /// No drag by default.
        /// </summary>
        public virtual bool AllowDrag
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Closing is allowed unless a subclass overrides this.
        /// </summary>
        public virtual bool AllowClose
        {
            get
            {
                return true;
            }
        }
        public virtual bool IsIconArea(int x) //признак того является ли данный объект иконкой инструмента
        {
            return false;
        }
        public virtual bool IsButtonArea(int x) //признак того является ли данный объект кнопкой (например кнопка "закрыть инструмент" либо кнопка "развернуть объединенные объекты" или "свернуть" и тд)
        {
            return false;
        }

        /// <summary>
        /// Runs once before the type is first used. It loads the shared images and registers
        /// LoadImages as a theme handler, so all tools switch images together.
        /// </summary>
        static BaseTradingTool()
        {
            LoadImages();
            ThemeManager.Instance.AddThemeChangedHandler(new ThemeChangedHandler(LoadImages));
        }

        /// <summary>
        /// Text format and text brush stay null until ThemeChanged runs. The constructors of
        /// PositionTool and ToolCollection call it, and Dispose allows for the null case.
        /// </summary>
        public BaseTradingTool(ScalperRenderers.MouseTradingRenderer traidingRenderer)
        {
            renderer = traidingRenderer;
        }

        public virtual void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam) //отрисовать
        {

        }

        /// <summary>
        /// The default format is cloned so that changing its flags affects only this tool. With
        /// NoWrap and ellipsis trimming, text that is too long stays on one line and is cut off
        /// with an ellipsis.
        /// </summary>
        public virtual void ThemeChanged()
        {
            textFormat = (StringFormat)RenderResources.DefaultStringFormat.Clone();
            textFormat.FormatFlags = textFormat.FormatFlags | StringFormatFlags.NoWrap;//убрать возможность переноса слов
            textFormat.Trimming = StringTrimming.EllipsisCharacter;

            textBrush = new SolidBrush(Color.White); //задает кисть SolidBrush как цвет белый
        }

        /// <summary>
        /// The images are static fields shared by every tool, and each theme change replaces them.
        /// </summary>
        private static void LoadImages()
        {
            positionImage = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.scalper_position_white.png", false);
            orderImage = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.scalper_order_white.png", false);
            closeImage = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.scalper_mouse_trading_close.png", false);
            arrowImage = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.arrow_down.png", false);
        }

        /// <summary>
        /// The contract is to return the tool that should take this tool's place in the cell. By
        /// default the new tool simply replaces this one.
        /// </summary>
        public virtual BaseTradingTool AddTool(BaseTradingTool newTool)
        {
            return newTool;
        }
        /// <summary>
        /// Returns null when the tool to remove has the same Id, leaving the cell empty; otherwise
        /// this tool stays.
        /// </summary>
        public virtual BaseTradingTool RemoveTool(BaseTradingTool toolToRemove)
        {
            if (toolToRemove.Id == Id)
            {
                return null;
            }
            return this;
        }

        /// <summary>
        /// Any PositionBase that is not a Position2 is cast to ProtectiveOrder, and the cast throws
        /// for any other type. Order type 10076 yields null, so no tool is made for it. Stop and
        /// take orders become SL or TP tools bound to the parent and are returned at once. Any
        /// other order becomes an OrderTool.
        /// </summary>
        public static BaseTradingTool CreateTool(OrderTypes.PositionBase baseOrderPosition, OrderTypes.PositionBase parent, ScalperRenderers.MouseTradingRenderer traidingRenderer)
        {
            BaseTradingTool visualTradingTool = null;

            if (baseOrderPosition is OrderTypes.Position2)
            {
                visualTradingTool = new PositionTool((OrderTypes.Position2)baseOrderPosition, traidingRenderer);
            }
            else
            {
                var order = (OrderTypes.ProtectiveOrder)baseOrderPosition;
                var orderType = order.GetOrderType();
                if (orderType != 10076)
                {
                    if (order.IsStopOrTakeOrder())
                    {
                        if (order.IsSLOrder)
                        {
                            return new StopLossOrderCell(order, parent, traidingRenderer);
                        }
                        return new TakeProfitTool(order, parent, traidingRenderer);
                    }
                    visualTradingTool = new OrderTool(order, traidingRenderer);
                }
            }

            return visualTradingTool;
        }

        public virtual bool ProcessButtonXClick(Point location, int cellRectWidth, Resources.VisualTradingController visualTradingController)//обработчик кнопки закрыть крестик
        {
            return false;
        }
        /// <summary>
        /// Null means the click did not hit an additional button.
        /// </summary>
        public virtual BaseTradingTool ProcessAdditionalButtonClick(Point location, Rectangle cellRect, Resources.VisualTradingController visualTradingController)
        {
            return null;
        }

        public virtual BaseTradingTool CreateSLTool() //создать сл часть инструмента 
        {
            return null;
        }
        public virtual BaseTradingTool CreateTPTool() //создать тп часть инструмента
        {
            return null;
        }

        public virtual BaseTradingTool GetDragTool(Point location, Rectangle cellRect) //метод для создания дравгтт куска инструмента если будем перетаскивать сделку (сл/тп/стоплимит), таким образом может перетаскиваться только 1 часть из сложного инструмента, 
        {
            return this;
        }

        public virtual bool StillHover(Point location, Rectangle cellRect) //признак того что курсор находится на объекте
        {
            return cellRect.Contains(location);
        }

        /// <summary>
        /// Every price is accepted by default.
        /// </summary>
        public virtual bool IsValidNewPrice(double newPrice) 
        {
            return true;
        }

        /// <summary>
        /// Releases only the text brush and the format, which exist only after ThemeChanged.
        /// </summary>
        public virtual void Dispose()
        {
            textBrush?.Dispose();
            textFormat?.Dispose();
        }
    }
    internal partial class SplitTool : BaseTradingTool
    {
        /// <summary>
        /// The setter also writes both groups directly, so both must exist by then. The getter
        /// relies on the base, which looks only at linked tools.
        /// </summary>
        public override ToolState State
        {
            get
            {
                return base.State;
            }
            set
            {
                base.State = value;
                orderTools.State = value;
                positionTools.State = value;
            }
        }
        public SplitTool(ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
        {
        }

        public override void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam) // отрисовка кнопки на инструменте (интсументу передается кэнваз и положение куда его нарисовать и другие параметры)
        {
            base.Draw(gr, cellRect, advParam);
            // Example: a width of 101 gives halfWidth 50, so orders take X 0 to 49 and positions
            // start at X 52 with the width left, 49, leaving a 2 px gap.
            var halfWidth = cellRect.Width / 2;
            var leftRect = new Rectangle(cellRect.X, cellRect.Y, halfWidth, cellRect.Height);
            var rightRect = new Rectangle(cellRect.X + halfWidth + 2, cellRect.Y, cellRect.Width - halfWidth - 2, cellRect.Height);
            orderTools.Draw(gr, leftRect, advParam);
            positionTools.Draw(gr, rightRect, advParam);
        }

        /// <summary>
        /// Positions go into a position group and everything else into a ToolGroup, each created on
        /// first use. The group's own return value is ignored, and the split tool always returns
        /// itself.
        /// </summary>
        public override BaseTradingTool AddTool(BaseTradingTool newTool)
        {
           
            if (newTool is PositionTool)
            {
                if (positionTools == null)
                {
                    positionTools = new PositionGroupTool(renderer);
                }
                positionTools.AddTool(newTool);
            }
            else
            {
                if (orderTools == null)
                {
                    orderTools = new ToolGroup(renderer);
                }
                orderTools.AddTool(newTool);
            }
            return this;
        }
        /// <summary>
        /// After the removal, an emptied group makes the split call RemoveTool on the other group
        /// and return that result, so the cell collapses to what is left. Example: one order and
        /// two positions; removing the order empties the order side, positionTools.RemoveTool
        /// ignores the non-position and, holding two tools, returns the group itself.
        /// </summary>
        public override BaseTradingTool RemoveTool(BaseTradingTool toolToRemove)
        {
            if (toolToRemove is PositionTool)
            {
                positionTools.RemoveTool(toolToRemove);
            }
            else
            {
                orderTools.RemoveTool(toolToRemove);
            }

            if (positionTools.Count == 0)
            {
                return orderTools.RemoveTool(toolToRemove);
            }
            if (orderTools.Count == 0)
            {
                return positionTools.RemoveTool(toolToRemove);
            }
            return this;
        }

        public override BaseTradingTool ProcessAdditionalButtonClick(Point location, Rectangle cellRect, Resources.VisualTradingController visualTradingController)
        {
            // Rectangle is a struct, so changing this copy's width leaves cellRect untouched.
            var leftRect = cellRect;
            leftRect.Width = cellRect.Width / 2;

            // The left half is the order group. For the right half, X is shifted by the left
            // half's width and the 2-pixel gap, as drawn, so that the position group sees
            // coordinates relative to its own area.
            if (location.X < leftRect.Width)
            {
                return orderTools.ProcessAdditionalButtonClick(location, leftRect, null);
            }

            var correctedLocation = new Point(location.X - leftRect.Width - 2, location.Y);
            // The same variable is reused as the right half's area: the full width minus the left
            // half minus the gap.
            leftRect.Width = cellRect.Width - leftRect.Width - 2;
            return positionTools.ProcessAdditionalButtonClick(correctedLocation, leftRect, null);
        }

        /// <summary>
        /// Each half is tested with its own width, so each group finds its close zone at its own
        /// right edge. Example: width 101 gives a left half of 50; a click at X 90 becomes X 38 in
        /// a 49 px half, which is inside that half's 34 to 49 close zone.
        /// </summary>
        public override bool ProcessButtonXClick(Point location, int cellRectWidth, Resources.VisualTradingController visualTradingController)
        {
            var leftRect = cellRectWidth / 2;
            if (location.X < leftRect)
            {
                return orderTools.ProcessButtonXClick(location, leftRect, visualTradingController);
            }

            var correctedLocation = new Point(location.X - leftRect - 2, location.Y);
            return positionTools.ProcessButtonXClick(correctedLocation, cellRectWidth - leftRect - 2, visualTradingController);
        }
    }
    internal abstract partial class IconTool : BaseTradingTool
    {
        /// <summary>
        /// A single tool counts as one; collections return their size.
        /// </summary>
        public virtual int Count
        {
            get
            {
                return 1;
            }
        }
        protected virtual string ToolInfoText //инфо рисуется в инструменте
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Compares against the left edge recorded by the last Draw that fitted the icon; it stays
        /// -1 until then. Both bounds are exclusive.
        /// </summary>
        public override bool IsIconArea(int x)
        {
            return x > iconLeft && x < (IconWidth + iconLeft);
        }
        /// <summary>
        /// With int.MaxValue the remaining width can never exceed it, so tools that keep this
        /// default draw no icon.
        /// </summary>
        protected virtual int IconWidth //ширина иконки по умолчанию 
        {
            get
            {
                return int.MaxValue;
            }
        }
        public IconTool(ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
        {
            iconLeft = -1;
        }
        /// <summary>
        /// The cell is used from the right: the close button and then any additional button each
        /// take 16 px from restWitdh. The icon is drawn at the left only if the remaining width
        /// exceeds IconWidth, and the rest holds the text. Example for PositionTool with width 100:
        /// 84 remain after the close button, the icon takes 22 px plus a 1 px gap, and 61 px are
        /// left for text. A grayed tool uses gray whatever its state.
        /// </summary>
        public override void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam)
        {
            base.Draw(gr, cellRect, advParam);
            var backBrush = State == ToolState.Normal ? inactiveBrush : activeBrush;

            var leftPos = cellRect.X;
            var restWitdh = cellRect.Width;
            if (isGrayed)
            {
                backBrush = (SolidBrush)Brushes.Gray;
            }

            DrawXButton(gr, cellRect, backBrush, ref restWitdh);
            DrawAdditionalButton(gr, cellRect, backBrush, ref restWitdh);
            
            if (restWitdh > IconWidth)
            {
                iconLeft = leftPos;
                var iconRect = new Rectangle(leftPos, cellRect.Y, IconWidth, cellRect.Height);
                DrawIcon(gr, backBrush, iconRect);
                leftPos += IconWidth + 1;
                restWitdh -= IconWidth + 1;
            }
            var toolInfoRect = new Rectangle(leftPos, cellRect.Y, Math.Max(0, restWitdh), cellRect.Height);
            // A cell too narrow for any text after the buttons and icon gets neither a text
            // background nor text.
            if (toolInfoRect.Width > 0)
            {
                gr.FillRectangle(backBrush, toolInfoRect);

                    string text = ToolInfoText;
                    if (!string.IsNullOrEmpty(text))
                    {
                        var typingSize = gr.MeasureString(text, renderer.TextFont);
                        if (typingSize.Width > toolInfoRect.Width && State == ToolState.Normal && IconWidth < cellRect.Width)
                        {
                            toolInfoRect.Width = Math.Min(toolInfoRect.Width, cellRect.Width = cellRect.Width - (IconWidth + 1));
                        }

                        gr.DrawString(text, renderer.TextFont, textBrush, toolInfoRect, textFormat);
                    
                }
            }
        }
        /// <summary>
        /// The close button always takes the rightmost slot, because it is drawn first while
        /// restWidth is still the full width.
        /// </summary>
        protected virtual void DrawXButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth)
        {
            DrawButton(gr, cellRect, backBrush, ref restWidth, BaseTradingTool.closeImage);
        }
        protected virtual void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth)
        {           
        }
        /// <summary>
        /// buttonRect is overwritten by every DrawButton call, so it holds the button drawn last,
        /// which is the additional button when there is one.
        /// </summary>
        public override bool IsButtonArea(int x)
        {
            return x > buttonRect.Left && x < buttonRect.Right;
        }
        /// <summary>
        /// The button is placed at the current right edge of the free space. When not hovered it is
        /// 16 px wide instead of 15 and starts 1 px further left, and its image shows only on
        /// hover. The free width always shrinks by 16. Example: Left 0 and 100 free when not
        /// hovered gives a button at X 84, 16 wide; the next button goes at X 68.
        /// </summary>
        protected virtual void DrawButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth, Image buttonImage)
        {
            var margin = State != ToolState.Hover ? 1 : 0;
            buttonRect = new Rectangle(cellRect.Left + restWidth - 15 - margin, cellRect.Y, 15 + margin, cellRect.Height);
            gr.FillRectangle(backBrush, buttonRect);
            if (State == ToolState.Hover)
            {
                var imageRect = new Rectangle(buttonRect.X + (buttonRect.Width - buttonImage.Width) / 2, buttonRect.Y + (buttonRect.Height - buttonImage.Height) / 2 + 1, buttonImage.Width, buttonImage.Height);
                gr.DrawImageUnscaled(buttonImage, imageRect);
            }
            restWidth = restWidth - 16;
        }
        protected virtual void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect)
        {
            gr.FillRectangle(backBrush, iconRect);
        }
        /// <summary>
        /// Called with the price where a drag ended; the default does nothing.
        /// </summary>
        public virtual void ProcessMoveFinish(Resources.VisualTradingController visualTradingController, double newPrice)
        {
            
        }
        public virtual void DrawInnerTools(Graphics gr, Rectangle drawingRectangele, int height, DrawOptions advParam)
        {
            
        }
        /// <summary>
        /// Null by default, since a single tool has no inner tools.
        /// </summary>
        public virtual BaseTradingTool GetToolByIndex(int index)
        {
            return null;
        }
    }
    internal abstract partial class OrderLevelTool : IconTool
    {
        /// <summary>
        /// Resolves the order or position behind this tool from its runtime type. Any other
        /// subclass gets null, and Draw then shows no SL or TP tabs.
        /// </summary>
        protected virtual OrderTypes.PositionBase ParentBaseOrderPosition
        {
            get
            {
                if (((object)this) is OrderTool)
                {
                    return ((OrderTool)(object)this).order;
                }
                if (((object)this) is PositionTool)
                {
                    return ((PositionTool)(object)this).position;
                }
                return null;
            }
        }
        /// <summary>
        /// The allowance check runs on every access, which includes each hovered redraw and each
        /// drag hit test.
        /// </summary>
        public virtual bool AllowSL
        {
            get
            {
                return TradeHistory.TradeAllowance.CheckOrderSl(this.ParentBaseOrderPosition).IsAllowed;
            }
        }
        public virtual bool AllowTP
        {
            get
            {
                return TradeHistory.TradeAllowance.CheckOrderTp(this.ParentBaseOrderPosition).IsAllowed;
            }
        }
        public OrderLevelTool(ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
        {
        }
        /// <summary>
        /// Tabs are drawn only while hovered, and not when the draw style is All. They sit outside
        /// the cell at its left edge, 22 px wide and one cell high, and appear only for a missing
        /// level that is allowed. Classic places TP above and SL below; other renderer types swap
        /// them.
        /// </summary>
        public override void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam)
        {
            base.Draw(gr, cellRect, advParam);
            if (ParentBaseOrderPosition != null && this.State == ToolState.Hover && (advParam == null || advParam.DrawStyle != ToolDrawStyle.All))
            {
                var position = ParentBaseOrderPosition;
                if (this.RendererType == MouseTraidingRendererType.Classic)
                {
                    if (!position.HasTP && AllowTP)
                    {
                        var tpRect = new Rectangle(cellRect.X, cellRect.Y - cellRect.Height, 22, cellRect.Height);
                        gr.FillRectangle(slTpBrush, tpRect);
                        gr.DrawString("TP", renderer.TextFont, slTpTextBrush, tpRect, textFormat);
                    }
                    if (!position.HasSL && AllowSL)
                    {
                        var slRect = new Rectangle(cellRect.X, cellRect.Y + cellRect.Height, 22, cellRect.Height);
                        gr.FillRectangle(slTpBrush, slRect);
                        gr.DrawString("SL", renderer.TextFont, slTpTextBrush, slRect, textFormat);
                    }
                }
                else
                {
                    if (!position.HasTP && AllowTP)
                    {
                        var tpRect = new Rectangle(cellRect.X, cellRect.Y + cellRect.Height, 22, cellRect.Height);
                        gr.FillRectangle(slTpBrush, tpRect);
                        gr.DrawString("TP", renderer.TextFont, slTpTextBrush, tpRect, textFormat);
                    }
                    if (!position.HasSL && AllowSL)
                    {
                        var slRect = new Rectangle(cellRect.X, cellRect.Y - cellRect.Height, 22, cellRect.Height);
                        gr.FillRectangle(slTpBrush, slRect);
                        gr.DrawString("SL", renderer.TextFont, slTpTextBrush, slRect, textFormat);
                    }
                }
            }
        }
        /// <summary>
        /// The tab zones are the one-cell-high strips just above and below the cell, matching where
        /// Draw puts the tabs. Example: Top 100 and Height 20 give a top zone of Y 81 to 99 and a
        /// bottom zone of Y 120 to 139. A press outside the tabs but inside the cell drags the
        /// whole tool; anywhere else gives null.
        /// </summary>
        public override BaseTradingTool GetDragTool(Point location, Rectangle cellRect)
        {
           var position = ParentBaseOrderPosition;
            //если для позиции есть тп или сл значит они статичны и будут вести себя так же как и сама позиция(перетаскиваться целиком),
            //если в позиции нет тп или сл, то мы может перетаскивать тп и сл  отдельно от основного тулла
            var hasTp = position.HasTP;
            var hasSl = position.HasSL;
            var hoverTop = location.Y < cellRect.Top && cellRect.Top - location.Y < cellRect.Height;
            var hoverDown = location.Y >= cellRect.Bottom && location.Y - cellRect.Bottom < cellRect.Height;

            if (this.RendererType == MouseTraidingRendererType.Classic)
            {
                if (hoverTop && !hasTp && AllowTP)
                {
                    return createTPTool();
                }
                if (hoverDown && !hasSl && AllowSL)
                {
                    return createSlTool();
                }
            }
            else
            {
                if (hoverTop && !hasSl && AllowSL)
                {
                    return createSlTool();
                }
                if (hoverDown && !hasTp && AllowTP)
                {
                    return createTPTool();
                }
            }
            if (cellRect.Contains(location))
            {
                return base.GetDragTool(location, cellRect);
            }
            return null;
        }
        /// <summary>
        /// The new stop-loss tool has no order yet and is marked new. Its linked copy uses
        /// renderer.scalperRenderer, so a State set on the dragged tool is mirrored onto the copy
        /// through the base State setter.
        /// </summary>
        private BaseTradingTool createSlTool()
        {
            return new StopLossOrderCell(null, ParentBaseOrderPosition, renderer)
            {
                linkedTools = new List<BaseTradingTool>()
                            {
                                new StopLossOrderCell(null, ParentBaseOrderPosition, renderer.scalperRenderer)
                            },
                IsNew = true
            };
        }
        /// <summary>
        /// Built the same way as the stop-loss tool, but for take profit.
        /// </summary>
        private BaseTradingTool createTPTool()
        {
            return new TakeProfitTool(null, ParentBaseOrderPosition, renderer)
            {
                linkedTools = new List<BaseTradingTool>()
                            {
                                new TakeProfitTool(null, ParentBaseOrderPosition, renderer.scalperRenderer)
                            },
                IsNew = true
            };
        }

        /// <summary>
        /// Keeps the hover alive while the cursor is in a tab zone, within 22 px of the left edge
        /// and with that edge itself excluded. Without this the hover would drop as the cursor
        /// moves onto a tab, and the tabs would vanish before they could be pressed.
        /// </summary>
        public override bool StillHover(Point location, Rectangle cellRect)
        {
            if (base.StillHover(location, cellRect))
            {
                return true;
            }
            if (location.X > (cellRect.Left) && (location.X - cellRect.Left < 22))
            {
                bool hoverTop = location.Y < cellRect.Top && cellRect.Top - location.Y < cellRect.Height;
                bool hoverDown = location.Y >= cellRect.Bottom && location.Y - cellRect.Bottom < cellRect.Height;
                if (hoverTop || hoverDown)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Brushes for the SL and TP tabs drawn by Draw.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            slTpBrush = new SolidBrush(Color.FromArgb(202, 202, 202));
            slTpTextBrush = new SolidBrush(Color.FromArgb(103, 103, 103));
        }
    }
    internal abstract partial class ToolCollection<VisualTradingToolType> : IconTool where VisualTradingToolType : IconTool
    {
        /// <summary>
        /// The number of member tools, shown in the icon with a cap of 99+.
        /// </summary>
        public override int Count
        {
            get
            {
                return tools.Count;
            }
        }
        /// <summary>
        /// The icon holds the count text in the first 17 px (40 minus 23) and the group image just
        /// after it.
        /// </summary>
        protected override int IconWidth
        {
            get
            {
                return 40;
            }
        }

        protected virtual Image Image //какая иконка
        {
            get
            {
                return null;
            }
        }
        

        /// <summary>
        /// The list exists before ThemeChanged runs. ThemeChanged reads RendererType through the
        /// renderer, which the base constructor has already stored.
        /// </summary>
        public ToolCollection(ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
        {
            tools = new List<VisualTradingToolType>();
            ThemeChanged();
        }

        public override void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam)
        {
            base.Draw(gr, cellRect, advParam);
        }

        /// <summary>
        /// Stacks the members vertically with a 1 px gap; for a height of 20 starting at 0, rows
        /// begin at 0, 21, 42.
        /// </summary>
        public override void DrawInnerTools(Graphics gr, Rectangle drawingRectangele, int height, DrawOptions advParam)
        {
            var top = drawingRectangele.Top;
            foreach (var item in tools)
            {
                var elementRect = new Rectangle(drawingRectangele.X, top, drawingRectangele.Width, height);
                item.Draw(gr, elementRect, advParam);
                top += height + 1;
            }
        }
        /// <summary>
        /// Colours follow the renderer type here, not a position's side.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            inactiveBrush = new SolidBrush(this.RendererType == MouseTraidingRendererType.Classic ? Color.FromArgb(30, 81, 134) : Color.FromArgb(113, 42, 42));
            activeBrush = new SolidBrush(this.RendererType == MouseTraidingRendererType.Classic ? Color.FromArgb(49, 135, 223) : Color.FromArgb(190, 70, 70));
        }
        protected override void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect)
        {
            gr.FillRectangle(backBrush, iconRect);
            var stringRect = new Rectangle(iconRect.X, iconRect.Y, iconRect.Width - 23, iconRect.Height);
            // Any count above 99 is shown as "99+".
            var countString = Count <= 99 ? Count.ToString() : "99+";
            gr.DrawString(countString, renderer.TextFont, textBrush, stringRect, textFormat);
            var image = Image;

            if (image != null)
            {
                gr.DrawImage(image, stringRect.Right + 2, iconRect.Y + (iconRect.Height - image.Height) / 2);
            }
            
        }
        /// <summary>
        /// The arrow button is drawn after the close button, so it sits directly to its left.
        /// </summary>
        protected override void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth)
        {
            DrawButton(gr, cellRect, backBrush, ref restWidth, BaseTradingTool.arrowImage);
        }

        /// <summary>
        /// A tool of a different kind produces a new SplitTool holding the newcomer and every
        /// current member; the caller must use that return value in place of this collection. A
        /// tool already in the list is not added twice.
        /// </summary>
        public override BaseTradingTool AddTool(BaseTradingTool newTool)
        {
            var toolItem = newTool as VisualTradingToolType;
            if (toolItem == null)
            {
                var uTool = new SplitTool(renderer);
                uTool.AddTool(newTool);
                foreach (var item in tools)
                {
                    uTool.AddTool(item);
                }
                return uTool;
            }
            if (toolItem != null && !tools.Contains(toolItem))
            {
                tools.Add(newTool as VisualTradingToolType);
            }
            return this;
        }
        /// <summary>
        /// After the removal, more than one member keeps the collection. Exactly one member raises
        /// OnCollapse and returns that member, and none raises OnCollapse and returns null. A tool
        /// of another type removes nothing but still goes through these count checks.
        /// </summary>
        public override BaseTradingTool RemoveTool(BaseTradingTool toolToRemove)
        {
            var toolItem = toolToRemove as VisualTradingToolType;
            if (toolItem != null)
            {
                tools.Remove(toolItem);
            }
            if (tools.Count > 1)
            {
                return this;
            }
            else if (tools.Count == 1)
            {
                OnCollapse?.Invoke();
                return tools.First();
            }
            else
            {
                OnCollapse?.Invoke();
                return null;
            }
        }
        /// <summary>
        /// The arrow zone is the 15 px left of the close zone, both bounds exclusive; for a width
        /// of 100 that is X 71 to 84. Returning this collection reports that the arrow was hit.
        /// </summary>
        public override BaseTradingTool ProcessAdditionalButtonClick(Point location, Rectangle cellRect, Resources.VisualTradingController visualTradingController)
        {
            if (location.X > (cellRect.Width - 30) && location.X < (cellRect.Width - 15))
            {
                return this;
            }
            return null;
        }
        /// <summary>
        /// The List indexer throws for an index outside 0 to Count - 1.
        /// </summary>
        public override BaseTradingTool GetToolByIndex(int index)
        {
            return tools[index];
        }
        public override bool IsButtonArea(int x)
        {
            return x > buttonRect.Left && x < buttonRect.Right * 2;
        }
        /// <summary>
        /// The getter reports the first member that is not Normal. The setter reaches only the base
        /// and linked tools, not the members.
        /// </summary>
        public override ToolState State
        {
            get
            {
                var innerToolHovered =
                    tools.FirstOrDefault((tool) => { return tool != this && tool.State != ToolState.Normal; });
                if (innerToolHovered != null)
                {
                    return innerToolHovered.State;
                }

                return base.State;
            }
            set
            {
                base.State = value;
            }
        }
    }
    internal class PositionGroupTool : ToolCollection<PositionTool>
    {
        /// <summary>
        /// Adds up the prices of all member positions and formats the sum with the account; e.g.
        /// 1.1 and 1.2 give 2.3 formatted. Without an account the text is empty.
        /// </summary>
        protected override string ToolInfoText
        {
            get
            {
                var price = tools.Sum(x => x.Price);
                return Account?.formatTruncatePrice(price) ?? string.Empty;
            }
        }
        protected override Image Image
        {
            get
            {
                return BaseTradingTool.positionImage;
            }
        }
        /// <summary>
        /// Runs one close check across every member position together.
        /// </summary>
        public override bool AllowClose
        {
            get
            {
                return TradeHistory.TradeAllowance.CanClosePositions(this.tools.Select((x) => x.position).ToArray(), true).IsBlocked;
            }
        }

        public PositionGroupTool(ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
        {
        }

        /// <summary>
        /// With a single member, that member's own close logic is used. Otherwise a hit in the
        /// close zone sends CloseAllPositions with the positions sorted by the renderer's comparer.
        /// It returns true even when nothing is sent.
        /// </summary>
        public override bool ProcessButtonXClick(Point location, int cellRectWidth, Resources.VisualTradingController visualTradingController)
        {
            if (tools.Count == 1)
            {
                return tools[0].ProcessButtonXClick(location, cellRectWidth, visualTradingController);
            }
            if (location.X > (cellRectWidth - 15) && location.X < (cellRectWidth))
            {
                if (this.AllowClose)
                {
                    var positions = tools.Select(x => (OrderTypes.PositionBase)x.position).ToList();
                    positions.Sort(renderer.GetPositionComparer());
                    if (visualTradingController != null)
                    {
                        visualTradingController.VisualTrading(null, ChartStyles.VisualTradingAction.CloseAllPositions,
                                new ChartStyles.TradingContext { Items = positions });
                    }
                }                
                return true;
            }
            return false;
        }
    }
}
