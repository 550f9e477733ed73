/*
 * Holds the parameters of a new order and checks them before it is sent. The constructor fills the
 * core fields and picks a default time in force from the route rules in the application's data
 * cache. CheckParameters, called with a script, then validates quantity, prices, time in force and
 * stop loss/take profit permissions; at the first failure it sets an error code on the script's
 * data feed and returns false. On success it may overwrite Quantity with the lot-validated amount.
 * Stop loss, take profit and trailing offset treat NaN as unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Runtime.Script;
using Utils = com.TalnoNor.Trading.util.Utils;
using ProductType = com.TalnoNor.Trading.cache.ProductType;
using TradeUtils = Indicators.OrderExecutor;
using TimeInForceDescriptor = Charting.ActiveTradeManager;
using OrderTypeDescriptor = Charting.ActiveTradeManager;

namespace TradeApi.Trading
{
	public sealed class OrderRequest : IDisposable
	{
		public OrderRequest(OrderType orderType, Instruments.Instrument instrument, Account account, OrderSide side,
			double quantity, double? price = null, double? stopPrice = null)
		{
			Type = orderType;
			Instrument = instrument;
			Side = side;

			Quantity = quantity;

			Account = account;

			// A null price leaves Price at 0, which CheckParameters later rejects for every order
			// type except Stop and Market.
			if (price != null)
				Price = price.Value;

			if (stopPrice != null)
				StopPrice = stopPrice.Value;

			// Passing the order type limits the default lookup to that one type on the
			// instrument's route.
			TIF = GetDefaultTiff(instrument, orderType);
		}

		public Account Account { get; set; }
		public string Name { get; set; }

		public double Quantity { get; set; }
		public DateTime ExpirationTimeUtc { get; set; }
		public string Comment { get; set; }

		public double Price { get; set; }
		public double StopPrice { get; set; }

		public Instruments.Instrument Instrument { get; set; }

		public Order BoundTo { get; set; }

		public OrderSide Side { get; set; }

		/* SLTP params start */
		private double stopLossPrice = double.NaN;

		/// <summary>
		/// Any non-positive value assigned here is stored as NaN, meaning no stop loss.
		/// </summary>
		public double StopLossPrice
		{
			get => stopLossPrice;
			set => stopLossPrice = ProcessPrice(value);
		}

		/// <summary>
		///     Stop Loss Limit Price
		/// </summary>
		public double StopLossLimitPrice { get; set; } = double.NaN;

		private double takeProfitPrice = double.NaN;

		/// <summary>
		///     Take Profit Price
		/// </summary>
		public double TakeProfitPrice
		{
			get => takeProfitPrice;
			set => takeProfitPrice = ProcessPrice(value);
		}

		public SLTPPriceType SLTPPriceType { get; set; }
		/* SLTP params end */

		public TimeInForce TIF { get; set; }

		private double trailingStopOffset = double.NaN;

		public double TrailingStopOffset
		{
			get => trailingStopOffset;
			set => trailingStopOffset = ProcessPrice(value);
		}

		public OrderType Type { get; set; }

		public ProductType ProductType { get; set; }

		/// <summary>
		/// Returns true without any checks when there is no script or no data feed to report errors
		/// to. Otherwise the checks run in a fixed order, and the first failure both sets the last
		/// error and returns false.
		/// </summary>
		internal bool CheckParameters(CSharpScript script)
		{
			if (script == null)
				return true;

			var errorHandler = script.ScriptCache.DataFeed;
			if (errorHandler == null)
				return true;

			if (Quantity <= 0)
			{
				errorHandler.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_AMOUNT);
				return false;
			}

			// OrderType.Limit - limit price
			// OrderType.Stop - stop price
			// OrderType.Market - market price
			if (Price < 0 || StopPrice < 0)
			{
				errorHandler.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_AMOUNT);
				return false;
			}

			// Convert quantity to be multiple of instrument ALot
			var internalInstrument = Instrument != null ? Instrument.InternalInstrument : null;
			var account = script.ScriptCache.GetAccount();
			// t is passed by ref to ValidateLotAmount and copied into Quantity only if validation
			// succeeds. Without an account the value passes through unchanged.
			double t = (double)(decimal)Quantity;
			bool convert = true;
			if (account != null)
				convert = TradeUtils.ValidateLotAmount(internalInstrument, account, ref t,
					ProductType);
			if (!convert)
			{
				errorHandler.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_AMOUNT);
				return false;
			}

			Quantity = t;
			// Example: a Limit order built without a price keeps Price 0 and fails here, a Market
			// order with Price 0 passes, and a Stop order needs a non-zero StopPrice.
			if ((Price == 0 && Type != OrderType.Stop && Type != OrderType.Market) ||
			    (StopPrice == 0 && Type == OrderType.Stop))
			{
				errorHandler.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_PRICE);
				return false;
			}

			if (internalInstrument != null && account != null)
			{
				var route = account.DataCache.RouteCache.FindRouteByName(internalInstrument.RouteName);

				// If the route name is not found, the TIF check is skipped instead of failing.
				if (route != null && !route.IsAllowableTif((int) TIF, (int) Type))
				{
					errorHandler.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_TIFF);
					return false;
				}
			}

			// Stop loss and take profit are checked only when an account is known. In the interactive (normal) mode the
			// account's function permission decides. Outside it only multi-asset accounts are
			// refused.
			if (!double.IsNaN(StopLossPrice) || !double.IsNaN(TakeProfitPrice))
				if (account != null)
				{
					if (errorHandler.RuntimeMode == ProjectModel.WatchKind.Normal)
					{
						if (!account.DataCache.Rules.IsAllowed("FUNCTION_SLTP", account))
						{
							errorHandler.SetLastError(ErrorCodes.COMMON_ERROR_NOT_ENOUGH_RIGHTS);
							return false;
						}
					}
					else if (account.AccountType == AccountType.MultiAsset)
					{
						errorHandler.SetLastError(ErrorCodes.COMMON_ERROR_NOT_ENOUGH_RIGHTS);
						return false;
					}
				}

			return true;
		}

		#region Defaulters

		/// <summary>
		/// Collects every TIF that the routes allow for the given order types, or for all exchange
		/// order kinds when none is given, then prefers GTC, Day, GTD and IOC in that order. A
		/// route that cannot be found allows every code. An empty set or any exception yields GTC.
		/// </summary>
		private static TimeInForce GetDefaultTiff(Instruments.Instrument instrument, OrderType? orderType = null)
		{
			try
			{
				var tiffs = new HashSet<TimeInForce>();
				var dataCache = TradeHistory.TradeApplication.Instance.TradeManager.DCache;
				var orderTypes = orderType.HasValue ? new[] {(int) orderType.Value} : OrderTypeDescriptor.ExchangeOrderKinds;

				string[] routes;
				if (instrument != null)
					routes = new[] {instrument.InternalInstrument.RouteName};
				else
					routes = dataCache.RouteCache.RouteNames;

				foreach (string routeName in routes)
				{
					var route = dataCache.RouteCache.FindRouteByName(routeName);
					foreach (int aOrderType in orderTypes)
						if (route == null || route.IsAllowableOrderType(aOrderType))
							for (int i = 0; i < TimeInForceDescriptor.TifCodes.Length; i++)
							{
								int tif = TimeInForceDescriptor.TifCodes[i];
								if (route == null || route.IsAllowableTif(tif, aOrderType))
									tiffs.Add((TimeInForce) tif);
							}
				}

				if (tiffs.Contains(TimeInForce.GTC))
					return TimeInForce.GTC;
				if (tiffs.Contains(TimeInForce.Day))
					return TimeInForce.Day;
				if (tiffs.Contains(TimeInForce.GTD))
					return TimeInForce.GTD;
				if (tiffs.Contains(TimeInForce.IOC))
					return TimeInForce.IOC;
				// HashSet order is unspecified, so which remaining TIF is returned here is not
				// fixed.
				if (tiffs.Count > 0)
					return tiffs.First();
				return TimeInForce.GTC;
			}
			catch (Exception)
			{
			}

			return TimeInForce.GTC;
		}
		#endregion

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static double ProcessPrice(double price)
		{
			// Example: -5 and 0 both become NaN, while 1.25 is kept.
			return double.IsNaN(price) || price <= 0 ? double.NaN : price;
		}

		~OrderRequest()
		{
			((IDisposable) this).Dispose();
		}

		/// <summary>
		/// Drops the references to the account, bound order and instrument; the finalizer calls
		/// this as well.
		/// </summary>
		void IDisposable.Dispose()
		{
			Account = null;
			BoundTo = null;
			Instrument = null;
		}
	}
}
