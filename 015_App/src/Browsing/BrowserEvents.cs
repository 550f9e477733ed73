using System;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using com.TalnoNor.Trading.util;

namespace Browsing
{
	/// <summary>
	/// The WPF browser windows' WebView2 start-up: when the browser engine fails to start, the error is logged
	/// and the user is told (the localized "WebView2.InitializationError" text with the runtime's download page
	/// on its own line), in the window's caption, as the WinForms browsers do (WebView2ErrorHandler). A
	/// successful start shows nothing.
	/// </summary>
	public static class BrowserEvents
	{
		private const string RuntimeDownloadUrl = "https://developer.microsoft.com/en-us/microsoft-edge/webview2/";

		public static void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
		{
			if (e.IsSuccess)
			{
				return;
			}
			Utils.LogException(e.InitializationException, "WebView2 error");
			Window window = sender is DependencyObject element ? Window.GetWindow(element) : null;
			string text = Charting.Localization2.Translate("WebView2.InitializationError") + "\n" + RuntimeDownloadUrl;
			if (window != null)
			{
				MessageBox.Show(window, text, window.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else
			{
				MessageBox.Show(text, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
