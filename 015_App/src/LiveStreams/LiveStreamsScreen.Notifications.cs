/*
 * Keeps a static cache of live stream details scraped from stream web pages and shows them as
 * cards in a popup. RefreshStreams runs on a background task. It downloads each link's page
 * through FetchStreamInfo unless the cached entry is already finished, swaps in the new cache,
 * then shows a notification for each live URL not yet notified. ShowAt toggles a single popup
 * instance, and the popup also closes when it loses focus. LayoutEntries builds the cards from the
 * cache, sorted by LiveStreamInfoComparer, and sizes the window to show at most three cards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.util;
using AppSettings;

namespace LiveStreams
{
    public class LiveStreamsScreen : PopupFormBase
    {
        /// <summary>
        /// The one open popup, or null; ShowAt and ClosePopup use it as an open/closed toggle.
        /// </summary>
        private static LiveStreamsScreen popup;
        /// <summary>
        /// Replaced whole by RefreshStreams and read by HasLiveStream, LayoutEntries and
        /// NotifyNewLiveStreams.
        /// </summary>
        private static ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo> streamCache;
        /// <summary>
        /// URLs that already raised a notification; entries are only ever added, so a URL is
        /// notified at most once while the process runs.
        /// </summary>
        private static List<string> notifiedUrls;

        private IContainer components;
        private ScrollablePanel scrollPanel;
        private AdvancedPanel mainPanel;

        static LiveStreamsScreen()
        {
            streamCache = new ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo>();
            notifiedUrls = new List<string>();
        }

        /// <summary>
        /// Returns false on an empty cache.
        /// </summary>
        public static bool HasLiveStream()
        {
            return streamCache.Any(ci => ci.Value.IsLive);
        }

        public LiveStreamsScreen()
        {
            InitializeComponent();

            // The popup has no caption, close button or taskbar entry and cannot be moved.
            AllowCloseButton = false;
            AllowMove = false;
            ShowInTaskbar = false;

            HasCaption = false;

            ThemeChanged();
            Localize();
        }

        public static void ShowAt(System.Drawing.Point location, Form owner)
        {
            // A second call while the popup is open closes it instead of opening another.
            if (popup != null)
            {
                ClosePopup();
                return;
            }

            popup = new LiveStreamsScreen();
            
            // WinForms ignores Location unless StartPosition is Manual, so this must be set first.
            popup.StartPosition = FormStartPosition.Manual;
            popup.Location = location;
            // Cards are added and the size computed before Show, so the window appears at its
            // final size.
            popup.LayoutEntries();
            popup.Show(owner);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Clicking anywhere outside the popup closes it.
            ClosePopup();
        }

        private static void ClosePopup()
        {
            if (popup == null)
            {
                return;
            }

            LiveStreamsScreen closing = popup;
            // Clearing the field before Close means a nested ClosePopup, such as one from
            // OnDeactivate, returns at once instead of closing again.
            popup = null;
            closing.Close();
        }

        /// <summary>
        /// Scrapes the page with regexes. A pattern that does not match leaves its field as an
        /// empty string, and any exception makes the method return null.
        /// </summary>
        public static LiveStreamInfo FetchStreamInfo(string url)
        {
            LiveStreamInfo liveStream = new LiveStreamInfo();

            string response = string.Empty;
            WebResponse webResp = null;
            StreamReader webRes = null;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";

                webResp = request.GetResponse();
                webRes = new StreamReader(webResp.GetResponseStream(), System.Text.Encoding.UTF8);
                response = webRes.ReadToEnd();

                Regex regex = new Regex(@"<meta name=""title"" content=""([^""]*)");
                Match matches = regex.Match(response);
                liveStream.Title = matches.Groups[1].Value;

                // Splits an ISO stamp such as "2024-01-05T18:30:00+00:00" into date, time and
                // offset parts. The offset is subtracted, and the result has an
                // unspecified kind, so ToLocalTime treats it as UTC.
                regex = new Regex(@"""startTimestamp"":""([^T]*)T([^\+]*)\+([^""]*)""");
                matches = regex.Match(response);

                // Stays MaxValue when neither a timestamp nor the offline status is found, so
                // IsFinished below comes out false.
                DateTime dt = DateTime.MaxValue;

                if (matches.Success)
                {
                    dt = DateTime.Parse(matches.Groups[1].Value);
                    TimeSpan time = TimeSpan.Parse(matches.Groups[2].Value);
                    TimeSpan zone = TimeSpan.Parse(matches.Groups[3].Value);

                    // For "2024-01-05T18:30:00+02:00", the date plus 18:30 gives 18:30, and
                    // subtracting 02:00 gives 16:30 UTC.
                    dt = dt.Add(time);
                    dt = dt.Subtract(zone);

                    liveStream.StartTime = dt.ToLocalTime();
                    liveStream.StartTimeText = dt.ToLocalTime().ToString();
                }
                else if(new Regex(@"""status"":""LIVE_STREAM_OFFLINE""").Match(response).Success)
                {
                    // An offline stream with no start timestamp gets a start time one minute
                    // before server time, so it counts as already started.
                    liveStream.StartTime = dt = Utils.ServerTime().ToLocalTime().AddMinutes(-1);
                    liveStream.StartTimeText = liveStream.StartTime.ToString();
                }

                regex = new Regex(@"""videoOwnerRenderer"":{""thumbnail"":{""thumbnails"":\[{""url"":""([^,]*)"",");
                matches = regex.Match(response);
                liveStream.OwnerThumbnailUrl = matches.Groups[1].Value;

                regex = new Regex(@"<link itemprop=""name"" content=""([^""]*)""");
                matches = regex.Match(response);
                liveStream.ChannelName = matches.Groups[1].Value;

                regex = new Regex(@"""image_src"" href=""([^""]*)""");
                matches = regex.Match(response);
                liveStream.ImageUrl = matches.Groups[1].Value;

                regex = new Regex(@"""endTimestamp"":");
                // Finished only when the page has an endTimestamp and the start time is already
                // past.
                liveStream.IsFinished = (regex.Match(response).Success) && (dt.ToLocalTime() < Utils.ServerTime().ToLocalTime());
            }
            catch (Exception ex)
            {
                Utils.DasLog(ex);
                Utils.DasLog("LiveStream::Can't parse url (" + url + ")");
                // A null result makes RefreshStreams leave this link out of the new cache.
                liveStream = null;
            }
            finally
            {
                // Reader and response are closed on success and on failure alike.
                if (webRes != null)
                {
                    webRes.Close();
                }

                if (webResp != null)
                {
                    webResp.Close();
                }
            }

            return liveStream;
        }

        public static void RefreshStreams(List<LiveStreamExternalLink> liveStreams)
        {
            // Returns at once; downloads and notifications happen off the calling thread.
            Task.Run(() =>
                {
                    ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo> refreshed = new ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo>();

                    // Iterates a copy, so changes to the caller's list during the loop do not
                    // affect it.
                    foreach (var link in liveStreams.ToList())
                    {
                        LiveStreamInfo liveStream;

                        // Only finished entries are reused; missing or unfinished ones are
                        // downloaded again because their state can still change.
                        if (!streamCache.TryGetValue(link.Link, out liveStream) || !liveStream.IsFinished)
                        {
                            // download new
                            liveStream = FetchStreamInfo(link.Link.Url);
                        }

                        // A failed download drops the link even if the old cache held it.
                        if (liveStream != null)
                        {
                            refreshed[link.Link] = liveStream;
                        }
                    }

                    // The cache is swapped whole, so links no longer in the list drop out and
                    // readers never see a half-built dictionary. Only finished entries from the old
                    // cache are reused as they are; other links are downloaded.
                    streamCache = refreshed;

                    // Runs after the swap so notifications reflect the fresh data.
                    NotifyNewLiveStreams();
                }
            );
        }

        public void LayoutEntries()
        {
            try
            {
                // With no entries the popup keeps its designer size and shows no cards.
                if (streamCache.Count == 0)
                {
                    return;
                }

                int y = 0;

                DrawingControl.SuspendDrawing(this);

                // Cards are stacked top to bottom in descending comparer order, each placed
                // directly below the previous one.
                foreach (var kvp in streamCache.OrderByDescending(kvp => kvp.Value, new LiveStreamInfoComparer()))
                {
                    var lse = new LiveStreamCard(kvp.Value);
                    lse.Location = new Point(1, y);
                    // The link stored here is what OnEntryClick dispatches.
                    lse.Tag = kvp.Key;
                    lse.Click += this.OnEntryClick;

                    scrollPanel.GetContentControls().Add(lse);
                    y += lse.Height;
                }

                var width = scrollPanel.GetContentControls()[0].Width;
                // Uses the first card's size for every card. For example, five cards of 80 px give
                // 80 × 3 + 7 + 7 = 254, using the 7 px padding set in InitializeComponent.
                var height = scrollPanel.GetContentControls()[0].Height * Math.Min(scrollPanel.GetContentControls().Count, 3) + scrollPanel.Padding.Bottom + scrollPanel.Padding.Top;

                // The extra 2 px leave a one-pixel frame around mainPanel, which sits at (1, 1).
                Size = new Size(width + 2, height + 2);
                mainPanel.Size = new Size(width, height);
            }
            catch (Exception e)
            {
                Utils.DasLog(e);
            }
            finally
            {
                DrawingControl.ResumeDrawing(this);
            }
        }

        private async void OnEntryClick(object sender, EventArgs e)
        {
            // Passes the clicked card's link to the EXTERNAL_LINK action.
            await AccountLookup.ActionDispatcher.Instance.ExecuteAsync("EXTERNAL_LINK", ((Control)sender).Tag);
        }

        private static void NotifyNewLiveStreams()
        {
            foreach (var pair in streamCache)
            {
                string url = pair.Key.Url;

                // Only live streams that have not already been notified raise a notification.
                if (!notifiedUrls.Contains(url) && pair.Value.IsLive)
                {
                    notifiedUrls.Add(url);
                    LiveStreamNotificationsForm.ShowForLink(pair.Key, pair.Value);
                }
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // The border uses the focused-window colour from the current theme palette.
            mainPanel.SetBorderColor(AppContext2.ThemeManager.Current2().ThemePalette.Window_BorderFocused, Color.Empty);
            scrollPanel.SetBackgroundColor(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panel tree: scrollPanel fills mainPanel, and its 7 px top and bottom padding
        /// feeds the height calculation in LayoutEntries.
        /// </summary>
        private void InitializeComponent()
        {
            this.scrollPanel = new ScrollablePanel();
            this.mainPanel = new AdvancedPanel();
            this.SuspendLayout();
            // 
            // _scrollablePanel
            // 
            this.scrollPanel.Dock = DockStyle.Fill;
            this.scrollPanel.Name = "_scrollablePanel";
            this.scrollPanel.AutoScroll = true;
            this.scrollPanel.EnableDoubleBuffering(true);
            // 
            // _mainPanel
            // 
            this.mainPanel.Controls.Add(this.scrollPanel);
            this.mainPanel.Location = new System.Drawing.Point(1, 1);
            this.mainPanel.Name = "_mainPanel";

            this.Controls.Add(this.mainPanel);

            this.scrollPanel.Padding = new Padding(0, 7, 0, 7);
            
            Text = "LiveStreamsScreen";
        }
    }
}
