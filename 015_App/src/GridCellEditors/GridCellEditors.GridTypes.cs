using System;
using System.Collections;
using System.Drawing;
using CellPaintEventArgs = QuickTableControls.CellPaintEventArgs;

namespace GridCellEditors
{
	/// <summary>
	/// Extends IDisposable, so renderers hold resources that the grid has to release.
	/// </summary>
	public interface IGridCellRenderer : IDisposable
	{
		void DrawCell(Graphics gr, CellPaintEventArgs ev);
		bool ProcessMouseLeave();
		bool ProcessMouseEnter();
	}

	public enum GridState
	{
		Option0,
		Option1
	}

	/// <summary>
	/// Bit flags 1, 2, 4 and 8. All four combined give 15, and None is zero.
	/// </summary>
	[Flags]
	public enum GridFlags
	{
		None = 0,
		Option1 = 1,
		Option2 = 2,
		Option4 = 4,
		Option8 = 8
	}

	public enum GridToggle
	{
		Option0,
		Option1
	}

	public enum GridAlignment
	{
		Option0,
		// The time-frame list's rows take the table's whole width (its first value).
		Stretch = Option0,
		Option1,
		Option2,
		Option3
	}

	public enum GridCommand
	{
		Option0,
		// The selection state's starting mode (its first value).
		DetailsOnly = Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8,
		Option9,
		Option10,
		Option11,
		Option12,
		Option13,
		Option14
	}

	public enum GridSortOrder
	{
		Option0,
		Option1,
		// The last click landed on a row's cell and not on a cell button (QuickTable.arrl).
		Service = Option1,
		Option2,
		Option3,
		Option4,
		Option5
	}

	public enum GridFilter
	{
		Option0,
		Option1,
		Option2,
		Option3
	}

	public enum GridVisibility
	{
		Option0,
		Option1
	}

	public interface IEditableCell
	{
		bool IsEditing { get; set; }
		void EndEdit(object applyObj);
	}

	public interface IGridControl
	{
		ColumnSet MonitoringNewColumns { get; set; }
		bool HeaderVisible { get; set; }
		bool AllowTotal { get; set; }
		Font Font { get; set; }
		bool disableColoringMode_columnProperty { get; set; }
		void CallColumnVisibleChanged(int index);
		/// <summary>
		/// skipVisibleRows defaults to true. An optional default is compiled into each caller, so
		/// changing it here affects only callers that are rebuilt.
		/// </summary>
		Hashtable textBoxColumn_ValuesNeeded(int columnIndex, bool skipVisibleRows = true);
		/// <summary>
		/// Takes the column as object, so the implementation has to cast it.
		/// </summary>
		void textBoxColumn_ShowFilterManagerNeeded(object column);
	}

	public enum GridSection
	{
		Option0,
		Option1,
		Option2,
		Option3
	}
}
