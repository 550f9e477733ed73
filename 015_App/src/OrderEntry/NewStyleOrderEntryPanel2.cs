/*
 * Lays out and drives a compact order-entry panel that stacks its controls in one column, from the
 * order-mode switch down to the position and cancel buttons. The constructor creates the action
 * buttons and hides the quick, advanced-quantity and order-type controls, then UpdateControls
 * places each visible control by advancing a running vertical offset. UpdateControls ends by
 * raising a size change for the panel's host. SetPlacedFrom and GetDataFromForm adjust the shared
 * OrderEntryState. BuildOrderRequest reads that state and the panel's values into a new
 * OrderParameters.
 */
using System;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using Resources;
using ApplicationHost = Charting.UserSession;

namespace OrderEntry;

// The order request; the bare name is also 018's namespace OrderParameters.
using OrderParameters = Instruments2.OrderParameters;

public partial class NewStyleOrderEntryPanel2 : NewStyleOrderEntryPanel
{
	// The compact order entry places its orders as the order entry (OE).
	public override PlacedFrom PlacedFrom => PlacedFrom.OE;

	public override OrderEntryPanelKind OrderEntryPanelType => OrderEntryPanelKind.NewStyleCompact;

	public NewStyleOrderEntryPanel2(ApplicationHost app, SessionSettings sessionSettings)
		: base(app, sessionSettings)
	{
		// Action buttons are created before any other setup so that later layout passes can find
		// them; the layout still null-checks each one.
		this.EnsureActionButtons();
		// 126 equals the 6-pixel column offset plus the 118-pixel control width that
		// UpdateControls uses, plus 2.
		this.MinimumSize = new Size(126, 0);
		base.lblQuicks.Visible = false;
		base.pnlQuicks.Visible = false;
		IsAdvancedQuantityVisible = false;
		IsOrderTypeEnabled = false;
		lLabelOrders = true;
		// The header may be missing, so the sum-quantity title is hidden only when a header
		// exists.
		if (bdlcSumQuantity?.Header != null)
		{
			bdlcSumQuantity.Header.ShowTitle = false;
		}
		ThemeChanged();
	}

	public override void UpdateControls()
	{
		// Controls are placed top to bottom, and yOffset is the next free row; it starts at 9.
		int named525Offset = 12;
		int num = 9;
		int named525IconWidth = 100;
		int named525Spacing = 4;
		int yOffset = num;
		int num2 = base.Width - 3;
		int num3 = base.Width;
		// In read-only mode the widths are fixed instead of following the panel width. num3 is
		// then 335, and the final size report becomes 337.
		if (IsOrderEntryReadOnly)
		{
			num2 = 332;
			num3 = 335;
		}
		num2 -= named525Offset;
		num2 -= named525IconWidth;
		int named525Width = num2;
		if (named525Width < 100)
		{
			named525Width = 100;
		}
		else if (named525Width > 200)
		{
			named525Offset += (named525Width - 200) / 2;
			named525Width = 200;
		}
		// From here every control uses a label area of width 0, an offset of 6 and a width of 118,
		// so each control's left edge is at x 6.
		named525IconWidth = 0;
		named525Offset = 6;
		named525Width = 118;
		int named525FullOffset = named525Offset + named525IconWidth;
		int ElementHeight = 25;
		int num4 = 2;
		int ElementSpacing = 10;
		// Allowing OCO adds 2 + 10 - 3 = 9 to the top margin, which moves the first row from y 9
		// to y 18.
		if (isOcoAllowed)
		{
			yOffset += num4 + ElementSpacing - 3;
		}
		if (singleOrderButton != null && ocoOrderButton != null && isOcoAllowed)
		{
			orderModePanel.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, singleOrderButton.Height);
			// The mode panel is split into two halves: single gets 118 / 2 = 59, and OCO gets the
			// remaining 118 - 59 = 59 starting at single's right edge. This keeps the sum exact
			// for odd widths.
			singleOrderButton.Bounds = new Rectangle(singleOrderButton.Location, new Size(named525Width / 2, singleOrderButton.Height));
			ocoOrderButton.Bounds = new Rectangle(new Point(singleOrderButton.Location.X + singleOrderButton.Width, ocoOrderButton.Location.Y), new Size(named525Width - singleOrderButton.Width, ocoOrderButton.Height));
			yOffset += orderModePanel.Height + ElementSpacing;
			orderModePanel.Visible = true;
		}
		else if (singleOrderButton != null && ocoOrderButton != null)
		{
			orderModePanel.Visible = false;
		}
		if (lotsInput != null)
		{
			// The lots input starts with height 0, and its own LayoutControls sizes it. Its Height
			// must be read after that call, or yOffset would not advance.
			lotsInput.Bounds = new Rectangle(0, yOffset, base.Width, 0);
			lotsInput.LayoutControls(true, named525Offset, named525IconWidth, named525FullOffset, named525Width, ElementHeight, ElementSpacing);
			yOffset += lotsInput.Height;
		}
		if (HasPendingOrders)
		{
			// The product-type row is 21 pixels tall, but the offset advances 25 + 10 - 3 = 32.
			labelProductType.Visible = productTypeComboBox.Visible = true;
			labelProductType.Bounds = new Rectangle(named525Offset, yOffset, named525IconWidth, 21);
			productTypeComboBox.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 21);
			yOffset += ElementHeight + ElementSpacing - 3;
		}
		else
		{
			labelProductType.Visible = productTypeComboBox.Visible = false;
		}
		// The long/short strip is a 2-pixel band at x 4, spanning the panel width num3.
		pnlLongShort.Bounds = new Rectangle(named525Spacing, yOffset, num3, num4);
		yOffset += num4 + ElementSpacing;
		pnlLongShort.Visible = true;
		// The time-in-force row is always shown, because the flag is constant.
		bool flag = true;
		tiffButtonList.Visible = flag;
		tifLabel.Visible = flag;
		if (flag)
		{
			tifLabel.Bounds = new Rectangle(named525Offset, yOffset, named525IconWidth, ElementHeight);
			tiffButtonList.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, ElementHeight);
			yOffset += ElementHeight + ElementSpacing;
		}
		if (leverageControl != null)
		{
			if (HasLeverages)
			{
				leverageControl.Bounds = new Rectangle(0, yOffset, base.Width, ElementHeight);
				leverageControl.LayoutControls(named525Offset, named525IconWidth, named525FullOffset, named525Width);
				leverageControl.Visible = true;
				yOffset += ElementHeight + ElementSpacing;
			}
			else
			{
				leverageControl.Visible = false;
			}
		}
		if (_slTpPanel != null)
		{
			// The stop-loss/take-profit panel sizes itself from the flags passed in. Extra spacing
			// of 12 is added only when that panel ends up visible.
			_slTpPanel.Bounds = new Rectangle(0, yOffset, base.Width, 0);
			_slTpPanel.UpdateControls(isAllowTS, IsCareModeEnabled, IsStopLossEnabled, IsTakeProfitEnabled, named525Offset, named525IconWidth, named525FullOffset, named525Width, ElementHeight, ElementSpacing);
			yOffset += _slTpPanel.Height;
			if (_slTpPanel.Visible)
			{
				yOffset += num4 + ElementSpacing;
			}
		}
		yOffset += 2;
		bool visible = false;
		bool visible2 = false;
		bool visible3 = false;
		bool visible4 = false;
		bool visible5 = false;
		bool visible6 = false;
		Rectangle r = new Rectangle(named525Offset + 2, yOffset, (named525IconWidth + named525Width) / 2 - 5, 26);
		Rectangle r2 = new Rectangle(named525Offset + (named525IconWidth + named525Width) / 2 + 7, yOffset, (named525IconWidth + named525Width) / 2 - 5, 26);
		// When market orders are allowed, the market pair depends only on
		// IsAdvancedCommentVisible. Otherwise each button also needs IsOrderTypeAllowed for the
		// same type code that BuildOrderRequest prices from the spread.
		if (isMarketAllowed && IsAdvancedCommentVisible)
		{
			if (sellMarketButton != null)
			{
				visible4 = true;
				sellMarketButton.Visible = true;
			}
			if (buyMarketButton != null)
			{
				visible = true;
				buyMarketButton.Visible = true;
			}
		}
		else
		{
			bool bDisplay = IsAdvancedCommentVisible;
			if (sellMarketButton != null)
			{
				visible4 = bDisplay && IsOrderTypeAllowed(10031, false);
				sellMarketButton.Visible = visible4;
			}
			if (buyMarketButton != null)
			{
				visible = bDisplay && IsOrderTypeAllowed(10031, false);
				buyMarketButton.Visible = visible;
			}
		}
		// The bid/ask pair follows the same pattern, gated by IsLimitButtonVisible and type code
		// 10030.
		if (isLimitAllowed && IsLimitButtonVisible)
		{
			if (sellBidButton != null)
			{
				visible5 = true;
				sellBidButton.Visible = true;
			}
			if (buyAskButton != null)
			{
				visible2 = true;
				buyAskButton.Visible = true;
			}
		}
		else
		{
			bool bDisplay = IsLimitButtonVisible;
			if (sellBidButton != null)
			{
				visible5 = bDisplay && IsOrderTypeAllowed(10030, false);
				sellBidButton.Visible = visible5;
			}
			if (buyAskButton != null)
			{
				visible2 = bDisplay && IsOrderTypeAllowed(10030, false);
				buyAskButton.Visible = visible2;
			}
		}
		if (isLimitAllowed && IsMarketButtonVisible)
		{
			if (addAskButton != null)
			{
				visible6 = true;
				addAskButton.Visible = true;
			}
			if (addBidButton != null)
			{
				visible3 = true;
				addBidButton.Visible = true;
			}
		}
		else
		{
			bool bDisplay = IsMarketButtonVisible;
			if (addAskButton != null)
			{
				visible6 = bDisplay && IsOrderTypeAllowed(10030, false);
				addAskButton.Visible = visible6;
			}
			if (addBidButton != null)
			{
				visible3 = bDisplay && IsOrderTypeAllowed(10030, false);
				addBidButton.Visible = visible3;
			}
		}
		// Buttons are 26 pixels tall and placed every 34. In normal order the sell side comes
		// first, from addAsk to sellMarket, then a gap of 5 + 2 + 10 = 17, then buyMarket to
		// addBid. Reversed order mirrors this with the buy side on top.
		if (!Utils.IsReversedButtonsOrder)
		{
			if (visible6)
			{
				addAskButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
				r.Y = yOffset;
				r2.Y = yOffset;
			}
			if (visible5)
			{
				sellBidButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
				r.Y = yOffset;
				r2.Y = yOffset;
			}
			if (visible4)
			{
				sellMarketButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
				r.Y = yOffset;
				r2.Y = yOffset;
			}
			// The separator is added only when at least one sell-side button was placed.
			if (visible6 || visible5 || visible4)
			{
				yOffset += 5 + num4 + ElementSpacing;
			}
			if (visible)
			{
				buyMarketButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
			}
			if (visible2)
			{
				buyAskButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
			}
			if (visible3)
			{
				addBidButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
			}
		}
		else
		{
			if (visible3)
			{
				addBidButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
			}
			if (visible2)
			{
				buyAskButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
			}
			if (visible)
			{
				buyMarketButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
			}
			if (visible6 || visible5 || visible4)
			{
				yOffset += 5 + num4 + ElementSpacing;
			}
			if (visible4)
			{
				sellMarketButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
				r.Y = yOffset;
				r2.Y = yOffset;
			}
			if (visible5)
			{
				sellBidButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
				r.Y = yOffset;
				r2.Y = yOffset;
			}
			if (visible6)
			{
				addAskButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 26);
				yOffset += 34;
				r.Y = yOffset;
				r2.Y = yOffset;
			}
		}
		// The same 17-pixel gap follows the buy group in both orders.
		if (visible || visible2 || visible3)
		{
			yOffset += 5 + num4 + ElementSpacing;
		}
		// The cancel area is laid out once the panel is initialized, or while a cancel request
		// exists, is not cancelled and is active. The panel itself is shown only in the second
		// case.
		if (IsInitialized || (CancelRequestObject != null && !CancelRequestObject.IsCancelled && CancelRequestObject.IsActive()))
		{
			if (!IsInitialized)
			{
				labCancelInfo.Text = Charting.Localization2.Translate("Panels.NewStyleOE.CanCancelRequest");
			}
			// Inside the cancel area the label spans the column, and the button takes the right
			// half: with num5 = 59 it sits at x 67 and is 55 wide.
			labCancelInfo.Bounds = new Rectangle(named525Offset, 0, named525IconWidth + named525Width, 25);
			int num5 = (named525Width + named525IconWidth) / 2;
			cancelButton.Bounds = new Rectangle(named525Offset + num5 + 2, 0, num5 - 4, 25);
			cancelButton.Visible = true;
			// The cancel panel spans from the higher top of sellMarketButton and addBidButton to
			// their lower bottom.
			cancelPanel.Bounds = Rectangle.FromLTRB(0, Math.Min(sellMarketButton.Top, addBidButton.Top), num3, Math.Max(sellMarketButton.Bottom, addBidButton.Bottom));
			cancelPanel.Visible = !IsInitialized;
			// Space below the buttons is reserved only while the cancel panel is shown: 25 + 10 =
			// 35 pixels.
			yOffset += (!IsInitialized ? ElementHeight + ElementSpacing : 0);
		}
		else
		{
			cancelPanel.Visible = false;
			cancelButton.Visible = false;
		}
		// Position and cancel buttons are 25 tall and advance the offset by 33 each. Cancel-all is
		// last, so it does not advance.
		if (closePositionsButton != null)
		{
			if (ClosePosButtonVisible)
			{
				closePositionsButton.Visible = true;
				closePositionsButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 25);
				yOffset += 33;
			}
			else
			{
				closePositionsButton.Visible = false;
			}
		}
		// When the localizer hides the reverse button's key, the button's visibility is not
		// touched.
		if (reversePositionsButton != null && !Localizer.IsHidden("panel.newOrderEntry.reversePosButton"))
		{
			if (ReversePosButtonVisible)
			{
				reversePositionsButton.Visible = true;
				reversePositionsButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 25);
				yOffset += 33;
			}
			else
			{
				reversePositionsButton.Visible = false;
			}
		}
		if (cancelBidsButton != null)
		{
			if (CancelBidsButtonVisible)
			{
				cancelBidsButton.Visible = true;
				cancelBidsButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 25);
				yOffset += 33;
			}
			else
			{
				cancelBidsButton.Visible = false;
			}
		}
		if (cancelAsksButton != null)
		{
			if (CancelAsksButtonVisible)
			{
				cancelAsksButton.Visible = true;
				cancelAsksButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 25);
				yOffset += 33;
			}
			else
			{
				cancelAsksButton.Visible = false;
			}
		}
		if (cancelAllButton != null)
		{
			if (CancelAllButtonVisible)
			{
				cancelAllButton.Visible = true;
				cancelAllButton.Bounds = new Rectangle(named525FullOffset, yOffset, named525Width, 25);
			}
			else
			{
				cancelAllButton.Visible = false;
			}
		}
		// The reported width is num3 + 2, while the height reported is the current one, not
		// yOffset.
		RaiseHeightChanged2(new Size(num3 + 2, base.Height));
	}

	public override void SetPlacedFrom()
	{
		// An order already marked as placed from the scalper (which embeds this entry as its trade
		// details and tags its orders SCALPER) keeps that origin, and every other origin is replaced.
		if (OrderEntryState.GetPlacedFrom() != PlacedFrom.SCALPER)
		{
			OrderEntryState.SetPlacedFrom(PlacedFrom.OE);
		}
	}

	protected override void GetDataFromForm()
	{
		base.GetDataFromForm();
		// The account key is set after the base read, so it uses whatever instrument the state
		// holds at that point.
		OrderEntryState.SetAccountKey(GetAccountKey(SelectedAccount, OrderEntryState.Instrument));
	}

	public OrderParameters BuildOrderRequest()
	{
		OrderParameters orderParameters = new OrderParameters();
		// Each branch fills the price fields by order type. The spread branch takes the live
		// spread price for the current operation on the selected account, uses 0.0 when none is
		// available, and is the only branch that sets the side.
		if (OrderEntryState.OrderType == 10031)
		{
			orderParameters.SetPrice(Utils.ValueOrDefault(OrderBuilder.GetSpreadPrice(OrderEntryState.Instrument, Operation, SelectedAccount, QuoteValid.LIVE), 0.0));
			orderParameters.SetSide(Operation);
		}
		else if (OrderEntryState.OrderType == 10073)
		{
			// A missing ReceivedPrice becomes a stop price of 0.
			orderParameters.SetStopPrice((double)ReceivedPrice.GetValueOrDefault());
		}
		else if (OrderEntryState.OrderType == 10033 || OrderEntryState.OrderType == 10076 || OrderEntryState.OrderType == 10060)
		{
			orderParameters.SetPrice((double)ReceivedQuantity.GetValueOrDefault());
			orderParameters.SetStopPrice((double)ReceivedPrice.GetValueOrDefault());
		}
		else
		{
			orderParameters.SetPrice(ReceivedQuantity.HasValue ? (double)ReceivedQuantity.Value : (double?)null);
		}
		// Stop-loss and take-profit come from the panel's holder, regardless of which order-type
		// branch ran.
		orderParameters.SetSlTp(_slTpPanel.GetSlTpHolder());
		decimal num = StopLossValue;
		if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots && SelectedSymbol != null)
		{
			num /= (decimal)SelectedSymbol.LotSize;
		}
		orderParameters.SetQuantity((double)num);
		// Time in force and product type are copied from the panel and the state unchanged.
		orderParameters.SetTimeInForce(Duration);
		orderParameters.SetProductType(OrderEntryState.ProductType);
		return orderParameters;
	}
}
