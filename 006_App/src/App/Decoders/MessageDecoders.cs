/*
 * Decoders that each implement IMessageConverter by turning one parsed field set into an array of
 * message objects. That array usually holds one message, holds one per request group in
 * MultiItemDecoder, and is empty in EmptyMessageDecoder2. Most decoders read scalar fields through
 * the shared ProtocolFields instance, walk repeating groups fetched by numeric group id, and map
 * absent nullable fields to null or to fixed defaults. Four decoders take a
 * Gateway.IRouteDirectory from their creator; OrderTypeTifDecoder and ItemDictionaryDecoder write
 * route names and instrument references into it, so later messages can reuse names learned from
 * earlier ones. TradingCalendarDecoder and OrderTypeTifDecoder also parse compact delimited
 * strings into schedules and lookup tables.
 */
using com.TalnoNor.Trading.message;
using System;
using System.Collections.Generic;
using System.Linq;


namespace App.Decoders
{
	/// <summary>
	/// Builds a report request message from its top-level name, id and filter, plus one ReportParam
	/// for each entry of repeating group 56, added in the order GetGroups returns them.
	/// </summary>
	internal class ReportParamsDecoder : IMessageConverter
	{
		/// <summary>
		/// Cached once at construction, whereas the other decoders fetch ProtocolFields.Instance on
		/// each call.
		/// </summary>
		private FieldModel.ProtocolFields fields;

		public ReportParamsDecoder()
		{
			fields = FieldModel.ProtocolFields.Instance;
		}

		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			App.Alerts.ReportRequestMessage message = new App.Alerts.ReportRequestMessage();
			message.ReportName = fieldSet.GetString(fields.Name);
			// The long id is narrowed with an explicit int cast to fit ReportId, and the filter
			// byte is cast straight to the enum with no range check.
			message.ReportId = (int)fieldSet.GetLong(fields.Id);
			message.Filter = (App.Alerts.ReportFilter)fieldSet.GetByte(fields.Type);
			foreach (FieldModel.FieldSet group in fieldSet.GetGroups(56))
			{
				App.Alerts.ReportParam param = new App.Alerts.ReportParam();
				param.ParamName = group.GetString(fields.Name);
				param.ParamType = (com.TalnoNor.Trading.AllowedReportParamType)group.GetByte(fields.Type);
				param.ParamValue = group.GetString(fields.Params);
				message.ReportParams.Add(param);
			}
			return new Message[]
			{
				message
			};
		}
	}

	/// <summary>
	/// Decodes a risk plan from its plan id and optional name, then builds one RiskPlanData for
	/// each entry of group 44; each entry is keyed by a RouteKey and filled by FillRiskPlanItem.
	/// </summary>
	internal class RiskPlanDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			App.Alerts.RiskPlanMessage message = new App.Alerts.RiskPlanMessage();
			message.PlanId = fieldSet.GetLong(fields.RiskPlanId);
			message.PlanName = fieldSet.GetStringOrNull(fields.Name);
			foreach (FieldModel.FieldSet group in fieldSet.GetGroups(44))
			{
				com.TalnoNor.Trading.message.RiskPlanData data = new com.TalnoNor.Trading.message.RiskPlanData();
				// Every key part is optional and stays null when its field is absent, so the
				// RouteKey can hold a partial key. For example, route 7 with all other parts
				// absent gives (7, null, null, null, null).
				int? routeId = group.GetNullableInt(fields.RouteId);
				int? instrumentTypeId = group.GetNullableInt(fields.FieldInstrumentTypeId);
				string instrumentId;
				// The instrument id arrives as an int but the key takes a string, so a present
				// value is formatted with ToString (42 becomes "42") and an absent one stays null.
				if (!group.GetNullableInt(fields.InstrumentId).HasValue)
				{
					instrumentId = null;
				}
				else
				{
					int id;
					id = (group.GetNullableInt(fields.InstrumentId).GetValueOrDefault());
					instrumentId = id.ToString();
				}
				long? contractId = group.GetNullableLong(fields.ContractId);
				long value;
				string tradableInstrumentId;
				// Same null-preserving string conversion for the tradable instrument id, here from
				// a long.
				if (!group.GetNullableLong(fields.TradableInstrumentId).HasValue)
				{
					tradableInstrumentId = null;
				}
				else
				{
					value = (group.GetNullableLong(fields.TradableInstrumentId).GetValueOrDefault());
					tradableInstrumentId = value.ToString();
				}

				data.RiskPlanDataKey = new OrderTypes.RouteKey(routeId, instrumentTypeId, instrumentId, contractId, tradableInstrumentId);
				// The entry is added to the plan before FillRiskPlanItem populates data.Item from
				// the same group.
				message.PlanItems.Add(data);
				FillRiskPlanItem(group, data.Item);
			}
			return new Message[]
			{
				message
			};
		}

		/// <summary>
		/// Copies one plan entry's risk settings into the item. Most settings use nullable getters,
		/// so an absent field yields null rather than false or zero.
		/// </summary>
		private void FillRiskPlanItem(FieldModel.FieldSet fieldSet, com.TalnoNor.Trading.cache.RiskPlanItem item)
		{
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			item.ProductType = (com.TalnoNor.Trading.cache.ProductType)fieldSet.GetByte(fields.ProductType);
			item.MarginCoefficient = fieldSet.GetNullableDouble(fields.MarginCoef);
			item.IsShortable = fieldSet.GetNullableBool(fields.IsShortable);
			item.IsPositionCloseOnly = fieldSet.GetNullableBool(fields.FieldPositionCloseOnly);
			int? marginTypeValue = fieldSet.GetNullableInt(fields.MarginType);
			com.TalnoNor.Trading.cache.MarginTypes? marginType;
			// An absent margin type stays null; a present int is cast to MarginTypes without
			// checking that it names a defined member.
			if (!marginTypeValue.HasValue)
			{
				marginType = null;
			}
			else
			{
				marginType = (com.TalnoNor.Trading.cache.MarginTypes)marginTypeValue.GetValueOrDefault();
			}
			item.CalculateMarginType = marginType;
			// Only a present flag sets HedgedMarginCallSize: byte 1 yields 1.0 and any other byte
			// yields -1.0. When the field is absent, the item's existing value is left as it was.
			if (fieldSet.HasField(fields.IsHedgedMarginSize))
			{
				item.HedgedMarginCallSize = (double)(fieldSet.GetByte(fields.IsHedgedMarginSize) == 1 ? 1 : -1);
			}
			item.HedgedMarginCallCoeff = fieldSet.GetNullableDouble(fields.HedgedMarginCallCoeff);
			// Each entry of group 32 becomes one MarginCoefficients value appended to
			// MarginCoeficientList in group order; null entries are skipped.
			foreach (FieldModel.FieldSet group in fieldSet.GetGroups(32))
			{
				if (group != null)
				{
					com.TalnoNor.Trading.cache.MarginCoefficients coefficients;
					coefficients = default(com.TalnoNor.Trading.cache.MarginCoefficients);
					coefficients.Futures_WARN_MARGINGSIZE = group.GetDouble(fields.FieldWarnMarginSize);
					coefficients.Futures_HOLD_MARGINGSIZE = group.GetDouble(fields.HoldMarginSize);
					coefficients.Futures_INIT_MARGINGSIZE = group.GetDouble(fields.InitMarginSize);
					coefficients.Futures_WARN_MARGINGSIZE_OVERNIGHT = group.GetDouble(fields.FieldWarnMarginSizeOvernight);
					coefficients.Futures_INIT_MARGINGSIZE_OVERNIGHT = group.GetDouble(fields.InitMarginSizeOvernight);
					coefficients.Futures_HOLD_MARGINGSIZE_OVERNIGHT = group.GetDouble(fields.HoldMarginSizeOvernight);
					coefficients.Futures_WARN_MARGINGSIZE_SHORT = group.GetDouble(fields.FieldWarnMarginSizeShort);
					coefficients.Futures_INIT_MARGINGSIZE_SHORT = group.GetDouble(fields.InitMarginSizeShort);
					coefficients.Futures_HOLD_MARGINGSIZE_SHORT = group.GetDouble(fields.HoldMarginSizeShort);
					coefficients.Futures_WARN_MARGINGSIZE_OVERNIGHT_SHORT = group.GetDouble(fields.FieldWarnMarginSizeOvernightShort);
					coefficients.Futures_INIT_MARGINGSIZE_OVERNIGHT_SHORT = group.GetDouble(fields.InitMarginSizeOvernightShort);
					coefficients.Futures_HOLD_MARGINGSIZE_OVERNIGHT_SHORT = group.GetDouble(fields.HoldMarginSizeOvernightShort);
					coefficients.Futures_VAR_COEFF = group.GetDouble(fields.VarCoeff);
					coefficients.Futures_USE_VAR_ONLY_INTRADAY = group.GetBool(fields.UseVarOnlyIntraday);
					coefficients.Futures_VAR_COEFF_APPLYING = group.GetByte(fields.VarCoeffApplying);
					item.MarginCoeficientList.Add(coefficients);
				}
			}
			com.TalnoNor.Trading.cache.MarginModes? marginMode;
			// Same null-preserving enum mapping as the margin type, but the byte is widened to int
			// before the cast.
			byte? marginModeValue = fieldSet.GetNullableByte(fields.MarginMode);
			if (!marginModeValue.HasValue)
			{
				marginMode = null;
			}
			else
			{
				marginMode = (com.TalnoNor.Trading.cache.MarginModes?)(int)marginModeValue.GetValueOrDefault();
			}
			item.MarginMode = marginMode;
			item.UseOvernightMargin = fieldSet.GetNullableBool(fields.UseOvernightMargin);
			item.UseLongShortMargin = fieldSet.GetNullableBool(fields.UseLongShortMargin);
			item.UseOpenPriceInMargin = fieldSet.GetNullableBool(fields.IsOpenPriceInMargin);
			decimal? minLot;
			// MinimalLot arrives as a double while MinLot is decimal; the explicit conversion
			// throws OverflowException for NaN, infinity or values outside decimal's range.
			double? minimalLot = fieldSet.GetNullableDouble(fields.MinimalLot);
			if (!minimalLot.HasValue)
			{
				minLot = null;
			}
			else
			{
				minLot = (decimal?)minimalLot.GetValueOrDefault();
			}
			item.MinLot = minLot;
			item.MaxLot = fieldSet.GetNullableInt(fields.MaxLot);
			item.MaxPositionQtyPerSymbol = fieldSet.GetNullableInt(fields.MaxPositionQtyPerSymbol);
			item.UseSameCrossPriceForOpenClose = fieldSet.GetNullableBool(fields.UseSameCrossPriceForOpenClose);
			item.UseUnsettledProfitAndOpenProfitInMarginAvailable = fieldSet.GetNullableBool(fields.UseUnsettledProfit);
			item.UseUnsettledCashForStocksInMarginAvailable = fieldSet.GetNullableBool(fields.UseUnsettledProfitForStocks);
			item.UseUnsettledNegativeStockOperationInWA = fieldSet.GetNullableBool(fields.UseUnsettledNegativeStockOperationInWa);
			item.UseUnsettledPositiveStockOperationInWA = fieldSet.GetNullableBool(fields.UseUnsettledPositiveStockOperationInWa);
			item.UseUnsettledProfitInWA = fieldSet.GetNullableBool(fields.UseUnsettledProfitInWa);
			item.UseUnsettledCollateralInMA = fieldSet.GetNullableBool(fields.UseUnsettledCollateralInMa);
			item.UseUnsettledCollateralInWA = fieldSet.GetNullableBool(fields.UseUnsettledCollateralInWa);
			item.IsPositionCloseOnly = fieldSet.GetNullableBool(fields.FieldPositionCloseOnly);
			item.AllowOvernightTrading = fieldSet.GetNullableBool(fields.AllowOvernightTrading);
			item.AllowToWithdrawUnrealizedProfit = fieldSet.GetNullableBool(fields.FieldAllowWithdrawUnrealizedProfit);
		}
	}

	/// <summary>
	/// Decodes a risk warning message from four scalar fields of the set.
	/// </summary>
	internal class TradingParamDecoder : IMessageConverter
	{
		private Gateway.IRouteDirectory routeDirectory;

		internal TradingParamDecoder(Gateway.IRouteDirectory parentDecoder)
		{
			routeDirectory = parentDecoder;
		}

		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			App.Alerts.RiskWarningMessage message = new App.Alerts.RiskWarningMessage();
			message.WarningCount = fieldSet.GetInt(fields.AccountId);
			message.Text = fieldSet.GetString(fields.Text);
			message.Kind = fieldSet.GetByte(fields.Type);
			message.Level = fieldSet.GetByte(fields.RiskWarnLevel);
			return new Message[]
			{
				message
			};
		}
	}

	/// <summary>
	/// Decodes a route's order-type and time-in-force settings and keeps the shared route
	/// directory's id and name maps in step with each decoded route.
	/// </summary>
	internal class OrderTypeTifDecoder : IMessageConverter
	{
		private Gateway.IRouteDirectory routeDirectory;

		public OrderTypeTifDecoder(Gateway.IRouteDirectory parentDecoder)
		{
			routeDirectory = parentDecoder;
		}

		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			Messages2.OrderTypeTifMessage message = new Messages2.OrderTypeTifMessage();
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			// ActiveFlag and TradeMode share rawValue: each byte is widened to int when present
			// and stays null when absent.
			int? activeFlag;
			byte? rawValue = fieldSet.GetNullableByte(fields.ActiveFlag);
			if (!rawValue.HasValue)
			{
				activeFlag = null;
			}
			else
			{
				activeFlag = (int?)rawValue.GetValueOrDefault();
			}
			message.SetActiveFlag(activeFlag);
			message.SetName(fieldSet.GetString(fields.Name));
			message.SetHolidays(fieldSet.GetString(fields.Holidays));
			message.ServerIds = fieldSet.GetString(fields.ServerIds);
			int? tradeMode;
			rawValue = fieldSet.GetNullableByte(fields.TradeMode);
			if (!rawValue.HasValue)
			{
				tradeMode = null;
			}
			else
			{
				tradeMode = (int?)rawValue.GetValueOrDefault();
			}
			message.TradeMode = tradeMode;
			List<TalnoNor.Messages.ClusterNodeGroup> list = fieldSet.GetGroups<TalnoNor.Messages.ClusterNodeGroup>(30);
			List<int> list2 = new List<int>();
			// Node groups may repeat a node id, and this pass keeps the first group for each id
			// while list2 records the ids already seen. RemoveAt shifts the tail left, so i is
			// decremented to revisit the same index. For example, node ids [3, 5, 3, 8] leave [3,
			// 5, 8].
			for (int i = 0; i < list.Count; i++)
			{
				if (list2.Contains(list[i].GetNodeId()))
				{
					list.RemoveAt(i--);
				}
				else
				{
					list2.Add(list[i].GetNodeId());
				}
			}
			// Every entry of group 73 adds its Text to the message's text list, in group order.
			foreach (FieldModel.FieldSet textGroup in fieldSet.GetGroups<FieldModel.FieldSet>(73))
			{
				string text = textGroup.GetString(fields.Text);
				message.GetTexts().Add(text);
			}
			message.NodeGroups = list;
			message.RouteId = fieldSet.GetInt(fields.RouteId);
			message.SetTypeModification(fieldSet.GetNullableBool(fields.TypeModification));
			message.SetAmountModification(fieldSet.GetNullableBool(fields.AmountModification));
			message.SetTifModification(fieldSet.GetNullableBool(fields.TifModification));
			message.SetPriceModification(fieldSet.GetNullableBool(fields.PriceModification));
			message.SetOperationTypeModification(fieldSet.GetNullableBool(fields.OperaionTypeModification));
			message.SetExpirationDateModification(fieldSet.GetNullableBool(fields.ExpirationDateModification));
			message.IsNewsRoute = fieldSet.GetNullableBool(fields.IsNewsRoute);
			// An absent ClientShowMode becomes 0.
			message.ClientShowMode = (fieldSet.GetNullableInt(fields.ClientShowMode) ?? 0);
			int? dayBarUpdateMode = fieldSet.GetNullableInt(fields.DayBarUpdateMode);
			int num;
			// Only a DayBarUpdateMode of exactly 1 turns UpdateDayBar on; an absent value or any
			// other number, such as 2, turns it off.
			if (dayBarUpdateMode.HasValue && dayBarUpdateMode.Value == 1)
			{
				num = 1;
			}
			else
			{
				num = 0;
			}
			message.UpdateDayBar = ((byte)num != 0);
			// A null or empty TIF string, or one whose parsing throws, leaves TifsForOrderTypes
			// null.
			message.TifsForOrderTypes = ParseTifsForOrderTypes(fieldSet.GetString(fields.TifsForOrderTypes));
			message.SetSortedMd(fieldSet.GetNullableBool(fields.FieldSortedMd));
			// A named route records its name in both directions, overwriting earlier entries, so
			// if two routes share a name NameToId keeps the later id. A route that arrives without
			// a name takes the name last recorded for its id, if there is one; otherwise its name
			// stays as read.
			if (!string.IsNullOrEmpty(message.GetName()))
			{
				routeDirectory.IdToName[message.RouteId] = message.GetName();
				routeDirectory.NameToId[message.GetName()] = message.RouteId;
			}
			else
			{
				string text;
				if (routeDirectory.IdToName.TryGetValue(message.RouteId, out text))
				{
					message.SetName(text);
				}
			}
			// QuoteRouteId is assigned only when the field is present; otherwise the message keeps
			// its own default.
			if (fieldSet.HasField(fields.QuoteRouteId))
			{
				message.QuoteRouteId = fieldSet.GetInt(fields.QuoteRouteId);
			}
			return new Message[]
			{
				message
			};
		}

		/// <summary>
		/// Parses "type:tif,tif;type:tif" into a map from order-type code to validity codes,
		/// converting both sides through OrderEntryMessage. Entries without ':' or with a
		/// non-numeric type are skipped, non-numeric TIFs are dropped, and a repeated type appends
		/// to the same list. For example, "1:2,3;1:4" gives a single key, ToOrderTypeCode(1),
		/// holding ToValidityCode of 2, 3 and 4 in that order. Any exception returns null instead
		/// of a partial map.
		/// </summary>
		private Dictionary<int, List<int>> ParseTifsForOrderTypes(string stTifsForOrderTypes)
		{
			if (string.IsNullOrEmpty(stTifsForOrderTypes))
			{
				return null;
			}
			try
			{
				Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
				if (!string.IsNullOrEmpty(stTifsForOrderTypes))
				{
					string[] array = stTifsForOrderTypes.Split(new char[]
					{
						';'
					});
					foreach (string value in array)
					{
						int num = value.IndexOf(':');
						if (num >= 0)
						{
							string value2 = value.Substring(0, num);
							int num2 = -1;
							if (!int.TryParse(value2, out num2))
							{
								continue;
							}
							int key = TalnoNor.Messages.OrderEntryMessage.ToOrderTypeCode((byte)num2);
							List<int> list = null;
							if (dictionary.ContainsKey(key))
							{
								list = dictionary[key];
							}
							else
							{
								list = new List<int>();
								dictionary[key] = list;
							}
							// Everything after the first ':' is the TIF list. An empty list such
							// as "1:" still creates the key, with no codes in it.
							string[] array2 = value.Substring(num + 1, value.Length - (num + 1)).Split(new char[]
							{
								','
							});
							for (int i = 0; i < array2.Length; i++)
							{
								int value3 = -1;
								if (int.TryParse(array2[i], out value3))
								{
									list.Add(TalnoNor.Messages.OrderEntryMessage.ToValidityCode((byte)value3));
								}
							}
						}
					}
					// The combined entries are derived only after all explicit entries are in,
					// because they intersect the lists built above.
					AddCombinedOrderTypeTifs(dictionary);
				}
				return dictionary;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Derives two keys from intersections with key 10030: its list intersected with 10073
		/// becomes 10076, and intersected with 10033 becomes -99999. Nothing is added when 10030 is
		/// missing or null. Intersect keeps distinct values in the order of the 10030 list, so [1,
		/// 2, 2, 3] with [3, 2] gives [2, 3]. Any list already stored under a target key is
		/// replaced.
		/// </summary>
		private void AddCombinedOrderTypeTifs(Dictionary<int, List<int>> DictOrderTypeTifs)
		{
			List<int> value;
			if (!DictOrderTypeTifs.TryGetValue(10030, out value) || value == null)
			{
				return;
			}
			List<int> value2;
			bool flag = DictOrderTypeTifs.TryGetValue(10073, out value2);
			List<int> value3;
			bool flag2 = DictOrderTypeTifs.TryGetValue(10033, out value3);
			if (flag && value2 != null)
			{
				List<int> value4 = value.Intersect(value2).ToList<int>();
				if (DictOrderTypeTifs.ContainsKey(10076))
				{
					DictOrderTypeTifs[10076] = value4;
				}
				else
				{
					DictOrderTypeTifs.Add(10076, value4);
				}
			}
			if (flag2 && value3 != null)
			{
				List<int> value5 = value.Intersect(value3).ToList<int>();
				if (DictOrderTypeTifs.ContainsKey(-99999))
				{
					DictOrderTypeTifs[-99999] = value5;
				}
				else
				{
					DictOrderTypeTifs.Add(-99999, value5);
				}
			}
		}
	}

	/// <summary>
	/// Wraps the whole field set in a ServerStatusAck, whose constructor does the field reading.
	/// </summary>
	internal class HpMessageDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			TalnoNor.Messages.ServerStatusAck ack = new TalnoNor.Messages.ServerStatusAck(fieldSet);
			return new Message[]
			{
				ack
			};
		}
	}

	/// <summary>
	/// Decodes a trading calendar from its scalar header fields, holidays from group 33 and regular
	/// session periods from group 20.
	/// </summary>
	internal class TradingCalendarDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			App.Alerts.SessionCalendarMessage message = new App.Alerts.SessionCalendarMessage();
			message.CalendarId = (int)fieldSet.GetLong(fields.Id);
			message.CalendarName = fieldSet.GetString(fields.Name);
			message.Priority = fieldSet.GetInt(fields.TradeSessionCurrentPeriodId);
			message.IsClosed = fieldSet.GetBool(fields.BlockTrading);
			message.Comment = fieldSet.GetString(fields.TimeZoneId);
			// A missing time offset defaults to 0.
			message.Offset = fieldSet.GetValueAs<int?>(fields.FieldTimeOffset) ?? 0;
			message.Date = fieldSet.GetDateTime(fields.BeginDayDate);
			message.Holidays = ParseHolidays(fieldSet);
			// Regular periods are parsed with isHoliday false, so their day arrays are sized
			// exactly by the day-time group count.
			message.Periods = ParseSessionPeriods(fieldSet, false);
			return new Message[]
			{
				message
			};
		}

		/// <summary>
		/// Builds a date-keyed holiday map; no groups, or a single empty group, yields null rather
		/// than an empty map. Each date comes from the ExpDay, ExpMonth and ExpYear fields at
		/// midnight. An impossible date makes the DateTime constructor throw, and two holidays on
		/// the same date make Add throw.
		/// </summary>
		private Dictionary<DateTime, com.TalnoNor.Trading.cache.HolidayDescription> ParseHolidays(FieldModel.FieldSet fieldSet)
		{
			Dictionary<DateTime, com.TalnoNor.Trading.cache.HolidayDescription> dictionary = new Dictionary<DateTime, com.TalnoNor.Trading.cache.HolidayDescription>();
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			List<FieldModel.FieldSet> list = fieldSet.GetGroups(33);
			if (list.Count == 1 && list[0].IsEmpty || list.Count == 0)
			{
				return null;
			}
			for (int i = 0; i < list.Count; i++)
			{
				FieldModel.FieldSet holiday = list[i];
				string text = holiday.GetString(fields.Name);
				int day = holiday.GetByte(fields.ExpDay);
				int month = holiday.GetByte(fields.ExpMonth);
				int year = holiday.GetShort(fields.ExpYear);
				DateTime dateTime = new DateTime(year, month, day);
				com.TalnoNor.Trading.cache.DayType dayType = (com.TalnoNor.Trading.cache.DayType)list[i].GetByte(fields.DayType);
				// Holiday sessions are parsed with isHoliday true, which widens a single day-time
				// group to seven day slots.
				List<com.TalnoNor.Trading.cache.SessionPeriod> sessionPeriods = ParseSessionPeriods(holiday, true);
				com.TalnoNor.Trading.cache.HolidayDescription value = new com.TalnoNor.Trading.cache.HolidayDescription
				{
					Name = text,
					Date = dateTime,
					HolidayType = dayType,
					SessionPeriods = sessionPeriods
				};
				dictionary.Add(dateTime, value);
			}
			return dictionary;
		}

		/// <summary>
		/// Turns schedule groups (20) into SessionPeriod objects and returns null for no groups or
		/// a single empty one. Within each schedule, the day-time groups (31) give begin and end
		/// times for each day slot.
		/// </summary>
		private List<com.TalnoNor.Trading.cache.SessionPeriod> ParseSessionPeriods(FieldModel.FieldSet fieldSet, bool isHoliday)
		{
			List<TalnoNor.Messages.ScheduleFields> list = fieldSet.GetGroups<TalnoNor.Messages.ScheduleFields>(20);
			if (list.Count == 1 && list[0].IsEmpty || list.Count == 0)
			{
				return null;
			}
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			// Subtracting the Unix epoch turns each begin and end DateTime into a TimeSpan, so a
			// begin 9.5 hours after the epoch becomes 09:30:00.
			DateTime d = new DateTime(1970, 1, 1);
			List<com.TalnoNor.Trading.cache.SessionPeriod> list2 = new List<com.TalnoNor.Trading.cache.SessionPeriod>(list.Count);
			foreach (TalnoNor.Messages.ScheduleFields current in list)
			{
				List<FieldModel.FieldSet> list3 = current.GetGroups(31);
				// The slot count equals the number of day-time groups, except that a holiday with
				// exactly one group gets seven slots.
				int num = list3.Count;
				if (isHoliday && num == 1)
				{
					num = 7;
				}
				TimeSpan[] array = new TimeSpan[num];
				TimeSpan[] array2 = new TimeSpan[num];
				for (int i = 0; i < list3.Count; i++)
				{
					FieldModel.FieldSet dayTimes = list3[i];
					int? num2 = dayTimes.GetNullableInt(fields.DayIndex);
					TimeSpan timeSpan = dayTimes.GetDateTime(fields.SessionBegin) - d;
					TimeSpan timeSpan2 = dayTimes.GetDateTime(fields.SessionEnd) - d;
					// A group with a DayIndex writes only that slot, and the index must lie below
					// the slot count or the array access throws. A group without one fills every
					// slot and overwrites earlier groups. For example, a holiday with one
					// unindexed group copies its begin and end into all seven slots.
					if (num2.HasValue)
					{
						array[num2.Value] = timeSpan;
						array2[num2.Value] = timeSpan2;
					}
					else
					{
						for (int j = 0; j < num; j++)
						{
							array[j] = timeSpan;
							array2[j] = timeSpan2;
						}
					}
				}
				// The schedule's long Id is narrowed to an int position index.
				int posIndex = (int)current.GetLong(fields.Id);
				string text = current.GetString(fields.Name);
				var dayPeriods = (com.TalnoNor.Trading.cache.DayPeriods)current.GetByte(fields.SessionDayPeriod);
				com.TalnoNor.Trading.cache.SessionPeriod sessionPeriod = new com.TalnoNor.Trading.cache.SessionPeriod(posIndex, text, dayPeriods, array, array2);
				sessionPeriod.MainType = (com.TalnoNor.Trading.cache.MainTypes)(int)current.GetByte(fields.SessionPeriodType);
				sessionPeriod.SubType = (com.TalnoNor.Trading.cache.SubTypes)(int)current.GetByte(fields.SessionSubPeriodType);
				sessionPeriod.isIntraday = current.GetBool(fields.SessiosnIsIntraday);
				// The allowed-operations string is read positionally as "buy;sell;change". Any
				// non-"0" value turns the flag on. Missing parts leave their flags off.
				string[] array5 = current.GetString(fields.SessionAllowedOperations).Split(new char[]
				{
					';'
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array5.Length != 0)
				{
					if (array5[0] != "0")
					{
						sessionPeriod.AllowedOperations |= com.TalnoNor.Trading.cache.SessionOpeartions.Open;
					}
					if (array5.Length > 1 && array5[1] != "0")
					{
						sessionPeriod.AllowedOperations |= com.TalnoNor.Trading.cache.SessionOpeartions.Modify;
					}
					if (array5.Length > 2 && array5[2] != "0")
					{
						sessionPeriod.AllowedOperations |= com.TalnoNor.Trading.cache.SessionOpeartions.Cancel;
					}
				}
				sessionPeriod.DecreaseOnlyPositionCount = current.GetBool(fields.IsDecreaseOnlyPositionCount);
				string[] array8 = current.GetString(fields.SessionAllowedOrderTypes).Split(new char[]
				{
					';'
				}, StringSplitOptions.RemoveEmptyEntries);
				// The allowed-order-types string is read by position starting at index 1, and a
				// non-"0" entry at position b adds ToOrderTypeCode(b). For example, "x;1;0;1" adds
				// the codes for 1 and 3. Empty entries are removed before indexing, which shifts
				// later positions.
				for (byte b = 1; b < array8.Length; b++)
				{
					if (array8[(int)b] != "0")
					{
						sessionPeriod.AllowedOrderTypes.Add(TalnoNor.Messages.OrderEntryMessage.ToOrderTypeCode(b));
					}
				}
				list2.Add(sessionPeriod);
			}
			return list2;
		}
	}

	/// <summary>
	/// Wraps the whole field set in a TextMessageAck, whose constructor does the field reading.
	/// </summary>
	internal class HrMessageDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			TalnoNor.Messages.TextMessageAck ack = new TalnoNor.Messages.TextMessageAck(fieldSet);
			return new Message[]
			{
				ack
			};
		}
	}

	/// <summary>
	/// Decodes the instrument list for one route and mirrors each short code and reference into the
	/// shared directory's RouteTable.
	/// </summary>
	internal class ItemDictionaryDecoder : IMessageConverter
	{
		private Gateway.IRouteDirectory routeDirectory;

		internal ItemDictionaryDecoder(Gateway.IRouteDirectory parentDecoder)
		{
			routeDirectory = parentDecoder;
		}

		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			App.Alerts.InstrumentsMessage message = new App.Alerts.InstrumentsMessage();
			message.RequestId = fieldSet.GetInt(fields.RouteId);
			Dictionary<int, string> dictionary;
			// The per-route cache is created the first time a route id is seen and reused
			// afterwards, so codes accumulate across messages and a repeated short code overwrites
			// its cached reference.
			if (!routeDirectory.RouteTable.TryGetValue(message.RequestId, out dictionary))
			{
				dictionary = new Dictionary<int, string>();
				routeDirectory.RouteTable.Add(message.RequestId, dictionary);
			}
			foreach (TalnoNor.Messages.ReferenceFields current in fieldSet.GetGroups<TalnoNor.Messages.ReferenceFields>(55))
			{
				int num = current.GetShortCode();
				string text = current.GetReference();
				string desc = current.GetDescription();
				dictionary[num] = text;
				message.Instruments.Add(num, text, desc);
			}
			return new Message[]
			{
				message
			};
		}
	}

	/// <summary>
	/// Splits one field set into one MultiItemMessage per request group (2); with no groups it
	/// returns an empty array.
	/// </summary>
	internal class MultiItemDecoder : IMessageConverter
	{
		private Gateway.IRouteDirectory routeDirectory;

		internal MultiItemDecoder(Gateway.IRouteDirectory parentDecoder)
		{
			routeDirectory = parentDecoder;
		}

		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			// DelayPeriod is read once from the outer set and becomes the instrument parameter id
			// of every item.
			int instrParamID = fieldSet.GetInt(fields.DelayPeriod);
			List<TalnoNor.Messages.TradableRequestFields> list = fieldSet.GetGroups<TalnoNor.Messages.TradableRequestFields>(2);
			Message[] array = new Message[list.Count];
			for (int i = 0; i < array.Length; i++)
			{
				Messages2.MultiItemMessage item = new Messages2.MultiItemMessage();
				array[i] = item;
				TalnoNor.Messages.TradableRequestFields request = list[i];
				int num;
				// An absent GroupId is passed on as -1.
				if (!request.HasField(fields.GroupId))
				{
					num = -1;
				}
				else
				{
					num = request.GetGroupId();
				}
				item.SetGroupId(num);
				item.SetRequestType(request.GetRequestType());
				item.SetInstrumentParamId(instrParamID);
				item.SetIsSnapshot(request.GetNullableBool(fields.FieldIsSnapshot));
				int num2;
				// RequestId comes from the outer set rather than the request group, so every item
				// gets the same value, or -1 when it is absent.
				if (!fieldSet.HasField(fields.RequestId))
				{
					num2 = -1;
				}
				else
				{
					num2 = fieldSet.GetInt(fields.RequestId);
				}
				item.SetRequestId(num2);
				item.SetLeverage(request.GetLeverage());
			}
			return array;
		}
	}

	/// <summary>
	/// Consumes a field set and produces no messages.
	/// </summary>
	internal class EmptyMessageDecoder2 : IMessageConverter
	{
		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			return new Message[]
			{
			};
		}
	}

	/// <summary>
	/// Decodes a swap plan from its id and name, with the description read through GetStringOrNull.
	/// </summary>
	internal class SimpleStatusDecoder2 : IMessageConverter
	{
		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
			App.Messages.SwapPlanMessage message = new App.Messages.SwapPlanMessage();
			message.PlanId = fieldSet.GetLong(fields.Id);
			message.PlanDescription = fieldSet.GetStringOrNull(fields.Description);
			message.PlanName = fieldSet.GetString(fields.Name);
			return new Message[]
			{
				message
			};
		}
	}

	/// <summary>
	/// Converts the decoded TextMessage into the xmlmessage TextMessage type, copying fields one to
	/// one and turning each server group into a LocalizedText entry in
	/// BrokerMessageCustomButtonsData.
	/// </summary>
	internal class TextMessageDecoder2 : IMessageConverter
	{
		public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
		{
			TalnoNor.Messages.TextMessage source = new TalnoNor.Messages.TextMessage(fieldSet);
			com.TalnoNor.Trading.xmlmessage.TextMessage textMessage = new com.TalnoNor.Trading.xmlmessage.TextMessage();
			// GroupID is always empty and IsCommunityMessage is always false for messages decoded
			// here.
			textMessage.GroupID = "";
			// Numeric source values are formatted with ToString to fill the string properties.
			textMessage.Num = source.ReferenceId.ToString();
			textMessage.Pin = source.Severity.ToString();
			textMessage.TargetPin = source.Channel.ToString();
			textMessage.Text = source.Title;
			// Level is cast straight to TextMessageType with no range check.
			textMessage.MessageType = (com.TalnoNor.Trading.xmlmessage.TextMessageType)source.Level;
			textMessage.IsCommunityMessage = false;
			textMessage.Time = source.Moment;
			textMessage.TitleText = source.Comment;
			textMessage.ResponceCase = source.Tags;
			textMessage.ProductID = source.Slot;
			// When the source leaves IsActive unset the popup is shown, and an unset IsEnabled
			// marks the message as not unread.
			textMessage.ShowPopup = (source.IsActive ?? true);
			textMessage.IsUnread = (source.IsEnabled ?? false);
			// Each server group becomes one LocalizedText whose Translations hold one entry per
			// symbol node in node order; the entries are appended in group order.
			foreach (TalnoNor.Messages.ServerGroupMessage current in source.Items)
			{
				List<global::Trading.Orders.Translation> list = new List<global::Trading.Orders.Translation>();
				foreach (TalnoNor.Messages.SymbolNames current2 in current.Nodes)
				{
					global::Trading.Orders.Translation button = new global::Trading.Orders.Translation();
					button.LanguageCode = current2.Prefix;
					button.Text = current2.Name;
					button.ShortText = current2.Code;
					list.Add(button);
				}
				global::Trading.Orders.LocalizedText buttonsData = new global::Trading.Orders.LocalizedText();
				buttonsData.Name = current.Host;
				buttonsData.LocalizedName = current.Address;
				buttonsData.Summary = current.Region;
				buttonsData.Priority = current.Order;
				buttonsData.Translations = list;
				textMessage.BrokerMessageCustomButtonsData.Add(buttonsData);
			}
			return new Message[]
			{
				textMessage
			};
		}
	}
}
