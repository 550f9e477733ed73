using System;
namespace WebView2Extensions
{
    using System.Threading.Tasks;

    using Microsoft.Web.WebView2.WinForms;

    /// <summary>
    /// The helpers under the names the browser panel calls them by.
    /// </summary>
    internal static partial class WebView2Extensions2
    {
        /// <summary>NavigateToHtmlAsync: shows the given HTML once the runtime has started.</summary>
        internal static Task NavigateToString(WebView2 webView, String htmlContent)
        {
            return NavigateToHtmlAsync(webView, htmlContent);
        }

        /// <summary>SetBackgroundColorAsync: the page body's background colour (an HTML colour).</summary>
        internal static Task SetBackgroundColor(WebView2 webView, String color)
        {
            return SetBackgroundColorAsync(webView, color);
        }

        /// <summary>SetTextColorAsync: the page body's text colour (an HTML colour).</summary>
        internal static Task SetForeColor(WebView2 webView, String color)
        {
            return SetTextColorAsync(webView, color);
        }
    }
}
