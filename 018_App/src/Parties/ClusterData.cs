using System.Collections.Generic;
using Charting3;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>
	/// A cluster study (Charting3.ClusterAnalysis) as the time-frame editor builds and reads it: the
	/// volume mode, the broker filter, the pair's two modes, and the imbalance's two values (Percentage: the
	/// ratio in percent, 150 by default; Percent: the minimal difference,
	/// ClusterAnalysis.MinDifference, 30 by default).
	/// </summary>
	public class ClusterData : ClusterAnalysis
	{
		public ClusterData(VolumeMode mode, CashFilter filter) : base(mode, filter)
		{
		}

		public ClusterData(VolumeMode mode, CashFilter filter, List<VolumeMode> subModes) : base(mode, filter, subModes)
		{
		}

		public ClusterData(VolumeMode mode, CashFilter filter, List<VolumeMode> subModes, int range, int percent) : base(mode, filter, subModes, range, percent)
		{
		}

		/// <summary>A study read back from its key ("Cluster:mode:...*filter").</summary>
		public ClusterData(string additionalKey) : base(additionalKey)
		{
		}

		/// <summary>The pair's modes (empty when the study has none).</summary>
		public IList<VolumeMode> getSubModes()
		{
			return AdditionalDataTypes ?? new List<VolumeMode>();
		}
	}
}
