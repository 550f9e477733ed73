/*
 * A clickable header panel for a product category that toggles a collapsed state and paints
 * itself. Clicking flips the state, which repaints the panel and raises CollapsedChanged. Mouse
 * enter and leave switch between hover and default colours. ThemeChanged loads the icons, brushes
 * and pens that OnPaint uses, and the constructor calls it so those exist before the first paint.
 * Collapsed and OnCollapsedChanged are aliases of IsCollapsed and CollapsedChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Controls2;
using Core2;
using Resources;
using UiCore;
using BitmapScale = App.Runtime.ScaleMode;
using GraphicsUtils = Assets.GraphicsUtils;

namespace App.Products
{
    [ScreenName("CategoryHeaderPanel")]
    public class CategoryHeaderPanel : Panel, IThemeable, CellBase
    {
        /// <summary>
        /// Raised on every assignment to IsCollapsed, including one that leaves the value
        /// unchanged.
        /// </summary>
        public event EventHandler CollapsedChanged;

        /// <summary>The same event under the name the category control subscribes by.</summary>
        public event EventHandler OnCollapsedChanged
        {
            add { CollapsedChanged += value; }
            remove { CollapsedChanged -= value; }
        }

        /// <summary>The same state under the name the category control reads and sets (= IsCollapsed).</summary>
        public bool Collapsed
        {
            get => IsCollapsed;
            set => IsCollapsed = value;
        }
        
        public bool IsCollapsed
        {
            get => _Collapsed;
            // Each set repaints the panel and then notifies subscribers, in that order, whether or
            // not the value changed.
            set
            {
                _Collapsed = value;
                Invalidate();
                if (CollapsedChanged != null) 
                    CollapsedChanged(this, EventArgs.Empty);
            }
        }

        private bool Hovered
        {
            get => _Hovered;
            set
            {
                _Hovered = value;
                Invalidate();
            }
        }

        private Image img_closed_category;
        private Image img_open_category;
        private Brush bkg_color_default;
        private Brush bkg_color_hover;
        private Brush text_color_collapsed;
        private Brush text_color_expanded;
        private Pen border_color_default;
        private Pen border_color_hover;
        private StringFormat stringFormat;
        private bool _Collapsed;
        private bool _Hovered;
        private string _Guid;
        public string Guid => _Guid;
        
        public CategoryHeaderPanel()
        {
            stringFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit
            };
            // Assigned through the field so the constructor raises no CollapsedChanged and panels
            // start collapsed.
            _Collapsed = true;

            // Hover and click both invalidate the whole panel, so double buffering keeps those
            // repaints from flickering.
            DoubleBuffered = true;
            _Guid = GuidFactory.NewGuid();
            // OnPaint dereferences the brushes, pens and images set here, so they must be loaded
            // before the panel first paints.
            ThemeChanged();
        }

        /// <summary>
        /// Replaces every drawing resource with one built from the current theme colours and
        /// bitmaps; calling Invalidate afterwards is left to the caller.
        /// </summary>
        public void ThemeChanged()
        {
            var theme = AppContext2.Instance.ThemeColors;
            img_closed_category = theme.GetBitmap("components.tables.16x16_icon_group_closed.png", BitmapScale.Normal);
            img_open_category = theme.GetBitmap("components.tables.16x16_icon_group_open.png", BitmapScale.Normal);
            var colors = theme.Colors;
            bkg_color_default = BrushFactory.CreateSolidBrush(colors.ProductsCategoryBackgroundDefaultColor);
            bkg_color_hover = BrushFactory.CreateSolidBrush(colors.ProductsCategoryBackgroundHoverColor);
            text_color_collapsed = BrushFactory.CreateSolidBrush(colors.ProductsCategoryForegroundCollapsedColor);
            text_color_expanded = BrushFactory.CreateSolidBrush(colors.ProductsCategoryForegroundExpandedColor);
            border_color_default = BrushFactory.CreatePen(colors.ProductsCategoryBorderDefaultColor);
            border_color_hover = BrushFactory.CreatePen(colors.ProductsCategoryBorderHoverColor);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Goes through the property so the repaint and the CollapsedChanged event happen on
            // every click.
            IsCollapsed = !IsCollapsed;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The text is drawn by OnPaint rather than by a child control, so a new caption needs
            // a repaint.
            Invalidate();
        }
        
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Hovered = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Hovered = false;
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // A collapsed header uses its own foreground colour and the closed-group icon; an
            // expanded one uses the other pair.
            var text_color = IsCollapsed ? text_color_collapsed : text_color_expanded;
            var img_padding_top = 0;
            var img_padding_left = 0;
            var icon_text_spacing = 18;

            Brush bkg_color;
            Pen border_color;
            if (Hovered)
            {
                bkg_color = bkg_color_hover;
                border_color = border_color_hover;
            }
            else
            {
                bkg_color = bkg_color_default;
                border_color = border_color_default;
            }

            // Only the invalidated region is filled; the border, icon and text calls below are
            // drawn over the whole panel and clipped by Graphics.
            e.Graphics.FillRectangle(bkg_color, e.ClipRectangle);
            
            // Draw border
            GraphicsUtils.DrawRoundedRectangle(e.Graphics, border_color, new Rectangle(0, 0, Width - 1, Height - 1), 0, 0, 0, 0);
            
            // Draw icon
            Image iconImage = IsCollapsed ? img_closed_category : img_open_category;
            // The icon sits in an 18-pixel-wide strip at the left edge that spans the full panel
            // height.
            var iconRect = Runtime.ThemeManager.CenterImageRect(new Rectangle(img_padding_left, img_padding_top, icon_text_spacing, Height), iconImage.Size);
            e.Graphics.DrawImageUnscaledAndClipped(iconImage, iconRect);
            
            // Draw text
            var textRect = new Rectangle(icon_text_spacing + img_padding_left, img_padding_top, Width- icon_text_spacing - img_padding_left, Height);
            // The text starts where the icon strip ends: on a 200-pixel-wide panel it gets x = 18
            // and width 182, left-aligned, vertically centred and cut off with an ellipsis.
            e.Graphics.DrawString(Text, Font, text_color, textRect, stringFormat);
        }
    }
}
