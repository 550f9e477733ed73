/*
 * Hosts a WebView2 browser in a panel that shows a remote URL, an HTML page built from PageContent
 * in a dark or light variant, or an external link loaded by GET or sent as a JSON POST. The static
 * OpenUrl entry points send a URL to the system browser and fall back to opening a new internal
 * panel. The _content field holds the generated page: LoadUrl clears it, LoadContent and
 * SetContent set it, and SetContentToBrowser renders it when the panel is populated, detached or
 * re-themed. Properties and callBack save and restore the panel, with the external link taking
 * priority over a URL, and a URL over stored content.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using dh;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Text;
using CommonLib.ExternalLinks;
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using Resources;
using UiHelpers;
using BrowserHost = WebView2Extensions.WebView2Extensions2;
using BrowserEvents = WebView2Extensions.WebView2ErrorHandler;
using EventKind = OrderTypes.QuoteField2;

namespace App.Panels
{
    using WebView2 = Microsoft.Web.WebView2.WinForms.WebView2;
    [ScreenName("BrowserPanel")]
    public partial class BrowserPanel : ApplicationPanelBase
    {
        private WebView2 webBrowser;
        /// <summary>
        /// The generated page currently shown, or null while a remote URL is shown; every re-render
        /// path returns early when it is null.
        /// </summary>
        private PageContent _content;
        /// <summary>
        /// Brackets the asynchronous POST in PostLink with BeginContext and EndContext, and is
        /// disposed together with the panel.
        /// </summary>
        private ReentrancyGuard _openLink;

        /// <summary>
        /// Set by SetExternalLink; when its serialized form is non-empty, Properties saves only
        /// this link and no URL or content.
        /// </summary>
        public ExternalLinkBase ExternalLink { get; private set; }
        public override string PanelHeader
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.browser");
            }
        }

        public BrowserPanel(global::Charting.AppContext app, bool isSatelite)
            : base(app, isSatelite)
        {

            InitializeComponent();

            isDetachedChanged = false;
            isDetachedChanged = false;
            IsColumnManagerAvailable = false;

            ToolStripMenuItem mi = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.browser.menu.refresh"));
            mi.Click += new EventHandler(mi_Click);

            // Initialization is handled by a shared handler, while page messages go to
            // OnWebMessageReceived, which resizes the panel to the size the page reports.
            webBrowser.CoreWebView2InitializationCompleted += BrowserEvents.OnInitializationCompleted;
            webBrowser.WebMessageReceived += OnWebMessageReceived;

            this.PopupMenu.Items.Add(mi);
            _openLink = new ReentrancyGuard(this);


            BuildPopupMenu(true);
            UpdatePanelName();
        }

        /// <summary>
        /// Builds the browser control, hooks NavigationCompleted and caps the panel at 800 by 600.
        /// The closing ThemeChanged call does nothing to the browser yet, because _content is still
        /// null here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BrowserPanel));
            this.webBrowser = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser.Name = "webBrowser1";
            this.webBrowser.TabIndex = 1;
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Size = new System.Drawing.Size(488, 286);
            this.webBrowser.NavigationCompleted += this.webBrowser_DocumentCompleted;
            SetSizeLimited(800, 600);
            PositionOnOwner();
            this.Controls.Add(this.webBrowser);
            this.Name = "BrowserPanel";
            this.ResumeLayout(false);
            ThemeChanged();

        }

        



        #region Event handler
        /// <summary>
        /// Re-applies the panel's theme colors after each completed navigation, so remote pages and
        /// generated HTML both get them.
        /// </summary>
        private void webBrowser_DocumentCompleted(object sender, CoreWebView2NavigationCompletedEventArgs eventArgs)
        {

                ApplyColors();

        }

        void mi_Click(object sender, EventArgs e)
        {
            // Does nothing while CoreWebView2 is not yet initialized, because of the
            // null-conditional call.
            this.webBrowser.CoreWebView2?.Reload();
        }

        

        #endregion

        #region utils


        /// <summary>
        /// Strips a CDATA wrapper with or without its leading "&lt;", then trims every trailing
        /// "]" and the closing "]]&gt;". Null or empty input gives an empty string.
        /// </summary>
        private static string NormalizeEols(string t)
        {
            if (string.IsNullOrEmpty(t))
            {
                return "";
            }

            // "![CDATA[a]]" loses its prefix and trailing brackets, giving "a". "<![CDATA[a]]>"
            // skips this branch; the next one removes the prefix, TrimEnd leaves "a]]>" unchanged
            // because it ends with '>', and the EndsWith step then gives "a".
            if (t.StartsWith("![CDATA["))
            {
                t = t.Remove(0, "![CDATA[".Length).TrimEnd(']');
            }
            if (t.StartsWith("<![CDATA["))
            {
                t = t.Remove(0, "<![CDATA[".Length).TrimEnd(']');
                if (t.EndsWith("]]>"))
                {
                    t = t.Remove(t.Length - "]]>".Length);
                }
            }

            // Newlines become HTML line breaks so plain text keeps its lines when rendered;
            // carriage returns are left as they are.
            return t.Replace("\n", "<BR>");
        }

        #endregion

        public static void OpenUrl(string url)
        {
            OpenUrl(url, false);
        }

        /// <summary>
        /// If the system browser declines the URL (it is neither http nor www) or throws, a new
        /// internal panel opens it instead. Any other exception, including one from URL correction,
        /// is logged and not rethrown.
        /// </summary>
        public static void OpenUrl(string url, bool useInternalBrowser)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                url = Utils.CorrectUrl(url);
                if (!useInternalBrowser)
                {
                    bool isOpened = false;
                    try
                    {
                        isOpened = OpenInExternalBrowser(url);
                    }
                    catch { }
                    if (!isOpened)
                    {
                        OpenInInternalBrowser(url);
                    }
                }
                else
                {
                    OpenInInternalBrowser(url);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }


        /// <summary>
        /// Re-renders stored HTML content after populating; a panel showing a remote URL is left as
        /// it is.
        /// </summary>
        public override void populate()
        {
            base.populate();
            if (_content != null)
            {
                SetContentToBrowser();
            }
        }

        /// <summary>
        /// For ShowAsIs content, navigates again to the variant for the current theme before
        /// applying colors. With no content, it returns before ApplyColors, so remote pages are not
        /// recolored here.
        /// </summary>
        public async override void ThemeChanged()
        {
            base.ThemeChanged();
            if(webBrowser == null)
            {
                return;
            }
            if (_content == null)
            {
                return;
            }
            if (_content.ShowAsIs)
            {
                await BrowserHost.NavigateToHtmlAsync(webBrowser, _content.Theme(_isDarkTheme));


            }
            await ApplyColors();



        }
        /// <summary>
        /// Converts the theme's browser panel colors to HTML color strings and pushes background
        /// and then text color into the page.
        /// </summary>
        private async Task ApplyColors()
        {
            await BrowserHost.SetBackgroundColorAsync(webBrowser, System.Drawing.ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.BrowserPanelBackgroundColor));
            await BrowserHost.SetTextColorAsync(webBrowser, System.Drawing.ColorTranslator.ToHtml(AppContext2.Instance.ThemeColors.Colors.BrowserPanelForeColor));
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList h = base.Properties;
                string ext = ExternalLink?.Serialize();
                if (string.IsNullOrEmpty(ext))
                {

                    string url = webBrowser.Source?.OriginalString;
                    if (url != null && ((url.IndexOf("http://") > -1 && url.IndexOf("http://") < 6) ||
                        (url.IndexOf("https://") > -1 && url.IndexOf("https://") < 6)))
                    {
                        h.Add(new PropertyItem("url", url, 3, "property.hidden"));
                    }
                    else
                    {
                        if (_content != null)
                        {
                            h.Add(new PropertyItem("contentDark", _content.ContentDark, 3, "property.hidden"));
                            h.Add(new PropertyItem("contentLight", _content.ContentLight, 3, "property.hidden"));
                            h.Add(new PropertyItem("showAsIs", _content.ShowAsIs, 4, "property.hidden"));
                            h.Add(new PropertyItem("contentId", (int)_content.ContentId, 0, "property.hidden"));
                        }
                    }
                }
                else
                {
                    h.Add(new PropertyItem("externalLink", ext, 3, "property.hidden"));
                }
                h.Add(new PropertyItem("customHeader", PanelName2, 3, "property.hidden"));
       
                return h;
            }
        }

        /// <summary>
        /// Mirrors Properties: a link string that ExternalLinkBase.Create cannot turn into a link
        /// falls back to FillContent. The header is restored only when present, and the base
        /// restore runs last.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            ExternalLinkBase extr = null;
            string extstr = (string)PropertyItem.GetValue(properties, "externalLink");
            if (!string.IsNullOrEmpty(extstr))
            {
                extr = ExternalLinkBase.Create(extstr);
            }
            if (extr == null)
            {
                FillContent(properties);
            }
            else
            {
                SetExternalLink(extr, true);
            }
            string chead = (string)PropertyItem.GetValue(properties, "customHeader", null);
            if (chead != null)
            {
                PanelName2 = chead;
            }
            base.callBack(properties);
        }

        /// <summary>
        /// A saved URL wins. Otherwise content is rebuilt only if at least one theme variant is
        /// non-blank; a missing contentId becomes int.MinValue and a missing showAsIs becomes
        /// false. Loading with isLoadDocument false leaves rendering to populate.
        /// </summary>
        private void FillContent(ArrayList properties)
        {
            string url = (string)PropertyItem.GetValue(properties, "url");
            if (!string.IsNullOrEmpty(url))
            {
                LoadUrl(url, false);
            }
            else
            {
                string darkContent = PropertyItem.GetValue(properties, "contentDark") as string;
                string lightContent = PropertyItem.GetValue(properties, "contentLight") as string;
                object showasis_ = PropertyItem.GetValue(properties, "showAsIs");
                object contentId_ = PropertyItem.GetValue(properties, "contentId");
                if (!string.IsNullOrWhiteSpace(darkContent) || !string.IsNullOrWhiteSpace(lightContent))
                {
                    PageContent content = new PageContent()
                    {
                        ContentId = contentId_ is int ? (int)contentId_ : int.MinValue,
                        ContentDark = darkContent,
                        ContentLight = lightContent,
                        ShowAsIs = showasis_ is bool showasis ? showasis : false
                    };
                    LoadContent(content, false);
                }
            }
        }

        /// <summary>
        /// Expects a JSON message carrying the page's width and height. A dimension below the panel
        /// minimum gives 800 or 600; otherwise padding is added, so a width of 500 with 4 pixels of
        /// padding per side gives 508.
        /// </summary>
        private void OnWebMessageReceived(Object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {

            WebMessageSize size = JsonConvert.DeserializeObject<WebMessageSize>(e.TryGetWebMessageAsString());
            this.Width = size.Width < this.MinimumSize.Width ? 800 : size.Width + PanelPadding.Left + PanelPadding.Right;
            this.Height = size.Height < this.MinimumSize.Height ? 600 : size.Height + PanelPadding.Top + PanelPadding.Bottom;
        }


        public override string ToString()
        {
            return "BROWSERPANEL";
        }

        /// <summary>
        /// Handlers are removed before the control is disposed. Removing a newly built delegate
        /// works because delegates for the same method and target compare equal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (webBrowser != null)
            {
                webBrowser.CoreWebView2InitializationCompleted -= BrowserEvents.OnInitializationCompleted;
                this.webBrowser.NavigationCompleted -= new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>(this.webBrowser_DocumentCompleted);
                this.webBrowser.WebMessageReceived -= OnWebMessageReceived;
                webBrowser.Dispose();

                
            }
            _openLink?.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Re-renders stored content after the panel is detached or reattached; with no content
        /// this does nothing.
        /// </summary>
        protected override void OnDetachedChanged()
        {
            base.OnDetachedChanged();
            SetContentToBrowser();
        }

        /// <summary>
        /// If the link cannot build a request body, the panel closes instead of posting.
        /// </summary>
        private async Task PostLink(LinkTokenLangPostExternalLink postLink)
        {
            _openLink.BeginContext();
            var postBody = await postLink.BuildPostBodyAsync();
            if (postBody == null)
            {
                Close();
                return;
            }
            await PostBody(postLink.Url, postBody);
            _openLink.EndContext();
        }

        /// <summary>
        /// Does nothing for an empty URL or a null body. Otherwise it makes sure CoreWebView2
        /// exists, serializes the body to UTF-8 JSON and navigates with a POST request that carries
        /// a JSON content type header.
        /// </summary>
        private async Task PostBody(string url, object body)
        {
            if (string.IsNullOrEmpty(url) || body == null)
            {
                return;
            }
            if (webBrowser.CoreWebView2 == null)
            {
                await webBrowser.EnsureCoreWebView2Async();
            }
            

            // Serialize the body object to a JSON string
            string json = JsonConvert.SerializeObject(body);

            // Create a memory stream to hold the JSON data
            MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json));
            memoryStream.Position = 0;

            // Create a web resource request with the JSON data as the body
            CoreWebView2WebResourceRequest request = webBrowser.CoreWebView2.Environment.CreateWebResourceRequest(
                url,
                "POST",
                memoryStream,
                "Content-Type: application/json");


            webBrowser.CoreWebView2.NavigateWithWebResourceRequest(request);
        }

        public void LoadUrl(string url, bool isLoadDocument)
        {
            if (url == null) { return; }

            // Clearing the content first means populate and ThemeChanged leave a remote page
            // alone; the last branch sets it again through LoadContent.
            _content = null;
                      
            if ((url.IndexOf("http://") > -1 && url.IndexOf("http://") < 6) ||
                (url.IndexOf("https://") > -1 && url.IndexOf("https://") < 6))
            {
                BrowserHost.Navigate(webBrowser, new Uri(url));
            }
            else if (url.IndexOf("www.") > -1 && url.IndexOf("www.") < 6)
            {
                BrowserHost.Navigate(webBrowser, new Uri("http://" + url));
            }
            else
            {
                LoadContent(new PageContent() { ContentDark = NormalizeEols(url), ShowAsIs = false }, isLoadDocument);
            }
            if (Utils.IsAnalyticsEnabled) Utils.Log("Browser panel", url, EventKind.BROWSER);
        }

        /// <summary>
        /// ShowAsIs content shrinks the panel to its minimum size. With isLoadDocument false, the
        /// content is only stored until a later render.
        /// </summary>
        public void LoadContent(PageContent content, bool isLoadDocument)
        {
            _content = content;
            if (content.ShowAsIs)
            {
                this.Size = MinimumSize;
            }
            if (isLoadDocument)
            {
                SetContentToBrowser();
            }
        }

        public void SetContent(PageContent content)
        {
            _content = content;
            SetContentToBrowser();
        }

        private static bool OpenInExternalBrowser(string url)
        {
            if ((!url.ToLower().StartsWith("http")) && (!url.ToLower().Contains("www.")))
            {
                return false;
            }
            Process.Start(new ProcessStartInfo(url));
            if (Utils.IsAnalyticsEnabled)
                Utils.Log("External Browser", url, EventKind.BROWSER);
            return true;
        }

        /// <summary>
        /// Opens a new, unlocked panel placed on its owner and loads with isLoadDocument true, so
        /// text content renders at once. Without a PanelManager no panel opens, but the open is
        /// still logged.
        /// </summary>
        private static void OpenInInternalBrowser(string url)
        {
            if (PanelManager.Instance != null)
            {
                BrowserPanel p = PanelManager.Instance.CreateBrowserPanel(true, true);
                p.Locked = false;
                p.PositionOnOwner();
                p.LoadUrl(url, true);
            }
            if (Utils.IsAnalyticsEnabled)
                Utils.Log("External Browser", url, EventKind.BROWSER);
        }

        /// <summary>
        /// Navigates to the content variant for the current theme; with no content there is nothing
        /// to render.
        /// </summary>
        private void SetContentToBrowser()
        {
            if (_content == null)
            {
                return;
            }
            BrowserHost.NavigateToHtmlAsync(webBrowser, _content.Theme(_isDarkTheme));


        }

        /// <summary>
        /// A POST-type link is posted only if it is a LinkTokenLangPostExternalLink and is
        /// otherwise ignored; any other link type is loaded by its URL.
        /// </summary>
        public void SetExternalLink(ExternalLinkBase externalLink, bool isLoadDocument)
        {

            ExternalLink = externalLink;
            UpdateHeader(externalLink);
            if (externalLink.LinkType == ExternalLinkType.POST)
            {
                LinkTokenLangPostExternalLink ln = externalLink as LinkTokenLangPostExternalLink;
                if (ln == null) return;
                PostLink(ln);
            }
            else
                LoadUrl(externalLink.Url, isLoadDocument);
        }

        /// <summary>
        /// Translate returning the key unchanged means there is no entry for this title, so the
        /// header falls back to the generic panel title.
        /// </summary>
        public void UpdateHeader(ExternalLinkBase externalLink)
        {
            string resName = "ExternalLinkResources.ToolName." + externalLink.Title;
            string localized = global::Charting.Localization2.Translate(resName);
            PanelName2 = localized != resName ? localized : PanelHeader;
        }

        /// <summary>
        /// Returns the current generated page, or null while a remote URL is shown.
        /// </summary>
        public PageContent GetContent()
        {
            return _content;
        }
    }
}
