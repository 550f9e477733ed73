using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using WeifenLuo.WinFormsUI.Docking;
using DockingState = WeifenLuo.WinFormsUI.Docking.DockState;

namespace Screens
{
    /// <summary>
    /// The main window's small helper types: the window a toolbar button is dragged out as, the
    /// context of a deal message and of a main-menu group that plug-in items join, and the delegate
    /// that reports an exception on the UI thread.
    /// </summary>
    public partial class MainForm
    {
        private delegate void ExceptionReporter(Exception ex);

        /// <summary>
        /// A toolbar button dragged onto a workspace: a small window at the mouse, docked by the user
        /// where the command's panel should open. When it docks, the place is recorded, the window
        /// closes and the command runs (EndDragging).
        /// </summary>
        public partial class FloatingWindow
        {
            private static FloatingWindow mSelf;
            private Docking2.DockingPlacementInfo mDockInfo;
            private RibbonCommand mDockChild;

            /// <summary>
            /// The command whose button is dragged.
            /// </summary>
            public RibbonCommand Command
            {
                get { return mDockChild; }
                set { mDockChild = value; }
            }

            /// <summary>
            /// The window while it is open, else null.
            /// </summary>
            internal static FloatingWindow Current
            {
                get { return mSelf != null && !mSelf.IsDisposed ? mSelf : null; }
            }

            /// <summary>
            /// Shows the window floating over a workspace's dock panel, at the given screen bounds.
            /// </summary>
            public void ShowAt(Control host, Rectangle bounds)
            {
                DockPanel dockPanel = host as DockPanel;
                if (dockPanel == null)
                {
                    return;
                }
                mDockInfo = new Docking2.DockingPlacementInfo();
                Show(dockPanel, bounds);
            }

            /// <summary>
            /// After a display change the floating window is moved back onto a screen.
            /// </summary>
            public void UpdatePosition()
            {
                Form floatWindow = FloatPane?.FloatWindow;
                if (floatWindow != null && floatWindow.Visible)
                {
                    floatWindow.Location = AdvancedComboBox.CorrectPopupLocation(null, floatWindow.Bounds);
                }
            }

            /// <summary>
            /// Docked by the user: a side (or a tab of a pane that holds other panels) is the place of
            /// the command's panel.
            /// </summary>
            protected override void OnDockStateChanged(EventArgs e)
            {
                base.OnDockStateChanged(e);
                if (mDockChild == null || DockPanel == null || DockState == DockingState.Float || DockState == DockingState.Unknown || DockState == DockingState.Hidden)
                {
                    return;
                }
                mDockInfo.dis = SideOf(DockState);
                mDockInfo.diw = PortionOf(DockPanel, mDockInfo.dis);
                if (Pane != null && Pane.Contents.Count > 1)
                {
                    mDockInfo.dis = DockStyle.Fill;
                    mDockInfo.dit = Pane;
                }
                BeginInvoke(new Action(() =>
                {
                    Close();
                    EndDragging();
                }));
            }

            private static DockStyle SideOf(DockingState state)
            {
                switch (state)
                {
                    case DockingState.DockLeft:
                    case DockingState.DockLeftAutoHide:
                        return DockStyle.Left;
                    case DockingState.DockRight:
                    case DockingState.DockRightAutoHide:
                        return DockStyle.Right;
                    case DockingState.DockTop:
                    case DockingState.DockTopAutoHide:
                        return DockStyle.Top;
                    case DockingState.DockBottom:
                    case DockingState.DockBottomAutoHide:
                        return DockStyle.Bottom;
                    default:
                        return DockStyle.Fill;
                }
            }

            private static double PortionOf(DockPanel dockPanel, DockStyle side)
            {
                switch (side)
                {
                    case DockStyle.Left:
                        return dockPanel.DockLeftPortion;
                    case DockStyle.Right:
                        return dockPanel.DockRightPortion;
                    case DockStyle.Top:
                        return dockPanel.DockTopPortion;
                    case DockStyle.Bottom:
                        return dockPanel.DockBottomPortion;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// A deal message shown as a notice; code 10 also opens its ticket.
        /// </summary>
        private class DealMessageContext
        {
            public MainForm form;
            public ReportMessageTooltip dealTicket;

            public void OpenDealTicket()
            {
                App.Panels.AccessControl.Instance?.ShowEventDialog(dealTicket.ReportMessage, Charting.AppContext.Instance.GetSettings(), global::Charting.UserSession.Current.DCache);
            }
        }

        /// <summary>
        /// A main-menu group (Terminal, Tools, Account ...) that the plug-ins placed under it join.
        /// </summary>
        private class ExternalMenuContext
        {
            public MenuGroup group;

            public bool IsMatchingMenuItem(com.TalnoNor.Trading.commons.external.IExternalComponentInMainMenu component)
            {
                return component.MainMenuItem.ToString() == group.Id;
            }
        }
    }
}
