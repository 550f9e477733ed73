/*
 * Moves stop-loss and take-profit levels of a list of orders to one price and sends a modify
 * request for each order. The parameters arrive as an object array: the order list, the target
 * price, and optionally a removal handler, a result callback and a placement origin. For each
 * order it finds a parent order and uses this to choose a path. An existing SL or TP leg is edited
 * through price targets. Any other order has its level checked and then gets its price or bracket
 * set. Each result goes to the callback. CreatedTimeComparer orders Order objects by creation
 * time.
 */
using Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace App.Scalper
{
	public partial class ScalperControl : Control, Localization.IDrawable, IQuoteListener, IThemeable, Localization.ICommandsRelateableObject
	{
		#region Methods

		/// <summary>
		/// Orders are handled one at a time, and each send is awaited before the next order starts.
		/// </summary>
		async Task ResetTPSL(object parameters)
		{
			// An exception from any order, including a bad parameter cast, ends the whole batch
			// silently through the empty catch.
			try
			{
				if (parameters == null)
					return;

				object[] extensionParameters = (object[])parameters;

				List<Order> parentOrders = extensionParameters[0] as List<Order>;
				double iPrice = (double)extensionParameters[1];

				OrderRemovedHandler removedHandler = null;
				if (extensionParameters.Length > 2)
					removedHandler = (OrderRemovedHandler)extensionParameters[2];

				Dispatch.ResultCallback extensionResultHandler = null;
				if (extensionParameters.Length > 3)
					extensionResultHandler = (Dispatch.ResultCallback)extensionParameters[3];

				bool iscfdInstrument = Utils.IsCfdMode();

				// iPrice is reassigned inside the loop, so each order starts again from the price
				// passed in.
				for (int i = 0; i < parentOrders.Count; i++)
				{
					iPrice = (double)extensionParameters[1];
					Order order = parentOrders[i];

					double oldpice = 0;
					bool creditStop = true;

					//instrument of the order has virtual SLTP logic
					string ParentId = iscfdInstrument ? order.PositionId() : order.BindTo;

					// Looks up the parent by the BindTo id first and falls back to a lookup by the
					// position id chosen above.
					Order parentOrder = AppContext2.AppContext.CurrentUser().TradingSession.GetOrderCache().GetById(order.BindTo) ?? AppContext2.AppContext.CurrentUser().TradingSession.GetOrderCache().GetByPositionId(ParentId);

					// When the parent and the order each bind to the other, the parent is dropped
					// and the order is handled as standalone.
					if (parentOrder != null && parentOrder.BindTo == ((DataCacheBusinessObject)order).Id && order.BindTo == ((DataCacheBusinessObject)parentOrder).Id)
						parentOrder = null;

					// An order counts as an existing SL or TP leg only when a parent was found and
					// its id contains "-SL" or "-TP".
					bool isSLorder = parentOrder != null && ((DataCacheBusinessObject)order).Id.Contains("-SL");
					bool tpOrder = parentOrder != null && ((DataCacheBusinessObject)order).Id.Contains("-TP");

					// Orders that are neither leg and whose capabilities disallow bracket changes
					// report a null result and are skipped.
					if (!isSLorder && !tpOrder && !AppContext2.OrderService.GetCapabilities(order).CanModifyBrackets)
					{
						extensionResultHandler?.Invoke(null);
						continue;
					}

					if (order.OrderType() == 10034) //TPSL
					{
						// Turns the target price into a distance from the risk price, computed in
						// decimal. For a stop loss with a parent, the risk price is the parent's
						// average open price for a position or its price otherwise. For side
						// 10000, a target of 1.2050 against a risk price of 1.2000 gives 0.0050;
						// the other side uses the reverse sign. CFD mode turns the distance into
						// ticks, and only a positive result passes.
						double riskprice = order.ReferencePrice;
						if (order.IsStopLoss() && parentOrder != null)
							riskprice = (parentOrder is IPosition) ? parentOrder.AverageOpenPrice() : parentOrder.Price;

						double newprice = order.GetSide() == 10000
							? (double)((decimal)iPrice - (decimal)riskprice)
							: (double)((decimal)riskprice - (decimal)iPrice);

						iPrice = newprice;

						if (iscfdInstrument)
							iPrice = (double)order.GetInstrument().CaclulateTicks(riskprice, (decimal)iPrice, true);

						creditStop = iPrice > 0;
					}

					//setting to TS
					else if (!order.IsStopLoss() && order.OrderType() == 10033)
					{
						// The limit price moves by the same amount as the trigger. For a trigger
						// of 100, a price of 99 and a target of 105, diff is 5, the price becomes
						// 104 and oldpice keeps 105.
						var diff = iPrice - order.TriggerPrice();
						oldpice = iPrice;
						iPrice = order.Price + diff;
					}

					//changing an existing TPSL
					if (isSLorder || tpOrder)
					{
						// The request is built on the parent when there is one, since the leg is
						// changed through the parent's targets.
						ModifyRequestData mod = new ModifyRequestData(parentOrder ?? order, PlacedFrom.BidTPSLPosition);

						if (isSLorder)
						{
							double stoplvl = 0, profitlvl = 0;
							// A zero price, which includes a zero distance from the branch above,
							// sends NaN for both the stop and its limit.
							if (iPrice == 0)
							{
								stoplvl = double.NaN;
								profitlvl = double.NaN;
							}
							else if (parentOrder.StopLossOffsetMode() == IOrderEntryView.OffsetMode.Price)
							{
								// In price mode, the stop limit moves by the same amount as the
								// stop. For a limit of 98 with a trigger of 99 and a new stop of
								// 97, the limit becomes 96. The old levels come from the SL order
								// when it exists, or else from the parent's stored levels.
								stoplvl = iPrice;
								if (parentOrder.HasStopLossLimit)
								{
									if (parentOrder.StopLossOrder() != null)
										profitlvl = (double)((decimal)parentOrder.StopLossOrder().Price + ((decimal)stoplvl - (decimal)parentOrder.StopLossOrder().TriggerPrice()));
									else
										profitlvl = (double)((decimal)parentOrder.StopLossLimitPrice() + ((decimal)stoplvl - (decimal)parentOrder.StopLossPrice()));
								}
								else
									profitlvl = double.NaN;
							}
							else
							{
								// In offset mode, the stop becomes the tick distance below the
								// parent price, and the existing stop limit is kept.
								stoplvl =
									(double)parentOrder.Instrument
												.CaclulateTicks(parentOrder.Price,
																(decimal)parentOrder.Price - (decimal)iPrice,
																true);
								profitlvl = parentOrder.StopLossLimitPrice();
							}

							// The take-profit side is resent unchanged, so only the stop moves.
							mod.Targets = new PriceTargetValues
							{
								StopLossMode = parentOrder.StopLossOffsetMode(),
								StopLoss = stoplvl,
								StopLossLimit = profitlvl,
								TakeProfitMode = parentOrder.TakeProfitOffsetMode(),
								TakeProfit = parentOrder.TakeProfitPrice()
							};
						}
						else if (tpOrder)
						{
							double price = 0;
							if (iPrice == 0)
								price = double.NaN;
							else if (parentOrder.TakeProfitOffsetMode() == IOrderEntryView.OffsetMode.Price)
								price = iPrice;
							else
								price =
									(double)parentOrder.Instrument
											.CaclulateTicks(parentOrder.Price,
															(decimal)iPrice - (decimal)parentOrder.Price, true);

							mod.Targets = new PriceTargetValues
							{
								StopLossMode = parentOrder.StopLossOffsetMode(),
								StopLoss = parentOrder.StopLossPrice(),
								TakeProfitMode = parentOrder.TakeProfitOffsetMode(),
								TakeProfit = price
							};
						}

						// After the leg is edited, its result is reported and the creation section
						// below is skipped.
						mod.Prepare(false);
						string taskresult = await mod.SendAsync();

						extensionResultHandler?.Invoke(new Dispatch.CallbackArgs(taskresult, (IClosePositionsRequest)null, true));

						continue;
					}

					#region creating a new one

					if (order.IsStopLoss() || order.IsTakeProfit()) //testing if sl or tp is valid
					{
						if (parentOrder != null)
						{
							// The reference level is the parent price. For a position it is the
							// current bid or ask from the last quote, picked by the parent's side.
							var sl = parentOrder.Price;
							if (parentOrder is IPosition)
							{
								sl = parentOrder.GetSide() == 10000
									? parentOrder.Instrument
												 .LastQuote.BidSpread(parentOrder.GetAccount(), parentOrder.Instrument)
									: parentOrder.Instrument
												 .LastQuote.AskSpread(parentOrder.GetAccount(), parentOrder.Instrument);
							}

							if (order.OrderType() == 10034)
							{
								creditStop = (iPrice > 0);
							}
							else if (order.IsStopLoss() && parentOrder.OrderType() == 10033)
							{
								creditStop =
									!Utils.IsInvalidLevel(parentOrder.TriggerPrice(),
											  parentOrder.GetSide(),
											  iPrice,
											  order.IsStopLoss());
							}
							else
							{
								creditStop =
									!Utils.IsInvalidLevel(sl,
											  parentOrder.GetSide(), iPrice,
											  order.IsStopLoss());
							}
						}
					}

					// A level that fails the check calls the removal handler, sends nothing and
					// reports no result.
					if (!creditStop)
					{
						if (removedHandler != null)
							removedHandler(order);
						continue;
					}

					// Turns the existing stop-loss distance into an offset so the leg keeps its
					// distance after the move. The value is -1 when there is no stop-loss order.
					// For type 10033, the distance is measured from the trigger.
					decimal MaxIncentive;
					if (order.StopLossOrder() != null)
						MaxIncentive = Utils.CalculateOffset(true,
												Math.Abs((decimal)order.StopLossOrder().Price - (order.OrderType() == 10033 ? (decimal)order.TriggerPrice() : (decimal)order.Price)),
												order.GetInstrument(),
												order.GetAccount(),
												order.OrderType(),
												order.GetSide(),
												order.OrderType() != 10034
													? order.Price
													: (double)Utils.ToAbsolutePrice(order.Instrument, order.GetAccount(), order.GetSide(), order.Price),
												order.OrderType() != 10073
													? order.TriggerPrice()
													: order.Price,
												false,
												true);
					else
						MaxIncentive = -1;

					// Works the same way as the stop-loss offset, but always measures from the
					// order price. The value is -1 when there is no take-profit order.
					decimal Maxtreatment;
					if (order.TakeProfitOrder() != null)
						Maxtreatment = Utils.CalculateOffset(false,
												Math.Abs((decimal)order.TakeProfitOrder().Price - (decimal)order.Price),
												order.GetInstrument(),
												order.GetAccount(),
												order.OrderType(),
												order.GetSide(),
												order.OrderType() != 10034
													? order.Price
													: (double)Utils.ToAbsolutePrice(order.Instrument, order.GetAccount(), order.GetSide(), order.Price),
												order.OrderType() != 10073
													? order.TriggerPrice()
													: order.Price,
												false,
												true);
					else
						Maxtreatment = -1;

					// Both values are rounded to the instrument's point size. oldpice stays 0
					// unless the type 10033 branch above set it.
					double TempSl = (double)order.GetInstrument().RoundPriceToNearestPointSize(iPrice);
					double TempMaxTreatment = (double)order.GetInstrument().RoundPriceToNearestPointSize(oldpice);

					var limitCommandOrigin = PlacedFrom.BidTPSLPosition;
					if (extensionParameters.Length > 4)
						limitCommandOrigin = (PlacedFrom)extensionParameters[4];

					ModifyRequestData ImportTest = new ModifyRequestData(parentOrder ?? order, limitCommandOrigin);

					// A non-bracket order gets a new price and stop price and keeps its legs at
					// their old offsets. A bracket leg instead sets only its own level and modify
					// mode.
					if (!order.IsBracketOrder())
					{
						ImportTest.SetPrice(TempSl);
						ImportTest.SetStopPrice(TempMaxTreatment);
						ImportTest.SetStopLossOffset(MaxIncentive);
						ImportTest.SetTakeProfitOffset(Maxtreatment);
					}
					else
					{
						//SL
						if (order.IsStopLoss())
						{
							ImportTest.SetStopLossPrice(TempSl);
							ImportTest.SetModifyMode(ModifyMode.StopLoss);

							if (order.OrderType() == 10033)
							{
								// A stop-limit leg keeps its limit at the same distance from the
								// new stop price.
								ImportTest.SetStopLossLimitPrice((order.Price + (TempSl - order.TriggerPrice())));
							}
						}

						//TP
						else if (order.IsTakeProfit())
						{
							ImportTest.SetTakeProfitPrice(TempSl);
							ImportTest.SetModifyMode(ModifyMode.TakeProfit);
						}
					}

					ImportTest.Prepare(false);

					string VirtualOrder = await ImportTest.SendAsync();

					if (extensionResultHandler != null)
					{
						extensionResultHandler(new Dispatch.CallbackArgs(
																 VirtualOrder,
																 (IClosePositionsRequest)null,
																 true));
					}

					#endregion
				}
			}
			catch
			{
			}
		}

		#endregion
	}

	/// <summary>
	/// Sorts orders by their creation time
	/// </summary>
	partial class CreatedTimeComparer : IComparer<Order>
	{
		/// <summary>
		/// Creates the shared comparer on the first access and returns that same instance
		/// afterwards.
		/// </summary>
		public static CreatedTimeComparer Instance
		{
			get
			{
				if (instance == null)
					instance = new CreatedTimeComparer();
				return instance;
			}
		}

		/// <summary>
		/// Orders created earlier sort first, and equal creation times compare as 0.
		/// </summary>
		public int Compare(Order x, Order y)
		{
			return DateTime.Compare(x.CreatedTime(), y.CreatedTime());
		}
	}
}
