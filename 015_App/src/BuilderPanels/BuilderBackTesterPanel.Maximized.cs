using System;

namespace BuilderPanels
{
    internal partial class BuilderBackTesterPanel
    {
        private bool isMaximized;

        /// <summary>
        /// The chart fills the panel that embeds it (the trading system list's full-screen view): the host hides its
        /// other areas while it is set and shows them again when it is cleared.
        /// </summary>
        public bool IsMaximized
        {
            get { return isMaximized; }
            set
            {
                if (isMaximized == value)
                    return;
                isMaximized = value;
                MaximizedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler MaximizedChanged;
    }
}
