/*
 * Supplies the rows of the asset allocation table. AllocationRow turns one model allocation into
 * nine display columns. TotalRow reuses that column layout but shows only a label and a total
 * weight. The table reads each row through getColumnLabel, which also hands back the raw value
 * from getValue for sorting and editing. The column layout lives in two static nine-entry arrays
 * built once by the static constructor, and the column indexes 0 to 8 in every switch must stay in
 * step with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Instruments2;
using LorbeVik.Exceptions;
using Core2;
using com.TalnoNor.Trading.util;
using OrderEntry2;
using AccountSelection;
using Accounts;
using InstrumentData;
using AllocationModels;
using QuickTableControls;
using System.ComponentModel;
using LorbeVik.Cache;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using AccountLookup;
using com.TalnoNor.Trading.controls;
using Controls2;
using Resources;
using Data2;
using PortfolioModels;
using ITableItem2;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Other;
using InstrumentList = Trading.CustomLists.CustomList;
using ModelAllocation = App.Portfolio.Allocation;

namespace AllocationModels
{
	internal partial class TotalRow : AllocationRow
	{
		/// <summary>
		/// Fixed key for the one summary row. The base ItemId reads Allocation, which is null here
		/// because the base constructor receives no allocation.
		/// </summary>
		public override string ItemId
		{
			get
			{
				return "Total";
			}
		}

		/// <summary>
		/// Passing null leaves Allocation and Instrument null, which is why both column methods are
		/// overridden rather than inherited.
		/// </summary>
		public TotalRow(SessionSettings sessionSettings)
			: base(null, sessionSettings)
		{
		}

		/// <summary>
		/// Only column 0 (the translated label) and column 6 (the total) show text. For example, a
		/// Total of 99.5 appears as "99.50%", using the separators of the current culture.
		/// </summary>
		public override string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			switch (column)
			{
			case 0:
				return Charting.Localization2.Translate("screen.PortfolioManagement.ModelDetails.Overview.Allocation.Total");
			case 6:
				return Total.ToString("N2") + "%";
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Column 8 returns SortIndex so the hidden sort column can place this row. Column 0 is an
		/// empty value even though its label is text.
		/// </summary>
		public override object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return string.Empty;
			case 6:
				return Total;
			case 8:
				return SortIndex;
			default:
				return string.Empty;
			}
		}
	}
	internal partial class AllocationRow : TableItemBase, ITableItem
	{
		/// <summary>
		/// Row with no allocation or settings, used as the column template when AllocationView
		/// binds its table.
		/// </summary>
		public AllocationRow()
			: base(null)
		{
			listeners = new List<IItemListener>();
		}

		/// <summary>
		/// A null allocation is accepted and leaves Instrument null, which TotalRow relies on.
		/// </summary>
		public AllocationRow(ModelAllocation allocation, SessionSettings sessionSettings)
			: base(sessionSettings)
		{
			listeners = new List<IItemListener>();
			Allocation = allocation;
			Instrument = allocation?.Instrument;
		}

		/// <summary>
		/// Key in the form "TradableId:RouteId", for example "12345:7". AllocationView builds the
		/// same string when it removes a row, so the two must change together.
		/// </summary>
		public virtual string ItemId
		{
			get
			{
				return $"{Allocation.TradableId}:{Allocation.RouteId}";
			}
		}

		/// <summary>
		/// Adding the same listener twice has no effect, so each listener gets one update per
		/// fireUpdate call.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!listeners.Contains(listener))
			{
				listeners.Add(listener);
			}
		}

		public int ColumnCount()
		{
			return Columns.Length;
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return ColumnTypes[columnIndex];
		}

		/// <summary>
		/// The display text differs from getValue for the cash row, which has no instrument. It
		/// shows the translated cash label in column 0 and "N/A" in column 3, while the values stay
		/// empty strings. Column 6 shows the weight with two decimals and a percent sign, so 12.5
		/// becomes "12.50%". Column 7 stays empty because its remove icon comes from the cell style
		/// the view sets.
		/// </summary>
		public virtual string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			switch (column)
			{
			case 0:
				if (Instrument != null)
				{
					return Instrument.DisplayName;
				}
				return Charting.Localization2.Translate("screen.PortfolioManagement.ModelDetails.Cash");
			case 1:
				return Instrument?.TradingExchange ?? string.Empty;
			case 2:
				return Instrument?.Description ?? string.Empty;
			case 3:
				if (Instrument == null)
				{
					return Charting.Localization2.Translate("general.N_A");
				}
				return App.Rendering.InstrumentImageCache.GetCountryCode(Instrument.CountryId) ?? string.Empty;
			case 4:
				return InstrumentList.GetSector(Instrument) ?? Charting.Localization2.Translate("general.N_A");
			case 5:
				return InstrumentList.GetIndustry(Instrument) ?? Charting.Localization2.Translate("general.N_A");
			case 6:
				return Allocation.Weight.ToString("N2") + "%";
			case 7:
				return string.Empty;
			case 8:
				return SortIndex.ToString();
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Column 8 holds SortIndex and is marked hidden each time its parameters are requested, so
		/// it orders the rows without being shown.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			ColumnParams columnParams = Columns[i];
			if (i == 8)
			{
				columnParams.Hidden = true;
			}
			return columnParams;
		}

		/// <summary>
		/// Column 6 returns the weight as a double, matching the Double entry in ColumnTypes.
		/// Column 8 returns SortIndex as an integer.
		/// </summary>
		public virtual object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return Instrument?.DisplayName ?? string.Empty;
			case 1:
				return Instrument?.TradingExchange ?? string.Empty;
			case 2:
				return Instrument?.Description ?? string.Empty;
			case 3:
				if (Instrument == null)
				{
					return string.Empty;
				}
				return App.Rendering.InstrumentImageCache.GetCountryCode(Instrument.CountryId) ?? string.Empty;
			case 4:
				return InstrumentList.GetSector(Instrument) ?? string.Empty;
			case 5:
				return InstrumentList.GetIndustry(Instrument) ?? string.Empty;
			case 6:
				return Allocation.Weight;
			case 7:
				return string.Empty;
			case 8:
				return SortIndex;
			default:
				return string.Empty;
			}
		}

		public void removeItemListener(IItemListener listener)
		{
			if (listeners.Contains(listener))
			{
				listeners.Remove(listener);
			}
		}

		public override void fireUpdate()
		{
			for (int i = 0; i < listeners.Count; i++)
			{
				listeners[i].updateItem(this);
			}
		}

		/// <summary>
		/// Entry i of each array describes column i. Adding a column means extending both arrays
		/// and every column switch together, and ColumnCount follows the length of Columns.
		/// </summary>
		static AllocationRow()
		{
			ColumnTypes = new QuickTableComparingType[]
			{
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.Double,
				QuickTableComparingType.String,
				QuickTableComparingType.Integer
			};
			Columns = new ColumnParams[]
			{
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Symbol", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.TradingExchange", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.SymbolDescription", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Country", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Sector", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Industry", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Allocation", 65, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.Allocation.TableItem.Remove", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("Sort", 65, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true)
			};
		}
	}
}
