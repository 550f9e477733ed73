/*
 * Reacts to a WebView2 control finishing its startup. On failure it logs the exception and shows
 * an error box over the control's form, with a translated message and a clickable link to the
 * WebView2 runtime download page.
 */
using System;
using System.Windows.Forms;
using App.Trading.Ui;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.language;
using com.TalnoNor.Trading.util;
using Link = OrderEntry2.MessageLink;

namespace WebView2Extensions
{
    using Microsoft.Web.WebView2.Core;

    public static class WebView2ErrorHandler
    {
        // Event handler for when WebView2 finishes initializing
        public static void OnInitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // A successful initialization needs no action, so the handler does nothing in that
            // case.
            if (!e.IsSuccess)
            {
                Utils.LogException(e.InitializationException, "WebView2 error");
                bool dontShowAgain = false;
                // The sender must be a control placed on a form, because the form supplies both
                // the dialog's owner and its title.
                Form parentForm = ((Control) sender).FindForm();
                String title = parentForm.Text;

                String runtimeDownloadUrl =
                        "https://developer.microsoft.com/en-us/microsoft-edge/webview2/";

                String TEXT = $"{Charting.Localization2.Translate("WebView2.InitializationError")}\n{runtimeDownloadUrl}";
                
                OrderEntry2.AdvancedMessageBox.ShowLink(new Link(runtimeDownloadUrl, runtimeDownloadUrl, $"{TEXT}"), title,
                    MessageBoxButtons.OK, ref dontShowAgain,
                    AdvancedMessageBoxIcon.Error, parentForm, false);
            }
        }
    }
}
