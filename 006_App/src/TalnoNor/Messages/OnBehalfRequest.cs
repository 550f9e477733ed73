using FieldModel;

namespace TalnoNor.Messages
{
	// message id = 73
	internal class OnBehalfRequest : TradeMessageBase
	{
		/// <summary>
		/// Code 73: the new order. It carries the order in the fields the server echoes back in its
		/// open-order report (27), which OpenOrderDecoder reads; types, sides and validities go
		/// through the same byte converters as there, so a round trip keeps them.
		/// </summary>
		public OnBehalfRequest() : this(new FieldSet())
		{
		}

		public OnBehalfRequest(FieldSet fieldSet) : base(fieldSet)
		{
			Code = 73;
		}

		public int GetOnBehalfId()
		{
			return (int)GetField(fieldIds.OnBehalfUserId);
		}

		public void SetOnBehalfId(int onBehalfId)
		{
			SetField(fieldIds.OnBehalfUserId, onBehalfId);
		}

		public string GetClientOrderId()
		{
			return Fields.GetStringOrNull(fieldIds.ClientOrderId);
		}

		public void SetClientOrderId(string clientOrderId)
		{
			SetField(fieldIds.ClientOrderId, clientOrderId);
		}

		public int GetAccountId()
		{
			return Fields.GetInt(fieldIds.AccountId);
		}

		public void SetAccountId(int id)
		{
			SetField(fieldIds.AccountId, id);
		}

		public int GetInstrumentId()
		{
			return Fields.GetInt(fieldIds.InstrumentId);
		}

		public void SetInstrumentId(int id)
		{
			SetField(fieldIds.InstrumentId, id);
		}

		public string GetTradableId()
		{
			return Fields.GetLong(fieldIds.TradableInstrumentId).ToString();
		}

		/// <summary>
		/// Sent as its absolute value, as the subscription does, so "-123" goes out as 123.
		/// </summary>
		public void SetTradableId(string tradableId)
		{
			SetField(fieldIds.TradableInstrumentId, System.Math.Abs(System.Convert.ToInt64(tradableId)));
		}

		public int GetRouteId()
		{
			return Fields.GetInt(fieldIds.RouteId);
		}

		public void SetRouteId(int routeId)
		{
			SetField(fieldIds.RouteId, routeId);
		}

		public int GetSide()
		{
			return OrderEntryMessage.ToSideCode(Fields.GetByte(fieldIds.OperationType));
		}

		public void SetSide(int side)
		{
			SetField(fieldIds.OperationType, OrderEntryMessage.ToSideByte(side));
		}

		public int GetOrderType()
		{
			return OrderEntryMessage.ToOrderTypeCode(Fields.GetByte(fieldIds.OrderType));
		}

		public void SetOrderType(int type)
		{
			SetField(fieldIds.OrderType, OrderEntryMessage.ToOrderTypeByte(type));
		}

		public double GetAmount()
		{
			return Fields.GetDouble(fieldIds.Amount);
		}

		public void SetAmount(double amount)
		{
			SetField(fieldIds.Amount, amount);
		}

		/// <summary>
		/// The limit price; a stop order carries its trigger in StopPrice.
		/// </summary>
		public double GetPrice()
		{
			return Fields.GetDouble(fieldIds.Price);
		}

		public void SetPrice(double price)
		{
			SetField(fieldIds.Price, price);
		}

		public double GetStopPrice()
		{
			return Fields.GetDouble(fieldIds.StopPrice);
		}

		public void SetStopPrice(double price)
		{
			SetField(fieldIds.StopPrice, price);
		}

		public int GetValidity()
		{
			return OrderEntryMessage.ToValidityCode(Fields.GetByte(fieldIds.Validity));
		}

		public void SetValidity(int validity)
		{
			SetField(fieldIds.Validity, OrderEntryMessage.ToValidityByte(validity));
		}

		public void SetExpireTime(System.DateTime time)
		{
			SetField(fieldIds.ExpireAt, time);
		}

		public string GetComment()
		{
			return Fields.GetString(fieldIds.Comment);
		}

		public void SetComment(string comment)
		{
			SetField(fieldIds.Comment, comment);
		}

		public void SetStopLossPrice(double price)
		{
			SetField(fieldIds.SlPrice, price);
		}

		public void SetTakeProfitPrice(double price)
		{
			SetField(fieldIds.TpPrice, price);
		}

		public void SetTrailingOffset(double offset)
		{
			SetField(fieldIds.TrOffset, offset);
		}

		/// <summary>
		/// The order this one is bound to (OCO and SL/TP legs).
		/// </summary>
		public void SetBoundToOrderId(long orderId)
		{
			SetField(fieldIds.BoundToOrderId, orderId);
		}

		public void SetProductType(byte productType)
		{
			SetField(fieldIds.ProductType, productType);
		}

		public void SetByStrategy(bool isByStrategy)
		{
			SetField(fieldIds.IsAutotradeOrder, isByStrategy);
		}

		public void SetPanelId(byte panelId)
		{
			SetField(fieldIds.ClientPanelId, panelId);
		}
	}
}
