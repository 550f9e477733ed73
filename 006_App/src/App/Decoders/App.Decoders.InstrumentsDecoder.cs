/*
 * Decodes a list of instruments in three passes. First, each group 45 entry becomes an
 * InstrumentRecord, with fallbacks for exchange and currency, route ids from nested group 14
 * collected into Periods, and date settings parsed with the server time zone. Then every record
 * with a GroupId takes its Underlying from the name of the record whose Code matches that id.
 * Last, any instrument date settings read from the top-level field set are applied to each
 * record's date settings.
 */
namespace App.Decoders
{
	using System.Collections.Generic;
	using System.Linq;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	using Gateway ;
	using ReferenceModels ;
	using InstrumentModels ;
	using LorbeVik.Cache.Instruments ;
	using System ;
	using InstrumentsMessage = App.Messages.InstrumentListResponse2 ;
	using InstrumentRecord = App.Messages.InstrumentInfo ;
	using InstrumentDateInfo = InstrumentModels.InstrumentDate ;
	
	internal class InstrumentsDecoder : IMessageConverter
	{
		private ClientContext clientContext;

		internal InstrumentsDecoder(IRouteDirectory parentDecoder)
		{
			clientContext = (ClientContext)parentDecoder;
		}
		
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			InstrumentsMessage message = new InstrumentsMessage();
			foreach (FieldSet item in fieldSet.GetGroups(45))
			{
				InstrumentRecord instrument = new InstrumentRecord();
				instrument.Code = item.GetInt(fields.InstrumentId).ToString();
				// TradableInstrumentId is optional; without it Symbol keeps its default value.
				if (item.HasField(fields.TradableInstrumentId))
				{
					instrument.Symbol = item.GetLong(fields.TradableInstrumentId).ToString();
				}
				instrument.Name = item.GetString(fields.Name);
				instrument.InstrumentType = ((InstrumentTypeEnum)item.GetByte(fields.Type));
				instrument.Precision = item.GetInt(fields.FieldInstrumentTypeId);
				instrument.Exchange = item.GetString(fields.FieldTradingExchange);
				instrument.Currency = item.GetString(fields.FieldMarketDataExchange);
				int? exchangeId = item.GetNullableInt(fields.ExchangeId);
				// The exchange-name table is consulted only when no exchange string arrived and an
				// exchange id is present; an id missing from the table leaves Exchange as it was
				// read.
				if (string.IsNullOrEmpty(instrument.Exchange) && exchangeId.HasValue && InstrumentParser.ExchangeNames.TryGetValue(exchangeId.Value, out string text))
				{
					instrument.Exchange = text;
				}
				// Currency falls back to the exchange, which may itself have just come from the
				// table, so both fields can end up with the same name.
				if (string.IsNullOrEmpty(instrument.Currency))
				{
					instrument.Currency = instrument.Exchange;
				}
				instrument.LotSize = item.GetInt(fields.FieldCountryId);
				instrument.Underlying = item.GetString(fields.Underlier); 
				instrument.TickSize = item.GetDouble(fields.PointSize);
				instrument.IsActive = item.GetNullableBool(fields.OptionsUseDesc);
				instrument.LanguageAliases = InstrumentParser.ParseLanguageAliases(item);
				instrument.GroupId = item.GetNullableInt(fields.BaseInstrumentId);
				instrument.Periods = new System.Collections.Generic.List<int>();
				foreach (FieldSet route in item.GetGroups(14))
				{
					instrument.Periods.Add(route.GetInt(fields.RouteId));
				}
				if (item.HasField(fields.Description))
				{
					instrument.Description = item.GetString(fields.Description);
				}
				// The time zone is taken from the client context and passed to the date parser
				// together with the tick size read above.
				TimeZoneInfo serverTimeZone = InstrumentParser.GetServerTimeZone(clientContext);
				instrument.DateSettings = InstrumentParser.ParseInstrumentDates(item, clientContext, serverTimeZone, instrument.TickSize);
				message.Instruments.Add(instrument);
			}
			// This pass runs only after every record exists, so a base instrument that appears
			// later in the list than its derived one is still found.
			foreach (InstrumentRecord derived in message.Instruments)
			{
				if (derived.GroupId.HasValue)
				{
					KeyFilter filter = new KeyFilter();
					filter.expectedKey = derived.GroupId.Value.ToString();
					// The first record whose Code equals the GroupId text wins; with no match,
					// Underlying keeps the value read from the Underlier field.
					InstrumentRecord baseInstrument = System.Linq.Enumerable.FirstOrDefault<InstrumentRecord>(System.Linq.Enumerable.Where<InstrumentRecord>(message.Instruments, new Func<InstrumentRecord, bool>(filter.MatchesKey)));
					if (baseInstrument != null)
					{
						derived.Underlying = baseInstrument.Name;
					}
				}
			}
			List<InstrumentDateInfo> insDateSettings = OrderDetails.ToInstrumentDates(fieldSet, clientContext, default(long?));
			// A null or empty top-level list skips this pass, leaving each record's parsed dates
			// unchanged.
			if (insDateSettings != null && insDateSettings.Count > 0)
			{
				foreach (InstrumentRecord instrument in message.Instruments)
				{
					foreach (InstrDateSettings instrDateSettings in instrument.DateSettings)
					{
						InstrumentDateInfo.ApplyTo(instrDateSettings, insDateSettings);
					}
				}
			}
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
		
		/// <summary>
		/// Carries the key for the Where predicate, which compares each record's Code to it with
		/// ordinal string equality.
		/// </summary>
		private sealed class KeyFilter
		{
			public string expectedKey;

			internal bool MatchesKey(InstrumentRecord x)
			{
				return x.Code == expectedKey;
			}
		}
	}
}
