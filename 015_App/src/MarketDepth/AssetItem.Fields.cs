using AccountSelection;
using Accounts;
using Core2;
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
		private GAIB anvq;
		private string anvs;
		private bool aohx;
		private bool anvx;
		private ColumnParams anvz;
		private List<string> anwb;
		private int anvt;
	}
}
