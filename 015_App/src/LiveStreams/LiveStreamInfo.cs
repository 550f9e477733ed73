using System;
using System.Drawing;
using com.TalnoNor.Trading.util;

namespace LiveStreams
{
    /// <summary>
    /// What the live-stream list knows of one stream link, read from the stream's page: title,
    /// channel, preview and channel images, start and end times, and whether it has started or ended.
    /// The stream lists (LiveStreamsScreen, App.LiveStreams.LiveStreamsPanel) and the card read the
    /// same facts under the names each of them uses; those names are given below as synonyms.
    /// Times are local times.
    /// </summary>
    public class LiveStreamInfo
    {
        public string Title { get; set; }
        public string OwnerName { get; set; }
        public string OwnerUploadDate { get; set; }
        public Image Thumbnail { get; set; }
        public Image OwnerThumbnail { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool HasStart { get; set; }
        public bool HasEnd { get; set; }

        /// <summary>The link is a live stream (not a recorded video).</summary>
        public bool IsLiveStream { get; set; }

        /// <summary>
        /// Live now: started, not ended, and its start time is past.
        /// </summary>
        public bool IsLive
        {
            get { return HasStart && !HasEnd && StartTime <= Utils.ServerUtcTime.ToLocalTime(); }
        }

        /// <summary>A stream with a known start (started or scheduled) shows its status.</summary>
        public bool Enabled { get { return HasStart || StartTime != DateTime.MinValue; } }

        /// <summary>
        /// The start (and, for an ended stream, the end) as the card shows it under the title.
        /// </summary>
        public string TimePeriodStr
        {
            get
            {
                if (StartTime == DateTime.MinValue)
                    return string.Empty;
                if (HasEnd && EndTime > StartTime)
                    return StartTime.ToString("g") + " - " + EndTime.ToString("t");
                return StartTime.ToString("g");
            }
        }
    }
}
