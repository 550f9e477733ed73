using System.Collections.Generic;
using Charting3;
using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// The cluster study of a time frame (Charting3.ClusterAnalysis) under the names the series
    /// and the renderer use for it (the profile settings, the volume options): its main volume
    /// mode, its extra modes, and the imbalance filters (the share one side must exceed the other
    /// by, 150 % by default, and the least volume to look at, 30 by default).
    /// </summary>
    public static class ClusterAnalysisNames
    {
        extension(ClusterAnalysis c)
        {
            public double BothDifferenceInPerSentsInProfileHighLightFilter => c.Percentage ?? 150;
            public double BothSmallVolumeInProfileHighLightFilter => c.MinDifference ?? 30;
        }
    }
}
