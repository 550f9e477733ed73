/*
 * Wraps a shared cache object taken from uer.aush and exposes its fields as typed properties, with
 * the due date converted through the session's time zone. The constructor registers this instance
 * with the cache through aogj and attaches BovespaDataUpdated to its two events, axnu and axnv.
 * Either event then runs the single callback passed in. Complete reverses both steps with aogk and
 * the matching unsubscriptions, so it has to be called when the owner is done, or the cache keeps
 * the handler attached.
 */
using System;
using aj.aza.auob;
using com.TalnoNor.Trading.util;
using en;
using TradeHistory;

namespace BovespaIndicator
{
	[System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class BovespaIndicatorDataCache : cra
	{
		readonly cqu _bovespaDataCache;
		private event Action DataLoaded;

		public DateTime DueDate {
			// The due date is converted through the session's time zone in both directions, so reads
			// and writes of the cache field stay in the same representation.
			get => TradeApplication.Instance.Session.ToUtcTime(_bovespaDataCache.axni, TradeApplication.Instance.TradeManager.DCache, false);
			set => _bovespaDataCache.axni = TradeApplication.Instance.Session.ToLocalTime(value, TradeApplication.Instance.TradeManager.DCache);
		}

		public double Selic {
			get => _bovespaDataCache.axnk;
			set => _bovespaDataCache.axnk = value;
		}

		public double RollingPoints {
			get => _bovespaDataCache.axnq;
			set => _bovespaDataCache.axnq = value;
		}

		public int UpdatePeriodHours {
			get => _bovespaDataCache.axmz.Koef;
			// The setter puts a new PeriodDesc in place each time instead of changing the existing
			// one, always with 60 as its second argument.
			set => _bovespaDataCache.axmz = new PeriodDesc(value, 60);
		}

		public BovespaIndicatorDataCache(Action onDataLoaded) {
			DataLoaded = onDataLoaded;
			_bovespaDataCache = uer.aush;
			_bovespaDataCache.aogj(this);
			_bovespaDataCache.axnu += BovespaDataUpdated;
			_bovespaDataCache.axnv += BovespaDataUpdated;
		}

		/// <summary>
		/// The null-conditional call means a null callback given to the constructor is tolerated
		/// and the update events then do nothing.
		/// </summary>
		public void BovespaDataUpdated() => DataLoaded?.Invoke();		
		public bool IsDataLoaded => _bovespaDataCache.axmy;
		public double GetIbovOnline => _bovespaDataCache.axnm;
		public double GetSynolioWinfut => _bovespaDataCache.axns;
		public double GetPelaSelic => _bovespaDataCache.axnb;
		public double GetByTheRollingPoints => _bovespaDataCache.axne;

		public void Complete() {
			_bovespaDataCache.aogk(this);
			_bovespaDataCache.axnu -= BovespaDataUpdated;
			_bovespaDataCache.axnv -= BovespaDataUpdated;
		}
	}
}
