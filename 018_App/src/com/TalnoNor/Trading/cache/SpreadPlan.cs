/*
 * Resolves spread settings for an instrument from a commission plan and applies them to bid and
 * ask quotes. InitBy splits the plan's rows into per-instrument rows, per-type rows and one
 * default. GetItem tries those three in that order and walks up the type hierarchy of the cache
 * passed to the constructor. Each match becomes a new SpreadItem that does the price arithmetic.
 * Plans compare by Id, which is the object's hash code until InitBy sets the plan id.
 */
using System;
using System.Collections.Generic;
using TradeHistory;
using App.Alerts;
using Trading.CommissionSettings;
using OrderTypes;
using LorbeVik.Cache.Instruments;

namespace com.TalnoNor.Trading.cache
{
	[Serializable]
	public class SpreadPlan : IPriceCalculator
	{
		/// <summary>
		/// These fields are not serialized, so a deserialized plan has them null, and GetItem then
		/// returns null because dataCache is null.
		/// </summary>
		[NonSerialized]
		private DataCache2 dataCache;
		[NonSerialized]
		private Dictionary<int, CommissionRow> itemsByType;
		[NonSerialized]
		private Dictionary<string, CommissionRow> itemsByInstrumentId;
		[NonSerialized]
		private CommissionRow defaultItem;
		public const int NOT_FIXED_SPREADMODE = 0;
		internal const int ASK_SPREADMODE = 1;
		internal const int BID_SPREADMODE = 2;
		internal const int BID_ASK_SPREADMODE = 3;
		internal const int LIMEN_SPREADMODE = 4;
		internal const int DYNAMIC_SPREADMODE = 1000;
		public string Id;
		public string Name;

		public SpreadItem GetItem(InstrumentDescription instrDescr)
		{
            if (instrDescr == null)
                return null;

            if (this.dataCache == null)
            {
                return null;
            }

            IInstrument instrument = dataCache.Instruments.FindInstrument(instrDescr);

            if (instrument == null)
            {
                return null;
            }
			CommissionRow item;
			if (this.itemsByInstrumentId.TryGetValue(instrument.InstrumentId, out item))
			{
				return SpreadPlan.CreateSpreadItem(item, instrument);
			}
			// With no exact instrument row, this climbs from the instrument's group through each
			// SuperGroupId until a type row matches. Reaching -1 or an unknown type ends the climb
			// and falls back to the default row.
			int num = instrument.GroupId;
			while (num != -1)
			{
				if (this.itemsByType.TryGetValue(num, out item))
				{
					return SpreadPlan.CreateSpreadItem(item, instrument);
				}
				InstrumentType type = this.dataCache.InstrumentTypeCache.GetInstrumentType(num);
				num = ((type != null) ? type.SuperGroupId : -1);
			}
			if (this.defaultItem != null)
			{
				return SpreadPlan.CreateSpreadItem(this.defaultItem, instrument);
			}
			return null;
		}

		/// <summary>
		/// Points give the instrument's point size, either percent measure gives 0.0001, and Price
		/// or any other measure gives 1.0.
		/// </summary>
		public static double getSpreadCoef(IInstrument inst, DataMode spreadMeasure)
		{
			switch (spreadMeasure)
			{
				case DataMode.Points:
					return (double)inst.PointSize;
				case DataMode.Percent:
				case DataMode.PercentOfMid:
					return 0.0001;
				case DataMode.Price:
					return 1.0;
			}
			return 1.0;
		}

		public SpreadPlan(DataCache2 dataCache)
		{
			this.dataCache = dataCache;
			this.Id = base.GetHashCode().ToString();
			this.itemsByInstrumentId = new Dictionary<string, CommissionRow>();
			this.itemsByType = new Dictionary<int, CommissionRow>();
		}

		public void InitBy(CommissionPlanMessage message, DataCache2 dc)
		{
			this.Id = message.planId.ToString();
			this.Name = message.planName;
			List<CommissionRow> list = new List<CommissionRow>();
			Dictionary<int, CommissionRow> dictionary = new Dictionary<int, CommissionRow>();
			Dictionary<string, CommissionRow> dictionary2 = new Dictionary<string, CommissionRow>();
			CommissionRow newDefault = null;
			// Rows naming an instrument go straight into the per-instrument map; a later row for
			// the same instrument replaces an earlier one.
			foreach (CommissionRow row in message.Steps)
			{
				if (string.IsNullOrEmpty(row.InstrumentId))
				{
					list.Add(row);
				}
				else
				{
					dictionary2[row.InstrumentId] = row;
				}
			}
			// Type rows are applied in the comparer's order, so where two rows cover the same type
			// id, or both have InstrumentTypeId -1, the one sorted later wins.
			list.Sort(new MarkupComparer<CommissionRow>(dc));
			using (List<CommissionRow>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CommissionRow item = enumerator.Current;
					if (item.InstrumentTypeId == -1)
					{
						newDefault = item;
					}
					else
					{
						// The row is stored under every id that GetInstrumentTypeIds returns for
						// its type.
						foreach (int key in dc.InstrumentTypeCache.GetInstrumentTypeIds(item.InstrumentTypeId))
						{
							dictionary[key] = item;
						}
					}
				}
			}
			// The old maps are replaced only once the new ones are fully built. GetItem still
			// resolves types through the constructor's cache, not through dc.
			this.itemsByInstrumentId = dictionary2;
			this.itemsByType = dictionary;
			this.defaultItem = newDefault;
		}

		private static SpreadItem CreateSpreadItem(CommissionRow item, IInstrument instrument)
		{
			// A SpreadMode of 0 with a percent measure becomes 1000. For example, mode 0 with
			// Percent yields mode 1000 and coefficient 0.0001, while mode 0 with Points stays 0.
			return new SpreadItem(instrument)
			{
				AskShift = item.AskShift,
				BidShift = item.BidShift,
				Spread = item.Spread,
				SpreadCoef = SpreadPlan.getSpreadCoef(instrument, item.SpreadMeasure),
				SpreadMode = ((item.SpreadMode == 0 && (item.SpreadMeasure == DataMode.Percent || item.SpreadMeasure == DataMode.PercentOfMid)) ? 1000 : item.SpreadMode),
				SpreadMeasure = item.SpreadMeasure
			};
		}

		public double CalcBid(double bid, double ask, IInstrument ins)
		{
			// With no matching row, the quote passes through unchanged.
			SpreadItem item = this.GetItem(ins.InstrumentDescription);
			if (item == null)
			{
				return bid;
			}
			return item.CalcBid(bid, ask, ins);
		}

		public double CalcAsk(double bid, double ask, IInstrument ins)
		{
			SpreadItem item = this.GetItem(ins.InstrumentDescription);
			if (item == null)
			{
				return ask;
			}
			return item.CalcAsk(bid, ask, ins);
		}

		public override bool Equals(object obj)
		{
			SpreadPlan spreadPlan = obj as SpreadPlan;
			return !((object)spreadPlan == null) && this.Id.Equals(spreadPlan.Id);
		}

		public bool Equals(SpreadPlan sp)
		{
			return !(sp == null) && this.Id.Equals(sp.Id);
		}

		public static bool operator ==(SpreadPlan sp1, SpreadPlan sp2)
		{
			return object.ReferenceEquals(sp1, sp2) || (!((object)sp1 == null) && !((object)sp2 == null) && sp1.Id == sp2.Id);
		}

		public static bool operator !=(SpreadPlan sp1, SpreadPlan sp2)
		{
			return !(sp1 == sp2);
		}

		public bool IsNotEmptyPlan(InstrumentDescription instrDescr)
		{
			if (this.itemsByType == null)
			{
				return false;
			}
			if (this.itemsByType.Count == 0 && this.itemsByInstrumentId.Count == 0 && this.defaultItem == null)
			{
				return false;
			}
			if (instrDescr == null)
			{
				return false;
			}
			if (instrDescr.InstrumentType == InstrumentTypeEnum.PORTFOLIO || instrDescr.InstrumentType == InstrumentTypeEnum.INS_HISTORY)
			{
				return false;
			}
			SpreadItem item = this.GetItem(instrDescr);
			// A row counts only if it changes prices: mode 0 with both shifts at 0 gives false
			// even when Spread is set.
			return item != null && (item.SpreadMode != 0 || item.BidShift != 0.0 || item.AskShift != 0.0);
		}

		public bool IsNeedLoadHistoryForSpread(InstrumentDescription instrDescr, int historyType)
		{
			SpreadItem item = this.GetItem(instrDescr);
			if (item == null)
			{
				return false;
			}
			// Modes 0 and 1000 never need history. Mode 1 needs it unless historyType is 1000,
			// mode 2 unless historyType is 1, and any other mode, such as 3 or 4, always does.
			if (item.SpreadMode == 1 && historyType == 1000)
			{
				return false;
			}
			if (item.SpreadMode == 2 && historyType == 1)
			{
				return false;
			}
			if (item.SpreadMode == 1000)
			{
				return false;
			}
			if (item.SpreadMode == 0)
			{
				return false;
			}
			return true;
		}
	}
}
