/*
 * Applies a new bracket price to a batch of orders and sends each resulting change as an
 * unconfirmed order request. ApplyBracketChanges unpacks a loosely typed argument array and finds
 * each order's parent in the session order book. It then either rewrites the parent's stop-loss
 * and take-profit pair or edits the order itself, first converting the price into ticks or an
 * offset when the order's price type calls for it. Per-order results go back through the optional
 * callbacks in the arguments. TradeTimeComparer sorts orders by trade time through one shared,
 * lazily created instance.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Scalper
{
#pragma warning disable
	public partial class OrderDispatcher : System.Windows.Forms.Control, Globals.IThemeLocalizable, IQuoteListener, Globals.ICacheClearable, Globals.ILocalizableScreen
	{
		/// <summary>
		/// Expects obj to be an object array holding the order list, then the new price as a boxed
		/// double, then optionally the executed-change handler, the order callback and a PlacedFrom
		/// value, in that order. Later entries are read only when the array is long enough. Each
		/// transaction is awaited before the next order starts, so orders are sent one at a time.
		/// </summary>
		private async Task ApplyBracketChanges(object obj)
		{
			// An exception from any order ends the loop, and no callback fires for the orders
			// after it.
			try
			{
				if (obj == null)
					return;

				object[] args = (object[])obj;
				List<Orders2.Order2> updatedOrders = args[0] as List<Orders2.Order2>;
				double updatedEntryPrice = (double)args[1];
				OnBracketChangeExecuted onBracketChangesExecuted = null;
				if (args.Length > 2)
				{
					onBracketChangesExecuted = (OnBracketChangeExecuted)args[2];
				}
				Callbacks.OrderCallback callback = null;
				if (args.Length > 3)
				{
					callback = (Callbacks.OrderCallback)args[3];
				}

				for (int i = 0; i < updatedOrders.Count; i++)
				{
					Orders2.Order2 ix = updatedOrders[i];
					// Reloads the requested price on each pass, because the tick and offset
					// conversions below overwrite updatedEntryPrice for the current order.
					updatedEntryPrice = (double)args[1];
					double fallbackPrice_forSettingToBePlacedAsOrderWithAnewticketNo = 0.0;
					bool isPriceValid = true;
					string positionId = ix.GetPositionId();
					// Looks for the order named by the parent id first and falls back to the
					// position with the same position id.
					Orders2.Position3 parent = Session.AppContext.GetInstance().TradingSession.GetOrderBook().FindOrder(ix.GetParentId());
					if (parent == null)
					{
						parent = Session.AppContext.GetInstance().TradingSession.GetOrderBook().FindPosition(positionId);
					}
					Orders2.Order2 parentOrder = parent as Orders2.Order2;
					// Two orders that each name the other as parent are treated as parentless, so
					// neither is edited as the other's bracket.
					if (parentOrder != null && parentOrder.GetParentId() == ix.GetId() && ix.GetParentId() == parentOrder.GetId())
					{
						parent = null;
					}

					// Only parentless orders are checked against the price rules. A rejected price
					// reports a null result to the callback and skips the order.
					if (parent == null && !OrderChecks.PriceRules.IsPriceAllowed(ix.GetInstrument(), ix.GetAccount(), ix.GetPriceType(), ix.GetSide(), updatedEntryPrice))
					{
						callback?.Invoke(null);
						continue;
					}

					// An order counts as a marked leg only when it has a parent and its id
					// contains "-SL" or "-TP". Marked legs skip the modify check below.
					bool isSL = parent != null && ix.GetId().Contains("-SL");
					bool isTP = parent != null && ix.GetId().Contains("-TP");
					if (!isSL
						&& !isTP
						&& !Session.OrderValidator.Check(ix).CanModify)
					{
						callback?.Invoke(null);
						continue;
					}

					double? triggerOffset = null;
					if (ix.GetPriceType() == PriceType.Ticks)
					{
						double basePrice = ix.PossibleOpenPrice;
						if (ix.IsSLOrder)
						{
							basePrice = parent is OrderTypes.Position2 ? parent.GetAveragePrice() : parent.GetOpenPrice();
						}

						// Keeps the typed price as the trigger offset and replaces it with its
						// distance from the base price, signed by side, then converts that
						// distance to ticks. For a buy with base 100 and new price 101.5 the
						// distance is 1.5. The tick result must be positive for the order to pass.
						triggerOffset = updatedEntryPrice;
						updatedEntryPrice = ix.GetSide() == OrderSide.Buy
							? (double)((decimal)updatedEntryPrice - (decimal)basePrice)
							: (double)((decimal)basePrice - (decimal)updatedEntryPrice);
						updatedEntryPrice = (double)ix.GetInstrument().CaclulateTicks(basePrice, (decimal)updatedEntryPrice, true);
						isPriceValid = updatedEntryPrice > 0;
					}
					else if (!ix.IsSLOrder && ix.GetPriceType() == PriceType.UseOffset)
					{
						// Moves the order's open price by the amount the requested price differs
						// from the entry fill, and keeps the requested price as the limit. With a
						// fill of 100, an open price of 98 and a new price of 105, delta is 5 and
						// the price sent is 103.
						double delta = updatedEntryPrice - ix.GetEntryOrderFilledPrice();
						fallbackPrice_forSettingToBePlacedAsOrderWithAnewticketNo = updatedEntryPrice;
						updatedEntryPrice = ix.GetOpenPrice() + delta;
					}

					// A marked leg is changed by editing the parent's stop-loss and take-profit
					// pair, not the leg itself. The half that is not being changed is copied from
					// the parent.
					if (isSL || isTP)
					{
						Orders2.OrderRequest clone = new Orders2.OrderRequest(parent, PlacedFrom.ScalalperBracketUPdate);
						Orders2.Order2 owner = (Orders2.Order2)parent;
						if (isSL)
						{
							double stopp = updatedEntryPrice;
							double limit = double.NaN;
							// A zero price sends NaN for both stop and limit.
							if (updatedEntryPrice == 0)
							{
								stopp = double.NaN;
								limit = double.NaN;
							}
							else if (owner.GetStopLossLabel() == OrderTypes.AccountState.Fixed)
							{
								if (owner.HasStopLossLimit)
								{
									// Moves the stop limit by the same amount the stop moved. A
									// stop going from 100 to 98 with a limit of 99 gives a limit
									// of 97.
									limit = (double)((decimal)owner.GetStopLimitPrice() + ((decimal)stopp - (decimal)owner.GetStopLossPrice()));
								}
							}
							else
							{
								// For a non-fixed label, the stop is sent as the tick distance by
								// which the price lies below the parent's open price, and the
								// existing limit is kept.
								stopp = (double)owner.Instrument.CaclulateTicks(owner.GetOpenPrice(), (decimal)owner.GetOpenPrice() - (decimal)updatedEntryPrice, true);
								limit = owner.GetStopLimitPrice();
							}

							clone.SetSlTp(new OrderEdits.ISlTpHolder
							{
								StopLossLabel = owner != null ? owner.GetStopLossLabel() : OrderTypes.AccountState.Fixed,
								StopLossPrice = stopp,
								StopLimitPrice = limit,
								TakeProfitLabel = owner != null ? owner.GetTakeProfitLabel() : OrderTypes.AccountState.Fixed,
								TakeProfitPrice = owner.GetTakeProfitPrice()
							});
						}
						else if (isTP)
						{
							double takeProfit;
							if (updatedEntryPrice == 0)
							{
								takeProfit = double.NaN;
							}
							else if (owner != null)
							{
								// A fixed take profit uses the price as it is. Otherwise it
								// becomes the tick distance by which the price lies above the
								// parent's open price.
								takeProfit = owner.GetTakeProfitLabel() == OrderTypes.AccountState.Fixed
									? updatedEntryPrice
									: (double)owner.Instrument.CaclulateTicks(owner.GetOpenPrice(), (decimal)updatedEntryPrice - (decimal)owner.GetOpenPrice(), true);
							}
							else
							{
								takeProfit = updatedEntryPrice;
							}

							clone.SetSlTp(new OrderEdits.ISlTpHolder
							{
								StopLossLabel = owner != null ? owner.GetStopLossLabel() : OrderTypes.AccountState.Fixed,
								StopLossPrice = owner.GetStopLossPrice(),
								StopLimitPrice = owner.GetStopLimitPrice(),
								TakeProfitLabel = owner != null ? owner.GetTakeProfitLabel() : OrderTypes.AccountState.Fixed,
								TakeProfitPrice = takeProfit
							});
						}

						clone.SetConfirm(false);
						// ConfigureAwait(true) resumes on the captured context, which for this
						// control is normally the UI thread.
						string orderId = await clone.InvokeTransaction().ConfigureAwait(true);
						if (callback != null)
						{
							callback(new Callbacks.OrderCallbackArgs(orderId, null, true));
						}
					}
					else
					{
						// For child stop or take-profit orders, the reference price is one of
						// three. If a trigger is set, it is the quote on the trigger side. For a
						// position, it is the quote on the closing side (bid for a buy, ask for a
						// sell). Otherwise it is the parent's open price.
						if (parent != null && (ix.IsSLOrder || ix.IsTPOrder))
						{
							double currentPrice = parent.GetOpenPrice();
							if (ix.TriggerPrice.HasValue)
							{
								currentPrice = ix.TriggerPrice.Value == TriggerPrice.Bid
									? parent.Instrument.LastQuote.BidSpread(parent.GetAccount(), parent.Instrument, true)
									: parent.Instrument.LastQuote.AskSpread(parent.GetAccount(), parent.Instrument, true);
							}
							else if (parent is OrderTypes.Position2)
							{
								currentPrice = parent.GetSide() == OrderSide.Buy
									? parent.Instrument.LastQuote.BidSpread(parent.GetAccount(), parent.Instrument, true)
									: parent.Instrument.LastQuote.AskSpread(parent.GetAccount(), parent.Instrument, true);
							}
							else
							{
								currentPrice = parent.GetOpenPrice();
							}

							if (ix.GetPriceType() == PriceType.Ticks)
							{
								isPriceValid = updatedEntryPrice > 0;
							}
							else
							{
								// A stop under a UseOffset parent is checked against the parent's
								// entry fill price instead of the current quote.
								Orders2.Order2 offsetParent = ix.IsSLOrder ? parent as Orders2.Order2 : null;
								if (offsetParent != null && offsetParent.GetPriceType() == PriceType.UseOffset)
								{
									isPriceValid = !Utils.IsOnWrongSide(offsetParent.GetEntryOrderFilledPrice(), parent.GetSide(), updatedEntryPrice, ix.IsSLOrder);
								}
								else
								{
									isPriceValid = !Utils.IsOnWrongSide(currentPrice, parent.GetSide(), updatedEntryPrice, ix.IsSLOrder);
								}
							}
						}

						// An invalid price reports the order through the executed-change handler
						// rather than the order callback, and nothing is sent.
						if (!isPriceValid)
						{
							onBracketChangesExecuted?.Invoke(ix);
							continue;
						}

						double price = (double)ix.GetInstrument().RoundPriceToNearestPointSize(updatedEntryPrice);
						// The fallback stays zero unless the offset branch above stored the
						// requested price, so other orders send a rounded zero as the limit.
						double limitPrice = (double)ix.GetInstrument().RoundPriceToNearestPointSize(fallbackPrice_forSettingToBePlacedAsOrderWithAnewticketNo);
						PlacedFrom placedFrom = PlacedFrom.ScalalperBracketUPdate;
						if (args.Length > 4)
						{
							placedFrom = (PlacedFrom)args[4];
						}

						// The request is built from the parent when one exists, so a child's new
						// price goes out as an edit of the parent's bracket.
						Orders2.OrderRequest request = new Orders2.OrderRequest(parent != null ? parent : ix, placedFrom);

						if (!ix.IsBracket())
						{
							request.SetPrice(price);
							request.SetPriceLimit(limitPrice);
							// Minus one is passed for both trigger offsets on non-bracket orders.
							request.SetTriggerOffset(decimal.MinusOne);
							request.SetTriggerOffsetLimit(decimal.MinusOne);
						}
						else if (ix.IsSLOrder)
						{
							request.CreateAndSetWithPriceForIinitialCreation_sl(price);
							request.StopTriggerType = ix.TriggerPrice;
							request.SetEditMode(Orders2.StopAddType.Ticks);

							if (ix.GetPriceType() == PriceType.UseOffset)
							{
								// Keeps the stop limit as far from the open price as the stop is
								// from the entry fill.
								request.SetStopLimitPrice(ix.GetOpenPrice() + (price - ix.GetEntryOrderFilledPrice()));
							}
						}
						else if (ix.IsTPOrder)
						{
							request.CreateAndSetWithPriceForIinitialCreation_tp(price);
							request.TPTriggerType = ix.TriggerPrice;
							request.SetEditMode(Orders2.StopAddType.Price);
						}
						// Receives the original typed price in Ticks mode and null otherwise.
						request.FallbackPriceValueForScalalperNo(triggerOffset);
						request.SetConfirm(false);

						// The request is sent without a confirmation prompt, and the returned id
						// goes to the callback.
						string orderId = await request.InvokeTransaction().ConfigureAwait(true);
						if (callback != null)
						{
							callback(new Callbacks.OrderCallbackArgs(orderId, null, true));
						}
					}
				}
			}
			catch
			{
			}
		}
#pragma warning restore
	}

#pragma warning disable
	internal partial class TradeTimeComparer : IComparer<Orders2.Order2>
	{
		/// <summary>
		/// Creates the shared instance on the first read and returns that same instance afterwards.
		/// </summary>
		public static TradeTimeComparer Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TradeTimeComparer();
				}
				return instance;
			}
		}

		/// <summary>
		/// Sorts ascending, so the earliest trade time comes first.
		/// </summary>
		public int Compare(Orders2.Order2 x, Orders2.Order2 y)
		{
			return DateTime.Compare(x.GetTradeTime(), y.GetTradeTime());
		}
	}
}
#pragma warning restore
