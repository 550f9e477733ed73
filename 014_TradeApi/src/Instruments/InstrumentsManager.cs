/*
 * Gives a script access to instruments: it looks them up by symbol in the script's data cache,
 * lists the expiration series of a future or option and the put and call instruments of one
 * series, and adds or removes quote subscriptions through the script's cache. The constructor
 * attaches handlers to the data cache's batch-update event and the indicator's quote event, and
 * Dispose detaches them again. Incoming quote messages are sorted by their code into the BBO,
 * Level2 and Trade events, which are raised directly or queued through the script depending on its
 * threading setting.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Runtime.Script;
using TradeHistory;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.Instruments
{
	/// <summary>
	/// Instruments manager.
	/// </summary>
	public sealed class InstrumentsManager
	{
		/// <summary>
		/// Current instrument.
		/// </summary>
		/// <value>The current.</value>
		public Instrument Current
		{
			get { return current; }
		}

		/// <summary>
		/// Returns all instruments by symbol.
		/// </summary>
		/// <param name="symbol">Symbol.</param>
		/// <returns>Instruments.</returns>
		/// <exception cref="ArgumentException">If empty symbol.</exception>
		public List<Instrument> GetInstruments(string symbol)
		{
			// The script check comes before the symbol check, so an empty symbol throws only when
			// a script is attached.
			if (script == null)
				return new List<Instrument>();

			if (string.IsNullOrEmpty(symbol))
				throw new ArgumentException("symbol");

			var res = new List<Instrument>();
			// If the instruments cache is null the lookup yields an empty list.
			foreach (var item in GetInternalInstruments(symbol))
			{
				// GetInternalInstruments looks the symbol up by name and returns at most one
				// match, so this list has zero or one element.
				res.Add(Instrument.InstrumentFactory(item));
			}
			return res;
		}

		/// <summary>
		/// Return instruments of some series.
		/// </summary>
		/// <returns>The instruments.</returns>
		/// <param name="seria">Seria.</param>
		public List<Instrument> GetInstruments(DerivativeContract seria)
		{
			if (seria == null)
				throw new ArgumentNullException("seria");


			var res = new List<Instrument>();

			// The contract must carry an Instrument; its internal instrument is the one whose
			// strike settings are read.
			var di = seria.Instrument.InternalInstrument;
			var instrs = new List<InstrumentInfo> { di };
			foreach (var item in instrs)
			{
				// These are the strike settings of the contract's expiration series, taken from
				// the SeriesInfo that GetDerivativeContacts stored.
				var st = item.GetAllStrikePricesSettings(seria.SeriesInfo);
				foreach (var put in st)
				{
					// Puts and calls are checked separately, and every instrument with the enabled
					// side's tradable id is added, puts before calls for each strike; a strike
					// with both sides enabled and one instrument per id adds two entries.
					if(put.PutEnabled)
					{
						foreach (var item2 in InstrumentsCache.GetInstrumentsByTradableId(put.TradableIdPut))
						{
							res.Add(Instrument.InstrumentFactory(item2));
						}
					}

					if (put.CallEnabled)
					{
						foreach (var item3 in InstrumentsCache.GetInstrumentsByTradableId(put.TradableIdCall))
						{
							res.Add(Instrument.InstrumentFactory(item3));
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Return contracts of instrument.
		/// </summary>
		/// <returns>The derivative contacts.</returns>
		/// <param name="instrument">Instrument.</param>
		public List<DerivativeContract> GetDerivativeContacts(Instrument instrument)
		{
			var res = new List<DerivativeContract>();

			if(instrument == null)
				throw new ArgumentNullException("instrument");

			var d = instrument.InternalInstrument;
			// A missing internal instrument or a non-derivative gives an empty list rather than an
			// exception.
			if(d == null || !d.isFutureOrOption())
				return res;

			var instrs = new List<InstrumentInfo> { d };
			foreach (var item in instrs)
			{
				// The series are the expiration dates the derivative is listed with.
				var series = item.GetAllExpDates();
				foreach (var item2 in series)
				{
					// One contract per expiration date, all sharing the caller's Instrument and
					// Symbol; SeriesInfo keeps the expiry entry for a later
					// GetInstruments(DerivativeContract) call.
					res.Add(new DerivativeContract()
					{
						ExpirationDate = item2.Date,
						Instrument = instrument,
						Symbol = instrument.Symbol,
						SeriesInfo = item2
					});
				}
			}
			return res;
		}

		/// <summary>
		/// Subscribe to quote messages.
		/// </summary>
		/// <param name="instrument">Instrument.</param>
		/// <param name="types">Quote categories.</param>
		/// <returns>True if all requested subscriptions succeeded.</returns>
		public bool Subscribe(Instrument instrument, Quotes.QuoteTypes types)
		{
			if (instrument == null)
				throw new ArgumentNullException("instrument");

			if (script == null)
				return false;

			// If the instrument has no internal instrument, a null id is passed to
			// RegisterInstrument.
			var id = instrument.InternalInstrument?.InstrumentDescription;
			// Each requested category is registered on its own and a failure does not skip the
			// others; the result turns false if any one fails and stays true when no category is
			// requested.
			var res = true;
			if ((types & Quotes.QuoteTypes.Quote) != 0)
				res &= script.ScriptCache.RegisterInstrument(id, SubscriptionFlags.Quotes);
			if ((types & Quotes.QuoteTypes.Level2) != 0)
				res &= script.ScriptCache.RegisterInstrument(id, SubscriptionFlags.Level2);
			if ((types & Quotes.QuoteTypes.Trade) != 0)
				res &= script.ScriptCache.RegisterInstrument(id, SubscriptionFlags.Trades);
			return res;
		}

		/// <summary>
		/// Unsubscribe from quote messages.
		/// </summary>
		/// <param name="instrument">Instrument.</param>
		/// <param name="types">Quote categories.</param>
		/// <returns>True if all requested unsubscriptions succeeded.</returns>
		public bool UnSubscribe(Instrument instrument, Quotes.QuoteTypes types)
		{
			if (instrument == null)
				throw new ArgumentNullException("instrument");

			if (script == null)
				return false;

			var id = instrument.InternalInstrument?.InstrumentDescription;
			// Mirrors Subscribe: each requested category is removed on its own, and any failure
			// makes the result false.
			var res = true;
			if ((types & Quotes.QuoteTypes.Quote) != 0)
				res &= script.ScriptCache.RemoveInstrument(id, SubscriptionFlags.Quotes);
			if ((types & Quotes.QuoteTypes.Level2) != 0)
				res &= script.ScriptCache.RemoveInstrument(id, SubscriptionFlags.Level2);
			if ((types & Quotes.QuoteTypes.Trade) != 0)
				res &= script.ScriptCache.RemoveInstrument(id, SubscriptionFlags.Trades);
			return res;
		}

		/// <summary>
		/// The script must not be null here, because its ScriptCache is read without a check.
		/// </summary>
		internal InstrumentsManager(CSharpScript script, InstrumentInfo instrument)
		{
			this.script = script;
			this.current = Instrument.InstrumentFactory(instrument);

			if (script.ScriptCache != null)
			{
				if (script.ScriptCache.DataCache != null)
					script.ScriptCache.DataCache.Instruments.InstrumentsBatchUpdated += OnAddInstrument;
				if (script.ScriptCache.Indicator != null)
					script.ScriptCache.Indicator.QuoteArrived += newQuote;
			}
		}

		/// <summary>
		/// Detaches the handlers the constructor attached, checking ScriptCache, DataCache and
		/// Indicator again at the time of the call.
		/// </summary>
		internal void Dispose()
		{
			if (script.ScriptCache != null)
			{
				if (script.ScriptCache.DataCache != null)
					script.ScriptCache.DataCache.Instruments.InstrumentsBatchUpdated -= OnAddInstrument;
				if (script.ScriptCache.Indicator != null)
					script.ScriptCache.Indicator.QuoteArrived -= newQuote;
			}
		}

		/// <summary>
		/// Instrument added event.
		/// </summary>
		public event Action<Instrument> OnInstrumentAdded;

		/// <summary>
		/// Level2 added event.
		/// </summary>
		public event Action<Quotes.Level2> OnLevel2;
		/// <summary>
		/// Trade added event.
		/// </summary>
		public event Action<Quotes.Trade> OnTrades;

		/// <summary>
		/// BBO added event.
		/// </summary>
		public event Action<Quotes.BBO> OnBBO;

		List<InstrumentInfo> GetInternalInstruments(string symbol)
		{
			var instrument = InstrumentsCache?.GetInstrumentByName(symbol);
			return instrument == null ? new List<InstrumentInfo>() : new List<InstrumentInfo> { instrument };
		}

		/// <summary>
		/// The instruments of the data cache the script runs on (the active one when it has none).
		/// </summary>
		App.DataSource.InstrumentCache InstrumentsCache => (script?.ScriptCache?.DataCache ?? TradeApplication.Instance?.TradeManager?.DCache)?.Instruments;

		void OnAddInstrument(DataCache2 sender, InstrumentInfo[] instruments)
		{
			// With no subscriber the batch is skipped; otherwise the event is raised once for each
			// instrument in the batch.
			if (OnInstrumentAdded == null)
				return;

			foreach (var item in instruments)
			{
				OnInstrumentAdded.Invoke(Instrument.InstrumentFactory(item));
			}
		}

		void newQuote(QuoteMessage qm)
		{
			// Each branch needs a matching message code, a subscriber and
			// script.AllowEventsHandling; messages with any other code are ignored.
			if(qm.code == BboMessageCode && OnBBO != null && script.AllowEventsHandling)
			{
				var q = new Quotes.BBO(script, (Quote1Message)qm);
				// With SingleThreadEvents the handler runs on the thread delivering the quote;
				// otherwise script.PushEvent receives the handler with the quote as its only
				// argument.
				if (script.SingleThreadEvents)
				{
					OnBBO(q);
				}
				else
				{
					script.PushEvent(OnBBO, new object[] { q });
				}
			}
			else if(qm.code == Level2MessageCode && OnLevel2 != null && script.AllowEventsHandling)
			{
				var q = new Quotes.Level2(script, (Quote2Message)qm);
				if (script.SingleThreadEvents)
				{
					OnLevel2(q);
				}
				else
				{
					script.PushEvent(OnLevel2, new object[] { q });
				}
			}
			else if(qm.code == TradeMessageCode && OnTrades != null && script.AllowEventsHandling)
			{
				var q = new Quotes.Trade(script, (Quote3Message)qm);
				if (script.SingleThreadEvents)
				{
					OnTrades(q);
				}
				else
				{
					script.PushEvent(OnTrades, new object[] { q });
				}
			}
		}

		const int BboMessageCode = 1;

		const int Level2MessageCode = 102;

		const int TradeMessageCode = 103;

		CSharpScript script;

		Instrument current;
	}
}
