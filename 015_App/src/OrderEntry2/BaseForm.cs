/*
 * A WinForms base form that snaps to nearby edges while the user drags it by its caption or
 * resizes it from a border. WndProc passes messages to whichever StickyHitHandler is active. A
 * non-client press on the caption or a border captures the mouse, gathers snap targets and
 * switches to the move or resize handler. Each mouse move recomputes the bounds and pulls them
 * onto the nearest target edge within stickDistance. Releasing the button or losing capture
 * restores the idle handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Panels;
using Controls2;
using RssManagement;
using Screens;
using DockPanel = TalnoNor.Workspaces.Workspace;

namespace OrderEntry2
{
    #region StickyWindow
    [ScreenName("StickyWindow")]
    public class BaseForm : Form, CellBase
    {
        /// <summary>
        /// Returning true means the message was consumed, and WndProc then skips base.WndProc. A
        /// handler may also set m.Result.
        /// </summary>
        private delegate bool StickyHitHandler(ref Message m);

        /// <summary>
        /// Snap range in pixels, shared by every instance because it is static. An edge within 20
        /// px of a target edge (|difference| &lt;= 20) is pulled onto it. The value stickDistance +
        /// 1 (21) serves as the "nothing found yet" starting value in the drag and resize searches.
        /// </summary>
        private static int stickDistance = 20;

        private bool stickyEnabled;
        /// <summary>
        /// False by default. While it is false, no handler runs and every message goes straight to
        /// base.WndProc; a subclass must set it to get snapping.
        /// </summary>
        protected bool customHandlingEnabled;
        private string guidValue;
        private bool isDragActive;
        /// <summary>
        /// moveSnap holds the X/Y shift for dragging. resizeSnap reuses a Rectangle as four
        /// independent edge offsets: X for left, Y for top, Width for right and Height for bottom.
        /// </summary>
        private Point moveSnap;
        /// <summary>
        /// Offset of the press point from the window's top-left corner. It is subtracted from the
        /// pointer on each move so the grip point stays under the cursor.
        /// </summary>
        private Point dragOrigin;
        private bool isDragPending;
        private ResizeDirection resizeDirection;
        private Rectangle resizeSnap;
        private Point cursorPosition;
        private Rectangle workingBounds;
        private Rectangle startBounds;
        private bool canResize;

        /// <summary>Escape closes the form (the main window turns this off).</summary>
        public bool CloseOnEscape { get; set; } = true;

        /// <summary>
        /// Escape is intercepted before normal key dispatch. Returning true marks the key as
        /// handled, so controls on the form do not also receive it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (CloseOnEscape && keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        private bool canDragByCaption;
        private bool includeScreens;
        private bool includeWindows;
        private bool includeMainWindow;
        /// <summary>
        /// Edges to snap to. _findStickyRects rebuilds this list at the start of each drag or
        /// resize, so windows that move during the gesture are not tracked.
        /// </summary>
        private List<Rectangle> stickTargets;
        /// <summary>
        /// Mouse-handling state machine: defaultHandler while idle, moveHandler during a caption
        /// drag and resizeHandler during a border resize. _endDrag switches back to defaultHandler.
        /// </summary>
        private StickyHitHandler activeHandler;
        private StickyHitHandler defaultHandler;
        private StickyHitHandler moveHandler;
        private StickyHitHandler resizeHandler;

        public string Guid
        {
            get { return guidValue; }
            private set { guidValue = value; }
        }

        /// <summary>
        /// Snapping is enabled and a Guid is assigned once. The private setter keeps it fixed
        /// afterwards.
        /// </summary>
        public BaseForm()
        {
            stickyEnabled = true;
            Guid = GuidFactory.NewGuid();
            InitializeData();
        }

        private void InitializeData()
        {
            canDragByCaption = true;
            canResize = true;
            includeScreens = true;
            includeWindows = true;
            includeMainWindow = true;
            stickTargets = new List<Rectangle>();
            defaultHandler = new StickyHitHandler(LpMessageFunction);
            moveHandler = new StickyHitHandler(LpcMessageFunction);
            resizeHandler = new StickyHitHandler(LpcaMessageFunction);
            activeHandler = defaultHandler;
        }

        /// <summary>
        /// On each WM_NCPAINT, on Vista or later with sticky enabled, it enables DWM non-client
        /// rendering, calls EnableDropShadow and extends the DWM frame one pixel into the left
        /// client edge. It then offers the message to activeHandler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)Win32Helper.WM.NCPAINT && Win32Helper.IsRunningOnVista && stickyEnabled)
            {
                int lValue = (int)Win32Helper.DWM_NCRENDERING_POLICY.DWMNCRP_ENABLED;
                Win32Helper.DwmSetWindowAttribute(Handle, (int)Win32Helper.DWMWINDOWATTRIBUTE.DWMWA_NCRENDERING_POLICY, ref lValue, sizeof(int));
                Win32Helper.EnableDropShadow(Handle);

                Win32Helper.DwmMargins margins = new Win32Helper.DwmMargins() { cxLeftWidth = 1, cxRightWidth = 0, cyTopHeight = 0, cyBottomHeight = 0 };
                Win32Helper.DwmExtendFrameIntoClientArea(Handle, ref margins);
            }

            // Short-circuit order matters: the handler is never invoked while
            // customHandlingEnabled is false, and base.WndProc runs unless the handler returns
            // true.
            if (!customHandlingEnabled || !activeHandler(ref m))
                base.WndProc(ref m);
        }

        // Lp = Left + press.
        private bool LpMessageFunction(ref Message m)
        {
            switch ((Win32Helper.WM)m.Msg)
            {
                // For non-client messages lParam holds screen coordinates, and the (short) casts
                // keep negative values on monitors left of or above the primary one. Subtracting
                // Left/Top makes dragOrigin relative to the window. wParam holds the hit-test
                // code.
                case Win32Helper.WM.NCLBUTTONDOWN:
                    Activate();
                    dragOrigin = new Point((int)(short)Win32Helper.LOWORD((int)m.LParam) - Left, (int)(short)Win32Helper.HIWORD((int)m.LParam) - Top);
                    if (OnNCHitTest((int)m.WParam))
                    {
                        // Returning true keeps the press away from base.WndProc, so Windows does
                        // not start its own move or size handling for it.
                        m.Result = (IntPtr)((isDragPending || isDragActive) ? 1 : 0);
                        return true;
                    }
                    else
                        return false;

                // A client-area press records the cursor in client coordinates. The method returns
                // false, so base.WndProc still gets the message.
                case Win32Helper.WM.LBUTTONDOWN:
                    cursorPosition.X = (int)(short)Win32Helper.LOWORD((int)m.LParam);
                    cursorPosition.Y = (int)(short)Win32Helper.HIWORD((int)m.LParam);
                    dragOrigin = cursorPosition;
                    break;

            }
            return false;
        }

        // Lpc = Capture + Left + press
        private bool LpcMessageFunction(ref Message m)
        {
            // If mouse capture has been lost, the gesture ends and the message passes through
            // normally.
            if (!this.Capture)
            {
                _endDrag();
                return false;
            }

            switch ((Win32Helper.WM)m.Msg)
            {
                // During capture, MOUSEMOVE lParam is relative to this form's client area;
                // OnCaptionDragging converts it to screen coordinates.
                case Win32Helper.WM.MOUSEMOVE:
                    cursorPosition.X = (int)(short)Win32Helper.LOWORD((int)m.LParam);
                    cursorPosition.Y = (int)(short)Win32Helper.HIWORD((int)m.LParam);
                    OnCaptionDragging(cursorPosition);
                    break;

                case Win32Helper.WM.LBUTTONUP:
                    OnCaptionDragDrop();
                    break;
            }
            return false;
        }

        // Lpca = Capture + Left + press, resizing
        private bool LpcaMessageFunction(ref Message m)
        {
            if (!this.Capture)
            {
                _endDrag();
                return false;
            }

            switch ((Win32Helper.WM)m.Msg)
            {
                case Win32Helper.WM.MOUSEMOVE:
                    cursorPosition.X = (int)(short)Win32Helper.LOWORD((int)m.LParam);
                    cursorPosition.Y = (int)(short)Win32Helper.HIWORD((int)m.LParam);
                    OnNCDragging(cursorPosition);
                    break;

                case Win32Helper.WM.LBUTTONUP:
                    OnNCDragDrop();
                    break;
            }
            return false;
        }

        /// <summary>
        /// The caption starts a move only if canDragByCaption is set. Each border or corner starts
        /// a resize with the matching ResizeDirection flags, and corners combine two flags. Any
        /// other area returns false, leaving the press to Windows.
        /// </summary>
        private bool OnNCHitTest(int iHitTest)
        {
            switch ((Win32Helper.HitTestArea)iHitTest)
            {
                case Win32Helper.HitTestArea.HTCAPTION:
                    if (canDragByCaption)
                    {
                        StartCaptionDrag();
                        return true;
                    }
                    return false;
                case Win32Helper.HitTestArea.HTTOPLEFT:
                    return StartResize(ResizeDirection.Left | ResizeDirection.Top);
                case Win32Helper.HitTestArea.HTTOP:
                    return StartResize(ResizeDirection.Top);
                case Win32Helper.HitTestArea.HTTOPRIGHT:
                    return StartResize(ResizeDirection.Right | ResizeDirection.Top);
                case Win32Helper.HitTestArea.HTRIGHT:
                    return StartResize(ResizeDirection.Right);
                case Win32Helper.HitTestArea.HTBOTTOMRIGHT:
                    return StartResize(ResizeDirection.Right | ResizeDirection.Bottom);
                case Win32Helper.HitTestArea.HTBOTTOM:
                    return StartResize(ResizeDirection.Bottom);
                case Win32Helper.HitTestArea.HTBOTTOMLEFT:
                    return StartResize(ResizeDirection.Left | ResizeDirection.Bottom);
                case Win32Helper.HitTestArea.HTLEFT:
                    return StartResize(ResizeDirection.Left);
                default:
                    return false;
            }
        }

        #region Plane Resizing

        /// <summary>
        /// Snapshots the bounds and the snap targets, then captures the mouse so moves outside the
        /// window still arrive. It then switches to resizeHandler. It returns false without
        /// changing anything when canResize is off.
        /// </summary>
        private bool StartResize(ResizeDirection resDir)
        {
            if (canResize)
            {
                resizeDirection = resDir;
                workingBounds = Bounds;
                startBounds = Bounds;
                _findStickyRects();
                if (!Capture)
                    Capture = true;
                activeHandler = resizeHandler;
                return true;
            }
            return false;
        }

        private void OnNCDragDrop()
        {
            _endDrag();
        }

        /// <summary>
        /// Rebuilds the bounds from the current Bounds and the pointer while keeping the opposite
        /// edge fixed. Example: Bounds X=100 and Width=300 (Right 400), a Left resize and the
        /// pointer at screen X=90. Width becomes 300+(100-90)=310 and X becomes 400-310=90.
        /// </summary>
        private void OnNCDragging(Point p)
        {
            Point pt = PointToScreen(p);

            workingBounds = Bounds;

            int iRectRight = workingBounds.Right;
            int iRectBottom = workingBounds.Bottom;

            if ((resizeDirection & ResizeDirection.Left) == ResizeDirection.Left)
            {
                workingBounds.Width += workingBounds.X - pt.X;
                workingBounds.X = iRectRight - workingBounds.Width;
            }
            if ((resizeDirection & ResizeDirection.Right) == ResizeDirection.Right)
            {
                workingBounds.Width = pt.X - workingBounds.Left;
            }

            if ((resizeDirection & ResizeDirection.Top) == ResizeDirection.Top)
            {
                workingBounds.Height += workingBounds.Y - pt.Y;
                workingBounds.Y = iRectBottom - workingBounds.Height;
            }

            if ((resizeDirection & ResizeDirection.Bottom) == ResizeDirection.Bottom)
            {
                workingBounds.Height = pt.Y - workingBounds.Top;
            }


            // Each offset starts at the sentinel stickDistance+1. MakeStickyAffectResize replaces
            // it whenever a target edge is at least as close, so after the loop it holds the
            // nearest match. An offset still at the sentinel means no target was in range, and it
            // becomes 0.
            resizeSnap.X = stickDistance + 1;
            resizeSnap.Y = stickDistance + 1;
            resizeSnap.Height = stickDistance + 1;
            resizeSnap.Width = stickDistance + 1;

            foreach (Rectangle rectTo in stickTargets)
                MakeStickyAffectResize(rectTo, true);

            if (resizeSnap.X == stickDistance + 1)
                resizeSnap.X = 0;
            if (resizeSnap.Width == stickDistance + 1)
                resizeSnap.Width = 0;
            if (resizeSnap.Y == stickDistance + 1)
                resizeSnap.Y = 0;
            if (resizeSnap.Height == stickDistance + 1)
                resizeSnap.Height = 0;

            // effect window resize


            if ((resizeDirection & ResizeDirection.Left) == ResizeDirection.Left)
            {
                // The snapped width is clamped to MaximumSize (0 means no limit), the system
                // maximum track size, MinimumSize and the system minimum track size. X is then
                // recomputed from the fixed right edge iRectRight, so clamping never moves that
                // edge.
                int iNewWidth = workingBounds.Width + resizeSnap.Width + resizeSnap.X;

                if (MaximumSize.Width != 0)
                    iNewWidth = Math.Min(iNewWidth, MaximumSize.Width);
                iNewWidth = Math.Min(iNewWidth, SystemInformation.MaxWindowTrackSize.Width);

                iNewWidth = Math.Max(iNewWidth, MinimumSize.Width);
                iNewWidth = Math.Max(iNewWidth, SystemInformation.MinWindowTrackSize.Width);

                workingBounds.X = iRectRight - iNewWidth;
                workingBounds.Width = iNewWidth;
            }
            else
                workingBounds.Width += resizeSnap.Width + resizeSnap.X;

            if ((resizeDirection & ResizeDirection.Top) == ResizeDirection.Top)
            {
                // Top resizing mirrors the left case. Example: the top at 205 near a target bottom
                // at 200 gives resizeSnap.Y=5, so the height grows by 5 and Y=iRectBottom minus
                // the new height puts the top at 200.
                int iNewHeight = workingBounds.Height + resizeSnap.Height + resizeSnap.Y;

                if (MaximumSize.Height != 0)
                    iNewHeight = Math.Min(iNewHeight, MaximumSize.Height);
                iNewHeight = Math.Min(iNewHeight, SystemInformation.MaxWindowTrackSize.Height);

                iNewHeight = Math.Max(iNewHeight, MinimumSize.Height);
                iNewHeight = Math.Max(iNewHeight, SystemInformation.MinWindowTrackSize.Height);

                workingBounds.Y = iRectBottom - iNewHeight;
                workingBounds.Height = iNewHeight;
            }
            else
                workingBounds.Height += resizeSnap.Height + resizeSnap.Y;

            // Setting Bounds and calling Refresh redraws the form on every mouse move.
            Bounds = workingBounds;
            Refresh();

            return;
        }

        /// <summary>
        /// Only edges moving in resizeDirection are tested, and only when the window overlaps the
        /// target within stickDistance on the other axis. Each moving edge first tries the target's
        /// opposite edge (contact, when bInsideStick), otherwise the same-side edge (alignment). It
        /// stores a signed offset that moves the edge onto the target when added. resizeSnap.Top
        /// and .Left are the same values as .Y and .X.
        /// </summary>
        private void MakeStickyAffectResize(Rectangle toRect, bool bInsideStick)
        {
            if (workingBounds.Right >= toRect.Left - stickDistance && workingBounds.Left <= toRect.Right + stickDistance)
            {
                if ((resizeDirection & ResizeDirection.Top) == ResizeDirection.Top)
                {
                    if (Math.Abs(workingBounds.Top - toRect.Bottom) <= Math.Abs(resizeSnap.Top) & bInsideStick)
                        resizeSnap.Y = workingBounds.Top - toRect.Bottom;
                    else if (Math.Abs(workingBounds.Top - toRect.Top) <= Math.Abs(resizeSnap.Top))
                        resizeSnap.Y = workingBounds.Top - toRect.Top;
                }

                if ((resizeDirection & ResizeDirection.Bottom) == ResizeDirection.Bottom)
                {
                    if (Math.Abs(workingBounds.Bottom - toRect.Top) <= Math.Abs(resizeSnap.Height) & bInsideStick)
                        resizeSnap.Height = toRect.Top - workingBounds.Bottom;
                    else if (Math.Abs(workingBounds.Bottom - toRect.Bottom) <= Math.Abs(resizeSnap.Height))
                        resizeSnap.Height = toRect.Bottom - workingBounds.Bottom;
                }
            }
            if (workingBounds.Bottom >= toRect.Top - stickDistance && workingBounds.Top <= toRect.Bottom + stickDistance)
            {
                if ((resizeDirection & ResizeDirection.Right) == ResizeDirection.Right)
                {
                    if (Math.Abs(workingBounds.Right - toRect.Left) <= Math.Abs(resizeSnap.Width) & bInsideStick)
                        resizeSnap.Width = toRect.Left - workingBounds.Right;
                    else if (Math.Abs(workingBounds.Right - toRect.Right) <= Math.Abs(resizeSnap.Width))
                        resizeSnap.Width = toRect.Right - workingBounds.Right;
                }
                if ((resizeDirection & ResizeDirection.Left) == ResizeDirection.Left)
                {
                    if (Math.Abs(workingBounds.Left - toRect.Right) <= Math.Abs(resizeSnap.Left) & bInsideStick)
                        resizeSnap.X = workingBounds.Left - toRect.Right;
                    else if (Math.Abs(workingBounds.Left - toRect.Left) <= Math.Abs(resizeSnap.Left))
                        resizeSnap.X = workingBounds.Left - toRect.Left;
                }
            }
        }

        #endregion

        #region Plane Dragging

        /// <summary>
        /// Same setup as StartResize, but it switches to moveHandler. It never refuses; the
        /// canDragByCaption check is done in OnNCHitTest.
        /// </summary>
        private void StartCaptionDrag()
        {
            workingBounds = Bounds;
            startBounds = Bounds;
            _findStickyRects();
            if (!Capture)
                Capture = true;
            activeHandler = moveHandler;
        }

        private void OnCaptionDragDrop()
        {
            _endDrag();
        }

        /// <summary>
        /// The pointer is converted to screen coordinates and clamped into the working area of the
        /// screen under it, so the grip point cannot leave the usable desktop. Subtracting
        /// dragOrigin gives the new top-left. Example: pointer (500,300) with dragOrigin (40,10)
        /// puts the window at (460,290) before snapping.
        /// </summary>
        private void OnCaptionDragging(Point p)
        {
            p = PointToScreen(p);
            Screen screen = Screen.FromPoint(p);

            if (!screen.WorkingArea.Contains(p))
            {
                p.X = CoordToRange(p.X, screen.WorkingArea.Left, screen.WorkingArea.Right);
                p.Y = CoordToRange(p.Y, screen.WorkingArea.Top, screen.WorkingArea.Bottom);
            }

            p.Offset(-dragOrigin.X, -dragOrigin.Y);
            workingBounds.Location = p;
            // Same sentinel search as resizing: the nearest candidate within range wins. Example:
            // window Left 108 and a target Left of 100 give |108-100|=8, so moveSnap.X=-8 and the
            // window lands at X=100.
            moveSnap.X = stickDistance + 1;
            moveSnap.Y = stickDistance + 1;

            foreach (Rectangle rectTo in stickTargets)
                MakeStickyAffectDrag(rectTo, true);

            if (moveSnap.X == stickDistance + 1)
                moveSnap.X = 0;
            if (moveSnap.Y == stickDistance + 1)
                moveSnap.Y = 0;

            workingBounds.Offset(moveSnap);
            Bounds = workingBounds;
        }

        /// <summary>
        /// Horizontal snapping is tried only when the window overlaps the target vertically within
        /// stickDistance, and vertical snapping only with horizontal overlap. With bInsideStick it
        /// first tries edge-to-edge contact, then always tries aligning same-side edges. Later
        /// checks win ties because each compares with &lt;= against the current best.
        /// </summary>
        private void MakeStickyAffectDrag(Rectangle toRect, bool bInsideStick)
        {
            if (workingBounds.Bottom >= toRect.Top - stickDistance && workingBounds.Top <= toRect.Bottom + stickDistance)
            {
                if (bInsideStick)
                {
                    if (Math.Abs(workingBounds.Left - toRect.Right) <= Math.Abs(moveSnap.X))
                        moveSnap.X = toRect.Right - workingBounds.Left;
                    if (Math.Abs(workingBounds.Left + workingBounds.Width - toRect.Left) <= Math.Abs(moveSnap.X))
                        moveSnap.X = toRect.Left - workingBounds.Width - workingBounds.Left;
                }

                if (Math.Abs(workingBounds.Left - toRect.Left) <= Math.Abs(moveSnap.X))
                    moveSnap.X = toRect.Left - workingBounds.Left;
                if (Math.Abs(workingBounds.Left + workingBounds.Width - toRect.Left - toRect.Width) <= Math.Abs(moveSnap.X))
                    moveSnap.X = toRect.Left + toRect.Width - workingBounds.Width - workingBounds.Left;
            }
            if (workingBounds.Right >= toRect.Left - stickDistance && workingBounds.Left <= toRect.Right + stickDistance)
            {
                if (bInsideStick)
                {
                    if (Math.Abs(workingBounds.Top - toRect.Bottom) <= Math.Abs(moveSnap.Y) & bInsideStick)
                        moveSnap.Y = toRect.Bottom - workingBounds.Top;
                    if (Math.Abs(workingBounds.Top + workingBounds.Height - toRect.Top) <= Math.Abs(moveSnap.Y) & bInsideStick)
                        moveSnap.Y = toRect.Top - workingBounds.Height - workingBounds.Top;
                }

                if (Math.Abs(workingBounds.Top - toRect.Top) <= Math.Abs(moveSnap.Y))
                    moveSnap.Y = toRect.Top - workingBounds.Top;
                if (Math.Abs(workingBounds.Top + workingBounds.Height - toRect.Top - toRect.Height) <= Math.Abs(moveSnap.Y))
                    moveSnap.Y = toRect.Top + toRect.Height - workingBounds.Height - workingBounds.Top;
            }
        }

        /// <summary>
        /// Clamps iP1 into [iM1, iM2], inclusive at both ends.
        /// </summary>
        private int CoordToRange(int iP1, int iM1, int iM2)
        {
            if (iP1 <= iM1)
                return iM1;
            if (iP1 >= iM2)
                return iM2;
            return iP1;
        }

        #endregion

        #region Assistant


        /// <summary>
        /// Returns to idle: releases capture, clears both drag flags and restores defaultHandler,
        /// so later messages go back to press detection.
        /// </summary>
        private void _endDrag()
        {
            Capture = false;
            isDragActive = false;
            isDragPending = false;
            activeHandler = defaultHandler;
        }

        /// <summary>
        /// Targets are the working area of each screen, the main window's bounds unless this form
        /// is a MainFormBase, and every detached panel in every workspace. It dereferences
        /// MainForm.Instance, so a main form must exist when includeMainWindow is set.
        /// </summary>
        private void _findStickyRects()
        {
            stickTargets.Clear();

            if (includeScreens)
            {
                foreach (Screen screen in Screen.AllScreens)
                    stickTargets.Add(screen.WorkingArea);
            }
            
            if (includeMainWindow && !(this is MainFormBase))
                stickTargets.Add(MainForm.Instance.Bounds);
          
            if (includeWindows)
            {
                foreach (DockPanel dockPanel in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
                {
                    foreach (ApplicationPanelBase panel in dockPanel.Panels)
                    {
                        // The (object) cast forces a reference comparison, which keeps this form
                        // from being used as its own target.
                        if ((object)panel != this && panel.IsDetached)
                            stickTargets.Add(panel.Bounds);
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
