/*
 * Draws an order's price line on a chart and handles mouse work on it: a row of cells (a button,
 * an "LMT" price label, quantity and price) placed at the line's Y, plus a floating info label
 * with connector lines when the line or its anchor leaves the visible area. Draw turns the order
 * price into a Y through the series' display-mode converter and lays out the cell rectangles,
 * which GetCurrentSelection then hit-tests to pick a TradeToolState. While a drag runs,
 * ProcessNewPosition updates currentPrice and currentY and shifts the attached stop-loss,
 * trailing-stop and take-profit tools by the same tick distance. ProcessMoveFinish then sends a
 * ModifyOrder request with the rounded price. The rectangles, currentPrice, currentY and isMoving
 * are shared state, so hit tests reflect the layout of the most recent Draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AppCore;
using ChartModel;
using Localization;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace Charting
{
	internal partial class ChartOrderLinePanel : OrderChartItem
	{
        /// <summary>
        /// Returns the order's stored price, not the price being dragged, which lives in
        /// currentPrice.
        /// </summary>
        public double OrderPrice { get { return order.Price; } }
        public ChartOrderLinePanel( Order order, AdvancedChartPanelContext advancedChartPanelContext, VisualTradingTool renderer )
			: base( order, advancedChartPanelContext, renderer )
		{
			// Every hit rectangle starts empty, so GetCurrentSelection matches nothing until the
			// first Draw lays the cells out.
			modifyButtonRectangle = Rectangle.Empty;
			priceLabelRectangle = Rectangle.Empty;
			quantityRectangle = Rectangle.Empty;
			sideRectangle = Rectangle.Empty;
			cancelButtonRectangle = Rectangle.Empty;
			// -1 marks "no price yet", the same marker the code checks for movingQuote and
			// hoverQuote.
			movedPrice = -1;
			currentPrice = -1;

			// Stays empty until Localize fills it; PriceText returns it whenever isInvalidPrice is
			// set.
			invalidPriceText = String.Empty;
		}
        /// <summary>
        /// Any exception while painting is swallowed by the empty catch, so a failed frame leaves
        /// only what was already drawn and keeps the rectangles from the last step that ran.
        /// </summary>
        public override void Draw( Graphics gr, ChartWindow2 window, DrawParams param )
		{
			if ( !drawSettings.Visible || order == null )
				return;

			// The clip bounds are floats; they are cut to whole pixels here for all later layout
			// and bounds tests.
			int clipLeftBound = ( int )gr.ClipBounds.Left;
			int clipRightBound = ( int )gr.ClipBounds.Right;

			try
			{
				// The anchor X from points[0] is kept at least 9 px inside the clip's left edge;
				// for example, with the clip at 0 and an anchor at -30, the panel starts at 9.
				int xValue = points[ 0 ][ 0 ];
				if ( xValue < clipLeftBound + 9 )
					xValue = clipLeftBound + 9;

                // moving chart panel to the right: make sure that the panel is still visible.
                if (drawSettings.ChartShifted) {
                    // When the chart is shifted, the anchor is ignored and the panel is pinned 15
                    // px from the left clip edge.
                    xValue = clipLeftBound + 15;
                }
                                    
                int yValue = points[ 0 ][ 1 ];
				// Drawing stops when both the X and the clip's right edge are negative, or when
				// the Y is outside ±999999999.9999999; the int Y is widened to double for these
				// tests.
				if ( ( xValue < 0 && clipRightBound < 0 ) ||
					yValue >= 999999999.9999999
					|| yValue >= 999999999.9999999
					|| yValue <= -999999999.9999999
					|| yValue <= -999999999.9999999 )
					return;

				// With a moving quote set, the order keeps its distance from the current price: a
				// quote of 1.2050, current 1.2000 and order 1.1980 give 1.2030.
				double actualPriceOfThisPosition = movingQuote != -1 ?
				    movingQuote - ( order.GetCurrentPrice() - order.Price ) :
				    order.Price;

				// While dragging, currentY is set by ProcessNewPosition, so it is not overwritten
				// here.
				if ( !isMoving )
				{
					// Settings that are null fall back to Bid. In Ask and Average mode the price
					// goes through the matching converter before LocatePrice, and the result is
					// rounded to a whole pixel.
					switch ( window.Model.MainSeries.PriceSettings?.DisplayMode ?? PriceDisplayMode.Bid )
					{
						case PriceDisplayMode.Bid:
							currentY = ( int )Math.Round( window.PriceScale.LocatePrice( actualPriceOfThisPosition ), 0 );
							break;

						case PriceDisplayMode.Ask:
							currentY = ( int )Math.Round(
								window.PriceScale.LocatePrice( window.Model.MainSeries.PriceSettings.AskConverter.GetCellCoordinates( actualPriceOfThisPosition ) ), 0 );
							break;

						case PriceDisplayMode.Average:
							currentY = ( int )Math.Round(
								window.PriceScale.LocatePrice( window.Model.MainSeries.PriceSettings.AverageConverter.GetCellCoordinates( actualPriceOfThisPosition ) ), 0 );
							break;
					}
				}

                // The label counts as off screen if either the anchor point or the point on the
                // price line lies outside the clip.
                isLabelOffscreen = !gr.ClipBounds.Contains( xValue, yValue ) || !gr.ClipBounds.Contains( xValue, currentY );

				// For an activated limit, the base line drawing, the floating label and the
				// connector to the order label are all skipped.
				bool limitedExecutionStatus = order.IsActivatedLimit;
				if ( !limitedExecutionStatus )
					base.Draw( gr, window, param );

				if ( isLabelOffscreen && !limitedExecutionStatus )
				{
					// можно не рисовать инфу в линии при скроллинге чарта
					bool isLineVisible = gr.ClipBounds.Contains( xValue, currentY );
					// Outside limit mode, with the price line also hidden, nothing more is drawn
					// and the rectangles keep their values from the previous Draw.
					if ( !isLimitMode && !isLineVisible )
						return;

					// In limit mode the label follows the price line's Y; otherwise it follows the
					// anchor's Y.
					int infoPanelYLocation = isLimitMode ? currentY : yValue;

					// isPanelTop is taken before the Y is clamped and only chooses which way the
					// label's arrow points.
					bool isPanelTop = infoPanelYLocation < gr.ClipBounds.Top;
					// A Y at or below the bottom is pinned 28 px above the bottom (23 px height
					// plus 5 px margin); every other Y, including a visible one, is pinned 3 px
					// below the top. With a clip of 0..400 and a Y of 450, the label sits at 372.
					if ( infoPanelYLocation >= ( int )gr.ClipBounds.Bottom )
					{
						infoPanelYLocation = ( int )( gr.ClipBounds.Bottom - 23f - 5f );
					}
					else
					{
						infoPanelYLocation = ( int )( gr.ClipBounds.Top + 3f );
					}

					// Limit mode shows the order price; the other case shows the rounded current
					// price from DescriptionText.
					string skStr = isLimitMode ? PriceText : DescriptionText();
					// The width is a fixed 55 px for the icon and type text, plus the measured
					// info text, plus 10 px padding. Limit mode moves the label 41 px to the
					// right.
					this.limitLabelRectangle = new Rectangle(
						isLimitMode ? xValue + 41 : xValue,
						infoPanelYLocation,
						55 + ( int )gr.MeasureString( skStr, toolFont ).Width + 10, 23 );

                    // A non-zero hover state picks the highlighted brush. The code 10030 or 10033
                    // is passed on to GetOrderTypeLabel for the type text.
                    DrawInfoLabel( gr, isPanelTop, mouseState.HoverState != 0, limitLabelRectangle, isLimitMode ?
                        10030 : 10033, skStr );

                    //It means that panel outside the chart area.
                    if ( !isLineVisible )
                    {
                        // The connector runs from the order label's top edge (side 10000) or
                        // bottom edge, 5 px in from its left, to the info label's vertical middle,
                        // and then across to its left edge.
                        bool isBuyPosition = order.GetSide() == 10000;

                        gr.DrawLines( connectionLinesPenWhenIsOutOfChartArea, new Point[]
                        {
                            new Point( orderLabelRectangle.Left + 5, isBuyPosition ? orderLabelRectangle.Top : orderLabelRectangle.Bottom ),
                            new Point( orderLabelRectangle.Left + 5, limitLabelRectangle.Top + (limitLabelRectangle.Height / 2) ),
                            new Point( limitLabelRectangle.Left , limitLabelRectangle.Top + (limitLabelRectangle.Height / 2) ),
                        } );

                        // Only the info label is left to hit-test: every other part is cleared so
                        // that clicks cannot land on cells that were not drawn.
                        // limitLabelRectangle and cancelButtonRectangle keep their values.
                        lineLabelRectangle = orderLabelRectangle = orderCloseRectangle = orderQuantityRectangle = stopLossRectangle = takeProfitRectangle = modifyButtonRectangle = priceLabelRectangle = quantityRectangle = sideRectangle = Rectangle.Empty;
                        return;
                    }
                }
				else
				{
					// Clearing this when the label is on screen stops GoToLinkRectangle hits on a
					// label that is not drawn.
					this.limitLabelRectangle = Rectangle.Empty;
				}

                // The cells start 41 px right of the line label in limit mode, or of the anchor
                // otherwise. The 11x24 button is centred on currentY, and the 55x23 price cell
                // sits to its right, 1 px lower.
                int x = ( isLimitMode ? lineLabelRectangle.X : xValue ) + 41;
                modifyButtonRectangle = new Rectangle( x, currentY - 12, 11, 24 );
                priceLabelRectangle = new Rectangle(
					modifyButtonRectangle.Right,
					modifyButtonRectangle.Y + 1,
					55,
					23 );

				Image orderImage = null;
				Image closeOrderImage = null;
				SolidBrush backgroundBrush = null;
				Brush foregroundBrush = null;
				Pen connectionLinesPen = null;
				Pen separatorPen = null;
				// When the label is off screen, the info-panel palette and the limit icon are used
				// instead of the base style.
				GetToolViewStyle( out backgroundBrush, out foregroundBrush, out connectionLinesPen, out separatorPen,
					out orderImage, out closeOrderImage );

				// DrawCloseButton is given the rectangle that GetCurrentSelection maps to
				// TradeToolState.Icon.
				DrawCloseButton( gr, backgroundBrush, separatorPen, modifyButtonRectangle );

				gr.FillRectangle( backgroundBrush, priceLabelRectangle );
				// Each cell gets a 1 px separator just inside its right edge; the quantity and
				// price cells below repeat this.
				gr.DrawLine( separatorPen, priceLabelRectangle.Right - 1, priceLabelRectangle.Top, priceLabelRectangle.Right - 1, priceLabelRectangle.Bottom - 1 );//vertical
                // The icon is fitted into the first 20 px of the price cell, and "LMT" fills the
                // rest.
                gr.DrawImageUnscaledAndClipped( orderImage,
                    new Rectangle( ThemeProvider.FitRectangleToSize( new Rectangle( priceLabelRectangle.Location, new Size( 20, priceLabelRectangle.Height ) ), orderImage.Size ),
                        orderImage.Size ) );

    gr.DrawString( "LMT", toolFont, foregroundBrush,
                    new Rectangle( priceLabelRectangle.X + 20, priceLabelRectangle.Y, priceLabelRectangle.Width - 20, priceLabelRectangle.Height ),
					Utils.drawStringTextFormat );

				if ( !limitedExecutionStatus )
				{
					// The connector's X is 5 px into the order label in limit mode, or 10 px right
					// of the anchor otherwise. It ends at the vertical middle of the button's left
					// edge, and its start edge (top or bottom) depends on the side.
					x = isLimitMode ? orderLabelRectangle.Left + 5 : xValue + 10;
					bool isBuyOrder = order.GetSide() == 10000;
					gr.DrawLines( connectionLinesPenWhenIsOutOfChartArea, new Point[]
					{
						new Point( x, isBuyOrder ?
							( isLimitMode ? orderLabelRectangle.Top : limitLabelRectangle.Top ) :
							( isLimitMode ? orderLabelRectangle.Bottom : limitLabelRectangle.Bottom ) ),
						new Point( x, modifyButtonRectangle.Top + modifyButtonRectangle.Height / 2 ),
						new Point( modifyButtonRectangle.Left, modifyButtonRectangle.Top + modifyButtonRectangle.Height / 2 ),
					} );
				}

				// A collapsed panel shows only the button and the price cell; the other cells are
				// emptied so they add no width and get no hits.
				if ( !Collapsed )
				{
					bool inLots = ServiceLocator.GetInstance().GetSettings().IsQuantityInLots();
					// When quantity is not shown in lots, the amount is scaled by the lot size;
					// for example, 2 with a lot size of 100000 shows 200000.
					double amount = inLots ? order.Amount : order.Amount * order.GetInstrument().LotSize;
					string quantityText = ( ( TradingInstrument )order.SymbolInfo ).DataCache.FormatQuantity( order.SymbolInfo, amount, inLots, order.Account );

					quantityRectangle = new Rectangle( priceLabelRectangle.Right,
						priceLabelRectangle.Top,
						( int )gr.MeasureString( quantityText, toolFont ).Width + 10,
						priceLabelRectangle.Height );

					gr.FillRectangle( backgroundBrush, quantityRectangle );
					gr.DrawLine( separatorPen, quantityRectangle.Right - 1, quantityRectangle.Top, quantityRectangle.Right - 1, quantityRectangle.Bottom - 1 );//vertical
	                gr.DrawString( quantityText, toolFont, foregroundBrush, quantityRectangle, Utils.drawStringTextFormat );

					string priceText = PriceText;
					// Despite its name, this cell shows PriceText, which is the dragged price
					// while moving.
					sideRectangle = new Rectangle( quantityRectangle.Right,
						quantityRectangle.Top,
						( int )gr.MeasureString( priceText, toolFont ).Width + 10,
						quantityRectangle.Height );
					gr.FillRectangle( backgroundBrush, sideRectangle );
					gr.DrawLine( separatorPen, sideRectangle.Right - 1, sideRectangle.Top, sideRectangle.Right - 1, sideRectangle.Bottom - 1 );//vertical
	                gr.DrawString( priceText, toolFont, foregroundBrush, sideRectangle,
						Utils.drawStringTextFormat );

                    // All four conditions are always evaluated because of the non-short-circuit &.
                    // The cancel button appears only for an activated limit, when trading is not
                    // read-only, cancelling or closing is allowed and the app is online.
                    if ( ( !param.Context.Trading.IsReadOnly && ( AllowCancelOrder || AllowClosePosition ) && !Utils.isOffline() ) & limitedExecutionStatus )
                    {
						cancelButtonRectangle = sideRectangle;
						// The button is made square using the cell's height, grown by 1 px upward,
						// and placed just right of the price cell.
						cancelButtonRectangle.Width = cancelButtonRectangle.Height;
						cancelButtonRectangle.Height += 1;
						cancelButtonRectangle.Y -= 1;
						cancelButtonRectangle.X = sideRectangle.Right;
						ThemeProvider.DrawAdvancedButton( gr, backgroundBrush, null, cancelButtonRectangle, null, AdvancedButtonGroupLocation.Right,
							true, 7 );
						gr.DrawImageUnscaled( closeOrderImage, ThemeProvider.FitRectangleToSize( cancelButtonRectangle, closeOrderImage.Size ) );
					}
					else
					{
						cancelButtonRectangle = Rectangle.Empty;
					}


	                // The stop-loss placeholder is drawn only when the order has neither a
	                // stop-loss price nor a distance, SL is allowed and trading is not read-only.
	                // Otherwise its hit area is cleared and its price reset to -1.
	                if ( order.GetStopLoss() == null && double.IsNaN( order.GetStopLossDistance() ) && AllowSL && !param.Context.Trading.IsReadOnly )
					{
						DrawSlTpLine( gr, true, ref stopLossPrice, ref stopLossRectangle, priceLabelRectangle );
					}
					else
					{
						stopLossRectangle = Rectangle.Empty;
						stopLossPrice = -1;
					}

	                // The take-profit placeholder follows the same rule as the stop-loss one
	                // above, using the TP checks.
	                if ( order.GetTakeProfit() == null && double.IsNaN( order.GetTakeProfitDistance() ) && AllowTP && !param.Context.Trading.IsReadOnly )
					{
						DrawSlTpLine( gr, false, ref takeProfitPrice, ref takeProfitRectangle, priceLabelRectangle );
					}
					else
					{
						takeProfitRectangle = Rectangle.Empty;
						takeProfitPrice = -1;
					}
				}
				else
				{
					quantityRectangle = Rectangle.Empty;
					sideRectangle = Rectangle.Empty;
					cancelButtonRectangle = Rectangle.Empty;
				}

				// The right end of the panel is the button's left edge plus every cell width;
				// cells that were emptied add zero.
				int infoToolMaxRight = modifyButtonRectangle.Left + modifyButtonRectangle.Width + priceLabelRectangle.Width + sideRectangle.Width + quantityRectangle.Width + cancelButtonRectangle.Width;
				// The line to the right edge is drawn only if the panel ends more than 3 px before
				// the clip's right edge.
				bool overflowsRight = infoToolMaxRight > clipRightBound - 3;

				int horLineYCoord = priceLabelRectangle.Top + ( priceLabelRectangle.Height / 2 );
				if ( !overflowsRight )
					gr.DrawLine( connectionLinesPen, infoToolMaxRight, horLineYCoord, clipRightBound, horLineYCoord );

				// With a moving quote set, a line is also drawn to the left, from 13 px left of
				// the anchor to X 0.
				if ( movingQuote != -1 )
	                gr.DrawLine( connectionLinesPen, xValue - 8 - 5,
	                    horLineYCoord, 0, horLineYCoord );

				// A price label for the price scale is added when the panel is expanded, being
				// dragged or hovered; dragging overrides the side colour.
				if ( !Collapsed || isMoving || Hovered )
				{
					SolidBrush linkRectBackgroundBrush = order.GetSide() == 10000 ? buyPriceBrush : sellPriceBrush;

					if ( isMoving )
						linkRectBackgroundBrush = movingPriceBrush;

					// The shown price is the dragged price while moving, otherwise the hover quote
					// if one is set, otherwise the order price.
					double periceToDisply = isMoving ? currentPrice :
						hoverQuote != -1 ? hoverQuote : order.Price;

					// The text is formatted before the display-mode conversion below, so the label
					// shows the raw price while only its position uses the converted value.
					string stringToDisply = order.SymbolInfo.formatPrice( periceToDisply, true );


	                switch ( window.Model.MainSeries.PriceSettings?.DisplayMode ?? PriceDisplayMode.Bid )
	                {
	                    case PriceDisplayMode.Ask:
	                        periceToDisply = window.Model.MainSeries.PriceSettings.AskConverter.GetCellCoordinates( periceToDisply );
	                        break;

	                    case PriceDisplayMode.Average:
	                        periceToDisply = window.Model.MainSeries.PriceSettings.AverageConverter.GetCellCoordinates( periceToDisply );
	                        break;
	                    case PriceDisplayMode.Bid:
	                        break;
	                }



	                // Labels are appended to param.Labels rather than drawn here.
	                param.Labels.Add( new PriceLabel( LabelStyle.OrderLine,
						periceToDisply, linkRectBackgroundBrush, stringToDisply, null, null, null, -1 ) );
				}
			}
			catch
			{
			}
		}








        /// <summary>
        /// The base result is replaced by the first rectangle that contains the point, in the order
        /// listed here, so where cells overlap, the earlier one wins.
        /// </summary>
        protected override TradeToolState GetCurrentSelection( int x, int y )
		{
			TradeToolState newSelectedPartState = base.GetCurrentSelection( x, y );

			if ( priceLabelRectangle.Contains( x, y ) )
                newSelectedPartState = TradeToolState.Modify;
			else if ( sideRectangle.Contains( x, y ) )
                newSelectedPartState = TradeToolState.TrailingStop;
			else if ( quantityRectangle.Contains( x, y ) )
				newSelectedPartState = TradeToolState.Quantity;
			else if ( modifyButtonRectangle.Contains( x, y ) )
                newSelectedPartState = TradeToolState.Icon;
			else if ( limitLabelRectangle.Contains( x, y ) )
                newSelectedPartState = TradeToolState.GoToLinkRectangle;
			else if ( cancelButtonRectangle.Contains( x, y ) )
                newSelectedPartState = TradeToolState.Close;

			// A hit on the quote line is reported as the whole tool.
			if ( newSelectedPartState == TradeToolState.Quote )
				newSelectedPartState = TradeToolState.ToolView;

			return newSelectedPartState;
		}

		/// <summary>
		/// Drags started on the button, price or price-text cell move the order itself; every other
		/// part goes to the base class, and the price is then recomputed.
		/// </summary>
		public override void ProcessNewPosition(ChartWindow2 window, int x, int y, CashSeries cashItemSeries = null)
		{
			TradeToolState newSelectedPartState = ( ( TradeToolSelection )mouseState ).DistancePositionType;

			if ( newSelectedPartState == TradeToolState.Icon ||
                newSelectedPartState == TradeToolState.Modify ||
                newSelectedPartState == TradeToolState.TrailingStop )
			{
				// isMoving is set even when AllowModify is false; in that case currentPrice and
				// currentY are not updated.
				isMoving = true;
				isInvalidPrice = false;

				// уровень цены
				double priceLevel = 0;
				// The mode is read from the series passed in, not from the window's main series;
				// no series means Bid. GetPreciseY maps the scale value back to a price.
				PriceDisplayMode displayMode = cashItemSeries?.PriceSettings.DisplayMode ?? PriceDisplayMode.Bid;
                switch ( displayMode )
                {
                    case PriceDisplayMode.Bid:
                        priceLevel = window.PriceScale.getPriceByY(y);
                        break;
                    case PriceDisplayMode.Ask:
                        priceLevel = cashItemSeries.PriceSettings.AskConverter.GetPreciseY(window.PriceScale.getPriceByY(y));
                        break;
                    case PriceDisplayMode.Average:
                        priceLevel = cashItemSeries.PriceSettings.AverageConverter.GetPreciseY(window.PriceScale.getPriceByY(y));
                        break;
                }

                if (AllowModify )
				{
					currentPrice = priceLevel;

					// currentY starts as the raw mouse Y and is then snapped to the pixel of the
					// chosen price.
					currentY = y;
					switch ( displayMode )
					{
						case PriceDisplayMode.Bid:
							currentY = ( int )Math.Round( window.PriceScale.LocatePrice( currentPrice ), 0 );
							break;

						case PriceDisplayMode.Ask:
							currentY = ( int )Math.Round(
								window.PriceScale.LocatePrice( window.Model.MainSeries.PriceSettings.AskConverter.GetCellCoordinates( currentPrice ) ), 0 );
							break;

						case PriceDisplayMode.Average:
							currentY = ( int )Math.Round(
								window.PriceScale.LocatePrice( window.Model.MainSeries.PriceSettings.AverageConverter.GetCellCoordinates( currentPrice ) ), 0 );
							break;
					}
				}

                // Attached tools are shifted only when the order has a stop-loss or take-profit
                // price or distance.
                if ( order.GetStopLoss() != null || order.GetTakeProfit() != null || !double.IsNaN( order.GetStopLossDistance() ) || !double.IsNaN( order.GetTakeProfitDistance() ) )
				{
					if ( AllowSL )
					{
						field_value_new_order_tool( stopLossTool, window, y, cashItemSeries, displayMode );
						field_value_new_order_tool( trailingStopTool, window, y, cashItemSeries, displayMode );
					}

                    if ( takeProfitTool != null && AllowTP )
                    {
                        double basePrice = order.Price;

                        // The tool's distance from the order price is measured in ticks and
                        // reapplied with the same sign from the new price. The tool therefore
                        // stays on the same side: a take-profit above the order stays above the
                        // dragged order by the same tick count.
                        decimal ticks = order.SymbolInfo.CaclulateTicks( basePrice, ( decimal )takeProfitTool.Price - ( decimal )basePrice, false );

                        double newBasePrice = currentPrice;

                        takeProfitTool.NewPrice = ( double )order.SymbolInfo.CalculatePrice(
                            ( double )order.SymbolInfo.RoundPriceToNearestPointSize( newBasePrice ),
                            ticks * Math.Sign( takeProfitTool.Price - basePrice ), false );

                        switch( displayMode )
                        {
                            case PriceDisplayMode.Bid:
                                takeProfitTool.NewY = ( int )Math.Round( window.PriceScale.LocatePrice( takeProfitTool.NewPrice ), 0 );
                                break;

                            case PriceDisplayMode.Ask:
                                takeProfitTool.NewY = ( int )Math.Round(
                                    window.PriceScale.LocatePrice( cashItemSeries.PriceSettings.AskConverter.GetCellCoordinates( takeProfitTool.NewPrice ) ), 0 );
                                break;

                            case PriceDisplayMode.Average:
                                takeProfitTool.NewY = ( int )Math.Round(
                                    window.PriceScale.LocatePrice( cashItemSeries.PriceSettings.AverageConverter.GetCellCoordinates( takeProfitTool.NewPrice ) ), 0 );
                                break;
                        }

                        // IsMoved, BasePrice and BaseY record the move for the attached tool.
                        takeProfitTool.IsMoved = true;
                        takeProfitTool.BasePrice = newBasePrice;
                        takeProfitTool.BaseY = y;
                        return;
                    }
				}
			}
			else
			{
				base.ProcessNewPosition( window, x, y, cashItemSeries );

				// Outside a drag of the order itself, the price follows the moving quote as in
				// Draw, is rounded to the point size and is positioned using the main series'
				// mode.
				currentPrice = movingQuote != -1 ?
					movingQuote - ( order.GetCurrentPrice() - order.Price ) :
					order.Price;

				currentPrice = ( double )order.SymbolInfo.RoundPriceToNearestPointSize( currentPrice );

				switch ( window.Model.MainSeries.PriceSettings?.DisplayMode ?? PriceDisplayMode.Bid )
				{
					case PriceDisplayMode.Bid:
						currentY = ( int )Math.Round( window.PriceScale.LocatePrice( currentPrice ), 0 );
						break;

					case PriceDisplayMode.Ask:
						currentY = ( int )Math.Round(
							window.PriceScale.LocatePrice( window.Model.MainSeries.PriceSettings.AskConverter.GetCellCoordinates( currentPrice ) ), 0 );
						break;

					case PriceDisplayMode.Average:
						currentY = ( int )Math.Round(
							window.PriceScale.LocatePrice( window.Model.MainSeries.PriceSettings.AverageConverter.GetCellCoordinates( currentPrice ) ), 0 );
						break;
				}
			}
		}

        /// <summary>
        /// Applies the same tick-preserving shift as the take-profit branch to one attached tool; a
        /// null tool is ignored.
        /// </summary>
        private void field_value_new_order_tool(SlTpOrderTool trade, ChartWindow2 window, int y, CashSeries cashItemSeries, PriceDisplayMode dataType)
		{
			if ( trade == null )
				return;

            double basePrice = order.Price;

            // The tick distance is measured from the stored order price, not from where the drag
            // started.
            decimal ticks = order.SymbolInfo.CaclulateTicks( basePrice, ( decimal )trade.Price - ( decimal )basePrice, false );

            double newBasePrice = currentPrice;

			trade.NewPrice = ( double )order.SymbolInfo.CalculatePrice(
				( double )order.SymbolInfo.RoundPriceToNearestPointSize( newBasePrice ),
				ticks * Math.Sign( trade.Price - basePrice ), false );

			switch ( dataType )
			{
				case PriceDisplayMode.Bid:
					trade.NewY = ( int )Math.Round( window.PriceScale.LocatePrice( trade.NewPrice ), 0 );
					break;

				// In Ask and Average mode, the pixel uses the passed series' converter.
				case PriceDisplayMode.Ask:
					trade.NewY = ( int )Math.Round(
						window.PriceScale.LocatePrice( cashItemSeries.PriceSettings.AskConverter.GetCellCoordinates( trade.NewPrice ) ), 0 );
					break;

				case PriceDisplayMode.Average:
					trade.NewY = ( int )Math.Round(
						window.PriceScale.LocatePrice( cashItemSeries.PriceSettings.AverageConverter.GetCellCoordinates( trade.NewPrice ) ), 0 );
					break;
			}

			trade.IsMoved = true;
			trade.BasePrice = newBasePrice;
			trade.BaseY = y;
		}

		/// <summary>
		/// After a drag of the order, either the move is dropped because the price is invalid, or a
		/// ModifyOrder request is sent. Other drags are finished by the base class.
		/// </summary>
		public override void ProcessMoveFinish()
		{
			try
			{
				TradeToolState newSelectedPartState = ( ( TradeToolSelection )mouseState ).DistancePositionType;

				if ( newSelectedPartState == TradeToolState.Icon || newSelectedPartState == TradeToolState.Modify
					|| newSelectedPartState == TradeToolState.TrailingStop )
				{
					PriceChangedHandler callback = new PriceChangedHandler( CommitMoveState );

					// An invalid price ends the drag locally: the flags are cleared and the view
					// is refreshed without sending anything.
					if ( isInvalidPrice )
					{
						moveState.IsStarted = false;
						isStopLossMoving = false;
						isTakeProfitMoving = false;
						isMoving = false;
						RefreshAfterMove();
						ResetMouse();
						return;
					}

					if ( order != null )
					{
						// Without symbol info, the dragged price is sent unrounded.
						double newPrice = order.SymbolInfo != null ? order.SymbolInfo.roundPrice( currentPrice ) : currentPrice;

						// RefreshAfterMove runs first on a price change, followed by the Updated
						// handler of each attached tool chained after it.
						PriceChangedHandler orderCallback = new PriceChangedHandler( RefreshAfterMove );
						// The stop-loss and trailing tools are re-parented only when the order has
						// a stop-loss price. The take-profit tool is re-parented only when a
						// take-profit price is set.
						if ( order.GetStopLoss() != null )
						{
                            if ( stopLossTool != null )
                            {
                                stopLossTool.ParentPrice = newPrice;
                                orderCallback += stopLossTool.Updated;
                            }

                            if ( trailingStopTool != null )
                            {
                                trailingStopTool.ParentPrice = newPrice;
                                orderCallback += trailingStopTool.Updated;
                            }
                        }
                        if ( order.GetTakeProfit() != null && takeProfitTool != null)
						{
                            takeProfitTool.ParentPrice = newPrice;
                            orderCallback+=(takeProfitTool.Updated);
                        }

                        movedPrice = newPrice;

						// The request carries the new price, the chained price-change callback and
						// CommitMoveState as the completion callback.
						chartContext.ChartVisualTrading( order, ChartVisualAction.ModifyOrder, new ChartActionArgs
						{
							Price = newPrice,
							PriceChanged = orderCallback,
							Completed = callback
						} );
					}
				}
				else
				{
					base.ProcessMoveFinish();
				}
			}
			catch
			{
				// On an exception, transient prices are cleared and the move is stopped; isMoving
				// is not reset here.
				ClearTransientPrices();
				moveState.IsStarted = false;
			}
		}

		internal override Cursor GetCursor( ChartMouseEventArgs e )
		{
			// The part under the active press is used when there is one; otherwise the part found
			// at the last drawn mouse position is used.
			TradeToolState selectedCursorState =
				( ( TradeToolSelection )mouseState ).DistancePositionType == TradeToolState.None ?
				( ( TradeToolSelection )mouseState ).ToolViewPartsValueOnLastDrawMousePosition : ( ( TradeToolSelection )mouseState ).DistancePositionType;
			switch ( selectedCursorState )
			{
				case TradeToolState.HorisontalLine:
				case TradeToolState.ToolView:
				case TradeToolState.Quote:
				case TradeToolState.Icon:
				case TradeToolState.Modify:
				case TradeToolState.TrailingStop:
					{
						// Movable parts show the move cursor during a drag and the stop cursor
						// before it; null is returned when modifying is not allowed.
						return AllowModify ?
							moveState.IsStarted ? MoveToolTipCursor : StopToolTipCursor :
							null;
					}
				case TradeToolState.Quantity:
					{
						return AllowModify ? MoveTrailingStopCursor : null;
					}
				case TradeToolState.StopLoss:
					{
						return AllowSL ?
							isInvalidPrice ? Cursors.No :
							moveState.IsStarted ? MoveToolTipCursor :
							StopToolTipCursor : null;
					}
				case TradeToolState.TakeProfit:
					{
						return AllowTP ?
							isInvalidPrice ? Cursors.No :
							moveState.IsStarted ? MoveToolTipCursor :
							StopToolTipCursor : null;
					}
				default:
					return null;
			}
		}

		protected override void ResetMouse()
		{
			base.ResetMouse();
			// -1 clears the Y used for dragging; Draw recomputes currentY whenever it is not
			// moving.
			currentY = -1;
		}

        public override void ProcessClick()
		{
			// A click counts only when the part pressed equals the part under the mouse at the
			// last draw.
			if ( ( ( TradeToolSelection )mouseState ).DistancePositionType == ( ( TradeToolSelection )mouseState ).ToolViewPartsValueOnLastDrawMousePosition )
			{
				switch ( ( ( TradeToolSelection )mouseState ).DistancePositionType )
				{
					case TradeToolState.Modify:
						// Clicking the price cell toggles Collapsed, which hides or shows the
						// extra cells on the next Draw.
						Collapsed = !Collapsed;
						break;

					case TradeToolState.GoToLinkRectangle:
						{
							ChartActionArgs actionArgs = new ChartActionArgs
							{
								Price = isLimitMode ?
	                                order.Price :
	                                order.GetCurrentPrice()
							};

							chartContext.ChartVisualTrading( order, ChartVisualAction.EditPrice, actionArgs );

							ResetMouse();
						}
						break;

					default:
						base.ProcessClick();
						break;
				}
			}
            // The mouse state is reset after every click, whether or not it acted; the
            // GoToLinkRectangle path resets it twice.
            ResetMouse();
        }

		public override string DescriptionText()
		{
			// While dragging with a moving quote set, that quote is shown; otherwise the order's
			// current price is shown, rounded to the point size.
			double price = ( double )order.SymbolInfo.RoundPriceToNearestPointSize( isMoving && movingQuote != -1 ? movingQuote : order.GetCurrentPrice() );
			return order.GetInstrument().formatPrice( price, true );
		}

		public override bool CheckMinDistanceForStartMoving( int x, int y )
		{
			TradeToolState pointType = ( ( TradeToolSelection )mouseState ).DistancePositionType;
            // When online and modifying is allowed, a drag of the order parts starts only after a
            // vertical move of MinDistanceForStartMoving; horizontal motion is ignored.
            if ( !Utils.isOffline() )
                if ( pointType == TradeToolState.Icon ||
                    pointType == TradeToolState.Modify ||
                    pointType == TradeToolState.TrailingStop )
                    if ( AllowModify )
                        return ( Math.Abs( moveState.StartY - y ) >= MinDistanceForStartMoving );

            // Every other case, including offline use, goes to the base threshold.
            return base.CheckMinDistanceForStartMoving( x, y );
		}

		protected override Rectangle QantityRect
		{
			get
			{
				// Gives the base class the quantity cell laid out by the last Draw, or an empty
				// rectangle when collapsed.
				return quantityRectangle;
			}
		}

		protected override void GetToolViewStyle( out SolidBrush backgroundBrush, out Brush foregroundBrush,
			out Pen connectionLinesPen, out Pen separatorPen, out Image orderImage, out Image closeOrderImage )
		{
			bool isSelected = mouseState.HoverState != 0;

			// The off-screen style uses the info-panel brushes, limit and cancel icons and black
			// text. The line pen follows the side, and the moving pen replaces it during a drag.
			if ( isLabelOffscreen )
			{
				backgroundBrush = isSelected ? infoPanelSelectedBrush : infoPanelBrush;
				separatorPen = infoPanelSeparatorPen;
				orderImage = limitOrderImage;
				closeOrderImage = cancelOrderImage;

				bool isBuyOrder = order.GetSide() == 10000;
				connectionLinesPen = isBuyOrder ? drawSettings.BuyLinePen : drawSettings.SellLinePen;

				if ( isMoving )
					connectionLinesPen = movingLinePen;

				foregroundBrush = Brushes.Black;
			}
			else
			{
				base.GetToolViewStyle( out backgroundBrush, out foregroundBrush, out connectionLinesPen, out separatorPen,
					out orderImage, out closeOrderImage );
			}

		}

		/// <summary>
		/// Draws a rounded label with the icon in the first 20 px, the type text in a 32 px column
		/// after it, and the info text from 52 px to the right edge. A 10 px wide, 5 px tall arrow
		/// at the centre points up from the top edge or down from the bottom edge.
		/// </summary>
		public static void DrawInfoLabel( Graphics gr, bool isTop, bool hoverOrSelected, Rectangle linkRectangle, int orderType, string infoStr )
		{
			Brush backgroundBrush = hoverOrSelected ? infoPanelSelectedBrush : infoPanelBrush;
			ThemeProvider.DrawAdvancedButton( gr, backgroundBrush, null, linkRectangle, null, AdvancedButtonGroupLocation.None,
				true, 7 );
			gr.DrawImageUnscaledAndClipped( limitOrderImage,
				new Rectangle( ThemeProvider.FitRectangleToSize( new Rectangle( linkRectangle.Location, new Size( 20, linkRectangle.Height ) ), limitOrderImage.Size ),
					limitOrderImage.Size ) );
			gr.DrawString( GetOrderTypeLabel( orderType ), toolFont, Brushes.Black,
				new Rectangle( linkRectangle.X + 20, linkRectangle.Y, 32, linkRectangle.Height ), Utils.drawStringTextFormat );
			gr.DrawString( infoStr, toolFont, Brushes.Black,
				new Rectangle( linkRectangle.X + 52, linkRectangle.Y, linkRectangle.Width - 52, linkRectangle.Height ), Utils.drawStringTextFormat );

			int arrowX = linkRectangle.X + linkRectangle.Width / 2;
			// For the top arrow, the base is placed 1 px inside the label's top edge.
			int arrowY = isTop ? linkRectangle.Top + 1 : linkRectangle.Bottom;
			gr.FillPolygon( backgroundBrush, new Point[]
			{
				new Point( arrowX - 5, arrowY ),
				new Point( arrowX + 5, arrowY ),
				new Point( arrowX, isTop ? arrowY - 5 : arrowY + 5 )
			} );
		}

		private string PriceText
		{
			get
			{
				// An invalid price shows the localized message instead of a number.
				if ( isInvalidPrice )
					return invalidPriceText;

				// While moving, the dragged price is shown; otherwise the order price is shown,
				// rounded to the point size and formatted with the instrument.
				double price = ( double )order.SymbolInfo.RoundPriceToNearestPointSize( isMoving ? currentPrice : order.Price );
				return order.GetInstrument().formatPrice( price, true );
			}
		}

        public override void Localize()
		{
			base.Localize();
			// The invalid-price text is loaded after the base strings, so PriceText shows it in
			// the current language.
			invalidPriceText = Localizer.GetString( "chart.visualTrading.Invalid price" );
        } 
    }
}
