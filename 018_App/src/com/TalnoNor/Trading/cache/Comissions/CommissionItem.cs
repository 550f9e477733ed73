/*
 * Holds one instrument's commission schedule for an account and turns it into row keys for the
 * instrument details panel and into computed fee values. Add sorts incoming entries: types 31 and
 * 32 become the single add and remove liquidity rebate entries, and every other type is appended
 * to Entry. AddFeeItems and AddRebatesItems emit row keys of the form
 * key^*^operation^*^fromLots^*^toLots. GetComissionDataValue later parses such a key back and
 * formats the matching lot band and value through GetCommisionStringFormat and GetFeeString.
 * GetCommisionForType computes a numeric fee, splitting combined operation types such as OPENBUY
 * into two lookups whose results are summed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache.Comissions.ComissionItems;
using com.TalnoNor.Trading.pl_adapters.db;
using Trading.CommissionSettings;
using Charting;
using TradeHistory;
using OrderTypes;

namespace com.TalnoNor.Trading.cache.Comissions
{
	/// <summary>
	/// One account's commission schedule for one instrument: the general entries in Entry plus at
	/// most one add-liquidity and one remove-liquidity rebate entry, which are kept apart from
	/// Entry.
	/// </summary>
	[Serializable]
	public class CommissionItem
	{
		/// <summary>
		/// Entry type values that Add diverts into the two rebate slots instead of appending them
		/// to Entry.
		/// </summary>
		public const int ADD_LIQUIDITY_REBATE_TYPE = 31;
		public const int REMOVE_LIQUIDITY_REBATE_TYPE = 32;
        /// <summary>
        /// Sentinel asset ids read by GetCommisionCurrency: -1 resolves to the instrument's Exp1
        /// and -2 to its Exp2, while any id of 0 or above is looked up as an asset.
        /// </summary>
        public const int INSTRUMENT_QUOTING_CCY = -2;
        public const int INSTRUMENT_BASE_CCY = -1;

        /// <summary>
        /// Order entry info block keys; each one is mapped to an InstantDeliveryTool value in the
        /// table below.
        /// </summary>
        internal const string ORDERENTRY_INFOBLOCK_NET_RECEIVE = "OrderEntry.InfoBlock.Net receive";
        internal const string ORDERENTRY_INFOBLOCK_GROSS_RECEIVE = "OrderEntry.InfoBlock.Gross receive";
        internal const string ORDERENTRY_INFOBLOCK_NET_PAY = "OrderEntry.InfoBlock.Net pay";
        internal const string ORDERENTRY_INFOBLOCK_GROSS_PAY = "OrderEntry.InfoBlock.Gross pay";

        private static readonly Dictionary<string, InstantDeliveryTool> _instantDeliveryToolType = new Dictionary<string, InstantDeliveryTool> {{ORDERENTRY_INFOBLOCK_NET_RECEIVE, InstantDeliveryTool.INSTANTMONEYNETFORECIVE}
        ,{ORDERENTRY_INFOBLOCK_GROSS_RECEIVE, InstantDeliveryTool.INSTANTMONEYGROSSFORECIVE}
        ,{ORDERENTRY_INFOBLOCK_NET_PAY, InstantDeliveryTool.INSTANTMONEYNETFORPAYMENT}
        ,{ORDERENTRY_INFOBLOCK_GROSS_PAY, InstantDeliveryTool.INSTANTMONEYGROSSFORPAYMENT}};

        /// <summary>
        /// Returns false and the default enum value when the key is not one of the four info block
        /// keys.
        /// </summary>
        internal static bool TryGetInstantDeliveryToolType(string key, out InstantDeliveryTool type)
        {
            return _instantDeliveryToolType.TryGetValue(key, out type);
        }


        /// <summary>
        /// Looks the key up in _feeTypes, so only the exact keys listed there resolve; any other
        /// key returns false.
        /// </summary>
        internal static bool TryGetComissionTypeByKey(string key, out CommissionTypes type)
        {
            return _feeTypes.TryGetValue(key, out type);
        }

        private RevenueCommissionEntryItem addLiquidityRebate;
		private RevenueCommissionEntryItem AddLiquidityRebate
		{
			get { return addLiquidityRebate; }
		}

		private RevenueCommissionEntryItem removeLiquidityRebate;
		private RevenueCommissionEntryItem RemoveLiquidityRebate
		{
			get { return removeLiquidityRebate; }
		}

		/// <summary>
		/// True when no entry in Entry is non-empty, which includes an empty Entry list; the two
		/// rebate entries are not considered.
		/// </summary>
		public bool IsEmpty
		{
			get { return !Entry.Any(x => x.IsEmpty == false); }
		}

		/// <summary>
		/// A second entry of a rebate type replaces the previous one, so only the last rebate of
		/// each kind is kept; other entries are appended, and duplicates are allowed.
		/// </summary>
		internal void Add(RevenueCommissionEntryItem entry)
		{
			if (entry.Type == ADD_LIQUIDITY_REBATE_TYPE)
			{
				addLiquidityRebate = entry;
				return;
			}
			if (entry.Type == REMOVE_LIQUIDITY_REBATE_TYPE)
			{
				removeLiquidityRebate = entry;
				return;
			}
			Entry.Add(entry);
		}

		/// <summary>
		/// Set only by the constructor, so it is a non-null list for any instance built through it.
		/// </summary>
		public List<RevenueCommissionEntryItem> Entry { get; private set; }

		public CommissionItem()
		{
			Entry = new List<RevenueCommissionEntryItem>();
		}

		/// <summary>
		/// Routes the entry through Add, so a rebate entry leaves Entry empty and fills a rebate
		/// slot instead.
		/// </summary>
		public CommissionItem(RevenueCommissionEntryItem entry)
			: this()
		{
			Add(entry);
		}

        internal CommissionAddType CommissionAddType = CommissionAddType.Default;
        /// <summary>
        /// Searches Entry only; commission items held by the rebate entries are not searched.
        /// </summary>
        public bool CommisionTypeExists(CommissionTypes commissionType)
        {
            return Entry.Any(x => x.CommissionItems.Any(y => y.Type == commissionType));
        }


        [Obsolete("USE 'GetCommisionCurrency'.")]
        private string Currency
		{
			get
			{
				if (Entry.Count > 0)
				{
				    if (Entry[0] == null)
				        return "";
				    return Entry[0].Currency;
				}
				if (addLiquidityRebate != null)
				    return addLiquidityRebate.Currency;
				return removeLiquidityRebate != null ? removeLiquidityRebate.Currency : "";
			}

		}


        /// <summary>
        /// Resolution order: the account plan's item for the instrument (null ends with null), then
        /// a data cache from the instrument or else from the trade manager. Without a cache the
        /// item's own Currency is returned. An asset id of 0 or above returns the asset's name when
        /// found; -1 and -2 pick the instrument's Exp1 or Exp2. Anything else, including an asset
        /// id that is not found, falls back to Currency.
        /// </summary>
        public static string GetCommisionCurrency(Account account, IInstrument forInstrument)
        {
            CommissionItem ci = account.CommissionPlan.GetCommissionItem(forInstrument);
            if (ci == null) return null;
            DataCache2 dc = null;
            if (forInstrument != null)
            {
                dc = forInstrument.DataCache;
            }
            // Falls back to the trade manager's shared cache only when the instrument supplies
            // none.
            if (dc == null && TradeApplication.Instance.TradeManager != null && TradeApplication.Instance.TradeManager.DCache != null)
            {
                dc = TradeApplication.Instance.TradeManager.DCache;
            }
            if (dc == null)
            {
                return ci.Currency;
            }
            if (ci.AssetID >= 0)
            {
                Asset a = dc.FindAsset(ci.AssetID);
                if (a != null)
                {
                    return a.Name;
                }
            }
            if (ci.AssetID == INSTRUMENT_BASE_CCY && forInstrument != null)
            {
                return forInstrument.Exp1;
            }
            if (ci.AssetID == INSTRUMENT_QUOTING_CCY && forInstrument != null)
            {
                return forInstrument.Exp2;
            }
            return ci.Currency;
        }

        /// <summary>
        /// OrderVolume and TotalFee are judged by the layout of the Volume items; every other type
        /// is checked as itself.
        /// </summary>
        public bool IsOrderVolumeComType(CommissionTypes comType)
        {
            switch (comType)
            {
                case CommissionTypes.OrderVolume:
                case CommissionTypes.TotalFee:
                    return IsOrderVolumeCommissionsType(CommissionTypes.Volume);
            }
            return IsOrderVolumeCommissionsType(comType);
        }

        /// <summary>
        /// Same fallback chain as Currency, with -1 as the last resort; -1 equals
        /// INSTRUMENT_BASE_CCY, so an item without entries or rebates resolves to the instrument's
        /// Exp1 when an instrument is given.
        /// </summary>
        private int AssetID
		{
			get
			{
				if (Entry.Count > 0)
				{
				    if (Entry[0] == null)
				        return -1;
				    return Entry[0].AssetID;
				}
				if (addLiquidityRebate != null)
				    return addLiquidityRebate.AssetID;
				return removeLiquidityRebate != null ? removeLiquidityRebate.AssetID : -1;
			}
		}

        /// <summary>
        /// Read from the first entry only; null when Entry is empty or its first element is null.
        /// </summary>
        public string ShortCommissionInfo 
		{

			get
			{
				if (Entry.Count > 0)
				    return Entry[0]?.ShortCommissionInfo;
				return null;
			}

		}

		#region Types

		/// <summary>
		/// Changes par: for a combined operation type, par.OperationType is left at the second
		/// component and IsEnabled is false after the call. Any exception is logged and yields 0.
		/// </summary>
		internal double GetCommisionForType(CommissionSettings2 par)
		{
			try
			{
				// VAT is read directly from the entries of this item and does not use par.Entries.
				if (par.CommissionType == CommissionTypes.VAT)
					return GetVatComission();

				// Combined types are priced as the sum of their two parts, e.g. OPENBUY equals the
				// OPEN lookup plus the BUY lookup, with IsEnabled cleared before the second
				// lookup.
				if (par.OperationType == CommissionOpearationType.OPENBUY ||
				    par.OperationType == CommissionOpearationType.OPENSELL ||
				    par.OperationType == CommissionOpearationType.OPENSHORT ||
				    par.OperationType == CommissionOpearationType.CLOSEBUY ||
				    par.OperationType == CommissionOpearationType.CLOSESELL)
				{
					var vtuple = GetComissionOperationTypes(par.OperationType);
					double comission = 0;

					par.OperationType = vtuple.Item1;

					comission += CalculateCommisionForType(par);
					par.IsEnabled = false;
					par.OperationType = vtuple.Item2;

					return comission + CalculateCommisionForType(par);
				}

				return CalculateCommisionForType(par);
			}
			catch (Exception ex)
			{
				util.Utils.LogException(ex);
				return 0;
			}
		}

		/// <summary>
		/// Takes the first VAT commission item among entries flagged UseInVAT and returns the Value
		/// of its first value item, or 0 when there is no such item.
		/// </summary>
		private double GetVatComission()
		{
			return Entry.Where(x => x.UseInVAT)
				.SelectMany(y => y.CommissionItems)
				.FirstOrDefault(y => y.Type == CommissionTypes.VAT)?.CommissionValueItems.First().Value ?? 0;
		}

		/// <summary>
		/// Static and driven only by par.Entries. An entry counts only when par.RoundResult is set
		/// or the entry is flagged UseInVAT, and entries reporting IsEmpty are skipped.
		/// </summary>
		private static double CalculateCommisionForType(CommissionSettings2 par)
		{
			double comission = 0;
			foreach (var item in par.Entries)
			{
				if (par.RoundResult || item.UseInVAT)
				{
					if (!item.IsEmpty)
						comission += item.GetComission(par);
				}
			}
			return comission;
		}

		/// <summary>
		/// Builds the settings with BaseRate set to the band's starting lot count and VAT included.
		/// Percentage types get a " %" suffix and other types get the fee currency. isRebates only
		/// negates the sign, so a computed 0.25 becomes "-0.25 %".
		/// </summary>
		public string GetCommisionStringFormat(string feeCurrency, CommissionTypes commissionType, CommissionOpearationType commissionOpearationType, int fromLots, List<RevenueCommissionEntryItem> entry, bool isRebates = false)
		{
			var par = new CommissionSettings2
			{
				CommissionType = commissionType, 
				OperationType = commissionOpearationType,
				Entries = entry,
				BaseRate = fromLots,
				IncludeVat = true
			};
			
		    switch (commissionType)
		    {
		        case CommissionTypes.Volume:
		        case CommissionTypes.OrderVolume:
		        case CommissionTypes.FillPerLot:
		        case CommissionTypes.OrderPerLot:
                    return  (isRebates?-1:1) * Convert.ToDecimal(GetCommisionForType(par)) + " %";
                // This branch sums the raw values from this item's own Entry through
                // GetCommisionForVolumeWithMinPd; it ignores the entry argument and isRebates.
                case CommissionTypes.VolumeWithMinPd:
		            return GetCommisionForVolumeWithMinPd(commissionOpearationType) + " %";
                default:
					return (isRebates ? -1 : 1) * Convert.ToDecimal(GetCommisionForType(par)) + " " + feeCurrency;
		    }
			
            
		}

		/// <summary>
		/// Adds up every VolumeWithMinPd value whose operation type is the enum's zero value,
		/// equals the requested type, or matches either half of a combined type. Example: OPENBUY
		/// with values OPEN 0.1, BUY 0.2 and SELL 0.3 gives 0.1 + 0.2 = 0.3.
		/// </summary>
		private string GetCommisionForVolumeWithMinPd(CommissionOpearationType commissionOpearationType)
		{
			double result = 0;
			foreach (var entr in Entry)
			{
				foreach (var stry in entr.CommissionItems.Where(x => x.Type == CommissionTypes.VolumeWithMinPd))
				{
					foreach (var value in stry.CommissionValueItems)
					{

						if (value.OperationType == 0 || commissionOpearationType == value.OperationType)

							result += value.Value;
						else if (commissionOpearationType == CommissionOpearationType.OPENBUY || 
                            commissionOpearationType == CommissionOpearationType.OPENSELL || 
                            commissionOpearationType == CommissionOpearationType.OPENSHORT ||
                            commissionOpearationType == CommissionOpearationType.CLOSEBUY ||
							commissionOpearationType == CommissionOpearationType.CLOSESELL)
						{
							var vtuple = GetComissionOperationTypes(commissionOpearationType);
							if (vtuple.Item1 == value.OperationType ||
								vtuple.Item2 == value.OperationType)
								result += value.Value;
						}
					}
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Combined operation types merge the lot thresholds of both halves into one distinct list.
		/// Example: OPEN thresholds [0, 100] and BUY thresholds [0, 50] give [0, 50, 100]. The
		/// result is always sorted ascending, which AddToTable relies on to pair each threshold
		/// with the next.
		/// </summary>
		private List<int> LotsListForType(List<RevenueCommissionEntryItem> entry, CommissionTypes commisionType, CommissionOpearationType commissionOpearationType)
		{
			List<int> lst = new List<int>();
			if (commissionOpearationType == CommissionOpearationType.OPENBUY || commissionOpearationType == CommissionOpearationType.OPENSELL || commissionOpearationType == CommissionOpearationType.OPENSHORT ||
				commissionOpearationType == CommissionOpearationType.CLOSEBUY || commissionOpearationType == CommissionOpearationType.CLOSESELL)
			{
				var vtuple = GetComissionOperationTypes(commissionOpearationType);
				lst = GetLotsListForType(entry, commisionType, vtuple.Item1);
				var lottuple = GetLotsListForType(entry, commisionType, vtuple.Item2);
				for (int i = 0; i < lottuple.Count; i++)
				{
					if (!lst.Contains(lottuple[i]))
						lst.Add(lottuple[i]);
				}
			}
			else
				lst = GetLotsListForType(entry, commisionType, commissionOpearationType);

			lst.Sort();
			return lst;
		}

		/// <summary>
		/// Collects distinct FromAmount values in encounter order. ALL accepts every value item;
		/// otherwise only items with the requested operation type or with the enum's zero value are
		/// taken.
		/// </summary>
		private List<int> GetLotsListForType(List<RevenueCommissionEntryItem> entryItems, CommissionTypes commisionType, CommissionOpearationType commissionOpearationType)
		{
			var lstLotFrom = new List<int>();
			foreach (var entr in entryItems)
			{
				foreach (var stry in entr.CommissionItems.Where(x => x.Type == commisionType))
				{
					foreach (var value in stry.CommissionValueItems.Where(y => commissionOpearationType == CommissionOpearationType.ALL || y.OperationType == 0 || y.OperationType == commissionOpearationType))
					{
						if (!lstLotFrom.Contains(value.FromAmount))
							lstLotFrom.Add(value.FromAmount);
					}
				}
			}
			return lstLotFrom;
		}

		/// <summary>
		/// The two conditions may be met by different entries, so the type counts as difficult when
		/// Entry mixes a buy/sell/short breakdown with an open/close breakdown anywhere. Such types
		/// are then listed per combined operation.
		/// </summary>
		internal bool IsDifficult(CommissionTypes commissionType)
		{
			return Entry.Any(x => x.CommissionItems.Any(y => y.Type == commissionType && y.ContainsBuySellShort) && this.Entry.Any(z => z.CommissionItems.Any(y => y.Type == commissionType && y.ContainsOpenClose)));
		}

		private bool ContainsComission(List<RevenueCommissionEntryItem> entry, CommissionTypes type)
		{
			return entry.Any(x => x.CommissionItems.Any(y => y.Type == type));
		}

		/// <summary>
		/// Item1 holds only when every item of the type reports a uniform layout, and is true when
		/// there are none. Item2 holds when any item shows open/close. Item3 holds when any item
		/// has a short value.
		/// </summary>
		private (bool, bool, bool) GetShowFormat(CommissionTypes type)
		{
            bool oBOS = !Entry.Any(x => x.CommissionItems.Any(y => y.Type == type && y.GetShowFormat().Item1 == false)); //all
            bool oC = Entry.Any(x => x.CommissionItems.Any(y => y.Type == type && y.GetShowFormat().Item2 == true)); //open\close
            bool sHORT = Entry.Any(x => x.CommissionItems.Any(y => y.Type == type && y.ContainsShort == true)); //short
			return (oBOS, oC, sHORT);
		}

		/// <summary>
		/// When the first entry carries short commission info, that single row replaces the whole
		/// fee table. Otherwise types are visited in the enumeration order of _feeTypesInShowOrder,
		/// and each type present in Entry adds its rows.
		/// </summary>
		public void AddFeeItems(List<string> itemsForTable)
		{
            if (!string.IsNullOrEmpty(ShortCommissionInfo))
            {
                itemsForTable.Add("InstrumentDetailsPanel.ShortComissionInfo");
                return;
            }

			foreach (var kv in _feeTypesInShowOrder)
			{
				var type = kv.Key;
				if (ContainsComission(Entry, type))
				{
					var objects = GetShowFormat(type);
					// Same value as kv.Value.
					string key = _feeTypesInShowOrder[kv.Key];
					switch (type)
					{
						case CommissionTypes.FillPerLot:
						case CommissionTypes.Volume:
						case CommissionTypes.OrderVolume:
                        case CommissionTypes.VolumeWithMinPd:
						case CommissionTypes.OrderPerLot:
                        case CommissionTypes.OptionExercise:
							if (!IsDifficult(type))
								AddToTableNotDifficult(itemsForTable, Entry, type, objects, key);
							else
                                AddToTableDifficult(itemsForTable, Entry, type, objects.Item3, key);
							break;
						case CommissionTypes.PerFill:
						case CommissionTypes.PerTrancaction:
                        case CommissionTypes.PerPhoneTrancaction:
							AddToTable(itemsForTable, Entry, type, key, CommissionOpearationType.ALL);
							break;
						// VAT gets a bare key without operation or lot parts;
						// GetComissionDataValue matches the VAT key before any splitting.
						case CommissionTypes.VAT:
							itemsForTable.Add(key);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Each rebate entry is wrapped in a one-element list so the same row builders as Entry can
		/// be used. Each rebate row covers all operation types, and only FillPerLot, OrderPerLot
		/// and Volume rows are produced.
		/// </summary>
		public void AddRebatesItems(List<string> itemsForTable)
		{
			if (this.AddLiquidityRebate != null)
			{
				var lstAdd = new List<RevenueCommissionEntryItem> { AddLiquidityRebate };
				if (ContainsComission(lstAdd, CommissionTypes.FillPerLot))
					AddToTable(itemsForTable, lstAdd, CommissionTypes.FillPerLot, "InstrumentDetailsPanel.AddLiqudityRebatePerLot", CommissionOpearationType.ALL);

				if (ContainsComission(lstAdd, CommissionTypes.OrderPerLot))
					AddToTable(itemsForTable, lstAdd, CommissionTypes.OrderPerLot, "InstrumentDetailsPanel.AddLiqudityRebateOrderPerLot", CommissionOpearationType.ALL);

				if (ContainsComission(lstAdd, CommissionTypes.Volume))
					AddToTable(itemsForTable, lstAdd, CommissionTypes.Volume, "InstrumentDetailsPanel.AddLiqudityRebatePerVolume", CommissionOpearationType.ALL);
			}
			if (this.RemoveLiquidityRebate != null)
			{
				var lstRemove = new List<RevenueCommissionEntryItem> { RemoveLiquidityRebate };
				if (ContainsComission(lstRemove, CommissionTypes.FillPerLot))
					AddToTable(itemsForTable, lstRemove, CommissionTypes.FillPerLot, "InstrumentDetailsPanel.RemoveLiqudityRebatePerLot", CommissionOpearationType.ALL);

				if (ContainsComission(lstRemove, CommissionTypes.OrderPerLot))
					AddToTable(itemsForTable, lstRemove, CommissionTypes.OrderPerLot, "InstrumentDetailsPanel.RemoveLiqudityRebateOrderPerLot", CommissionOpearationType.ALL);

				if (ContainsComission(lstRemove, CommissionTypes.Volume))
					AddToTable(itemsForTable, lstRemove, CommissionTypes.Volume, "InstrumentDetailsPanel.RemoveLiqudityRebatePerVolume", CommissionOpearationType.ALL);
			}
		}

		/// <summary>
		/// Lists the five combined operation types in a fixed order; OPENSHORT is added only when
		/// some item has a short value.
		/// </summary>
		private void AddToTableDifficult(List<string> itemsForTable, List<RevenueCommissionEntryItem> entryItems, CommissionTypes type, bool ContainsShort, string key)
		{
			AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.OPENBUY);
			AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.OPENSELL);
			if (ContainsShort)
				AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.OPENSHORT);
			AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.CLOSEBUY);
			AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.CLOSESELL);
		}

		/// <summary>
		/// Picks the coarsest split that fits: a single ALL row set, otherwise OPEN and CLOSE when
		/// any item shows open/close, else BUY and SELL, plus SHORT when a short value exists.
		/// </summary>
		private void AddToTableNotDifficult(List<string> itemsForTable, List<RevenueCommissionEntryItem> entryItems, CommissionTypes type, (bool,bool,bool) showformat, string key)
		{
			if (showformat.Item1)
				AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.ALL);
			else
			{
				if (showformat.Item2)
				{
					AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.OPEN);
					AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.CLOSE);
				}
				else
				{
					AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.BUY);
					AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.SELL);
				}
				if (showformat.Item3)
					AddToTable(itemsForTable, entryItems, type, key, CommissionOpearationType.SHORT);
			}
		}

		/// <summary>
		/// One row per lot threshold, each ending at the next threshold, and the last at -1 for an
		/// open end. Example: thresholds [0, 50, 100] for BUY give key^*^BUY^*^0^*^50,
		/// key^*^BUY^*^50^*^100 and key^*^BUY^*^100^*^-1.
		/// </summary>
		private void AddToTable(List<string> itemsForTable, List<RevenueCommissionEntryItem> items, CommissionTypes type, string key, CommissionOpearationType operType)
		{
			var lstLotFrom = LotsListForType(items, type, operType);
			for (int i = 0; i < lstLotFrom.Count; i++)
				itemsForTable.Add(key + splitter + operType.ToString() + splitter + lstLotFrom[i] + splitter + ((i + 1 < lstLotFrom.Count) ? lstLotFrom[i + 1] : -1));
		}

		/// <summary>
		/// Callers only pass the five combined types; any other value also falls to the default
		/// pair (CLOSE, SELL).
		/// </summary>
		private static (CommissionOpearationType, CommissionOpearationType) GetComissionOperationTypes(CommissionOpearationType commissionOpearationType)
		{
			switch (commissionOpearationType)
			{
				case CommissionOpearationType.OPENBUY:
					return (CommissionOpearationType.OPEN, CommissionOpearationType.BUY);
				case CommissionOpearationType.OPENSELL:
					return (CommissionOpearationType.OPEN, CommissionOpearationType.SELL);
				case CommissionOpearationType.OPENSHORT:
					return (CommissionOpearationType.OPEN, CommissionOpearationType.SHORT);
				case CommissionOpearationType.CLOSEBUY:
					return (CommissionOpearationType.CLOSE, CommissionOpearationType.BUY);
				default:
					return (CommissionOpearationType.CLOSE, CommissionOpearationType.SELL);
			}
		}

		/// <summary>
		/// A band spanning 0 to -1 is shown as the bare value unless the variant is PRICEorLAST.
		/// Otherwise the label is the translated Amount, Price or Last, and the flags choose
		/// between &lt;= and &lt;. Example: "50", "100", "2 USD", true, false gives "50 &lt;=
		/// Amount &lt; 100^*^2 USD", and a lotsTo of "-1" prints ∞ instead of a number.
		/// </summary>
		internal static string GetFeeString(string lotsFrom, string lotsTo, string value, bool allowLimit, bool allowHighLimit, string sessLocale, FeeVariant feeVar = FeeVariant.Money) //feeVar 0 - Amount, 1 - Price
		{
			if (lotsFrom == "0" && lotsTo == "-1" && feeVar != FeeVariant.PRICEorLAST)
				return value;
			string var = Localization2.Translate("InstrumentDetailsPanel.Amount");
		    switch (feeVar)
		    {
                case FeeVariant.PRICE: var = Localization2.Translate("InstrumentDetailsPanel.Price"); break;
                case FeeVariant.PRICEorLAST: var = Localization2.Translate("InstrumentDetailsPanel.Last"); break;
			}
		    

            return lotsFrom + (allowLimit ? " <= " : " < ") + var + (allowHighLimit ? " <= " : " < ") + (lotsTo == "-1" ? "∞" : lotsTo) + splitter + value;
		}

		/// <summary>
		/// Matches the row key by substring, first against the Entry fee keys, then the add rebate
		/// keys, then the remove rebate keys. The first match wins, and the result is null when
		/// nothing matches.
		/// </summary>
		public string GetComissionDataValue(string feeCurrency, string key, string sessLocale)
		{
            if (Entry != null)
			{
                if (key.Contains("InstrumentDetailsPanel.PerLot"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.FillPerLot, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.OrderPerLot"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.OrderPerLot, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.PerFill"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.PerFill, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.PerVolume"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.Volume, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.PerOrderVolume"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.OrderVolume, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.PerTransaction"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.PerTrancaction, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.PerPhoneTransaction"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.PerPhoneTrancaction, sessLocale, Entry);

                // VAT rows carry no band, so the whole VAT value is formatted directly with -1 as
                // the lot base.
                if (key.Contains("InstrumentDetailsPanel.VAT"))
                    return GetCommisionStringFormat(feeCurrency, CommissionTypes.VAT, CommissionOpearationType.ALL, -1, Entry);

				if (key.Contains("InstrumentDetailsPanel.VolumeWithMinPD"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.VolumeWithMinPd, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.OptionExercise"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.OptionExercise, sessLocale, Entry);

                if (key.Contains("InstrumentDetailsPanel.ShortComissionInfo"))
                    return ShortCommissionInfo ?? string.Empty;
			}
			if (this.AddLiquidityRebate != null)
			{
				var lstAdd = new List<RevenueCommissionEntryItem> { AddLiquidityRebate };
				if (key.Contains("InstrumentDetailsPanel.AddLiqudityRebatePerLot"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.FillPerLot, sessLocale, lstAdd);

				if (key.Contains("InstrumentDetailsPanel.AddLiqudityRebateOrderPerLot"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.OrderPerLot, sessLocale, lstAdd);

				if (key.Contains("InstrumentDetailsPanel.AddLiqudityRebatePerVolume"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.Volume, sessLocale, lstAdd);
			}
			if (this.RemoveLiquidityRebate != null)
			{
				var lstRemove = new List<RevenueCommissionEntryItem> { RemoveLiquidityRebate };
				if (key.Contains("InstrumentDetailsPanel.RemoveLiqudityRebatePerLot"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.FillPerLot, sessLocale, lstRemove);
           
				if (key.Contains("InstrumentDetailsPanel.RemoveLiqudityRebateOrderPerLot"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.OrderPerLot, sessLocale, lstRemove);

                if (key.Contains("InstrumentDetailsPanel.RemoveLiqudityRebatePerVolume"))
                    return GetComissionDataValue(feeCurrency, key, CommissionTypes.Volume, sessLocale, lstRemove);
			}
			return null;
		}
        /// <summary>
        /// Expects exactly the four parts written by AddToTable; anything else returns null. The
        /// operation name is parsed case-insensitively, and a non-numeric lot part throws from
        /// Convert.ToInt32. The band is printed with an inclusive lower and an exclusive upper
        /// bound.
        /// </summary>
        private string GetComissionDataValue(string feeCurrency, string key, CommissionTypes type, string sessLocale, List<RevenueCommissionEntryItem> entry)
        {
            // Splitting on the single characters '^' and '*' turns each "^*^" into empty pieces,
            // which RemoveEmptyEntries drops, so the key text itself must not contain either
            // character.
            var keys = key.Split(CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
            if (keys.Length == 4)
            {
                CommissionOpearationType commissionOpearationType = (CommissionOpearationType)Enum.Parse(typeof(CommissionOpearationType), keys[1], true);
                int from = Convert.ToInt32(keys[2]);
                string to = keys[3];

                return GetFeeString(from.ToString(), to, GetCommisionStringFormat(feeCurrency, type, commissionOpearationType, from, entry), true, false, sessLocale);
            }
            return null;
        }

        /// <summary>
        /// useBuySell turns false at the first item that needs different buy/sell/short values and
        /// stays false for the rest of the scan. The method returns true at the first item that has
        /// open/close values while that flag is false, or whose buy and open/close values are
        /// equal.
        /// </summary>
        public bool IsOrderVolumeCommissionsType(CommissionTypes type)
        {
            bool useBuySell = true;
            foreach (var revworg in this.Entry)
            {
                foreach (var revcommitem in revworg.CommissionItems.Where(x => x.Type == type))
                {
                    bool isOpenAndClose = revcommitem.CommissionValueItems.Any(x => x.OperationType == CommissionOpearationType.OPEN || x.OperationType == CommissionOpearationType.CLOSE);
                    if (NeedDifferent_BuySell_Short(revcommitem.CommissionValueItems)) useBuySell = false;
                    if ((!useBuySell && isOpenAndClose) || revcommitem.AreEqualBuyOpenCloseValues )
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// More than two values with any differing operation type always count as different.
        /// Exactly two count only when both the operation types and the values differ. Example: BUY
        /// 1.0 with SELL 1.0 gives false, and BUY 1.0 with SELL 1.5 gives true. Zero or one value
        /// gives false.
        /// </summary>
        private bool NeedDifferent_BuySell_Short(List<RevenueCommissionValueItem> CommissionValueItems)
        {
            if (CommissionValueItems.Count > 2
                && CommissionValueItems.Any(x => x.OperationType != CommissionValueItems[0].OperationType))
            {
                return true;
            }
            if (CommissionValueItems.Count == 2
                && CommissionValueItems[0].OperationType != CommissionValueItems[1].OperationType
                && CommissionValueItems[0].Value != CommissionValueItems[1].Value)
            {
                return true;
            }
            return false;
        }


        #endregion

        #region Static

        /// <summary>
        /// Field separator inside table row keys, written by AddToTable and GetFeeString.
        /// </summary>
        static string splitter = "^*^";

        /// <summary>
        /// The separator's characters, used by GetComissionDataValue to split a row key back into
        /// its parts.
        /// </summary>
        public static char[] CommisionSplitterArr = new char[] { '^', '*', '^' };

        public static readonly string KEY_SwapBuy = "InstrumentDetailsPanel.SwapBuy";
        public static readonly string KEY_SwapSell = "InstrumentDetailsPanel.SwapSell";
        // The tooltip key the details panel replaces with the instrument's short swap info (as
        // "InstrumentDetailsPanel.ShortComissionInfo" with the account's short commission info).
        public static readonly string KEY_ShortSwapInfo = "InstrumentDetailsPanel.ShortSwapInfo";
        // The care (manually worked) order's commission row of the order entry's info block.
        public const string KEY_CareOrder = "InstrumentDetailsPanel.CareOrderCommission";

        /// <summary>
        /// Row keys of the fee section, including the two swap keys.
        /// </summary>
        public static readonly string[] Fee =
        {
            "InstrumentDetailsPanel.PerLot",
            "InstrumentDetailsPanel.OrderPerLot", 
            "InstrumentDetailsPanel.PerFill",
            "InstrumentDetailsPanel.PerTransaction",
            "InstrumentDetailsPanel.PerPhoneTransaction",
            "InstrumentDetailsPanel.PerVolume",
            "InstrumentDetailsPanel.VAT",
            KEY_SwapBuy,
            KEY_SwapSell
		};

		/// <summary>
		/// Row keys of the rebate section; each matches a key emitted by AddRebatesItems.
		/// </summary>
		public static readonly string[] Rebate =
		{
			"InstrumentDetailsPanel.AddLiqudityRebatePerLot",
            "InstrumentDetailsPanel.AddLiqudityRebateOrderPerLot",
            "InstrumentDetailsPanel.AddLiqudityRebatePerVolume",
			"InstrumentDetailsPanel.RemoveLiqudityRebatePerLot",
            "InstrumentDetailsPanel.RemoveLiqudityRebateOrderPerLot",
            "InstrumentDetailsPanel.RemoveLiqudityRebatePerVolume",
		};
				
        /// <summary>
        /// Backs TryGetComissionTypeByKey; lookups are exact and case-sensitive.
        /// </summary>
        private static Dictionary<string, CommissionTypes> _feeTypes = new Dictionary<string, CommissionTypes>()
        {
            { "OrderEntry.InfoBlock.Total fee", CommissionTypes.TotalFee},
            { "InstrumentDetailsPanel.PerLot", CommissionTypes.FillPerLot },
            { "InstrumentDetailsPanel.OrderPerLot", CommissionTypes.OrderPerLot },
            { "InstrumentDetailsPanel.Volume", CommissionTypes.Volume },
            { "InstrumentDetailsPanel.OrderVolume", CommissionTypes.OrderVolume },
            { "InstrumentDetailsPanel.PerFill", CommissionTypes.PerFill },
            { "InstrumentDetailsPanel.PerTransaction", CommissionTypes.PerTrancaction },
            { "InstrumentDetailsPanel.PerPhoneTransaction", CommissionTypes.PerPhoneTrancaction },
            { "InstrumentDetailsPanel.VAT", CommissionTypes.VAT },
            { "InstrumentDetailsPanel.VolumeWithMinPD", CommissionTypes.VolumeWithMinPd },
            { "InstrumentDetailsPanel.OptionExercise",CommissionTypes.OptionExercise}
        };

        /// <summary>
        /// Gives both the row key prefix of each commission type and the order in which AddFeeItems
        /// visits the types; TotalFee has no row here.
        /// </summary>
        private static Dictionary<CommissionTypes, String> _feeTypesInShowOrder = new Dictionary<CommissionTypes, String>()
        {
            {CommissionTypes.FillPerLot, "InstrumentDetailsPanel.PerLot"},
            {CommissionTypes.OrderPerLot, "InstrumentDetailsPanel.OrderPerLot"},
            {CommissionTypes.Volume, "InstrumentDetailsPanel.PerVolume"},
            {CommissionTypes.OrderVolume, "InstrumentDetailsPanel.PerOrderVolume"},
            {CommissionTypes.VolumeWithMinPd, "InstrumentDetailsPanel.VolumeWithMinPD"},
            {CommissionTypes.PerFill, "InstrumentDetailsPanel.PerFill"},
            {CommissionTypes.PerTrancaction, "InstrumentDetailsPanel.PerTransaction"},
            {CommissionTypes.PerPhoneTrancaction, "InstrumentDetailsPanel.PerPhoneTransaction"},
            {CommissionTypes.OptionExercise, "InstrumentDetailsPanel.OptionExercise"},
            {CommissionTypes.VAT, "InstrumentDetailsPanel.VAT"}
        };

        /// <summary>
        /// Keys are field names looked up in the instrument's AdditionalFields; each value is the
        /// localisation key of the unit appended after the field value, and an empty key means no
        /// unit.
        /// </summary>
        private static readonly Dictionary<string, string> _swapsCommissionItems = new Dictionary<string, string>
        {
            {"Latest historical long swap", "InstrumentDetailsPanel.SwapsCommission.Points" },
            {"Latest historical short swap", "InstrumentDetailsPanel.SwapsCommission.Points" },
            {"Historical swap last updated on", string.Empty},
        };

	    /// <summary>
	    /// Returns a prefixed row key for each swap field the instrument actually carries, in this
	    /// table's enumeration order; a null instrument or missing fields give an empty list.
	    /// </summary>
	    public static List<string> GetSwapsCommissionItems(IInstrument instrument)
	    {
	        var res = new List<string>();
            foreach (var item in _swapsCommissionItems)
            {
                if (instrument?.AdditionalFields != null && instrument.AdditionalFields.ContainsKey(item.Key))
                    res.Add("InstrumentDetailsPanel." + item.Key);
            }
	        return res;
	    }

        /// <summary>
        /// Strips the prefix added by GetSwapsCommissionItems, reads the raw field value and
        /// appends the translated unit, e.g. a value of 1.5 becomes "1.5 " plus the translated
        /// Points label.
        /// </summary>
        public static bool TryGetSwapCommission(string key, IInstrument instr, out string res)
        {
            string k = key.Replace("InstrumentDetailsPanel.", string.Empty);
            string val;
            if (instr?.AdditionalFields != null && instr.AdditionalFields.TryGetValue(k, out val))
            {
                res = val + " " + Localization2.Translate(_swapsCommissionItems[k]);
                return true;
            }
            res = null;
            return false;
        }
        #endregion
    }
}
