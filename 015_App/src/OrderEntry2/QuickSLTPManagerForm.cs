/*
 * Provides a four-column table row of stop-loss and take-profit values and a scroll panel that
 * mirrors its native scrollbars onto separate adapter bars. QuickSltpRow exposes tick and percent
 * offsets by column index and hides the percent columns when PriceCalculator reports percent
 * support as off. In DualScrollPanel, adding or removing a control, resizing and mouse-wheel
 * scrolling copy the native scroll state into the adapters. Scroll events from the adapters push
 * positions back into the panel, and WndProc recomputes adapter visibility after messages for the
 * panel's own handle. ReleaseScrollBars unhooks and drops the adapters; later visibility updates
 * check for null.
 */
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using ITableItem2;
using Pricing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OrderEntry2
{
	public class QuickSltpRow : TableItemBase, ITableItem
	{
		/// <summary>
		/// Shared by all rows; only the four-argument constructor increments it, so ids run "1",
		/// "2", and so on in creation order.
		/// </summary>
		private static int itemCounter;

		private string itemId;

		private QuickSltpValue tickStopLoss;

		private QuickSltpValue tickTakeProfit;

		private QuickSltpValue percentStopLoss;

		private QuickSltpValue percentTakeProfit;

		private static QuickTableComparingType[] dataTypes;

		private static ColumnParams[] columns;

		static QuickSltpRow()
		{
			itemCounter = 0;
			// Four default-valued entries, one per column, so every column reports the same
			// comparing type from GetDataType.
			dataTypes = new QuickTableComparingType[4];
			// Column order is SL offset, SL percent, TP offset, TP percent; getValue and
			// getColumnLabel use the same indices, so reordering here means changing both.
			columns = new ColumnParams[]
			{
				new ColumnParams("QuickSLTPManager.SLoffset", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("QuickSLTPManager.SLpercent", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("QuickSLTPManager.TPoffset", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("QuickSLTPManager.TPpercent", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
			};
		}

		/// <summary>
		/// Leaves itemId and all four values unset and does not advance itemCounter.
		/// </summary>
		public QuickSltpRow()
			: base(Core2.AppContext.AppSession().GetTableContext())
		{
		}

		public QuickSltpRow(QuickSltpValue tickSL, QuickSltpValue tickTP, QuickSltpValue percentSL, QuickSltpValue percentTP)
			: base(Core2.AppContext.AppSession().GetTableContext())
		{
			itemCounter++;
			itemId = itemCounter.ToString();
			tickStopLoss = tickSL;
			tickTakeProfit = tickTP;
			percentStopLoss = percentSL;
			percentTakeProfit = percentTP;
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return dataTypes[columnIndex];
		}

		public string ItemId
		{
			get
			{
				return itemId;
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

		/// <summary>
		/// Columns 0 and 2 use default ToString and columns 1 and 3 use "N2" (2.5 gives "2.50" in a
		/// culture with a '.' separator). Both unbox the value to double, so these values must be
		/// boxed doubles or the cast throws. Other indices yield "" because getValue returns null
		/// for them.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			switch (column)
			{
			case 0:
			case 2:
				return ((double)value).ToString();
			case 1:
			case 3:
				return ((double)value).ToString("N2");
			default:
				return value?.ToString() ?? "";
			}
		}

		public object getValue(int column)
		{
			return column switch
			{
				0 => tickStopLoss.Value, 
				2 => tickTakeProfit.Value, 
				1 => percentStopLoss.Value, 
				3 => percentTakeProfit.Value, 
				_ => null, 
			};
		}

		public ColumnParams GetColumnParams(int i)
		{
			ColumnParams columnParams = columns[i];
			// The percent columns are re-evaluated on every call, so a change in PriceCalculator's
			// percent setting shows the next time the table asks for column params.
			if (i == 1 || i == 3)
			{
				columnParams.IsHidden = !PriceCalculator.IsPercentEnabled();
			}
			return columnParams;
		}
	}
	[ScreenName("ScrollablePanel")]
	public partial class DualScrollPanel : ScrollablePanel
	{
		private Container components;

		private ScrollBarAdapter verticalScrollBar;

		private HorizontalScrollBarAdapter horizontalScrollBar;

		/// <summary>
		/// Both flags start true in the constructor; WndProc sets both to false after every message
		/// for this panel's handle.
		/// </summary>
		private bool verticalFlatScroll;

		private bool horizontalFlatScroll;

		public ScrollBarAdapter VerticalScrollBar => verticalScrollBar;

		public HorizontalScrollBarAdapter HorizontalScrollBar => horizontalScrollBar;

		public bool VerticalFlatScroll
		{
			get
			{
				return verticalFlatScroll;
			}
			set
			{
				verticalFlatScroll = value;
				ShowScrollBar(base.Handle, 0, value);
			}
		}

		public bool HorizontalFlatScroll
		{
			get
			{
				return horizontalFlatScroll;
			}
			set
			{
				horizontalFlatScroll = value;
				ShowScrollBar(base.Handle, 1, value);
			}
		}

		public DualScrollPanel()
		{
			verticalFlatScroll = true;
			horizontalFlatScroll = true;
			// The flags are set before InitializeComponent. CreateScrollBars runs last, so the
			// adapters copy the native scroll ranges after AutoScroll is turned on.
			InitializeComponent();
			AutoScroll = true;
			Click += HandleClickFocus;
			ControlAdded += HandleControlAdded;
			ControlRemoved += HandleControlRemoved;
			BackColor = AppContext2.Current2().ThemeColors.Colors.Window_BackgroundColor;
			CreateScrollBars();
		}

		public void ReleaseScrollBars()
		{
			DetachScrollBars();
		}

		/// <summary>
		/// Copies the native scroll state into each adapter. Maximum becomes native Max + 1 (Max
		/// 199 gives 200), LargeChange becomes the page size and SmallChange is 1. Any exception is
		/// swallowed, including the one raised after the adapters have been released.
		/// </summary>
		private void SyncScrollBars()
		{
			try
			{
				NativeMethods.ScrollInfo scrollInfo = default(NativeMethods.ScrollInfo);
				scrollInfo.Size = Marshal.SizeOf(scrollInfo);
				scrollInfo.Mask = 23;
				NativeMethods.GetScrollInfo(base.Handle, 1, ref scrollInfo);
				verticalScrollBar.SetMinimum(0);
				verticalScrollBar.SetMaximum(scrollInfo.Max + 1);
				verticalScrollBar.SetLargeChange(scrollInfo.Page);
				verticalScrollBar.SetSmallChange(1);
				verticalScrollBar.Value = scrollInfo.Pos;
				// Reuses the same struct, so this read overwrites the values taken for the
				// vertical bar, which have already been applied.
				NativeMethods.GetScrollInfo(base.Handle, 0, ref scrollInfo);
				horizontalScrollBar.SetMinimum(0);
				horizontalScrollBar.SetMaximum(scrollInfo.Max + 1);
				horizontalScrollBar.SetLargeChange(scrollInfo.Page);
				horizontalScrollBar.SetSmallChange(1);
				horizontalScrollBar.Value = scrollInfo.Pos;
			}
			catch
			{
			}
		}

		public void HandleControlAdded(object sender, ControlEventArgs e)
		{
			SyncScrollBars();
		}

		public void HandleControlRemoved(object sender, ControlEventArgs e)
		{
			SyncScrollBars();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			SyncScrollBars();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			SyncScrollBars();
		}

		public void HandleClickFocus(object sender, EventArgs e)
		{
			Focus();
		}

		/// <summary>
		/// Adapters start hidden and WndProc decides their visibility later. Each adapter's scroll
		/// events go to the matching orientation handler below.
		/// </summary>
		private void CreateScrollBars()
		{
			verticalScrollBar = new ScrollBarAdapter();
			verticalScrollBar.Visible = false;
			verticalScrollBar.SetMinimum(base.VerticalScroll.Minimum);
			verticalScrollBar.SetMaximum(base.VerticalScroll.Maximum);
			verticalScrollBar.SetSmallChange(base.VerticalScroll.SmallChange);
			verticalScrollBar.SetLargeChange(base.VerticalScroll.LargeChange);
			verticalScrollBar.AddScrollHandler(HandleVerticalScroll);
			horizontalScrollBar = new HorizontalScrollBarAdapter();
			horizontalScrollBar.Visible = false;
			horizontalScrollBar.SetMinimum(base.HorizontalScroll.Minimum);
			horizontalScrollBar.SetMaximum(base.HorizontalScroll.Maximum);
			horizontalScrollBar.SetSmallChange(base.HorizontalScroll.SmallChange);
			horizontalScrollBar.SetLargeChange(base.HorizontalScroll.LargeChange);
			horizontalScrollBar.AddScrollHandler(HandleHorizontalScroll);
		}

		/// <summary>
		/// Handlers are removed before the references are dropped, so the adapters stop calling
		/// into this panel. After this, WndProc skips the visibility updates.
		/// </summary>
		private void DetachScrollBars()
		{
			if (verticalScrollBar != null)
			{
				verticalScrollBar.RemoveScrollHandler(HandleVerticalScroll);
				verticalScrollBar = null;
			}
			if (horizontalScrollBar != null)
			{
				horizontalScrollBar.RemoveScrollHandler(HandleHorizontalScroll);
				horizontalScrollBar = null;
			}
		}

		public void HandleVerticalScroll(object sender, ScrollEventArgs e)
		{
			try
			{
				// Values outside the native range are ignored rather than clamped: with a range of
				// 0..100, a NewValue of 120 leaves the position unchanged.
				if (base.VerticalScroll.Minimum <= e.NewValue && base.VerticalScroll.Maximum >= e.NewValue)
				{
					base.VerticalScroll.Value = e.NewValue;
				}
			}
			catch
			{
			}
		}

		public void HandleHorizontalScroll(object sender, ScrollEventArgs e)
		{
			try
			{
				if (base.HorizontalScroll.Minimum <= e.NewValue && base.HorizontalScroll.Maximum >= e.NewValue)
				{
					base.HorizontalScroll.Value = e.NewValue;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Unlike the orientation-specific handlers, this applies NewValue without a range check,
		/// raises OnScroll and logs failures instead of ignoring them.
		/// </summary>
		public void HandleScroll(object sender, ScrollEventArgs e)
		{
			try
			{
				if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
				{
					base.VerticalScroll.Value = e.NewValue;
				}
				else
				{
					base.HorizontalScroll.Value = e.NewValue;
				}
				OnScroll(e);
			}
			catch (Exception e2)
			{
				Utils.LogException(e2);
			}
		}

		protected override void WndProc(ref Message msg)
		{
			base.WndProc(ref msg);
			// Messages for other handles get only the base processing.
			if (msg.HWnd != base.Handle)
			{
				return;
			}
			HorizontalFlatScroll = false;
			VerticalFlatScroll = false;
			if (verticalScrollBar != null)
			{
				// The adapter is shown only when the native bar and the panel are visible and
				// Maximum - LargeChange exceeds 1. For example, Maximum 100 with LargeChange 99
				// gives 1, so the adapter stays hidden.
				verticalScrollBar.Visible = base.VerticalScroll.Visible && base.Visible && base.VerticalScroll.Maximum - base.VerticalScroll.LargeChange > 1;
			}
			if (horizontalScrollBar != null)
			{
				horizontalScrollBar.Visible = base.HorizontalScroll.Visible && base.Visible && base.HorizontalScroll.Maximum - base.HorizontalScroll.LargeChange > 1;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container created in InitializeComponent before the base
			// cleanup.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}
	}
}
