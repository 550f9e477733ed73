using AccountSelection;
using Accounts;
using Core2;
using Resources;
using System.Collections.Generic;
using System.Text;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of InstrumentTableItem that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class InstrumentTableItem
	{
		private string id;
		private Trading.Orders.IInstrument instrument;
		private readonly List<IItemListener> listeners = new List<IItemListener>();
	}
}
