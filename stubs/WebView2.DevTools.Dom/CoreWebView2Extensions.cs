// Stand-in for the outside library WebView2.DevTools.Dom (DOM access to a page shown in WebView2),
// which no package here serves: the entry point the terminal calls.
using System;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace WebView2.DevTools.Dom
{
    public static class CoreWebView2Extensions
    {
        /// <summary>A context over the page of the given runtime (which must have started).</summary>
        public static Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this CoreWebView2 coreWebView2)
        {
            if (coreWebView2 == null)
                throw new ArgumentNullException(nameof(coreWebView2));
            return Task.FromResult(new WebView2DevToolsContext(coreWebView2));
        }
    }
}
