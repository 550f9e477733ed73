/*
 * Draws one side of a scalper price ladder as a column of order and position cells, and lets the
 * user place, drag and cancel orders with the mouse. Trading-cache events and
 * ReloadTools/RebuildTools turn orders and positions into BaseTradingTool cells. PlaceTool stores
 * those cells by row price and by Id, and TryRemoveToolAt and RemoveOrderTool take them back out.
 * Each renderer works with a partner held in scalperRenderer: an order's main cell can sit in one
 * renderer and its take-profit, stop-loss and limit cells in the other, so most drag steps are run
 * on both. A drag runs through ProcessMouseDown, which records the press row, then
 * ProcessMouseMove, which lifts the tool and its children into draggingCollection and shifts them.
 * It ends in ProcessMouseUp, Escape or ProcessMouseLeave, which put the tools back and, for a
 * valid move, send it to the VisualTradingController.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element.Scalper.Renderers;
using com.TalnoNor.Trading.util;
using Core2;
using Execution;
using Instruments2;
using Resources;
using Scalper;
using Scalper2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HistoryRequests2;
using AutoscrollMode = Scalper2.AutoScrollMode;
using VisualTradingAction = ChartStyles.VisualTradingAction;
using AccountChangedHandler = TradeHistory.PositionEventHandler;
using PositionChangedHandler = TradeHistory.OrderUpdateHandler;
using PopUpType = Scalper.PopupSortType;
using DataEventHandler = TradeHistory.OrderEventHandler;
using AccountFilter = TradeHistory.AccountFilter;

namespace ScalperRenderers
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;
    internal partial class MouseTradingRenderer : ColumnRenderer
    {
        /// <summary>
        /// Numeric codes compared with GetOrderType() and GetSide() and passed to TradeAllowance
        /// and OrderParameters. PendingStatus marks the order type that gets a separate limit-price
        /// cell in PlaceOrderTool.
        /// </summary>
        private const Int32 LimitOrderCode = 10030;
        private const Int32 StopOrderCode = 10073;
        private const Int32 PendingStatus = 10033;
        private const Int32 BuySide = 10000;
        private const Int32 SellSide = 10001;

        /// <summary>
        /// Fixes the side of this column: it selects the colors, the labels, the side of new orders
        /// and which orders MatchesRendererSide accepts.
        /// </summary>
        private readonly MouseTraidingRendererType rendType;
        private readonly VisualTradingController visualTradingController;
        private readonly VisualTradingOverlay toolTipRenderer;

        /// <summary>
        /// Maps a row price to the single tool drawn on that row; a second tool placed at the same
        /// price is merged into it by AddTool. The lookup is an exact Double match, so a row shows
        /// a tool only if its key equals that row's price exactly.
        /// </summary>
        private ConcurrentDictionary<Double, BaseTradingTool> toolsCollection;
        /// <summary>
        /// Id to tool, and Id to price for the same ids. Ids include child ids made of the order id
        /// plus "-TP", "-SL", "-SLL" or "-STL", and a ToolGroup registers each of its ';'-separated
        /// ids. TryRemoveToolAt uses the price map to find a tool whose row is not known.
        /// </summary>
        private ConcurrentDictionary<String, BaseTradingTool> toolIdToToolCollection;
        private ConcurrentDictionary<String, Double> toolIdToPriceCollection;
        /// <summary>
        /// Child tools lifted off the ladder during a drag, keyed by their current shifted price.
        /// DragTools fills it, ShiftPendingTools moves the keys, and FlushPendingTools puts the
        /// tools back or drops them.
        /// </summary>
        private ConcurrentDictionary<Double, BaseTradingTool> draggingCollection;

        /// <summary>
        /// Partner renderer. OnOrderUpdated, the stop-loss and take-profit handlers and the drag
        /// code all call into it, so it must be set before the first trading-cache event or drag;
        /// Dispose clears it.
        /// </summary>
        internal MouseTradingRenderer scalperRenderer;

        /// <summary>
        /// Set in ThemeChanged and returned by GetCursor for the icon area, a valid drag and a
        /// hovered tool while trading is disallowed.
        /// </summary>
        private Cursor dragCursor;
        private Cursor activeDraggingCursor;
        private Cursor noHoverCursor;

        /// <summary>
        /// NaN while the pointer is outside the column; otherwise the row price under it, used for
        /// the hover outline in Draw and for the action label.
        /// </summary>
        private Double currentMousePrice;
        /// <summary>
        /// Row price where the left button went down; 0d means that no press is recorded.
        /// </summary>
        private Double draggingInitialPrice;
        /// <summary>
        /// Last pointer position; it anchors the action label and gives OnPriceScrolled the row
        /// under a cursor that is not moving.
        /// </summary>
        private Point visualTradingMessageLocation;
        private Point draggingInitialMousePoint;
        /// <summary>
        /// Tool under or selected by the pointer, and its row price. Draw paints it after all other
        /// rows, so it sits on top.
        /// </summary>
        private BaseTradingTool hoverTool = null;
        private Double hoverCandidatePrice;
        /// <summary>
        /// Tool being dragged and the row price it is drawn at; while it is set, the tool has been
        /// taken out of toolsCollection.
        /// </summary>
        private BaseTradingTool draggingTool = null;
        private Double draggingPrice;
        /// <summary>
        /// Written through the IsAdvancedMode setter; the getter combines it with the allowance
        /// checks.
        /// </summary>
        private Boolean isVisualTradingActivated;

        private Color foreColor;
        private Font font;
        private StringFormat stringFormatWithEllipsis;
        private String tagStop;
        private String tagStop_Limit;
        private String channelTag;
        private Brush visualTradingMessageBrush;

        public Account Account => Model.Account;

        public MouseTraidingRendererType RendererType => rendType;

        /// <summary>
        /// Column resizing is held off while the overlay's text block is being resized.
        /// </summary>
        public override Boolean ResizeTempDisabled => toolTipRenderer.IsTextBlockResizing;

        /// <summary>
        /// Maps Settings.PositionsSortType to one of three comparer types; any other value yields
        /// null, which callers have to handle.
        /// </summary>
        public IComparer<OrderTypes.PositionBase> GetPositionComparer()
        {
            if( Settings.PositionsSortType == PopUpType.Ascending )
                return new AscendingKeyComparer();
            if( Settings.PositionsSortType == PopUpType.Descending )
                return new DescendingKeyComparer();
            if( Settings.PositionsSortType == PopUpType.ByTotal )
                return new DescendingTotalComparer();
            return null;
        }

        /// <summary>
        /// The same mapping for Settings.OrdersSortType, using the same comparer types.
        /// </summary>
        public IComparer<OrderTypes.ProtectiveOrder> GetOrderComparer()
        {
            if( Settings.OrdersSortType == PopUpType.Ascending )
                return new AscendingKeyComparer();
            if( Settings.OrdersSortType == PopUpType.Descending )
                return new DescendingKeyComparer();
            if( Settings.OrdersSortType == PopUpType.ByTotal )
                return new DescendingTotalComparer();
            return null;
        }

        /// <summary>
        /// Yields "MouseTrading_Buy" or "MouseTrading_Sell", so the two sides get distinct column
        /// ids.
        /// </summary>
        public override String ColumnId => String.Format( "MouseTrading_{0}", RendererType );

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the getter is (flag &amp;&amp; IsStopLimitEnabled)
        /// || !IsStopEnabled. With IsStopEnabled false it is true whatever the flag holds; with
        /// both allowances true it equals the flag. The setter only stores the flag, so a value
        /// read back can differ from the one set. It picks the label text and whether a click sends
        /// a StopOrderCode order at a stop price or a LimitOrderCode order at a price.
        /// </summary>
        public Boolean IsAdvancedMode
        {
            get
            {
                return isVisualTradingActivated && IsStopLimitEnabled || !IsStopEnabled;
            }
            set { isVisualTradingActivated = value; }
        }

        /// <summary>
        /// Asks TradeHistory.TradeAllowance about LimitOrderCode for this account, instrument and
        /// Utils.DefaultProductType. The check is built and evaluated on every read, and through
        /// IsTradingEnabled Draw reads it once per row.
        /// </summary>
        public Boolean IsStopEnabled
        {
            get
            {
                return TradeHistory.TradeAllowance.Evaluate( new AccountFilter(
                    new List<Account>() { Account },
                    Model.Instrument,
                    LimitOrderCode,
                    Utils.DefaultProductType ) ).IsAllowed;
            }
        }

        /// <summary>
        /// The same allowance check, made for StopOrderCode.
        /// </summary>
        public Boolean IsStopLimitEnabled
        {
            get
            {
                return TradeHistory.TradeAllowance.Evaluate( new AccountFilter(
                    new List<Account>() { Account },
                    Model.Instrument,
                    StopOrderCode,
                    Utils.DefaultProductType ) ).IsAllowed;
            }
        }

        /// <summary>
        /// Trading needs the ladder enabled and at least one of the two order kinds allowed. It
        /// gates the hover outline, the action label, new orders and the drag cursor.
        /// </summary>
        public Boolean IsTradingEnabled => Model.IsEnabled && ( IsStopEnabled || IsStopLimitEnabled );

        /// <summary>
        /// Registers nine trading-cache handlers, with position removal routed to OnOrderRemoved,
        /// plus the ladder's PriceScrolled; Dispose removes the same set. The font, brush, cursors
        /// and labels stay unset until ThemeChanged and Localize run, and scalperRenderer stays
        /// unset until it is assigned.
        /// </summary>
        public MouseTradingRenderer( ScalperGeneralSettings settings, ScalperLadder model, MouseTraidingRendererType rendType,
            VisualTradingController visualTradingController, VisualTradingOverlay toolTipRenderer ) : base( settings, model )
        {
            toolsCollection = new ConcurrentDictionary<Double, BaseTradingTool>();
            toolIdToToolCollection = new ConcurrentDictionary<String, BaseTradingTool>();
            toolIdToPriceCollection = new ConcurrentDictionary<String, Double>();
            draggingCollection = new ConcurrentDictionary<Double, BaseTradingTool>();
            this.rendType = rendType;
            this.visualTradingController = visualTradingController;
            this.toolTipRenderer = toolTipRenderer;

            global::Charting.UserSession.Current.GetTradingCache().AddOrderUpdatedHandler( new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>( OnOrderUpdated ) );
            global::Charting.UserSession.Current.GetTradingCache().AddOrderRemovedHandler( new DataEventHandler( OnOrderRemoved ) );
            global::Charting.UserSession.Current.GetTradingCache().AddPositionAddedHandler( new AccountChangedHandler( OnPositionUpdated ) );
            global::Charting.UserSession.Current.GetTradingCache().AddPositionUpdatedHandler( new AccountChangedHandler( OnPositionUpdated ) );
            global::Charting.UserSession.Current.GetTradingCache().AddPositionRemovedHandler( new PositionChangedHandler( OnOrderRemoved ) );
            global::Charting.UserSession.Current.GetTradingCache().AddTakeProfitAddedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnTakeProfitAdded ) );
            global::Charting.UserSession.Current.GetTradingCache().AddTakeProfitRemovedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnTakeProfitRemoved ) );
            global::Charting.UserSession.Current.GetTradingCache().AddStopLossAddedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnStopLossAdded ) );
            global::Charting.UserSession.Current.GetTradingCache().AddStopLossRemovedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnStopLossRemoved ) );

            model.PriceScrolled += OnPriceScrolled;

            // Centres the label text both ways inside its frame in DrawActionLabel.
            stringFormatWithEllipsis = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
            };

            foreColor = settings.scalperAdditionalInfoForeColor;
        }

        /// <summary>
        /// Clears every cell that belongs to a removed order or position. Its take-profit,
        /// stop-loss, stop-loss-limit and activated-limit cells are found by suffixed id, and each
        /// is removed only when it is registered with a price. The drag is then dropped if it
        /// concerned any of these, and finally RemoveOrderTool disposes the main cell.
        /// </summary>
        private void OnOrderRemoved( TradeHistory.DataCache2 sender, OrderTypes.PositionBase baseOrderPosition )
        {
            BaseTradingTool oldTool;
            Double price;
            // For an id "42" the child ids are "42-TP", "42-SL", "42-SLL" and "42-STL".
            String takeProfitId = String.Concat( baseOrderPosition.GetId(), "-TP" );
            String stopLossId = String.Concat( baseOrderPosition.GetId(), "-SL" );
            String stopLossLimitId = String.Concat( baseOrderPosition.GetId(), "-SLL" );
            String activatedLimitId = String.Format( "{0}-{1}", baseOrderPosition.GetId(), "STL" );

            // TryRemoveToolAt gets the mapped price, so it finds the cell on the row it was last
            // placed on, even when that row holds a merged tool.
            if( toolIdToToolCollection.TryGetValue( takeProfitId, out oldTool ) && !String.IsNullOrEmpty( oldTool.Id ) && toolIdToPriceCollection.TryGetValue( oldTool.Id, out price ) )
                TryRemoveToolAt( price, oldTool );

            if( toolIdToToolCollection.TryGetValue( stopLossId, out oldTool ) && !String.IsNullOrEmpty( oldTool.Id ) && toolIdToPriceCollection.TryGetValue( oldTool.Id, out price ) )
                TryRemoveToolAt( price, oldTool );

            if( toolIdToToolCollection.TryGetValue( stopLossLimitId, out oldTool ) && !String.IsNullOrEmpty( oldTool.Id ) && toolIdToPriceCollection.TryGetValue( oldTool.Id, out price ) )
                TryRemoveToolAt( price, oldTool );

            if( toolIdToToolCollection.TryGetValue( activatedLimitId, out oldTool ) && !String.IsNullOrEmpty( oldTool.Id ) && toolIdToPriceCollection.TryGetValue( oldTool.Id, out price ) )
                TryRemoveToolAt( price, oldTool );

            if( draggingTool != null )
            {
                // A drag is abandoned if the removed order or any of its
                // TP/SL/stop-limit/activated-limit cells is the tool being dragged. The held cells
                // of both renderers are then dropped without re-placing them (false).
                if( draggingTool.Id == baseOrderPosition.GetId() || draggingTool.Id == takeProfitId || draggingTool.Id == stopLossId ||
                    draggingTool.Id == stopLossLimitId || draggingTool.Id == activatedLimitId )
                {
                    draggingTool = null;
                    hoverTool = null;
                    scalperRenderer.FlushPendingTools( false );
                    FlushPendingTools( false );
                }
            }

            // Does nothing when the main id is not registered in this renderer.
            RemoveOrderTool( baseOrderPosition );
        }

        /// <summary>
        /// Refreshes an active order in both renderers. Then, in the renderer whose side does not
        /// match the order, it keeps the take-profit, stop-loss and stop-loss-limit cells in step
        /// with the order's SlTpHolder and links them under the main cell found in scalperRenderer.
        /// An existing child is moved only when its mapped price differs from the order's; a
        /// missing one is created and linked; a child whose price is unset is taken off its row and
        /// unlinked.
        /// </summary>
        private void OnOrderUpdated( TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order )
        {
            if( !AppTitles.ActiveOrderStatuses.Contains( order.GetOrderType() ) )
                return;

            // PlaceOrderTool returns null for the side it does not match, so only the matching
            // renderer gets the main cell.
            PlaceOrderTool( order, null );
            scalperRenderer.PlaceOrderTool( order, null );

            if( !MatchesRendererSide( order ) )
            {
                // An activated limit is registered under its id plus "-STL", e.g. "42-STL".
                String id = order.IsActivatedLimit ? String.Concat( order.GetId(), "-STL" ) : order.GetId();
                BaseTradingTool baseTool;
                // Without the main cell in the partner there is nothing to attach children to, so
                // none are created.
                if( !scalperRenderer.toolIdToToolCollection.TryGetValue( id, out baseTool ) )
                    return;

                // For a stop-limit order that is not an activated limit, the children are attached to
                // its first child (the limit cell) rather than to the trigger cell.
                if( order.GetOrderType() == PendingStatus && !order.IsActivatedLimit && baseTool.renderedOrders != null && baseTool.renderedOrders.Count > 0 )
                {
                    baseTool = baseTool.renderedOrders[0];
                }

                // Here a set trailing price (IsTrailingPriceUnset false) keeps or creates the
                // take-profit cell at order.TakeProfitPrice.
                OrderTriggerState holder = order.SlTpHolder;
                if( !holder.IsTrailingPriceUnset )
                {
                    BaseTradingTool takeBaseTool;
                    Double price;
                    if( toolIdToToolCollection.TryGetValue( String.Concat( order.GetId(), "-TP" ), out takeBaseTool ) &&
                        !String.IsNullOrEmpty( takeBaseTool.Id ) && toolIdToPriceCollection.TryGetValue( takeBaseTool.Id, out price ) )
                    {
                        // Exact Double comparison: any difference from the order's price moves the
                        // cell to the new row, keeping the same tool object.
                        if( price != order.TakeProfitPrice )
                        {
                            TryRemoveToolAt( price, takeBaseTool );
                            PlaceTool( order.TakeProfitPrice, takeBaseTool );
                        }

                        // The link is added only when absent, so repeated updates do not stack
                        // duplicates in renderedOrders.
                        if( baseTool.renderedOrders == null || !baseTool.renderedOrders.Contains( takeBaseTool ) )
                        {
                            if( baseTool.renderedOrders == null )
                                baseTool.renderedOrders = new List<BaseTradingTool>();
                            baseTool.renderedOrders.Add( takeBaseTool );
                        }
                    }
                    else
                    {
                        // No registered cell: a new TakeProfitTool is created for the order,
                        // placed and linked to the main cell.
                        TakeProfitTool baseToolValue = new TakeProfitTool( null, order, this );
                        PlaceTool( order.TakeProfitPrice, baseToolValue );

                        if( baseTool.renderedOrders == null )
                            baseTool.renderedOrders = new List<BaseTradingTool>();
                        baseTool.renderedOrders.Add( baseToolValue );
                    }
                }
                else
                {
                    // Unset price: a registered take-profit cell is taken off its row and
                    // unlinked; it is not disposed here.
                    BaseTradingTool takeBaseTool;
                    Double price;
                    if( toolIdToToolCollection.TryGetValue( String.Concat( order.GetId(), "-TP" ), out takeBaseTool ) &&
                        !String.IsNullOrEmpty( takeBaseTool.Id ) && toolIdToPriceCollection.TryGetValue( takeBaseTool.Id, out price ) )
                    {
                        TryRemoveToolAt( price, takeBaseTool );
                        if( baseTool.renderedOrders != null )
                            baseTool.renderedOrders.Remove( takeBaseTool );
                    }
                }

                // The stop-loss cell follows the same keep, move or create steps as the
                // take-profit cell, keyed by "-SL" and StopLossPrice.
                if( !holder.IsStopPriceUnset )
                {
                    BaseTradingTool stopBaseTool, stopLimitBaseTool;
                    Double price;
                    if( toolIdToToolCollection.TryGetValue( String.Concat( order.GetId(), "-SL" ), out stopBaseTool ) &&
                        !String.IsNullOrEmpty( stopBaseTool.Id ) && toolIdToPriceCollection.TryGetValue( stopBaseTool.Id, out price ) )
                    {
                        if( price != order.StopLossPrice )
                        {
                            TryRemoveToolAt( price, stopBaseTool );
                            PlaceTool( order.StopLossPrice, stopBaseTool );
                        }

                        if( baseTool.renderedOrders == null || !baseTool.renderedOrders.Contains( stopBaseTool ) )
                        {
                            if( baseTool.renderedOrders == null )
                                baseTool.renderedOrders = new List<BaseTradingTool>();
                            baseTool.renderedOrders.Add( stopBaseTool );
                        }
                    }
                    else
                    {
                        stopBaseTool = new StopLossOrderCell( null, order, this );
                        PlaceTool( order.StopLossPrice, stopBaseTool );

                        if( baseTool.renderedOrders == null )
                            baseTool.renderedOrders = new List<BaseTradingTool>();
                        baseTool.renderedOrders.Add( stopBaseTool );
                    }

                    // The stop-loss-limit cell is linked to both the main cell and the stop-loss
                    // cell, so DragTools lifts it when either of them is dragged.
                    if( order.HasStopLossLimit )
                    {
                        if( toolIdToToolCollection.TryGetValue( String.Concat( order.GetId(), "-SLL" ), out stopLimitBaseTool ) &&
                            !String.IsNullOrEmpty( stopLimitBaseTool.Id ) && toolIdToPriceCollection.TryGetValue( stopLimitBaseTool.Id, out price ) )
                        {
                            if( price != order.GetStopLossLimitPrice() )
                            {
                                TryRemoveToolAt( price, stopLimitBaseTool );
                                PlaceTool( order.GetStopLossLimitPrice(), stopLimitBaseTool );
                            }

                            if( baseTool.renderedOrders == null )
                                baseTool.renderedOrders = new List<BaseTradingTool>();
                            if( !baseTool.renderedOrders.Contains( stopLimitBaseTool ) )
                                baseTool.renderedOrders.Add( stopLimitBaseTool );

                            if( stopBaseTool.renderedOrders == null )
                                stopBaseTool.renderedOrders = new List<BaseTradingTool>();
                            if( !stopBaseTool.renderedOrders.Contains( stopLimitBaseTool ) )
                                stopBaseTool.renderedOrders.Add( stopLimitBaseTool );
                        }
                        else
                        {
                            // A missing limit cell is created as a StopLossOrderCell with
                            // IsTeilOrder set and placed at GetStopLossLimitPrice().
                            stopLimitBaseTool = new StopLossOrderCell( null, order, this )
                            {
                                IsTeilOrder = true
                            };
                            PlaceTool( order.GetStopLossLimitPrice(), stopLimitBaseTool );

                            if( baseTool.renderedOrders == null )
                                baseTool.renderedOrders = new List<BaseTradingTool>();
                            baseTool.renderedOrders.Add( stopLimitBaseTool );

                            if( stopBaseTool.renderedOrders == null )
                                stopBaseTool.renderedOrders = new List<BaseTradingTool>();
                            stopBaseTool.renderedOrders.Add( stopLimitBaseTool );
                        }
                    }
                    else if( toolIdToToolCollection.TryGetValue( String.Concat( order.GetId(), "-SLL" ), out stopLimitBaseTool ) &&
                        !String.IsNullOrEmpty( stopLimitBaseTool.Id ) && toolIdToPriceCollection.TryGetValue( stopLimitBaseTool.Id, out price ) )
                    {
                        // HasStopLossLimit is false but a limit cell is still registered: it is
                        // taken off its row and unlinked from both parents.
                        TryRemoveToolAt( price, stopLimitBaseTool );
                        if( baseTool.renderedOrders != null )
                            baseTool.renderedOrders.Remove( stopLimitBaseTool );

                        if( stopBaseTool?.renderedOrders != null )
                            stopBaseTool.renderedOrders.Remove( stopLimitBaseTool );
                    }
                }
                else
                {
                    // Stop price unset: the limit cell goes first, then the stop-loss cell, each
                    // unlinked from the main cell. The limit cell is only looked for when a
                    // stop-loss cell is registered with a price.
                    BaseTradingTool stopBaseTool;
                    Double stopStackPrice;
                    if( toolIdToToolCollection.TryGetValue( String.Concat( order.GetId(), "-SL" ), out stopBaseTool ) &&
                        !String.IsNullOrEmpty( stopBaseTool.Id ) && toolIdToPriceCollection.TryGetValue( stopBaseTool.Id, out stopStackPrice ) )
                    {
                        BaseTradingTool stopLimitBaseTool;
                        Double stopLimitPrice;
                        if( toolIdToToolCollection.TryGetValue( String.Concat( order.GetId(), "-SLL" ), out stopLimitBaseTool ) &&
                            !String.IsNullOrEmpty( stopLimitBaseTool.Id ) && toolIdToPriceCollection.TryGetValue( stopLimitBaseTool.Id, out stopLimitPrice ) )
                        {
                            TryRemoveToolAt( stopLimitPrice, stopLimitBaseTool );
                            if( baseTool.renderedOrders != null )
                                baseTool.renderedOrders.Remove( stopLimitBaseTool );

                            if( stopBaseTool.renderedOrders != null )
                                stopBaseTool.renderedOrders.Remove( stopLimitBaseTool );
                        }

                        TryRemoveToolAt( stopStackPrice, stopBaseTool );
                        if( baseTool.renderedOrders != null )
                            baseTool.renderedOrders.Remove( stopBaseTool );
                    }
                }
            }
        }

        /// <summary>
        /// Serves both added and updated positions. PlaceOrderTool on each renderer keeps the cell
        /// only on the matching side and removes a position cell from a renderer whose side no
        /// longer matches.
        /// </summary>
        private void OnPositionUpdated( TradeHistory.DataCache2 sender, OrderTypes.Position2 position )
        {
            PlaceOrderTool( position, null );
            scalperRenderer.PlaceOrderTool( position, null );
        }

        /// <summary>
        /// Replaces a position's take-profit cell in this renderer. Any registered old cell is
        /// taken off and unlinked, then the take order is placed with the position as parent and
        /// linked to the position's cell in scalperRenderer. It returns early when the partner has
        /// no cell for the position.
        /// </summary>
        private void OnTakeProfitAdded( TradeHistory.DataCache2 sender, OrderTypes.Position2 position )
        {
            OrderTypes.PositionBase positionOrder = position;
            BaseTradingTool baseTool;
            if( !scalperRenderer.toolIdToToolCollection.TryGetValue( positionOrder.GetId(), out baseTool ) )
                return;

            BaseTradingTool takeProfitOldTool;
            Double price;
            if( toolIdToToolCollection.TryGetValue( String.Concat( positionOrder.GetId(), "-TP" ), out takeProfitOldTool ) &&
                !String.IsNullOrEmpty( takeProfitOldTool.Id ) && toolIdToPriceCollection.TryGetValue( takeProfitOldTool.Id, out price ) )
            {
                TryRemoveToolAt( price, takeProfitOldTool );
                if( baseTool.renderedOrders != null )
                    baseTool.renderedOrders.Remove( takeProfitOldTool );
            }

            // Null when the take order fails PlaceOrderTool's account, instrument or side checks,
            // or is the tool being dragged; nothing is linked then.
            BaseTradingTool addedTool = PlaceOrderTool( position.GetTakeOrder(), positionOrder );
            if( addedTool != null )
            {
                if( baseTool.renderedOrders == null )
                    baseTool.renderedOrders = new List<BaseTradingTool>();
                baseTool.renderedOrders.Add( addedTool );
            }
        }

        private void OnTakeProfitRemoved( TradeHistory.DataCache2 sender, OrderTypes.Position2 position )
        {
            RemoveOrderTool( position.GetTakeOrder() );
            if( draggingTool != null && draggingTool.Id == position.GetTakeOrder().GetId() )
            {
                draggingTool = null;
                hoverTool = null;
            }
        }

        /// <summary>
        /// Replaces a position's stop-loss cell and its limit cell in this renderer, then places
        /// the stop order with the position as parent and links it, and its own children, to the
        /// position's cell in scalperRenderer.
        /// </summary>
        private void OnStopLossAdded( TradeHistory.DataCache2 sender, OrderTypes.Position2 position )
        {
            OrderTypes.PositionBase positionOrder = position;
            BaseTradingTool baseTool;
            if( !scalperRenderer.toolIdToToolCollection.TryGetValue( positionOrder.GetId(), out baseTool ) )
                return;

            BaseTradingTool stopOldTool;
            Double price;
            if( toolIdToToolCollection.TryGetValue( String.Concat( positionOrder.GetId(), "-SL" ), out stopOldTool )
                && !String.IsNullOrEmpty( stopOldTool.Id ) && toolIdToPriceCollection.TryGetValue( stopOldTool.Id, out price ) )
            {
                TryRemoveToolAt( price, stopOldTool );
                if( baseTool.renderedOrders != null )
                    baseTool.renderedOrders.Remove( stopOldTool );
            }

            // For an activated limit the old limit cell is registered under the stop order's id
            // plus "-SLL"; otherwise it is under the position's id plus "-SLL".
            String id = positionOrder.IsActivatedLimit ? String.Concat( position.GetStopOrder().GetId(), "-SLL" ) : String.Concat( positionOrder.GetId(), "-SLL" );
            if( toolIdToToolCollection.TryGetValue( id, out stopOldTool )
                && !String.IsNullOrEmpty( stopOldTool.Id ) && toolIdToPriceCollection.TryGetValue( stopOldTool.Id, out price ) )
            {
                TryRemoveToolAt( price, stopOldTool );
                if( baseTool.renderedOrders != null )
                    baseTool.renderedOrders.Remove( stopOldTool );
            }

            BaseTradingTool addedTool = PlaceOrderTool( position.GetStopOrder(), positionOrder );
            if( addedTool != null )
            {
                if( baseTool.renderedOrders == null )
                    baseTool.renderedOrders = new List<BaseTradingTool>();
                baseTool.renderedOrders.Add( addedTool );

                // The stop cell's own children, such as the limit cell that PlaceOrderTool
                // attaches for the PendingStatus type, are also linked directly to the position
                // cell.
                if( addedTool.renderedOrders != null )
                    baseTool.renderedOrders.AddRange( addedTool.renderedOrders );
            }
        }

        /// <summary>
        /// Disposes the stop order's main cell and drops the drag if that cell was being dragged.
        /// It then removes the limit cell registered under the stop order id plus "-SLL"; the stop
        /// order's Price is only the first guess for its row, as TryRemoveToolAt falls back to the
        /// mapped price.
        /// </summary>
        private void OnStopLossRemoved( TradeHistory.DataCache2 sender, OrderTypes.Position2 position )
        {
            RemoveOrderTool( position.GetStopOrder() );

            if( draggingTool != null && draggingTool.Id == position.GetStopOrder().GetId() )
            {
                draggingTool = null;
                hoverTool = null;
            }

            BaseTradingTool stopLimitBaseTool;
            if( ( position ).HasStopLossLimit && toolIdToToolCollection.TryGetValue( String.Concat( position.GetStopOrder().GetId(), "-SLL" ), out stopLimitBaseTool ) )
            {
                TryRemoveToolAt( position.GetStopOrder().Price, stopLimitBaseTool );
            }
        }

        /// <summary>
        /// Paints one ladder row per Model.Levels entry inside Bounds: the last-price fill, the
        /// row's placed tool and any lifted child on that row. After the loop come the hover tool,
        /// the dragged tool and the hover outline, so later items cover earlier ones. Every tool is
        /// drawn with one DrawOptions whose DrawStyle is ToolDrawStyle.NoRender.
        /// </summary>
        public override void Draw( Graphics gr )
        {
            gr.SetClip( Bounds );
            base.Draw( gr );

            Rectangle hoverRect = Rectangle.Empty;
            Rectangle visualTradingHoverRect = Rectangle.Empty;

            DrawOptions graphic = new DrawOptions
            {
                DrawStyle = ToolDrawStyle.NoRender
            };

            for( Int32 i = 0; i < Model.Levels.Count; i++ )
            {
                Level2Item data = Model.Levels[i];
                Int32 y = Model.RowToPixel( Bounds.Top, i );

                Boolean isSell = RendererType == MouseTraidingRendererType.Sell;
                // Rows leave one pixel at the top, and Sell cells also start one pixel further
                // right and are one pixel narrower: with Bounds.X 200 and width 80, a Sell cell
                // gets x 201 and width 79.
                Rectangle rectangle = new Rectangle( isSell ? Bounds.X + 1 : Bounds.X, y + 1, isSell ? Bounds.Width - 1 : Bounds.Width, Model.rowHeight - 1 );
                Double price = Model.GetPriceByRow( i );

                if( data.amgv == LevelKind.LastPrice )
                    gr.FillRectangle( Settings.scalperLastPriceBrush, rectangle );

                BaseTradingTool baseTool = null;
                if( toolsCollection.TryGetValue( price, out baseTool ) )
                {
                    // The hover tool's row is only remembered here; the tool is drawn after the
                    // loop.
                    if( hoverTool == baseTool )
                        hoverRect = rectangle;
                    else
                        baseTool.Draw( gr, rectangle, graphic );
                }

                if( draggingCollection.TryGetValue( price, out baseTool ) )
                {
                    baseTool.Draw( gr, rectangle, graphic );
                }

                // The outline needs trading allowed, the pointer on this exact row price, no drag
                // running and no text-block resize.
                if( IsTradingEnabled && !Double.IsNaN( currentMousePrice ) && currentMousePrice == price && draggingTool == null && !toolTipRenderer.IsTextBlockResizing )
                {
                    visualTradingHoverRect = rectangle;
                }
            }

            if( hoverTool != null && !hoverRect.IsEmpty )
            {
                hoverTool.Draw( gr, hoverRect, graphic );
            }

            // The dragged tool is drawn at its current price only while that price lies strictly
            // between Model.ComputeBottomPrice() and Model.CurrentPrice; outside that range it is
            // not drawn.
            if( draggingTool != null && draggingPrice < Model.CurrentPrice && draggingPrice > Model.ComputeBottomPrice() )
            {
                Rectangle rectangle = new Rectangle( Bounds.X, Model.GetPixelByPrice( Bounds.Top, draggingPrice ), Bounds.Width, Model.rowHeight );
                draggingTool.Draw( gr, rectangle, graphic );
            }
            if( !visualTradingHoverRect.IsEmpty )
            {
                gr.DrawRectangle( Settings.scalperSelectedToolPen, visualTradingHoverRect );
            }
            gr.ResetClip();
        }

        /// <summary>
        /// Draws a label beside the pointer with the tagStop or tagStop_Limit text in advanced mode
        /// (chosen by Utils.UseStopLimitOrders), else channelTag. The frame is the text width plus
        /// 10 px wide, 16 px high and 15 px below the pointer. For Sell it starts 10 px right of
        /// the pointer; for Buy it ends at the pointer, e.g. 40 px of text with the pointer at
        /// (300, 120) gives a Buy frame at (250, 135) sized 50 by 16. It relies on ThemeChanged and
        /// Localize having set the font, brush and tags.
        /// </summary>
        public void DrawActionLabel( Graphics gr )
        {
            if( IsTradingEnabled && !Double.IsNaN( currentMousePrice ) )
            {
                Rectangle messageRectangle = Rectangle.Empty;
                Point location = visualTradingMessageLocation;

                String message;
                if( IsAdvancedMode )
                    message = Utils.UseStopLimitOrders ? tagStop_Limit : tagStop;
                else
                    message = channelTag;

                messageRectangle.Width = (Int32)gr.MeasureString( message, font ).Width + 10;
                messageRectangle.Height = 16;
                messageRectangle.Location = new Point( location.X + ( RendererType == MouseTraidingRendererType.Sell ? 10 : ( -messageRectangle.Width ) ), location.Y + 15 );
                ThemeManager.DrawButtonFrame( gr, visualTradingMessageBrush, Pens.Black, messageRectangle, null, AdvancedButtonGroupLocation.None, true, 7 );
                gr.DrawString( message, font, Brushes.White, messageRectangle, stringFormatWithEllipsis );
            }
        }

        /// <summary>
        /// Precedence: a cursor from the base; outside Bounds, the base again; during a drag, the
        /// active-move cursor or Cursors.No depending on IsValidNewPrice at draggingPrice. Then,
        /// with trading allowed, the move cursor over a draggable tool's icon area, and with
        /// trading disallowed, noHoverCursor over a hovered tool.
        /// </summary>
        public override Cursor GetCursor( Point location )
        {
            var cursor = base.GetCursor( location );
            if( cursor != null )
                return cursor;

            if( !Bounds.Contains( location ) )
                return base.GetCursor( location );

            if( draggingTool != null )
            {
                return draggingTool.IsValidNewPrice( draggingPrice ) ? activeDraggingCursor : Cursors.No;
            }
            if( IsTradingEnabled )
            {
                if( hoverTool != null )
                {
                    if( hoverTool.AllowDrag && hoverTool.IsIconArea( location.X ) )
                        return dragCursor;
                    // cursor is null at this point, since a non-null base cursor has already
                    // returned above, so the button area gets null.
                    if( hoverTool.IsButtonArea( location.X ) )
                        return cursor;
                }

                return base.GetCursor( location );
            }
            else if( hoverTool != null )
            {
                return noHoverCursor;
            }

            return base.GetCursor( location );
        }

        /// <summary>
        /// Sets the column tag by side and the three label texts that DrawActionLabel shows.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            tag = RendererType == MouseTraidingRendererType.Buy ? Charting.Localization2.Translate( "property.Buy" ) : Charting.Localization2.Translate( "property.Sell" );
            tagStop = Charting.Localization2.Translate( "property.Stop" );
            tagStop_Limit = Charting.Localization2.Translate( "property.Stop Limit" );
            channelTag = Charting.Localization2.Translate( "property.Limit" );
        }

        /// <summary>
        /// Reloads the side colors, cursors, font and label brush, and passes the theme change to
        /// each tool in toolsCollection.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            BackgroundColor = rendType == MouseTraidingRendererType.Buy ? AppContext2.Instance.ThemeColors.Colors.ScalperMouseTradingBuyBackColor : AppContext2.Instance.ThemeColors.Colors.ScalperMouseTradingSellBackColor;
            dragCursor = Assets.ImageCache.yh( "p_visual_trading.cursor-move.png", 0, 0 );
            activeDraggingCursor = Assets.ImageCache.yh( "p_visual_trading.cursor-move-active.png", 0, 0 );
            noHoverCursor = AppContext2.Instance.ThemeColors.GetCursor( AppContext2.Instance.ThemeColors.Chart_BilletHoverCursor );

            foreach( BaseTradingTool baseTool in toolsCollection.Values )
                baseTool.ThemeChanged();

            font = AppContext2.Instance.GetFonts().GetDefaultFont();
            visualTradingMessageBrush = rendType == MouseTraidingRendererType.Buy ? BrushFactory.CreateSolidBrush( AppContext2.Instance.ThemeColors.Colors.ChartVisualTrading_buyBackgroundActiveColor ) :
                BrushFactory.CreateSolidBrush( AppContext2.Instance.ThemeColors.Colors.ChartVisualTrading_sellBackgroundActiveColor );
        }

        /// <summary>
        /// Rebuilds the main cells from the trading cache: all three maps are cleared, then every
        /// active order and every position for this instrument and account goes through
        /// PlaceOrderTool. Take-profit and stop-loss child cells are not recreated here;
        /// RebuildTools is what adds them.
        /// </summary>
        public void ReloadTools()
        {
            toolsCollection.Clear();
            toolIdToToolCollection.Clear();
            toolIdToPriceCollection.Clear();
            // Runs after the clears, so lifted drag children are placed into the emptied maps
            // rather than wiped with them.
            FlushPendingTools( true );
            foreach( OrderTypes.ProtectiveOrder order in global::Charting.UserSession.Current.GetTradingCache().GetOrdersFor( Model.Instrument, Model.Account, null, false ) )
            {
                if( AppTitles.ActiveOrderStatuses.Contains( order.GetOrderType() ) )
                    PlaceOrderTool( order, null );
            }

            foreach( OrderTypes.Position2 position in global::Charting.UserSession.Current.GetTradingCache().GetPositions( Model.Instrument, Model.Account ) )
            {
                PlaceOrderTool( position, null );
            }
        }

        /// <summary>
        /// Adds child cells for orders and positions whose main cell is already in scalperRenderer.
        /// An active order whose side does not match this renderer gets take-profit, stop-loss and
        /// stop-loss-limit cells according to its SlTpHolder flags; a position gets its take and
        /// stop orders through PlaceOrderTool. Links are appended without duplicate checks, so it
        /// expects those children to be absent, as they are after ReloadTools.
        /// </summary>
        public void RebuildTools()
        {
            foreach( OrderTypes.ProtectiveOrder order in global::Charting.UserSession.Current.GetTradingCache().GetOrdersFor( Model.Instrument, Model.Account, null, false ) )
            {
                BaseTradingTool orderBaseTool;
                if( AppTitles.ActiveOrderStatuses.Contains( order.GetOrderType() ) && scalperRenderer.toolIdToToolCollection.TryGetValue( order.GetId(), out orderBaseTool ) )
                {
                    // For the PendingStatus type the children hang from the first child, the limit
                    // cell, as in OnOrderUpdated.
                    if( order.GetOrderType() == PendingStatus && orderBaseTool.renderedOrders != null && orderBaseTool.renderedOrders.Count > 0 )
                        orderBaseTool = orderBaseTool.renderedOrders[0];

                    if( !MatchesRendererSide( order ) )
                    {
                        OrderTriggerState holder = order.SlTpHolder;
                        if( !holder.IsStopPriceUnset )
                        {
                            TakeProfitTool takeBaseTool = new TakeProfitTool( null, order, this );
                            PlaceTool( order.TakeProfitPrice, takeBaseTool );
                            if( orderBaseTool.renderedOrders == null )
                                orderBaseTool.renderedOrders = new List<BaseTradingTool>();
                            orderBaseTool.renderedOrders.Add( takeBaseTool );
                        }

                        if( !holder.IsTrailingPriceUnset )
                        {
                            StopLossOrderCell stopBaseTool = new StopLossOrderCell( null, order, this );
                            PlaceTool( order.StopLossPrice, stopBaseTool );
                            if( orderBaseTool.renderedOrders == null )
                                orderBaseTool.renderedOrders = new List<BaseTradingTool>();
                            orderBaseTool.renderedOrders.Add( stopBaseTool );

                            if( !holder.IsLimitPriceUnset )
                            {
                                StopLossOrderCell stopLimitBaseTool = new StopLossOrderCell( null, order, this )
                                {
                                    IsTeilOrder = true
                                };
                                PlaceTool( order.GetStopLossLimitPrice(), stopLimitBaseTool );
                                orderBaseTool.renderedOrders.Add( stopLimitBaseTool );

                                if( stopBaseTool.renderedOrders == null )
                                    stopBaseTool.renderedOrders = new List<BaseTradingTool>();
                                stopBaseTool.renderedOrders.Add( stopLimitBaseTool );
                            }
                        }
                    }
                }
            }

            foreach( OrderTypes.Position2 position in global::Charting.UserSession.Current.GetTradingCache().GetPositions( Model.Instrument, Model.Account ) )
            {
                BaseTradingTool positionBaseTool;
                if( scalperRenderer.toolIdToToolCollection.TryGetValue( ( position ).GetId(), out positionBaseTool ) )
                {
                    if( position.GetTakeOrder() != null )
                    {
                        BaseTradingTool takeBaseTool = PlaceOrderTool( position.GetTakeOrder(), position );
                        if( positionBaseTool.renderedOrders == null )
                            positionBaseTool.renderedOrders = new List<BaseTradingTool>();
                        positionBaseTool.renderedOrders.Add( takeBaseTool );
                    }

                    if( position.GetStopOrder() != null )
                    {
                        BaseTradingTool stopBaseTool = PlaceOrderTool( position.GetStopOrder(), position );
                        if( positionBaseTool.renderedOrders == null )
                            positionBaseTool.renderedOrders = new List<BaseTradingTool>();
                        positionBaseTool.renderedOrders.Add( stopBaseTool );
                    }
                }
            }
        }

        /// <summary>
        /// Puts the cell for one order or position on its row and returns the main tool. It returns
        /// null when the item belongs to another account or instrument, to the other side, or is
        /// the tool being dragged. An existing cell, found by id or by id plus "-STL", is reused:
        /// it and its children are lifted off their rows first, and the main cell is placed again.
        /// parent is passed on to any tool created here.
        /// </summary>
        private BaseTradingTool PlaceOrderTool( OrderTypes.PositionBase baseOrderPosition, OrderTypes.PositionBase parent = null )
        {
            if( Model.Account != baseOrderPosition.GetAccount() )
                return null;

            if( !CachedInstrument.AreSameInstrument( Model.Instrument, baseOrderPosition.Instrument ) )
                return null;

            if( !MatchesRendererSide( baseOrderPosition ) )
            {
                // A position that no longer matches this side has its old cell removed; an order
                // is left as it is.
                if( baseOrderPosition is OrderTypes.Position2 )
                    RemoveOrderTool( baseOrderPosition );
                return null;
            }

            BaseTradingTool tool = null;
            BaseTradingTool limitPriceOrder = null;

            if( !toolIdToToolCollection.TryGetValue( baseOrderPosition.GetId(), out tool ) &&
                    !toolIdToToolCollection.TryGetValue( String.Concat( baseOrderPosition.GetId(), "-STL" ), out tool ) )
            {
                OrderTypes.ProtectiveOrder order = baseOrderPosition as OrderTypes.ProtectiveOrder;
                // A stop-limit order gets a second cell at its limit price: a StopLossOrderCell
                // marked IsTeilOrder for SL orders, otherwise a StopLimitOrderCell. The main tool
                // is then created for the trigger price.
                if( order != null && order.GetOrderType() == PendingStatus )
                {
                    if( order.IsSLOrder )
                    {
                        limitPriceOrder = new StopLossOrderCell( order, parent, this )
                        {
                            IsTeilOrder = true
                        };
                    }
                    else
                    {
                        limitPriceOrder = new StopLimitOrderCell( null, order, this );
                    }
                }

                tool = BaseTradingTool.CreateTool( baseOrderPosition, parent, this );
            }
            else
            {
                // An update for the tool currently being dragged is ignored, so the drag is not
                // disturbed.
                if( draggingTool != null && draggingTool.Id == tool.Id )
                {
                    return null;
                }

                Double price;
                if( !String.IsNullOrEmpty( tool.Id ) && toolIdToPriceCollection.TryGetValue( tool.Id, out price ) )
                {
                    // An order that has become an activated limit while its cell is not a
                    // StopLimitOrderCell has the old cell removed through RemoveOrderTool, and its
                    // first child, the limit cell, is reused as limitPriceOrder.
                    if( baseOrderPosition.IsActivatedLimit && !( tool is StopLimitOrderCell ) )
                    {
                        RemoveOrderTool( baseOrderPosition );
                        if( tool.renderedOrders?.Count > 0 )
                        {
                            limitPriceOrder = tool.renderedOrders[0];
                        }
                    }
                    else
                    {
                        TryRemoveToolAt( price, tool );
                    }

                    // Each child's price entry is removed before TryRemoveToolAt, so only the Id
                    // match on that row can take it off. limitPriceOrder ends up as the last child
                    // removed, and only for the PendingStatus type is it placed again below; other
                    // children are not put back here.
                    if( tool.renderedOrders != null )
                    {
                        foreach( BaseTradingTool renderedTool in tool.renderedOrders )
                        {
                            if( toolIdToPriceCollection.TryRemove( renderedTool.Id, out price ) )
                            {
                                TryRemoveToolAt( price, renderedTool );
                                limitPriceOrder = renderedTool;
                            }
                        }
                    }
                }
                else if( tool is PendingOrderTool && baseOrderPosition != null )
                {
                    // A registered PendingOrderTool that has no price entry is replaced by a fresh
                    // tool.
                    tool = BaseTradingTool.CreateTool( baseOrderPosition, parent, this );
                }
            }

            OrderTypes.ProtectiveOrder orderTmp = baseOrderPosition as OrderTypes.ProtectiveOrder;
            // For a stop-limit order, the main tool is drawn at the stop price with the limit cell
            // as its only child, and the limit cell is drawn at the order's price. An activated
            // limit skips the main tool and places only the limit cell.
            if( orderTmp != null && orderTmp.GetOrderType() == PendingStatus && limitPriceOrder != null )
            {
                Boolean isActivatedLimit = baseOrderPosition.IsActivatedLimit;
                // Prices are rounded to the instrument's point size before they are used as row
                // keys.
                Double price = (Double)Model.Instrument.RoundPriceToNearestPointSize( orderTmp.GetStopPrice() );

                if( !isActivatedLimit )
                {
                    PlaceTool( price, tool );
                    tool.renderedOrders = new List<BaseTradingTool>();
                    tool.renderedOrders.Add( limitPriceOrder );
                }

                // SetOrder hands the current order to a StopLimitOrderCell, including one reused
                // from an earlier update.
                if( limitPriceOrder is StopLimitOrderCell stopLimitCell )
                    stopLimitCell.SetOrder( orderTmp );
                price = (Double)Model.Instrument.RoundPriceToNearestPointSize( baseOrderPosition.Price );
                PlaceTool( price, limitPriceOrder );
            }
            else if( tool != null )
            {
                Double price = (Double)Model.Instrument.RoundPriceToNearestPointSize( baseOrderPosition.Price );
                PlaceTool( price, tool );
            }

            // For an activated limit the returned main tool has not been placed; only the limit
            // cell has.
            return tool;
        }

        /// <summary>
        /// Registers every ';'-separated Id of the tool in both id maps, mapping each id of a
        /// ToolGroup to its sub-tool from FindToolById; e.g. Id "7;8" maps "7" and "8" to their
        /// sub-tools and both to price. It then puts the tool on the row: alone if the row is
        /// empty, otherwise merged into the row's tool by AddTool, and a null merge result empties
        /// the row. All of this runs under the lock on toolsCollection, which TryRemoveToolAt
        /// shares.
        /// </summary>
        public void PlaceTool( Double price, BaseTradingTool newTool )
        {
            lock( toolsCollection )
            {
                // A tool with an empty Id is still put on the row, but it cannot be found by id
                // later.
                if( !String.IsNullOrEmpty( newTool.Id ) )
                {
                    String[] ids = newTool.Id.Split( new[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
                    Boolean isComposited = newTool is ToolGroup;
                    for( Int32 i = 0; i < ids.Length; i++ )
                    {
                        if( isComposited )
                        {
                            ToolGroup compositedFallTool = newTool as ToolGroup;
                            toolIdToToolCollection[ids[i]] = compositedFallTool.FindToolById( ids[i] );
                        }
                        else
                        {
                            toolIdToToolCollection[ids[i]] = newTool;
                        }
                        toolIdToPriceCollection[ids[i]] = price;
                    }
                }
                if( !toolsCollection.TryGetValue( price, out BaseTradingTool addedTool ) )
                {
                    toolsCollection[price] = newTool;
                    return;
                }
                else
                {
                    BaseTradingTool mergedTool = addedTool.AddTool( newTool );
                    if( mergedTool != null )
                    {
                        toolsCollection[price] = mergedTool;
                        return;
                    }

                    toolsCollection.TryRemove( price, out _ );
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the main cell of an order or position and disposes it; nothing happens if its id
        /// is not in toolIdToToolCollection. The id entry is taken out before TryRemoveToolAt runs.
        /// </summary>
        private void RemoveOrderTool( OrderTypes.PositionBase baseOrderPosition )
        {
            if( !toolIdToToolCollection.TryRemove( baseOrderPosition.GetId(), out BaseTradingTool toolToRemvoe ) )
                return;

            // The row is recomputed from the item. A stop-limit order (10033) sits at its stop
            // price, everything else at its price (a position at its open price). TryRemoveToolAt
            // falls back to the Id map if this row does not match.
            Double price;
            if( baseOrderPosition is OrderTypes.Position2 position )
            {
                price = ( position ).Price;
            }
            else
            {
                OrderTypes.ProtectiveOrder order = (OrderTypes.ProtectiveOrder)baseOrderPosition;
                price = order.GetOrderType() != PendingStatus ? order.Price : order.GetStopPrice();
            }

            price = (Double)Model.Instrument.RoundPriceToNearestPointSize( price );
            TryRemoveToolAt( price, toolToRemvoe );
            toolToRemvoe.Dispose();
        }

        /// <summary>
        /// Finds the row holding the tool: the given price if the tool there has the same Id,
        /// otherwise the price mapped for the tool's Id, which then replaces the argument.
        /// RemoveTool gives the row's new content; a null result empties the row and drops the row
        /// tool's id. Then every ';'-separated id of the removed tool leaves both maps. It returns
        /// false and changes nothing when neither lookup finds a row; a take-profit cell mapped to
        /// 101.25 but passed 101.0 is still removed from 101.25.
        /// </summary>
        public Boolean TryRemoveToolAt( Double price, BaseTradingTool toolToRemvoe )
        {
            lock( toolsCollection )
            {
                if( ( toolsCollection.TryGetValue( price, out BaseTradingTool candiatorForRemove ) && candiatorForRemove.Id == toolToRemvoe.Id ) ||
                    ( !String.IsNullOrEmpty( toolToRemvoe.Id ) && toolIdToPriceCollection.TryGetValue( toolToRemvoe.Id, out price ) &&
                    toolsCollection.TryGetValue( price, out candiatorForRemove ) ) )
                {
                    BaseTradingTool removedTool = candiatorForRemove.RemoveTool( toolToRemvoe );
                    if( removedTool != null )
                    {
                        toolsCollection[price] = removedTool;
                    }
                    else
                    {
                        toolsCollection.TryRemove( price, out candiatorForRemove );
                        toolIdToToolCollection.TryRemove( candiatorForRemove.Id, out _ );
                    }

                    String[] ids = toolToRemvoe.Id.Split( new[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
                    for( Int32 i = 0; i < ids.Length; i++ )
                    {
                        toolIdToPriceCollection.TryRemove( ids[i], out _ );
                        toolIdToToolCollection.TryRemove( ids[i], out _ );
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tracks the pointer over the column. It ends a hover the pointer has left, starts a drag
        /// once a press moves off its row, moves a running drag with autoscroll near the edges, and
        /// otherwise updates the hover price and hover tool. It returns false while a text block is
        /// resized or when the pointer is outside Bounds, and true otherwise.
        /// </summary>
        public override Boolean ProcessMouseMove( MouseEventArgs e )
        {
            if( base.ProcessMouseMove( e ) )
                return true;

            if( toolTipRenderer.IsTextBlockResizing )
                return false;

            // The hover is only re-tested while no press is recorded; during a press the hover
            // tool stays, so GetDragTool can use it.
            if( hoverTool != null && draggingInitialPrice == 0d )
            {
                Rectangle rectangle = new Rectangle( Bounds.X, Model.GetPixelByPrice( Bounds.Top, hoverCandidatePrice ), Bounds.Width, Model.rowHeight );
                if( !hoverTool.StillHover( e.Location, rectangle ) )
                {
                    hoverTool.State = ToolState.Normal;
                    hoverTool = null;
                }
            }

            if( !Bounds.Contains( e.Location ) )
            {
                currentMousePrice = Double.NaN;
                return false;
            }

            Double currentPrice = Model.GetPriceByPixel( Bounds.Y, e.Y );

            // A drag starts only when a press is recorded and the pointer is on a different row
            // from the press; a press without movement stays a click.
            if( draggingTool == null && draggingInitialPrice != 0d && draggingInitialPrice != currentPrice )
            {
                BaseTradingTool candidate = null;
                if( hoverTool != null )
                {
                    Rectangle rectangle = new Rectangle( Bounds.X, Model.GetPixelByPrice( Bounds.Top, hoverCandidatePrice ), Bounds.Width, Model.rowHeight );
                    // The point handed to GetDragTool keeps the current X but sits mid-row on the
                    // press row: a press row at pixel 200 with rowHeight 18 gives Y 209.
                    Point p = new Point( e.X, Model.GetPixelByPrice( Bounds.Top, draggingInitialPrice ) + Model.rowHeight / 2 );
                    candidate = hoverTool.GetDragTool( p, rectangle );
                    if( candidate.AllowDrag )
                    {
                        TryRemoveToolAt( draggingInitialPrice, candidate );
                        draggingTool = candidate;
                        PendingOrderTool pendingTool = draggingTool as PendingOrderTool;
                        // Unless the tool is a PendingOrderTool with alwaysDragWithStopLossTool,
                        // its children are lifted in both renderers.
                        if( pendingTool == null || !pendingTool.alwaysDragWithStopLossTool )
                        {
                            scalperRenderer.DragTools( draggingTool.renderedOrders );
                            DragTools( draggingTool.renderedOrders );
                        }
                        else
                        {
                            // With alwaysDragWithStopLossTool the partner maps the first child to
                            // the press price and only the partner lifts the children. The zero
                            // shift then refreshes the pending price of lifted tools whose
                            // ValidPrice is NaN.
                            scalperRenderer.toolIdToPriceCollection[draggingTool.renderedOrders[0].Id] = draggingInitialPrice;
                            scalperRenderer.DragTools( draggingTool.renderedOrders );
                            pendingTool.pendingPrice = draggingInitialPrice;
                            scalperRenderer.ShiftPendingTools( 0d );
                            ShiftPendingTools( 0d );
                        }
                        draggingPrice = draggingInitialPrice;
                    }
                }
                else if( toolsCollection.TryGetValue( draggingInitialPrice, out candidate ) && candidate.AllowDrag )
                {
                    TryRemoveToolAt( draggingInitialPrice, candidate );
                    draggingTool = candidate;
                    scalperRenderer.DragTools( draggingTool.renderedOrders );
                    DragTools( draggingTool.renderedOrders );
                    draggingPrice = draggingInitialPrice;
                }
            }

            if( draggingTool != null )
            {
                Boolean isNewPriceValid = draggingTool.IsValidNewPrice( currentPrice );
                // A PendingOrderTool follows the pointer even to invalid prices, with
                // DraggingIsValid telling the overlay; other tools stop at their last valid price.
                if( isNewPriceValid || draggingTool is PendingOrderTool )
                {
                    // Children move by the same step: going from 100.50 to 100.75 shifts every
                    // lifted child by +0.25.
                    Double deltaPrice = currentPrice - draggingPrice;
                    scalperRenderer.ShiftPendingTools( deltaPrice );
                    ShiftPendingTools( deltaPrice );

                    draggingPrice = currentPrice;
                    if( draggingTool is PendingOrderTool tool )
                    {
                        tool.pendingPrice = draggingPrice;
                        toolTipRenderer.DraggingPosition = e.Location;
                        toolTipRenderer.DraggingIsValid = isNewPriceValid;
                    }

                    // The thresholds lie two rows from the rows of Model.CurrentPrice and
                    // Model.ComputeBottomPrice(); with CurrentPrice on row 5, maxPrice is row 7's
                    // price. Reaching or passing a threshold starts autoscroll, and
                    // OnPriceScrolled then carries the drag along.
                    Int32 maxVisibleIndex = Model.GetRowByPrice( Model.CurrentPrice ) + 2;
                    Double maxPrice = Model.GetPriceByRow( maxVisibleIndex );
                    Int32 minVisibleIndex = Model.GetRowByPrice( Model.ComputeBottomPrice() ) - 2;
                    Double minPrice = Model.GetPriceByRow( minVisibleIndex );
                    if( draggingPrice >= maxPrice )
                    {
                        Model.ScrollState = AutoscrollMode.Down;
                    }
                    else if( draggingPrice <= minPrice )
                    {
                        Model.ScrollState = AutoscrollMode.Up;
                    }
                    else
                    {
                        Model.ScrollState = AutoscrollMode.None;
                    }
                }
                else
                {
                    Model.ScrollState = AutoscrollMode.None;
                }
            }
            else
            {
                // With no drag, the pointer row becomes the hover price and a tool there becomes
                // the hover tool, but only with no button held and no hover tool already set.
                currentMousePrice = currentPrice;
                Model.ScrollState = AutoscrollMode.MouseHovering;

                BaseTradingTool candidateTool = null;
                if( e.Button == MouseButtons.None && toolsCollection.TryGetValue( currentPrice, out candidateTool ) && hoverTool == null )
                {
                    hoverTool = candidateTool;
                    hoverCandidatePrice = currentPrice;
                    candidateTool.State = IsTradingEnabled ? ToolState.Active_ButtonEnable : ToolState.Active_ButtonDisable;
                }
            }

            visualTradingMessageLocation = e.Location;
            return true;
        }

        /// <summary>
        /// While autoscroll runs, the row under the last pointer position gets a new price as the
        /// ladder scrolls. If the dragged tool accepts that price, the tool and its lifted children
        /// move there even though the mouse did not. The argument is not used.
        /// </summary>
        private void OnPriceScrolled( Double obj )
        {
            Int32 rowIndex = Model.PixelToRow( Bounds.Y, visualTradingMessageLocation.Y );
            if( Model.ScrollState == AutoscrollMode.Down || Model.ScrollState == AutoscrollMode.Up )
            {
                Double rowPrice = Model.GetPriceByRow( rowIndex );
                if( draggingTool != null && draggingTool.IsValidNewPrice( rowPrice ) )
                {
                    Double deltaPrice = rowPrice - draggingPrice;
                    scalperRenderer.ShiftPendingTools( deltaPrice );
                    ShiftPendingTools( deltaPrice );
                    draggingPrice = rowPrice;
                    if( draggingTool is PendingOrderTool pendingTool )
                    {
                        pendingTool.pendingPrice = draggingPrice;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the hover, clears the pointer price and forgets the press even when no drag ran; it
        /// always returns true.
        /// </summary>
        public override Boolean ProcessMouseLeave( EventArgs e )
        {
            if( hoverTool != null )
            {
                hoverTool.State = ToolState.Normal;
                hoverTool = null;
            }

            currentMousePrice = Double.NaN;
            // Leaving the control cancels the press and the drag: the dragged tool and its held
            // children go back to the rows they were lifted from.
            if( draggingTool != null )
            {
                // Lifted at 100.50 and dragged to 101.00 gives a delta of -0.50, which moves every
                // lifted child back by 0.50 before the flush places it.
                Double delta = draggingInitialPrice - draggingPrice;
                scalperRenderer.ShiftPendingTools( delta );
                ShiftPendingTools( delta );
                PlaceTool( draggingInitialPrice, draggingTool );
                if( draggingTool is PendingOrderTool pendingTool )
                    pendingTool.pendingPrice = draggingInitialPrice;
                scalperRenderer.FlushPendingTools( true );
                FlushPendingTools( true );
            }
            draggingInitialPrice = 0d;
            draggingTool = null;
            return true;
        }

        /// <summary>
        /// A click on an active tool goes first to its close button and then to its additional
        /// buttons. A click on the press row otherwise sends a new order, and any other click
        /// selects the tool on that row as the hover tool or clears the selection. Inside Bounds
        /// and without a text-block resize it returns true.
        /// </summary>
        public override Boolean ProcessMouseClick( MouseEventArgs e )
        {
            if( !Bounds.Contains( e.Location ) )
                return false;

            if( toolTipRenderer.IsTextBlockResizing )
                return false;

            // With a hover tool whose buttons are enabled, the click is taken as being on the
            // hover tool's row, even if the pointer is on another row.
            Double currentPrice = hoverTool != null && hoverTool.State == ToolState.Active_ButtonEnable ? hoverCandidatePrice : Model.GetPriceByPixel( Bounds.Y, e.Y );

            if( toolsCollection.TryGetValue( currentPrice, out BaseTradingTool tool ) && tool.State == ToolState.Active_ButtonEnable )
            {
                Point localPoint = getRendererPointByControlPoint( e.Location );
                Rectangle rectangle = new Rectangle( 0, Model.GetPixelByPrice( Bounds.Top, currentPrice ), Bounds.Width, Model.rowHeight );

                if( tool.ProcessButtonXClick( localPoint, Bounds.Width, visualTradingController ) )
                {
                    return true;
                }

                BaseTradingTool removeRenderedOrder = tool.ProcessAdditionalButtonClick( localPoint, rectangle, visualTradingController );
                // A returned PendingOrderTool ends the click. Any other returned tool is attached
                // to the overlay at this row, and the recorded press is cleared.
                if( removeRenderedOrder != null )
                {
                    if( removeRenderedOrder is PendingOrderTool )
                    {
                        return true;
                    }

                    toolTipRenderer?.AttachTool( this, removeRenderedOrder, rectangle );
                    draggingInitialPrice = 0d;
                    return true;
                }
            }

            // New orders come only from a click on the row where the button went down, with no
            // drag running and the press still recorded. In advanced mode the order is
            // StopOrderCode at a stop price, else LimitOrderCode at a price, and the side follows
            // the renderer. For example, a click at 100.25 on the Sell column in non-advanced mode
            // asks for a SellSide LimitOrderCode order at 100.25, sent to the controller with
            // VisualTradingAction.TrailingStop.
            if( IsTradingEnabled && currentPrice == draggingInitialPrice && draggingTool == null )
            {
                OrderParameters order = new OrderParameters();
                order.SetOrderType( IsAdvancedMode ? StopOrderCode : LimitOrderCode );
                order.SetSide( RendererType == MouseTraidingRendererType.Buy ? BuySide : SellSide );
                order.SetClientCode( Utils.GetClientCode( Account, Model.Instrument ) );
                if( IsAdvancedMode )
                    order.SetStopPrice( currentPrice );
                else
                    order.SetPrice( currentPrice );

                visualTradingController?.VisualTrading( null, VisualTradingAction.TrailingStop, new ChartStyles.TradingContext() { Order = order } );
            }
            else
            {
                if( hoverTool != null )
                {
                    hoverTool.State = ToolState.Normal;
                    hoverTool = null;
                }
                BaseTradingTool candidateTool = null;
                if( toolsCollection.TryGetValue( currentPrice, out candidateTool ) )
                {
                    hoverTool = candidateTool;
                    hoverCandidatePrice = currentPrice;
                    candidateTool.State = IsTradingEnabled ? ToolState.Active_ButtonEnable : ToolState.Active_ButtonDisable;
                }
            }

            return true;
        }

        /// <summary>
        /// For a left press inside the column, records the press row and point, and returns false
        /// even after recording them.
        /// </summary>
        public override Boolean ProcessMouseDown( MouseEventArgs e )
        {
            if( base.ProcessMouseDown( e ) )
                return true;

            if( !Bounds.Contains( e.Location ) )
                return false;

            if( toolTipRenderer.IsTextBlockResizing )
                return false;

            if( e.Button != MouseButtons.Left )
                return false;

            draggingInitialPrice = Model.GetPriceByPixel( Bounds.Y, e.Y );
            draggingInitialMousePoint = e.Location;

            return false;
        }

        /// <summary>
        /// Finishes a drag. An invalid PendingOrderTool without alwaysDragWithStopLossTool first
        /// snaps back to the press price, with lifted pending tools re-keyed to their ValidPrice.
        /// If the tool moved off the press row, or always drags with its stop-loss tool, it is
        /// placed at the new price (unless it always drags), children are put back only for a valid
        /// move, and ProcessMoveFinish sends the rounded price. Otherwise the tool and children
        /// return as they were. The press, drag and scroll state are then reset.
        /// </summary>
        public override Boolean ProcessMouseUp( MouseEventArgs e )
        {
            if( base.ProcessMouseUp( e ) )
                return true;

            if( toolTipRenderer.IsTextBlockResizing )
                return false;

            if( draggingTool != null )
            {
                PendingOrderTool pendingTool = draggingTool as PendingOrderTool;
                if( pendingTool != null && !pendingTool.alwaysDragWithStopLossTool && !pendingTool.IsValidNewPrice( draggingPrice ) )
                {
                    pendingTool.pendingPrice = draggingPrice = draggingInitialPrice;
                    // For a StopLimitOrderCell the partner renderer's lifted tools are re-keyed;
                    // otherwise this renderer's are.
                    if( pendingTool is StopLimitOrderCell )
                        ResetPendingToolPrices( scalperRenderer );
                    else
                        ResetPendingToolPrices( this );
                }

                toolTipRenderer.DraggingIsValid = true;
                Double newPrice = draggingPrice;
                Boolean alwaysDragWithStopLossTool = ( draggingTool as PendingOrderTool )?.alwaysDragWithStopLossTool ?? false;
                if( ( draggingInitialPrice != 0d && draggingInitialPrice != newPrice ) || alwaysDragWithStopLossTool )
                {
                    // validPrice is rounded with roundPrice when an instrument is set, while
                    // PlaceTool below uses the unrounded draggingPrice.
                    Double validPrice = Model.Instrument != null ? Model.Instrument.roundPrice( newPrice ) : newPrice;
                    if( !alwaysDragWithStopLossTool )
                    {
                        PlaceTool( newPrice, draggingTool );
                    }
                    Boolean isValidDragging = draggingTool.IsValidNewPrice( validPrice );
                    // For an invalid move, FlushPendingTools(false) drops the lifted children
                    // instead of putting them back, and no move is sent.
                    scalperRenderer.FlushPendingTools( isValidDragging );
                    FlushPendingTools( isValidDragging );

                    if( isValidDragging )
                        ( (IconTool)draggingTool ).ProcessMoveFinish( visualTradingController, validPrice );
                }
                else
                {
                    PlaceTool( newPrice, draggingTool );
                    scalperRenderer.FlushPendingTools( true );
                    FlushPendingTools( true );
                }
            }

            draggingInitialPrice = 0d;
            draggingInitialMousePoint = Point.Empty;
            draggingTool = null;
            Model.ScrollState = AutoscrollMode.MouseHovering;
            return false;
        }

        /// <summary>
        /// Re-keys every PendingOrderTool in the given renderer's draggingCollection by its
        /// ValidPrice; other lifted tools keep their shifted keys. Removing entries while
        /// enumerating is allowed for a ConcurrentDictionary. A null renderer does nothing.
        /// </summary>
        private void ResetPendingToolPrices( MouseTradingRenderer mouseTraidingRenderer )
        {
            if( mouseTraidingRenderer == null )
                return;

            List<PendingOrderTool> addedPair = new List<PendingOrderTool>();

            foreach( KeyValuePair<Double, BaseTradingTool> pair in mouseTraidingRenderer.draggingCollection )
            {
                if( pair.Value is PendingOrderTool )
                {
                    BaseTradingTool baseTool = null;
                    if( mouseTraidingRenderer.draggingCollection.TryRemove( pair.Key, out baseTool ) )
                    {
                        addedPair.Add( baseTool as PendingOrderTool );
                    }
                }
            }

            for( Int32 i = 0; i < addedPair.Count; i++ )
            {
                // TryAdd keeps only the first tool when two tools share a ValidPrice.
                mouseTraidingRenderer.draggingCollection.TryAdd( addedPair[i].ValidPrice, addedPair[i] );
            }
        }

        /// <summary>
        /// Escape on key down cancels a drag; the method returns true for every key.
        /// </summary>
        public override Boolean OnModifierKeyPressed( Keys key, Boolean isKeyDown )
        {
            if( isKeyDown && key == Keys.Escape )
            {
                escapeFromDragging();
            }

            return true;
        }

        /// <summary>
        /// Undoes a running drag. The tool returns to the press row, and its children are shifted
        /// back by the press price minus the drag price and placed again. With
        /// alwaysDragWithStopLossTool the tool is not placed back and the children are dropped. The
        /// pending price becomes NaN, and the press, drag and scroll state are reset.
        /// </summary>
        private void escapeFromDragging()
        {
            if( draggingTool == null )
                return;

            Boolean alwaysDragWithStopLossTool = ( draggingTool as PendingOrderTool )?.alwaysDragWithStopLossTool ?? false;
            if( !alwaysDragWithStopLossTool )
            {
                PlaceTool( draggingInitialPrice, draggingTool );
            }
            Double deltaPrice = draggingInitialPrice - draggingPrice;
            scalperRenderer.ShiftPendingTools( deltaPrice );
            ShiftPendingTools( deltaPrice );
            scalperRenderer.FlushPendingTools( !alwaysDragWithStopLossTool );
            FlushPendingTools( !alwaysDragWithStopLossTool );
            if( draggingTool is PendingOrderTool pendingTool )
                pendingTool.pendingPrice = Double.NaN;
            draggingInitialPrice = 0d;
            draggingInitialMousePoint = Point.Empty;
            draggingTool = null;
            Model.ScrollState = AutoscrollMode.MouseHovering;
        }

        /// <summary>
        /// Unregisters the same nine trading-cache handlers and the PriceScrolled handler. The
        /// cache handlers are removed before scalperRenderer is cleared, since OnOrderUpdated and
        /// several others dereference it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            global::Charting.UserSession.Current.GetTradingCache().RemoveOrderUpdatedHandler( new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>( OnOrderUpdated ) );
            global::Charting.UserSession.Current.GetTradingCache().RemoveOrderRemovedHandler( new DataEventHandler( OnOrderRemoved ) );
            global::Charting.UserSession.Current.GetTradingCache().RemovePositionAddedHandler( new AccountChangedHandler( OnPositionUpdated ) );
            global::Charting.UserSession.Current.GetTradingCache().RemovePositionRemovedHandler( new PositionChangedHandler( OnOrderRemoved ) );
            global::Charting.UserSession.Current.GetTradingCache().RemovePositionUpdatedHandler( new AccountChangedHandler( OnPositionUpdated ) );
            global::Charting.UserSession.Current.GetTradingCache().RemoveTakeProfitAddedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnTakeProfitAdded ) );
            global::Charting.UserSession.Current.GetTradingCache().RemoveTakeProfitRemovedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnTakeProfitRemoved ) );
            global::Charting.UserSession.Current.GetTradingCache().RemoveStopLossAddedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnStopLossAdded ) );
            global::Charting.UserSession.Current.GetTradingCache().RemoveStopLossRemovedHandler( new Action<TradeHistory.DataCache2, OrderTypes.Position2>( OnStopLossRemoved ) );

            scalperRenderer = null;
            Model.PriceScrolled -= OnPriceScrolled;
        }

        /// <summary>
        /// Starts a drag for a tool chosen elsewhere, from the hover row. The tool is lifted from
        /// hoverCandidatePrice, or from its mapped price if it is not there. The press and drag
        /// prices are set to that row, and its children are lifted in both renderers.
        /// </summary>
        public void StartDrag( BaseTradingTool toolToStartDrag )
        {
            TryRemoveToolAt( hoverCandidatePrice, toolToStartDrag );
            draggingTool = toolToStartDrag;
            draggingInitialPrice = hoverCandidatePrice;
            draggingPrice = draggingInitialPrice;
            scalperRenderer.DragTools( draggingTool.renderedOrders );
            DragTools( draggingTool.renderedOrders );
        }

        /// <summary>
        /// Sets the hover tool without changing its State or hoverCandidatePrice.
        /// </summary>
        public void SetHoverTool( BaseTradingTool hoverTool )
        {
            this.hoverTool = hoverTool;
        }

        /// <summary>
        /// Moves a tool list, depth first, from the ladder into draggingCollection. Each child's
        /// own children go first, then the child itself if its RendererType equals this renderer's
        /// and it is in this renderer's price map, so each of the two renderers lifts only its own
        /// children. A child whose renderedOrders is the very list being walked is skipped.
        /// </summary>
        public void DragTools( List<BaseTradingTool> toolsToDragWithMain )
        {
            if( toolsToDragWithMain == null )
                return;

            foreach( BaseTradingTool tool in toolsToDragWithMain )
            {
                if( tool.renderedOrders != toolsToDragWithMain )
                {
                    DragTools( tool.renderedOrders );

                    if( tool.RendererType == RendererType )
                    {
                        Double keyForDrag = 0d;
                        if( !String.IsNullOrEmpty( tool.Id ) && toolIdToPriceCollection.TryGetValue( tool.Id, out keyForDrag ) )
                        {
                            // A child is keyed by its current row; if two children share a row,
                            // only the last one stays.
                            draggingCollection[keyForDrag] = tool;
                            TryRemoveToolAt( keyForDrag, tool );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When addPending is true, puts each lifted tool back at its current key and sets a
        /// PendingOrderTool's pendingPrice to that key; with false the tools are dropped. The
        /// collection is emptied either way.
        /// </summary>
        public void FlushPendingTools( Boolean addPending = true )
        {
            if( addPending )
            {
                foreach( KeyValuePair<Double, BaseTradingTool> pair in draggingCollection )
                {
                    PlaceTool( pair.Key, pair.Value );
                    if( pair.Value is PendingOrderTool pendingTool )
                        pendingTool.pendingPrice = pair.Key;
                }
            }

            draggingCollection.Clear();
        }

        /// <summary>
        /// Moves every lifted tool by deltaPrice into a new dictionary, which then replaces
        /// draggingCollection. The sum is done in Decimal and rounded to the point size, so 1.1 +
        /// 0.2 gives 1.3 rather than the Double result 1.3000000000000003. Tools landing on the
        /// same key keep only the last. A PendingOrderTool's pendingPrice follows only while its
        /// ValidPrice is NaN, so a delta of 0 just refreshes those pending prices.
        /// </summary>
        public void ShiftPendingTools( Double deltaPrice )
        {
            ConcurrentDictionary<Double, BaseTradingTool> newValue = new ConcurrentDictionary<Double, BaseTradingTool>();
            foreach( KeyValuePair<Double, BaseTradingTool> pair in draggingCollection )
            {
                Double key = (Double)( (Decimal)pair.Key + (Decimal)deltaPrice );
                key = (Double)Model.Instrument.RoundPriceToNearestPointSize( key );
                newValue[key] = pair.Value;
                PendingOrderTool pendingTool = pair.Value as PendingOrderTool;
                if( pendingTool != null && Double.IsNaN( pendingTool.ValidPrice ) )
                {
                    pendingTool.pendingPrice = key;
                }
            }

            draggingCollection = newValue;
        }

        /// <summary>
        /// Makes X relative to the column's left edge and leaves Y in control coordinates, the same
        /// as the row pixels from Model.GetPixelByPrice(Bounds.Top, ...).
        /// </summary>
        private Point getRendererPointByControlPoint( Point point )
        {
            return new Point( point.X - Bounds.Left, point.Y );
        }

        /// <summary>
        /// True only for BuySide on the Buy renderer or SellSide on the Sell renderer; any other
        /// side value matches neither.
        /// </summary>
        private Boolean MatchesRendererSide( OrderTypes.PositionBase baseOrderPosition )
        {
            return ( baseOrderPosition.GetSide() == BuySide && rendType == MouseTraidingRendererType.Buy ) ||
                    ( baseOrderPosition.GetSide() == SellSide && rendType == MouseTraidingRendererType.Sell );
        }
    }
}
