using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AccountLookup
{
    /// <summary>
    /// One step of a navigation path (the heatmap's drill-down path: the root, then each level below
    /// it): a label that shows the step's item (Tag). Every step but the selected one is a link,
    /// drawn in the theme's link colour with the hand cursor; a click on a link hands the label to
    /// the path's owner, which selects that step and drops the steps after it.
    /// </summary>
    public class NavigationLabel : AdvancedLabel
    {
        private readonly Action<NavigationLabel> clicked;
        private bool isLink;

        public NavigationLabel(object item, Action<NavigationLabel> clicked)
        {
            this.Tag = item;
            this.clicked = clicked;
        }

        public bool IsLink
        {
            get { return isLink; }
            set
            {
                isLink = value;
                Cursor = value ? Cursors.Hand : Cursors.Default;
                CustomForeColor = value ? AppContext2.Instance.ThemeColors.Colors.LinkColor : Color.Empty;
                Invalidate();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (isLink && clicked != null)
            {
                clicked(this);
            }
        }
    }
}
