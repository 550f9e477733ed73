/*
 * Algorithm message carrying a heatmap snapshot: a timestamp plus a map from TradableKey to
 * PriceLevel. The map is a ConcurrentDictionary, so several threads can add or update entries
 * while it is being filled. The setter swaps in a whole new map rather than merging. The class is
 * internal, so only its own assembly can build it.
 */
using System.Collections.Concurrent;
using CommonLib;
using com.TalnoNor.Trading.message;
using HeatmapCaching;


namespace App.Alerts
{
	internal class AlgorithmHeatmapMessage : AlgorithmBaseMessage
	{
		private long timestamp;
		public long Timestamp
		{
			get => this.timestamp;
			set => this.timestamp = value;
		}

		private ConcurrentDictionary<TradableKey, PriceLevel> heatmap = new ConcurrentDictionary<TradableKey, PriceLevel>();
		public ConcurrentDictionary<TradableKey, PriceLevel> Heatmap
		{
			get => this.heatmap;
			set => this.heatmap = value;
		}

		public AlgorithmHeatmapMessage()
		{
			this.Code = CODE_SELVIFEN_ALGORITHM_HEATMAP_MESSAGE;
		}
	}
}
