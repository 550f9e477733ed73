using System.Collections.Generic;

namespace com.TalnoNor.Trading.controls.element
{
    partial class DealTicketsPanelForStatusBar
    {
        /// <summary>The notices the status bar queues for the panel (its dealTooltips / tradingIdeaTooltips).</summary>
        protected Queue<Resources.ITooltip> _tooltipersQueue;

        /// <summary>The notice the panel shows now (taken from the queue), or null.</summary>
        protected Resources.ITooltip _currenlyDisplayedTooltiper;
    }
}
