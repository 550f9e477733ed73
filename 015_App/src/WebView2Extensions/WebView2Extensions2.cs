/*
 * Adds extension helpers for a WinForms WebView2 control that load HTML, set a page address and
 * change the page's background and text colors by running script.
 */
using System;
namespace WebView2Extensions
{
    using System.Threading.Tasks;
    using System.Web;

    using Microsoft.Web.WebView2.WinForms;

    internal static partial class WebView2Extensions2
    {
        internal static async Task NavigateToHtmlAsync(this WebView2 webView, String htmlContent)
        {
            // NavigateToString needs the core WebView2 object, so initialization is awaited first.
            await webView.EnsureCoreWebView2Async(null);
            webView.NavigateToString(htmlContent);
        }
        
        internal static void Navigate(this WebView2 webView, Uri uri)
        {
            try
            {
                webView.Source = uri;
            }
            catch (Exception e)
            {
                
            }
        }

        
        internal static async Task SetBackgroundColorAsync(this WebView2 webView, String color)
        {
            // Encoding with quotes turns the color into a quoted script string literal, so red
            // becomes document.body.style.backgroundColor="red" and any quotes inside the value
            // are escaped.
            await webView.ExecuteScriptAsync("document.body.style.backgroundColor=" + HttpUtility.JavaScriptStringEncode(color, true));
        }

        internal static async Task SetTextColorAsync(this WebView2 webView, String color)
        {
            await webView.ExecuteScriptAsync("document.body.style.color=" + HttpUtility.JavaScriptStringEncode(color, true));
        }
    }
}
