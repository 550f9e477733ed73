using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace OrderEntry2
{
    /// <summary>
    /// A link shown in the message box instead of its plain text: Title is the link target (an
    /// address), Text the link's text and AlternativeText the sentence shown in its place when set
    /// (the box shows AlternativeText, else Text). GetLinkEvent opens the target.
    /// </summary>
    public class MessageLink
    {
        public MessageLink(string title, string text, string alternativeText)
        {
            Title = title;
            Text = text;
            AlternativeText = alternativeText;
        }

        public string Title { get; }

        public string Text { get; }

        public string AlternativeText { get; }

        /// <summary>The click handler of the link label: opens Title with the system's browser.</summary>
        public LinkLabelLinkClickedEventHandler GetLinkEvent()
        {
            return (sender, e) =>
            {
                if (string.IsNullOrEmpty(Title))
                    return;
                try
                {
                    Process.Start(new ProcessStartInfo(Title) { UseShellExecute = true });
                }
                catch (Exception)
                {
                    // A target the system cannot open leaves the box as it is.
                }
            };
        }
    }
}
