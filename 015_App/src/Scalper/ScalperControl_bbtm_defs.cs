/*
 * Moves a list of protective orders to a new price, one order at a time, awaiting each request
 * before starting the next. The argument array holds the order list and target price, then
 * optionally a remove callback, a response callback and a PlacedFrom value. For each order it
 * finds the position or order it is bound to, checks price and modify permissions, and converts
 * the target price for some order types. It then either edits the bound item's
 * stop-loss/take-profit holder (ids containing "-SL" or "-TP") or sends an OrderModifyRequest.
 * Refused orders report null to the response callback, orders on the wrong side go to the remove
 * callback, and any exception ends the loop silently.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using Connection;
using Core2;
using Instruments2;
using PositionFields;
using Pricing;
using Rules;

using OrderSide = App.Alerts.OffsetType;
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using ITrade = OrderTypes.PositionBase;
using IClosePositionFields = App.Messages.OrderDetailsMessage;
namespace Scalper
{
	public partial class ScalperControl
	{
		internal static async Task RunModifyOrdersAsync(object obj)
		{
			try
			{
				// A null argument returns before any callback is invoked.
				if (obj == null)
				{
					return;
				}

				// the arguments arrive packed in an object array to avoid delegate ambiguity
				object[] args = (object[])obj;
				// If the first element is not that list type, orders is null, orders.Count throws,
				// and the catch below ends the call.
				List<OrderTypes.ProtectiveOrder> orders = args[0] as List<OrderTypes.ProtectiveOrder>;
				double modifyToPrice = (double)args[1];
				RemoveOrderCallback onRemove = null;
				if (args.Length > 2)
				{
					onRemove = (RemoveOrderCallback)args[2];
				}

				CloseCallback onResponse = null;
				if (args.Length > 3)
				{
					onResponse = (CloseCallback)args[3];
				}

				for (int index = 0; index < orders.Count; index++)
				{
					OrderTypes.ProtectiveOrder order = orders[index];
					// Reset on every pass because earlier passes overwrite modifyToPrice with
					// ticks or a shifted limit price.
					modifyToPrice = (double)args[1];
					double stopPrice = 0d;
					bool isDirectionValid = true;
					string externalId = order.GetExternalOrderId();

					// Looks up the bound item by bind id first, then by external order id.
					ITrade current = global::Charting.UserSession.Current.GetTrades().FindById(order.GetBindToId());
					if (current == null)
					{
						current = global::Charting.UserSession.Current.GetTrades().FindByExternalId(externalId);
					}

					OrderTypes.ProtectiveOrder linkedOrder = current as OrderTypes.ProtectiveOrder;
					// When the found item is a protective order bound back to this one, the pair
					// reference each other, so the order is treated as unbound.
					if (linkedOrder != null && linkedOrder.GetBindToId() == ((ITrade)order).GetId() && order.GetBindToId() == ((ITrade)linkedOrder).GetId())
					{
						current = null;
					}

					// The price rule applies only to unbound orders; a refusal reports null and
					// skips the order.
					if (current == null && !PriceRules.IsPriceAllowed(((ITrade)order).GetInstrument(), ((ITrade)order).GetAccount(), order.GetOrderType(), ((ITrade)order).GetSide(), modifyToPrice))
					{
						onResponse?.Invoke(null);
						continue;
					}

					// The id-based SL/TP path needs both a bound item and the marker in the order
					// id.
					bool isSl = current != null && ((ITrade)order).GetId().Contains("-SL");
					bool isTp = current != null && ((ITrade)order).GetId().Contains("-TP");

					// The modify-allowance check is skipped for the id-based SL/TP path.
					if (!isSl && !isTp && !TradeHistory.TradeAllowance.CheckOrderModify(order).IsAllowed)
					{
						onResponse?.Invoke(null);
						continue;
					}

					double? originalPrice = null;
					// The target becomes a signed distance from the base price, then a tick count;
					// the side decides the sign. For example, with side 10000, base 100 and target
					// 100.5, the distance is 0.5 before tick conversion. A result of zero or less
					// fails the direction check, and the raw target is kept as the original price.
					if (order.GetOrderType() == 10034)
					{
						double basePrice = order.BasePrice;
						if (order.IsSLOrder && current != null)
						{
							// For a bound SL, the base is the bound item's open price for
							// Position2, otherwise its price.
							basePrice = current is OrderTypes.Position2 ? current.GetOpenPrice() : current.GetPrice();
						}

						originalPrice = modifyToPrice;

						// the new price becomes a distance in ticks from the base price
						modifyToPrice = ((ITrade)order).GetSide() == 10000
							? (double)((decimal)modifyToPrice - (decimal)basePrice)
							: (double)((decimal)basePrice - (decimal)modifyToPrice);
						modifyToPrice = (double)((ITrade)order).GetInstrument().CaclulateTicks(basePrice, (decimal)modifyToPrice, true);
						isDirectionValid = modifyToPrice > 0d;
					}
					else if (!order.IsSLOrder && order.GetOrderType() == 10033)
					{
						// keep the limit price at the same distance from the moved stop price
						double limitShift = modifyToPrice - order.GetStopPrice();
						stopPrice = modifyToPrice;
						modifyToPrice = ((ITrade)order).GetPrice() + limitShift;
					}

					if (isSl || isTp)
					{
						OrderModifyRequest request = new OrderModifyRequest(current, PlacedFrom.SCALPER);
						double currentPrice = current.GetPrice();

						if (isSl)
						{
							// A zero target clears the stop-loss by setting the stop and
							// activation prices to NaN.
							if (modifyToPrice != 0d)
							{
								if (!request.SlTpHolder.IsStopPriceUnset)
								{
									if (request.SlTpHolder.StopTriggerType == OrderSide.Price)
									{
										// The activation price moves by the same amount as the
										// stop: a stop moved from 95 to 96 takes activation 97 to
										// 98.
										double slShift = (double)((decimal)modifyToPrice - (decimal)request.SlTpHolder.StopPrice);
										request.SlTpHolder.StopPrice = modifyToPrice;
										if (!double.IsNaN(request.SlTpHolder.ActivationPrice))
										{
											request.SlTpHolder.ActivationPrice = (double)((decimal)request.SlTpHolder.ActivationPrice + (decimal)slShift);
										}
									}
									else
									{
										// Points and ticks triggers store the distance from the
										// bound item's current price instead of the price itself.
										request.SlTpHolder.StopPrice = request.SlTpHolder.StopTriggerType == OrderSide.Points
											? PriceCalculator.PointsBetween(currentPrice, modifyToPrice)
											: PriceCalculator.TicksBetween(currentPrice, modifyToPrice, current.GetInstrument());
									}
								}
								else
								{
									// With no stop-loss set yet, it becomes an absolute price, and
									// auto-activation adds an activation price at the default
									// offset.
									request.SlTpHolder.StopPrice = modifyToPrice;
									request.SlTpHolder.StopTriggerType = OrderSide.Price;
									if (Utils.IsAutoActivationEnabled())
									{
										double distance = PriceCalculator.CalculatePriceDistance(current.GetInstrument(), currentPrice, request.SlTpHolder.StopPrice, request.SlTpHolder.StopTriggerType);
										request.SlTpHolder.ActivationPrice = PriceCalculator.GetActivationPrice(current.GetInstrument(), current.GetSide() == 10000, currentPrice, distance, (double)Utils.DefaultActivationOffset, OrderSide.Ticks);
									}
								}
							}
							else
							{
								request.SlTpHolder.StopPrice = double.NaN;
								request.SlTpHolder.ActivationPrice = double.NaN;
							}
						}
						else if (isTp)
						{
							// Take-profit follows the same rules as stop-loss, without an
							// activation price; zero clears it.
							if (modifyToPrice != 0d)
							{
								if (!request.SlTpHolder.IsTrailingPriceUnset)
								{
									if (request.SlTpHolder.LimitTriggerType == OrderSide.Price)
									{
										request.SlTpHolder.TrailingPrice = modifyToPrice;
									}
									else
									{
										request.SlTpHolder.TrailingPrice = request.SlTpHolder.LimitTriggerType == OrderSide.Points
											? PriceCalculator.PointsBetween(currentPrice, modifyToPrice)
											: PriceCalculator.TicksBetween(currentPrice, modifyToPrice, current.GetInstrument());
									}
								}
								else
								{
									request.SlTpHolder.TrailingPrice = modifyToPrice;
									request.SlTpHolder.LimitTriggerType = OrderSide.Price;
								}
							}
							else
							{
								request.SlTpHolder.TrailingPrice = double.NaN;
							}
						}

						// Sent without confirmation; each result is reported and the next order
						// starts only after this await.
						request.SetRequiresConfirmation(false);
						string result = await request.SendAsync();
						onResponse?.Invoke(new CloseRequest(result, (IClosePositionFields)null, true));
						continue;
					}

					if (current != null)
					{
						// For bound SL/TP orders the reference price depends on the trigger type:
						// an explicit trigger type picks bid or ask, a Position2 picks by its
						// side, otherwise the bound item's price is used.
						if (order.IsSLOrder || order.IsTPOrder)
						{
							double marketPrice = current.GetPrice();
							if (order.TriggerType.HasValue)
							{
								marketPrice = order.TriggerType.Value == TriggerPrice.Bid
									? current.Symbol.LastQuote.BidSpread(current.GetAccount(), current.Symbol, true)
									: current.Symbol.LastQuote.AskSpread(current.GetAccount(), current.Symbol, true);
							}
							else if (current is OrderTypes.Position2)
							{
								marketPrice = current.GetSide() == 10000
									? current.Symbol.LastQuote.BidSpread(current.GetAccount(), current.Symbol, true)
									: current.Symbol.LastQuote.AskSpread(current.GetAccount(), current.Symbol, true);
							}
							else
							{
								marketPrice = current.GetPrice();
							}

							// The 10034 target was already turned into ticks above, so only its
							// sign is checked again.
							if (order.GetOrderType() == 10034)
							{
								isDirectionValid = modifyToPrice > 0d;
							}
							else
							{
								// When a stop-loss is bound to a 10033 order, the parent's stop
								// price replaces the market price as the crossing reference.
								OrderTypes.ProtectiveOrder parentOrder = order.IsSLOrder ? current as OrderTypes.ProtectiveOrder : null;
								if (parentOrder != null && parentOrder.GetOrderType() == 10033)
								{
									isDirectionValid = !Utils.IsPriceCrossed(parentOrder.GetStopPrice(), current.GetSide(), modifyToPrice, order.IsSLOrder);
								}
								else
								{
									isDirectionValid = !Utils.IsPriceCrossed(marketPrice, current.GetSide(), modifyToPrice, order.IsSLOrder);
								}
							}
						}
					}

					// A failed direction check removes the order through the callback, sends
					// nothing and skips the response callback.
					if (!isDirectionValid)
					{
						onRemove?.Invoke(order);
						continue;
					}

					// stopPrice is still 0 unless the 10033 path above set it.
					double newPrice = (double)((ITrade)order).GetInstrument().RoundPriceToNearestPointSize(modifyToPrice);
					double newStopPrice = (double)((ITrade)order).GetInstrument().RoundPriceToNearestPointSize(stopPrice);
					PlacedFrom placedFrom = PlacedFrom.SCALPER;
					// The optional fifth argument sets the request's PlacedFrom value and is read
					// again for every order.
					if (args.Length > 4)
					{
						placedFrom = (PlacedFrom)args[4];
					}

					// The request targets the bound item when there is one, otherwise the order
					// itself.
					OrderModifyRequest modifyRequest = new OrderModifyRequest(current != null ? current : order, placedFrom);
					// Non-attached orders get their price fields set directly; an attached SL
					// moves its holder stop price and shifts activation by the same amount; an
					// attached TP sets its trailing price.
					if (!order.IsAttachedOrder())
					{
						modifyRequest.SetPrice(newPrice);
						modifyRequest.SetStopPrice(newStopPrice);
					}
					else if (order.IsSLOrder)
					{
						decimal activationShift = (decimal)newPrice - (decimal)modifyRequest.SlTpHolder.StopPrice;
						modifyRequest.SlTpHolder.StopPrice = newPrice;
						modifyRequest.SetModifyTarget(ModifyTarget.StopLoss);
						if (!double.IsNaN(modifyRequest.SlTpHolder.ActivationPrice))
						{
							modifyRequest.SlTpHolder.ActivationPrice = (double)((decimal)modifyRequest.SlTpHolder.ActivationPrice + activationShift);
						}
					}
					else if (order.IsTPOrder)
					{
						modifyRequest.SlTpHolder.TrailingPrice = newPrice;
						modifyRequest.SetModifyTarget(ModifyTarget.TakeProfit);
					}

					// The original price is non-null only after the 10034 conversion.
					modifyRequest.SetOriginalPrice(originalPrice);
					modifyRequest.SetRequiresConfirmation(false);
					string modifyResult = await modifyRequest.SendAsync();
					onResponse?.Invoke(new CloseRequest(modifyResult, (IClosePositionFields)null, true));
				}
			}
			catch
			{
			}
		}
	}
}
