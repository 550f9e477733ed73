/*
 * Paints tool strips, menus and drop-downs with the active theme's pens, brushes, colours and
 * images instead of the professional renderer's defaults. The arrow, check and error images are
 * static, loaded by the static constructor and reloaded by LoadImages through the theme handler,
 * so every renderer shares them; brushes and pens are fetched from the active theme on each paint.
 * Items can supply their own images through a Tag implementing IButtonResources or
 * IThemeResources.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using APNGLib;
using AdvancedControls;
using Drawing;
using com.TalnoNor.Trading;

namespace App.Runtime
{
    public partial class ThemedMenuRenderer : ToolStripProfessionalRenderer
    {
        // Menu with Checkbox

        private bool compactMargin;
        /// <summary>
        /// Write-only; on the shared Instance it changes the image offset and margin fill for every
        /// strip painted by it.
        /// </summary>
        public bool CompactMargin { set { compactMargin = value; } }

        // arrows
        private static Image arrowImage;
        private static Image arrowHoverImage;
        /// <summary>
        /// LoadImages gives this field and arrowImage the same bitmap, so disabled and normal
        /// arrows look alike.
        /// </summary>
        private static Image arrowDisabledImage;

        // checkbox
        private static Image checkImage;
        private static Image checkHoverImage;

        // format

        private static StringFormat centerFormat;

        // Error

        private static Image errorImage;

        /// <summary>
        /// Used only to draw the Tag's primary image of a disabled item at half opacity.
        /// </summary>
        private readonly ImageAttributes disabledImageAttributes;

        // Singleton

        private static ThemedMenuRenderer instance;

        /// <summary>Возвращает экземпляр класса</summary>
        public static ThemedMenuRenderer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ThemedMenuRenderer();
                }
                return instance;
            }
        }

        protected ThemedMenuRenderer()
        {
            RoundedEdges = true;

            // A new ColorMatrix is the identity; Matrix33 scales alpha, so 0.5 turns a pixel of
            // alpha 255 into about 127 while colours stay unchanged.
            ColorMatrix colorMatrix = new ColorMatrix();
            colorMatrix.Matrix33 = 0.5f;

            disabledImageAttributes = new ImageAttributes();
            disabledImageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }

        /// <summary>
        /// Registers LoadImages so a later theme switch refreshes the static images; the direct
        /// call below fills them now, without waiting for a handler call.
        /// </summary>
        static ThemedMenuRenderer()
        {
            ThemeManager.Instance.AddThemeHandler(LoadImages);

            centerFormat = new StringFormat();
            centerFormat.LineAlignment = StringAlignment.Center;
            centerFormat.Alignment = StringAlignment.Center;

            LoadImages();
        }

        private static void LoadImages()
        {
            Bitmap bmp = ThemeManager.Instance.ActiveTheme.GetBitmap("components.tables.16x16_icon_toolstrip_arrow.png", false);
            arrowDisabledImage = bmp;
            arrowImage = bmp;
            arrowHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.tables.16x16_icon_toolstrip_arrow_hovered.png", false);

            checkImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.checkbox.popupmenu_checkbox_default.png", false);
            checkHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.checkbox.popupmenu_checkbox_hovered.png", false);

            errorImage = ThemeManager.Instance.ActiveTheme.GetBitmap("common_icons.12x12_icon_error_gray.png", false);
        }

        /// <summary>Перерисовка бордюра меню</summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Only drop-downs get a border; the base isn't called, so top-level strips get none.
            if (e.ToolStrip.IsDropDown)
            {
                // DrawRectangle with a one-pixel pen covers width + 1 pixels, so the bounds shrink
                // by one. Example: 200×100 bounds give an outer ring at 0,0,199,99 and an inner
                // ring at 1,1,197,97.
                var rect = e.AffectedBounds;
                rect.Width -= 1;
                rect.Height -= 1;
                e.Graphics.DrawRectangle(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuBorderPen, rect);
                rect.Inflate(-1, -1);
                e.Graphics.DrawRectangle(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuBackgroundPen, rect);
            }
        }

        //  Переопределение события - отрисовка item в контекстном меню
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Drop-down items are filled only when selected and enabled; otherwise the strip
            // background shows through.
            if (e.Item.IsOnDropDown)
            {
                if (e.Item.Selected && e.Item.Enabled)
                {
                    e.Graphics.FillRectangle(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuActiveItemBackBrush, new Rectangle(0, 0, e.Item.Width, e.Item.Height));
                }
            }
            else if (e.Item.Selected || e.Item.Pressed)
            {
                // Example: content height 20 and a 9-point font give hlt 5, so the highlight
                // starts at y 2, is 16 high and six pixels narrower than the content.
                var hlt = (e.Item.ContentRectangle.Height - (int)e.Item.Font.SizeInPoints) / 2;
                var rect = new Rectangle(1, hlt - 3, e.Item.ContentRectangle.Width - 6, e.Item.ContentRectangle.Height - hlt + 1);
                e.Graphics.FillRectangle(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuMainMenuActiveItemBackBrush, rect);

                // The label is drawn here because OnRenderItemText skips top-level text while
                // selected or pressed; change both together or the text vanishes or doubles.
                e.Graphics.DrawString(e.Item.Text, e.Item.Font, ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuMainMenuActiveItemForeBrush, e.Item.ContentRectangle, centerFormat);
                e.Graphics.DrawRectangle(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuMainMenuActiveItemForePen, rect);
            }
            // Runs for every item in any state, after the background, so the item's own image lies
            // on top.
            IImageDrawer item = e.Item as IImageDrawer;
            if (item != null)
            {
                item.DrawImage(e.Graphics);
            }
        }

        //  Переопределение события - отрисовка separator в контекстном меню
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // Fills the whole item with the menu background, then draws one line three pixels from
            // the top across its width.
            e.Graphics.FillRectangle(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuBackgroundBrush, new Rectangle(0, 0, e.Item.Width, e.Item.Height));
            e.Graphics.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuSplitterTopPen, 0, 3, e.Item.Width, 3);
        }

        //  Переопределение события - отрисовка стрелки контекстного меню
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Enabled-and-selected wins over disabled; the chosen image goes to DrawArrow.
            if (e.Item.Selected && e.Item.Enabled)
            {
                DrawArrow(e, arrowHoverImage);
            }
            else if (!e.Item.Enabled)
            {
                DrawArrow(e, arrowDisabledImage);
            }
            else
            {
                DrawArrow(e, arrowImage);
            }
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // Priority: a hovered enabled item uses the Tag's PressedImage or the hover check;
            // otherwise a Tag DisabledImage wins even on enabled items; then an item without Image
            // gets the plain check; Light gets the plain check, other themes the hover check.
            IButtonResources info = e.Item.Tag as IButtonResources;
            Image im = null;
            if (e.Item.Selected && e.Item.Enabled)
            {
                if (info != null && info.PressedImage != null)
                {
                    im = info.PressedImage;
                }
                else
                {
                    im = checkHoverImage;
                }
            }
            else if (info != null && info.DisabledImage != null)
            {
                im = info.DisabledImage;
            }
            else if (e.Item.Image == null)
            {
                im = checkImage;
            }
            else if (ThemeManager.Instance.ThemeCode == ThemeCode.Light)
            {
                im = checkImage;
            }
            else
            {
                im = checkHoverImage;
            }

            if (im != null)
            {
                // Drawn at native size 12 pixels from the left, centred vertically: item height 22
                // and image height 16 give y 3. The base isn't called, so no default check
                // appears.
                e.Graphics.DrawImageUnscaled(im, 12, (e.Item.Height - im.Height) / 2);
            }
        }

        // переопределение события отрисовки текста в контекстном меню
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // WinForms reads & as a mnemonic prefix; doubling only the spaced form shows a literal
            // ampersand while prefixes such as &File keep working.
            if (e.Text != null && e.Text.Contains(" & "))
            {
                e.Text = e.Text.Replace(" & ", " && ");
            }

            IThemeResources info = null;
            IThemeResources itemInfo = e.Item.Tag as IThemeResources;
            if (itemInfo != null)
            {
                info = itemInfo;
            }

            // Заголовок верхнего уровня, отрисовываем иначе обнаруживаем Unread-состояние
            if (e.Item.OwnerItem == null && !(e.Item.Owner is ContextMenuStrip))
            {
                // The cached brush belongs to the theme, so only the SolidBrush made here is
                // disposed below; both conditions must stay identical.
                Brush brush = info != null && info.UseCustomImages ? ThemeManager.Instance.ActiveTheme.Brushes.AppWindowMenuTextBrush : new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.menuUnreadedStateColor);
                if (!e.Item.Selected && !e.Item.Pressed)
                {
                    ThemeManager.DrawShadowedText(e.Item.Text, e.Item.Font, e.Graphics, brush, null, e.Item.ContentRectangle, centerFormat, default(ImageAlignment));
                }

                if (!(info != null && info.UseCustomImages))
                {
                    brush.Dispose();
                }

                // Returning skips the base, so top-level items never get default text drawing.
                return;
            }

            // Элемент основного (вторичного, если есть) контекстного меню
            if (e.Item.IsOnDropDown)
            {
                // Selected wins; a Tag that doesn't use custom images gives the unread colour;
                // anything else gets the normal drop-down colour.
                if (e.Item.Selected)
                {
                    e.TextColor = ThemeManager.Instance.ActiveTheme.Colors.DropdownMenu_ActiveTextColor;
                }
                else if (info != null && !info.UseCustomImages)
                {
                    e.TextColor = ThemeManager.Instance.ActiveTheme.Colors.menuUnreadedStateColor;
                }
                else
                {
                    e.TextColor = ThemeManager.Instance.ActiveTheme.Colors.DropdownMenu_TextColor;
                }
            }
            else
            {
                e.TextColor = ThemeManager.Instance.ActiveTheme.Colors.DropdownMenu_TextColor;
            }

            // Вывод значка ошибки
            if (!e.Item.Enabled && !string.IsNullOrEmpty(e.Item.ToolTipText))
            {
                Rectangle rect = new Rectangle(15, 5, errorImage.Width, errorImage.Height);
                e.Graphics.DrawImageUnscaledAndClipped(errorImage, rect);
            }

            // Runs after the theme choice, so any ForeColor other than the known ControlText,
            // including a custom ARGB colour, replaces it even on selected items.
            if (e.Item.ForeColor.ToKnownColor() != KnownColor.ControlText)
            {
                e.TextColor = e.Item.ForeColor;
            }

            var item = e.Item as AdvancedToolStripMenuItem;
            if (item != null)
            {
                if (item.ShowLeadingImage)
                {
                    // Moves text 10 pixels right and 10 narrower with a leading image, else 5
                    // left; recentred vertically: item height 24 and text height 16 give Y 4, then
                    // 5 after the nudge below.
                    e.TextRectangle = new Rectangle(e.TextRectangle.X + 10, (e.Item.Height - e.TextRectangle.Height) / 2, e.TextRectangle.Width - 10, e.TextRectangle.Height);
                }
                else
                {
                    e.TextRectangle = new Rectangle(e.TextRectangle.X - 5, (e.Item.Height - e.TextRectangle.Height) / 2, e.TextRectangle.Width, e.TextRectangle.Height);
                }
            }
            Rectangle recttext = e.TextRectangle;
            recttext.Y += 1;
            e.TextRectangle = recttext;
            base.OnRenderItemText(e);
        }

        //  Переопределение события отрисовки иконки элемента контекстного меню
        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            // Swaps in NormalImage or HoverImage when this Tag doesn't use custom images; one Tag
            // may implement both interfaces.
            IThemeResources info = e.Item.Tag as IThemeResources;
            // для пунктов меню с чекбоксами изображения отрисовываются в OnRenderItemCheck
            if (e.Item is ToolStripMenuItem && !(e.Item as ToolStripMenuItem).Checked)
            {
                // Only unchecked menu items get here; other item types and checked items draw no
                // image, since the base isn't called.
                IButtonResources itemInfo = e.Item.Tag as IButtonResources;
                Rectangle rect = e.ImageRectangle;
                rect.X += compactMargin ? 0 : 6;

                if (itemInfo != null && itemInfo.PrimaryImage != null)
                {
                    if (e.Item.Enabled == false)
                    {
                        // Source and destination share the ImageRectangle size, so the image is
                        // drawn 1:1 through the half-alpha attributes.
                        e.Graphics.DrawImage(itemInfo.PrimaryImage as Bitmap, rect, 0, 0, e.ImageRectangle.Width, e.ImageRectangle.Height, GraphicsUnit.Pixel, disabledImageAttributes);
                    }
                    else
                    if (e.Item.Selected && itemInfo.SecondaryImage != null)
                    {
                        e.Graphics.DrawImage(info != null && !info.UseCustomImages ? info.HoverImage : itemInfo.SecondaryImage, rect);
                    }
                    else
                    {
                        e.Graphics.DrawImage(info != null && !info.UseCustomImages ? info.NormalImage : itemInfo.PrimaryImage, rect);
                    }
                }
                else
                {
                    if (e.Item.Image != null)
                    {
                        // Falls back to the item's own Image at natural size, keeping the shifted
                        // X: item height 24 and image 16 give y 4.
                        e.Graphics.DrawImage(e.Item.Image, rect.X, (e.Item.Height - e.Item.Image.Height) / 2, e.Item.Image.Width, e.Item.Image.Height);
                    }
                }
            }
        }

        //  Переопределение события отрисовки левой панели в меню с картинками
        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            // The base paints first and is then covered: the fill spans the whole strip width,
            // from 0 when compact.
            base.OnRenderImageMargin(e);
            Rectangle rect = e.AffectedBounds;
            if (compactMargin)
                rect.X = 0;

            rect.Width = e.ToolStrip.Width;
            e.Graphics.FillRectangle(ThemeManager.Instance.ActiveTheme.Brushes.DropdownMenuBackgroundBrush, rect);
        }

        /// <summary>
        /// Draw a round cornered rectangle using the given pen.
        /// </summary>
        /// <param name="g">Graphics to draw the rectangle to</param>
        /// <param name="p">The color and line style of the rectangle edge</param>
        /// <param name="x">The x-coordinate of the rectangle to draw.</param>
        /// <param name="y">The y-coordinate of the rectangle to draw.</param>
        /// <param name="width">The width of the rectangle to draw.</param>
        /// <param name="height">The height of the rectangle to draw.</param>
        /// <param name="radius">Radius of the corners</param>
        public static void DrawRoundedRectangle(Graphics g, Pen p, float x, float y, float width, float height, float radius)
        {
            // Each arc's bounding square has side 2 × radius and angles run clockwise from the
            // positive x-axis, so 270 sweeping 90 is the top-right corner; GraphicsPath joins
            // consecutive segments with lines and CloseFigure links the last arc to the first
            // line.
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddLine(x + radius, y, x + width - (radius * 2), y);
            path.AddArc(x + width - (radius * 2), y, radius * 2, radius * 2, 270, 90);

            path.AddLine(x + width, y + radius, x + width, y + height - (radius * 2));
            path.AddArc(x + width - (radius * 2), y + height - (radius * 2), radius * 2, radius * 2, 0, 90);

            path.AddLine(x + width - (radius * 2), y + height, x + radius, y + height);
            path.AddArc(x, y + height - (radius * 2), radius * 2, radius * 2, 90, 90);

            path.AddLine(x, y + height - (radius * 2), x, y + radius);
            path.AddArc(x, y, radius * 2, radius * 2, 180, 90);
            path.CloseFigure();
            g.DrawPath(p, path);
            path.Dispose();
        }

    }
}
