/*
 * Presents one trading position as a row of a positions grid: typed cell values, display text,
 * column settings and formatting of totals. getValue works out a raw value for a column index.
 * When a pricing model is set, it also recomputes option Greeks on every call. getColumnLabel
 * calls getValue first and then turns that value into text for the column. The Position setter
 * subscribes the row to the position's change event, and each change refreshes the option-exercise
 * cell before fireUpdate notifies the registered item listeners. Static tables built in the type
 * initializer give each column index its comparing type, parameters and menu place, so their order
 * must match the case numbers in the switches.
 */
using Instruments2;
using Core2;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using Resources;
using AccountSelection;
using ITableItem2;
using GroupItem = App.Alerts.GroupMessage;

namespace Accounts
{
	public partial class PositionRow : TableItemBase, ITableItem, App.Grid.IMenuSortable, IDisposable
	{
		/// <summary>
		/// The setter detaches from the old position before attaching to the new one. The row
		/// therefore listens to at most one position, a replaced position no longer drives updates
		/// here, and assigning null only detaches.
		/// </summary>
		public OrderTypes.Position2 Position
		{
			get
			{
				return position;
			}
			set
			{
				if(position!=null)
				{
					position.RemoveChangedHandler(OnPositionChanged);
				}
				position=value;
				if(position!=null)
				{
					position.AddChangedHandler(OnPositionChanged);
				}
			}
		}

		/// <summary>
		/// Reads through the position without a null check, so a position must be set; Dispose sets
		/// it to null.
		/// </summary>
		public override Account GetCurrentAccount()
		{
			return position.GetAccount();
		}

		/// <summary>
		/// Like GetCurrentAccount, this needs a non-null position.
		/// </summary>
		public override Trading.Orders.IInstrument GetCurrentInstrument()
		{
			return position.GetInstrument();
		}

		/// <summary>
		/// Caches the name of the group that the account's user belongs to, found by GroupId in the
		/// account's order cache; column 26 shows it. If any link from position to user or data
		/// cache is null, the name becomes empty. If the chain is complete but FindGroup returns
		/// null, groupName keeps whatever it held before.
		/// </summary>
		private void UpdateGroupName()
		{
			if(position!=null&&position.GetAccount()!=null&&position.GetAccount().User!=null&&position.GetAccount().DataCache!=null)
			{
				GroupItem FClientGroup=position.GetAccount().DataCache.OrderCache.FindGroup(position.GetAccount().User.GroupId);
				if(FClientGroup!=null)
				{
					groupName=FClientGroup.GroupName;
				}
			}
			else
			{
				groupName="";
			}
		}

		/// <summary>
		/// Chooses the currency for the money columns: getValue passes this flag to the position
		/// getters, and cases 22 and 34 divide by the account cross price when it is false.
		/// </summary>
		public bool InBaseCurrency
		{
			get
			{
				return inBaseCurrency;
			}
			set
			{
				inBaseCurrency=value;
			}
		}

		public Asset Asset
		{
			get
			{
				return asset;
			}
			set
			{
				asset=value;
			}
		}

		/// <summary>
		/// itemListeners is created before Position is assigned, because the setter subscribes
		/// OnPositionChanged and that handler's fireUpdate walks this list. UpdateGroupName runs
		/// only here; OnPositionChanged does not call it again.
		/// </summary>
		public PositionRow(OrderTypes.Position2 pos,SessionSettings sessionSettings): base(sessionSettings)
		{
			itemListeners=new List<IItemListener>();
			Position=pos;
			UpdateGroupName();
		}

		/// <summary>
		/// Refreshes the exercise state before notifying listeners, so a redraw triggered by
		/// fireUpdate already sees the current cell state.
		/// </summary>
		private void OnPositionChanged(object sender,EventArgs e)
		{
			UpdateOptionExerciseStatus();
			fireUpdate();
		}

		/// <summary>
		/// Writes to cell 45 (header key panel.positions.Close), so it returns early when the row
		/// has no table or the table has 45 or fewer columns, where that index would not exist.
		/// </summary>
		public void UpdateOptionExerciseStatus()
		{
			if(table==null)
			{
				return;
			}
			if(45>=table.Columns.Count)
			{
				return;
			}
			// A net position takes its exercise status from the position found by its net position
			// id in the connection's open orders cache. If that lookup returns null, the net
			// position itself is used.
			OrderTypes.Position2 FPos;
			if(!position.IsNetPosition())
			{
				FPos=position;
			}
			else
			{
				FPos=(position.GetConnection().OpenOrdersCache.FindPosition(position.GetNetPositionId()) ??position);
			}
			bool FValue;
			OptionExerciseStatus? FOESt2=FPos.OptionExerciseStatus;
			OptionExerciseStatus FOESt1=OptionExerciseStatus.PendingExercise;
			// True only when the nullable status has a value and that value equals
			// PendingExercise. The HasValue test stops a null status from matching through the
			// default that GetValueOrDefault returns.
			FValue=(FOESt2.GetValueOrDefault()==FOESt1 && FOESt2.HasValue);
			// IsEnabled takes the flag. The disabled reason message is attached only when the flag
			// is true and set to null otherwise, and table.HasDisabledCells is assigned the same
			// flag.
			Row.Cells[45,true].IsEnabled=FValue;
			Row.Cells[45,true].DisabledReason=(FValue ? TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.NotAllowedPendingForExercise).Message : null);
			table.HasDisabledCells=FValue;
		}

		/// <summary>
		/// Returns the position id, or an empty string when no position is set, for example after
		/// Dispose.
		/// </summary>
		public virtual string ItemId
		{
			get
			{
				return position?.GetPositionId() ??string.Empty;
			}
		}

		/// <summary>
		/// Counts only the fixed columns of the static table; extra columns served from ExtraValues
		/// are not included.
		/// </summary>
		public virtual int ColumnCount()
		{
			return columns.Length;
		}

		/// <summary>
		/// Column indices past the dataTypes table, such as extra columns, compare as DOUBLE.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if(columnIndex<dataTypes.Length)
			{
				return dataTypes[columnIndex];
			}
			return QuickTableComparingType.DOUBLE;
		}

		/// <summary>
		/// Gives -1 only when the side equals 10001. Any other side, or a null position, gives 1.
		/// </summary>
		private int GetSideSign(OrderTypes.Position2 FPosition)
		{
			if(FPosition==null||FPosition.GetSide()!=10001)
			{
				return 1;
			}
			return -1;
		}

		/// <summary>
		/// Static, so a volume can be converted without a row. A null position yields 0.
		/// </summary>
		public static double GetConvertedVolume(OrderTypes.Position2 FPosition,SessionSettings sessionSettings)
		{
			if(FPosition!=null)
			{
				return ConvertAmount(FPosition.GetQuantity(),FPosition.GetInstrument(),sessionSettings);
			}
			return 0;
		}

		/// <summary>
		/// Converts the start-of-day amount the same way as the quantity. It returns 0 when the
		/// position is null or StartOfDayAmount has no value.
		/// </summary>
		public static double GetConvertedAmount(OrderTypes.Position2 FPosition,SessionSettings sessionSettings)
		{
			if(FPosition!=null)
			{
				if(FPosition.StartOfDayAmount.HasValue)
				{
					return ConvertAmount(FPosition.StartOfDayAmount.Value,FPosition.GetInstrument(),sessionSettings);
				}
			}
			return 0;
		}

		/// <summary>
		/// When quantities are not shown in lots, the amount is multiplied by the instrument's lot
		/// size: 3 with a lot size of 1000 gives 3000. The double-to-decimal conversion keeps at
		/// most 15 significant digits, which removes noise such as 0.30000000000000004 becoming
		/// 0.3. In lot mode the amount is returned unchanged and the instrument is not read.
		/// </summary>
		public static double ConvertAmount(double amount,Trading.Orders.IInstrument instrument,SessionSettings sessionSettings)
		{
			if(!sessionSettings.IsQuantityInLots)
			{
				return (double)(decimal)(amount*instrument.LotSize);
			}
			return amount;
		}

		/// <summary>
		/// Indices past the fixed columns come from ExtraValues when present. Such an index without
		/// an entry falls through the switch and ends as "".
		/// </summary>
		public virtual object getValue(int column)
		{
			if(column>=columns.Length&&ExtraValues.ContainsKey(column))
			{
				return ExtraValues[column];
			}
			// Defaults used when there is no pricing model or implied volatility comes back NaN:
			// delta 1, everything else 0. After the scaling below, the delta column then equals
			// the signed quantity, so quantity 5 on side 10001 shows -5.
			double FTheoreticalPrice=0;
			double FDelta=1;
			double FGamma=0;
			double FVega=0;
			double FTheta=0;
			double FRho=0;
			// Signed quantity used to scale the Greeks; 0 when there is no position.
			double FMargin=GetSideSign(position)*(position?.GetQuantity() ?? 0);
			// This block runs on every getValue call, for every column index, whenever a pricing
			// model, a position and an instrument are all present.
			if(pricingModel!=null&&position!=null&&position.GetInstrument()!=null)
			{
				Trading.Orders.IInstrument FTempInstr=position.GetInstrument();
				bool FIsCall=(FTempInstr.PutCall==0);
				double FForwardPrice=0;
				if(FTempInstr.ForwardBaseInstrument!=null)
				{
					// The forward price is the last price of the forward base instrument for this
					// account; it stays 0 when there is no base instrument.
					FForwardPrice=FTempInstr.ForwardBaseInstrument.Level1.getLastPrice(position.GetAccount(),true);
				}
				TimeSpan FDif=(FTempInstr.ExpDate-Utils.ServerTime);
				// Days to expiry are counted from server time, truncated toward zero, then
				// increased by one. For example, 2.7 days gives 3, 0.4 days gives 1, and -0.5 days
				// also gives 1, because the cast truncates toward zero.
				int FDays=(int)FDif.TotalDays+1;
				// The implied volatility solved from the position's average price is stored as
				// FTheoreticalPrice. Column 41 shows it, and each Greek call below takes it as the
				// volatility argument.
				FTheoreticalPrice=optionPricing.ImpliedVolatility(FIsCall,0,FForwardPrice,FTempInstr.StrikePrice,FDays,position.AveragePrice,pricingModel.RiskFreeRate);
				// If solving fails with NaN, every Greek keeps its default and only the NaN
				// volatility itself reaches column 41.
				if((double.IsNaN(FTheoreticalPrice)==false))
				{
					FDelta=optionPricing.Delta(FIsCall,0,FForwardPrice,FTempInstr.StrikePrice,FDays,FTheoreticalPrice,pricingModel.RiskFreeRate);
					FGamma=optionPricing.Gamma(0,FForwardPrice,FTempInstr.StrikePrice,FDays,FTheoreticalPrice,pricingModel.RiskFreeRate);
					FVega=optionPricing.Vega(0,FForwardPrice,FTempInstr.StrikePrice,FDays,FTheoreticalPrice,pricingModel.RiskFreeRate);
					FTheta=optionPricing.Theta(FIsCall,0,FForwardPrice,FTempInstr.StrikePrice,FDays,FTheoreticalPrice,pricingModel.RiskFreeRate);
					FRho=optionPricing.Rho(FIsCall,0,FForwardPrice,FTempInstr.StrikePrice,(double)FDays,FTheoreticalPrice,pricingModel.RiskFreeRate);
					// Gamma, vega and theta are scaled by the signed quantity here, and rho is
					// left unscaled. Delta is scaled after the block, so its default of 1 is
					// scaled as well.
					FGamma*=FMargin;
					FVega*=FMargin;
					FTheta*=FMargin;
				}
			}
			FDelta*=FMargin;
			switch(column)
			{
				case 0:
				{
					// The display name is produced only when an instrument exists; otherwise the
					// cell is an empty string.
					if(position==null||position.GetInstrument()==null)
					{
						return "";
					}
					return OrderTypes.Position2.GetDisplayName(position);
				}
				case 1:
				{
					return position?.GetAccount()?.AccountLogin;
				}
				case 2:
				{
					// Converted volume times the side sign. getColumnLabel formats the absolute
					// value, so the sign exists only in the raw value.
					return (GetConvertedVolume(position,sessionSettings)*GetSideSign(position));
				}
				case 3:
				{
					return (position != null ? position.GetOpenPrice() : 0);
				}
				case 4:
				{
					DateTime FTransDate;
					if(position!=null)
					{
						// Expiry dates whose year is 2000 or earlier count as unset and show "". A
						// valid date is converted to local time for the position's connection.
						if(position!=null&&position.GetInstrument()!=null&&position.GetInstrument().ExpDateReal.Year>2000)
						{
							FTransDate=sessionSettings.ToLocalTime(position.GetInstrument().ExpDateReal,position.GetConnection());
						}
						else
						{
							return "";
						}
						// For futures, options and forwards, the day is replaced by
						// GetExpirationDay for that year and month. Other instruments show the
						// converted date only when HasExpiration is true.
						if(position.IsFutures()||position.IsOption()||position.IsForward())
						{
							return Utils.FormatDate(new DateTime(FTransDate.Year,FTransDate.Month,Charting.ActiveTradeManager.GetExpirationDay(FTransDate.Year,FTransDate.Month,FTransDate.Day)));
						}
						if(position.HasExpiration())
						{
							return Utils.FormatDate(FTransDate);
						}
					}
					return "";
				}
				case 5:
				{
					// A strike of zero or below, or no position, gives 0d so the cell stays a
					// double.
					if(position!=null&&position.GetStrikePrice()>0)
					{
						return position.GetStrikePrice();
					}
					return 0d;
				}
				case 6:
				{
					if(position==null)
					{
						return "";
					}
					return position.GetPositionId();
				}
				case 7:
				{
					if(position==null)
					{
						return "";
					}
					return position.GetDescription(false,true,sessionSettings?.Client);
				}
				case 8:
				{
					// With no position, the current server time is returned so the column still
					// holds a DateTime.
					return (position != null ? sessionSettings.ToLocalTime(position.GetOpenTime(),position.GetConnection()) : Utils.ServerTime);
				}
				case 9:
				{
					// Average price is shown only when the position has a quote; NaN is turned
					// into 0.
					return (position != null && position.HasQuote ? Utils.NaNToValue(position.AveragePrice,0) : 0);
				}
				case 10:
				{
					// A stop-loss order of type 10033 reports its stop price, and any other type
					// reports its open price. Column 50 reports the open price for type 10033
					// instead.
					if(position?.GetStopLoss()!=null)
					{
						if(position.GetStopLoss().GetOrderType()==10033)
						{
							return position.GetStopLoss().GetStopPrice();
						}
						return position.GetStopLoss().GetOpenPrice();
					}
					return 0d;
				}
				case 11:
				{
					if(position!=null)
					{
						if(position.GetTakeProfit()!=null)
						{
							return position.GetTakeProfit().GetOpenPrice();
						}
						return 0d;
					}
					return 0d;
				}
				case 12:
				{
					// Open value in the currency chosen by InBaseCurrency, truncated to the
					// asset's precision; 0 without a quote.
					return (position != null && position.HasQuote ? position.TruncateToAssetPrecision(position.GetOpenValue(InBaseCurrency)) : 0);
				}
				case 13:
				{
					return (position != null ? position.TruncateToAssetPrecision(position.GetSwaps(InBaseCurrency)) : 0);
				}
				case 14:
				{
					return (position != null ? position.TruncateToAssetPrecision(Utils.NaNToValue(position.GetPositionValue(InBaseCurrency),0)) : 0);
				}
				case 15:
				{
					// Commission is negated so a charge reads as negative: 2.5 shows as -2.5.
					return (position != null ? -position.TruncateToAssetPrecision(position.GetCommission(InBaseCurrency)) : 0);
				}
				case 16:
				{
					if(position==null)
					{
						return "";
					}
					return position.GetComment();
				}
				case 17:
				{
					if(position==null)
					{
						return "";
					}
					return position.GetRouteName();
				}
				case 18:
				{
					if(position!=null&&position.GetInstrument()!=null&&position.GetConnection()!=null)
					{
						return Utils.GetInstrumentTypeName(position.GetInstrument());
					}
					return "";
				}
				case 19:
				{
					if(position!=null)
					{
						if(position.GetStopLoss()!=null)
						{
							return position.GetStopLoss().GetTrailingOffset();
						}
						return 0d;
					}
					return 0d;
				}
				case 20:
				{
					if(position!=null)
					{
						Account acc=position.GetAccount();
						if(acc!=null)
						{
							return acc.UserLogin;
						}
						return "";
					}
					return "";
				}
				case 21:
				{
					if(position==null||position.GetInstrument()==null)
					{
						return "";
					}
					return OrderTypes.Position2.GetDescription(position);
				}
				case 22:
				{
					if(position==null)
					{
						return 0d;
					}
					// Margin is divided by the account cross price when values are not in base
					// currency. Without an account, the base-currency margin is returned as is.
					if(InBaseCurrency==false && Position.GetAccount()!=null)
					{
						return (Position.GetMaintenanceMargin(true) / Position.GetAccount().getCrossPrice());
					}
					return Position.GetMaintenanceMargin(true);
				}
				case 23:
				{
					if(position!=null&&position.HasQuote)
					{
						// The direction is +1 only for side 10000 and -1 for any other side. This
						// case tests 10000, while GetSideSign tests 10001. The direction goes with
						// average and open price into CalculateTicksMove.
						int FModifter =1;
						if(position.GetSide()!=10000)
						{
							FModifter =-1;
						}
						return (double)CachedInstrument.CalculateTicksMove(position.GetInstrument(),position.AveragePrice,position.GetOpenPrice(),FModifter);
					}
					return 0d;
				}
				case 24:
				{
					return (position != null && position.HasQuote ? position.TruncateToAssetPrecision(position.GetNetProfit(InBaseCurrency)) : 0);
				}
				case 25:
				{
					if(position!=null)
					{
						if(position.HasGroupId())
						{
							long value=position.GetGroupId();
							return value.ToString();
						}
						return "";
					}
					return "";
				}
				case 26:
				{
					// groupName is filled by UpdateGroupName in the constructor and is not
					// refreshed on position changes.
					if(groupName!=null)
					{
						return groupName;
					}
					return "";
				}
				case 27:
				{
					return (position != null ? position.GetProfitInCurrency(InBaseCurrency) : 0);
				}
				case 28:
				{
					return (position != null ? position.GetMaintenanceMargin(InBaseCurrency) : 0);
				}
				case 29:
				{
					if(position!=null)
					{
						// Margin surplus is profit in currency minus maintenance margin plus net
						// profit: 100 - 40 + 15 gives 75. A null net profit makes the whole
						// nullable sum null.
						double FRes=position.GetProfitInCurrency(InBaseCurrency)-position.GetMaintenanceMargin(InBaseCurrency);
						double? FcCN=position.GetNetProfit(InBaseCurrency);
						return (double?)(FRes+FcCN);
					}
					return 0d;
				}
				case 30:
				{
					return (Position != null ? position.TruncateToAssetPrecision(Utils.NaNToValue(position.GetPositionValue(InBaseCurrency),0)) : 0);
				}
				case 31:
				{
					if(position==null)
					{
						return 0d;
					}
					// Open value in instrument currency divided by the cross rate looked up by the
					// instrument's Exp2, the position side and the instrument's cross-rate type
					// and key.
					double FCrossRate=position.GetConnection().CrossRates.GetCrossPrice(position.GetInstrument().Exp2,position.GetSide(),position.GetInstrument().CrossRateForPositionsType,position.GetInstrument().CrossRateKey);
					return (position.GetOpenValue(false)/FCrossRate);
				}
				case 32:
				{
					return (position == null ? 0 : -position.GetCommission(false));
				}
				case 33:
				{
					if(position==null || position.HasQuote==false)
					{
						return 0d;
					}
					double FCrossRate=position.GetConnection().CrossRates.GetCrossPrice(position.GetInstrument().Exp2,position.GetSide(),position.GetInstrument().CrossRateForPositionsType,position.GetInstrument().CrossRateKey);
					double FPL=position.GetOpenValue(false)/FCrossRate;
					double? FcCN=position.GetCommission(false);
					// Subtracting a nullable commission gives null while the commission is
					// unknown.
					return (FPL-FcCN);
				}
				case 34:
				{
					// Stop-loss value, divided by the account cross price when not in base
					// currency, then truncated to asset precision.
					return (position != null ? position.TruncateToAssetPrecision(InBaseCurrency==false && Position.GetAccount()!=null ? (CalculateStopLossValue()/Position.GetAccount().getCrossPrice()) : CalculateStopLossValue()) : 0d);
				}
				case 35:
				{
					return (position != null ? position.GetRealizedProfit() : 0);
				}
				case 36:
				{
					// Realized profit divided by the same cross rate lookup as cases 31 and 33.
					return (position != null ? position.GetRealizedProfit()/position.GetConnection().CrossRates.GetCrossPrice(position.GetInstrument().Exp2,position.GetSide(),position.GetInstrument().CrossRateForPositionsType,position.GetInstrument().CrossRateKey) : 0);
				}
				case 37:
				
						return FDelta;
				
				case 38:
				
						return FGamma;
				
				case 39:
				
						return FVega;
				
				case 40:
				
						return FTheta;
				
				case 41:
				
						return FTheoreticalPrice;
				
				case 42:
				
						return FRho;
				
				case 43:
				{
					if(position?.GetInstrument()==null)
					{
						return "";
					}
					return CachedInstrument.GetProductTypeName(position.GetInstrument(),position.ProductCategory);
				}
				case 44:
				{
					if(position==null)
					{
						return "";
					}
					// The amount after sell orders is scaled by lot size when not in lots, then
					// formatted here, so this column's raw value is already a string.
					return Trading.Orders.LotLimits.FormatVolume(position.InstrumentInfo,position.AmountAfterSellOrders*(sessionSettings.IsQuantityInLots==false ? position.GetInstrument().LotSize : 1),sessionSettings.IsQuantityInLots,position.ProductCategory);
				}
				// Columns 45 and 58 hold no value. The enabled state of 45 is managed by
				// UpdateOptionExerciseStatus.
				case 45:
				case 58:
					return "";
				case 46:
					return position?.GetRiskBase(InBaseCurrency) ?? 0;
				case 47:
					return "";
				case 48:
					return position?.GetInstrument()?.TradingExchange ?? string.Empty;
				case 49:
					return "";
				case 50:
					// The open price is reported only for a stop loss of order type 10033; any
					// other case gives 0d.
					if(position?.GetStopLoss()?.GetOrderType()==10033)
					{
						return position.GetStopLoss().GetOpenPrice();
					}
					return 0d;
				case 51:
				case 52:
					return 0d;
				case 53:
				{
					// Same sign rule as GetSideSign: -1 only for side 10001.
					int FModifter=(position != null && position.GetSide()==10001 ? -1 : 1);
					return (GetConvertedAmount(position,sessionSettings)*FModifter);
				}
				case 54:
					return position?.GetInstrument()?.AssetName ?? string.Empty;
				case 55:
					// Leverage is returned only when the margin type is HEDGED_POSITIONS.
					// Otherwise the value is null, and getColumnLabel shows the N/A text for it.
					if(position == null || RiskPlan.GetCalculateMarginType(position.GetAccount(),position.GetInstrument(),position.ProductCategory)!=MarginTypes.HEDGED_POSITIONS)
					{
						return null;
					}
					return position.GetLeverage();
				case 56:
					// A null accrued interest becomes 0.
					return position.GetAccruedInterest() ?? 0;
				case 57:
				{
					// Net profit as a percentage of position value: 50 over 1000 times 100 gives
					// 5, which FormatPercent writes as "5.00 %". A null profit or a zero value
					// yields NaN, which is shown as the N/A text.
					double? FPL=position.GetNetProfit(true);
					double FQuantity=position.GetPositionValue(true);
					if((position==null) || FPL==null || FQuantity==0)
					{
						return double.NaN;
					}
					double? FAmountOfPLPerQuantity=FPL/FQuantity;
					int FPercent=100;
					return (FAmountOfPLPerQuantity * FPercent);
				}
				case 59:
				return position?.GetStrategyId() ?? string.Empty;
				
			}
			// Any column index not handled above yields an empty string.
			return "";
		}

		/// <summary>
		/// For extra columns, the text comes from ExtraLabels and o is set from ExtraValues.
		/// Otherwise o is always getValue(column), which the cases below format or pass on to the
		/// generic formatting after the switch.
		/// </summary>
		public virtual string getColumnLabel(int column,out object o)
		{
			if(column>=columns.Length&&ExtraLabels.ContainsKey(column))
			{
				o=ExtraValues[column];
				return ExtraLabels[column];
			}
			o=getValue(column);
			switch(column)
			{
				case 3:
				{
					if(position!=null)
					{
						// Formatted straight from the open price with price precision rather than
						// from o.
						return position.GetInstrument().formatPricePrecision(position.GetOpenPrice());
					}
					return "0";
				}
				case 2:
				{
					// The absolute value is formatted, so the side sign carried by getValue never
					// appears in the text.
					if(o is double doubleValue)
					{
						if(position!=null&&position.Instrument!=null)
						{
							return Trading.Orders.LotLimits.FormatVolume(position.InstrumentInfo,System.Math.Abs(doubleValue),sessionSettings.IsQuantityInLots,position.ProductCategory);
						}
					}
					return o.ToString();
				}
				case 5:
				{
					if(position!=null&&position.GetStrikePrice()>0)
					{
						return position.GetInstrument().formatPrice(position.GetStrikePrice(),true);
					}
					return "";
				}
				case 6:
				{
					// Net positions show a blank id. Other positions break out to the generic
					// formatting, which returns the id string.
					if(position!=null&&position.IsNetPosition())
					{
						return string.Empty;
					}
					break;
				}
				case 7:
				{
					return o.ToString();
				}
				case 9:
				{
					// The N/A text appears when there is no quote or the average price is NaN.
					if(double.IsNaN((position != null && position.HasQuote ? position.AveragePrice : double.NaN)))
					{
						return naText;
					}
					return position.GetInstrument().formatPrice(position.AveragePrice,true);
				}
				case 10:
				{
					if(position!=null&&position.GetStopLoss()!=null)
					{
						string cPrice=string.Empty;
						// Same order-type split as getValue. A price of zero or below gives empty
						// text, and SLTPTriggerParameters.FormatPrice adds the trigger type to the
						// price text.
						if(position.GetStopLoss().GetOrderType()==10033)
						{
							cPrice=position.GetStopLoss().GetStopPrice()>0 ?  position.GetInstrument().formatPrice(position.GetStopLoss().GetStopPrice(),true) : string.Empty;
						}
						else
						{
							cPrice=position.GetStopLoss().GetOpenPrice()>0 ? position.GetInstrument().formatPrice(position.GetStopLoss().GetOpenPrice(),true) : string.Empty;
						}
						return SLTPTriggerParameters.FormatPrice(cPrice,position.GetStopLoss().TriggerType);
					}
					return string.Empty;
				}
				case 11:
				{
					if(position!=null&&position.GetTakeProfit()!=null&&position.GetTakeProfit().GetOpenPrice()>0)
					{
						return SLTPTriggerParameters.FormatPrice(position.GetInstrument().formatPrice(position.GetTakeProfit().GetOpenPrice(),true),position.GetTakeProfit().TriggerType);
					}
					return "";
				}
				case 12:
				{
					if(position==null || position.HasQuote==false)
					{
						return naText;
					}
					// This text is computed from the base-currency getter with true, not from o,
					// like the texts of columns 13, 14, 15 and 24.
					return FormatAmount((position != null ? position.GetOpenValue(true) : 0));
				}
				case 13:
				{
					if(position!=null)
					{
						double? FRes=position.GetSwaps(true);
						if(FRes!=null)
						{
							return FormatAmount(FRes.Value);
						}
						// A null swap value is shown as the localized "calculating" text.
						return Charting.Localization2.Translate("general.Calculating");
					}
					return "";
				}
				case 14:
				{
					if(position==null)
					{
						return string.Empty;
					}
					double FRes=position.GetPositionValue(true);
					if(double.IsNaN(FRes))
					{
						return naText;
					}
					return FormatAmount(FRes);
				}
				case 15:
				{
					if(position!=null)
					{
						double? FRes=position.GetCommission(true);
						if(FRes==null)
						{
							return Charting.Localization2.Translate("general.Calculating");
						}
						// Commission text is negated like its value, so a charge shows as
						// negative.
						return FormatAmount(-FRes.Value);
					}
					return "";
				}
				case 19:
				{
					if(position!=null&&position.GetStopLoss()!=null&&position.GetStopLoss().GetOpenPrice()>0&&position.GetStopLoss().GetOrderType()==10034)
					{
						return position.GetInstrument().formatPrice(position.GetStopLoss().GetTrailingOffset(),true);
					}
					return "";
				}
				case 22:
				{
					if(position!=null&&position.GetAccount()!=null)
					{
						return position.GetAccount().formatTruncatePrice(position.GetMaintenanceMargin(true));
					}
					return "";
				}
				case 23:
				{
					if(position==null || position.HasQuote==false)
					{
						return naText;
					}
					if(o is double doubleO)
					{
					// The offset is formatted through InstrumentInfo, or as plain double text when
					// it is null. A unit chosen by Utils.OffsetMode follows: points or ticks.
					return (position.InstrumentInfo!=null ? position.InstrumentInfo.formatOffset(Convert.ToDouble(doubleO),false,false) : doubleO.ToString()) + " " + (Utils.OffsetMode==OffsetModeView.Points ? Charting.Localization2.Translate("panel.positions.PL_ticks.points") : Charting.Localization2.Translate("panel.positions.PL_ticks.ticks"));
					}
					return "";
				}
				case 24:
				{
					if(position==null || position.HasQuote==false)
					{
						return naText;
					}
					double? FRes=position.GetNetProfit(true);
					if(FRes!=null)
					{
						return FormatAmount(FRes.Value);
					}
					return Charting.Localization2.Translate("general.Calculating");
				}
				case 27:
				{
					if(position!=null&&position.GetAccount()!=null)
					{
						return position.GetAccount().formatTruncatePrice(position.GetProfitInCurrency(true));
					}
					return "";
				}
				case 28:
				{
					if(position!=null&&position.GetAccount()!=null)
					{
						return position.GetAccount().formatTruncatePrice(position.GetMaintenanceMargin(true));
					}
					return "";
				}
				case 29:
				{
					if(position!=null&&position.GetAccount()!=null)
					{
						double? FCnn=position.GetNetProfit(true);
						if(FCnn!=null)
						{
							// Same surplus formula as getValue case 29, in base currency. A null
							// net profit shows the "calculating" text instead.
							return position.GetAccount().formatTruncatePrice(position.GetProfitInCurrency(true)-position.GetMaintenanceMargin(true)+FCnn.Value);
						}
						return Charting.Localization2.Translate("general.Calculating");
					}
					return "";
				}
				case 30:
				{
					if(position==null)
					{
						return string.Empty;
					}
					double FCommission=position.GetPositionValue(true);
					if(double.IsNaN(FCommission))
					{
						return naText;
					}
					return FormatAmount(FCommission);
				}
				case 32:
				{
					if(position!=null)
					{
						// Formatted by the asset named by the instrument's Exp2 when it exists.
						// Otherwise the text is the N2 number followed by a space and the Exp2
						// code.
						Asset lAsset=global::Charting.UserSession.Current.DCache.FindAssetByName(position.GetInstrument().Exp2);
						if(lAsset!=null)
						{
							return lAsset.formatPrice(Convert.ToDouble(o));
						}
						return string.Format("{0:N2}",o)+" "+position.GetInstrument().Exp2;
					}
					return "";
				}
				case 31:
				case 33:
				{
					if(position==null || position.HasQuote==false)
					{
						return naText;
					}
					Asset lAsset=global::Charting.UserSession.Current.DCache.FindAssetByName(position.GetInstrument().Exp2);
					if(lAsset!=null)
					{
						return lAsset.formatPrice(Convert.ToDouble(o));
					}
					return string.Format("{0:N2}",o)+" "+position.GetInstrument().Exp2;
				}
				case 34:
				{
					// Net positions, and rows without an account, show empty text.
					if(position!=null&&position.GetAccount()!=null&&Position.IsNetPosition()==false)
					{
						return FormatAmount(CalculateStopLossValue());
					}
					return string.Empty;
				}
				case 35:
				{
					if(position==null)
					{
						return naText;
					}
					return position.GetAccount().formatTruncatePrice(position.GetRealizedProfit());
				}
				case 36:
				{
					if(position==null)
					{
						return naText;
					}
					Asset lAsset=global::Charting.UserSession.Current.DCache.FindAssetByName(position.GetInstrument().Exp2);
					if(lAsset!=null)
					{
						return lAsset.formatPrice(Convert.ToDouble(o));
					}
					return string.Format("{0:N2}",o)+" "+position.GetInstrument().Exp2;
				}
				case 37:
				{
					// Each Greek shows "---" for its default value: -1 for delta, 0 for the
					// others. Otherwise it uses 2 to 4 decimal places chosen by GetDecimalPlaces.
					double FValue1=Convert.ToDouble(o);
					if(FValue1==-1)
					{
						return "---";
					}
					return TradeHistory.PriceFormatter.FormatPrice(FValue1,Utils.GetDecimalPlaces(FValue1,2,4));
				}
				case 38:
				{
					double FValue2=Convert.ToDouble(o);
					if(FValue2==0)
					{
						return "---";
					}
					return TradeHistory.PriceFormatter.FormatPrice(FValue2,Utils.GetDecimalPlaces(FValue2,2,4));
				}
				case 39:
				{
					double FValue3=Convert.ToDouble(o);
					if(FValue3==0)
					{
						return "---";
					}
					return TradeHistory.PriceFormatter.FormatPrice(FValue3,Utils.GetDecimalPlaces(FValue3,2,4));
				}
				case 40:
				{
					double FValue4=Convert.ToDouble(o);
					if(FValue4==0)
					{
						return "---";
					}
					return TradeHistory.PriceFormatter.FormatPrice(FValue4,Utils.GetDecimalPlaces(FValue4,2,4));
				}
				case 41:
				{
					double FValue5=Convert.ToDouble(o);
					// The value 1e-05 shows as "---"; any other value is formatted as a percent
					// with three decimals, so 0.25 prints "25.000 %" in the invariant culture.
					if(FValue5==1e-05)
					{
						return "---";
					}
					return FValue5.ToString("P3");
				}
				case 42:
				{
					double FValue6=Convert.ToDouble(o);
					if(FValue6==0)
					{
						return "---";
					}
					return TradeHistory.PriceFormatter.FormatPrice(FValue6,Utils.GetDecimalPlaces(FValue6,2,4));
				}
				case 46:
				{
					return FormatAmount(position?.GetRiskBase(true) ?? 0);
				}
				case 50:
				{
					if(position?.GetStopLoss()?.GetOrderType()==10033)
					{
						return position.GetStopLoss().GetOpenPrice() > 0 ? position.GetInstrument().formatPrice(position.GetStopLoss().GetOpenPrice(),true) : string.Empty;
					}
					return string.Empty;
				}
				case 51:
				case 52:
					return string.Empty;
				case 53:
				{
					if(o is double doubleValue)
					{
						if(doubleValue!=0&&position!=null&&position.Instrument!=null)
						{
							return Trading.Orders.LotLimits.FormatVolume(position.InstrumentInfo,System.Math.Abs(doubleValue),sessionSettings.IsQuantityInLots,position.ProductCategory);
						}
					}
					return string.Empty;
				}
				case 54:
					return position?.GetInstrument()?.AssetName ?? string.Empty;
				case 55:
					// A null leverage from getValue becomes the N/A text.
					return o?.ToString() ?? Charting.Localization2.Translate("general.N_A");
				case 56:
				{
					// The N/A text appears unless account, instrument and accrued interest are all
					// present. The amount is formatted with the account's default asset balance.
					if(position == null || position.GetAccount() == null || position.GetInstrument() == null || position.GetAccruedInterest() == null)
					{
						return Charting.Localization2.Translate("general.N_A");
					}
					return position.GetAccount().assetBalanceDefault.formatTruncatePrice((double)position.GetAccruedInterest());
				}
				case 57:
				return FormatPercent(Convert.ToDouble(o));
			}
			// Generic fallback for cases that break out or are not listed. With an instrument,
			// strings and DateTimes use ToString and numbers use the instrument's price format.
			// Without one, ToString is used, and null gives "".
			if(position != null && position.GetInstrument() != null)
			{
				if(o is string)
				{
					return o.ToString();
				}else if(o is int priceInt)
				{
					return position.GetInstrument().formatPrice(priceInt);
				}else if(o is double priceDouble)
				{
					return position.GetInstrument().formatPrice(priceDouble,true);
				}
				else if(o is DateTime)
				{
					return o.ToString();
				}
			}
			if(o==null)
			{
				return "";
			}
			return o.ToString();
		}

		/// <summary>
		/// NaN gives the N/A text; any other value gets two decimals and " %", so 12.345 becomes
		/// "12.35 %".
		/// </summary>
		private static string FormatPercent(double value)
		{
			if(double.IsNaN(value))
			{
				return naText;
			}
			return $"{value:F2} %";
		}

		/// <summary>
		/// Money equivalent of the distance between the open price and the stop-loss open price,
		/// worked out in decimal by Utils.CalculateStopLossEquivalent. It is 0 without a position
		/// or a stop loss. Any exception is logged and also leaves the result at 0.
		/// </summary>
		private double CalculateStopLossValue()
		{
			decimal FEquivalent;
			FEquivalent=0;
			try
			{
				if(position!=null)
				{
					// Quantity times lot size: 2 with a lot size of 100 gives 200.
					decimal FLotSize=(decimal)(position.GetQuantity()*position.InstrumentInfo.LotSize);
					AssetBalance FBase=position.GetAccount().GetAssetBalanceByName(position.GetAccount().Currency);
					if(position.GetStopLoss()!=null)
					{
						decimal FSLDifference=(decimal)position.GetOpenPrice()-(decimal)position.GetStopLoss().GetOpenPrice();
						FEquivalent = Utils.CalculateStopLossEquivalent(position.GetInstrument(),position.GetAccount(),FBase,position.GetSide(),FLotSize,position.GetOpenPrice(),FSLDifference,position.ProductCategory,position.GetOrderType(),true);
					}
				}
			}
			catch(Exception FEx)
			{
			Utils.LogException(FEx);
			}
			return (double)FEquivalent;
		}

		/// <summary>
		/// Returns null when no position is set. FORTS accounts use the position asset's
		/// formatPrice, or the raw number plus the Exp2 code when there is no asset. Every other
		/// account type uses formatTruncatePrice and needs PositionAsset to be set.
		/// </summary>
		public string FormatAmount(double value)
		{
			if(position==null)
			{
				return null;
			}
			Asset lAsset = position.PositionAsset;
			if(position.GetAccount().AccountType==AccountType.FORTS)
			{
				if(lAsset==null)
				{
					return value + " " + position.GetInstrument().Exp2;
				}
				return lAsset.formatPrice(value);
			}
			return lAsset.formatTruncatePrice(value);
		}

		/// <summary>
		/// A listener already in the list is not added twice, so each one gets one updateItem call
		/// per fireUpdate.
		/// </summary>
		public virtual void addItemListener(IItemListener listener)
		{
			if(itemListeners.Contains(listener)==false)
			{
				itemListeners.Add(listener);
			}
		}

		public virtual void removeItemListener(IItemListener listener)
		{
			if(itemListeners.Contains(listener))
			{
				itemListeners.Remove(listener);
			}
		}

		/// <summary>
		/// Walks the list by index and skips null entries. A null list, before construction
		/// finishes, means there is nothing to notify.
		/// </summary>
		public virtual void fireUpdate()
		{
			if(itemListeners==null)
			{
				return;
			}
			for(int i=0;i<itemListeners.Count;i++)
			{
				itemListeners[i]?.updateItem(this);
			}
		}

		/// <summary>
		/// Returns null for indices past the fixed columns. Otherwise it sets the entry's menu
		/// index from headerKeys, then sets Hidden or Highlighted for particular indices from
		/// session rights, feature toggles and display modes, and returns the entry.
		/// </summary>
		public virtual ColumnParams GetColumnParams(int i)
		{
			if(columns.Length<=i)
			{
				return null;
			}
			ColumnParams item=columns[i];
			item.MenuIndex=GetMenuIndex(item.HeaderKey);
			if(i==17)
			{
				// The route column is hidden unless the session has the positions-admin function
				// or routing is enabled.
				item.Hidden=global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN",null)==false && FeatureToggles.IsRoutingEnabled()==false;
			}
			if(i==19)
			{
				item.Hidden=true;
			}
			if(i==16)
			{
				item.Hidden=global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER")==false;
			}
			if(i==22)
			{
				item.Hidden=true;
			}
			if(i==9)
			{
				item.Highlighted=true;
			}
			if(i==27 || i==28 || i==29)
			{
				item.Hidden=true;
			}
			// The current user and the users-admin right are read on every call, whatever the
			// index, though only column 26 uses them.
			User user=global::Charting.UserSession.Current.DCache.GetUsers().GetCurrentUser();
			bool canViewOthersPosition=global::Charting.UserSession.Current.IsAllowedForUser("FUNCTION_USERSADMIN",user);
			if(i==26)
			{
				item.Hidden=(canViewOthersPosition==false);
			}
			if(i==25)
			{
				item.Hidden=global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN")==false && TradeHistory.TradeAllowance.IsMamUser(global::Charting.UserSession.Current.GetAccountSelection().GetCurrentAccount()?.User)==false;
			}
			// In simplified mode these columns are hidden. Outside it, Hidden is not assigned
			// here.
			if(i==5 || i==20 || i==13 || i==15 || i==24)
			{
				if(Utils.IsSimplifiedMode)
				{
					item.Hidden=true;
				}
			}
			if(i==34)
			{
				item.Hidden=!global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_SLTP");
			}
			if(i==43)
			{
				item.Hidden=!Utils.ShowProductType;
			}
			// The Greek columns 37 to 42 are hidden when there is no pricing model, since their
			// values would then be the defaults.
			if(pricingModel==null&&i>36&&i<43)
			{
				item.Hidden=true;
			}
			if(i==47 || i==49)
			{
				item.Hidden=true;
			}
			if(i==45 || i==58)
			{
				if(Utils.IsSimplifiedMode)
				{
					item.Hidden=true;
				}
			}
			if(i==51 || i==52)
			{
				item.Hidden=true;
			}
			// Stop-loss, take-profit and stop-loss limit price columns follow the
			// PROTECTIVE_ORDERS restriction.
			if(i==10 || i==11 || i==50)
			{
				item.Hidden = global::Charting.UserSession.Current.IsRestricted("PROTECTIVE_ORDERS");
			}
			if(i==59)
			{
				item.Hidden=!global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_BUILDER");
			}
			return item;
		}

		public bool NeedSortMenu
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Menu order follows the position in headerKeys. Keys not listed there get 1000, so they
		/// sort after every listed column.
		/// </summary>
		public int GetMenuIndex(string headerKey)
		{
			if(headerKeys.Contains(headerKey))
			{
				return headerKeys.IndexOf(headerKey);
			}
			return 1000;
		}

		/// <summary>
		/// Shows the position id while a position is set, otherwise the base text.
		/// </summary>
		public override string ToString()
		{
			if(position!=null)
			{
				return position.GetPositionId();
			}
			return base.ToString();
		}

		/// <summary>
		/// Money column totals are formatted by Asset with truncation when Asset is set. The
		/// percent column total is formatted like its cells, and everything else goes to the base
		/// formatting.
		/// </summary>
		public override string FormatTotal(double result,int column)
		{
			switch(column)
			{
				case 12:
				case 13:
				case 14:
				case 15:
				case 24:
				case 30:
				case 34:
				case 35:
				{
					if(Asset!=null)
					{
						return Asset.formatTruncatePrice(result);
					}
					return base.FormatTotal(result,column);
				}
				case 57:
				return FormatPercent(Convert.ToDouble(result));
				default:
				return base.FormatTotal(result,column);
			}
		}

		/// <summary>
		/// The finalizer goes through Dispose(false), which also unhooks the change handler.
		/// </summary>
		~PositionRow()
		{
			Dispose(false);
		}

		/// <summary>
		/// After disposing, finalization is suppressed so the handler removal is not repeated.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The disposed flag makes repeated calls do nothing. The disposing argument does not
		/// change the work done.
		/// </summary>
		public virtual void Dispose(bool disposing)
		{
			if(disposed)
			{
				return;
			}
			if(position!=null)
			{
				position.RemoveChangedHandler(OnPositionChanged);
				position=null;
			}
			disposed=true;
		}

		/// <summary>
		/// True when the default session info is active, or else when the trading cache's session
		/// info is active. The cast requires the trading cache to be a TotalsCalculator and throws
		/// InvalidCastException otherwise.
		/// </summary>
		public static bool HasAdminAccess
		{
			get
			{
				if(global::Charting.UserSession.Current.GetDefaultSessionInfo().IsActive)
				{
					return true;
				}
				return ((TotalsCalculator)global::Charting.UserSession.Current.GetTradingCache()).GetSessionInfo().IsActive;
			}
		}

		/// <summary>
		/// Checks in the same order as HasAdminAccess and returns the first name of whichever info
		/// is active. If neither is active, it returns the cache's base currency.
		/// </summary>
		public static string GetSessionName()
		{
			PriceTypeInfo FDef=global::Charting.UserSession.Current.GetDefaultSessionInfo();
			if(FDef.IsActive)
			{
				return FDef.Names[0];
			}
			FDef=((TotalsCalculator)global::Charting.UserSession.Current.GetTradingCache()).GetSessionInfo();
			if(FDef.IsActive)
			{
				return FDef.Names[0];
			}
			return global::Charting.UserSession.Current.DCache.BaseCurrency;
		}

		/// <summary>
		/// naText is translated once when the type is initialized, so every row shares the text in
		/// the language in effect at that moment.
		/// </summary>
		static PositionRow()
		{
			naText=Charting.Localization2.Translate("general.N_A");
			// Comparing type for each column index, read by GetDataType. The position in this
			// array must match the case numbers in getValue.
			dataTypes=new QuickTableComparingType[]
			{
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.EMPTY_NEGATIVE_DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.INTEGER,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.DOUBLE,
				QuickTableComparingType.STRING,
				QuickTableComparingType.STRING
			};
			// Column parameters in column-index order. ColumnCount, GetColumnParams and getValue
			// all rely on this order, and column 45 is the entry keyed panel.positions.Close.
			columns=new ColumnParams[]
			{
				new ColumnParams("panel.positions.Symbol",70,ColumnAlignment.BEFORE,true,true,true,false,true,0.0,30,ColumnAlignment2.SYMBOL,true),
				new ColumnParams("panel.positions.Account",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Qunatity",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.INTEGER,true),
				new ColumnParams("panel.positions.Basis",70,ColumnAlignment.AFTER,false,true,false,false,false,0.0,30,ColumnAlignment2.NONE,false),
				new ColumnParams("panel.positions.ExpDate",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.strike",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.pos_number",70,ColumnAlignment.BEFORE,false,false,false,false,true,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Operation",70,ColumnAlignment.BEFORE,false,true,true,false,false,0.0,30,ColumnAlignment2.OPERATION,true),
				new ColumnParams("panel.positions.date_time",70,ColumnAlignment.BEFORE_ALIGN_CENTER,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.cur_price",70,ColumnAlignment.AFTER,false,true,false,false,false,0.0,30,ColumnAlignment2.PRICE,false),
				new ColumnParams("panel.positions.SL",70,ColumnAlignment.AFTER,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,false),
				new ColumnParams("panel.positions.TP",70,ColumnAlignment.AFTER,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,false),
				new ColumnParams("panel.positions.profit_usd",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.CURRENCY,true),
				new ColumnParams("panel.positions.swaps",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.exposition_usd",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.commissions",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.CURRENCY,true),
				new ColumnParams("panel.positions.comments",70,ColumnAlignment.BEFORE,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.route",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,int.MaxValue,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.type",70,ColumnAlignment.BEFORE,false,true,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.tr",70,ColumnAlignment.AFTER,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Login",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.SymbolDescription",70,ColumnAlignment.BEFORE,true,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.UsedMargin",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.PL_ticks",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.CURRENCY,false),
				new ColumnParams("panel.positions.Net_PL",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.CURRENCY,true),
				new ColumnParams("panel.positions.GroupId",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.UserGroup",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.InitReq",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.MaintReq",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.MarginSuplus",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.PositionValue",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.profit_usd.InstrumentCurrency",70,ColumnAlignment.AFTER,false,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.commissions.InstrumentCurrency",70,ColumnAlignment.AFTER,false,true,false,false,true,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Net_PL.InstrumentCurrency",70,ColumnAlignment.AFTER,false,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.SL_Value",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.RealizedPnL",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.RealizedPnL.InstrumentCurrency",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Delta",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Gamma",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Vega",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Theta",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.IV",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Rho",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.ProductType",70,ColumnAlignment.BEFORE,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.AvailableForSell",70,ColumnAlignment.AFTER,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Close",70,ColumnAlignment.BEFORE,false,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.CostBase",70,ColumnAlignment.AFTER,true,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.SpreadId",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.ExchangeTrading",70,ColumnAlignment.BEFORE,false,true,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.SpreadName",70,ColumnAlignment.BEFORE,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.SLLimitPrice",70,ColumnAlignment.AFTER,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,false),
				new ColumnParams("panel.positions.Target",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Actual",70,ColumnAlignment.AFTER,true,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.StartOfDayQty",70,ColumnAlignment.AFTER,false,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.AssetName",70,ColumnAlignment.BEFORE,false,true,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Leverage",70,ColumnAlignment.BEFORE_ALIGN_CENTER,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.AccruedInterest",70,ColumnAlignment.AFTER,false,false,true,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.Net_PL_Percent",70,ColumnAlignment.AFTER,false,false,true,false,false,0.0,30,ColumnAlignment2.CURRENCY,false),
				new ColumnParams("panel.positions.CloseByOE",70,ColumnAlignment.BEFORE,false,true,false,false,false,0.0,30,ColumnAlignment2.NONE,true),
				new ColumnParams("panel.positions.StrategyId",70,ColumnAlignment.BEFORE,false,false,false,false,false,0.0,30,ColumnAlignment2.NONE,true)
			};
			// Gives the order of the column menu. GetMenuIndex returns a key's position in this
			// list, and columns whose key is missing get 1000.
			headerKeys=new List<string>
			{
				"panel.positions.Account",
				"panel.positions.UserGroup",
				"panel.positions.Login",
				"panel.positions.route",
				"panel.positions.Symbol",
				"panel.positions.SymbolDescription",
				"panel.positions.type",
				"panel.positions.AssetName",
				"panel.positions.pos_number",
				"panel.positions.GroupId",
				"panel.positions.Operation",
				"panel.positions.Basis",
				"panel.positions.cur_price",
				"panel.positions.Qunatity",
				"panel.positions.StartOfDayQty",
				"panel.positions.date_time",
				"panel.positions.profit_usd",
				"panel.positions.profit_usd.InstrumentCurrency",
				"panel.positions.PL_ticks",
				"panel.positions.Net_PL",
				"panel.positions.Net_PL_Percent",
				"panel.positions.Net_PL.InstrumentCurrency",
				"panel.positions.exposition_usd",
				"panel.positions.PositionValue",
				"panel.positions.commissions",
				"panel.positions.commissions.InstrumentCurrency",
				"panel.positions.swaps",
				"panel.positions.ExpDate",
				"panel.positions.strike",
				"panel.positions.SL",
				"panel.positions.SLLimitPrice",
				"panel.positions.TP",
				"panel.positions.SL_Value",
				"panel.positions.Close",
				"panel.positions.CloseByOE"
			};
		}
	}
}
