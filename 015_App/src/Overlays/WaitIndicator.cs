using System;
using System.Windows.Forms;

namespace Overlays
{
    /// <summary>
    /// The loading layer under the name the assets panel gives it: Show puts it over the table
    /// with the text the provider gives, Hide takes it away, ApplyTheme takes the host's colours
    /// again after a theme change.
    /// </summary>
    public class WaitIndicator : LoadingOverlay
    {
        public WaitIndicator(Control host) : base(host)
        {
        }
    }
}
