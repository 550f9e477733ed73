using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Drawing;

namespace AdvancedControls
{
    public class TabItemPair
    {
        public com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem LeftTab;
        public com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem RightTab;

        // The handlers' names: the tab selected now (RightTab) and the one left (LeftTab).
        // The model cards' hashed name of the newly selected tab.
    }
}
namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// It is a wrapper class for displaying Advance Tabs.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class AdvancedTabItem : System.IDisposable
    {
        AdvancedTabStrip strip;
        public string Text;

        /// <summary>
        /// Rectangle occupied by the Tab
        /// </summary>
        public System.Drawing.Rectangle DisplayRectangle;
        public System.Drawing.Rectangle CloseButtonRectangle;
        public System.Drawing.Rectangle ActionButtonRectangle;
        public System.Drawing.Rectangle MoreActionsButtonRectangle;


        /// <summary>
        /// Store Tag information here that will be used by external controls.
        /// Useful for iterating/comparing tab items
        /// </summary>
        public object Tag;

        public bool Selected;

        /// <summary>
        /// This UserControl is displayed when user clicks the Tab. 
        /// </summary>
        public System.Windows.Forms.Control AttachedControl;


        /// <summary>
        /// Draws the 'X' button on the Tab
        /// </summary>
        public bool AllowClose = true;
        public bool Enabled { get; set; } = true;
        public bool AllowActionButton;
        public bool AllowMoreActionsButton;
        public System.Drawing.Image ActionImage;
        public System.Drawing.Image ActionImageHover;
        public System.Drawing.Image InactiveActionImage;
        public System.Drawing.Image InactiveActionImageHover;

        public AdvancedTabItemActiveButton ActiveButton;


        public System.Drawing.Image Image;
        public System.Drawing.Brush Brush;


        public string Tooltip;


        public bool Displayed;

        public bool visible = true;

        public AdvancedTabItem(string text)
        {
            this.Text = text;
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible && !value && Selected)
                {
                    if (strip != null)
                        strip.GoingToHideOrRemoveSelectedTab();
                }
                visible = value;

                if (strip != null)
                    strip.Refresh();
            }
        }

        public void InitTab(AdvancedTabStrip strip)
        {
            this.strip = strip;
        }

        public void Dispose()
        {
            strip = null;
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.Text))
                return this.Text;
            return base.ToString();
        }
    }
}
