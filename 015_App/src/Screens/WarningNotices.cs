using System;
using System.Collections.Generic;
using System.Linq;

namespace Screens
{
    /// <summary>
    /// The main window's warnings (MainForm.Warnings): a warning is a headline (e.g. that an order
    /// was refused) and its detail lines (why), shown as a warning notice of the main window's
    /// notice popup (Tooltiper), in the order they are raised.
    /// </summary>
    public class WarningNotices
    {
        public void ShowWarning(List<LocalizedMessage> warnMessages, List<LocalizedMessage> additionalMessages)
        {
            string header = Join(warnMessages, " ");
            string text = Join(additionalMessages, Environment.NewLine);
            if (header.Length == 0 && text.Length == 0)
            {
                return;
            }
            Tooltiper.Instance.Enqueue(new Resources.OrderTooltip(header, text, Resources.TooltipType.Warning));
        }

        private static string Join(List<LocalizedMessage> messages, string separator)
        {
            if (messages == null)
            {
                return string.Empty;
            }
            return string.Join(separator, messages.Where(m => m != null).Select(m => m.GetText()));
        }
    }
}
