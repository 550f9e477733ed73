/*
 * A ToolStrip renderer that paints drop-down buttons with theme-supplied "more actions" icons and
 * background brushes, and gives drop-down menu items themed backgrounds. It also hides the arrow
 * on drop-down buttons and draws item images after their text. The icons and toolbar brushes live
 * in static fields, loaded once by the static constructor and reloaded on every theme change. One
 * shared renderer is handed out through Instance.
 */
using System.Drawing;
using System.Windows.Forms;
using Core2;
using Resources;

namespace OrderEntry2
{
    public class MoreActionsToolStripRenderer : ToolStripRendererBase
    {
        /// <summary>
        /// Shared by all renderers. SetThemeParams fills these at type initialization and again on
        /// each theme change.
        /// </summary>
        private static Image moreActionsIcon;
        private static Image moreActionsHoverIcon;
        private static Brush toolbarBackgroundBrush;
        private static Brush toolbarHoverBrush;
        private static MoreActionsToolStripRenderer instance;
        private static object services;


        /// <summary>
        /// Creates the shared renderer on first access and returns the same object afterwards.
        /// </summary>
        public static MoreActionsToolStripRenderer Instance
        {
            get
            {
                if (instance == null)
                {
                    services = ToolStripRendererBase.Current2();
                    instance = new MoreActionsToolStripRenderer();
                }

                return instance;
            }
        }

        static MoreActionsToolStripRenderer()
        {
            // Registers SetThemeParams for theme changes, then calls it once so the fields are
            // filled before any painting.
            AppContext2.Current2().AddThemeChangedHandler(new ThemeChangedHandler(SetThemeParams), false);
            SetThemeParams();
        }

        static void SetThemeParams()
        {
            moreActionsIcon = AppContext2.Current2().ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_regular.png", false);
            moreActionsHoverIcon = AppContext2.Current2().ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_hover.png", false);
            toolbarBackgroundBrush = BrushFactory.ToColor(AppContext2.Current2().ThemeColors.Colors.Button_Toolbar_BackgroundDefaultColor);
            toolbarHoverBrush = BrushFactory.ToColor(AppContext2.Current2().ThemeColors.Colors.Button_Toolbar_BackgroundHoverColor);
        }



        /// <summary>
        /// Renders the background of a <see cref="ToolStripDropDownButton"/>.
        /// </summary>
        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripDropDownButton ddb = e.Item as ToolStripDropDownButton;

            if (ddb == null)
                return;

            Brush brush = null;
            Image image;
            // Pressed or hovered (Selected) buttons get the hover brush and icon. The whole item
            // rectangle is filled first, then the icon is drawn at its top-left.
            if (ddb.Pressed || ddb.Selected)
            {
                brush = toolbarHoverBrush;
                image = moreActionsHoverIcon;
            }
            else
            {
                brush = toolbarBackgroundBrush;
                image = moreActionsIcon;
            }
            e.Graphics.FillRectangle(brush, 0, 0, e.Item.Width, e.Item.Height);
            e.Graphics.DrawImageUnscaled(image, 0, 0, e.Item.Width, e.Item.Height);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {

            // Only items on a drop-down are painted, and base is not called, so other items get no
            // background here. The brushes are fetched from the theme on every paint.
            if (e.Item.IsOnDropDown)
            {
                if (e.Item.Selected && e.Item.Enabled == true)
                {
                    e.Graphics.FillRectangle(AppContext2.Current2().ThemeColors.Brushes.TradeGrid_Selected(),
                     new Rectangle(0, 0, e.Item.Width, e.Item.Height));
                }
                else
                {
                    e.Graphics.FillRectangle(AppContext2.Current2().ThemeColors.Brushes.TradeGrid_Even(),
                        new Rectangle(0, 0, e.Item.Width, e.Item.Height));
                }
            }
        }


        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // The arrow is suppressed for drop-down buttons because their icon is painted with the
            // background; other items keep the default arrow.
            if (!(e.Item is ToolStripDropDownButton))
                base.OnRenderArrow(e);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            base.OnRenderItemText(e);

            // The base renderer draws the text first. Checked menu items then skip the image.
            // Enabled items with an image get it drawn at its native size at the fixed offset (12,
            // 3) from the item's top-left.
            if (e.Item is ToolStripMenuItem && ((ToolStripMenuItem)e.Item).Checked)
            {
                return;
            }

            if (e.Item.Image != null && e.Item.Enabled == true)
            {
                e.Graphics.DrawImage(e.Item.Image,
                                                          12,
                                                          3,
                                                          e.Item.Image.Width,
                                                         e.Item.Image.Height);
            }



        }



    }
}
