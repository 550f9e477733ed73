using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Instruments2;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using tcgui.table;
using Resources;
using ITableItem2;
using BrokerInfo = TradeHistory.BrokerEntry;

namespace Accounts
{
	// Token: 0x0200011F RID: 287
	public partial class AggressoBalanceItem : TableItemBase, ITableItem
	{
		// Token: 0x06000E23 RID: 3619 RVA: 0x000B5008 File Offset: 0x000B3208
		public AggressoBalanceItem(string id, Trading.Orders.IInstrument instrument, InstrumentStatisticData satisticData) : base(null)
		{
			this.listeners = new List<IItemListener>();
			this.itemId = id;
			this.instrument = instrument;
			this.statisticData = satisticData;
			// The broker is looked up once here and kept for the row's lifetime, so a broker that
			// appears in the cache later is not picked up by this row.
			if (instrument != null && ((CachedInstrument)instrument).DataCache != null)
			{
				SeriesCacheEntry seriesEntry = ((CachedInstrument)instrument).DataCache.GetSeriesEntry(instrument);
				if (seriesEntry != null)
				{
					// The statistic's SourceId is the broker key, so statisticData must not be
					// null whenever the instrument has a data cache.
					this.broker = seriesEntry.GetBroker((int)this.statisticData.SourceId);
				}
			}
		}

		// Token: 0x170009C8 RID: 2504
		// (get) Token: 0x06000E24 RID: 3620 RVA: 0x000B5076 File Offset: 0x000B3276
		public string Symbol
		{
			get
			{
				BrokerInfo brokerInfo = this.broker;
				if (brokerInfo == null)
				{
					return null;
				}
				return brokerInfo.Name;
			}
		}

		// Token: 0x170009C9 RID: 2505
		// (get) Token: 0x06000E25 RID: 3621 RVA: 0x000B5089 File Offset: 0x000B3289
		public string ItemId
		{
			get
			{
				return this.itemId;
			}
		}

		// Token: 0x06000E26 RID: 3622 RVA: 0x000B5091 File Offset: 0x000B3291
		public int ColumnCount()
		{
			return AggressoBalanceItem.columns.Length;
		}

		// Token: 0x06000E27 RID: 3623 RVA: 0x000B509C File Offset: 0x000B329C
		public void addItemListener(IItemListener listener)
		{
			if (!this.listeners.Contains(listener))
			{
				this.listeners.Add(listener);
			}
		}

		// Token: 0x06000E28 RID: 3624 RVA: 0x000B50B9 File Offset: 0x000B32B9
		public void removeItemListener(IItemListener listener)
		{
			if (this.listeners.Contains(listener))
			{
				this.listeners.Remove(listener);
			}
		}

		// Token: 0x06000E29 RID: 3625 RVA: 0x000B50D8 File Offset: 0x000B32D8
		public string getColumnLabel(int column, out object value)
		{
			value = this.getValue(column);
			// Columns 2 and 3 (percent and financial volume) show two decimals, with NaN shown as
			// the localized N/A text.
			if (column != 2 && column != 3)
			{
				if (column == 4)
				{
					// Quantity is formatted by the instrument's rules only when its data cache is
					// present; otherwise it falls through to plain ToString.
					if (this.instrument != null && ((CachedInstrument)this.instrument).DataCache != null && value is double)
					{
						return Trading.Orders.LotLimits.FormatVolume(this.instrument, (double)value, true, ProductType.General);
					}
				}
				else if (column == 5 && this.instrument != null && value is double)
				{
					return this.instrument.formatPrice((double)value, true);
				}
			}
			else if (value is double)
			{
				if (double.IsNaN((double)value))
				{
					return Charting.Localization2.Translate("general.N_A");
				}
				return ((double)value).ToString("N2");
			}
			// Every other column, and any value that is not a double, uses plain ToString, with
			// null shown as an empty string.
			if (value == null)
			{
				return "";
			}
			return value.ToString();
		}

		// Token: 0x06000E2A RID: 3626 RVA: 0x000B518C File Offset: 0x000B338C
		public object getValue(int column)
		{
			object result;
			switch (column)
			{
			case 0:
				result = this.statisticData.IsChecked;
				break;
			case 1:
			{
				BrokerInfo brokerInfo = this.broker;
				result = ((brokerInfo != null) ? brokerInfo.Name : null);
				break;
			}
			case 2:
				// The stored ratio is scaled to a percentage, so 0.125 is shown as 12.50.
				result = this.statisticData.VolumePercentage * 100.0;
				break;
			case 3:
				result = this.statisticData.Volume;
				break;
			case 4:
				result = this.statisticData.Quantity;
				break;
			case 5:
				result = this.statisticData.Price;
				break;
			case 6:
			{
				BrokerInfo brokerInfo2 = this.broker;
				result = ((brokerInfo2 != null) ? brokerInfo2.Id : null);
				break;
			}
			default:
				// An unknown column gives an empty string rather than null, so the label becomes
				// an empty string too.
				result = "";
				break;
			}
			return result;
		}

		// Token: 0x06000E2B RID: 3627 RVA: 0x000B5258 File Offset: 0x000B3458
		public ColumnParams GetColumnParams(int i)
		{
			return AggressoBalanceItem.columns[i];
		}

		// Token: 0x06000E2C RID: 3628 RVA: 0x000B5262 File Offset: 0x000B3462
		public Account GetCurrentAccount()
		{
			// This row is tied to an instrument, not an account, so there is never a current
			// account.
			return null;
		}

		// Token: 0x06000E2D RID: 3629 RVA: 0x000B5265 File Offset: 0x000B3465
		public Trading.Orders.IInstrument GetCurrentInstrument()
		{
			return this.instrument;
		}

		// Token: 0x06000E2E RID: 3630 RVA: 0x000B526D File Offset: 0x000B346D
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < AggressoBalanceItem.dataTypes.Length)
			{
				return AggressoBalanceItem.dataTypes[columnIndex];
			}
			return QuickTableComparingType.Double;
		}

		// Token: 0x04000ABE RID: 2750
		private readonly List<IItemListener> listeners;

		// Token: 0x04000ABF RID: 2751
		private readonly string itemId;

		// Token: 0x04000AC0 RID: 2752
		private readonly Trading.Orders.IInstrument instrument;

		// Token: 0x04000AC1 RID: 2753
		private InstrumentStatisticData statisticData;

		// Token: 0x04000AC2 RID: 2754
		private readonly BrokerInfo broker;

		// Token: 0x04000AC5 RID: 2757
		private static readonly ColumnParams[] columns = new ColumnParams[]
		{
			new ColumnParams("panel.aggressoBalance.DisplayChart", 20, ColumnAlignment.right, false, true, true, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("panel.aggressoBalance.brokers", 65, ColumnAlignment.right, false, true, false, false, false, 0.0, 2147483647, ColumnAlignment2.center, true),
			new ColumnParams("panel.aggressoBalance.Percent", 65, ColumnAlignment.middle, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, false),
			new ColumnParams("panel.aggressoBalance.financialVolume", 65, ColumnAlignment.middle, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("panel.aggressoBalance.quantity", 65, ColumnAlignment.middle, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("panel.aggressoBalance.averagePrice", 65, ColumnAlignment.middle, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, false),
			new ColumnParams("panel.aggressoBalance.brokersId", 65, ColumnAlignment.right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true)
		};

		// Token: 0x04000AC6 RID: 2758
		private static readonly QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
		{
			QuickTableComparingType.String,
			QuickTableComparingType.String,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.String
		};
	}
}
