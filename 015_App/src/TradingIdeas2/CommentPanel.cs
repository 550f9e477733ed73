/*
 * Shows comment text with clickable links, drawn off screen and expanded or collapsed by a button
 * at its bottom edge. ChartPanelHost calls PaintTo to draw into its bitmap and RefreshCallback to
 * ask for a repaint, and OnPaint only copies that bitmap onto the control. Each paint rebuilds the
 * link regions that mouse moves and clicks test against. Toggling the button or resizing raises
 * CommentModeChanged with the measured text height, so the owner can resize the panel.
 * ThemeChanged supplies the brushes, images and font that drawing needs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Panels;
using Core2;
using Interop;
using Rendering;
using Resources;

namespace TradingIdeas2
{
    internal class CommentPanel : Panel, IThemeable
    {
        /// <summary>
        /// NeedsPlus is the collapsed state: it shows the down image, fades the text with a
        /// gradient and makes links unclickable. NeedsMinus is the expanded state.
        /// </summary>
        public enum ToggleState
        {
            NeedsPlus,
            NeedsMinus
        }

        /// <summary>
        /// Width of the button's hit and draw box. PlusButtonOffset serves as both the box height
        /// and the extra space added to the measured text height.
        /// </summary>
        private const int PlusButtonSize = 15;
        private const int PlusButtonOffset = 10;

        private Color linkColor;
        private Brush _linkBrush;
        private string text;
        private readonly List<string> _filteredLinks = new List<string>();
        /// <summary>
        /// Maps link regions measured on screen to their URLs. It is replaced on every paint, and
        /// this panel disposes the regions it no longer uses.
        /// </summary>
        private Dictionary<Region, string> _processedLinks = new Dictionary<Region, string>();
        private readonly StringFormat _strFormat;
        private readonly ChartPanelHost _frameDrawingHelper;
        private int _bufferWidth;
        private int _bufferHeight;
        private bool _mouseOverPlusOrMinus;
        private ToggleState _expandMode;
        private Point mouseCursorPoint;
        private Brush _textBrush;
        private Image _plusImageOpen;
        private Image _plusImageOpenOver;
        private Image _minusImageOpen;
        private Image _minusImageOpenOver;

        public event Action<ToggleState, int> CommentModeChanged;

        /// <summary>
        /// Each colour change disposes the old link brush and builds a new one, so only one brush
        /// is held at a time.
        /// </summary>
        private Color _linkColor
        {
            get => linkColor;
            set
            {
                linkColor = value;
                _linkBrush?.Dispose();
                _linkBrush = new SolidBrush(linkColor);
            }
        }

        /// <summary>
        /// Setting the text rebuilds the URL list and empties the regions. Clickable regions come
        /// back only after the next paint.
        /// </summary>
        public new string Text
        {
            get => text;
            set
            {
                text = value;

                _filteredLinks.Clear();
                _processedLinks.Clear();
                // The pattern must end on a word boundary, so trailing punctuation such as a final
                // period is left out of the link.
                foreach(object match in Regex.Matches(text, @"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase))
                    _filteredLinks.Add(match.ToString());
            }
        }

        public CommentPanel(string text)
        {
            // The shared format is cloned so this panel owns its copy.
            _strFormat = (StringFormat) RenderResources.TypographicFormat.Clone();
            DoubleBuffered = true;
            _frameDrawingHelper = new ChartPanelHost(this);
            _frameDrawingHelper.PaintCallback = PaintTo;
            _frameDrawingHelper.RefreshCallback = InvokeInvalidate;
            ChartPanelHost.Register(_frameDrawingHelper);
            // Text is assigned last, once the drawing host is registered.
            Text = text;
        }

        private void InvokeInvalidate()
        {
            // The host may call this from another thread. BeginInvoke moves the refresh onto the
            // UI thread, and the check skips it until the window handle exists.
            if(Created)
                BeginInvoke(new Action(Refresh));
        }

        public void PaintTo(Graphics gr) => TickTheme(gr);

        /// <summary>
        /// No drawing happens here. The host's bitmap is selected into a memory DC and copied with
        /// BitBlt at the buffer size. Any failure is swallowed, which leaves the panel unpainted
        /// for that pass.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            try
            {
                Graphics gr = e.Graphics;
                IntPtr hdc = gr.GetHdc();
                IntPtr memDc = ChartHostRegistry.CreateCompatibleDC(hdc);
                GdiNative.SelectObject(memDc, _frameDrawingHelper.BitmapHandle);
                ChartHostRegistry.BitBlt(hdc, 0, 0, _bufferWidth, _bufferHeight, memDc, 0, 0, ChartHostRegistry.TernaryRasterOperations.SRCCOPY);
                ChartHostRegistry.DeleteDC(memDc);
                gr.ReleaseHdc(hdc);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The owner calls this on resize. A zero width or height skips resizing the buffer but
        /// still reports the height.
        /// </summary>
        public void HandleSizeChanged()
        {
            _bufferWidth = Width;
            _bufferHeight = Height;

            if(_bufferWidth > 0 && _bufferHeight > 0)
            {
                _frameDrawingHelper.SetSize(_bufferWidth, _bufferHeight);
                _frameDrawingHelper.NeedsRedraw = true;
            }

            RecalculateParentControlHeight();
        }

        /// <summary>
        /// The order matters: the gradient must cover the text, and the button must sit on top of
        /// both.
        /// </summary>
        private void TickTheme(Graphics gr)
        {
            gr.Clear(BackColor);
            DrawComment(gr);
            DrawLinearGradient(gr);
            DrawOverCommentOrExpandButton(gr);
        }

        private void DrawComment(Graphics gr)
        {
            if(string.IsNullOrEmpty(Text))
                return;

            gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            gr.DrawString(Text, Font, _textBrush, ClientRectangle, _strFormat);

            var foundLinks = new Dictionary<Region, string>();
            foreach(string link in _filteredLinks)
            {
                foreach(Region regionList in AppContext2.MeasureCharacterRanges(gr, null, _linkBrush, text, link, Font, ClientRectangle, _strFormat, false))
                    foundLinks.Add(regionList, link);
            }

            // A dictionary compares by reference and foundLinks is always a new one, so every
            // paint swaps in the new regions and disposes the old ones.
            if(!_processedLinks.Equals(foundLinks))
            {
                Dictionary<Region, string> oldLinks = _processedLinks;
                _processedLinks = foundLinks;
                foreach(Region oldRegion in oldLinks.Keys)
                    oldRegion.Dispose();
            }
        }

        private void DrawLinearGradient(Graphics gr)
        {
            if(!Visible)
                return;

            if(_expandMode == ToggleState.NeedsMinus)
                return;

            // The gradient runs vertically, from a fully transparent content background at the top
            // to an opaque one at the bottom. For a height of 60, the alpha is about 128 at y =
            // 30.
            int middleOfTheControl = Width / 2;
            var gradientStartPoint = new Point(middleOfTheControl, 0);
            var gradientEndPoint = new Point(middleOfTheControl, Height);
            var rectToFill = new Rectangle(0, 0, Width, Height);
            using(var brush = new LinearGradientBrush(gradientStartPoint, gradientEndPoint,
                Color.FromArgb(0, AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor),
                Color.FromArgb(255, AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor)))
            {
                gr.PixelOffsetMode = PixelOffsetMode.Half;
                gr.FillRectangle(brush, rectToFill);
            }
        }

        private void DrawOverCommentOrExpandButton(Graphics gr)
        {
            // All four images come from ThemeChanged. Until they exist, no button is drawn.
            if(_plusImageOpen == null || _plusImageOpenOver == null)
                return;

            if(_minusImageOpen == null || _minusImageOpenOver == null)
                return;

            if(string.IsNullOrEmpty(Text))
                return;

            var needsImage = _expandMode == ToggleState.NeedsPlus ? _plusImageOpen : _minusImageOpen;
            var overImage = _expandMode == ToggleState.NeedsPlus ? _plusImageOpenOver : _minusImageOpenOver;

            // This must match the box in OnMouseMove. With Width 200 and Height 60: x = 100 - 7 =
            // 93 and y = 60 - 10 - 2 = 48, giving a 15 by 10 box.
            int x = (Width / 2) - (PlusButtonSize / 2);
            int y = Height - PlusButtonOffset - 2;

            var choosedImage = _mouseOverPlusOrMinus ? overImage : needsImage;
            var imageRect = AppContext2.ResizeImageForBox(new Rectangle(x, y, PlusButtonSize, PlusButtonOffset), choosedImage.Size);

            gr.DrawImageUnscaledAndClipped(choosedImage, imageRect);
        }

        private bool IsInBox(int x, int y, int widh, int heigh)
        {
            int trueX = mouseCursorPoint.X;
            int trueY = mouseCursorPoint.Y;

            // Both edges are inclusive, so a 15 by 10 box accepts 16 by 11 pixel positions.
            return trueX >= x && trueX <= (x + widh) && trueY >= y && trueY <= (y + heigh);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The position is stored before the image checks, because IsInBox reads it from the
            // field.
            mouseCursorPoint = e.Location;

            if(_plusImageOpen == null || _plusImageOpenOver == null)
                return;

            if(_minusImageOpen == null || _minusImageOpenOver == null)
                return;

            int x = (Width / 2) - (PlusButtonSize / 2);
            int y = Height - PlusButtonOffset - 2;
            int width = PlusButtonSize;
            int height = PlusButtonOffset;
            _mouseOverPlusOrMinus = IsInBox(x, y, width, height);

            if(_mouseOverPlusOrMinus)
                Cursor = Cursors.Hand;
            else if(IsHoverLink(e, out _))
                Cursor = Cursors.Hand;
            else
                Cursor = Cursors.Default;

            // A redraw is requested on every move so the hover image follows the pointer.
            _frameDrawingHelper.NeedsRedraw = true;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // A link click takes precedence over the toggle button.
            if(IsHoverLink(e, out string link))
            {
                BrowserPanel.OpenUrl(link);
                return;
            }

            // The toggle relies on the hover flag set by the last mouse move.
            if(!_mouseOverPlusOrMinus)
                return;

            if(_expandMode == ToggleState.NeedsPlus)
                _expandMode = ToggleState.NeedsMinus;
            else
                _expandMode = ToggleState.NeedsPlus;

            // Clearing the flag makes the next paint show the plain image until the mouse moves
            // again.
            _mouseOverPlusOrMinus = false;
            RecalculateParentControlHeight();
        }

        private bool IsHoverLink(MouseEventArgs e, out string link)
        {
            link = null;

            // Links are only clickable while the comment is expanded.
            if(_expandMode == ToggleState.NeedsPlus)
                return false;

            foreach(KeyValuePair<Region, string> kvp in _processedLinks)
            {
                if(kvp.Key.IsVisible(e.Location))
                {
                    link = kvp.Value;
                    return true;
                }
            }

            return false;
        }

        private void RecalculateParentControlHeight()
        {
            // The reported height is the full text height in both modes, and the event handler
            // decides what to do with it. A measured 43.2 becomes 44, plus 10, giving 54.
            int newHeight = GetCommentHeight() + PlusButtonOffset;
            CommentModeChanged?.Invoke(_expandMode, newHeight);
        }

        private int GetCommentHeight()
        {
            // MeasureString wraps at the current Width. CreateGraphics needs the control's handle.
            using(Graphics graph = CreateGraphics())
            {
                SizeF size = graph.MeasureString(Text, Font, Width);
                return (int) Math.Ceiling(size.Height);
            }
        }

        /// <summary>
        /// This must run before the panel first paints, because it supplies the text brush, link
        /// brush, images and font.
        /// </summary>
        public void ThemeChanged()
        {
            _frameDrawingHelper.ThemeChanged();
            _linkColor = AppContext2.Instance.ThemeColors.Colors.LinkColor;
            BackColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_BackgroundColor;

            _plusImageOpen = AppContext2.Instance.ThemeColors.GetBitmap(@"v_trading_ideas.show_comment_down_default.png", false);
            _plusImageOpenOver = AppContext2.Instance.ThemeColors.GetBitmap(@"v_trading_ideas.show_comment_down_hover.png", false);
            _minusImageOpen = AppContext2.Instance.ThemeColors.GetBitmap(@"v_trading_ideas.show_comment_up_default.png", false);
            _minusImageOpenOver = AppContext2.Instance.ThemeColors.GetBitmap(@"v_trading_ideas.show_comment_up_hover.png", false);

            _textBrush = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.TradingIdeas_Comment_TextColor);

            _frameDrawingHelper.NeedsRedraw = true;
            // The font is set after the redraw flag and is used by the next paint and by height
            // measurement.
            Font = AppContext2.Instance.GetFonts().GetRegularFontS2();
        }

        protected override void Dispose(bool disposing)
        {
            // The host is unregistered before it is disposed, and any error is ignored so that
            // base disposal still runs.
            try
            {
                ChartPanelHost.Unregister(_frameDrawingHelper);
                _frameDrawingHelper?.Dispose();
            }
            catch
            {
                // ignored
            }

            base.Dispose(disposing);
        }
    }
}
