/*
 * Draws one notification as a custom-painted list item showing a caption, a date or time, body
 * text, an unread tint, a selection frame, hover corners and an arrow. The background brushes are
 * built from the card's own BackColor and its parent's BackColor. They are rebuilt whenever either
 * color, the parent or the size changes, and while they are null the custom background is skipped.
 * A left click toggles selection. Selecting a card clears every sibling NotificationCard through
 * ClearSelection and raises SelectionChanged. Pens, text brushes, images and fonts come from the
 * theme and font settings through ThemeChanged and Localize, which the constructor calls once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Core2;
using Resources;

namespace ExchangeControls
{
    internal class NotificationCard : Control, IThemeable, ILocalizable
    {
        /// <summary>
        /// Built from the card's own BackColor and painted only as the 4-pixel strip at the right
        /// edge; null whenever UpdateBrushes finds an unusable color or size.
        /// </summary>
        private Brush accentBrush;
        /// <summary>
        /// Fills the whole card with the parent's color, so the card's own BackColor shows only in
        /// the strip and in the unread gradient.
        /// </summary>
        private Brush parentBrush;
        /// <summary>
        /// Horizontal gradient (angle 0) from the parent color on the left to the card color at
        /// alpha 100 on the right. Its bounds are fixed when it is created, so it is rebuilt on
        /// every resize.
        /// </summary>
        private LinearGradientBrush unreadGradient;
        private Pen separatorPen;
        private Pen selectedPen;
        private Pen hoveredPen;
        private Brush unreadTextBrush;
        private Brush readTextBrush;
        private Brush titleBrush;
        private Brush dateBrush;
        private Font titleFont;
        private Font mainFont;
        private Image arrowRightImage;
        private Image arrowLeftImage;
        /// <summary>
        /// Body text is top-aligned; title and date are centred vertically in their 28-pixel bands.
        /// The date is right-aligned so it hugs the right edge.
        /// </summary>
        private readonly StringFormat textFormat;
        private readonly StringFormat titleFormat;
        private readonly StringFormat dateFormat;
        private bool isSelected;
        private bool isUnread;
        private bool isIndented;
        private bool isHovered;

        public event EventHandler SelectionChanged;

        public string Caption { get; set; }

        public string Details { get; set; }

        /// <summary>
        /// default(DateTime) means no date is drawn.
        /// </summary>
        public DateTime Timestamp { get; set; }

        public bool IsUnread
        {
            get => isUnread;
            // Only repaints; the gradient already exists whether or not the card is unread, and
            // OnPaintBackground decides whether to use it.
            set
            {
                isUnread = value;
                Invalidate();
            }
        }

        public override Color BackColor
        {
            get => base.BackColor;
            // The card's color feeds the accent brush and the gradient, so changing it must
            // rebuild them.
            set
            {
                base.BackColor = value;
                UpdateBrushes();
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Without this guard, setting the same value would raise SelectionChanged again
                // and rerun the sibling-clearing pass.
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                // Passes this when selecting and null when deselecting, so listeners receive a
                // null sender on deselect and no siblings are touched.
                OnCardSelected(isSelected ? this : null, EventArgs.Empty);
                Invalidate();
            }
        }

        public bool IsIndented
        {
            get => isIndented;
            set
            {
                isIndented = value;
                Invalidate();
            }
        }

        public bool IsHovered
        {
            get => isHovered;
            // Changed only by mouse enter and leave.
            private set
            {
                isHovered = value;
                Invalidate();
            }
        }

        /// <summary>
        /// True only for index 0 in the parent's Controls. That card skips the separator line;
        /// without a parent the result is false.
        /// </summary>
        public bool IsFirst
        {
            get
            {
                var control = Parent;
                if (control == null)
                {
                    return false;
                }

                return control.Controls.IndexOf(this) == 0;
            }
        }

        public NotificationCard()
        {
            textFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Near,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit
            };
            titleFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit
            };
            dateFormat = new StringFormat
            {
                Alignment = StringAlignment.Far,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit
            };
            // Both background and foreground are fully custom-drawn, so buffering avoids flicker
            // on the frequent invalidations.
            DoubleBuffered = true;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Call again after a theme switch. It does not touch the accent, parent or gradient
        /// brushes, which depend on BackColor rather than the theme.
        /// </summary>
        public void ThemeChanged()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            unreadTextBrush = BrushFactory.CreateSolidBrush(colors.NotificationCard_TextUnreaded_ForegroundColor);
            readTextBrush = BrushFactory.CreateSolidBrush(colors.NotificationCard_TextReaded_ForegroundColor);
            titleBrush = BrushFactory.CreateSolidBrush(colors.NotificationCard_TextTitle_ForegroundColor);
            dateBrush = BrushFactory.CreateSolidBrush(colors.NotificationCard_DateTimeUnreaded_ForegroundColor);
            separatorPen = BrushFactory.CreatePen(colors.NotificationCard_BorderColor, 1f);
            selectedPen = BrushFactory.CreatePen(colors.NotificationCard_SelectedBorderColor, 1f);
            hoveredPen = BrushFactory.CreatePen(colors.NotificationCard_HoveredBorderColor, 1f);
            arrowRightImage = AppContext2.Instance.ThemeColors.GetBitmap("notifications.icon_arrow_right_hover.png");
            arrowLeftImage = AppContext2.Instance.ThemeColors.GetBitmap("notifications.icon_arrow_left_hover.png");
        }

        public void Localize()
        {
            titleFont = AppContext2.Instance.GetFonts().NotificationPTitle();
            mainFont = AppContext2.Instance.GetFonts().NotificationPMain();
        }

        public void SimulateClick()
        {
            // Left button, one click at (0,0), so this toggles selection exactly like a user
            // click.
            OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            UpdateBrushes();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            UpdateBrushes();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateBrushes();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            var rect = ClientRectangle;
            // Content is inset 14 pixels on both sides; e.g. a 300-wide card gives x 14 and width
            // 272.
            var rectangle = new Rectangle(rect.X + 14, rect.Y, rect.Width - 28, rect.Height);
            if (!string.IsNullOrEmpty(Caption))
            {
                // The title gets the left 75% in a 28-pixel band; 272 → 204 pixels wide.
                var rectangle2 = new Rectangle(rectangle.X, rectangle.Y, (int)(rectangle.Width * 0.75), 28);
                e.Graphics.DrawString(Caption, titleFont, titleBrush, rectangle2, titleFormat);
            }

            if (Timestamp != default(DateTime))
            {
                // The date gets the right 25%; 272 → 68 wide, starting at x 286 − 68 = 218, raised
                // one pixel.
                var num = (int)(rectangle.Width * 0.25);
                var rectangle3 = new Rectangle(rectangle.Right - num, rectangle.Y - 1, num, 28);
                // Server time and the timestamp are converted the same way, so their local dates
                // can be compared. The same day shows a short time; any other day shows a short
                // date.
                var dateTime = Charting.AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerTime, global::Charting.UserSession.Current.DCache);
                var dateTime2 = Charting.AppContext.Instance.GetSettings().ToLocalTime(Timestamp, global::Charting.UserSession.Current.DCache);
                string text = dateTime2.Date == dateTime.Date
                    ? dateTime2.ToShortTimeString()
                    : dateTime2.ToShortDateString();
                e.Graphics.DrawString(text, mainFont, dateBrush, rectangle3, dateFormat);
            }

            if (!string.IsNullOrEmpty(Text))
            {
                // Body starts 25 pixels down, is 3 pixels narrower and 35 pixels shorter; an
                // 80-high card leaves 45 pixels, and LineLimit drops lines that would not fit
                // fully.
                var rectangle4 = new Rectangle(rectangle.X, rectangle.Y + 25, rectangle.Width - 3, rectangle.Height - 35);
                e.Graphics.DrawString(Text, mainFont, IsUnread ? unreadTextBrush : readTextBrush, rectangle4, textFormat);
            }

            // Left arrow for a selected card, right arrow otherwise. It is drawn only while
            // hovered, with body text, and when the theme supplied the bitmap.
            var image = IsSelected ? arrowLeftImage : arrowRightImage;
            if (IsHovered && !string.IsNullOrEmpty(Text) && image != null)
            {
                // Right offset of 5 pixels, or 13 when indented, which matches the 8 pixels the
                // selection frame leaves free.
                int num2 = 5;
                if (IsIndented)
                {
                    num2 += 8;
                }

                // Vertically centred on the client area; e.g. height 80 with a 16-pixel image
                // gives y 40 − 8 = 32.
                var destRect = new Rectangle(rect.Right - image.Width - num2, rect.X + rect.Height / 2 - image.Height / 2, image.Width, image.Height);
                e.Graphics.DrawImageUnscaledAndClipped(image, destRect);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            // Local copies are checked together, so painting uses one consistent set of brushes or
            // none.
            var brush = accentBrush;
            var brush2 = parentBrush;
            var linearGradientBrush = unreadGradient;
            // Until the colors and size are usable, only the default background is painted.
            if (brush == null || brush2 == null || linearGradientBrush == null)
            {
                return;
            }

            var clientRectangle = ClientRectangle;
            // Order matters: parent fill, then the unread tint, then the borders, then the accent
            // strip on top, then the separator.
            pevent.Graphics.FillRectangle(brush2, clientRectangle);
            if (IsUnread)
            {
                pevent.Graphics.FillRectangle(linearGradientBrush, clientRectangle);
            }

            DrawBorders(pevent, clientRectangle);
            pevent.Graphics.FillRectangle(brush, clientRectangle.Right - 4, clientRectangle.Top, 4, clientRectangle.Height);
            if (!IsFirst && separatorPen != null)
            {
                // With a 1-pixel pen on an 80-high card the line sits at y 79, inside the client
                // area.
                var num = clientRectangle.Bottom - (int)separatorPen.Width;
                var x = clientRectangle.Right - (int)separatorPen.Width;
                pevent.Graphics.DrawLine(separatorPen, clientRectangle.Top, num, x, num);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left)
            {
                // Toggles, so clicking an already selected card deselects it.
                IsSelected = !IsSelected;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            IsHovered = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            IsHovered = false;
        }

        /// <summary>
        /// Sets the field directly so no SelectionChanged is raised and no sibling pass runs again;
        /// that would recurse through OnCardSelected. It invalidates the card so its selection
        /// border is removed on the next paint.
        /// </summary>
        public void ClearSelection()
        {
            isSelected = false;
            Invalidate();
        }

        private void UpdateBrushes()
        {
            // The old gradient is disposed before being replaced or cleared on every call.
            unreadGradient?.Dispose();
            // An empty or transparent color on either the card or its parent, a missing parent, or
            // a zero size leaves all three brushes null.
            if (BackColor != Color.Empty && BackColor != Color.Transparent && Parent != null &&
                Parent.BackColor != Color.Empty && Parent.BackColor != Color.Transparent && Width > 0 && Height > 0)
            {
                accentBrush = BrushFactory.CreateSolidBrush(BackColor);
                parentBrush = BrushFactory.CreateSolidBrush(Parent.BackColor);
                unreadGradient = new LinearGradientBrush(ClientRectangle, Parent.BackColor, Color.FromArgb(100, BackColor), 0f);
            }
            else
            {
                unreadGradient = null;
                accentBrush = (parentBrush = null);
            }

            // The background depends on these brushes, so any rebuild forces a repaint.
            Invalidate();
        }

        private void OnCardSelected(object sender, EventArgs eventArgs)
        {
            (sender as NotificationCard)?.Parent?.Controls.OfType<NotificationCard>().Where((control) => 
                control != sender).ToList().ForEach((control) => control.ClearSelection());
            // Raised by the card whose selection changed, after its siblings are cleared.
            SelectionChanged?.Invoke(sender, eventArgs);
        }

        private void DrawBorders(PaintEventArgs pevent, Rectangle clientRect)
        {
            if (IsSelected && selectedPen != null)
            {
                var num = (int)selectedPen.Width;
                var num2 = IsIndented ? 8 : 0;
                // The width shrinks by the indent, the pen width and 1, and the height by the pen
                // width, so the right and bottom edges stay inside. E.g. an indented 300×80 card
                // with a 1-pixel pen gives a 290×79 frame.
                var rect = new Rectangle(clientRect.X, clientRect.Y, clientRect.Width - num2 - num - 1, clientRect.Height - num);
                pevent.Graphics.DrawRectangle(selectedPen, rect);
            }

            if (IsHovered && hoveredPen != null)
            {
                // Hover shows corner marks over the full client rectangle and can appear together
                // with the selection frame.
                UIUtils.DrawCorners(pevent.Graphics, hoveredPen, clientRect, 0, 0, -1, -1);
            }
        }
    }
}
