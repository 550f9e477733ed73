/*
 * Holds the series holders (cju) for one instrument in two lists: ewAB for time frames whose akrx
 * is 4, and egAB for all others. aqrz returns a holder that matches the instrument and time frame,
 * or builds one of three kinds, adds it to the list and registers that list through bdi.wad. fAAB
 * copies holders from one list into a notification list, and aqry runs akch on every holder. The
 * two methods pick the list differently: aqrz goes by akrx, fAAB by service number.
 */
using ap;
using bk;
using hn;
using System;
using System.Collections.Generic;

namespace ft
{
	public class InstrumentSeriesCache
	{
		private bdi cache;

		public List<cju> egAB;

		public List<cju> ewAB;

		public InstrumentSeriesCache(bdi quoteCache)
		{
			cache = quoteCache;
			egAB = new List<cju>();
			ewAB = new List<cju>();
		}

		internal void aqry()
		{
			foreach (cju holder in egAB)
			{
				holder?.akch();
			}
			foreach (cju holder in ewAB)
			{
				holder?.akch();
			}
		}

		public cju aqrz(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription, clg timeFrameInfo)
		{
			List<cju> list = null;
			if (timeFrameInfo.akrx == 4)
			{
				list = ewAB;
			}
			else
			{
				list = egAB;
			}
			cju result = null;
			foreach (cju item in list)
			{
				// The search is linear and the first match wins. A match needs Equals on the
				// description and clg.aksr on the time frame.
				if (item.baif.Equals(instrumentDescription) && clg.aksr(item.ajzb, timeFrameInfo))
				{
					result = item;
					break;
				}
			}
			if (result == null)
			{
				// A new holder goes to the front only when cache.vzq.axok is the same object as
				// bah.axmt.ucb. If any link in that chain is null, it is appended.
				bool insertFirst = bah.axmt != null && cache != null && cache.vzq != null && (object)cache.vzq.axok == (object)bah.axmt.ucb;
				// The kind depends on the time frame: a nonzero balf uses the clv.akxh factory,
				// otherwise bald 2011 builds a cmf, and anything else builds a plain cju with both
				// flags false.
				if ((int)timeFrameInfo.balf != 0)
				{
					result = clv.akxh(instrumentDescription, cache, timeFrameInfo, true);
					if (insertFirst)
					{
						list.Insert(0, result);
					}
					else
					{
						list.Add(result);
					}
				}
				else if (timeFrameInfo.bald == 2011)
				{
					result = new cmf(instrumentDescription, cache, timeFrameInfo, true);
					if (insertFirst)
					{
						list.Insert(0, result);
					}
					else
					{
						list.Add(result);
					}
				}
				else
				{
					result = new cju(instrumentDescription, cache, timeFrameInfo, false, false);
					if (insertFirst)
					{
						list.Insert(0, result);
					}
					else
					{
						list.Add(result);
					}
				}
				// This passes the list that the new holder went into.
				bdi.wad(instrumentDescription, timeFrameInfo, list);
			}
			return result;
		}

		internal void fAAB(int service, List<chc> notifyList, com.TalnoNor.Trading.cache.SessionPeriod currentSession)
		{
			// Service 1 reads egAB. Any other service reads ewAB.
			List<cju> list = (service != 1) ? ewAB : egAB;
			for (int i = 0; i < list.Count; i++)
			{
				cju item = list[i];
				// Holders with ajza false are always added. Holders with ajza true are added only
				// while the current session's day period is MAIN.
				if (!item.ajza || (currentSession != null && currentSession.DayPeriod == com.TalnoNor.Trading.cache.DayPeriods.MAIN))
				{
					notifyList.Add((chc)item);
				}
			}
		}
	}
}
