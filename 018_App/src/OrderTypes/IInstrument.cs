/*
 * Declares the full contract of a trading instrument: names and descriptions, price and offset
 * formatting, tick and point-size arithmetic, expiry, strike and bond data, routes, quotes and
 * listener subscriptions. It also extends the quote-listener and listener-base interfaces, the
 * data-cache holder and IDisposable, so an instrument takes quotes itself and can be disposed.
 * UpdateByMessage applies an InstrumentMessage and CreateInstrumentMessage builds one, while the
 * Update, NewQuote and ExchangeSessionNameUpdated events let callers follow changes.
 */
using System;

using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.utils;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading;

namespace OrderTypes
{
	public interface IInstrument : App.Alerts.IQuoteListener, App.Alerts.IListenerBase, global::OrderTypes.IDataCacheHolder, IDisposable
	{
		com.TalnoNor.Trading.message.InstrumentMessage CreateInstrumentMessage();

		string Exp1
		{
			get;
		}
		string Exp2
		{
			get;
		}

		string AssetName { get; }

		/// <summary>
		/// The three overloads differ by argument type; only the double overload takes a flag, and
		/// it defaults to using the variable tick size.
		/// </summary>
		string formatPrice(int price);
		string formatPrice(long price);
		string formatPrice(double price, bool useVariableTickSize = true);
		string formatPricePrecision(double price);

		/// <summary>
		/// The tick count comes as a decimal or a double with the same two flags, both off by
		/// default.
		/// </summary>
		string formatOffset(decimal ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false);
		string formatOffset(double ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false);

		string FullName { get; }
		string ShortName { get; set; }

		string DisplayName { get; }

		string Description { get; set; }


		string SeriesDescription { get; set; }

		int getInstrumentSuperGroupId();

		com.TalnoNor.Trading.cache.InstrumentType getInstrumentType();

		int getInstrumentGroupId();
		string getInstrumentGroupName();
		com.TalnoNor.Trading.cache.InstrumentTypeSettings getInstrumentTypeSttings();

		/// <summary>
		/// Precision is read and written through a pair of methods rather than a property.
		/// </summary>
		int getPrecision();
		void setPrecision(int precision);

		int HistoryType { get; }

		int DefaultChartHistoryType { get; }

		bool isForexSymbol();
		bool isFutureOrOption();
		bool isFutureSymbol();
		bool isOptionSymbol();

		global::com.TalnoNor.Trading.cache.TradingMode TradingMode { get; set; }

		global::com.TalnoNor.Trading.cache.TradingPositionType TradingPositionType { get; set; }

		Quote1Message LastQuote { get; }

		/// <summary>
		/// The last quote can be read plainly through LastQuote, by a QuoteValid value, or by an
		/// int order type, with GetLastValidQuote as the order-type variant that asks for a valid
		/// quote.
		/// </summary>
		Quote1Message GetLastQuote(global::com.TalnoNor.Trading.cache.QuoteValid valid);

		Quote1Message GetLastValidQuote(int orderType);

		Quote1Message GetLastQuote(int orderType);

		global::com.TalnoNor.Trading.cache.Level1Calculator Level1 { get; }


		global::OrderTypes.InstrumentDayInfo InstrumentDayInfo { get; }

		global::OrderTypes.QuoteAdapter DataSourceCalculator { get; }

		string locked { get; set; }

		int LotSize { get; }

		decimal LotStep { get; set; }

		/// <summary>
		/// Each Option method here and below (MinDeltaOption, PointSizeOption, PipsSizeOption,
		/// FuturesTickCoastOption) takes a price beside its plain property, so the value can vary
		/// with the price.
		/// </summary>
		double MinDelta { get; }

		double MinDeltaOption(double price);

		string SourceName { get; set; }

		string SourceDescription { get; set; }

		string InstrumentId { get; }

		int RouteId { get; }

		int QuoteRouteId { get; set; }

		string TradableId { get; }
		double PointSize { get; }
		double PointSizeOption(double price);

		double RoundFloatPrice(double price);
		double roundPrice(double price);

		/// <summary>
		/// Two read-only lists of int route ids, beside the single RouteId and the settable
		/// QuoteRouteId above.
		/// </summary>
		System.Collections.Generic.List<int> RoutesSupported { get; }

		List<int> TradableRoutes { get; }

		double SwapBuy { get; set; }

		double SwapSell { get; set; }

		global::Trading.PriceLimits.LimitPriceCalculator Limits { get; }

		/// <summary>
		/// MinimalLot is a nullable decimal and MaximalLot a nullable int, so either bound can be
		/// absent.
		/// </summary>
		decimal? MinimalLot { get; set; }

		int? MaximalLot { get; set; }

		int GroupId { get; set; }

		event EventHandler Update;

		/// <summary>
		/// Takes an InstrumentMessage, the same type that CreateInstrumentMessage returns.
		/// </summary>
		void UpdateByMessage(InstrumentMessage mess);

		com.TalnoNor.Trading.cash.FieldType FieldType { get; }

		global::com.TalnoNor.Trading.message.Quote1Message FirstQuote { get; }

		string RouteName { get; set; }

		bool InstrumentDayBarMessageUpdateMode { get; set; }

		PositionPriceCalculator PositionsTotalInfo { get; }

		int DerivativeExpirationTemplate { get; set; }

		string TradingExchange { get; set; }
		string MarketDataExchange { get; set; }

		int CountryId { get; set; }

		#region -- ExpDate fields --
		/// <summary>
		/// Eight settable DateTime values, with the int DeliveryStatus among them.
		/// </summary>
		DateTime ExpDate { get; set; }
		DateTime ExpDateReal { get; set; }
		int DeliveryStatus { get; set; }
		DateTime ContractMonthDate { get; set; }
		DateTime LastTradeDate { get; set; }
		DateTime SettlementDate { get; set; }
		DateTime NoticeDate { get; set; }
		DateTime FirstTradeDate { get; set; }
		DateTime AutoCloseDate { get; set; }
		#endregion   -- ExpDate fields --

		#region -- Strike Price fields --
		/// <summary>
		/// Страйк опциона
		/// </summary>
		double StrikePrice { get; set; }
		/// <summary>
		/// Тип опциона (колл или пут)
		/// </summary>
		int PutCall { get; set; }
		#endregion   -- Strike Price fields --


		string formatPriceAnyCultural(double f);

		event Action NewQuote;

		decimal PipsSize { get; }

		decimal PipsSizeOption(double price);
		
		decimal RoundPriceToNearestPointSize(double price);

		decimal MinimumPointSize { get; }

		/// <summary>
		/// ignoreFrationalTicks defaults to false, as the flag of the three calculations below
		/// does.
		/// </summary>
		decimal MinimumPipsSize(bool ignoreFrationalTicks = false);

		/// <summary>
		/// CalculatePrice and CalculateOffset take a basis price and a tick count; CaclulateTicks
		/// takes the basis price and an absolute offset instead; all three return decimal.
		/// </summary>
		decimal CalculatePrice(double basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false);

		decimal CalculateOffset(double basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false);

		decimal CaclulateTicks(double basisPrice, decimal absoluteOffset, bool ignoreFractionalTicks = false);

		com.TalnoNor.Trading.message.SwapType SwapType { get; set; }

		com.TalnoNor.Trading.cache.Session Session { get; }	

		int TradingSessionsId { get; }

		List<com.TalnoNor.Trading.cache.InstrDateSettings> InstrDateSettingsList { get; }

		int DeliveryMethod { get; set; }

		/// <summary>
		/// The forward's base can be set as an instrument or by its string id.
		/// </summary>
		IInstrument ForwardBaseInstrument { get; set; }

		string ForwardBaseInstrumentID { get; set; }

		/// <summary>
		/// GetAllStrikePrices and GetAllStrikePricesSettings each take one ExpiryDate, such as an
		/// entry returned by GetAllExpDates.
		/// </summary>
		List<ExpiryDate> GetAllExpDates();
		List<decimal> GetAllStrikePrices(ExpiryDate expDateSerieInfo);
		List<com.TalnoNor.Trading.cache.StrikePriceSettings> GetAllStrikePricesSettings(ExpiryDate expDateSerieInfo);

		/// <summary>
		/// Both type fields are settable, so the current InstrType can differ from
		/// OriginalInstrType.
		/// </summary>
		LorbeVik.Cache.Instruments.InstrumentTypeEnum InstrType { get; set; }
		LorbeVik.Cache.Instruments.InstrumentTypeEnum OriginalInstrType { get; set; }
		bool CFD { get; set; }

		/// <summary>
		/// Сумма в валюте котировки которую получаем при движении на 1 тик.
		/// </summary>
		double FuturesTickCoast { get; set; }

		/// <summary>
		/// Сумма в валюте котировки которую получаем при движении цены на 1 тик.
		/// </summary>
		/// <param name="price">Текущая цена, используется для опционов</param>
		/// <returns></returns>
		double FuturesTickCoastOption(double price);


		/// <summary>
		/// Two settable flags: whether a continuous contract exists, and whether this instrument is
		/// one.
		/// </summary>
		bool HaveContiniousContract { get; set; }

		bool IsContiniousContract { get; set; }

		long ContractID { get; set; }

		com.TalnoNor.Trading.cache.CurPriceSource CurPriceSource { get; set; }

		int TradingBalance { get; }

		bool InvisibleByUpdateHideRouteMode { get; set; }
		System.Collections.Generic.Dictionary<string, string> AdditionalFields { get; set; }
		/// <summary>
		/// IsHideRouteMode is read-only; SetHideRouteMode takes the mode as an argument and
		/// UpdateHideRouteMode takes none.
		/// </summary>
		bool IsHideRouteMode { get; }
		void SetHideRouteMode(bool mode);
		void UpdateHideRouteMode();
		bool UseOptionDescription { get; }

		double ContractMultiplier { get; }
		bool AllowUseFractinalTicksForForex { get; }
		bool RouteIsTradable { get; }
		bool UseUnsprededPriceInMarketDepthOE { get; }

		/// <summary>
		/// Both text fields are marked obsolete; the nullable custom-list ids below sit beside
		/// them.
		/// </summary>
		[Obsolete("Use custom instrument list")]
		string InstrumentIndustry { get; set; }

		[Obsolete("Use custom instrument list")]
		string InstrumentSector { get; set; }

		int? IndustryCustomListId { get; set; }
		int? SectorCustomListId { get; set; }

		/// <summary>
		/// Nullable, so either figure can be absent.
		/// </summary>
		double? ShortPositionInterest { get; }

		double? DailyAvailableForShort { get; }

		DateTime MaturityDate { get; set; }
		long FaceValue { get; }
		float CouponRate { get; }
		LayoutMode CouponCycle { get; }
		float YieldRate { get; set; }
		string ISIN { get; set; }
		double AccruedInterest { get; set; }
		DateTime IssueDate { get; set; }

		DateTime PrevPaymentDate { get; }
		DateTime NextPaymentDate { get; }

		Dictionary<string, com.TalnoNor.Trading.cache.InstrumentAdditionalInfoItem> InstrumentAdditionalInfo { get; }
		/// <summary>
		/// Read-only flags, while OptionExpDateStrikesData can be replaced.
		/// </summary>
		bool AllExpDateLoaded { get; }
		global::App.Pricing.StrikeCacheLoader OptionExpDateStrikesData { get; set; }
		bool AllContractsLoaded { get; }


		string SeriesGroupName { get; set; }

		com.TalnoNor.Trading.cache.QuotingType QuotingType { get; set; }
		List<com.TalnoNor.Trading.cache.VariableTick> VariableTickList { get; set; }

		/// <summary>
		/// ExerciseStyle is nullable, unlike OptionTradingStyle.
		/// </summary>
		com.TalnoNor.Trading.cache.ExerciseStyleOption? ExerciseStyle { get; set; }
		TradeDirection OptionTradingStyle { get; set; }

		global::Charting3.VolumeHistoryMode VolumeHistoryMode { get; set; }

		/// <summary>
		/// Идентификатор состояния торговой сессии
		/// </summary>
		int TradeSessionStatusId { get; set; }

		event Action ExchangeSessionNameUpdated;

		string ExchangeSessionName { get; set; }

		/// <summary>
		/// Takes the order type as an int, as GetLastQuote and GetLastValidQuote do.
		/// </summary>
		bool IsAllowOrderType(int orderType);

		LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription { get; }

		bool IsSubscribed();

		/// <summary>
		/// UnsubscribeListener takes the same listener, flag and optional source as
		/// SubscribeListener; in both, source defaults to its type's default value.
		/// </summary>
		void SubscribeListener(App.Alerts.IQuoteListener listener, global::TradeHistory.SubscriptionFlags flag, global::TradeHistory.SubscriptionSource source = default(global::TradeHistory.SubscriptionSource));

		void UnsubscribeListener(App.Alerts.IQuoteListener listener, global::TradeHistory.SubscriptionFlags flag, global::TradeHistory.SubscriptionSource source = default(global::TradeHistory.SubscriptionSource));

		/// <summary>
		/// Nullable booleans, so each has a third, unset state beside true and false.
		/// </summary>
		System.Nullable<bool> SaveQuotesHistory { get; }
		System.Nullable<bool> UseSessionPeriodForIntradayChart { get; }

		string LogoAddress { get; }

		double MarketCap { get; set; }

		List<com.TalnoNor.Trading.cache.PretradeRiskInfo> PretradeRiskInfos { get; }
		bool IsAllowCustomSLTPTriggerPrice { get; set; }
	}
}
