using System;
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.util;

namespace TradeApi.Trading
{
	/// <summary>
	///     when changing order price or amount, one has to use CancelReplaceOrder method of OrderManager
	///     canceled order is returned
	///     new replacement order is lastReplacingOrder
	///     also OrderManager.OrderCancelRejected will be fired with integrity check about lastReplacingOrder
	/// </summary>
	public sealed class ReplaceOrderRequest : IDisposable
	{
		/// <summary>
		/// Price and quantity come from the order. FillByOrder copies the remaining fields, so the
		/// request starts as an unchanged copy.
		/// </summary>
		public ReplaceOrderRequest(Order order)
		{
			Order = order;

			Price = order.Price;
			Quantity = order.Quantity;

			FillByOrder();
		}

		public ReplaceOrderRequest(Order order, double price)
		{
			Order = order;

			Price = price;
			Quantity = order.Quantity;

			FillByOrder();
		}

		private void FillByOrder()
		{
			StopLossPrice = Order.StopLossPrice;
			StopLossLimitPrice = Order.StopLossLimitPrice;
			SLTPPriceType = Order.SLTPPriceType;

			// A zero stop price on the order is treated as absent, and StopPrice stays null.
			if (Order.StopPrice != 0.0)
				StopPrice = Order.StopPrice;

			TakeProfitPrice = Order.TakeProfitPrice;
			TIF = Order.TIF;
			// This must run after StopLossPrice is set. If the order carries a valid trailing
			// offset, it clears the copied stop loss and stop loss limit, so the trailing stop
			// wins.
			TrailingStopOffset = Order.TrailingStopOffset;
			BoundTo = Order.BoundTo;
			Comment = Order.Comment;

			// MIN_DATE_TIME means no expiration, so ExpirationTime stays null.
			if (Order.ExpirationTimeUtc != Utils.MinDate)
				ExpirationTime = Order.ExpirationTimeUtc;
		}

		public ReplaceOrderRequest(Order order, double price, double amount)
		{
			Order = order;

			Price = price;
			Quantity = amount;

			FillByOrder();
		}

		public Order Order { get; private set; }
		public double? Quantity { get; set; }
		public TimeInForce? TIF { get; set; }
		public double? Price { get; set; }
		public double? StopPrice { get; set; }
		public SLTPPriceType? SLTPPriceType { get; set; }

		private double? _stopLossPrice;

		/// <summary>
		///     StopLoss will be attached to order. StopLoss is price from which min/max an order is changed as market moving.
		///     When order's price is reached by market - the order becomes stop order. It stops in described above way.
		///     TrailingStop is another idea. StopLoss will be set as StopLossPrice - if stop loss is reached by market order is
		///     stopped.
		///     So, set TrailingStop or StopLoss.
		/// </summary>
		public double? StopLossPrice
		{
			get => _stopLossPrice;
			set
			{
				// Stop loss and trailing offset are kept mutually exclusive. Only a valid value
				// clears the other one; a null or invalid value leaves the other untouched.
				_stopLossPrice = ProcessPrice(value);
				//remove conflict parameter
				if (_stopLossPrice.HasValue)
					TrailingStopOffset = null;
			}
		}

		/// <summary>
		///     Stop Loss Limit Price
		/// </summary>
		public double? StopLossLimitPrice { get; set; }

		private double? _trailingStopOffset;

		/// <summary>
		///     TrailingStop is another idea. StopLoss will be set as StopLossPrice - if stop loss is reached by market order is
		///     stopped.
		///     So, set TrailingStop or StopLoss.
		/// </summary>
		public double? TrailingStopOffset
		{
			get => _trailingStopOffset;
			set
			{
				_trailingStopOffset = ProcessPrice(value);
				//remove conflict parameter
				if (_trailingStopOffset.HasValue)
				{
					StopLossPrice = null;
					StopLossLimitPrice = null;
				}
			}
		}

		private double? takeProfitPrice;

		/// <summary>
		///     Take Profit Price
		/// </summary>
		public double? TakeProfitPrice
		{
			get => takeProfitPrice;
			set => takeProfitPrice = ProcessPrice(value);
		}

		public DateTime? ExpirationTime { get; set; }

		/// <summary>
		/// CQG order comment
		/// </summary>
		public string Comment { get; set; }

		public Order BoundTo { get; set; }

		~ReplaceOrderRequest()
		{
			((IDisposable) this).Dispose();
		}

		void IDisposable.Dispose()
		{
			BoundTo = null;
			Order = null;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static double? ProcessPrice(double? price)
		{
			// Null, NaN, zero and negative prices all become null, meaning "not set".
			return price == null || double.IsNaN(price.Value) || price <= 0 ? null : price;
		}
	}
}
