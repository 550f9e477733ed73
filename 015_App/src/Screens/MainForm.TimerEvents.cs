using System;

namespace Screens
{
    /// <summary>
    /// The main window's timer events under the names the panels subscribe with (GuiTimerTick1Elapsed
    /// ...): they are the base's GuiTick1, GuiTick6, BackgrTick and Backgr6Tick, which the GUI timer and
    /// the background timer raise. A handler is joined by its target and method, so removing an equal
    /// handler removes it.
    /// </summary>
    public partial class MainForm
    {
        public event System.Action GuiTimerTick1Elapsed
        {
            add { GuiTick1 += AsRefreshHandler(value); }
            remove { GuiTick1 -= AsRefreshHandler(value); }
        }

        public event System.Action GuiTimerTick6Elapsed
        {
            add { GuiTick6 += AsRefreshHandler(value); }
            remove { GuiTick6 -= AsRefreshHandler(value); }
        }

        public event System.Action BackgroundTimerElapsed
        {
            add { BackgrTick += AsRefreshHandler(value); }
            remove { BackgrTick -= AsRefreshHandler(value); }
        }

        public event System.Action BackgroundTimer6Elapsed
        {
            add { Backgr6Tick += AsRefreshHandler(value); }
            remove { Backgr6Tick -= AsRefreshHandler(value); }
        }

        private static RefreshHandler AsRefreshHandler(System.Action handler)
        {
            if (handler == null)
            {
                return null;
            }
            return (RefreshHandler)Delegate.CreateDelegate(typeof(RefreshHandler), handler.Target, handler.Method);
        }
    }
}
