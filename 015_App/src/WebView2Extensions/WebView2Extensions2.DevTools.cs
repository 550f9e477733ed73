using System;
namespace WebView2Extensions
{
    using System.Threading.Tasks;

    using Microsoft.Web.WebView2.WinForms;
    using WebView2.DevTools.Dom;

    /// <summary>
    /// The piece of the web view's helpers that reads the page through the DevTools protocol
    /// (WebView2.DevTools.Dom); the plain helpers stand in WebView2Extensions2.cs.
    /// </summary>
    internal static partial class WebView2Extensions2
    {
        internal static async Task<HtmlElement[]> GetElementsByTagAsync(this WebView2 webView, String tag)
        {
            // CoreWebView2 must exist before a DevTools context can attach to it; this starts the
            // runtime on first use.
            await webView.EnsureCoreWebView2Async(null);
            // The context is disposed when the method returns, so the returned elements are read
            // while it is still open.
            await using WebView2DevToolsContext devToolsContext =  await CoreWebView2Extensions.CreateDevToolsContextAsync(webView.CoreWebView2);
            var tags = await devToolsContext.QuerySelectorAllAsync<HtmlElement>(tag);
            return tags;
        }
    }
}
