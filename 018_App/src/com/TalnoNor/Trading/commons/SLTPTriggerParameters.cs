using System;
using com.TalnoNor.Trading.cache;
using System.Xml.Serialization;
using OrderTypes;
using TradeHistory;

using Core.Enums;

namespace com.TalnoNor.Trading.commons
{
	/// <summary>
	/// Class for storage SLTP trigger parameters for new position.
	/// </summary>
	[Serializable]
	public class SLTPTriggerParameters
	{

		/// <summary>
		/// Trading defaults trigger for TP and SL
		/// </summary>
		public static readonly SLTPTriggerParameters TradingDefaultsTriggers = new SLTPTriggerParameters();

		/// <summary>
		/// Buy TP trigger price
		/// </summary>
		public TriggerPrice BuyTPTriggerNew { get; set; } = TriggerPrice.Ask;

		/// <summary>
		/// Sell TP trigger price
		/// </summary>
		public TriggerPrice SellTPTriggerNew { get; set; } = TriggerPrice.Bid;

		/// <summary>
		/// Buy SL trigger price
		/// </summary>
		public TriggerPrice BuySLTriggerNew { get; set; } = TriggerPrice.Ask;

		/// <summary>
		/// Sell SL trigger price
		/// </summary>
		public TriggerPrice SellSLTriggerNew { get; set; } = TriggerPrice.Bid;

		/// <summary>
		/// <see langword="true"/> if TP and SL trigger parameters allowed for user, <see langword="false"/> otherwise
		/// </summary>
		public static bool IsAllowedForUser { get => TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_USER_ALLOW_CUSTOM_SLTP_TRIGGER_PRICE"); }

		/// <summary>
		/// Is SLTP trigger parameters visible in OE
		/// </summary>
		public static bool IsVisibleInOE { get; set; } = false;

		/// <summary>
		/// <see langword="true"/> once the saved triggers are keyed by the side of the protective order
		/// (see GetDefaultTriggerPrice); settings saved before that are migrated once
		/// </summary>
		public static bool SLTPMappingMigrated { get; set; } = false;

		/// <summary>
		/// Default empty constructor
		/// </summary>
		public SLTPTriggerParameters()
		{

		}

		/// <summary>
		/// Moves triggers saved under the old mapping, keyed by the position's side, to the sides of the
		/// orders that close those positions: a buy position is closed by a sell order, so the buy and sell
		/// triggers change places
		/// </summary>
		public void Migrate()
		{
			var buyTP = BuyTPTriggerNew;
			var buySL = BuySLTriggerNew;
			BuyTPTriggerNew = SellTPTriggerNew;
			BuySLTriggerNew = SellSLTriggerNew;
			SellTPTriggerNew = buyTP;
			SellSLTriggerNew = buySL;
		}

		/// <summary>
		/// Make string representation of price with SLTP trigger price
		/// </summary>
		/// <param name="price">Base price</param>
		/// <param name="triggerPrice">Trigger price</param>
		/// <returns>String representation of price with SLTP trigger price</returns>
		public static string FormatPrice(string price, TriggerPrice? triggerPrice)
		{
			// A null trigger or an empty price returns the price unchanged, so no trigger suffix
			// is ever added to an empty string.
			if (triggerPrice == null)
				return price;
			if (string.IsNullOrEmpty(price))
				return price;
			var strTriggerPrice = Charting.Localization2.Translate(EnumDescriptionExtensions.GetDescription<TriggerPrice>(triggerPrice.Value));
			return price + " " + strTriggerPrice;
		}

		/// <summary>
		/// Get defailt trigger price for SL or TP
		/// </summary>
		/// <param name="baseOrderPosition">Base order position</param>
		/// <param name="isSL"><see langword="true"/> for SL trigger price, <see langword="false"/> for TP trigger price</param>
		/// <returns>TriggerPrice Default SL/TP trigger price for instrument</returns>
		public static TriggerPrice? GetDefaultTriggerPrice(PositionBase baseOrderPosition, bool isSL)
		{
			// Returns null when there is no position, or when custom trigger prices are not
			// allowed for either the user or the instrument.
			if (baseOrderPosition == null)
				return null;
			if (!IsAllowedForUser || !baseOrderPosition.Instrument.IsAllowCustomSLTPTriggerPrice)
				return null;
			// A trigger price already set on the order or position wins over the defaults. This
			// applies only to the side being asked for, SL or TP.
			if (baseOrderPosition is ProtectiveOrder tp)
			{
				if (isSL && tp.slTriggerPrice != null)
					return tp.slTriggerPrice;
				if (!isSL && tp.tpTriggerPrice != null)
					return tp.tpTriggerPrice;
			}
			else if (baseOrderPosition is Position2 td)
			{
				if (isSL && td.StopLossOrder != null)
					return td.StopLossOrder.slTpTriggerPrice;
				if (!isSL && td.TakeProfitOrder != null)
					return td.TakeProfitOrder.slTpTriggerPrice;
			}
			// When no per-instrument setting exists, the built-in defaults are used. These are Ask
			// for buy triggers and Bid for sell triggers.
			var sltp = baseOrderPosition.Instrument.getInstrumentTypeSettings()?.SLTPTriggerParameters ?? TradingDefaultsTriggers;
			// The protective order closes the position, so an operation of 10000 takes the Sell
			// triggers and any other operation takes the Buy triggers.
			if (baseOrderPosition.Operation == 10000)
				return isSL ? sltp.SellSLTriggerNew : sltp.SellTPTriggerNew;
			return isSL ? sltp.BuySLTriggerNew : sltp.BuyTPTriggerNew;
		}

	}
}
