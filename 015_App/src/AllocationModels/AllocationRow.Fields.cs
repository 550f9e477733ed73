using System.Collections.Generic;
using AccountSelection;
using com.TalnoNor.Trading.util;
using ModelAllocation = App.Portfolio.Allocation;

namespace AllocationModels
{
	/// <summary>
	/// The asset-allocation row's state: the model's allocation it shows (a target weight of one
	/// tradable on a route, or the cash line), that allocation's instrument (null for the cash and
	/// total rows), the place AllocationView's sort gives the row (column 8), the row's listeners,
	/// and the table's nine columns with the comparing type of each.
	/// </summary>
	internal partial class AllocationRow
	{
		private readonly List<IItemListener> listeners;

		private static readonly ColumnParams[] Columns;

		private static readonly QuickTableComparingType[] ColumnTypes;

		public ModelAllocation Allocation { get; private set; }

		public IInstrument Instrument { get; private set; }

		public int SortIndex { get; set; }
	}
}
