using System;
using System.Collections.Generic;

namespace LiveStreams
{
    /// <summary>
    /// The order of the stream list: live streams first, then the coming ones by start time (soonest
    /// first), then the ended ones (latest first).
    /// </summary>
    public class LiveStreamInfoComparer : IComparer<LiveStreamInfo>
    {
        public int Compare(LiveStreamInfo x, LiveStreamInfo y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return 1;
            if (y == null) return -1;
            int rx = Rank(x), ry = Rank(y);
            if (rx != ry) return rx.CompareTo(ry);
            // ended streams: the most recent first; the others: the soonest first
            return rx == 2 ? y.StartTime.CompareTo(x.StartTime) : x.StartTime.CompareTo(y.StartTime);
        }

        private static int Rank(LiveStreamInfo info)
        {
            if (info.IsLive) return 0;
            return info.HasEnd ? 2 : 1;
        }
    }
}
