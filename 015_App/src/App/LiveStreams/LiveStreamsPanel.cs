/*
 * Shows a sliding panel of video stream cards and keeps their details current. A static list of
 * stream links is set from outside; each change, each expiry and each run of 900 ticks of the main
 * form's GuiTick1 event starts a background refresh. The refresh downloads each watch page, pulls
 * the title, times and thumbnails out with regular expressions, and swaps the finished results
 * into a shared static cache. When the panel is shown, it waits for a refresh, then builds one
 * card per cached entry on the UI thread. A click on a card sends its link to the action
 * dispatcher.
 */
namespace App.LiveStreams
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using System.Windows.Forms;

	using AccountLookup;
	using App.Panels;
	using CommonLib.ExternalLinks;
	using Controls2;
	using Core2;
	using FormActivation;
	using global::LiveStreams;
	using OrderEntry2;
	using Resources;
	using RssManagement;
	using Screens;
	using com.TalnoNor.Trading.controls.AdvancedStyle;
	using com.TalnoNor.Trading.util;

	using AppContext = global::Charting.AppContext;
	using Panel = AdvancedControls.AdvancedPanel;

	internal partial class LiveStreamsPanel : SlidingPanel
	{
		/// <summary>
		/// The open panel, if any; ShowPanel returns early while this is set, and OnClosed clears
		/// it.
		/// </summary>
		private static LiveStreamsPanel instance;
		/// <summary>
		/// The refresh run last started; RefreshStreamInfoAsync hands it back instead of starting
		/// another while it is still running.
		/// </summary>
		private static Task initializeLiveStreamsTask;
		/// <summary>
		/// Results keyed by link; each refresh builds a new dictionary and replaces this one whole,
		/// so readers see either the old set or the new set.
		/// </summary>
		private static ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo> liveStreamInfoCache = new ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo>();
		/// <summary>
		/// Serializes the body of refresh runs so two never build and swap the cache at once.
		/// </summary>
		private static readonly object watchLock = new object();
		private static List<LiveStreamExternalLink> externalLiveStreams = new List<LiveStreamExternalLink>();

		private int liveStreamUpdateTickCounter;

		public static bool IsVideoFunctionEnabled
		{
			get
			{
				return global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_VIDEO");
			}
		}

		public static LiveStreamsScreen ActivePanel { get; private set; }

		/// <summary>
		/// False when no screen is set, so callers need not null-check ActivePanel.
		/// </summary>
		public static bool IsPanelVisible => ActivePanel != null && ActivePanel.Visible;

		/// <summary>
		/// True when at least one cached stream reports IsLive.
		/// </summary>
		public static bool HasActiveStreamInfo() => liveStreamInfoCache.Any(
			ci => ci.Value.IsLive);

		public static List<LiveStreamExternalLink> LiveStreams
		{
			get
			{
				return externalLiveStreams;
			}

			set
			{
				// Null is stored as an empty list, so the getter and removeExpiredStreams never
				// see null.
				externalLiveStreams = value ?? new List<LiveStreamExternalLink>();

				removeExpiredStreams();
				// The refresh is started but not awaited, so the setter returns before any page is
				// fetched.
				RefreshStreamInfoAsync(externalLiveStreams);
			}
		}

		public LiveStreamsPanel(AppContext app)
			: base(app)
		{
			initializeComponent();
			ThemeChanged();
			Localize();
			IsInitialized = false;
			SetPanelPadding(new Padding(0, PanelPadding.Top - 1, 1, 1));
			// Subscribes the per-tick expiry and refresh check; OnClosed removes it so a closed
			// panel keeps no handler on the main form.
			MainForm.Instance.GuiTick1 += CurrentSecondChanged;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			MainForm.Instance.GuiTick1 -= CurrentSecondChanged;
			// Clearing the instance lets the next ShowPanel open a new panel.
			instance = null;
		}

		/// <inheritdoc />
		public override int CaptionWidth => 336;

		/// <inheritdoc />
		public override void ThemeChanged()
		{
			base.ThemeChanged();

			com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;

			// The null-conditional and the checks below let this run while the controls are not
			// yet created.
			mainPanel?.SetBorderColors(colors.Window_BorderFocused, Color.Empty);

			base.BackColor = colors.AlertsManagerPanel_BackColor;

			if (scrollablePanel != null)
			{
				scrollablePanel.BackColor = colors.AlertsManagerPanel_BackColor;
			}

			if (loadingDataLabel != null)
			{
				loadingDataLabel.ForeColor = colors.LabelForeColor;
			}
		}

		/// <inheritdoc />
		public override void Localize()
		{
			base.Localize();

			if (loadingDataLabel != null)
			{
				loadingDataLabel.Text = global::Charting.Localization2.Translate("accountDetailsWidget.LiveStream.LoadingData");
				loadingDataLabel.Font = AppContext2.Instance.GetFonts().Font9Bold;
			}

			if (noDataLabel != null)
			{
				noDataLabel.Text = global::Charting.Localization2.Translate("accountDetailsWidget.LiveStream.NoData");
			}

			LiveStreamCard.LoadLiveNowText();
		}

		/// <inheritdoc />
		public override string PanelHeader => global::Charting.Localization2.Translate("accountDetailsWidget.LiveStream");

		public static void ShowPanel(Action closeCallback, StyledButtonBase button, Rectangle bounds, Form owner)
		{
			if (instance != null)
			{
				return;
			}

			// Shrinks the height by 6 and moves the top down by 3, leaving a 3-pixel margin above
			// and below.
			bounds.Inflate(0, -3);
			// Creates the panel and stores it in instance, which the next lines depend on.
			openLiveStream(bounds);
			instance.Owner = owner;
			instance.ShowPanelAsync(closeCallback, button);
		}

		public static LiveStreamInfo FetchStreamInfo(LiveStreamExternalLink liveStream, LiveStreamInfo info)
		{
			string url = liveStream.Url;
			WebResponse response = null;
			StreamReader readStream = null;

			// Lets a caller pass null to get a new info object filled in.
			if (info == null)
			{
				info = new LiveStreamInfo();
			}

			try
			{
				// Only links matching the video-site pattern are fetched; any other link yields
				// null, which makes the refresh mark the link invalid.
				if (!YoutubeRegex.IsMatch(url))
				{
					return null;
				}

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(YoutubeRegex.Match(url).Groups[1].Success ? url : "https://" + url);
				request.Method = "GET";
				response = request.GetResponse();
				readStream = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
				string src = readStream.ReadToEnd();

				System.Text.RegularExpressions.Match match = titleRegex.Match(src);
				info.Title = WebUtility.HtmlDecode(match.Groups[1].Value);

				// A page with no title meta tag is treated as unusable and yields null.
				if (string.IsNullOrEmpty(info.Title))
				{
					return null;
				}

				match = endTimeRegex.Match(src);
				if (match.Success)
				{
					info.EndTime = ParseTimestamp(match);
					info.HasEnd = true;
				}

				match = startTimeRegex.Match(src);
				if (match.Success)
				{
					info.StartTime = ParseTimestamp(match);
					info.HasStart = true;
				}
				else
				{
					// With no start timestamp, the publish date is used as the start, and HasStart
					// is true only when the page reports an offline live stream.
					match = datePublishedRegex.Match(src);
					info.HasStart = hasVideoStartTimeRegex.Match(src).Success;
					if (match.Success)
					{
						if (DateTime.TryParse(match.Groups[1].Value, out DateTime parsedUploadDate))
						{
							info.StartTime = parsedUploadDate;
						}
						else
						{
							// If there is no usable date, the start is one minute before server
							// time, so the stream sorts and shows as already started.
							info.StartTime = Utils.ServerUtcTime.ToLocalTime().AddMinutes(-1);
						}
					}
					else
					{
						info.StartTime = Utils.ServerUtcTime.ToLocalTime().AddMinutes(-1);
					}
				}

				// A link not flagged as a live stream, with no end found, gets an end equal to its
				// start, so it counts as finished.
				if (!liveStream.IsLiveStream && info.EndTime == DateTime.MinValue)
				{
					info.HasEnd = true;
					info.EndTime = info.StartTime;
				}

				match = ownerThumbnailRegex.Match(src);
				info.OwnerThumbnail = DownloadThumbnail(match.Groups[1].Value);

				match = ownerUploadDateRegex.Match(src);
				info.OwnerUploadDate = WebUtility.HtmlDecode(match.Groups[1].Value);

				match = thumbnailRegex.Match(src);
				info.Thumbnail = DownloadThumbnail(match.Groups[1].Value);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				Utils.LogWarn($"LiveStream::Can't parse url ({url})");
				// Any failure in the request or parsing makes the result null, even when the
				// caller passed an info object in.
				info = null;
			}
			finally
			{
				// The reader and response are closed on every path, including the early returns.
				if (readStream != null)
				{
					readStream.Close();
				}

				if (response != null)
				{
					response.Close();
				}
			}

			return info;
		}

		public static Task RefreshStreamInfoAsync(List<LiveStreamExternalLink> liveStreams)
		{
			if (initializeLiveStreamsTask != null && !initializeLiveStreamsTask.IsCompleted)
			{
				return initializeLiveStreamsTask;
			}

			initializeLiveStreamsTask = Task.Run(
				() =>
				{
					lock (watchLock)
					{
						// Create a temporary ConcurrentDictionary
						ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo> newLiveStreamInfoCache = new ConcurrentDictionary<ExternalLinkBase, LiveStreamInfo>();

						// At most three pages are downloaded at a time.
						ParallelOptions po = new ParallelOptions { MaxDegreeOfParallelism = 3 };
						System.Threading.Tasks.Parallel.ForEach(
							liveStreams,
							po,
							liveStream =>
							{
								LiveStreamInfo info = null;
								// With && binding tighter than ||, a fetch happens for a valid
								// link not yet cached, or for any link flagged UpdateOnTimer. An
								// invalid link skips TryGetValue, so info stays null and the link
								// drops out of the new cache.
								if (liveStream.IsValid && !liveStreamInfoCache.TryGetValue(liveStream, out info) || liveStream.UpdateOnTimer)
								{
									info = FetchStreamInfo(liveStream, null);
									if (info == null)
									{
										// A failed fetch disables the link for later refreshes as
										// well as for timed updates.
										liveStream.IsValid = liveStream.UpdateOnTimer = false;

										return;
									}

									info.IsLiveStream = liveStream.IsLiveStream;
									// Timed refetching stops once the stream has an end or no
									// known start, so only streams with a start and no end keep
									// being refetched.
									if (info.HasEnd || !info.HasStart)
									{
										liveStream.UpdateOnTimer = false;
									}
								}

								// Cached info is carried into the new dictionary even when no
								// fetch was needed.
								if (info != null)
								{
									newLiveStreamInfoCache[liveStream] = info;
								}
							});

						// Replace the existing ConcurrentDictionary with the temporary one
						liveStreamInfoCache = newLiveStreamInfoCache;
					}
				});

			return initializeLiveStreamsTask;
		}

		public void PopulateStreamList()
		{
			try
			{
				// With nothing cached, the no-data panel is shown instead of the card list.
				bool isEmptyCache = !liveStreamInfoCache.Any();
				LayoutDrawingExtensions.SuspendLayoutAndDrawing(this);
				scrollablePanel.Visible = !isEmptyCache;
				noDataPanel.Visible = isEmptyCache;

				if (!isEmptyCache)
				{
					// Cards are ordered by LiveStreamInfoComparer on the info values, not by link.
					List<KeyValuePair<ExternalLinkBase, LiveStreamInfo>> orderedYoutubeLiveStreams = liveStreamInfoCache.OrderBy(kvp => kvp.Value, new LiveStreamInfoComparer()).ToList();

					for (int i = 0; i < orderedYoutubeLiveStreams.Count; ++i)
					{
						KeyValuePair<ExternalLinkBase, LiveStreamInfo> kvp = orderedYoutubeLiveStreams[i];
						// The link is kept in Tag so the click handler can dispatch it.
						LiveStreamCard button = new LiveStreamCard(kvp.Value) { Tag = kvp.Key };
						button.Click += LiveStreamButton_Click;
						scrollablePanel.AddControl(button);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			finally
			{
				// Resuming on a disposed control is skipped; the panel can close while the refresh
				// continuation is still running.
				if (!IsDisposed)
				{
					LayoutDrawingExtensions.ResumeLayoutAndDrawing(this);
				}
			}
		}

		/// <inheritdoc />
		protected override Task ShowPanelAsync(Action closeCallback, StyledButtonBase button)
		{
			// The continuation runs on a pool thread, so PopulateStreamList is marshalled to the
			// UI thread with Invoke. The panel is shown at once, with the loading label visible
			// until the cards are built.
			RefreshStreamInfoAsync(externalLiveStreams).ContinueWith(
				t =>
				{
					if (InvokeRequired)
					{
						Invoke(new Action(() =>
						{
							PopulateStreamList();
						}));
					}
					else
					{
						PopulateStreamList();
					}
				});

			return base.ShowPanelAsync(closeCallback, button);
		}

		private static void openLiveStream(Rectangle workspaceFormBounds)
		{
			// Workspace layout is suspended while the panel is built and sized, then resumed
			// before items are updated.
			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;

			LiveStreamsPanel panel = new LiveStreamsPanel(AppContext.Instance)
			{
				ShowInTaskbar = false,
				IsInitializing = true
			};

			// Dark frameless mode is used when the video function is allowed for the session,
			// light otherwise.
			panel.SetPanelMode(IsVideoFunctionEnabled ? PanelState.FramelessDark : PanelState.FramelessLight);

			panel.populate();

			if (!panel.HasSavedSettings)
			{
				panel.SaveDeafaultSettings(true);
			}

			panel.IsInitializing = false;

			panel.Location = new Point(workspaceFormBounds.X, workspaceFormBounds.Y);

			panel.SetDetachedSize(new Size(0, workspaceFormBounds.Height));

			panel.MinimumSize = new Size(0, workspaceFormBounds.Height);

			// The width may grow from 0 up to 336, the same value as CaptionWidth; the height
			// stays fixed to the given bounds.
			panel.MaximumSize = new Size(336, workspaceFormBounds.Height);

			panel.SetSizeLimited(0, workspaceFormBounds.Height);

			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false;

			panel.UpdateItems();
			// The size limit is set again after UpdateItems, which follows resuming the layout.
			panel.SetSizeLimited(0, workspaceFormBounds.Height);
			panel.Focus();

			instance = panel;
		}

		private async void LiveStreamButton_Click(object sender, EventArgs e)
		{
			await ActionRegistry.ActionDispatcher.Execute("EXTERNAL_LINK", ((Control)sender).Tag);
		}

		private static bool removeExpiredStreams()
		{
			// Removes expired links from the list in place and reports whether any were removed.
			return LiveStreams.RemoveAll(liveStream => liveStream.ExpirationTimeUtc < Utils.ServerUtcTime) > 0;
		}

		private void CurrentSecondChanged()
		{
			bool externalLiveStreamExpired = removeExpiredStreams();

			// A refresh runs when a link has just expired, or once the counter passes 900. After a
			// reset the counter is 1 at the end of that tick, so the next timed refresh comes 900
			// ticks later.
			if (liveStreamUpdateTickCounter > 900 || externalLiveStreamExpired)
			{
				liveStreamUpdateTickCounter = 0;
				RefreshStreamInfoAsync(externalLiveStreams);
			}

			liveStreamUpdateTickCounter++;
		}

		#region Control initializing

		private IContainer components;
		private ScrollablePanel scrollablePanel;
		private Panel loadingDataPanel;
		private Panel mainPanel;
		private AdvancedLabel loadingDataLabel;

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void initializeComponent()
		{
			// Starts hidden; PopulateStreamList shows it once there is data.
			scrollablePanel = new ScrollablePanel(24);

			loadingDataPanel = new Panel();
			mainPanel = new Panel();
			loadingDataLabel = new AdvancedLabel();

			SuspendLayout();

			scrollablePanel.Name = "_scrollablePanel";
			scrollablePanel.Visible = false;
			scrollablePanel.Dock = DockStyle.Fill;
			scrollablePanel.SetItemSpacing(8);

			loadingDataPanel.Controls.Add(loadingDataLabel);
			loadingDataPanel.Dock = DockStyle.Fill;
			loadingDataPanel.Name = "_loadingDataPanel";
			// The loading label shows until the first population replaces it with the list or the
			// no-data panel.
			loadingDataPanel.Visible = true;

			loadingDataLabel.Dock = DockStyle.Fill;
			loadingDataLabel.AutoSize = false;
			loadingDataLabel.Name = "loadingDataLabel";
			loadingDataLabel.TextAlign = ContentAlignment.MiddleCenter;
			loadingDataLabel.Visible = true;

			mainPanel.Controls.Add(scrollablePanel);
			mainPanel.Controls.Add(noDataPanel);
			mainPanel.Controls.Add(loadingDataPanel);
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.Name = "_mainPanel";

			Controls.Add(mainPanel);

			Text = "LiveStreamsPanel";
			ResumeLayout(false);
		}

		#endregion // Control initializing

		#region Load YouTube info

		private static readonly Regex YoutubeRegex;
		private static readonly Regex titleRegex;
		private static readonly Regex endTimeRegex;
		private static readonly Regex startTimeRegex;
		private static readonly Regex datePublishedRegex;
		private static readonly Regex hasVideoStartTimeRegex;
		private static readonly Regex ownerThumbnailRegex;
		private static readonly Regex ownerUploadDateRegex;
		private static readonly Regex thumbnailRegex;

		static LiveStreamsPanel()
		{
			YoutubeRegex = new Regex(@"^(https?://)?(www\.)?(youtube\.com|youtu\.?be)/.+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			// Captures the page title from its title meta tag, up to the closing quote.
			titleRegex = new Regex(@"<meta name=""title"" content=""([^""]*)", RegexOptions.Compiled);
			// The three groups (date, time of day, offset after '+') are the shape ParseTimestamp
			// expects; the start pattern below matches the same way.
			endTimeRegex = new Regex(@"""endTimestamp"":""([^T]*)T([^\+]*)\+([^""]*)""", RegexOptions.Compiled);
			startTimeRegex = new Regex(@"""startTimestamp"":""([^T]*)T([^\+]*)\+([^""]*)""", RegexOptions.Compiled);
			datePublishedRegex = new Regex(@"<meta itemprop=""datePublished"" content=""([^""]*)"">", RegexOptions.Compiled);
			// Matches the offline live-stream status; FetchStreamInfo uses it only to set HasStart
			// when no start timestamp is found.
			hasVideoStartTimeRegex = new Regex(@"""status"":""LIVE_STREAM_OFFLINE""", RegexOptions.Compiled);
			// Takes the first owner avatar URL, up to the next quote before a comma.
			ownerThumbnailRegex = new Regex(@"""videoOwnerRenderer"":{""thumbnail"":{""thumbnails"":\[{""url"":""([^,]*)"",", RegexOptions.Compiled);
			ownerUploadDateRegex = new Regex(@"<link itemprop=""name"" content=""([^""]*)""", RegexOptions.Compiled);
			thumbnailRegex = new Regex(@"""image_src"" href=""([^""]*)""", RegexOptions.Compiled);
		}

		/// <summary>
		/// Groups are date, time-of-day and offset from a value shaped like
		/// "2024-01-02T10:30:00+00:00". The offset is subtracted from the time before the result is
		/// converted to local time.
		/// </summary>
		internal static DateTime ParseTimestamp(Match match)
		{
			DateTime date = DateTime.Parse(match.Groups[1].Value);
			TimeSpan localTime = TimeSpan.Parse(match.Groups[2].Value);
			TimeSpan utcOffset = TimeSpan.Parse(match.Groups[3].Value);
			date = date.Add(localTime);
			date = date.Subtract(utcOffset);

			// The parsed date has unspecified kind, which ToLocalTime treats as UTC; so "10:30:00"
			// with offset "02:00" becomes 08:30 UTC and is then shifted into local time.
			return date.ToLocalTime();
		}

		internal static Image DownloadThumbnail(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}

			try
			{
				using (WebClient webClient = new WebClient())
				{
					using (MemoryStream ms = new MemoryStream(webClient.DownloadData(url)))
					{
						using (Image image = Image.FromStream(ms))
						{
							// The image is copied into a new Bitmap because an image from
							// Image.FromStream needs its stream to stay open, and this stream is
							// disposed on return.
							return new Bitmap(image);
						}
					}
				}
			}
			catch
			{
				// Any download or decode failure gives null, so a card is built without that
				// thumbnail.
				return null;
			}
		}

		#endregion // Load YouTube info
	}
}
