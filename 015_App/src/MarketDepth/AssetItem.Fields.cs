using AccountSelection;
using Accounts;
using Core2;
using Instruments2;
using ITableItem2;
using Resources;
using System.Collections.Generic;
using System.Linq;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace MarketDepth
{
	/// <summary>
	/// The fields of AssetItem that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class AssetItem
	{
		private Trading.Orders.IInstrument anvq;
		private string anvs;
		private bool aohx;
		private bool anvx;

		/// <summary>The account whose asset the row shows, the asset, and the account's exposure data for it.</summary>
		private Account anvu;
		private Asset anvv;
		private OrderTypes.ExposureEntry anvw;

		/// <summary>The trading exchange set on the row, else the asset's first sell exchange.</summary>
		private string anvr;

		private List<IItemListener> anvy = new List<IItemListener>();

		/// <summary>The columns, their header keys (a header's index is its column) and the next index given to a header not listed.</summary>
		private static ColumnParams[] anvz;
		private static List<string> anwb;
		private static int anvt;
		private int anwa;
	}
}
