/*
 * Keeps one InstrumentSettings per base instrument type in a dictionary keyed by each settings'
 * own type. The constructor fills the dictionary with defaults through the overridable
 * InitializeDefaults. ToArray hands out the stored instances, while ToHashtable hands out clones
 * under a single key. Static helpers build the history-types table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace OrderTypes
{
	public class InstrumentSettingsStore
	{
		protected Connections.ConnectionEndpoint endpoint;

		/// <summary>
		/// Keyed by InstrumentType; a second write for the same type replaces the first.
		/// </summary>
		protected Dictionary<BaseInstrumentType, InstrumentSettings> settingsByType;

		/// <summary>
		/// The array holds the stored instances themselves, so changes to its entries reach this
		/// store.
		/// </summary>
		public InstrumentSettings[] ToArray()
		{
			InstrumentSettings[] array = new InstrumentSettings[this.settingsByType.Count];
			this.settingsByType.Values.CopyTo(array, 0);
			return array;
		}

		public InstrumentSettingsStore(Connections.ConnectionEndpoint stream)
		{
			this.endpoint = stream;
			this.settingsByType = new Dictionary<BaseInstrumentType, InstrumentSettings>();
			this.InitializeDefaults();
		}

		protected virtual void InitializeDefaults()
		{
			// Cleared first, so a second run replaces every entry instead of mixing old and new
			// values.
			this.settingsByType.Clear();
			// The forex step of 0.0001 gives 4 price digits; forex also gets a lot size of 10000
			// and a default volume of 10.
			InstrumentSettings forex = new InstrumentSettings(BaseInstrumentType.Forex, 0.0001);
			forex.LotSize = 10000;
			forex.DefaultVolume = new decimal(10);
			InstrumentSettings stocks = new InstrumentSettings(BaseInstrumentType.Stocks, 0.01);
			stocks.DefaultVolume = new decimal(100);
			InstrumentSettings options = new InstrumentSettings(BaseInstrumentType.Options);
			// Options, futures and forward take the stocks values (step 0.01, default volume 100),
			// but each keeps its own type because CopyTo does not copy it.
			stocks.CopyTo(options);
			InstrumentSettings futures = new InstrumentSettings(BaseInstrumentType.Futures);
			stocks.CopyTo(futures);
			InstrumentSettings forward = new InstrumentSettings(BaseInstrumentType.Forward);
			stocks.CopyTo(forward);
			this.settingsByType[forex.InstrumentType] = forex;
			this.settingsByType[stocks.InstrumentType] = stocks;
			this.settingsByType[options.InstrumentType] = options;
			this.settingsByType[futures.InstrumentType] = futures;
			this.settingsByType[forward.InstrumentType] = forward;
		}

		public Hashtable ToHashtable()
		{
			Hashtable hashtable = new Hashtable();
			InstrumentSettings[] array = new InstrumentSettings[this.settingsByType.Count];
			this.settingsByType.Values.CopyTo(array, 0);
			for (int i = 0; i < array.Length; i++)
			{
				// Each entry is cloned, so edits to the returned array's items do not reach the
				// stored settings.
				array[i] = (array[i].Clone() as InstrumentSettings);
			}
			hashtable["InstrumentTypeSettings"] = array;
			return hashtable;
		}

		public static Hashtable CreateAllowedHistoryTypes(int[] types)
		{
			// Wraps a list built from the given array under the key "AllowedHistoryTypes".
			return new Hashtable
			{
				{
					"AllowedHistoryTypes",
					new List<int>(types)
				}
			};
		}

		public static Hashtable CreateDefaultHistoryTypes()
		{
			return InstrumentSettingsStore.CreateAllowedHistoryTypes(new int[]
			{
				1,
				4,
				1000
			});
		}
	}
}
