/*
 * Shows a popup that lists cached information about YouTube links as cards, and keeps that cache
 * filled by reading each link's web page. A static cache is shared between the background refresh
 * and the screen, and each refresh replaces it whole. RebuildList reads the cache, orders the
 * entries with LiveStreamInfoComparer and stacks one LiveStreamCard per entry. FetchStreamInfo
 * downloads a page and pulls the title, start and end times, owner name and thumbnails out of the
 * HTML with regular expressions. ShowAt toggles a single instance held in CurrentInstance, and
 * losing focus closes that instance.
 */
using AccountLookup;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Regex = System.Text.RegularExpressions.Regex;

namespace LiveStreams
{
    public partial class LiveStreamsScreen : AdvancedControls.AdvancedPopupForm
    {
        #region Private member variables

        /// <summary>
        /// The most recently started refresh, kept so that a call made while it is still running
        /// gets the same task back instead of starting a second one.
        /// </summary>
        private static Task refreshTask = null;
        /// <summary>
        /// Maps each link to its fetched info. A refresh never edits this dictionary; it builds a
        /// new one and swaps the reference, so readers see either the old set or the new set.
        /// </summary>
        private static ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo> liveStreamInfoCache = new ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo>();

        /// <summary>
        /// Held for the whole body of a refresh, so two refresh bodies never build and swap the
        /// cache at the same time.
        /// </summary>
        private readonly static object cacheLock = new object();

        private IContainer components = null;

        #endregion

        #region Properties

        /// <summary>
        /// Set by ShowAt and cleared by HideLiveStreamsScreen; null whenever no screen is open.
        /// </summary>
        public static LiveStreamsScreen CurrentInstance
        {
            get;
            private set;
        }

        public static bool IsOpen
        {
            get
            {
                return CurrentInstance != null && CurrentInstance.Visible;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// ThemeChanged and Localize must run after InitializeComponent, because they set colors,
        /// images and text on the controls it creates.
        /// </summary>
        public LiveStreamsScreen()
        {
            InitializeComponent();

            AllowCloseButton = false;
            AllowMove = false;
            ShowInTaskbar = false;
            HasCaption = false;
            ThemeChanged();
            Localize();
        }

        #endregion      

        #region Static methods

        /// <summary>
        /// Displays the Live Streams screen
        /// </summary>
        public static void ShowAt(Point location, Form owner)
        {
            // A second call while the screen exists closes it, so ShowAt acts as a toggle.
            if (CurrentInstance != null)
            {
                HideLiveStreamsScreen();
            }
            else
            {
                CurrentInstance = new LiveStreamsScreen
                {
                    StartPosition = FormStartPosition.Manual,
                    Location = location,
                };
                CurrentInstance?.Show(owner);
            }
        }

        /// <summary>
        /// Closes the Live Streams screen
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Clicking anywhere outside the popup closes it and clears CurrentInstance, so the
            // next ShowAt builds a fresh screen.
            HideLiveStreamsScreen();
        }

        private static void HideLiveStreamsScreen()
        {
            CurrentInstance.Close();
            CurrentInstance = null;
        }

        public static bool HasLiveStream()
        {
            // Checks whichever cache the last completed refresh left in place; it is false before
            // the first refresh finishes.
            return liveStreamInfoCache.Any(ci => ci.Value.IsLive);
        }

        private static Regex youtubeUrlRegex = new Regex(@"^(https?://)?(www\.)?(youtube\.com|youtu\.?be)/.+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static Regex titleRegex = new Regex("<meta name=\"title\" content=\"([^\"]*)", RegexOptions.Compiled);
        /// <summary>
        /// A timestamp matches only when its offset follows a '+'. The date, time and offset are
        /// captured as the three groups that ParseTimestamp reads.
        /// </summary>
        private static Regex endTimestampRegex = new Regex("\"endTimestamp\":\"([^T]*)T([^\\+]*)\\+([^\"]*)\"", RegexOptions.Compiled);
        private static Regex startTimestampRegex = new Regex("\"startTimestamp\":\"([^T]*)T([^\\+]*)\\+([^\"]*)\"", RegexOptions.Compiled);
        private static Regex datePublishedRegex = new Regex("<meta itemprop=\"datePublished\" content=\"([^\"]*)\">", RegexOptions.Compiled);
        private static Regex offlineStatusRegex = new Regex("\"status\":\"LIVE_STREAM_OFFLINE\"", RegexOptions.Compiled);

        /// <summary>
        /// Captures the owner's thumbnail URL up to the first comma after the opening quote.
        /// </summary>
        private static Regex channelThumbnailRegex = new Regex("\"videoOwnerRenderer\":{\"thumbnail\":{\"thumbnails\":\\[{\"url\":\"([^,]*)\",", RegexOptions.Compiled);
        private static Regex channelNameRegex = new Regex("<link itemprop=\"name\" content=\"([^\"]*)\"", RegexOptions.Compiled);

        private static Regex imageSrcRegex = new Regex("\"image_src\" href=\"([^\"]*)\"", RegexOptions.Compiled);


        /// <summary>
        /// Fills the given info object, or a new one when null is passed. Returns null for a URL
        /// that is not a YouTube link, for a page without a title, or when any step throws.
        /// </summary>
        public static LiveStreamInfo FetchStreamInfo(LiveStreamExternalLink liveStream, LiveStreamInfo info)
        {
            string url = liveStream.Url;

            string html;
            WebResponse response = null;
            StreamReader reader = null;

            if (info == null)
            {
                info = new LiveStreamInfo();
            }

            try
            {
                if (!youtubeUrlRegex.IsMatch(url))
                {
                    return null;
                }

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(youtubeUrlRegex.Match(url).Groups[1].Success ? url : "https://" + url);

                webRequest.Method = "GET";

                response = webRequest.GetResponse();

                reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                html = reader.ReadToEnd();

                Match match;

                match = titleRegex.Match(html);
                info.Title = WebUtility.HtmlDecode(match.Groups[1].Value);
                // An empty title is taken to mean the page has no usable data, so nothing else is
                // read from it.
                if (string.IsNullOrEmpty(info.Title))
                {
                    return null;
                }

                match = endTimestampRegex.Match(html);
                if (match.Success)
                {
                    info.EndTime = ParseTimestamp(match);
                    info.HasEnd = true;
                }

                match = startTimestampRegex.Match(html);
                if (match.Success)
                {
                    info.StartTime = ParseTimestamp(match);
                    info.HasStart = true;
                }
                else
                {
                    // Without a startTimestamp, HasStart depends only on the offline-status
                    // marker. The start time falls back to datePublished, or to one minute before
                    // server time when that date is absent or unparsable.
                    match = datePublishedRegex.Match(html);
                    info.HasStart = offlineStatusRegex.Match(html).Success;
                    if (match.Success)
                    {
                        if (DateTime.TryParse(match.Groups[1].Value, out var result))
                        {
                            info.StartTime = result;
                        }
                        else
                        {
                            info.StartTime = Utils.ServerUtcTime.ToLocalTime().AddMinutes(-1);
                        }
                    }
                    else
                    {
                        info.StartTime = Utils.ServerUtcTime.ToLocalTime().AddMinutes(-1);
                    }
                }

                // For a link not marked as a live stream, an EndTime still at DateTime.MinValue is
                // set to the start time, so the entry counts as ended.
                if (!liveStream.IsLiveStream && info.EndTime == DateTime.MinValue)
                {
                    info.HasEnd = true;
                    info.EndTime = info.StartTime;
                }

                match = channelThumbnailRegex.Match(html);
                // Thumbnails are downloaded one after another on this same thread. An empty
                // capture makes DownloadThumbnail return null.
                info.OwnerThumbnail = DownloadThumbnail(match.Groups[1].Value);

                match = channelNameRegex.Match(html);
                info.OwnerName = WebUtility.HtmlDecode(match.Groups[1].Value);

                match = imageSrcRegex.Match(html);
                info.Thumbnail = DownloadThumbnail(match.Groups[1].Value);
            }
            catch (Exception e)
            {
                // Any failure, including a network error or a bad timestamp in ParseTimestamp, is
                // logged and turns the result into null. The finally block still closes the reader
                // and the response.
                Utils.LogException(e);
                Utils.Log($"LiveStream::Can't parse url ({url})");
                info = null;
            }
            finally
            {
                reader?.Close();
                response?.Close();
            }

            return info;
        }

        /// <summary>
        /// Expects groups date, time and the offset after '+'. The offset is subtracted from the time, and
        /// the result is then converted with ToLocalTime. Example: date "2024-01-02", time
        /// "10:00:00", offset "01:00" gives 09:00 before the conversion.
        /// </summary>
        internal static DateTime ParseTimestamp(Match match)
        {
            var date = DateTime.Parse(match.Groups[1].Value);
            var time = TimeSpan.Parse(match.Groups[2].Value);
            var timezone = TimeSpan.Parse(match.Groups[3].Value);
            date = date.Add(time);
            date = date.Subtract(timezone);
            // A date parsed from a plain date string has an unspecified Kind, which ToLocalTime
            // treats as UTC. Subtracting the offset first is what makes the value UTC before that
            // conversion.
            return date.ToLocalTime();
        }


        /// <summary>
        /// Returns null for an empty URL and for any download or decoding failure, so callers never
        /// see an exception.
        /// </summary>
        internal static Image DownloadThumbnail(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            try
            {
                using (var webClient = new WebClient())
                {
                    using (var memoryStream = new MemoryStream(webClient.DownloadData(url)))
                    {
                        using (var image = Image.FromStream(memoryStream))
                        {
                            // Copying into a new Bitmap frees the result from the memory stream.
                            // An image built by Image.FromStream needs its stream for as long as
                            // the image lives, and this stream is disposed here.
                            return new Bitmap(image);
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Loads information from selected external links
        /// </summary>
        public static Task RefreshStreamInfoAsync(List<LiveStreamExternalLink> liveStreams)
        {
            // While a refresh is running, the list passed in this call is ignored and the running
            // task is returned.
            if (refreshTask != null && !refreshTask.IsCompleted)
            {
                return refreshTask;
            }

            refreshTask = Task.Run(() =>
            {
                lock (cacheLock)
                {
                    ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo> newLiveStreamInfoCache = new ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo>();

                    // At most three pages are fetched at once. The new dictionary is concurrent
                    // because the loop bodies write to it in parallel.
                    Parallel.ForEach(liveStreams, new ParallelOptions { MaxDegreeOfParallelism = 3 }, liveStream =>
                    {
                        LiveStreamInfo info = null;

                        // Fetch when the link is valid and not yet cached, or whenever it is
                        // marked for timer updates. In the timer case a new info object is filled
                        // instead of the cached one, so a failed fetch drops the entry.
                        if ((liveStream.IsValid && !liveStreamInfoCache.TryGetValue(liveStream, out info)) || liveStream.UpdateOnTimer)
                        {
                            info = FetchStreamInfo(liveStream, null);

                            if (info == null)
                            {
                                // Clearing both flags means later refreshes skip this link
                                // entirely. The condition above becomes false, TryGetValue is
                                // never reached, and the link is left out of the new cache.
                                liveStream.IsValid = liveStream.UpdateOnTimer = false;
                            }
                            else
                            {
                                info.IsLiveStream = liveStream.IsLiveStream;

                                // Timer updates stop once the stream has an end or has no start.
                                if (info.HasEnd || !info.HasStart)
                                {
                                    liveStream.UpdateOnTimer = false;
                                }
                            }
                        }

                        // A valid link that was not fetched keeps its cached info through
                        // TryGetValue. Links missing from the list, and invalid links not marked
                        // for timer updates, drop out of the cache.
                        if (info != null)
                        {
                            newLiveStreamInfoCache[liveStream] = info;
                        }
                    });

                    // The swap happens only after every fetch has finished, so RebuildList never
                    // sees a half-built cache.
                    liveStreamInfoCache = newLiveStreamInfoCache;
                }
            });

            return refreshTask;
        }



        #endregion

        #region Methods

        /// <summary>
        /// Populates the panels with external links info
        /// </summary>
        public void RebuildList()
        {
            // Cards are stacked by adding up their heights. For example, three cards 80 pixels
            // high are placed at y = 0, 80 and 160.
            try
            {
                bool hasExternalLinks = liveStreamInfoCache.Any();
                this.SuspendLayoutAndDrawing();
                scrollPanel.Visible = hasExternalLinks;
                noDataPanel.Visible = !hasExternalLinks;
                if (hasExternalLinks)
                {
                    int y = 0;
                    // The comparer orders the entries by their info values, so the card order does
                    // not depend on the dictionary's internal order.
                    var orderedLiveStreamInfoCache = liveStreamInfoCache.OrderBy(kvp => kvp.Value, new LiveStreamInfoComparer()).ToList();
                    for (int i = 0; i < orderedLiveStreamInfoCache.Count; i++)
                    {
                        var kvp = orderedLiveStreamInfoCache[i];
                        // The link is stored in Tag so that ExternalLink_Click can hand it to the
                        // action dispatcher.
                        var control = new LiveStreamCard(kvp.Value)
                        {
                            Location = new Point(1, y),
                            Tag = kvp.Key,
                        };
                        control.Click += ExternalLink_Click;
                        scrollPanel.GetContentControls().Add(control);
                        y += control.Height;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                // Resuming layout on a disposed form is skipped. The screen may close while the
                // list is still being built.
                if (!IsDisposed)
                {
                    this.ResumeLayoutAndDrawing();
                }
            }
        }

        private async void ExternalLink_Click(object sender, EventArgs e)
        {
            // Passes the clicked card's link as the argument of the EXTERNAL_LINK action.
            await ActionRegistry.ActionDispatcher.Execute("EXTERNAL_LINK", (sender as Control).Tag);
        }
        
        /// <summary>
        /// Reapplies colors and the no-data image from the current theme. The constructor calls it
        /// as well, so a new screen starts with the current theme.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            var theme = AppContext2.Instance.ThemeColors;
            var colors = theme.Colors;

            mainPanel.SetBorderColors(colors.Window_BorderFocused, Color.Empty);
            scrollPanel.SetBackColor(colors.AppWindow_BackgroundColor);
            noDataPanel.BackColor = colors.AppWindow_BackgroundColor;
            noDataPictureBox.Image = theme.GetBitmap("common_icons.video.png", App.Runtime.ScaleMode.UI);
            noDataPictureBox.ForeColor = colors.LabelForeColor;
            loadingDataLabel.ForeColor = colors.LabelForeColor;
        }

        public override void Localize()
        {
            base.Localize();

            loadingDataLabel.Text = Charting.Localization2.Translate("accountDetailsWidget.LiveStream.LoadingData");
            loadingDataLabel.Font = AppContext2.Instance.GetFonts().RegularBoldText();
            noDataPictureBox.Text = Charting.Localization2.Translate("accountDetailsWidget.LiveStream.NoData");
            noDataPictureBox.Font = AppContext2.Instance.GetFonts().RegularBoldText();

            // Also reloads the shared "live now" text used by the cards.
            LiveStreamCard.LoadLiveNowText();
        }

        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows control designer

        /// <summary>
        /// All three panels sit inside mainPanel, and only the loading panel starts visible.
        /// mainPanel is 507 by 346 at (1,1) inside a 509 by 348 form, which leaves a one-pixel
        /// frame around it.
        /// </summary>
        private void InitializeComponent()
        {
            scrollPanel = new AdvancedControls.AdvancedScrollablePanel();
            noDataPanel = new AdvancedPanel();
            loadingDataPanel = new AdvancedPanel();
            noDataPictureBox = new Controls2.AdvancedPictureBoxWithText();
            loadingDataLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            mainPanel = new AdvancedPanel();
            SuspendLayout();
            // 
            // scrollPanel
            // 
            scrollPanel.Name = "_scrollablePanel";
            scrollPanel.AutoScroll = true;
            scrollPanel.SetIsLeftBorderVisible(true);
            scrollPanel.Visible = false;
            scrollPanel.Location = new Point(-1, -1);
            scrollPanel.Size = new Size(509, 348);
            // 
            // noDataPanel
            // 
            noDataPanel.Controls.Add(noDataPictureBox);
            noDataPanel.Dock = DockStyle.Fill;
            noDataPanel.Name = "_noDataPanel";
            noDataPanel.Visible = false;
            // 
            // loadingDataPanel
            // 
            loadingDataPanel.Controls.Add(loadingDataLabel);
            loadingDataPanel.Dock = DockStyle.Fill;
            loadingDataPanel.Name = "_loadingDataPanel";
            loadingDataPanel.Visible = true;
            // 
            // noDataPictureBox
            // 
            noDataPictureBox.Dock = DockStyle.Fill;
            noDataPictureBox.Name = "noDataPictureBoxWithText";
            noDataPictureBox.SetTextImageRelation(TextImageRelation.ImageAboveText);
            noDataPictureBox.SetStringFormatAlignment(StringAlignment.Near);
            // 
            // loadingDataLabel
            // 
            loadingDataLabel.Dock = DockStyle.Fill;
            loadingDataLabel.AutoSize = false;
            loadingDataLabel.Name = "loadingDataLabel";
            loadingDataLabel.TextAlign = ContentAlignment.MiddleCenter;
            loadingDataLabel.Visible = true;
            // 
            // mainPanel
            // 
            mainPanel.Controls.Add(scrollPanel);
            mainPanel.Controls.Add(noDataPanel);
            mainPanel.Controls.Add(loadingDataPanel);
            mainPanel.Size = new Size(507, 346);
            mainPanel.Location = new Point(1, 1);
            mainPanel.Name = "_mainPanel";
            // 
            // LiveStreamsScreen
            // 
            Controls.Add(mainPanel);
            Text = "LiveStreamsScreen";
            Width = 509;
            Height = 348;

            ResumeLayout(false);
        }

        #endregion

        #region Windows control designer variables

        internal AdvancedControls.AdvancedScrollablePanel scrollPanel;
        internal AdvancedPanel noDataPanel;
        internal Controls2.AdvancedPictureBoxWithText noDataPictureBox;
        internal com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel loadingDataLabel;
        internal AdvancedPanel loadingDataPanel;
        internal AdvancedPanel mainPanel;

        #endregion
    }
}
