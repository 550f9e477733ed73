/*
 * Declares DataMode, five positional values with spread-measure aliases, and, in a second
 * namespace, three order enums: the confirmation dialog's rows, the execution types and the order
 * statuses.
 */
using System.ComponentModel;
using System;
using System.Reflection;
namespace OrderTypes
{
	/// <summary>
	/// Mode4 has no alias, while Points and SPREAD_MES_TICKS share 1 and Percent and Last share 2,
	/// so a switch can carry only one name per value.
	/// </summary>
	public enum DataMode
	{
		Mode0,
		Mode1,
		Mode2,
		Mode3,
		Mode4,
		// The measures of a spread (SpreadPlan.getSpreadCoef, SpreadItem, the manual order's
		// basis points): price, ticks (points), percent of the last price, percent of the mid.
		Price = Mode0,
		Points = Mode1,
		SPREAD_MES_TICKS = Mode1,
		Percent = Mode2,
		Last = Mode2,
		PercentOfMid = Mode3
	}
}
namespace LorbeVik.Cache.Orders
{
	/// <summary>
	/// Each row's Description holds a text key; Tif and SecondOrderTif share one key, as Price and
	/// SecondOrderPrice do, and Warnings has none.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum OrderConfirmationParameter
	{
		[Description("AdditionalProperty.orderId")]
		OrderId,
		[Description("AdditionalProperty.posId")]
		PositionId,
		[Description("panel.orders.GroupId")]
		GroupId,
		[Description("AdditionalProperty.action")]
		Operation,
		[Description("AdditionalProperty.ordertype")]
		OrderType,
		[Description("AdditionalProperty.TIF")]
		Tif,
		[Description("AdditionalProperty.productType")]
		ProductType,
		[Description("AdditionalProperty.amount")]
		Amount,
		[Description("AdditionalProperty.Price")]
		Price,
		[Description("AdditionalProperty.Offset")]
		Offset,
		[Description("AdditionalProperty.stopprice")]
		StopPrice,
		[Description("AdditionalProperty.Limit price")]
		LimitPrice,
		[Description("AdditionalProperty.Type")]
		SecondOrderType,
		[Description("AdditionalProperty.TIF")]
		SecondOrderTif,
		[Description("AdditionalProperty.Operation")]
		SecondOrderOperation,
		[Description("AdditionalProperty.Price")]
		SecondOrderPrice,
		[Description("panel.orders.SL_Price")]
		SLPrice,
		[Description("panel.orders.SLL_Price")]
		SLLPrice,
		[Description("panel.orders.SL_Offset")]
		SLOffset,
		[Description("AdditionalProperty.TrailingStop")]
		SLTrailing,
		[Description("panel.orders.SLL_Offset")]
		SLLOffset,
		[Description("panel.newOrderEntry.SLTrigger")]
		SLTriggerPrice,
		[Description("panel.orders.TP_Price")]
		TPPrice,
		[Description("panel.orders.TP_Offset")]
		TPOffset,
		[Description("panel.newOrderEntry.TPTrigger")]
		TPTriggerPrice,
		[Description("AdditionalProperty.Instrument")]
		Instrument,
		[Description("AdditionalProperty.InstrumentType")]
		InstrumentType,
		[Description("AdditionalProperty.Route")]
		Route,
		[Description("AdditionalProperty.ExchangeTrading")]
		TradingExchnage,
		[Description("AdditionalProperty.Account")]
		Account,
		[Description("controls.SpreadControl.SpreadValue")]
		SpreadValue,
		[Description("screen.modifyOrder.MAMgroup")]
		MAMGroup,
		// The confirmation's warnings: the dialog appends them to its warnings line instead of a row.
		Warnings
	}
	/// <summary>
	/// Values jump by tens, and implicit ones count on from the last explicit value, so ACCEPTED is
	/// 11, FILLED is 31, and REFUSED, RESTATED and ACTIVATED are 41 to 43.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum OrderExecutionType
	{
		UNKNOWN,
		PENDING_NEW,
		PENDING_EXECUTION,
		PENDING_CANCEL,
		PENDING_REPLACE,
		PENDING_REPLACE_NOT_ACTIVE,
		NEW = 10,
		ACCEPTED,
		REPLACED = 20,
		PART_FILLED = 30,
		FILLED,
		CANCELED = 40,
		REFUSED,
		RESTATED,
		ACTIVATED,
		REMOVED = 80
	}
	/// <summary>
	/// Each status shares its number with the execution type of like name (0 to 5, 10, 11, 20, 30,
	/// 31, 40, 41, 80); 50, 60 and 70 exist only here.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum OrderStatus
	{
		STATUS_UNKNOWN,
		[Obsolete]
		STATUS_REPLACED = 20,
		/// <summary>
		/// Explicit values resume at 1 here, so the members after STATUS_REPLACED don't follow on
		/// from 20.
		/// </summary>
		STATUS_PENDING_NEW = 1,
		STATUS_PENDING_EXECUTION = 2,
		STATUS_PENDING_CANCEL = 3,
		STATUS_PENDING_REPLACE = 4,
		STATUS_PENDING_REPLACE_NOT_ACTIVE = 5,
		STATUS_NEW = 10,
		STATUS_ACCEPTED = 11,
		STATUS_PARTIALLY_FILLED = 30,
		STATUS_FILLED = 31,
		STATUS_CANCELED = 40,
		STATUS_REFUSED = 41,
		STATUS_WAITING_MARKET = 50,
		STATUS_OFF_MARKET = 60,
		STATUS_UNPLACED = 70,
		STATUS_REMOVED = 80
	}
}
