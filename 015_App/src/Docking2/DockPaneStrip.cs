using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Panels;
using Core2;
using WeifenLuo.WinFormsUI.Docking;

namespace Docking2
{
    /// <summary>
    /// The tab strip of a dock pane (its TabStripControl): one tab a panel, side by side, each drawn as
    /// the panel's header (ApplicationPanelBase.MeasureHeaderWidth / DrawHeader) on the theme's docked
    /// tab brushes. A click on a tab brings its panel to the front of the pane; the active tab's header
    /// buttons take their clicks and hovers as on the panel's own header.
    /// </summary>
    public class DockPaneStrip : DockPaneStripBase
    {
        private const int HeaderHeight = 30;
        private Tab hoveredTab;

        public DockPaneStrip(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override int MeasureHeight()
        {
            return HeaderHeight;
        }

        protected override void EnsureTabVisible(IDockContent content)
        {
        }

        protected override void OnRefreshChanges()
        {
            Invalidate();
        }

        /// <summary>Places the tabs from the left edge, each as wide as its panel's header.</summary>
        private void LayoutTabs()
        {
            int x = 0;
            foreach (Tab tab in Tabs)
            {
                bool active = tab.Content == DockPane.ActiveContent;
                int width = tab.Content is ApplicationPanelBase panel
                    ? ApplicationPanelBase.MeasureHeaderWidth(panel, active, 0)
                    : TextRenderer.MeasureText(tab.Content.DockHandler.TabText ?? "", Font).Width + 16;
                tab.Rectangle = new Rectangle(x, 0, width, HeaderHeight);
                x += width;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var brushes = AppContext2.Instance.ThemeColors.Brushes;
            e.Graphics.FillRectangle(brushes.DockedTabBrush, ClientRectangle);
            LayoutTabs();
            foreach (Tab tab in Tabs)
            {
                Rectangle bounds = tab.Rectangle.Value;
                bool active = tab.Content == DockPane.ActiveContent;
                Brush back = active
                    ? (DockPane.IsActivated ? brushes.DockedActiveTabFocusedBrush : brushes.DockedActiveTabBrush)
                    : (tab == hoveredTab ? brushes.DockedTabHoveredBrush : brushes.DockedTabBrush);
                e.Graphics.FillRectangle(back, bounds);
                if (tab.Content is ApplicationPanelBase panel)
                {
                    ApplicationPanelBase.DrawHeader(e.Graphics, panel, bounds, active, tab == hoveredTab);
                }
                else
                {
                    TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, bounds, ForeColor);
                }
            }
        }

        protected override int HitTest(Point point)
        {
            LayoutTabs();
            for (int i = 0; i < Tabs.Count; i++)
            {
                if (Tabs[i].Rectangle.Value.Contains(point))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            return tab.Rectangle ?? Rectangle.Empty;
        }

        /// <summary>The outline a dragged tab shows: its pane.</summary>
        public override GraphicsPath GetOutline(int index)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(DockPane.RectangleToScreen(DockPane.ClientRectangle));
            return path;
        }

        /// <summary>
        /// A press on the active panel's header buttons runs the button; elsewhere it picks the tab, whose
        /// panel becomes the workspace's active panel, as a press in the panel makes it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && DockPane.ActiveContent is ApplicationPanelBase panel
                && ApplicationPanelBase.HandleHeaderMouseDown(panel, e.Location, this))
            {
                return;
            }
            base.OnMouseDown(e);
            if (DockPane.ActiveContent is ApplicationPanelBase picked && TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace != null)
                picked.DoActivate();
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = HitTest(e.Location);
            Tab tab = index < 0 ? null : Tabs[index];
            if (tab != hoveredTab)
            {
                ApplicationPanelBase.ClearHoverState(hoveredTab?.Content as ApplicationPanelBase, this);
                hoveredTab = tab;
                Invalidate();
            }
            if (tab?.Content is ApplicationPanelBase panel)
            {
                ApplicationPanelBase.UpdateHoverState(e.Location, panel, this, e.Button);
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            ApplicationPanelBase.ClearHoverState(hoveredTab?.Content as ApplicationPanelBase, this);
            hoveredTab = null;
            Invalidate();
        }
    }
}
