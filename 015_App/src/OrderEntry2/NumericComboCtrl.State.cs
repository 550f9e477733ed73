using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace OrderEntry2
{
	partial class NumericComboCtrl
	{
		// The recent amounts offered per instrument type, and per instrument id the values typed,
		// the instrument the lot steps are built for with its minimum and lot size, and the
		// designer's components.
		private Dictionary<InstrumentTypeEnum, Queue<decimal>> aisb;
		private Dictionary<string, RecentValueList<decimal>> aisc;
		private Trading.Orders.IInstrument aisd;
		private decimal aise;
		private decimal aisf;
		private System.ComponentModel.IContainer aisn;
	}
}
