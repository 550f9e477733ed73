using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Forms;
using Resources;
using Instruments2;
using com.TalnoNor.Trading.bridge;
using com.TalnoNor.Trading.cache;
using AccountSelection;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Core2;

namespace Accounts
{
	// Token: 0x02000120 RID: 288
	public partial class TableItemBase : TableRowModel
	{
		// Token: 0x06000E2F RID: 3631 RVA: 0x000B528A File Offset: 0x000B348A
		public virtual Account GetCurrentAccount()
		{
			return null;
		}

		// Token: 0x06000E30 RID: 3632 RVA: 0x000B528D File Offset: 0x000B348D
		public virtual Trading.Orders.IInstrument GetCurrentInstrument()
		{
			return null;
		}

		// Token: 0x06000E31 RID: 3633 RVA: 0x000B5295 File Offset: 0x000B3495
		public SessionSettings SessionSettings
		{
			get
			{
				return this.sessionSettings;
			}
		}

		// Token: 0x170009CA RID: 2506
		// (get) Token: 0x06000E32 RID: 3634 RVA: 0x000B529D File Offset: 0x000B349D
		// (set) Token: 0x06000E33 RID: 3635 RVA: 0x000B52A5 File Offset: 0x000B34A5
		public virtual bool IsDisplayed
		{
			get
			{
				return this.displayed;
			}
			set
			{
				this.displayed = value;
			}
		}

		// Token: 0x06000E34 RID: 3636 RVA: 0x000B52B0 File Offset: 0x000B34B0
		public TableItemBase(SessionSettings sessionSettings)
		{
			this.updatesEnabled = true;
			this.backColors = new Dictionary<int, Color>();
			this.foreColors = new Dictionary<int, Color>();
			this.cellValues = new Dictionary<int, object>();
			this.cellTexts = new Dictionary<int, string>();
			this.totalsEnabled = true;
			this.sessionSettings = sessionSettings;
		}

		// Token: 0x06000E35 RID: 3637 RVA: 0x000B533C File Offset: 0x000B353C
		public virtual QuickTableComparingType GetDataType(int columnIndex)
		{
			return QuickTableComparingType.String;
		}

		// Token: 0x06000E36 RID: 3638 RVA: 0x000B533F File Offset: 0x000B353F
		protected object GetDefaultValue(int column)
		{
			// Gives each sort type a typed zero value; a type with no case here, such as an
			// unlisted enum value, throws.
			switch (this.GetDataType(column))
			{
			case QuickTableComparingType.String:
				return string.Empty;
			case QuickTableComparingType.CheckBox:
				return 0;
			case QuickTableComparingType.Double:
			case QuickTableComparingType.Price:
				return 0.0;
			case QuickTableComparingType.ID:
				return 0L;
			case QuickTableComparingType.Date:
				return DateTime.MinValue;
			default:
				throw new Exception();
			}
		}

		// Token: 0x06000E37 RID: 3639 RVA: 0x000B537E File Offset: 0x000B357E
		public virtual string FormatTotal(double result, int column)
		{
			return TableItemBase.FormatValue(result, this.GetDataType(column));
		}

		// Token: 0x06000E38 RID: 3640 RVA: 0x000B538D File Offset: 0x000B358D
		public static string FormatValue(double result)
		{
			// The value is shown with two decimals only when it has a fractional part, so 12.0
			// shows as "12" and 12.5 as "12.50" in the current culture's group style.
			return result.ToString(string.Format("{0}{1}", TableItemBase.numberFormat, (result - (double)((long)result) != 0.0) ? 2 : 0));
		}

		// Token: 0x06000E39 RID: 3641 RVA: 0x000B53C0 File Offset: 0x000B35C0
		public static string FormatValue(double result, QuickTableComparingType type)
		{
			if (type == QuickTableComparingType.CheckBox)
			{
				// Check-box totals are counts, so they get no decimals: 3.0 shows as "3", and
				// every other type shows two decimals.
				return result.ToString(TableItemBase.numberFormat + "0");
			}
			return result.ToString(TableItemBase.numberFormat + "2");
		}

		// Token: 0x170009CB RID: 2507
		// (get) Token: 0x06000E3A RID: 3642 RVA: 0x000B53F0 File Offset: 0x000B35F0
		// (set) Token: 0x06000E3B RID: 3643 RVA: 0x000B5401 File Offset: 0x000B3601
		public virtual CheckState CheckedState
		{
			get
			{
				return CheckState.Unchecked;
			}
			set
			{
			}
		}

		// Token: 0x06000E3C RID: 3644 RVA: 0x000B5406 File Offset: 0x000B3606
		public virtual void ResetColors(List<int> columnIndex = null)
		{
			// A row that is not yet attached to a grid has nothing to reset.
			if (this.Row == null)
			{
				return;
			}
			// A null list clears the whole row's colours; a list clears only those cells, and
			// indexes past the cell count are skipped.
			if (columnIndex == null)
			{
				this.Row.BackColor = Color.Empty;
				this.Row.ForeColor = Color.Empty;
				return;
			}
			for (int i = 0; i < columnIndex.Count; i++)
			{
				int num = columnIndex[i];
				if (num < this.Row.Cells.Count)
				{
					this.Row.Cells[num, true].FillColor = Color.Empty;
					this.Row.Cells[num, true].HighlightColor = Color.Empty;
				}
			}
		}

		// Token: 0x06000E3D RID: 3645 RVA: 0x000B52A4 File Offset: 0x000B34A4
		public virtual void fireUpdate()
		{
		}

		// Token: 0x06000E3E RID: 3646 RVA: 0x000B546F File Offset: 0x000B366F
		public virtual string GetGroupWeight(int i)
		{
			return null;
		}

		// Token: 0x06000E3F RID: 3647 RVA: 0x000B546F File Offset: 0x000B366F
		public virtual string GetGroupKey(int i)
		{
			return null;
		}

		protected readonly SessionSettings sessionSettings;

		private bool displayed;

		protected bool updatesEnabled;

		public Dictionary<int, Color> backColors;

		public Dictionary<int, Color> foreColors;

		protected Dictionary<int, object> cellValues;

		protected Dictionary<int, string> cellTexts;

		protected bool totalsEnabled;

		// Token: 0x040008AE RID: 2222
		private static string numberFormat
		{
			get { return TableRowModel.DefaultFormat; }
		}
	}
}
