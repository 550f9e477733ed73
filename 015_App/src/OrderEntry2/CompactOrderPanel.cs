/*
 * Lays out a narrow order-entry panel as one column, placing each visible control under the last
 * one with a running vertical cursor and reporting the final height through RaiseHeightChanged.
 * The constructor creates the position buttons, hides the price and stop price fields, applies the
 * theme and turns on compact layout. UpdateControls reads the panel's option flags, its Show and
 * force settings and IsOrderTypeAllowed to decide which quote and market buttons appear, then
 * stacks them in an order that is reversed for right-to-left languages. A cancel-request overlay
 * is placed over part of that button stack while a cancellable request is pending. SetPlaceFrom
 * stamps orders from this panel as NewTaskPanel unless the hash already marks them as MAM.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.logic;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.AdvancedStyle.FancyPanels;
using com.TalnoNor.Trading.settings;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.logic.Rules;

namespace OrderEntry2
{
    public partial class CompactOrderPanel : NewStyleOrderEntryPanel
	{
		/// <summary>
		/// Always reports NewTaskPanel, whatever the panel's state.
		/// </summary>
		public override PlacedFrom PlacedFrom
		{
			get { return PlacedFrom.NewTaskPanel; }
		}
		
		/// <summary>
		/// CreatePositionButtons runs first, so the position buttons exist before any layout pass
		/// tests them for null.
		/// </summary>
		public CompactOrderPanel(DataCache app, SessionSettings sessionSettings) : base(app, sessionSettings)
		{
            CreatePositionButtons();
            MinimumSize = new Size(126, 0);

            compactLayout = true;
            priceInput.Visible = false;
            priceLabel.Visible = false;
            stopPriceInput.Visible = false;
            stopPriceLabel.Visible = false;
            // themeEnabled is set before ThemeChanged is called, so that call already sees the
            // theme as enabled.
            themeEnabled = true;
            ThemeChanged();
		}

		#region Initialization
       
        /// <summary>
        /// Builds the layout from the top down: _LocationY is the cursor, and each shown row sets
        /// its Bounds at the cursor and then moves it down by the row's height plus spacing. Rows
        /// that are hidden do not move the cursor, so the panel shrinks to fit. _Height, taken from
        /// Width or forced to 335 while the panel is active, is used as the width of the separators
        /// and of the cancel overlay.
        /// </summary>
        public override void UpdateControls() {

            int _LeftWidth = 12;
            int _FeildLocationY = 9;
            int _WidthLeftColumn = 100;
            int _LeftWidth2 = 4;
            int _LocationY = _FeildLocationY;

            int _Width = Width - 3;
            int _Height = Width;
            if (IsPanelActive == true)
            {
                _Width = 332;
                _Height = 335;
            }
            _Width -= _LeftWidth;
            _Width -= _WidthLeftColumn;

            int _RightWidth = _Width;
            if (_RightWidth < 100)
            {
                _RightWidth = 100;
            }
            else if (_RightWidth > 200)
            {
                _LeftWidth += ((_RightWidth - 200) / 2);
                _RightWidth = 200;
            }

            _WidthLeftColumn = 0;
            _LeftWidth = 6;
            _RightWidth = 118;

            // With no label column, _XGrid equals the 6 px left margin, so every input and button
            // below starts at x = 6 and is 118 px wide.
            int _XGrid = _LeftWidth + _WidthLeftColumn;
            int _HeightGrid = 25;

            int _Separator = 2;
            int _AdditionalSpace = 10;

            // The top separator is only placed when the position panel is shown. It starts at x =
            // 4 with a 9 px step (2 + 10 - 3) in small mode, and at x = 0 with a 12 px step
            // otherwise.
            if (topSeparator != null && showPositionPanel == true)
            {
                if (OE_Small == true)
                {
                    topSeparator.Bounds = new Rectangle(_LeftWidth2, _LocationY, _Height, _Separator);
                    _LocationY += _Separator + _AdditionalSpace - 3;
                }
                else
                {
                    topSeparator.Bounds = new Rectangle(  0, _LocationY,  _Height, _Separator);
                    _LocationY += _Separator + _AdditionalSpace;
                }
                topSeparator.Visible = true;
            }
            else if (topSeparator != null)
            {
                topSeparator.Visible = false;
            }

            if (positionLeftButton != null && positionRightButton != null && showPositionPanel == true)
            {
                if (OE_Small == false)
                {
                    // The label gets a width of _WidthLeftColumn, which is 0 here, so it takes up
                    // no horizontal space even though it is made visible.
                    orderTypeLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, 21);
                    orderTypeLabel.Visible = true;
                }
                positionPanel.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, positionLeftButton.Height);

                // The left button must be sized first, because the right button's X and width are
                // read from it. With a 118 px column, the left half is 59 px, and the right button
                // starts at left.X + 59 and takes the remaining 118 - 59 = 59 px, so an odd width
                // goes to the right button.
                positionLeftButton.Bounds = new Rectangle(positionLeftButton.Location, new Size(_RightWidth / 2, positionLeftButton.Height));
                positionRightButton.Bounds = new Rectangle(positionLeftButton.Location.X + positionLeftButton.Width, positionRightButton.Location.Y, _RightWidth - positionLeftButton.Width, positionRightButton.Height);

                _LocationY += (positionPanel.Height + _AdditionalSpace);
                positionPanel.Visible = true;
            }
            else if (positionLeftButton != null && positionRightButton != null)
            {
                positionPanel.Visible = false;
            }

            symbolLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, 21);
            symbolInput.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, symbolInput.Height);
            _LocationY += _HeightGrid + _AdditionalSpace;

            if (IsProductAllowed == true)
            {
                productTypeLabel.Visible = productTypeCombo.Visible = true;
                productTypeLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, 21);

                productTypeCombo.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 21);
                // The product row moves the cursor 3 px less than other rows: 25 + 10 - 3 = 32.
                _LocationY += _HeightGrid + _AdditionalSpace - 3;
            }
            else
            {
                productTypeLabel.Visible = productTypeCombo.Visible = false;
            }

            productSeparator.Bounds = new Rectangle(_LeftWidth2, _LocationY, _Height, _Separator);
            _LocationY += _Separator + _AdditionalSpace;
            productSeparator.Visible = true;

            // Size is always enabled here, so the quantity row is always laid out.
            bool lb_SizeEnabled = true;

            quantityInput.Visible = lb_SizeEnabled;
            quantityLabel.Visible = lb_SizeEnabled;

            if (lb_SizeEnabled == true)
            {
                quantityLabel.Bounds = new Rectangle(_LeftWidth, _LocationY, _WidthLeftColumn, _HeightGrid);
                quantityInput.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, _HeightGrid);

                _LocationY += _HeightGrid + _AdditionalSpace;
            }
            if (advancedOptionsPanel != null)
            {
                // The advanced options panel sets its own height inside UpdateControls, so the
                // cursor is moved by its height only after that call.
                advancedOptionsPanel.Bounds = new Rectangle(0, _LocationY, Width, 0);
                advancedOptionsPanel.UpdateControls(takeProfitEnabled, OrderEntryEnabled, stopLossEnabled, trailingEnabled, _LeftWidth, _WidthLeftColumn, _XGrid, _RightWidth, _HeightGrid, _AdditionalSpace);
                _LocationY += advancedOptionsPanel.Height;
            }

            _LocationY += 2;

            // The options separator is only placed, and only moves the cursor, when the advanced
            // options panel is visible.
            if (optionsSeparator != null)
            {
                if (advancedOptionsPanel.Visible == false)
                {
                    optionsSeparator.Visible = false;
                }
                else
                {
                    optionsSeparator.Bounds = new Rectangle(_LeftWidth2, _LocationY, _Height, _Separator);
                    _LocationY += _Separator + _AdditionalSpace;
                    optionsSeparator.Visible = true;
                }
            }

            // Each flag records whether its button will actually be laid out. A flag can only
            // become true inside that button's null check, so the placement code below can use the
            // button without checking for null again.
            bool lb_Sell = false;
            bool lb_Buy = false;
            bool lb_SellAsk = false;
            bool lb_BuyBid = false;
            bool lb_AddAsk = false;
            bool lb_AddBid = false;

            // When both the force flag and the show option are set, the market buttons are shown
            // without asking IsOrderTypeAllowed. Otherwise they need the option on and
            // IsOrderTypeAllowed(10031, false) to return true.
            if (forceMarketButtons == true && OE_ShowBuyMarketSellMarket == true)
            {
                if (buyMarketButton != null)
                {
                    lb_Buy = true; buyMarketButton.Visible = true;
                }
                if (sellMarketButton != null)
                {
                    lb_Sell = true; sellMarketButton.Visible = true;
                }
            }
            else
            {
                bool lb_ShowInteractWithMarket = OE_ShowBuyMarketSellMarket;
                if (buyMarketButton != null)
                {
                    buyMarketButton.Visible = (lb_ShowInteractWithMarket == true ? IsOrderTypeAllowed(10031, false) : false); lb_Buy = buyMarketButton.Visible;
                }
                if (sellMarketButton != null)
                {
                    sellMarketButton.Visible = (lb_ShowInteractWithMarket == true ? IsOrderTypeAllowed(10031, false) : false); lb_Sell = sellMarketButton.Visible;
                }
            }
            // forceQuoteButtons governs both the sell ask/buy bid pair and the add ask/add bid
            // pair, and both pairs fall back to the same IsOrderTypeAllowed(10030, false) check.
            if (forceQuoteButtons == true && OE_ShowSellBidBuyASk == true)
            {
                if (sellAskButton != null)
                {
                    lb_SellAsk = true; sellAskButton.Visible = true;
                }
                if (buyBidButton != null)
                {
                    lb_BuyBid = true; buyBidButton.Visible = true;
                }
            }
            else
            {
                bool lb_ShowInteractWithMarket = OE_ShowSellBidBuyASk;
                if (sellAskButton != null)
                {
                    sellAskButton.Visible = (lb_ShowInteractWithMarket == true ? IsOrderTypeAllowed(10030, false) : false); lb_SellAsk = sellAskButton.Visible;
                }
                if (buyBidButton != null)
                {
                    buyBidButton.Visible = (lb_ShowInteractWithMarket == true ? IsOrderTypeAllowed(10030, false) : false); lb_BuyBid = buyBidButton.Visible;
                }
            }
            if (forceQuoteButtons == true && OE_AddBidAddAsk == true)
            {
                if (addAskButton != null)
                {
                    lb_AddAsk = true; addAskButton.Visible = true;
                }
                if (addBidButton != null)
                {
                    lb_AddBid = true; addBidButton.Visible = true;
                }
            }
            else
            {
                bool lb_ShowInteractWithMarket = OE_AddBidAddAsk;
                if (addAskButton != null)
                {
                    addAskButton.Visible = (lb_ShowInteractWithMarket == true ? IsOrderTypeAllowed(10030, false) : false); lb_AddAsk = addAskButton.Visible;
                }
                if (addBidButton != null)
                {
                    addBidButton.Visible = (lb_ShowInteractWithMarket == true ? IsOrderTypeAllowed(10030, false) : false); lb_AddBid = addBidButton.Visible;
                }
            }

            // Both bounds start at the cursor, so the overlay has zero height until the branch
            // below moves them.
            int cancelTop = _LocationY, cancelBottom = _LocationY;
            // Left-to-right order is add ask, sell ask, buy market, separator, sell market, buy
            // bid, add bid. Right-to-left uses the reverse vertical order. Each button is 26 px
            // tall and moves the cursor 34 px, which leaves an 8 px gap.
            if (Utils.IsRightToLeft == false)
            {
                if (lb_AddAsk == true)
                {
                    addAskButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                if (lb_SellAsk == true)
                {
                    sellAskButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                cancelTop = _LocationY;
                if (lb_Buy == true)
                {
                    buyMarketButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                // The middle separator adds 5 px above itself and 12 px after itself, and it
                // appears whenever add ask, sell ask or buy market is visible.
                if (middleSeparator != null)
                {
                    if (lb_AddAsk == true || lb_SellAsk == true || lb_Buy == true)
                    {
                        _LocationY += 5;
                        middleSeparator.Bounds = new Rectangle(_LeftWidth2, _LocationY, _Height, _Separator);
                        middleSeparator.Visible = true;
                        _LocationY += _Separator + _AdditionalSpace;
                    }
                    else
                    {
                        middleSeparator.Visible = false;
                    }
                }

                if (lb_Sell == true)
                {
                    sellMarketButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                if (lb_BuyBid == true)
                {
                    buyBidButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                if (lb_AddBid == true)
                {
                    addBidButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                cancelBottom = _LocationY;
            }
            else
            {
                // In this branch cancelTop keeps its starting value, so the overlay begins above
                // add bid and ends at cancelBottom, which is set right after buy market.
                if (lb_AddBid == true)
                {
                    addBidButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                if (lb_BuyBid == true)
                {
                    buyBidButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                if (lb_Sell == true)
                {
                    sellMarketButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }

                if (middleSeparator != null)
                {
                    if (lb_AddAsk == true || lb_SellAsk == true || lb_Buy == true)
                    {
                        _LocationY += 5;
                        middleSeparator.Bounds = new Rectangle(_LeftWidth2, _LocationY, _Height, _Separator);
                        middleSeparator.Visible = true;
                        _LocationY += _Separator + _AdditionalSpace;
                    }
                    else
                    {
                        middleSeparator.Visible = false;
                    }
                }
                if (lb_Buy == true)
                {
                    buyMarketButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                cancelBottom = _LocationY;
                if (lb_SellAsk == true)
                {
                    sellAskButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
                if (lb_AddAsk == true)
                {
                    addAskButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 26);
                    _LocationY += 34;
                }
            }

            // The bottom separator appears whenever sell market, buy bid or add bid is visible,
            // using the same 5 px and 12 px spacing as the middle separator.
            if (bottomSeparator != null)
            {
                if (lb_Sell == true || lb_BuyBid == true || lb_AddBid == true)
                {
                    _LocationY += 5; bottomSeparator.Bounds = new Rectangle(_LeftWidth2, _LocationY, _Height, _Separator);
                    bottomSeparator.Visible = true;
                    _LocationY += _Separator + _AdditionalSpace;
                }
                else
                {
                    bottomSeparator.Visible = false;
                }
            }

            // && binds tighter than ||, so the overlay is handled either when a cancel is in
            // progress or when a request object exists that is unprocessed and can still be
            // cancelled.
            if (cancelInProgress == true || CancelRequestObject != null && CancelRequestObject.IsProcessed == false && CancelRequestObject.CanCancel() == true)
            {
                // While a cancel is in progress, the label text is left as it is and not reset to
                // the can-cancel prompt.
                if (cancelInProgress == false)
                {
                    cancelRequestLabel.Text = Localization.Localizer.GetString("Panels.NewStyleOE.CanCancelRequest");
                }
                cancelRequestLabel.Bounds = new Rectangle(_LeftWidth, 0, _WidthLeftColumn + _RightWidth, 25);

                // With the 118 px column and no label column, tmpW = 59, so the button sits at x =
                // 6 + 59 + 2 = 67 and is 59 - 4 = 55 px wide.
                int tmpW = (_RightWidth + _WidthLeftColumn)/2;
                cancelRequestButton.Bounds = new Rectangle(_LeftWidth + tmpW + 2, 0, tmpW - 4, 25);

                cancelRequestButton.Visible = true;
                // The cancel overlay spans the rows from the buy market row to the add bid row,
                // in either layout direction, as laid out this pass.
                cancelRequestPanel.Bounds = new Rectangle(0, cancelTop, _Height, cancelBottom - cancelTop);
                cancelRequestPanel.Visible = !cancelInProgress;
                // A cancel in progress hides the overlay and adds no height. Otherwise the cursor
                // moves by 25 + 10 = 35.
                _LocationY += (cancelInProgress==true? 0 : _HeightGrid + _AdditionalSpace);
            }
            else
            {
                cancelRequestPanel.Visible = false;
                cancelRequestButton.Visible = false;
            }


            // The action buttons below are 25 px tall and each moves the cursor 33 px. A button
            // that is null or switched off takes no space.
            if (flattenButton != null)
            {
                if (showFlattenButton == true)
                {
                    flattenButton.Visible = true;
                    flattenButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 25);
                    _LocationY += 33;
                }
                else
                {
                    flattenButton.Visible = false;
                }
            }
            // When the localizer hides this key, the button's visibility is left unchanged and no
            // space is reserved for it.
            if (reversePositionButton != null && Localization.Localizer.IsHidden("panel.newOrderEntry.reversePosButton") == false)
            {
                if (showReversePositionButton == true)
                {
                    reversePositionButton.Visible = true;
                    reversePositionButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 25);
                    _LocationY += 33;
                }
                else
                {
                    reversePositionButton.Visible = false;
                }
            }
            if (cancelSellOrdersButton != null)
            {
                if (showCancelSellOrdersButton == true)
                {
                    cancelSellOrdersButton.Visible = true;
                    cancelSellOrdersButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 25);
                    _LocationY += 33;
                }
                else
                {
                    cancelSellOrdersButton.Visible = false;
                }
            }
            if (cancelBuyOrdersButton != null)
            {
                if (showCancelBuyOrdersButton == true)
                {
                    cancelBuyOrdersButton.Visible = true;
                    cancelBuyOrdersButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 25);
                    _LocationY += 33;
                }
                else
                {
                    cancelBuyOrdersButton.Visible = false;
                }
            }
            if (cancelAllButton != null)
            {
                if (showCancelAllButton == true)
                {
                    cancelAllButton.Visible = true;
                    cancelAllButton.Bounds = new Rectangle(_XGrid, _LocationY, _RightWidth, 25);
                    _LocationY += 33;
                }
                else
                {
                    cancelAllButton.Visible = false;
                }
            }

            // Reports the computed layout height, _LocationY, so the reported size follows the
            // rows laid out here.
            RaiseHeightChanged(new Size(_Height + 2, _LocationY));
        }

		#endregion

        /// <summary>
        /// Checking ContainsKey first stops the unboxing cast from running on a missing entry,
        /// which the Hashtable would return as null. An entry already marked MAM keeps its
        /// placement, and a missing key changes nothing.
        /// </summary>
        protected override void SetPlaceFrom(Hashtable hash)
        {
            if (hash.ContainsKey("placedfrom") && (PlacedFrom)hash["placedfrom"] != PlacedFrom.MAM)
            {
                orderRequest.SetPlacedFrom(PlacedFrom.NewTaskPanel);
            }
        }
    }
}
