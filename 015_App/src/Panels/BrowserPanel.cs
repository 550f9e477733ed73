using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.util;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Panels;

[ControlName("BrowserPanel")]
public partial class BrowserPanel : ApplicationPanel
{
    public ExternalLinkBase ExternalLink
    {
        get
        {
            return currentExternalLink;
        }
        private set
        {
            currentExternalLink = value;
        }
    }

    public override string PanelHeader => Localization.Localizer.GetString("panel.browser");

    public BrowserPanel(AppContext2.AppContext app, bool isSatelite)
        : base(app, isSatelite)
    {
        InitializeComponent();
        LinkingEnabled = false;
        SymbolEnabled = false;
        ColumnsEnabled = false;
        ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(Localization.Localizer.GetString("panel.browser.menu.refresh"));
        toolStripMenuItem.Click += OnRefreshClick;
        // Subscribed here and removed in Dispose; both sides must name the same handler or the
        // subscription outlives the panel.
        webView.CoreWebView2InitializationCompleted += bp.WebViewEvents.OnInitializationCompleted;
        ((ToolStrip)toolStrip).Items.Add(toolStripMenuItem);
        BuildPopupMenu(true);
        UpdatePanelName();
    }

    private void InitializeComponent()
    {
        new ComponentResourceManager(typeof(BrowserPanel));
        webView = new WebView2();
        SuspendLayout();
        webView.Name = "webBrowser1";
        webView.TabIndex = 1;
        webView.Dock = DockStyle.Fill;
        webView.MinimumSize = new Size(20, 20);
        webView.Size = new Size(488, 286);
        webView.NavigationCompleted += this.OnNavigationCompleted;
        ResizePanel(800, 600);
        CenterOnOwner();
        Controls.Add(webView);
        base.Name = "BrowserPanel";
        ResumeLayout(performLayout: false);
        ThemeChanged();
    }

    /// <summary>
    /// Re-applies theme colors after each load, so rendered HTML gets the current palette.
    /// </summary>
    private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs eventArgs)
    {
        ThemeChanged();
    }

    private void OnRefreshClick(object sender, EventArgs e)
    {
        // Does nothing until CoreWebView2 has finished initializing.
        webView.CoreWebView2?.Reload();
    }

    /// <summary>
    /// Strips a CDATA wrapper and turns newlines into &lt;BR&gt;. Example: "&lt;![CDATA[a\nb]]&gt;"
    /// loses its prefix, TrimEnd(']') leaves the trailing '&gt;' untouched, the EndsWith branch
    /// removes "]]&gt;", and the result is "a&lt;BR&gt;b". Null or empty input gives "".
    /// </summary>
    private static string PrepareHtml(string t)
    {
        if (string.IsNullOrEmpty(t))
        {
            return "";
        }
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
        return t.Replace("\n", "<BR>");
    }

    public static void OpenUrl(string url)
    {
        try
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            url = Utils.NormalizeUrl(url);
            try
            {
                if (url.ToLower().StartsWith("http") || url.ToLower().Contains("www."))
                {
                    string target = url.ToLower().StartsWith("http") ? url : "http://" + url;
                    if (Uri.TryCreate(target, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
                        if (Utils.LogEnabled)
                        {
                            Utils.Log("External Browser", url, Calendar.LogKind.Browser);
                        }
                        return;
                    }
                }
            }
            catch
            {
            }
            // Text that is not a web address, or that failed to launch, opens in an unlocked,
            // centered panel, where NavigateTo may render it as HTML. With no WindowManager
            // nothing opens, but the URL is still logged.
            if (PanelFactory.WindowManager != null)
            {
                BrowserPanel obj = PanelFactory.WindowManager.OpenBrowserPanel(true, true);
                obj.Locked = false;
                obj.CenterOnOwner();
                obj.NavigateTo(url);
            }
            if (Utils.LogEnabled)
            {
                Utils.Log("External Browser", url, Calendar.LogKind.Browser);
            }
        }
        catch (Exception ex)
        {
            Utils.Log(ex);
        }
    }

    public override async void ThemeChanged()
    {
        base.ThemeChanged();
        // Colors are applied only when the last navigation rendered a string; real web pages keep
        // their own styling.
        if (webView != null && !string.IsNullOrEmpty(htmlContent))
        {
            await bp.WebViewScripts.SetBackgroundColorAsync(webView, ColorTranslator.ToHtml(AppContext2.ThemeManager.Current2().ThemePalette.BrowserPanelBackgroundColor));
            await bp.WebViewScripts.SetForeColorAsync(webView, ColorTranslator.ToHtml(AppContext2.ThemeManager.Current2().ThemePalette.BrowserPanelForeColor));
        }
    }

    /// <summary>
    /// A serialized external link takes priority. Otherwise the hidden "url" property holds either
    /// the address (scheme within the first six characters) or the raw HTML, which callBack replays
    /// through NavigateTo.
    /// </summary>
    public override ArrayList Properties
    {
        get
        {
            ArrayList properties = base.Properties;
            string text = ExternalLink?.Serialize();
            if (string.IsNullOrEmpty(text))
            {
                string originalString = webView.Source?.OriginalString;
                if ((originalString?.IndexOf("http://") > -1 && originalString.IndexOf("http://") < 6) || (originalString?.IndexOf("https://") > -1 && originalString.IndexOf("https://") < 6))
                {
                    properties.Add(new DynProperty("url", originalString, 3, "property.hidden"));
                }
                else if (!string.IsNullOrEmpty(htmlContent))
                {
                    properties.Add(new DynProperty("url", htmlContent, 3, "property.hidden"));
                }
            }
            else
            {
                properties.Add(new DynProperty("externalLink", text, 3, "property.hidden"));
            }
            return properties;
        }
    }

    public override void callBack(ArrayList properties)
    {
        ExternalLinkBase externalLink = null;
        string text = (string)DynProperty.GetValue(properties, "externalLink");
        // If the stored text yields no link, restoration falls back to the "url" property.
        if (!string.IsNullOrEmpty(text))
        {
            externalLink = ExternalLinkBase.Create(text);
        }
        if (externalLink == null)
        {
            string text2 = (string)DynProperty.GetValue(properties, "url");
            if (!string.IsNullOrEmpty(text2))
            {
                NavigateTo(text2);
            }
        }
        else
        {
            SetExternalLink(externalLink);
        }
        base.callBack(properties);
    }

    public override string ToString()
    {
        return "BROWSERPANEL";
    }

    protected override void Dispose(bool disposing)
    {
        if (webView != null)
        {
            // Unhooks both handlers before disposing the control.
            webView.CoreWebView2InitializationCompleted -= bp.WebViewEvents.OnInitializationCompleted;
            webView.NavigationCompleted -= this.OnNavigationCompleted;
            webView.Dispose();
        }
        base.Dispose(disposing);
    }

    public void NavigateTo(string url)
    {
        if (url == null)
        {
            return;
        }
        // Cleared first, so only the string branch leaves HTML for ThemeChanged and Properties to
        // see.
        htmlContent = null;
        if (url.IndexOf("http://") > -1 && url.IndexOf("http://") < 6 || url.IndexOf("https://") > -1 && url.IndexOf("https://") < 6)
        {
            bp.WebViewScripts.Navigate(webView, new Uri(url));
        }
        else if (url.IndexOf("www.") > -1 && url.IndexOf("www.") < 6)
        {
            bp.WebViewScripts.Navigate(webView, new Uri("http://" + url));
        }
        else
        {
            htmlContent = PrepareHtml(url);
            bp.WebViewScripts.NavigateToString(webView, htmlContent);
        }
        if (Utils.LogEnabled)
        {
            Utils.Log("Browser panel", url, Calendar.LogKind.Browser);
        }
    }

    public void SetExternalLink(ExternalLinkBase externalLink)
    {
        // Set before navigating, so Properties serializes the link rather than its URL.
        ExternalLink = externalLink;
        string text = "ExternalLinkResources.ToolName." + externalLink.Name;
        string text2 = Localization.Localizer.GetString(text);
        // A missing translation returns the key unchanged, for example
        // "ExternalLinkResources.ToolName.X", so the generic panel header is used instead.
        PanelNameOverride = ((text2 != text) ? text2 : PanelHeader);
        NavigateTo(externalLink.Url);
    }
}
