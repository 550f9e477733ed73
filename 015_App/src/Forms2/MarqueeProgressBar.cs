using System.Windows.Forms;

namespace Forms2
{
    /// <summary>
    /// A progress bar that shows work going on without a measure of it (a marquee), e.g. while the password is recovered.
    /// </summary>
    public class MarqueeProgressBar : ProgressBar
    {
        public MarqueeProgressBar()
        {
            Style = ProgressBarStyle.Marquee;
            MarqueeAnimationSpeed = 30;
        }

        /// <summary>The border the form asks for; the bar keeps the system progress bar's own frame.</summary>
        public BorderStyle BorderStyle { get; set; }
    }
}
