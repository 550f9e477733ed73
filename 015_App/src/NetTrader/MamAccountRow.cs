/*
 * Supplies one row of a six-column quick table for a MAM account: getValue exposes a check flag,
 * quantity, close quantity, account login, balance and current balance, and getColumnLabel turns
 * the same values into display text, with the balance columns formatted by vky. The constructor
 * stores the position, a currency flag and a balance object that the balance columns read. Each
 * instance gets a distinct numeric ItemId from a shared static counter. Column sort types and
 * column layout are kept in two parallel static arrays indexed by column number.
 */
using System;
using System.Windows.Forms;
using Contracts;
using AccountsPanel;
using HotKeys;
using com.TalnoNor.Trading.util;
using Calendar;

namespace NetTrader;

public partial class MamAccountRow : ItemBase, IQuickTableItem
{
	/// <summary>
	/// Shared by all rows; each constructor increments it before use, so the first row created gets
	/// ItemId "1" and the next gets "2".
	/// </summary>
	private static int instanceCounter = 0;

	/// <summary>
	/// Entry i gives the sort type of column i in columns below, so both arrays must keep the same
	/// length and order.
	/// </summary>
	private static readonly QuickTableComparingType[] columnComparingTypes = new QuickTableComparingType[6]
	{
		QuickTableComparingType.String,
		QuickTableComparingType.Number,
		QuickTableComparingType.Number,
		QuickTableComparingType.String,
		QuickTableComparingType.Number,
		QuickTableComparingType.Number
	};

	/// <summary>
	/// The index of each entry is the column number used by getValue and getColumnLabel; columns 0
	/// and 3 start hidden.
	/// </summary>
	private static readonly ColumnParams[] columns = new ColumnParams[6]
	{
		new ColumnParams("panel.MamManagerPanel.account.Active", 45, ColumnAlignment.Left, visible: false, enableSorting: true, enableMovement: false, iconsOnly: false, logic: false, 0.0, 30, ColumnFormat.Default, true),
		new ColumnParams("panel.MamManagerPanel.account.Qty", 70, ColumnAlignment.Right, visible: true, enableSorting: true, enableMovement: false, iconsOnly: false, logic: false, 0.0, 30, ColumnFormat.Default, true),
		new ColumnParams("panel.MamManagerPanel.account.closeQty", 70, ColumnAlignment.Right, visible: true, enableSorting: true, enableMovement: false, iconsOnly: false, logic: false, 0.0, 30, ColumnFormat.Default, true),
		new ColumnParams("panel.MamManagerPanel.account.Account", 70, ColumnAlignment.Left, visible: false, enableSorting: true, enableMovement: false, iconsOnly: false, logic: false, 0.0, 30, ColumnFormat.Default, true),
		new ColumnParams("panel.MamManagerPanel.account.Balance", 70, ColumnAlignment.Right, visible: true, enableSorting: true, enableMovement: false, iconsOnly: false, logic: false, 0.0, 30, ColumnFormat.Default, true),
		new ColumnParams("panel.accounts.CurBalance", 70, ColumnAlignment.Right, visible: true, enableSorting: true, enableMovement: false, iconsOnly: false, logic: false, 0.0, 30, ColumnFormat.Default, true)
	};

	public override CheckState CheckedState
	{
		get
		{
			if (!vkv)
			{
				return CheckState.Unchecked;
			}
			return CheckState.Checked;
		}
		// Assignments are ignored, so the check state comes only from vkv.
		set
		{
		}
	}

	public string ItemId => vkz;

	public MamAccountRow()
		: base(null)
	{
		vkv = true;
		instanceCounter++;
		vkz = instanceCounter.ToString();
	}

	public MamAccountRow(IPosition position, bool UseAccCurr, SessionSettings sessionSettings)
		: base(sessionSettings)
	{
		vkv = true;
		instanceCounter++;
		vkz = instanceCounter.ToString();
		vkt = UseAccCurr;
		if (position != null)
		{
			vku = position;
			// vky is built only when both lookups return non-null; otherwise the balance columns
			// show zero.
			if (((Order)position).__n8b559af4437151add79622bb() != null && ((Order)position).__nc09964f415e8477b2caad9a0() != null)
			{
				vky = ((Order)position).__nc09964f415e8477b2caad9a0().GetAssetBalanceCorrect(((Order)position).__n8b559af4437151add79622bb(), ((Order)position).__n4b35ac66e29bc2c151444cfb() == 10000);
			}
		}
	}

	public int ColumnCount()
	{
		return columns.Length;
	}

	public void addItemListener(IItemListener listener)
	{
	}

	public void removeItemListener(IItemListener listener)
	{
	}

	public object getValue(int column)
	{
		try
		{
			switch (column)
			{
			case 0:
				return vkv;
			case 1:
				// Quantity is Amount times LotSize unless the DateFormatter flag is set, in which
				// case the multiplier is 1: Amount 2 and LotSize 100000 give 200000, or 2 with the
				// flag.
				return (DateFormatter.__n19a550423512f3220f3ffab1() ? 1 : ((Order)vku).__n8b559af4437151add79622bb().LotSize) * ((Order)vku).Amount;
			case 2:
				return vkw;
			case 3:
				// Any exception from these lookups is caught below, so the cell shows an empty
				// string.
				return ((Order)vku).__nc09964f415e8477b2caad9a0().AccountLogin;
			case 4:
				if (vky != null && ((Order)vku).__nc09964f415e8477b2caad9a0() != null)
				{
					if (vkt)
					{
						return vky.Balance;
					}
					// When vkt is false, the cross-price form of the balance is returned; vkt
					// comes from the constructor's UseAccCurr argument.
					return vky.BalanceCrossPrice;
				}
				return 0.0;
			case 5:
				if (vky != null && ((Order)vku).__nc09964f415e8477b2caad9a0() != null)
				{
					if (vkt)
					{
						return ((Order)vku).__nc09964f415e8477b2caad9a0().Profit + vky.Balance;
					}
					// Current balance is Profit plus Balance, multiplied by getCrossPrice when vkt
					// is false: Profit 50, Balance 1000 and a cross price of 1.1 give 1155.
					return (((Order)vku).__nc09964f415e8477b2caad9a0().Profit + vky.Balance) * vky.getCrossPrice();
				}
				return 0.0;
			default:
				return "";
			}
		}
		catch (Exception ex)
		{
			// An error in any column is handed to Utils and shown as an empty cell instead of
			// reaching the table.
			Utils.__n78510eb8c502b5d74fec6973(ex);
			return "";
		}
	}

	public virtual string getColumnLabel(int column, out object o)
	{
		// o always receives the raw value, even for columns 4 and 5, whose text is built
		// separately below.
		o = getValue(column);
		if (column == 4)
		{
			if (vky != null && ((Order)vku).__nc09964f415e8477b2caad9a0() != null)
			{
				// The text is vky.formatTruncatePrice applied directly to vky.Balance.
				return vky.formatTruncatePrice(vky.Balance);
			}
			return "0.0";
		}
		if (column == 5)
		{
			if (vky != null && ((Order)vku).__nc09964f415e8477b2caad9a0() != null)
			{
				return vky.formatTruncatePrice(((Order)vku).__nc09964f415e8477b2caad9a0().Profit + vky.Balance);
			}
			return "0.0";
		}
		if (o == null)
		{
			return "";
		}
		return o.ToString();
	}

	public override QuickTableComparingType GetDataType(int columnIndex)
	{
		if (columnIndex < columnComparingTypes.Length)
		{
			return columnComparingTypes[columnIndex];
		}
		// Column indexes past the array fall back to numeric comparison.
		return QuickTableComparingType.Number;
	}

	public ColumnParams GetColumnParams(int i)
	{
		return columns[i];
	}

	public override string FormatTotal(double result, int column)
	{
		string text = base.FormatTotal(result, column);
		if (column == 4 || column == 5)
		{
			// Totals of the two balance columns get a space and vkx appended; other columns keep
			// the base text.
			return text + " " + vkx;
		}
		return text;
	}
}
