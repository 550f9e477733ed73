/*
 * Serializable messages for instrument types, instruments and per-instrument quote snapshots. Each
 * constructor sets Code, and the quote-derived classes also set Type. Each class overrides
 * CopyMessageTo, which casts the target to its own type and assigns fields across. Clone and
 * GetClone create a new instance and go through CopyMessageTo, so a field left out of that method
 * is lost on cloning. Some collections are duplicated during a copy and others are handed over by
 * reference. InstrumentMessage also converts history types between server and local numbering
 * through a static table. InstrumentDayBarMessage can turn its figures into a single Quote1Message
 * or Quote3Message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using com.TalnoNor.Trading.message;
using Trading.PriceLimits;
using OrderTypes;
using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using LorbeVik.Cache;
using LorbeVik.Cache.Instruments;
using Newtonsoft.Json;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;
using LayoutMode = Trading.Orders.CouponCycleKind;
using TradeDirection = Trading.Orders.OptionStyleKind;

namespace com.TalnoNor.Trading.message
{
	/// <summary>
	/// Represents a message about instrument type such as options, futures.
	/// </summary>
	[Serializable()]
	public class InstrumentTypeMessage : Message, ISerializable
	{
		/// <summary>
		/// Manage instrument type Super type id.
		/// </summary>
		private int superTypeId;

		private int typeId;

		/// <summary>
		/// Ordering value. It is copied by CopyMessageTo but not written by GetObjectData.
		/// </summary>
		private int sortId;

		/// <summary>
		/// Represent instrument type name.
		/// </summary>
		private string typeName;

		/// <summary>
		/// Null by default. CopyMessageTo gives the target its own clone through GetClone rather
		/// than sharing this instance.
		/// </summary>
		public InstrumentTypeLanguageAliases LanguageAliases;

		/// <summary>
		/// Represent s minimal lot.
		/// </summary>
		public decimal? MinimalLot;

		/// <summary>
		/// Represents a maximal lot volume.
		/// </summary>
		public int? MaximalLot;

		/// <summary>
		/// Starts empty. CopyMessageTo hands this same dictionary instance to the target, so a
		/// later edit through either message is seen by both.
		/// </summary>
		public Dictionary<string, string> ExtendedFields = new Dictionary<string, string> ();

		/// <summary>
		/// Manage instrument type Super type id.
		/// </summary>
		public virtual int SuperTypeId {
			get { return superTypeId; }
			set { superTypeId = value; }
		}

		public virtual int TypeId {
			get { return typeId; }
			set { typeId = value; }
		}

		public virtual int SortId {
			get { return sortId; }
			set { sortId = value; }
		}

		/// <summary>
		/// Represent instrument type name.
		/// </summary>
		public virtual string TypeName {
			get { return typeName; }
			set { typeName = value; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public InstrumentTypeMessage ()
		{
			Code = 31;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="superTypeId"></param>
		/// <param name="typeId"></param>
		/// <param name="typeName"></param>
		public InstrumentTypeMessage (int superTypeId, int typeId, string typeName, int sortId): this()
		{
			// Chaining to this() sets Code before the fields are filled. The three null
			// assignments match the defaults these fields already have.
			this.superTypeId = superTypeId;
			this.typeId = typeId;
			this.sortId = sortId;
			this.typeName = typeName;
			LanguageAliases = null;
			MinimalLot = null;
			MaximalLot = null;
		}

		/// <summary>
		/// Unlike InstrumentDayBarMessage, this does not call base.CopyMessageTo, so only the
		/// fields assigned here reach the target.
		/// </summary>
		public override void CopyMessageTo (Message msg)
		{
			// Throws InvalidCastException when msg is not an InstrumentTypeMessage.
			InstrumentTypeMessage tmpMsg = (InstrumentTypeMessage)msg;

			tmpMsg.superTypeId = superTypeId;
			tmpMsg.typeId = typeId;
			tmpMsg.sortId = sortId;
			tmpMsg.typeName = typeName;
			tmpMsg.LanguageAliases = LanguageAliases != null ? LanguageAliases.GetClone () : null;
			tmpMsg.MaximalLot = MaximalLot;
			tmpMsg.MinimalLot = MinimalLot;
			tmpMsg.ExtendedFields = this.ExtendedFields;
		}

		/// <summary>
		/// Only superTypeId, typeId and typeName are written. The sort id, aliases, lot limits and
		/// ExtendedFields do not appear in this serialized form.
		/// </summary>
		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue ("superTypeId", superTypeId);
			info.AddValue ("typeId", typeId);
			info.AddValue ("typeName", typeName);
		}
	}

	/// <summary>
	/// A class that implements base Instrument message.
	/// </summary>
	[Serializable()]
	public class InstrumentMessage : Message, ICloneable
	{
		public string Name { get; set; }
		public string Descr { get; set; }

		public int LotSize { get; set; }

		public double PointSize { get; set; }



		/// <summary>
		/// PipSize value for FOREX instruments
		/// </summary>
		public decimal? PipsSizeSpecified { get; set; }

		public string Exp1 { get; set; }

		public string Exp2 { get; set; }

		public string AssetName { get; set; }

		public byte Precision { get; set; }

		public Dictionary<string, com.TalnoNor.Trading.util.AdditionalInfoItem> InstrumentAdditionalInfo { get; set; }

		public TradingMode TradingMode { get; set; }

		public TradingPositionType TradingPositionType { get; set; }

		public VolumeHistoryMode VolumeHistoryMode { get; set; }

		public double SwapBuy { get; set; }

		public double SwapSell { get; set; }

		[Obsolete ("Use custom instrument list")]
		public string InstrumentIndustry { get; set; }

		[Obsolete ("Use custom instrument list")]
		public string InstrumentSector { get; set; }

		public int? IndustryCustomListId { get; set; }


		public int? SectorCustomListId { get; set; }

		public double? ShortPositionInterest { get; set; }

		public double? DailyAvailableForShort { get; set; }

		public bool? SaveQuotesHistory { get; set; }

		public bool? UseSessionPeriodForIntradayChart { get; set; }


		/// <summary>
		/// History type for quotes.
		/// </summary>
		public int HistoryType { get; set; }

		public int DefaultChartHistoryType { get; set; }

		/// <summary>
		/// Instrument exchange type.
		/// </summary>
		public InstrumentTypeEnum InstrType { get; set; }

		/// <summary>
		/// Swap value type.
		/// </summary>
		public SwapType SwapType { get; set; }

		/// <summary>
		/// Delivery method type.
		/// </summary>
		public byte? DeliveryMethod { get; set; }

		/// <summary>
		/// Instruments forward base instruments id.
		/// </summary>
		public int? ForwardBaseInstrumentID { get; set; }

		/// <summary>
		/// Represent filed which was lock instrument or unlock.
		/// </summary>
		public string LockedBy { get; set; }

		/// <summary>
		/// Futuers tick cost in money.
		/// </summary>
		public double FuturesTickCoast { get; set; }

		/// <summary>
		/// Represent current price sources for ant instruments.
		/// </summary>
		public CurPriceSource CurPriceSource { get; set; }

		public int TradingBalance { get; set; }

		public string Id { get; set; }

		public ExerciseStyleOption? ExerciseStyle { get; set; }

		/// <summary>
		/// Instrument tarding exchange name.
		/// </summary>
		public string TradingExchange { get; set; }

		/// <summary>
		/// Instrument market deta exchange name.
		/// </summary>
		public string MarketDataExchange { get; set; }

		public int CountryId { get; set; }

		public List<VariableTick> VariableTickList { get; set; }

		public int? MaxLot { get; set; }

		public double? MinimalLot { get; set; }

		public double? MaxLotInCash { get; set; }

		public bool? IsHighLimitFrontEndValidationEnabled { get; set; }

		public bool? IsLowLimitFrontEndValidationEnabled { get; set; }

		public string ShortSwapInfo { get; set; }

		public global::Trading.Orders.PricingKind? PricingType { get; set; }

		public DaysPerMonthType DaysPerMonth { get; set; }

		public DaysPerYearType DaysPerYear { get; set; }

		public string Issuer { get; set; }

		public string BondType { get; set; }

		public string BondSubType { get; set; }

		public global::Trading.Fractions.FractionalSetting? FractionalTypes { get; set; }

		public bool AllowExerciseForItmOption { get; set; }

		public bool IsHistorySavingDisabled { get; set; }

		public bool IsCommentEnabled { get; set; }

		public bool IsAllowOTHTrading { get; set; }

		public global::Trading.Orders.CrossRateMode CrossRateForPositionsType { get; set; }

		public DateTime CouponDatePrevUTC { get; set; }

		public DateTime CouponDateNextUTC { get; set; }

		/// <summary>
		/// Reperesent additional fileds for all instruments.
		/// </summary>
		public Dictionary<string, string> AdditionalFields { get; set; }

		public bool? UseOptionDescription { get; set; }

		public DateTime MaturityDate { get; set; }

		public long FaceValue { get; set; }

		public float CouponRate { get; set; }

		public LayoutMode CouponCycle { get; set; }

		public float YieldRate { get; set; }

		public double AccruedInterest { get; set; }

		public DateTime IssueDate { get; set; }

		public DateTime LastTradeDate { get; set; }

		public int? TradeSessionStatusId { get; set; }

		/// <summary>
		/// Current exchange session name.
		/// </summary>
		public string ExchangeSessionName { get; set; }

		/// <summary>
		/// Instrument Language aliases
		/// </summary>
		public InstrumentLanguageAliases LanguageAliases { get; set; }

		/// <summary>
		/// Datasource Trdable Id
		/// </summary>
		public string DataSourceTradableId { get; set; }

		/// <summary>
		/// Datasource Route Id
		/// </summary>
		public int? DataSourceRouteId { get; set; }

		/// <summary>
		/// Represents a logo adderss.
		/// </summary>
		public string LogoAddress { get; set; }

		/// <summary>
		/// Gets of sets market cap.
		/// </summary>
		public double MarketCap { get; set; }

		/// <summary>
		/// Represents a PretradeRiskInfo.
		/// </summary>
		public List<PretradeRiskInfo> PretradeRiskInfos { get; set; } = new List<PretradeRiskInfo>();

		public bool IsAllowCustomSLTPTriggerPrice { get; set; }

		/// <summary>
		/// Unlike the properties above, these start with non-zero defaults. LowLimit and HightLimit
		/// start as NaN, which compares false with every number, so test them with double.IsNaN.
		/// The two enum casts of -1 store -1 whether or not the enum has a member with that value.
		/// </summary>
		public int TypeId { get; set; } = -1;
		public List<int> RoutesSupported { get; set; } = new List<int>();
		public QuotingType QuotingType { get; set; } = QuotingType.None;
		public TradeDirection OptionTradingStyle { get; set; } = (TradeDirection)(-1);
		public double LowLimit { get; set; } = double.NaN;
		public double HightLimit { get; set; } = double.NaN;
		public ResultCode PriceLimitMeasure { get; set; } = (ResultCode)(-1);
		public List<int> TradableRoutes { get; set; } = new List<int>();
		public List<InstrDateSettings> InstrDateSettingsList { get; set; } = new List<InstrDateSettings>();
		public string ForwardBaseInstrument { get; set; } = "";
		public double LotStep { get; set; } = -1.00;
		public int TradingSessionsId { get; set; } = -1;
		public string ISIN { get; set; } = string.Empty;
		public string TradableId { get; set; } = "-1";
		public double ContractMultiplier { get; set; } = 1.00;
		public bool AllowUpdateHideRouteMode { get; set; } = true;


		/// <summary>
		/// Constructor.
		/// </summary>
		public InstrumentMessage ()
			: base()
		{
			// Clone calls this constructor and CopyMessageTo then assigns Code again, so a clone
			// carries the source's Code even if it was changed after construction.
			Code = 2;
		}

		/// <summary>
		/// No base.CopyMessageTo call is made, so inherited state other than Code is not copied.
		/// Properties not assigned here keep the target's own values, which are the defaults after
		/// Clone. Examples are MaxLotInCash, ShortSwapInfo, PricingType, DaysPerMonth, DaysPerYear,
		/// Issuer, the bond types, the coupon dates, the front-end validation flags and
		/// CrossRateForPositionsType.
		/// </summary>
		public override void CopyMessageTo (Message msg)
		{

			InstrumentMessage tmpIMsg = (InstrumentMessage)msg;

			tmpIMsg.Code = Code;
			tmpIMsg.TypeId = TypeId;
			tmpIMsg.Name = Name;
			tmpIMsg.TradableId = TradableId;
			// Shared by reference, as are InstrDateSettingsList, VariableTickList,
			// AdditionalFields and PretradeRiskInfos. Changing one of those lists on the copy also
			// changes it on the source.
			tmpIMsg.RoutesSupported = RoutesSupported;
			tmpIMsg.Descr = Descr;
			tmpIMsg.LotSize = LotSize;
			tmpIMsg.PointSize = PointSize;
			tmpIMsg.Exp1 = Exp1;
			tmpIMsg.Exp2 = Exp2;
			tmpIMsg.AssetName = AssetName;
			tmpIMsg.Precision = Precision;
			tmpIMsg.TradingMode = TradingMode;
			tmpIMsg.SwapSell = SwapSell;
			tmpIMsg.SwapBuy = SwapBuy;
			tmpIMsg.HistoryType = HistoryType;
			tmpIMsg.DefaultChartHistoryType = DefaultChartHistoryType;
			tmpIMsg.InstrType = InstrType;
			// A new list, so adding or removing routes on the copy leaves the source untouched.
			// The List constructor throws ArgumentNullException if TradableRoutes is null.
			tmpIMsg.TradableRoutes = new List<int>(TradableRoutes);
			tmpIMsg.SwapType = SwapType;
			tmpIMsg.InstrDateSettingsList = InstrDateSettingsList;
			tmpIMsg.ForwardBaseInstrument = ForwardBaseInstrument;
			tmpIMsg.ForwardBaseInstrumentID = ForwardBaseInstrumentID;

			tmpIMsg.LockedBy = this.LockedBy;
			tmpIMsg.LotStep = LotStep;
			tmpIMsg.MinimalLot = MinimalLot;
			tmpIMsg.TradingBalance = TradingBalance;

			tmpIMsg.FuturesTickCoast = FuturesTickCoast;
			tmpIMsg.DeliveryMethod = DeliveryMethod;
			tmpIMsg.TradingExchange = TradingExchange;
			tmpIMsg.MarketDataExchange = MarketDataExchange;
			tmpIMsg.CountryId = CountryId;

			tmpIMsg.Id = Id;
			tmpIMsg.MaxLot = MaxLot;

			tmpIMsg.TradingSessionsId = TradingSessionsId;
			tmpIMsg.VariableTickList = VariableTickList;
			tmpIMsg.AdditionalFields = AdditionalFields;

			tmpIMsg.ContractMultiplier = ContractMultiplier;
			tmpIMsg.UseOptionDescription = UseOptionDescription;
			tmpIMsg.TradingPositionType = TradingPositionType;

			tmpIMsg.MaturityDate = MaturityDate;
			tmpIMsg.FaceValue = FaceValue;
			tmpIMsg.CouponCycle = CouponCycle;
			tmpIMsg.CouponRate = CouponRate;
			tmpIMsg.YieldRate = YieldRate;
			tmpIMsg.AccruedInterest = AccruedInterest;
			tmpIMsg.IssueDate = IssueDate;
			tmpIMsg.CurPriceSource = CurPriceSource;

			// When the source has no additional info, the target's existing value is kept rather
			// than cleared. Otherwise it gets a new dictionary holding the same item objects.
			if (InstrumentAdditionalInfo != null)
			{
				tmpIMsg.InstrumentAdditionalInfo = new Dictionary<string, com.TalnoNor.Trading.util.AdditionalInfoItem>(InstrumentAdditionalInfo);
			}

			tmpIMsg.InstrumentIndustry = InstrumentIndustry;
			tmpIMsg.InstrumentSector = InstrumentSector;
			tmpIMsg.IndustryCustomListId = IndustryCustomListId;
			tmpIMsg.SectorCustomListId = SectorCustomListId;

			tmpIMsg.PipsSizeSpecified = PipsSizeSpecified;

			tmpIMsg.LowLimit = LowLimit;
			tmpIMsg.HightLimit = HightLimit;
			tmpIMsg.PriceLimitMeasure = PriceLimitMeasure;

			tmpIMsg.ExerciseStyle = ExerciseStyle;
			tmpIMsg.QuotingType = QuotingType;
			tmpIMsg.OptionTradingStyle = OptionTradingStyle;
			tmpIMsg.VolumeHistoryMode = VolumeHistoryMode;
			tmpIMsg.TradeSessionStatusId = TradeSessionStatusId;
			tmpIMsg.ExchangeSessionName = ExchangeSessionName;

			tmpIMsg.LastTradeDate = LastTradeDate;
			// Cloned, so the copy's aliases are independent of the source.
			tmpIMsg.LanguageAliases = LanguageAliases != null ? LanguageAliases.GetClone () : null;
			tmpIMsg.ISIN = ISIN;

			tmpIMsg.AllowUpdateHideRouteMode = AllowUpdateHideRouteMode;
			tmpIMsg.ShortPositionInterest = ShortPositionInterest;
			tmpIMsg.DailyAvailableForShort = DailyAvailableForShort;
			tmpIMsg.SaveQuotesHistory = SaveQuotesHistory;
			tmpIMsg.UseSessionPeriodForIntradayChart = UseSessionPeriodForIntradayChart;
			tmpIMsg.DataSourceTradableId = DataSourceTradableId;
			tmpIMsg.DataSourceRouteId = DataSourceRouteId;
			tmpIMsg.LogoAddress = LogoAddress;
			tmpIMsg.MarketCap = MarketCap;
			tmpIMsg.PretradeRiskInfos = PretradeRiskInfos;
			tmpIMsg.IsAllowCustomSLTPTriggerPrice = IsAllowCustomSLTPTriggerPrice;
		}

		public object Clone ()
		{
			InstrumentMessage clone = new InstrumentMessage ();
			CopyMessageTo (clone);
			return clone;
		}

		/// <summary>
		/// Maps server history types (keys) to local ones (values). Server 0 maps to local 1,
		/// server 1 to local 4, and server 2 to local 1000.
		/// </summary>
		static Dictionary<int, int> FHistoryTypes = new Dictionary<int, int> () { { 0, 1 }, { 1, 4 }, { 2, 1000 } };
		/// <summary>
		/// Reverse lookup by a linear scan over the values. For example, local 4 matches key 1 and
		/// returns 1, and local 1000 returns 2.
		/// </summary>
		public static int GetServerHistoryType (int localType)
		{
			foreach (int sType in FHistoryTypes.Keys)
				if (localType == FHistoryTypes [sType])
					return sType;
			// The fallback 0 is also the server type for local 1. So an unknown local type such as
			// 7 comes back as 0, and then maps forward again to local 1.
			return 0;
		}

		public static int GetLocalHistoryType (int serverType)
		{
			// Unknown server types map to local 1. For example, server 2 gives 1000 and server 5
			// gives 1.
			return (!FHistoryTypes.ContainsKey (serverType)) ? 1 : FHistoryTypes [serverType];
		}

		public override string ToString ()
		{
			// Returns Name as is, which can be null if it was never set.
			return Name;
		}
	}

	[Serializable()]
	public class InstrumentDayBarMessage : QuoteMessage
	{
		public double? Open;
		public double? High;
		public double? Low;
		public double? TodayClosePrice;
		public double? PreviousClosePrice;
		public long? Ticks;
		public double? Volume;
		public long? OpenInterest;
		public double? SettlementPrice;
		public double? PrevSettlementPrice;

		public double? LastPrice;
		public double? LastSize;
		public string LastVenue { get; set; }
		/// <summary>
		/// Not nullable. Both quote generators treat DateTime.MinValue as "no time" and return
		/// null.
		/// </summary>
		public DateTime LastTime;

		public double? FiftyTwoWeekHighPrice;
		public double? FiftyTwoWeekLowPrice;

		public double? High13Week;
		public double? Low13Week;
		public double? High26Week;
		public double? Low26Week;

		/// <summary>
		/// Compared with the requested history type in GenerateQuoteMessage, and no quote is built
		/// unless the two are equal.
		/// </summary>
		public int InstrumentBarType;

		public double? ReferencePrice;


		public InstrumentDayBarMessage ()
		{
			Code = 114;
			Type = 32;
		}

		public override void CopyMessageTo (Message msg)
		{
			// The cast comes first, so a target of the wrong type throws before the base copy
			// writes anything to it.
			InstrumentDayBarMessage tmpMessage = (InstrumentDayBarMessage)msg;
			base.CopyMessageTo (msg);
			tmpMessage.Open = Open;
			tmpMessage.High = High;
			tmpMessage.Low = Low;
			tmpMessage.TodayClosePrice = TodayClosePrice;
			tmpMessage.PreviousClosePrice = PreviousClosePrice;
			tmpMessage.Ticks = Ticks;
			tmpMessage.Volume = Volume;
			tmpMessage.OpenInterest = OpenInterest;
			tmpMessage.SettlementPrice = SettlementPrice;
			tmpMessage.PrevSettlementPrice = PrevSettlementPrice;
			tmpMessage.LastPrice = LastPrice;
			tmpMessage.LastSize = LastSize;
			tmpMessage.LastVenue = LastVenue;
			tmpMessage.LastTime = LastTime;
			tmpMessage.FiftyTwoWeekHighPrice = FiftyTwoWeekHighPrice;
			tmpMessage.FiftyTwoWeekLowPrice = FiftyTwoWeekLowPrice;
			tmpMessage.InstrumentBarType = InstrumentBarType;
			tmpMessage.High13Week = High13Week;
			tmpMessage.Low13Week = Low13Week;
			tmpMessage.High26Week = High26Week;
			tmpMessage.Low26Week = Low26Week;
			tmpMessage.ReferencePrice = ReferencePrice;
		}

		public override QuoteMessage GetClone ()
		{
			InstrumentDayBarMessage clone = new InstrumentDayBarMessage ();
			CopyMessageTo (clone);
			return clone;
		}

		public enum DayBarKind
		{
			None,
			Quote,
			Trade,
		}

		/// <summary>
		/// A history type of 4 builds a trade quote from LastPrice, LastSize and LastTime. Any
		/// other matching type builds a quote with Bid and Ask both set to TodayClosePrice. For
		/// example, bar type 4 with LastPrice 10.5 and LastSize 200 gives Price 10.5 and Size 200.
		/// Bar type 1 with close 99.2 gives Bid = Ask = 99.2 and Type 1.
		/// </summary>
		public QuoteMessage GenerateQuoteMessage (int HistoryType)
		{
			if (InstrumentBarType != HistoryType)
			{
				return null;
			}

			if (HistoryType == 4)
			{
				return GenerateQuote3Message ();
			}
			else
			{
				return GenerateQuote1Message (HistoryType);
			}
		}

		private Quote3Message GenerateQuote3Message ()
		{
			// All three values are needed. If any one is missing, no quote is built.
			if (!LastPrice.HasValue || !LastSize.HasValue || LastTime == DateTime.MinValue)
			{
				return null;
			}

			Quote3Message msg = new Quote3Message ();
			// Only QuoteMessage-level state is copied here, not the day-bar fields. Code and Type
			// are set afterwards, so these values replace anything that copy carried over.
			base.CopyMessageTo (msg);
			msg.Code = 103;
			msg.Type = 4;
			msg.Price = LastPrice.Value;
			msg.Size = LastSize.Value;
			msg.cTime = LastTime;

			return msg;
		}

		private Quote1Message GenerateQuote1Message (int HistoryType)
		{
			// Needs the close price and a real time. LastPrice and LastSize are not consulted on
			// this path.
			if (!TodayClosePrice.HasValue || LastTime == DateTime.MinValue)
			{
				return null;
			}

			Quote1Message msg = new Quote1Message ();
			base.CopyMessageTo (msg);
			msg.Code = 1;
			msg.Type = HistoryType;
			// Using the close for both sides gives a quote with zero spread.
			msg.Ask = TodayClosePrice.Value;
			msg.Bid = TodayClosePrice.Value;
			msg.cTime = LastTime;

			return msg;
		}
	}

	[Serializable()]
	public class InstrumentPricesMessage : QuoteMessage
	{
		#region Properties

		public double? IndicativeAuctionPrice { get; set; }
		public double? IndicativeAuctionVolume { get; set; }
		public DateTime? LastTradedTime { get; set; }
		public double? AvgTradedPrice { get; set; }
		public double? TotalBuyQuantity { get; set; }
		public double? TotalSellQuantity { get; set; }
		public int? AuctionNumber { get; set; }
		public int? AuctionStatus { get; set; }
		public int? InitiatorType { get; set; }
		public double? InitiatorPrice { get; set; }
		public long? InitiatorQuantity { get; set; }
		public long? HighOpenInterest { get; set; }
		public long? LowOpenInterest { get; set; }
		public double? RemainingQuantity { get; set; }
		public int? RemainingQuantitySide { get; set; }
		public double? TradedValue { get; set; }
		public double? OffExchangeVolume { get; set; }
		public double? OffExchangeValue { get; set; }

		public string AuctionEndTime { get; set; }

		#endregion

		public InstrumentPricesMessage ()
		{
			Code = 113;
			// 0x10 is 16.
			Type = 0x10;
		}

		/// <summary>
		/// Most nullable fields are copied only when the source has a value, so a null in the
		/// source leaves the target's earlier value in place. For example, a target AvgTradedPrice
		/// of 5.0 stays 5.0 when the source's is null. This lets the method act as an overlay onto
		/// an existing message.
		/// </summary>
		public override void CopyMessageTo (Message msg)
		{
			InstrumentPricesMessage tmpMsg = (InstrumentPricesMessage)msg;

			base.CopyMessageTo (msg);

			if (IndicativeAuctionPrice.HasValue)
			{
				tmpMsg.IndicativeAuctionPrice = IndicativeAuctionPrice;
			}
			if (IndicativeAuctionVolume.HasValue)
			{
				tmpMsg.IndicativeAuctionVolume = IndicativeAuctionVolume;
			}
			if (LastTradedTime.HasValue)
			{
				tmpMsg.LastTradedTime = LastTradedTime;
			}
			if (AvgTradedPrice.HasValue)
			{
				tmpMsg.AvgTradedPrice = AvgTradedPrice;
			}
			if (TotalBuyQuantity.HasValue)
			{
				tmpMsg.TotalBuyQuantity = TotalBuyQuantity;
			}
			if (TotalSellQuantity.HasValue)
			{
				tmpMsg.TotalSellQuantity = TotalSellQuantity;
			}
			if (AuctionNumber.HasValue)
			{
				tmpMsg.AuctionNumber = AuctionNumber;
			}
			if (AuctionStatus.HasValue)
			{
				tmpMsg.AuctionStatus = AuctionStatus;
			}
			if (InitiatorType.HasValue)
			{
				tmpMsg.InitiatorType = InitiatorType;
			}
			if (InitiatorPrice.HasValue)
			{
				tmpMsg.InitiatorPrice = InitiatorPrice;
			}
			if (InitiatorQuantity.HasValue)
			{
				tmpMsg.InitiatorQuantity = InitiatorQuantity;
			}
			if (HighOpenInterest.HasValue)
			{
				tmpMsg.HighOpenInterest = HighOpenInterest;
			}
			if (LowOpenInterest.HasValue)
			{
				tmpMsg.LowOpenInterest = LowOpenInterest;
			}
			if (TradedValue.HasValue)
			{
				tmpMsg.TradedValue = TradedValue;
			}
			if (OffExchangeVolume.HasValue)
			{
				tmpMsg.OffExchangeVolume = OffExchangeVolume;
			}
			if (OffExchangeValue.HasValue)
			{
				tmpMsg.OffExchangeValue = OffExchangeValue;
			}

			// These three are always assigned, so a null in the source clears the target's value.
			tmpMsg.RemainingQuantity = RemainingQuantity;
			tmpMsg.RemainingQuantitySide = RemainingQuantitySide;
			tmpMsg.AuctionEndTime = AuctionEndTime;
		}

		/// <summary>
		/// The target is new and its fields start null, so the conditional copy still produces an
		/// exact copy of every field.
		/// </summary>
		public override QuoteMessage GetClone ()
		{
			InstrumentPricesMessage clone = new InstrumentPricesMessage ();
			CopyMessageTo (clone);
			return clone;
		}
	}
}
