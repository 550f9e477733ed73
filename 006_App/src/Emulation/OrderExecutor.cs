/*
 * Turns a positive check result into a filled position and books it against the active account.
 * ApplyPosition sets the order status, sends messages and calls FillOrder, removing a fully filled
 * order from the pending book even if FillOrder throws. FillOrder clones the order, picks a price
 * and takes one of three paths: swapping balances between two asset holdings, netting into one
 * position per instrument, or adding a separate position per fill. Positions that reach the end
 * get stop-loss and take-profit orders built from their ProtectionLevel.
 */
using App.IxmevoHistory;
using AdditionalProperties;
using CashPricing;
using com.TalnoNor.Trading.message;
using Connectivity;
using InstrumentModels;
using Messages2;
using System;
using System.Collections.Generic;
using PriceType = App.Alerts.OffsetType;
using Quote = Charting.QuoteSnapshot;

namespace Emulation
{
	internal class OrderExecutor : EmulatorBase
	{
		public OrderExecutor(IPortfolio emulator)
			:base(emulator)
		{
		}

		public override void ApplyPosition(ExecutionParams posParams)
		{
			if (posParams == null)
			{
				return;
			}
			OrderCheckResult checkResult = posParams.CheckResult;
			Quote quote = posParams.MarketQuote;
			Order order = posParams.TargetOrder;
			if (checkResult == null)
			{
				return;
			}
			if (checkResult.IsOpenPosition)
			{
				// Under a margin call the order is cancelled instead of filled.
				if (emulator.IsUnderMarginCall)
				{
					emulator.CancelOrder(order.Currency, quote, null);
					return;
				}
				// A fill equal to the full quantity, or a NaN or zero one that FillOrder takes as the
				// whole quantity, takes the order off the book; a partial fill leaves the rest pending.
				bool isFullFill = double.IsNaN(checkResult.FillAmount) || checkResult.FillAmount == 0.0 || checkResult.FillAmount == order.Quantity;
				try
				{
					order.Status = (LorbeVik.Cache.Orders.OrderStatus)((!isFullFill) ? 30 : 31);
					emulator.SendSystemMessage(27, order, quote);
					emulator.SendSystemMessage(106, order, quote);
					FillOrder(order, order.Currency, quote, checkResult);
				}
				finally
				{
					// Running in finally keeps a fully filled order off the book even when
					// FillOrder fails partway.
					if (isFullFill)
					{
						Order removed = default(Order);
						emulator.Orders.TryRemove(order.Currency, out removed);
					}
				}
			}
		}

		/// <summary>
		/// Works on a clone so the pending order keeps its own quantity; the check result sets the
		/// fill size and the price source.
		/// </summary>
		private void FillOrder(Order inputOrder, string number, Quote quoteHolder, OrderCheckResult checkOrderResult)
		{
			Quote1Message bidAsk = quoteHolder.Quote1;
			Quote3Message lastTrade = quoteHolder.Quote3;
			Order position = inputOrder.Clone();
			double fillAmount = checkOrderResult.FillAmount;
			// A NaN or zero fill amount means the whole order quantity. Example: FillAmount 2 on a
			// 5-lot order books 2.
			double quantity = ((!double.IsNaN(fillAmount) && fillAmount != 0.0) ? fillAmount : position.Quantity);
			position.Quantity = quantity;
			// Connected results price at the last trade when one exists; otherwise Kind 10000
			// takes the ask and other kinds the bid.
			double marketPrice = ((checkOrderResult.UseLastTradePrice == LinkState.Connected && lastTrade != null) ? lastTrade.Price : ((position.Kind != 10000) ? bidAsk.Bid : bidAsk.Ask));
			// A missing bid/ask price falls back to a positive last trade; without one the zero or
			// NaN price is kept.
			if (double.IsNaN(marketPrice) || marketPrice == 0.0)
			{
				if (lastTrade != null && !double.IsNaN(lastTrade.Price) && lastTrade.Price > 0.0)
				{
					marketPrice = lastTrade.Price;
				}
			}
			double fillPrice = 0.0;
			fillPrice = ((position.SourceId == 10030) ? marketPrice : marketPrice);
			Trading.Orders.IInstrument instrument = position.Instrument;
			LoginAccount activeUser = emulator.ActiveUser;
			List<Order> positions = emulator.Positions;
			// MultiAsset: the fill swaps balances between the holdings named by Exp1 and Exp2, and
			// a missing holding drops the fill without any message.
			if (emulator.MultiAsset)
			{
				if (!activeUser.AssetsByName.TryGetValue(instrument.Exp1, out PositionHolding firstHolding) || !activeUser.AssetsByName.TryGetValue(instrument.Exp2, out PositionHolding secondHolding))
				{
					return;
				}
				PositionHolding debitHolding = ((position.Kind != 10000) ? firstHolding : secondHolding);
				PositionHolding creditHolding = ((position.Kind != 10000) ? secondHolding : firstHolding);
				// Example: quantity 2, leverage 10 and price 1.5 give 20 units costing 30; for
				// Kind 10000 the Exp2 holding pays 30 and Exp1 gains 20, otherwise Exp1 pays 20
				// and Exp2 gains 30.
				double units = quantity * position.Leverage;
				double cost = units * fillPrice;
				double debit = ((position.Kind != 10000) ? units : cost);
				double credit = ((position.Kind != 10000) ? cost : units);
				// A debit balance too small for the trade skips it silently.
				if (!(debitHolding.Balance < debit))
				{
					double balanceBefore = activeUser.NormalizedBalance();
					creditHolding.Balance += credit;
					debitHolding.Balance -= debit;
					double balanceAfter = activeUser.NormalizedBalance();
					// StopPrice here carries the change in normalized account balance caused by
					// the swap.
					position.StopPrice = balanceAfter - balanceBefore;
					position.Commission = fillPrice;
					position.Multiplier = bidAsk.quoteAdditionalInfo.CrossPrice;
					position.ExpiresAt = bidAsk.cTime;
					position.Rate = quantity;
					position.Exchange = position.Currency;
					position.Priority = ((position.Kind != 10000) ? 1 : 0);
					position.LimitPrice = emulator.RecalcBalance(position.Kind == 10000, fillPrice, fillPrice, position.Instrument, PositionFlags.Margin, Math.Abs(quantity), 1.0, 0.0);
					position.AveragePrice += position.LimitPrice;
					activeUser.Balance += position.LimitPrice;
					debitHolding.TodayVolume += quantity;
					debitHolding.TodayTrades++;
					debitHolding.TodayFees += position.LimitPrice;
					emulator.SendSystemMessage(50, position, quoteHolder);
					emulator.SendSystemMessage(14, null, null);
				}
				// This path returns before PauseUpdateBalance is reset and before protection
				// orders are built.
				return;
			}
			// Netting: the one position per instrument name found by FindPosition absorbs every
			// fill.
			if (instrument != null && instrument.TradingPositionType == com.TalnoNor.Trading.cache.TradingPositionType.Netting)
			{
				position.Commission = fillPrice;
				position.Multiplier = bidAsk.quoteAdditionalInfo.CrossPrice;
				position.ExpiresAt = bidAsk.cTime;
				Order existing = FindPosition(position.InstrumentName);
				if (existing == null)
				{
					positions.Add(position);
					position.Rate = quantity;
					position.Exchange = position.Currency;
					position.Priority = ((position.Kind != 10000) ? 1 : 0);
					position.LimitPrice = emulator.RecalcBalance(position.Kind == 10000, fillPrice, fillPrice, position.Instrument, PositionFlags.Margin, Math.Abs(quantity), 1.0, 0.0);
					position.AveragePrice += position.LimitPrice;
					activeUser.Balance += position.LimitPrice;
					PositionHolding holding = activeUser.DailyStats[0];
					holding.TodayVolume += quantity;
					holding.TodayTrades++;
					holding.TodayFees += position.LimitPrice;
					emulator.SendSystemMessage(50, position, quoteHolder);
				}
				else
				{
					// Signed quantities: Kind 10000 counts as positive, any other kind as
					// negative.
					double existingPrice = existing.Commission;
					double existingQuantity = existing.Quantity;
					if (existing.Kind != 10000)
					{
						existingQuantity = 0.0 - existingQuantity;
					}
					double addedQuantity = quantity;
					if (position.Kind != 10000)
					{
						addedQuantity = 0.0 - addedQuantity;
					}
					// Summing as decimal gives 0.2 for 0.3 and -0.1, where double arithmetic gives
					// 0.19999999999999998, so exact offsets reach zero.
					double netQuantity = (double)((decimal)existingQuantity + (decimal)addedQuantity);
					// A fill in the same direction adds to the existing position at a
					// volume-weighted price. Example: long 2 at 1.10 plus long 1 at 1.16 gives
					// (2.20 + 1.16) / 3 = 1.12.
					if (Math.Sign(existingQuantity) == Math.Sign(addedQuantity))
					{
						double averagePrice = Math.Round((existingPrice * existingQuantity + fillPrice * addedQuantity) / netQuantity, 5);
						existing.Commission = averagePrice;
						existing.Multiplier = bidAsk.quoteAdditionalInfo.CrossPrice;
						position.Rate = Math.Abs(netQuantity);
						position.Exchange = existing.Currency;
						position.Priority = ((existing.Kind != 10000) ? 1 : 0);
						position.LimitPrice = emulator.RecalcBalance(position.Kind == 10000, fillPrice, fillPrice, existing.Instrument, PositionFlags.Margin, Math.Abs(quantity), 1.0, 0.0);
						position.AveragePrice += position.LimitPrice;
						activeUser.Balance += position.LimitPrice;
						PositionHolding holding = activeUser.DailyStats[0];
						holding.TodayVolume += Math.Abs(netQuantity);
						holding.TodayTrades++;
						holding.TodayFees += position.LimitPrice;
						emulator.SendSystemMessage(50, position, quoteHolder);
						// Later steps, including the size and kind set after these branches, apply
						// to the existing position.
						position = existing;
					}
					else if (Math.Abs(existingQuantity) > Math.Abs(addedQuantity))
					{
						// A smaller opposite fill partly closes the existing position:
						// RecalcBalance with PositionFlags.Balance gives the realized amount on
						// the closed quantity and the Margin flag gives a charge, and both go into
						// the balance.
						double realized = emulator.RecalcBalance(existing.Kind == 10000, existing.Commission, fillPrice, existing.Instrument, PositionFlags.Balance, Math.Abs(addedQuantity), bidAsk.quoteAdditionalInfo.CrossPrice, existing.Margin);
						activeUser.Balance += realized;
						double charge = emulator.RecalcBalance(existing.Kind == 10000, existing.Commission, fillPrice, existing.Instrument, PositionFlags.Margin, Math.Abs(addedQuantity), bidAsk.quoteAdditionalInfo.CrossPrice, existing.Margin);
						activeUser.Balance += charge;
						// StopPrice carries the realized amount only into the message-50 record
						// and TodayPnl, and is then cleared.
						position.StopPrice = realized;
						position.Rate = Math.Abs(netQuantity);
						position.Exchange = existing.Currency;
						position.Priority = ((existing.Kind != 10000) ? 1 : 0);
						position.LimitPrice = charge;
						position.AveragePrice += position.LimitPrice;
						activeUser.Balance += position.LimitPrice;
						PositionHolding holding = activeUser.DailyStats[0];
						holding.TodayVolume += Math.Abs(netQuantity);
						holding.TodayTrades++;
						holding.TodayFees += position.LimitPrice;
						holding.TodayPnl += position.StopPrice;
						emulator.SendSystemMessage(50, position, quoteHolder);
						position.StopPrice = 0;
						position = existing;
					}
					else
					{
						// An opposite fill at least as large closes the existing position; an
						// exact offset returns without opening anything and skips protection
						// orders.
						if (netQuantity == 0.0)
						{
							emulator.ClosePosition(existing, existing.Quantity, quoteHolder, null);
							return;
						}
						// Example: long 2 then sell 5 closes the long and opens a new short of 3
						// at the fill price.
						emulator.ClosePosition(existing, existing.Quantity, quoteHolder, null);
						position.Commission = fillPrice;
						position.Multiplier = bidAsk.quoteAdditionalInfo.CrossPrice;
						position.ExpiresAt = bidAsk.cTime;
						position.Quantity = Math.Abs(netQuantity);
						position.Rate = quantity;
						position.Exchange = position.Currency;
						position.Priority = ((position.Kind != 10000) ? 1 : 0);
						position.LimitPrice = emulator.RecalcBalance(position.Kind == 10000, fillPrice, fillPrice, existing.Instrument, PositionFlags.Margin, Math.Abs(quantity), 1.0, 0.0);
						position.AveragePrice += position.LimitPrice;
						activeUser.Balance += position.LimitPrice;
						PositionHolding holding = activeUser.DailyStats[0];
						holding.TodayVolume += quantity;
						holding.TodayTrades++;
						holding.TodayFees += position.LimitPrice;
						emulator.SendSystemMessage(50, position, quoteHolder);
						positions.Add(position);
					}
					// Sets the surviving position's size and direction from the signed net: a
					// positive net becomes Kind 10000, anything else 10001.
					position.Quantity = Math.Abs(netQuantity);
					position.Kind = ((netQuantity > 0.0) ? 10000 : 10001);
				}
			}
			else
			{
				// Other instruments: every fill becomes its own position.
				position.Commission = fillPrice;
				position.Multiplier = bidAsk.quoteAdditionalInfo.CrossPrice;
				position.ExpiresAt = bidAsk.cTime;
				positions.Add(position);
				position.Rate = quantity;
				// A partial fill gets a fresh ID from GetFreeOrderID, while a full fill reuses the
				// order's Currency key.
				position.Exchange = ((position.Quantity != inputOrder.Quantity) ? emulator.GetFreeOrderID() : position.Currency);
				position.Priority = ((position.Kind != 10000) ? 1 : 0);
				position.LimitPrice = emulator.RecalcBalance(position.Kind == 10000, fillPrice, fillPrice, position.Instrument, PositionFlags.Margin, Math.Abs(quantity), 1.0, 0.0);
				position.AveragePrice += position.LimitPrice;
				activeUser.Balance += position.LimitPrice;
				PositionHolding holding = activeUser.DailyStats[0];
				holding.TodayVolume += quantity;
				holding.TodayTrades++;
				holding.TodayFees += position.LimitPrice;
				emulator.SendSystemMessage(50, position, quoteHolder);
			}
			emulator.PauseUpdateBalance = false;
			// Protection orders derive from the final position, so after a same-direction netted
			// add they use the averaged price held in Commission.
			position.Parent = CreateProtectionOrder(position, true);
			position.Child = CreateProtectionOrder(position, false);
			emulator.SendSystemMessage(17, position, quoteHolder);
			if (position.Parent != null)
			{
				emulator.SendSystemMessage(27, position.Parent, quoteHolder);
			}
			if (position.Child != null)
			{
				emulator.SendSystemMessage(27, position.Child, quoteHolder);
			}
		}

		/// <summary>
		/// Builds a stop-loss (isSL) or take-profit order from the position's ProtectionLevel; null
		/// when there is none or the chosen level is NaN.
		/// </summary>
		private Order CreateProtectionOrder(Order parentOrder, bool isSL)
		{
			ProtectionLevels protection = ((parentOrder != null) ? parentOrder.ProtectionLevel : null);
			if (protection == null)
			{
				return null;
			}
			if (isSL && double.IsNaN(protection.StopLoss))
			{
				return null;
			}
			if (!isSL && double.IsNaN(protection.TakeProfit))
			{
				return null;
			}
			Order protectionOrder = parentOrder.Clone();
			// The copy carries no ProtectionLevel of its own, only the single level written below.
			protectionOrder.ProtectionLevel = null;
			protectionOrder.Status = (LorbeVik.Cache.Orders.OrderStatus)1;
			protectionOrder.Exchange = parentOrder.Exchange;
			if (isSL)
			{
				// Stop-loss: SourceId 10073 routes it, it takes the opposite Kind, and its trigger
				// sits in Price. A type other than Price treats StopLoss as an offset from the
				// entry price in Commission, negated for Kind 10000.
				protectionOrder.SourceId = 10073;
				protectionOrder.Kind = ((parentOrder.Kind == 10000) ? 10001 : 10000);
				protectionOrder.Price = ((protection.StopLossType != PriceType.Price) ? (double)parentOrder.Instrument.CalculatePrice(parentOrder.Commission, (decimal)(protection.StopLoss * (double)((parentOrder.Kind == 10000) ? (-1) : 1)), false) : protection.StopLoss);
			}
			else
			{
				// Take-profit: SourceId 10030 hands it to LimitOrderCheck, which reads its level
				// from FilledQuantity; the offset keeps its sign for Kind 10000 and is negated
				// otherwise.
				protectionOrder.SourceId = 10030;
				protectionOrder.Kind = ((parentOrder.Kind == 10000) ? 10000 : 10001);
				protectionOrder.FilledQuantity = ((protection.TakeProfitType != PriceType.Price) ? (double)parentOrder.Instrument.CalculatePrice(parentOrder.Commission, (decimal)(protection.TakeProfit * (double)((parentOrder.Kind == 10000) ? 1 : (-1))), false) : protection.TakeProfit);
			}
			// The ID is derived from the parent's Exchange value and the isSL flag.
			protectionOrder.Currency = OrderTypes.ProtectiveOrder.BuildBoundOrderId(parentOrder.Exchange, isSL);
			return protectionOrder;
		}

		/// <summary>
		/// Linear scan; returns the first position with this instrument name, or null.
		/// </summary>
		private Order FindPosition(string symbol)
		{
			List<Order> positions = emulator.Positions;
			for (int i = 0; i < positions.Count; i++)
			{
				Order position = positions[i];
				if (position.InstrumentName == symbol)
				{
					return position;
				}
			}
			return null;
		}
	}
	/// <summary>
	/// Input to ApplyPosition: the check result, the order it concerns and the quote to fill
	/// against.
	/// </summary>
	internal class ExecutionParams
	{
		public OrderCheckResult CheckResult;

		public Order TargetOrder;

		public Quote MarketQuote;
	}
}
