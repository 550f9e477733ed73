using System;
using System.Collections.Generic;
using App.Alerts;
using com.TalnoNor.Trading.cache.Comissions.ComissionItems;
using TradeHistory;

namespace com.TalnoNor.Trading.cache.Comissions
{
	/// <summary>
	/// A commission plan of the server (CommissionPlanMessage), linked to accounts by
	/// Account.CommisionId. Its revenue entries are grouped by what they apply to: one instrument
	/// (InstrumentId), an instrument group (InstrumentTypeId) or every instrument (group -1).
	/// GetCommissionItem picks the most specific group, as SpreadPlan.GetItem does: the instrument's
	/// own entries, then its group and each parent group, then the default entries.
	/// </summary>
	public partial class CommissionPlan
	{
		private DataCache2 dataCache;
		private Dictionary<string, CommissionItem> itemsByInstrumentId = new Dictionary<string, CommissionItem>();
		private Dictionary<int, CommissionItem> itemsByType = new Dictionary<int, CommissionItem>();
		private CommissionItem defaultItem;

		public int Id = -1;
		public string Name;
		public CommissionPlanType PlanType;

		public CommissionPlan(DataCache2 dataCache)
		{
			this.dataCache = dataCache;
		}

		public DataCache2 DataCache
		{
			get { return dataCache; }
		}

		/// <summary>
		/// Replaces the plan's content with the message's; the maps are built aside and swapped in
		/// at the end, so lookups see either the old plan or the new one.
		/// </summary>
		public void InitBy(CommissionPlanMessage message)
		{
			Id = message.planId;
			Name = message.planName;
			PlanType = message.planType;
			InitTransferFees(message);
			var byInstrument = new Dictionary<string, CommissionItem>();
			var byType = new Dictionary<int, CommissionItem>();
			CommissionItem byDefault = null;
			foreach (RevenueCommissionEntryItem entry in message.RevenueEntries)
			{
				if (entry == null)
				{
					continue;
				}
				if (!string.IsNullOrEmpty(entry.InstrumentId))
				{
					Add(byInstrument, entry.InstrumentId, entry);
				}
				else if (entry.InstrumentTypeId == -1)
				{
					if (byDefault == null)
					{
						byDefault = new CommissionItem();
					}
					byDefault.Add(entry);
				}
				else
				{
					Add(byType, entry.InstrumentTypeId, entry);
				}
			}
			itemsByInstrumentId = byInstrument;
			itemsByType = byType;
			defaultItem = byDefault;
		}

		private static void Add<TKey>(Dictionary<TKey, CommissionItem> items, TKey key, RevenueCommissionEntryItem entry)
		{
			CommissionItem item;
			if (!items.TryGetValue(key, out item))
			{
				items[key] = item = new CommissionItem();
			}
			item.Add(entry);
		}

		/// <summary>
		/// The commission entries that apply to the instrument, or null when the plan has none for
		/// it.
		/// </summary>
		public CommissionItem GetCommissionItem(IInstrument instrument)
		{
			if (instrument == null)
			{
				return defaultItem;
			}
			CommissionItem item;
			if (instrument.InstrumentId != null && itemsByInstrumentId.TryGetValue(instrument.InstrumentId, out item))
			{
				return item;
			}
			int groupId = instrument.GroupId;
			var visited = new HashSet<int>();
			while (groupId != -1 && visited.Add(groupId))
			{
				if (itemsByType.TryGetValue(groupId, out item))
				{
					return item;
				}
				InstrumentType type = dataCache?.InstrumentTypeCache?.GetInstrumentType(groupId);
				groupId = type != null ? type.SuperGroupId : -1;
			}
			return defaultItem;
		}
	}
}
