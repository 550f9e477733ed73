/*
 * Turns an instrument field set into an InstrumentMessage by copying its scalar fields and filling
 * exchange names from ExchangeNames, and uses the static helpers below to build per-contract date
 * settings, variable ticks, language aliases and extra key/value fields. The parser keeps state
 * across calls. The server time zone is computed once from the route directory, and
 * WaitingDirectionsMessages holds option messages whose base instrument has no known name yet.
 * When that base instrument later arrives, ConvertFields returns it first, followed by the held
 * options, so one call can yield zero, one or several messages. Each instrument's name is also
 * written into the directory's LegacyTable.
 */
using System;
using System.Collections.Generic;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;
using Gateway;
using InstrumentModels;
using LorbeVik.Cache.Instruments;
using TalnoNor.Messages;
using static com.TalnoNor.Trading.message.InstrumentMessage;
using CouponCycleOption = Trading.Orders.CouponCycleKind;
using OptionTradingStyleEnum = Trading.Orders.OptionStyleKind;
using VolumeHistoryMode = Charting3.VolumeHistoryMode;

namespace App.Decoders
{
	class InstrumentParser : IMessageConverter
	{
		/// <summary>
		/// Option messages held back, keyed by the base instrument id they point to; an entry is
		/// removed only when that base instrument is converted, and its list is then returned.
		/// </summary>
		private Dictionary<int, List<InstrumentMessage>> WaitingDirectionsMessages = new Dictionary<int, List<InstrumentMessage>>();
		private IRouteDirectory parentDecoder;
		/// <summary>
		/// Read only for isOnly2Requested, which decides whether a held-back option is also
		/// returned at once.
		/// </summary>
		private App.Trading.Gateway.ZaltalixGateway parentProcessor;
		/// <summary>
		/// Null until the first ConvertFields call; after that the same zone is reused, so
		/// SessionId or MaxRetries changed later on the directory do not reach this parser
		/// instance.
		/// </summary>
		private TimeZoneInfo ServerTimeZone;

		/// <summary>
		/// Picks the zone used to convert contract dates. With no directory it is the machine's
		/// local zone, and with SessionId set it is the system zone of that id. Otherwise it is a
		/// fixed custom zone with no daylight rules, whose base offset is MaxRetries whole hours.
		/// For example, an empty SessionId and MaxRetries of 3 give a zone at UTC+3.
		/// FindSystemTimeZoneById throws when the id is unknown to the system.
		/// </summary>
		public static System.TimeZoneInfo GetServerTimeZone(IRouteDirectory decoder)
		{
			if(decoder == null)
			{
				return TimeZoneInfo.Local;
			}

			if(!string.IsNullOrEmpty(decoder.SessionId))
			{
				return TimeZoneInfo.FindSystemTimeZoneById(decoder.SessionId);
			}
			else
			{
				return TimeZoneInfo.CreateCustomTimeZone("OrderServerTimeZone", new TimeSpan(decoder.MaxRetries, 0, 0), "OrderServerTimeZone", "OrderServerTimeZone");
			 }
		}

		/// <summary>
		/// Fallback names for the numeric exchange id, used only when the message carries no
		/// trading exchange text. Keys are listed out of numeric order; ids without an entry, such
		/// as 55 or anything above 93, leave the exchange as received.
		/// </summary>
		internal static Dictionary<int, string> ExchangeNames = new Dictionary<int, string>()
	{
		{0, "Off-exchange"},
		{1, "ASX"},
		{10, "TSE"},
		{11, "NZX"},
		{12, "AMEX"},
		{13, "NASDAQ"},
		{14, "TSX"},
		{15, "CBOT"},
		{16, "ICE"},
		{17, "NYSE EURONEXT"},
		{18, "SIBE"},
		{19, "LISB"},
		{2, "NYSE"},
		{20, "PAR"},
		{21, "FSE"},
		{22, "BURSA"},
		{23, "IDX"},
		{24, "PSE"},
		{25, "HKE"},
		{26, "SWX"},
		{27, "BORSA ITALIANA"},
		{28, "BME"},
		{29, "JSE"},
		{3, "LSE"},
		{30, "TWSE"},
		{31, "ARC"},
		{32, "LSI"},
		{33, "DEUTSCHE BORSE"},
		{34, "PARIS EURONEXT"},
		{35, "OMX"},
		{36, "SMI"},
		{37, "IBEX"},
		{38, "MCX"},
		{39, "ISEQ"},
		{4, "CME"},
		{40, "Dax"},
		{41, "CAC"},
		{42, "AEX"},
		{43, "PSI"},
		{44, "BEL"},
		{45, "HEX"},
		{46, "KFX"},
		{47, "FTSE MIB"},
		{48, "MICEX"},
		{49, "LME"},
		{5, "ASX24"},
		{50, "NSE"},
		{51, "PANEX"},
		{52, "SSE"},
		{53, "Shenzhen Stock exchange(SZE)"},
		{54, "BVMF"},
		{56, "NYMEX"},
		{57, "BATO"},
		{58, "C2OX"},
		{59, "EDGO"},
		{6, "HKEX"},
		{60, "ISE"},
		{61, "BOX"},
		{62, "CBOE"},
		{63, "XMIO"},
		{64, "XPHO"},
		{65, "XPSE"},
		{66, "BATS"},
		{67, "BYXX"},
		{68, "CBSX"},
		{69, "EDGA"},
		{7, "SGX"},
		{70, "EDGX"},
		{71, "FINRA"},
		{72, "BSE"},
		{73, "CHX"},
		{74, "NSX"},
		{75, "PHLX"},
		{8, "KRX"},
		{9, "OSA"},
		{76, "BOURSA KUWAIT"},
		{77, "CBOE EUROPE"},
		{78, "CBOE US"},
		{79, "GMEX"},
		{80, "NYSE_ARCA"},
		{81, "XETRA"},
		{82, "SIX"},
		{83, "MTA"},
		{84, "CSE"},
		{85, "STO"},
		{86, "EURONEXT AMSTERDAM"},
		{87, "EURONEXT PARIS"},
		{88, "EURONEXT BRUSSELS"},
		{89, "NASDAQ HELSINKI"},
		{90, "OSLO BORS"},
		{91, "WIENER BOERSE"},
		{92, "EURONEXT LISBON"},
		{93, "ATHEX"}
	};

		/// <summary>
		/// Stores the directory used for the time zone, the base name lookup and LegacyTable, and
		/// the gateway consulted for isOnly2Requested.
		/// </summary>
		public InstrumentParser(IRouteDirectory parentDecoder, App.Trading.Gateway.ZaltalixGateway parentProcessor)
		{
			this.parentDecoder = parentDecoder;
			this.parentProcessor = parentProcessor;
		}

		/// <summary>
		/// Fields are read in a fixed order. An exception before the try block below propagates to
		/// the caller, while one inside it is logged and the message is returned alone.
		/// </summary>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			Message msg = new InstrumentMessage();
			ProtocolFields fids = ProtocolFields.Instance;
			int instrumentId = fieldSet.GetInt(fids.InstrumentId);
			((InstrumentMessage)msg).Id = instrumentId + "";
			// Base instrument id, later resolved to ForwardBaseInstrument and used as the queue
			// key for options.
			int typeId = fieldSet.GetInt(fids.BaseInstrumentId);
			((InstrumentMessage)msg).LotSize = (int)fieldSet.GetLong(fids.LotSize);
			((InstrumentMessage)msg).LotStep = fieldSet.GetDouble(fids.LotStep);
			((InstrumentMessage)msg).MinimalLot = fieldSet.GetNullableDouble(fids.MinimalLot);
			((InstrumentMessage)msg).MaxLot = fieldSet.GetNullableInt(fids.MaxLot);
			((InstrumentMessage)msg).PointSize = fieldSet.GetDouble(fids.PointSize);
			((InstrumentMessage)msg).Name = fieldSet.GetString(fids.Name);
			((InstrumentMessage)msg).Exp1 = fieldSet.GetString(fids.NameExp1);
			((InstrumentMessage)msg).Exp2 = fieldSet.GetString(fids.NameExp2);
			((InstrumentMessage)msg).AssetName = fieldSet.GetStringOrNull(fids.AssetName);
			((InstrumentMessage)msg).FuturesTickCoast = fieldSet.GetDouble(fids.TickCoast);
			((InstrumentMessage)msg).TradingMode = (TradingMode)fieldSet.GetByte(fids.TradeMode);
			((InstrumentMessage)msg).TradingPositionType = (TradingPositionType)fieldSet.GetByte(fids.TradingPositionType);
			((InstrumentMessage)msg).Descr = fieldSet.GetString(fids.Description);
			((InstrumentMessage)msg).HistoryType = InstrumentMessage.GetLocalHistoryType(fieldSet.GetByte(fids.BarsType));
			((InstrumentMessage)msg).DefaultChartHistoryType = fieldSet.HasField(fids.BarsTypeChart) ? InstrumentMessage.GetLocalHistoryType(fieldSet.GetByte(fids.BarsTypeChart)) : ((InstrumentMessage)msg).HistoryType;
			((InstrumentMessage)msg).TypeId = fieldSet.GetInt(fids.FieldInstrumentTypeId);
			((InstrumentMessage)msg).RoutesSupported = new List<int>(fieldSet.GetInts(fids.RouteIds));
			((InstrumentMessage)msg).TradableRoutes = new List<int>(fieldSet.GetInts(fids.TradeRouteIds));
			((InstrumentMessage)msg).SwapBuy = (fieldSet.GetDouble(fids.SwapBuy));
			((InstrumentMessage)msg).SwapSell = fieldSet.GetDouble(fids.SwapSell);
			((InstrumentMessage)msg).SwapType = (SwapType)(fieldSet.GetInt(fids.SwapMeasure));
			((InstrumentMessage)msg).InstrType = (InstrumentTypeEnum)fieldSet.GetByte(fids.Type);
			((InstrumentMessage)msg).LockedBy = fieldSet.GetString(fids.BrokerIds);
			((InstrumentMessage)msg).TradingBalance = (int)fieldSet.GetByte(fids.ValuedDateBasis);
			((InstrumentMessage)msg).DeliveryMethod = fieldSet.GetNullableByte(fids.DeliveryMethodId);
			// ExerciseStyle and CurPriceSource are assigned only when present, so otherwise they
			// keep whatever InstrumentMessage holds by default.
			if (fieldSet.HasField(fids.ExerciseStyle))
			{
				((InstrumentMessage)msg).ExerciseStyle = ((ExerciseStyleOption)fieldSet.GetByte(fids.ExerciseStyle));
			}
			if(fieldSet.HasField(fids.PriceTypeForRisk))
			{
				((InstrumentMessage)msg).CurPriceSource = (CurPriceSource)fieldSet.GetByte(fids.PriceTypeForRisk);
			}
			// Receives the ExchangeNames lookup result.
			string country = null;
			int? exchangeId = fieldSet.GetNullableInt(fids.ExchangeId);

			((InstrumentMessage)msg).TradingExchange = fieldSet.GetString(fids.FieldTradingExchange);
			((InstrumentMessage)msg).MarketDataExchange = fieldSet.GetString(fids.FieldMarketDataExchange);
			
			// Text exchange fields win; the numeric id is consulted only when TradingExchange is
			// null or empty and the id is present. For example, an empty trading exchange with
			// ExchangeId 3 becomes "LSE", and if the market data exchange is also empty that value
			// is copied there as well.
			if (String.IsNullOrEmpty(((InstrumentMessage)msg).TradingExchange) && exchangeId != null && ExchangeNames.TryGetValue((int)exchangeId, out country))
				((InstrumentMessage)msg).TradingExchange = country;
			// Runs after the id fallback, so MarketDataExchange can inherit a name that came from
			// ExchangeNames.
			if (String.IsNullOrEmpty(((InstrumentMessage)msg).MarketDataExchange))
				((InstrumentMessage)msg).MarketDataExchange = ((InstrumentMessage)msg).TradingExchange;

			((InstrumentMessage)msg).CountryId = (fieldSet.GetInt(fids.FieldCountryId));
			((InstrumentMessage)msg).UseOptionDescription = (fieldSet.GetNullableBool(fids.OptionsUseDesc));
			((InstrumentMessage)msg).MaturityDate = (fieldSet.GetDateTime(fids.MaturityDateValue));
			((InstrumentMessage)msg).FaceValue = (fieldSet.GetLong(fids.FaceValue));
			((InstrumentMessage)msg).CouponRate = (fieldSet.GetFloat(fids.CouponRateValue));
			((InstrumentMessage)msg).CouponCycle = ((CouponCycleOption)fieldSet.GetInt(fids.CouponCycleValue));
			((InstrumentMessage)msg).YieldRate = (fieldSet.GetFloat(fids.YieldRateValue));
			((InstrumentMessage)msg).AccruedInterest = (fieldSet.GetDouble(fids.AccruedInterest));
			((InstrumentMessage)msg).IssueDate = (fieldSet.GetDateTime(fids.IssueDate));
			((InstrumentMessage)msg).QuotingType = (fieldSet.HasField(fids.QuotingType) ? ((QuotingType)(fieldSet.GetByte(fids.QuotingType))) : QuotingType.None);
			((InstrumentMessage)msg).OptionTradingStyle = (fieldSet.HasField(fids.OptionTradingStyle) ? ((OptionTradingStyleEnum)(fieldSet.GetByte(fids.OptionTradingStyle))) : OptionTradingStyleEnum.OptionStyleKindUnset);

			((InstrumentMessage)msg).VolumeHistoryMode = (((InstrumentMessage)msg).InstrType == InstrumentTypeEnum.FOREX || ((InstrumentMessage)msg).InstrType == InstrumentTypeEnum.FUTURES || ((InstrumentMessage)msg).InstrType == InstrumentTypeEnum.INDICES || ((InstrumentMessage)msg).InstrType == InstrumentTypeEnum.PORTFOLIO) ? VolumeHistoryMode.Actual : VolumeHistoryMode.TickCount;
			((InstrumentMessage)msg).TradeSessionStatusId = fieldSet.GetNullableInt(fids.TradeSessionStatusId);
			((InstrumentMessage)msg).ExchangeSessionName = fieldSet.GetStringOrNull(fids.ExchangeSessionName);
			((InstrumentMessage)msg).LanguageAliases = ParseLanguageAliases(fieldSet);
			// LastTradeDate keeps its previous value when absent, unlike MaturityDate and
			// IssueDate above, which are read unconditionally.
			if (fieldSet.HasField(fids.LastTradeDateValue))
				((InstrumentMessage)msg).LastTradeDate = fieldSet.GetDateTime(fids.LastTradeDateValue);
			((InstrumentMessage)msg).InstrumentIndustry = fieldSet.GetStringOrNull(fids.FieldValueInstrumentIndustry);
			((InstrumentMessage)msg).InstrumentSector = fieldSet.GetStringOrNull(fids.FieldValueInstrumentSector);
			((InstrumentMessage)msg).SectorCustomListId = fieldSet.GetValueAs<int?>(fids.FieldValueInstrumentSectorCustomListId);
			((InstrumentMessage)msg).IndustryCustomListId = fieldSet.GetValueAs<int?>(fids.FieldValueInstrumentIndustryCustomListId);
			((InstrumentMessage)msg).ShortPositionInterest = fieldSet.GetNullableDouble(fids.FieldShortPositionInterest);
			((InstrumentMessage)msg).DailyAvailableForShort = fieldSet.GetNullableDouble(fids.FieldDailyAvailableForShort);
			((InstrumentMessage)msg).SaveQuotesHistory = fieldSet.GetNullableBool(fids.FieldSaveQuotesHistory);
			((InstrumentMessage)msg).UseSessionPeriodForIntradayChart = fieldSet.GetNullableBool(fids.FieldUseSessionPeriod);

			// The data source tradable id is kept as a string and left unset when absent, whereas
			// ParseTradableId turns a missing id into "-1".
			long? dataSourceTradableId = fieldSet.GetNullableLong(fids.FieldDataSourceTrInstrId);
			if (dataSourceTradableId.HasValue)
				((InstrumentMessage)msg).DataSourceTradableId = dataSourceTradableId.Value.ToString();
			((InstrumentMessage)msg).DataSourceRouteId = fieldSet.GetNullableInt(fids.FieldDataSourceRouteId);
			// Instrument-level price limits are assigned only when present; per-contract entries
			// instead default to -1 in ParseInstrumentDates.
			if (fieldSet.HasField(fids.PriceLowLimit))
				((InstrumentMessage)msg).LowLimit = fieldSet.GetDouble(fids.PriceLowLimit);
			if (fieldSet.HasField(fids.PriceHiLimit))
				((InstrumentMessage)msg).HightLimit = fieldSet.GetDouble(fids.PriceHiLimit);
			if (fieldSet.HasField(fids.PriceLimitMesure))
				((InstrumentMessage)msg).PriceLimitMeasure = ((global::Trading.PriceLimits.ResultCode)fieldSet.GetByte(fids.PriceLimitMesure));
			if (fieldSet.HasField(fids.TradeSessionId))
				((InstrumentMessage)msg).TradingSessionsId = fieldSet.GetInt(fids.TradeSessionId);
			// The zone is resolved lazily here rather than in the constructor, so a TimeZoneParser
			// message that arrives before the first instrument still shapes it.
			if (ServerTimeZone == null)
				ServerTimeZone = GetServerTimeZone(parentDecoder);
			((InstrumentMessage)msg).InstrDateSettingsList.AddRange(
				ParseInstrumentDates(fieldSet: fieldSet, decoder: parentDecoder, ServerTimeZone: ServerTimeZone, instrumentPointSize: ((InstrumentMessage)msg).PointSize)
			);
			// Runs after the list is filled and hands the parsed contract settings to OrderDetails
			// together with the raw field set.
			OrderDetails.ApplyInstrDateSettings(fieldSet, parentDecoder, ((InstrumentMessage)msg).InstrDateSettingsList);

			// Group 40 is read as variable tick rows and built with the instrument point size;
			// contract entries repeat this with their own point size when they have one.
			List<VariableTickGroupFields> variableTick = fieldSet.GetGroups<VariableTickGroupFields>(40);
			((InstrumentMessage)msg).VariableTickList = VariableTickGroupFields.BuildVariableTicks(variableTick, ((InstrumentMessage)msg).PointSize);

			// Group 11 holds key/value pairs. The dictionary is created only when at least one
			// pair exists, and a repeated key keeps the last value.
			List<KeyValueEntry> fields = fieldSet.GetGroups<KeyValueEntry>(11);
			if (fields.Count > 0)
			{
				Dictionary<string, string> fieldsDict = ((InstrumentMessage)msg).AdditionalFields = new Dictionary<string, string>();
				foreach (KeyValueEntry f in fields)
				{
					string name = f.GetKey();
					string value = f.GetValue();
					fieldsDict[name] = value;
				}
			}

			((InstrumentMessage)msg).ForwardBaseInstrument = parentDecoder.LookupName(typeId);
			((InstrumentMessage)msg).ForwardBaseInstrumentID = typeId;
			// Records this instrument's name under its id, overwriting any earlier entry, before
			// the option queue is checked.
			parentDecoder.LegacyTable[instrumentId] = ((InstrumentMessage)msg).Name;
			((InstrumentMessage)msg).ISIN = fieldSet.GetString(fids.Isin);
			((InstrumentMessage)msg).TradableId = ParseTradableId(fieldSet);
			((InstrumentMessage)msg).LogoAddress = fieldSet.GetString(fids.FieldInstrumentLogoAddress);
			((InstrumentMessage)msg).MarketCap = fieldSet.GetDouble(fids.FieldMarketCap);
			((InstrumentMessage)msg).PretradeRiskInfos = PretradeRiskFields.BuildPretradeRisks(fieldSet);
			((InstrumentMessage)msg).IsAllowCustomSLTPTriggerPrice = fieldSet.GetBool(fids.FieldAllowCustomSlTpTriggerPrice);
			// Decides what to return: the options this instrument releases, nothing for options
			// still waiting or of an unsupported type, or this message alone.
			try
			{
				//handling directions
				if (WaitingDirectionsMessages.ContainsKey(instrumentId))
				{
					// This instrument is the base of every queued option. Each option gets its
					// name, the instrument goes first, and the queue entry is dropped. For
					// example, options 501 and 502 waiting on base 100 make the call for 100
					// return 100, 501, 502. The base itself is then returned without the checks
					// below.
					var toReturn = WaitingDirectionsMessages[instrumentId];
					for (int i = 0; i < toReturn.Count; i++)
						toReturn[i].ForwardBaseInstrument = ((InstrumentMessage)msg).Name;
					toReturn.Insert(0, (InstrumentMessage)msg);
					WaitingDirectionsMessages.Remove(instrumentId);
					return toReturn.ToArray();
				}
				// An option whose base id is set, differs from its own id and has no known base
				// name yet is queued under that base id, with ReqerenceId taken from RequestId or
				// 0.
				if (typeId >= 0 && String.IsNullOrEmpty(((InstrumentMessage)msg).ForwardBaseInstrument) && typeId != instrumentId && ((InstrumentMessage)msg).InstrType == InstrumentTypeEnum.OPTIONS)
				{
					((InstrumentMessage)msg).ReqerenceId = fieldSet.GetNullableInt(fids.RequestId) ?? 0;
					if (WaitingDirectionsMessages.ContainsKey(typeId))
						WaitingDirectionsMessages[typeId].Add((InstrumentMessage)msg);
					else
						WaitingDirectionsMessages[typeId] = new List<InstrumentMessage>() { (InstrumentMessage)msg };
					// When isOnly2Requested is true the option is also returned now, yet it stays
					// in the queue and comes back again with its base.
					if (!parentProcessor.isOnly2Requested)
						return new Message[] { };
				}
				// Options with base id -1 were never queued above and are dropped here.
				if (((InstrumentMessage)msg).InstrType == InstrumentTypeEnum.OPTIONS && typeId == -1)
				{
					return new Message[] { };
				}

				// A type byte with no InstrumentTypeEnum member is logged at error level and
				// yields no message.
				if (!Enum.IsDefined(typeof(InstrumentTypeEnum), (int)((InstrumentMessage)msg).InstrType))
				{
					Utils.LogDebug("Not supported instrument: " + ((InstrumentMessage)msg).Id, cr.LogLevel.Error);
					return new Message[] { };
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed; control falls through and the message is
				// returned, even if it was already queued.
				Utils.LogDebug(ex);
			}
			return new Message[] { msg };
		}

		/// <summary>
		/// Builds one InstrDateSettings per row of group 26 and converts every date from UTC to the
		/// given server zone. Rows whose variable ticks include a negative point size are parsed in
		/// full and then left out. Some missing values fall back to the parent: TradingMode reads
		/// the parent's TradeMode, and variable ticks use the parent point size when the row has
		/// none.
		/// </summary>
		internal static List<InstrDateSettings> ParseInstrumentDates(FieldSet fieldSet, IRouteDirectory decoder, TimeZoneInfo ServerTimeZone, double instrumentPointSize)
		{
			ProtocolFields Fids = ProtocolFields.Instance;
			List<InstrDateSettings> instrDateSettingsList = new List<InstrDateSettings>();
			List<FieldSet> fss = fieldSet.GetGroups(26);
			foreach (FieldSet fs in fss)
			{
				InstrDateSettings instrDateSettings = new InstrDateSettings();
				instrDateSettings.DeliveryStatus = fs.GetInt(Fids.ContractDeliveryStatus);
				bool showDayForFutures = fs.GetBool(Fids.UseExpiredDateOnTicker);
				instrDateSettings.ShowDayForFutures = showDayForFutures;
				// With a maturity date present, maturity and expiration are kept separate. When
				// UseExpiredDateOnTicker is true, the contract month date is maturity shifted by
				// the difference in day numbers. For example, maturity on day 10 and expiration on
				// day 17 give day 17 of maturity's month, at maturity's time of day. A shift past
				// the month end rolls into the next month.
				if (fs.HasField(Fids.MaturityDate))
				{
					instrDateSettings.MaturityDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.MaturityDate), ServerTimeZone);
					instrDateSettings.ExpirationDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.ContractMonthDate), ServerTimeZone);
					instrDateSettings.ContractMonthDate = showDayForFutures ? instrDateSettings.MaturityDate.AddDays(instrDateSettings.ExpirationDate.Day - instrDateSettings.MaturityDate.Day) : instrDateSettings.MaturityDate;
				}
				else
				{
					// Without a maturity date, all three dates take the contract month date.
					instrDateSettings.MaturityDate = instrDateSettings.ExpirationDate = instrDateSettings.ContractMonthDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.ContractMonthDate), ServerTimeZone);
				}
				instrDateSettings.LastTradeDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.LastTradeDate), ServerTimeZone);
				instrDateSettings.SettlementDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.SettlementDate), ServerTimeZone);
				instrDateSettings.NoticeDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.NoticeDate), ServerTimeZone);
				instrDateSettings.FirstTradeDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.FirstTradeDate), ServerTimeZone);
				instrDateSettings.AutoCloseDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.AutoCloseDate), ServerTimeZone);
				if (fs.HasField(Fids.UnderlierDate))
					instrDateSettings.UnderlierDate = TimeZoneInfo.ConvertTimeFromUtc(fs.GetDateTime(Fids.UnderlierDate), ServerTimeZone);
				if (fs.HasField(Fids.UnderlierContractTradableInstrumentId))
					instrDateSettings.UnderlierTradableId = fs.GetLong(Fids.UnderlierContractTradableInstrumentId) + "";
				instrDateSettings.IsContinious = fs.GetBool(Fids.IsContiniousContract);
				// -1 stands for a limit missing from the row.
				instrDateSettings.LowLimit = fs.HasField(Fids.PriceLowLimit) ? fs.GetDouble(Fids.PriceLowLimit) : -1;
				instrDateSettings.HightLimit = fs.HasField(Fids.PriceHiLimit) ? fs.GetDouble(Fids.PriceHiLimit) : -1;
				if (fs.HasField(Fids.PriceLimitMesure))
					instrDateSettings.PriceLimitMeasure = ((global::Trading.PriceLimits.ResultCode)fs.GetByte(Fids.PriceLimitMesure));
				// A row without its own TradeMode takes the parent field set's value.
				instrDateSettings.TradingMode = (TradingMode)(fs.HasField(Fids.TradeMode) ? fs.GetByte(Fids.TradeMode) : fieldSet.GetByte(Fids.TradeMode));
				if (fs.HasField(Fids.CheckIntrinsicValue))
					instrDateSettings.CheckIntrinsic =  fs.GetDouble(Fids.CheckIntrinsicValue);
				instrDateSettings.FutureAliasName = fs.GetStringOrNull(Fids.Name);
				// ParseTradableId gives "-1" when the row has no tradable id.
				instrDateSettings.TradableID = ParseTradableId(fs);
				instrDateSettings.Underlier = fs.GetStringOrNull(Fids.Underlier);
				instrDateSettings.StrikePricesList = OrderDetails.ToStrikePriceSettings(fs);
				instrDateSettings.ContractID = fs.GetLong(Fids.ContractId);
				// Lot size, point size, lot step and tick cost stay null when absent, unlike the
				// instrument-level reads.
				instrDateSettings.LotSize = fs.GetNullableLong(Fids.LotSize);
				instrDateSettings.PointSize = fs.GetNullableDouble(Fids.PointSize);
				instrDateSettings.LotStep = fs.GetNullableDouble(Fids.LotStep);
				instrDateSettings.FuturesTickCoast = fs.GetNullableDouble(Fids.TickCoast);
				instrDateSettings.Description = fs.GetString(Fids.Description);
				instrDateSettings.TradeSessionStatusId = fs.GetNullableInt(Fids.TradeSessionStatusId);
				instrDateSettings.ExchangeSessionName = fs.GetStringOrNull(Fids.ExchangeSessionName);
				instrDateSettings.ISIN = fs.GetString(Fids.Isin);
				if (fs.HasField(Fids.MinimalLot))
					instrDateSettings.MinimalLot = fs.GetDouble(Fids.MinimalLot);
				if (fs.HasField(Fids.MaxLot))
					instrDateSettings.MaximalLot = fs.GetInt(Fids.MaxLot);

				List<VariableTickGroupFields> variableTick = fs.GetGroups<VariableTickGroupFields>(40);
				if (variableTick.Count > 0)
				{
					// An empty group leaves VariableTicks null, which passes the check below.
					instrDateSettings.VariableTicks = VariableTickGroupFields.BuildVariableTicks(variableTick, instrDateSettings.PointSize.HasValue ? instrDateSettings.PointSize.Value : instrumentPointSize);
				}
				else
				{
					instrDateSettings.VariableTicks = null;
				}

				// A single tick with a negative PointSize rejects the whole row.
				bool variableTickCoefficientsIsGood = true;
				if (instrDateSettings.VariableTicks != null)
				{
					foreach (VariableTick vt in instrDateSettings.VariableTicks)
					{
						if (vt.PointSize < 0)
						{
							variableTickCoefficientsIsGood = false;
							break;
						}
					}
				}
				// Same key/value handling as at instrument level: the dictionary is created only
				// when pairs exist, and the last value for a key wins.
				List<KeyValueEntry> fields = fs.GetGroups<KeyValueEntry>(11);
				if (fields.Count > 0)
				{
					instrDateSettings.AdditionalFields = new Dictionary<string, string>();
					foreach (KeyValueEntry f in fields)
					{
						string name = f.GetKey();
						string value = f.GetValue();
						instrDateSettings.AdditionalFields[name] = value;
					}
				}

				if (variableTickCoefficientsIsGood)
				{
					instrDateSettingsList.Add(instrDateSettings);
				}
			}
			return instrDateSettingsList;
		}

		/// <summary>
		/// Returns null when group 63 is empty; otherwise maps each language code to its name and
		/// to its description, which may be null. A repeated language keeps the last row.
		/// </summary>
		internal static InstrumentLanguageAliases ParseLanguageAliases(FieldSet fieldSet)
		{
			List<FieldSet> fss = fieldSet.GetGroups(63);
			int length = fss.Count;
			if (length == 0)
				return null;

			ProtocolFields Fids = ProtocolFields.Instance;
			InstrumentLanguageAliases languageAliases = new InstrumentLanguageAliases();
			foreach (FieldSet fs in fss)
			{
				string lang = fs.GetString(Fids.Lang);
				string instrumentName = fs.GetString(Fids.Name);
				string instrumentDescription = fs.GetStringOrNull(Fids.Description);

				languageAliases.LangAliases[lang] = instrumentName;
				languageAliases.LangDescription[lang] = instrumentDescription;
			}
			return languageAliases;

		}

		/// <summary>
		/// A missing id becomes the string "-1" rather than null, so callers always get a string.
		/// </summary>
		internal static string ParseTradableId(FieldSet fieldSet)
		{
			ProtocolFields Fids = ProtocolFields.Instance;
			long? id = fieldSet.GetNullableLong(Fids.TradableInstrumentId);
			if (!id.HasValue)
				return "-1";
			return id.Value.ToString();
		}
	}
}
