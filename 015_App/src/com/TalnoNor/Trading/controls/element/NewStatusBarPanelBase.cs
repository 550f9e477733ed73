using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using OrderEntry2;

namespace com.TalnoNor.Trading.controls.element
{
    /// <summary>
    /// A panel of the main window's status bar (OrderEntry2.StatusBarControl lays them out from the
    /// right): the bar gives it its width, asks whether it can be drawn, draws it at the left
    /// border it reaches, asks for its cursor and hands it the clicks. The panels fill in what
    /// they show through the overridable members (two families of names: DrawPanel/OnPanelClick/
    /// LoadTooltip/PanelState and DrawContent/OnMouseClick/RefreshLocalization/SavedState).
    /// </summary>
    public abstract class NewStatusBarPanelBase
    {
        /// <summary>The status bar the panel lies in.</summary>
        protected readonly StatusBarControl _parent;

        protected int _width;

        protected Rectangle _panelRect;

        protected string _toolTip;

        protected NewStatusBarPanelBase(StatusBarControl parent)
        {
            _parent = parent;
            Visible = true;
        }

        /// <summary>The panel's width on the bar (the bar reads PanelWidth; panels set ItemWidth or _width).</summary>
        public int ItemWidth
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>Where the bar drew the panel last.</summary>
        public Rectangle Bounds
        {
            get { return _panelRect; }
            set { _panelRect = value; }
        }

        /// <summary>The panel's tooltip text.</summary>
        public string ToolTipText
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }

        /// <summary>The user shows the panel (the bar's context menu switches it).</summary>
        public bool Visible { get; set; }

        public bool IsVisible
        {
            get { return Visible || AlwaysVisible; }
            set { Visible = value; }
        }

        /// <summary>Shown whatever the user chose.</summary>
        public virtual bool AlwaysVisible
        {
            get { return false; }
        }

        /// <summary>The panel has something to show now.</summary>
        public virtual bool HasContent
        {
            get { return true; }
        }

        public bool CanDraw
        {
            get { return HasContent || AlwaysVisible; }
        }

        /// <summary>A right click on the panel is its own, not the bar's context menu.</summary>
        public virtual bool BlocksContextMenu
        {
            get { return false; }
        }

        public virtual bool IsLocked
        {
            get { return false; }
        }

        /// <summary>The panel's settings saved with the workspace.</summary>
        public virtual XmlElement PanelState
        {
            get { return null; }
            set { }
        }

        public virtual XmlElement SavedState
        {
            get { return PanelState; }
            set { PanelState = value; }
        }

        public virtual bool DrawPanel(Graphics gr, int leftBorder, bool shouldUpdateLocations)
        {
            bool icon = DrawIcon(gr, leftBorder, shouldUpdateLocations);
            return DrawContent(gr, leftBorder, shouldUpdateLocations) || icon;
        }

        public virtual bool DrawContent(Graphics gr, int leftBorder, bool shouldUpdateLocations)
        {
            return false;
        }

        public virtual bool DrawIcon(Graphics gr, int leftBorder, bool shouldUpdateLocations)
        {
            return false;
        }

        /// <summary>The texts are taken again (after a language change).</summary>
        public void RefreshText()
        {
            LoadTooltip();
            RefreshLocalization();
            RefreshTooltip();
        }

        public virtual void LoadTooltip()
        {
        }

        public virtual void RefreshLocalization()
        {
        }

        public virtual void RefreshTooltip()
        {
        }

        public virtual Cursor GetCursor()
        {
            return Cursors.Default;
        }

        /// <summary>A right click: the panels have no action of their own for it (the bar shows its menu).</summary>
        public virtual void OnRightClick(MouseEventArgs e)
        {
        }

        /// <summary>A left click on the panel (its click action: OnMouseClick, or OnMouseUp for the chat panel).</summary>
        public virtual void OnPanelClick(MouseEventArgs e)
        {
            OnMouseClick(e);
            OnMouseUp(e);
        }

        public virtual void OnMouseClick(MouseEventArgs e)
        {
        }

        public virtual void OnMouseEnter(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        /// <summary>The bar's timer tick (the scrolling messages move on it).</summary>
        public virtual void OnTick()
        {
        }

        /// <summary>Back to the panel's first state (the bar's reset of its panels).</summary>
        public virtual void Default()
        {
        }

        public virtual void HideIcon()
        {
        }

        public virtual void LoadSettings()
        {
        }

        /// <summary>The last connection was closed.</summary>
        public virtual void AfterLastClientDetached()
        {
        }

        /// <summary>The bar has just invalidated the panel's area (it is about to be drawn again).</summary>
        public virtual void OnInvalidated()
        {
        }

        /// <summary>The panel takes its shown value again (the bar's refresh of its panels' values).</summary>
        public virtual void RefreshValue()
        {
        }

        /// <summary>The bar the panel sits on (refreshed when the user switches the panel on or off).</summary>
        public StatusBarControl Owner
        {
            get { return _parent; }
        }
    }
}
