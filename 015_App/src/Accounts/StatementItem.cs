/*
 * Wraps one StatementRecord as a table row. getValue and getColumnLabel cast the column index to
 * StatementColumn and ask the record for the raw value and the display text, falling back to null
 * or an empty string while no record is set. The static columns and dataTypes arrays describe each
 * column by the same index, and GetGroupKey builds grouping labels for the PositionID and Symbol
 * columns. ApplyValueToCell copies the record's details into a cell tooltip, so it needs both the
 * record and Row to be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Statements;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using tcgui.table;
using Resources;
using Core2;
using ITableItem2;

namespace Accounts
{
	// Token: 0x02000172 RID: 370
	internal class StatementItem : TableItemBase, ITableItem
	{
		// Token: 0x060013E5 RID: 5093 RVA: 0x000F384C File Offset: 0x000F1A4C
		public StatementItem(SessionSettings sessionSettings) : base(sessionSettings)
		{
			this.listeners = new List<IItemListener>();
			// The pre-increment on the static counter gives the first item "1", the next "2" and
			// so on, so ids differ between all items created in the process.
			int num = ++StatementItem.idCounter;
			this.itemId = num.ToString();
		}

		// Token: 0x060013E6 RID: 5094 RVA: 0x000F38B3 File Offset: 0x000F1AB3
		public StatementItem(StatementRecord statement, SessionSettings sessionSettings) : this(sessionSettings)
		{
			// The chained constructor has already assigned the id. An item built with the
			// one-argument constructor keeps a null statement, which getValue and getColumnLabel
			// handle.
			this.statement = statement;
		}

		// Token: 0x060013E7 RID: 5095 RVA: 0x000F38C8 File Offset: 0x000F1AC8
		public void ApplyValueToCell()
		{
			// Precondition: statement and Row must both be set, since neither is checked here.
			// Null or empty details return early and leave any existing tooltip in place rather
			// than clearing it.
			if (string.IsNullOrEmpty(this.statement.GetDetails()))
			{
				return;
			}
			// Index 16 is the last entry in columns, the Details column.
			this.Row.Cells[16, true].TooltipText = this.statement.GetDetails();
		}

		// Token: 0x17000B35 RID: 2869
		// (get) Token: 0x060013E8 RID: 5096 RVA: 0x000F392A File Offset: 0x000F1B2A
		public string ItemId
		{
			get
			{
				return this.itemId;
			}
		}

		// Token: 0x060013E9 RID: 5097 RVA: 0x000F3932 File Offset: 0x000F1B32
		public void addItemListener(IItemListener listener)
		{
			if (!this.listeners.Contains(listener))
			{
				this.listeners.Add(listener);
			}
		}

		// Token: 0x060013EA RID: 5098 RVA: 0x000F394E File Offset: 0x000F1B4E
		public int ColumnCount()
		{
			return StatementItem.columns.Length;
		}

		// Token: 0x060013EB RID: 5099 RVA: 0x000F395A File Offset: 0x000F1B5A
		public string getColumnLabel(int column, out object value)
		{
			// The out value is the raw record value, while the returned string comes separately
			// from GetColumnText, so the two can differ (for example a double value beside
			// formatted text).
			value = this.getValue(column);
			StatementRecord statement = this.statement;
			string text;
			if (statement == null)
			{
				text = null;
			}
			else
			{
				// The cast assumes the column indices here follow the same order as
				// StatementColumn.
				text = statement.GetColumnText((StatementColumn)column);
			}
			// A missing record or a null text both become "", so callers never receive null.
			return text ?? "";
		}

		// Token: 0x060013EC RID: 5100 RVA: 0x000F3997 File Offset: 0x000F1B97
		public object getValue(int column)
		{
			StatementRecord statement = this.statement;
			if (statement == null)
			{
				return null;
			}
			return statement.GetColumnValue((StatementColumn)column);
		}

		// Token: 0x060013ED RID: 5101 RVA: 0x000F39B0 File Offset: 0x000F1BB0
		public void removeItemListener(IItemListener listener)
		{
			if (this.listeners.Contains(listener))
			{
				this.listeners.Remove(listener);
			}
		}

		// Token: 0x060013EE RID: 5102 RVA: 0x000F39CD File Offset: 0x000F1BCD
		public ColumnParams GetColumnParams(int i)
		{
			// There is no bounds check: any i outside the columns array throws
			// IndexOutOfRangeException.
			return StatementItem.columns[i];
		}

		// Token: 0x060013EF RID: 5103 RVA: 0x000F39D8 File Offset: 0x000F1BD8
		public override string GetGroupKey(int i)
		{
			// Column 12 is PositionID. An empty or null value gets a localized placeholder key.
			// Any other value is substituted into the localized format string, so 42 with a format
			// of "Pos {0}" gives "Pos 42".
			if (i == 12)
			{
				object value = this.getValue(i);
				if (string.IsNullOrEmpty((value != null) ? value.ToString() : null))
				{
					return Charting.Localization2.Translate("StatementItem.PositionID.GroupKey.EmptyValue");
				}
				return string.Format(Charting.Localization2.Translate("StatementItem.PositionID.GroupKey.Format"), value);
			}
			else
			{
				// Column 1 is Symbol. Only an empty symbol gets a key; a non-empty symbol falls
				// through to null, as every other column does.
				if (i == 1)
				{
					string text = this.getValue(i)?.ToString();
					if (string.IsNullOrEmpty(text))
					{
						return Charting.Localization2.Translate("StatementItem.Symbol.GroupKey.EmptyValue");
					}
				}
				return null;
			}
		}

		// Token: 0x060013F0 RID: 5104 RVA: 0x000F3A2F File Offset: 0x000F1C2F
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			// Indices past the end of dataTypes fall back to Double, but a negative index still
			// throws.
			if (columnIndex < StatementItem.dataTypes.Length)
			{
				return StatementItem.dataTypes[columnIndex];
			}
			return QuickTableComparingType.Double;
		}

		// Token: 0x04000EF4 RID: 3828
		private readonly List<IItemListener> listeners;

		// Token: 0x04000EF5 RID: 3829
		private string itemId;

		// Token: 0x04000EF6 RID: 3830
		private static int idCounter;

		// Token: 0x04000EF7 RID: 3831
		private StatementRecord statement;

		// Token: 0x04000EFA RID: 3834
		private static readonly ColumnParams[] columns = new ColumnParams[]
		{
			new ColumnParams("Externalpanels.StatementReportPanel.Table.Account", 65, ColumnAlignment.right, false, true, true, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("AdditionalProperty.Symbol", 65, ColumnAlignment.right, false, true, true, false, false, 0.0, 30, ColumnAlignment2.right, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.Date", 65, ColumnAlignment.left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.OperationType", 65, ColumnAlignment.right, false, true, true, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.OperationID", 65, ColumnAlignment.right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.Amount", 65, ColumnAlignment.middle, true, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.OpenPrice", 65, ColumnAlignment.middle, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, false),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.ClosePrice", 65, ColumnAlignment.middle, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, false),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.Quantity", 65, ColumnAlignment.middle, true, true, false, false, false, 0.0, 30, ColumnAlignment2.left, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.Currency", 65, ColumnAlignment.right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.TradeOpeningDate", 65, ColumnAlignment.left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.FXRate", 65, ColumnAlignment.middle, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, false),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.PositionID", 65, ColumnAlignment.right, false, true, true, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("InstrumentTradableId", 65, ColumnAlignment.right, false, false, false, true, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.TradeID", 65, ColumnAlignment.right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("OperationTypeId", 65, ColumnAlignment.right, false, false, false, true, false, 0.0, 30, ColumnAlignment2.center, true),
			new ColumnParams("Externalpanels.StatementReportPanel.Table.Details", 65, ColumnAlignment.right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.center, true)
		};

		// Token: 0x04000EFB RID: 3835
		private static readonly QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
		{
			QuickTableComparingType.String,
			QuickTableComparingType.String,
			QuickTableComparingType.Date,
			QuickTableComparingType.String,
			QuickTableComparingType.String,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.String,
			QuickTableComparingType.Date,
			QuickTableComparingType.Double,
			QuickTableComparingType.String,
			QuickTableComparingType.String,
			QuickTableComparingType.String,
			QuickTableComparingType.String,
			QuickTableComparingType.String
		};
	}
}
