/*
 * Presents several DataCache2 instances as one IReportPermissions; they are read from the wrapped
 * MultiDataCache on every access. Report lookups ask each cache's axlv in list order and return
 * the first hit. The two time-based calls go only to the default cache. The table, list and
 * omnibus queries merge what every cache returns. No state is kept beyond the MultiDataCache
 * reference, so the caches in use are whatever it holds at call time.
 */
using hv;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using com.TalnoNor.Trading;
using Trading.Orders;

namespace InstrumentTypes
{
	public class MultiReportCache : IReportPermissions
	{
		private MultiDataCache multiDataCache;

		private List<DataCache2> DataCaches
		{
			get
			{
				return multiDataCache.axoe;
			}
		}

		private DataCache2 DefaultDataCache
		{
			get
			{
				return multiDataCache.DCache;
			}
		}

		public MultiReportCache(MultiDataCache multiDataCache)
		{
			this.multiDataCache = multiDataCache;
		}

		public AllowedReport FindAllowedReport(string reportType)
		{
			// First match wins: if two caches know the same report type, the one earlier in axoe
			// hides the later one.
			foreach (DataCache2 curCache in DataCaches)
			{
				AllowedReport foundRep = curCache.axlv.FindAllowedReport(reportType);
				if (foundRep != null)
				{
					return foundRep;
				}
			}
			return null;
		}

		public AllowedReport FindAllowedReportById(int reportType)
		{
			foreach (DataCache2 curCache in DataCaches)
			{
				AllowedReport foundRep = curCache.axlv.FindAllowedReportById(reportType);
				if (foundRep != null)
				{
					return foundRep;
				}
			}
			return null;
		}

		public bool TryChangeReportTime(DateTime startTime, DateTime newTime, WaitCallback callback)
		{
			// A null DCache makes the expression null and ?? turns it into false, so the callback
			// is never invoked in that case.
			return DefaultDataCache?.axlv.TryChangeReportTime(startTime, newTime, callback) ?? false;
		}

        public bool TryRunReportAsync(DateTime startTime, DateTime endTime, WaitCallback callback)
        {
            return DefaultDataCache?.axlv.TryRunReportAsync(startTime, endTime, callback) ?? false;
        }

		public Hashtable GetReportTable()
		{
			Hashtable ret = new Hashtable();
			foreach (DataCache2 curCache in DataCaches)
			{
				// Hashtable.Add throws when two caches share the same axll key.
				ret.Add(curCache.axll, curCache.axlv.GetReportTable());
			}
			return ret;
		}

		public ArrayList ReportList
		{
			get
			{
				ArrayList ret = new ArrayList();
				foreach (DataCache2 curCache in DataCaches)
				{
					ArrayList tmp = new ArrayList();
					foreach (object report in curCache.axlv.GetReportTable().Values)
					{
						tmp.Add(report);
					}
					// Sorting is done per cache, so caches [A, B] yield A's reports in order
					// followed by B's, not one merged sort.
					tmp.Sort(new ReportComparer());

					ret.AddRange(tmp);
				}
				return ret;
			}
		}

		public Dictionary<string, AccountSummary2> GetOmnibusLimits(List<string> omnibusAccounts)
		{
			Dictionary<string, AccountSummary2> allSysAccounts = new Dictionary<string, AccountSummary2>();
			foreach (DataCache2 curCache in DataCaches)
			{
				foreach (KeyValuePair<string, AccountSummary2> cs in curCache.axlv.GetOmnibusLimits(omnibusAccounts))
				{
					// Indexer assignment means an account returned by several caches ends up with
					// the value from the last cache.
					allSysAccounts[cs.Key] = cs.Value;
				}
			}
			return allSysAccounts;
		}

		public Dictionary<string, AccountFigures> GetOmnibusBalances(List<string> omnibusAccounts)
		{
			Dictionary<string, AccountFigures> allSysAccounts = new Dictionary<string, AccountFigures>();
			foreach (DataCache2 curCache in DataCaches)
			{
				foreach (KeyValuePair<string, AccountFigures> cs in curCache.axlv.GetOmnibusBalances(omnibusAccounts))
				{
					allSysAccounts[cs.Key] = cs.Value;
				}
			}
			return allSysAccounts;
		}
	}
}
