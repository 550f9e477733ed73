/*
 * Keeps one shared theme manager that records the current theme code, an active Theme, a font set
 * and two lists of refresh callbacks, and offers static GDI+ helpers for rounded panels, shadowed
 * text, highlighted search matches and stretched button skins. The first read of Instance builds
 * the manager, which creates its fonts and applies the Dark theme. ApplyTheme replaces ActiveTheme
 * and then calls the base callbacks before the regular ones. DrawRoundedPanelCorners and
 * DrawButtonFrame turn side or group choices into ResourceFlags, which CreateRoundedPath reads to
 * decide which corners are arcs. Several helpers read the shadow direction from
 * Instance.ActiveTheme, so calling them also builds the manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using Drawing;
using AdvancedButtonGroupLocation = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation;

namespace App.Runtime
{
    public partial class ThemeManager
    {
        /// <summary>
        /// The setter is private, so the code changes only through ApplyTheme, which also rebuilds
        /// ActiveTheme and runs the callbacks.
        /// </summary>
        public ThemeCode ThemeCode
        {
            get
            {
                return this.themeCode;
            }
            private set
            {
                this.themeCode = value;
            }
        }

        /// <summary>
        /// Setting this only swaps the reference; nothing is redrawn and no callback runs.
        /// </summary>
        public AppFonts ThemeState
        {
            get
            {
                return this.themeState;
            }
            set
            {
                this.themeState = value;
            }
        }

        /// <summary>
        /// The first read creates the timer and starts it at a 25 ms interval. No Tick handler is
        /// attached here, so readers subscribe to it themselves.
        /// </summary>
        public Timer RefreshTimer
        {
            get
            {
                if (this.refreshTimer == null)
                {
                    this.refreshTimer = new Timer();
                    this.refreshTimer.Interval = 25;
                    this.refreshTimer.Start();
                }
                return this.refreshTimer;
            }
        }

        /// <summary>
        /// Created on first read with Font12 taken from the font set at that moment; later font or
        /// theme changes do not reach this menu through this getter. Reading it also builds
        /// Instance if it does not exist yet.
        /// </summary>
        public static ContextMenuStrip SharedContextMenu
        {
            get
            {
                if (ThemeManager.contextMenu == null)
                {
                    ThemeManager.contextMenu = new ContextMenuStrip();
                    ThemeManager.contextMenu.Font = ThemeManager.Instance.ThemeState.Font12;
                }
                return ThemeManager.contextMenu;
            }
        }

        /// <summary>
        /// The constructor runs before the field is assigned, so ApplyTheme called during
        /// construction sees instance as null and skips the callbacks.
        /// </summary>
        public static ThemeManager Instance
        {
            get
            {
                if (ThemeManager.instance == null)
                {
                    ThemeManager.instance = new ThemeManager();
                }
                return ThemeManager.instance;
            }
        }

        /// <summary>
        /// Win32 imports for querying a screen device context; a handle from GetDC has to be
        /// returned with ReleaseDC.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Fonts are created before ApplyTheme runs. Passing resetLayouts as true forces
        /// ActiveTheme to be built even though the default field value may already equal Dark.
        /// </summary>
        public ThemeManager()
        {
            this.ThemeState = new AppFonts();
            this.ThemeState.CreateFonts();
            this.ApplyTheme(ThemeCode.Dark, true);
        }

        /// <summary>
        /// Fills, then strokes, one rounded shape and optionally draws text over it. Corner shape
        /// comes from filter via CreateRoundedPath. A zero width or height draws nothing. If
        /// textCoords is not Point.Empty, the text is drawn at that point and xDelta and yDelta
        /// have no effect, so an origin of exactly (0,0) cannot be requested.
        /// </summary>
        public static void DrawRoundedPanel(Graphics gr, Rectangle rect, int rad, string text, Brush br, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font f, ResourceFlags filter, Point textCoords, int yDelta = 2, int xDelta = 0)
        {
            if (rect.Width == 0 || rect.Height == 0)
            {
                return;
            }
            // The shape is shrunk by the pen width so the stroke stays inside rect. For a 100x30
            // rect and a 2-pixel pen, the inner shape is 98x28. Fractional widths truncate: 1.5
            // becomes 1.
            int borderWidth = (borderPen != null) ? ((int)borderPen.Width) : 0;
            Rectangle innerRect = new Rectangle(rect.X, rect.Y, rect.Width - borderWidth, rect.Height - borderWidth);
            if (br != null)
            {
                // The fill path passes isFill as true, which lowers square top corners by a pixel
                // beside a rounded one. The border path passes false.
                using (GraphicsPath fillPath = ThemeManager.CreateRoundedPath(innerRect, rad, filter, true))
                {
                    gr.FillPath(br, fillPath);
                }
            }
            if (borderPen != null)
            {
                using (GraphicsPath borderPath = ThemeManager.CreateRoundedPath(innerRect, rad, filter, false))
                {
                    gr.DrawPath(borderPen, borderPath);
                }
            }
            // The highlight uses the full rect rather than the inner one, so it sits on the bottom
            // and right edges, inset by rad/2 from the corners.
            if (showOutLine)
            {
                gr.DrawLine(Pens.White, rect.Left + rad / 2, rect.Bottom - 1, rect.Right - rad / 2, rect.Bottom - 1);
                gr.DrawLine(Pens.White, rect.Right - 1, rect.Y + rad / 2, rect.Right - 1, rect.Bottom - rad / 2);
                gr.DrawArc(Pens.White, rect.Right - rad - 1, rect.Bottom - rad - 1, (float)rad, (float)rad, 0f, 100f);
            }
            // Text is drawn only when both a StringFormat and non-empty text are given.
            if (sf != null && !string.IsNullOrEmpty(text))
            {
                // rect is a value copy, so the caller's rectangle is unchanged by this shift.
                rect.X += xDelta;
                rect.Y += yDelta;
                if (textCoords == Point.Empty)
                {
                    using (SolidBrush textBrush = new SolidBrush(textColor))
                    {
                        gr.DrawString(text, f, textBrush, rect, sf);
                    }
                }
                else
                {
                    using (SolidBrush textBrush = new SolidBrush(textColor))
                    {
                        gr.DrawString(text, f, textBrush, textCoords, sf);
                    }
                }
            }
        }

        /// <summary>
        /// The gradient runs at 90 degrees, from col1 at the top of rect to col2 at the bottom. The
        /// brush is disposed once drawing returns.
        /// </summary>
        public static void DrawGradientRoundedPanel(Graphics gr, Rectangle rect, int rad, string text, Color col1, Color col2, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font f, bool leftScip, bool rightScip)
        {
            using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, col1, col2, 90f))
            {
                ThemeManager.DrawRoundedPanelCorners(gr, rect, rad, text, linearGradientBrush, textColor, borderPen, showOutLine, sf, f, leftScip, rightScip);
            }
        }

        /// <summary>
        /// leftScip gives Right, and rightScip gives Left. When both are true, rightScip is checked
        /// last and wins, so the result is Left.
        /// </summary>
        public static void DrawRoundedPanelCorners(Graphics gr, Rectangle rect, int rad, string text, Brush br, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font f, bool leftScip, bool rightScip)
        {
            ResourceFlags filter = ResourceFlags.All;
            if (leftScip)
            {
                filter = ResourceFlags.Right;
            }
            if (rightScip)
            {
                filter = ResourceFlags.Left;
            }
            ThemeManager.DrawRoundedPanel(gr, rect, rad, text, br, textColor, borderPen, showOutLine, sf, f, filter, Point.Empty, 2, 0);
        }

        /// <summary>
        /// Builds the outline clockwise from the top-left corner: top-left, top-right,
        /// bottom-right, bottom-left. The flag tests one, two, eight and four decide each corner in
        /// that order. A rounded corner is an arc in a rad by rad box. A square corner is two lines
        /// along the edges of a 2*rad box, and the path joins each segment to the next. For
        /// example, rad 7 and rect (0,0,100,30) give a 14-pixel box that moves to X 86 for the
        /// right corners and Y 16 for the bottom ones.
        /// </summary>
        public static GraphicsPath CreateRoundedPath(Rectangle rect, int rad, ResourceFlags filter, bool isFill)
        {
            GraphicsPath path = new GraphicsPath();
            float diameter = (float)rad * 2f;
            SizeF cornerSize = new SizeF(diameter, diameter);
            RectangleF corner = new RectangleF(rect.Location, cornerSize);
            if (FilterExtensions.HasFlagOne(filter))
            {
                path.AddArc(rect.X, rect.Y, rad, rad, 180f, 100f);
            }
            else
            {
                // Only on fill paths, and only when the top-right corner is rounded, the square
                // top-left corner starts one pixel lower.
                int leftOffset = FilterExtensions.HasFlagTwo(filter) && isFill ? 1 : 0;
                path.AddLine(corner.X, corner.Y + corner.Height, corner.X, corner.Y + (float)leftOffset);
                path.AddLine(corner.X, corner.Y + (float)leftOffset, corner.X + corner.Width, corner.Y + (float)leftOffset);
            }
            // Moves the square-corner box to the right edge; its Y stays at the top.
            corner.X = (float)rect.Right - diameter;
            if (FilterExtensions.HasFlagTwo(filter))
            {
                path.AddArc(rect.Right - rad, rect.Y, rad, rad, 270f, 100f);
            }
            else
            {
                // Mirrors the left offset: the square top-right corner is lowered only for fill
                // paths whose top-left corner is rounded.
                int rightOffset = FilterExtensions.HasFlagOne(filter) && isFill ? 1 : 0;
                path.AddLine(corner.X, corner.Y, corner.X + corner.Width, corner.Y + (float)rightOffset);
                path.AddLine(corner.X + corner.Width, corner.Y + corner.Height, corner.X + corner.Width, corner.Y + (float)rightOffset);
            }
            // Moves the box to the bottom edge, keeping it on the right.
            corner.Y = (float)rect.Bottom - diameter;
            if (FilterExtensions.HasFlagEight(filter))
            {
                path.AddArc(rect.Right - rad, rect.Bottom - rad, rad, rad, 0f, 100f);
            }
            else
            {
                path.AddLine(corner.X + corner.Width, corner.Y, corner.X + corner.Width, corner.Y + corner.Height);
                path.AddLine(corner.X, corner.Y + corner.Height, corner.X + corner.Width, corner.Y + corner.Height);
            }
            // Moves the box back to the left edge, keeping it at the bottom.
            corner.X = (float)rect.Left;
            if (FilterExtensions.HasFlagFour(filter))
            {
                path.AddArc(rect.X, rect.Bottom - rad, rad, rad, 90f, 100f);
            }
            else
            {
                path.AddLine(corner.X + corner.Width, corner.Y + corner.Height, corner.X, corner.Y + corner.Height);
                path.AddLine(corner.X, corner.Y + corner.Height, corner.X, corner.Y);
            }
            // Closing the figure adds the last side from the bottom-left corner back to the start.
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Draws the shadow one pixel off the rect and then the text at the original place. A
        /// direction of Bottom puts the shadow below (+1), and any other value puts it above (-1).
        /// Default is replaced by the active theme's direction. Example: Y 10 with Bottom draws the
        /// shadow at Y 11 and the text at Y 10.
        /// </summary>
        public static void DrawShadowedText(string text, Font font, Graphics gr, Brush textBrush, Brush shadowBrush, Rectangle textRect, StringFormat sf = null, ImageAlignment shadowDirection = ImageAlignment.Default)
        {
            if (shadowDirection == ImageAlignment.Default)
            {
                shadowDirection = ThemeManager.Instance.ActiveTheme.textShadowDirection;
            }
            textRect.Location = new Point(textRect.Location.X, textRect.Location.Y + ((shadowDirection == ImageAlignment.Bottom) ? 1 : -1));
            if (shadowBrush != null && !string.IsNullOrEmpty(text))
            {
                if (sf == null)
                {
                    gr.DrawString(text, font, shadowBrush, textRect);
                }
                else
                {
                    gr.DrawString(text, font, shadowBrush, textRect, sf);
                }
            }
            if (textBrush != null && !string.IsNullOrEmpty(text))
            {
                // Undoes the earlier shift so the text lands where the caller placed textRect.
                textRect.Location = new Point(textRect.Location.X, textRect.Location.Y - ((shadowDirection == ImageAlignment.Bottom) ? 1 : -1));
                if (sf == null)
                {
                    gr.DrawString(text, font, textBrush, textRect);
                }
                else
                {
                    gr.DrawString(text, font, textBrush, textRect, sf);
                }
            }
        }

        /// <summary>
        /// Same shadow-then-text order as DrawShadowedText, but at a point. Bottom draws the shadow
        /// at y+1, and the text returns to y.
        /// </summary>
        public static void DrawShadowedTextAt(string text, Font font, Graphics gr, Brush textBrush, Brush shadowBrush, float x, float y, StringFormat sf = null, ImageAlignment shadowDirection = ImageAlignment.Default)
        {
            if (shadowDirection == ImageAlignment.Default)
            {
                shadowDirection = ThemeManager.Instance.ActiveTheme.textShadowDirection;
            }
            y += ((shadowDirection == ImageAlignment.Bottom) ? 1 : -1);
            if (shadowBrush != null && !string.IsNullOrEmpty(text))
            {
                if (sf == null)
                {
                    gr.DrawString(text, font, shadowBrush, x, y);
                }
                else
                {
                    gr.DrawString(text, font, shadowBrush, x, y, sf);
                }
            }
            if (textBrush != null && !string.IsNullOrEmpty(text))
            {
                y -= (float)((shadowDirection == ImageAlignment.Bottom) ? 1 : -1);
                if (sf == null)
                {
                    gr.DrawString(text, font, textBrush, x, y);
                }
                else
                {
                    gr.DrawString(text, font, textBrush, x, y, sf);
                }
            }
        }

        /// <summary>
        /// Depth first: a control is notified before its children, so a child's ThemeChanged can
        /// rely on its parent having been updated. Non-Control entries in the collection are
        /// skipped.
        /// </summary>
        public static void ApplyThemeRecursive(Control control)
        {
            if (control is IThemeListener)
            {
                ((IThemeListener)control).ThemeChanged();
            }
            if (control.Controls != null && control.Controls.Count > 0)
            {
                foreach (object obj in control.Controls)
                {
                    Control child = obj as Control;
                    if (child != null)
                    {
                        ThemeManager.ApplyThemeRecursive(child);
                    }
                }
            }
        }

        /// <summary>
        /// Integer division rounds an odd remainder down. Canvas (10,10,100,50) with a 30x20 image
        /// gives (45,25). An image larger than the canvas gives an origin above or to the left of
        /// it.
        /// </summary>
        public static Point CenterImageOrigin(Rectangle canvasArea, Size imageSize)
        {
            Point location = canvasArea.Location;
            location.X += (canvasArea.Width - imageSize.Width) / 2;
            location.Y += (canvasArea.Height - imageSize.Height) / 2;
            return location;
        }

        public static Rectangle CenterImageRect(Rectangle canvasArea, Size imageSize)
        {
            return new Rectangle(ThemeManager.CenterImageOrigin(canvasArea, imageSize), imageSize);
        }

        // The status bar's and the grid editors' names of CenterImageRect.
        public static Rectangle GetImageRect(Rectangle canvasArea, Size imageSize) { return ThemeManager.CenterImageRect(canvasArea, imageSize); }

        /// <summary>
        /// Another name for CenterImageRect; it adds no logic.
        /// </summary>
        public static Rectangle CenterRectangle(Rectangle canvasArea, Size imageSize) { return ThemeManager.CenterImageRect(canvasArea, imageSize); }

        /// <summary>
        /// Finds every case-insensitive match of searchString, measures each one, and repaints only
        /// the match areas. It clips to each match, fills background and draws the whole string in
        /// foreground, so text outside the match is untouched. The measured regions are returned to
        /// the caller as Region objects, which are IDisposable. An empty input returns an empty
        /// list without drawing.
        /// </summary>
        public static List<Region> MeasureHighlightRegions(Graphics gr, Brush background, Brush foreground, string measureString, string searchString, Font stringFont, RectangleF layoutRect, StringFormat sf, bool isSingleLine)
        {
            List<Region> regions = new List<Region>();
            if (string.IsNullOrEmpty(measureString) || string.IsNullOrEmpty(searchString))
            {
                return regions;
            }
            List<int> positions = new List<int>();
            int index = 0;
            for (;;)
            {
                // The search restarts after each full match, so matches never overlap: "aaa"
                // searched for "aa" yields only index 0.
                index = measureString.IndexOf(searchString, index, StringComparison.InvariantCultureIgnoreCase);
                if (index == -1)
                {
                    break;
                }
                positions.Add(index);
                index += searchString.Length;
            }
            if (positions.Count == 0)
            {
                return regions;
            }
            // A copy is used so that setting measurable ranges does not alter the caller's
            // StringFormat. Example: 70 matches are measured in three passes, covering 0 to 31, 32
            // to 63 and 64 to 69.
            using (StringFormat stringFormat = new StringFormat(sf))
            {
                // GDI+ accepts at most 32 character ranges per measurement, so matches are
                // measured in batches.
                List<Region> measuredList = new List<Region>();
                for (int start = 0; start < positions.Count; start += 32)
                {
                    List<CharacterRange> ranges = new List<CharacterRange>();
                    for (int i = start; i < positions.Count && i < start + 32; i++)
                    {
                        ranges.Add(new CharacterRange(positions[i], searchString.Length));
                    }
                    stringFormat.SetMeasurableCharacterRanges(ranges.ToArray());
                    measuredList.AddRange(gr.MeasureCharacterRanges(measureString, stringFont, layoutRect, stringFormat));
                }
                Region[] measured = measuredList.ToArray();
                for (int k = 0; k < measured.Length; k++)
                {
                    regions.Add(measured[k]);
                    Rectangle bounds = Rectangle.Round(measured[k].GetBounds(gr));
                    // On one line, the clip is stretched to the full height of layoutRect so the
                    // highlight covers the whole line, not just the glyph box.
                    if (isSingleLine)
                    {
                        bounds.Y = (int)Math.Round((double)layoutRect.Y);
                        bounds.Height = (int)Math.Round((double)layoutRect.Height);
                    }
                    try
                    {
                        if (isSingleLine)
                        {
                            gr.SetClip(bounds);
                        }
                        else
                        {
                            // With several lines, the exact measured region is used, which may
                            // cover several line pieces of one match.
                            gr.Clip = measured[k];
                        }
                        if (background != null)
                        {
                            gr.FillRectangle(background, layoutRect);
                        }
                        if (foreground != null)
                        {
                            // Draws with the caller's original format so the layout matches the
                            // measured positions.
                            gr.DrawString(measureString, stringFont, foreground, layoutRect, sf);
                        }
                    }
                    finally
                    {
                        // ResetClip restores an unlimited clip even if drawing throws, which also
                        // drops any clip the caller had set before this call.
                        gr.ResetClip();
                    }
                }
            }
            return regions;
        }

        /// <summary>
        /// Does nothing when the static flag already has the requested value. Otherwise it
        /// reapplies the current theme with resetLayouts true, so ActiveTheme is rebuilt and every
        /// callback runs although the theme code is unchanged.
        /// </summary>
        public void SetHieroglyphStyle(bool isHieroglyphStyle)
        {
            if (AppFonts.UseTahoma == isHieroglyphStyle)
            {
                return;
            }
            AppFonts.UseTahoma = isHieroglyphStyle;
            this.ApplyTheme(this.ThemeCode, true);
        }

        /// <summary>
        /// Stretches a skin image over rect. When rect is as tall as the image, it draws a left
        /// cap, a tiled one-pixel middle column and a right cap. Otherwise it also tiles the edges
        /// and fills the middle with one colour sampled from the image. Group location drops the
        /// caps on sides that join a neighbour. Any exception inside is caught, so the method
        /// returns normally and may leave a partly drawn frame.
        /// </summary>
        public static void DrawButtonImage(Graphics gr, Image image, Rectangle rect, AdvancedButtonGroupLocation groupLocation = AdvancedButtonGroupLocation.None, bool drawVerticalLines = true)
        {
            if (image == null)
            {
                return;
            }
            try
            {
                // Example: a 21x24 image gives middleX 11, middleY 12, sideWidth 10 and sideHeight
                // 11, so each cap is 10 pixels wide and the middle column is taken at x 11.
                int middleX = image.Width / 2 + 1;
                int middleY = image.Height / 2;
                int sideWidth = middleX - 1;
                int sideHeight = middleY - 1;
                if (rect.Height == image.Height)
                {
                    // By default the middle fill leaves room for both caps. First extends it to
                    // the right edge, Last starts it at the left edge, and Middle covers the whole
                    // rect.
                    Rectangle fillRect = new Rectangle(rect.X + sideWidth, rect.Y, rect.Width - 2 * sideWidth, rect.Height);
                    switch (groupLocation)
                    {
                        case AdvancedButtonGroupLocation.First:
                            fillRect = new Rectangle(rect.X + sideWidth, rect.Y, rect.Width - sideWidth, rect.Height);
                            break;
                        case AdvancedButtonGroupLocation.Last:
                            fillRect = new Rectangle(rect.X, rect.Y, rect.Width - sideWidth, rect.Height);
                            break;
                        case AdvancedButtonGroupLocation.Middle:
                            fillRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
                            break;
                    }
                    using (TextureBrush centerBrush = new TextureBrush(image, new Rectangle(middleX, 0, 1, image.Height)))
                    {
                        // The translation lines the texture up with the fill area so the sampled
                        // column repeats from the fill's left edge.
                        centerBrush.TranslateTransform((float)(rect.X + sideWidth), (float)rect.Y);
                        gr.FillRectangle(centerBrush, fillRect);
                    }
                    // First and Middle buttons get a one-pixel separator down their right edge,
                    // coloured from pixel (0, middleY).
                    if (groupLocation != AdvancedButtonGroupLocation.None && groupLocation != AdvancedButtonGroupLocation.Last && drawVerticalLines)
                    {
                        using (TextureBrush lineBrush = new TextureBrush(image, new Rectangle(0, middleY, 1, 1)))
                        {
                            lineBrush.TranslateTransform((float)rect.X, (float)rect.Y);
                            gr.FillRectangle(lineBrush, new Rectangle(rect.Right - 1, rect.Y, 1, image.Height - 1));
                        }
                    }
                    if (groupLocation == AdvancedButtonGroupLocation.First || groupLocation == AdvancedButtonGroupLocation.None)
                    {
                        gr.DrawImage(image, new Rectangle(rect.X, rect.Y, sideWidth, image.Height), new Rectangle(0, 0, sideWidth, image.Height), GraphicsUnit.Pixel);
                    }
                    if (groupLocation == AdvancedButtonGroupLocation.Last || groupLocation == AdvancedButtonGroupLocation.None)
                    {
                        gr.DrawImage(image, new Rectangle(rect.Right - sideWidth, rect.Y, sideWidth, image.Height), new Rectangle(image.Width - middleX + 1, 0, sideWidth, image.Height), GraphicsUnit.Pixel);
                    }
                }
                else
                {
                    // fillWidth is the width of the top and bottom edge strips. Caps are removed
                    // from it on the same sides as in the height-match branch.
                    int fillWidth = rect.Width - 2 * sideWidth;
                    switch (groupLocation)
                    {
                        case AdvancedButtonGroupLocation.First:
                            fillWidth = rect.Width - sideWidth;
                            break;
                        case AdvancedButtonGroupLocation.Last:
                            fillWidth = rect.Width - sideWidth;
                            break;
                        case AdvancedButtonGroupLocation.Middle:
                            fillWidth = rect.Width;
                            break;
                    }
                    // The middle colour comes from the image's centre pixel; this cast requires a
                    // Bitmap.
                    Color pixel = ((Bitmap)image).GetPixel(middleX, middleY);
                    SolidBrush solidBrush = new SolidBrush(pixel);
                    // The solid middle always stops sideWidth short of both sides and sideHeight
                    // short of top and bottom; the edge strips drawn next fill those margins.
                    gr.FillRectangle(solidBrush, new Rectangle(rect.X + sideWidth, rect.Y + sideHeight, rect.Width - 2 * sideWidth, rect.Height - 2 * sideHeight));
                    using (TextureBrush leftBrush = new TextureBrush(image, new Rectangle(0, middleY, sideWidth, 1)))
                    {
                        leftBrush.TranslateTransform((float)rect.X, (float)rect.Y);
                        // With separators on, joined-left buttons fill almost the full height on
                        // the left. Outer-left buttons fill only between the corner caps. With
                        // separators off, the left strip runs from the top down to one pixel above
                        // the bottom.
                        if ((groupLocation == AdvancedButtonGroupLocation.Middle || groupLocation == AdvancedButtonGroupLocation.Last) && drawVerticalLines)
                        {
                            gr.FillRectangle(leftBrush, rect.X, rect.Y + 1, sideWidth, rect.Height - 2);
                        }
                        else if ((groupLocation == AdvancedButtonGroupLocation.None || groupLocation == AdvancedButtonGroupLocation.First) && drawVerticalLines)
                        {
                            gr.FillRectangle(leftBrush, rect.X, rect.Y + sideHeight, sideWidth, rect.Height - 2 * sideHeight);
                        }
                        else
                        {
                            gr.FillRectangle(leftBrush, rect.X, rect.Y, sideWidth, rect.Height - 1);
                        }
                    }
                    // With separators on, First and Middle fill the right strip in the solid
                    // middle colour, and None and Last tile the image's right edge. With
                    // separators off, a source strip one pixel narrower is tiled over nearly the
                    // full height.
                    if ((groupLocation == AdvancedButtonGroupLocation.Middle || groupLocation == AdvancedButtonGroupLocation.First) && drawVerticalLines)
                    {
                        gr.FillRectangle(solidBrush, rect.Right - sideWidth, rect.Y + sideHeight, sideWidth, rect.Height - 2 * sideHeight);
                    }
                    else if ((groupLocation == AdvancedButtonGroupLocation.None || groupLocation == AdvancedButtonGroupLocation.Last) && drawVerticalLines)
                    {
                        using (TextureBrush rightBrush = new TextureBrush(image, new Rectangle(image.Width - sideWidth, middleY, sideWidth, 1)))
                        {
                            rightBrush.TranslateTransform((float)(rect.Right - sideWidth), 0f);
                            gr.FillRectangle(rightBrush, rect.Right - sideWidth, rect.Y + middleY, sideWidth, rect.Height - 2 * sideHeight);
                        }
                    }
                    else
                    {
                        using (TextureBrush rightBrush = new TextureBrush(image, new Rectangle(image.Width - sideWidth, middleY, sideWidth - 1, 1)))
                        {
                            rightBrush.TranslateTransform((float)(rect.Right - sideWidth), 0f);
                            gr.FillRectangle(rightBrush, rect.Right - sideWidth, rect.Y, sideWidth, rect.Height - 1);
                        }
                    }
                    // Disposed here because its last use is the right-strip fill above.
                    solidBrush.Dispose();
                    // Tiles a one-pixel column from the top edge across fillWidth. It starts after
                    // the left cap when one is drawn; otherwise it starts one pixel in.
                    using (TextureBrush topBrush = new TextureBrush(image, new Rectangle(sideWidth, 0, 1, sideHeight)))
                    {
                        topBrush.TranslateTransform((float)rect.X, (float)rect.Y);
                        if (groupLocation == AdvancedButtonGroupLocation.First || groupLocation == AdvancedButtonGroupLocation.None)
                        {
                            gr.FillRectangle(topBrush, rect.X + sideWidth, rect.Y, fillWidth, sideHeight);
                        }
                        else
                        {
                            gr.FillRectangle(topBrush, rect.X + 1, rect.Y, fillWidth, sideHeight);
                        }
                    }
                    // Same as the top strip, sampled from the bottom sideHeight rows of the image.
                    using (TextureBrush bottomBrush = new TextureBrush(image, new Rectangle(sideWidth, image.Height - sideHeight, 1, sideHeight)))
                    {
                        bottomBrush.TranslateTransform(0f, (float)(rect.Bottom - sideHeight));
                        if (groupLocation == AdvancedButtonGroupLocation.First || groupLocation == AdvancedButtonGroupLocation.None)
                        {
                            gr.FillRectangle(bottomBrush, rect.X + sideWidth, rect.Bottom - sideHeight, fillWidth, sideHeight);
                        }
                        else
                        {
                            gr.FillRectangle(bottomBrush, rect.X + 1, rect.Bottom - sideHeight, fillWidth, sideHeight);
                        }
                    }
                    // Each cap is drawn as a top half and a bottom half, middleY tall each, so the
                    // corners keep their shape at any height.
                    if (groupLocation == AdvancedButtonGroupLocation.First || groupLocation == AdvancedButtonGroupLocation.None)
                    {
                        gr.DrawImage(image, new Rectangle(rect.X, rect.Y, sideWidth, middleY), new Rectangle(0, 0, sideWidth, middleY), GraphicsUnit.Pixel);
                        gr.DrawImage(image, new Rectangle(rect.X, rect.Bottom - middleY, sideWidth, middleY), new Rectangle(0, image.Height - middleY, sideWidth, middleY), GraphicsUnit.Pixel);
                    }
                    if (groupLocation == AdvancedButtonGroupLocation.Last || groupLocation == AdvancedButtonGroupLocation.None)
                    {
                        gr.DrawImage(image, new Rectangle(rect.Right - sideWidth, rect.Y, sideWidth, middleY), new Rectangle(image.Width - sideWidth, 0, sideWidth, middleY), GraphicsUnit.Pixel);
                        gr.DrawImage(image, new Rectangle(rect.Right - sideWidth, rect.Bottom - middleY, sideWidth, middleY), new Rectangle(image.Width - sideWidth, image.Height - middleY, sideWidth, middleY), GraphicsUnit.Pixel);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps group location to corner flags: First to Left, Last to Right, Middle to None and
        /// None to All. It then draws background and border through DrawRoundedPanel without text,
        /// and draws the image centred in rect at its own size.
        /// </summary>
        public static void DrawButtonFrame(Graphics gr, Brush background, Pen border, Rectangle rect, Image image = null, AdvancedButtonGroupLocation groupLocation = AdvancedButtonGroupLocation.None, bool drawVerticalLines = true, int rad = 7)
        {
            ResourceFlags filter = ResourceFlags.All;
            switch (groupLocation)
            {
                case AdvancedButtonGroupLocation.First:
                    filter = ResourceFlags.Left;
                    break;
                case AdvancedButtonGroupLocation.Last:
                    filter = ResourceFlags.Right;
                    break;
                case AdvancedButtonGroupLocation.Middle:
                    filter = ResourceFlags.None;
                    break;
                case AdvancedButtonGroupLocation.None:
                    filter = ResourceFlags.All;
                    break;
            }
            ThemeManager.DrawRoundedPanel(gr, rect, rad, null, background, Color.Empty, border, false, null, null, filter, Point.Empty, 2, 0);
            if (image != null)
            {
                int offset = 0;
                if (image.Height < rect.Height)
                {
                    // Vertical centring rounds up and horizontal rounds down. A 30-pixel rect with
                    // a 17-pixel image gives 6.5, rounded up to 7. A 40-pixel width with a
                    // 17-pixel image gives 11.
                    offset = (int)Math.Ceiling((double)((float)(rect.Height - image.Height) / 2f));
                    rect.Y += offset;
                    rect.Height -= offset;
                }
                if (image.Width < rect.Width)
                {
                    offset = (rect.Width - image.Width) / 2;
                    rect.X += offset;
                    rect.Width -= offset;
                }
                gr.DrawImage(image, rect.X, rect.Y, image.Width, image.Height);
            }
        }

        /// <summary>
        /// Does nothing when code matches the current theme and resetLayouts is false. Otherwise it
        /// stores the code, replaces ActiveTheme, then runs the base callbacks followed by the
        /// regular ones, each in the order they were added.
        /// </summary>
        public void ApplyTheme(ThemeCode code, bool resetLayouts = false)
        {
            if (this.ThemeCode != code || resetLayouts)
            {
                this.ThemeCode = code;
                this.ActiveTheme = ThemeManager.CreateTheme((int)code, true);
                // During the constructor instance is still null, so no callbacks run then.
                if (ThemeManager.instance != null)
                {
                    // Count is read on every step, so a callback added during this pass also runs
                    // in it.
                    for (int i = 0; i < this.baseChangeHandlers.Count; i++)
                    {
                        this.baseChangeHandlers[i].Invoke();
                    }
                    for (int k = 0; k < this.changeHandlers.Count; k++)
                    {
                        this.changeHandlers[k].Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Registers in the regular list, which runs after the base list.
        /// </summary>
        public void AddThemeHandler(RefreshCallback handler)
        {
            this.AddBaseThemeHandler(handler, false);
        }

        /// <summary>
        /// A callback already in the chosen list is ignored. Delegates with the same target and
        /// method count as equal, so a new delegate instance for the same method is still a
        /// duplicate. The same callback may sit in both lists if added once with each flag.
        /// </summary>
        public void AddBaseThemeHandler(RefreshCallback handler, bool baseType)
        {
            if (!baseType)
            {
                if (!this.changeHandlers.Contains(handler))
                {
                    this.changeHandlers.Add(handler);
                }
            }
            else
            {
                if (!this.baseChangeHandlers.Contains(handler))
                {
                    this.baseChangeHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Removes the callback from both lists; one that was never added is ignored.
        /// </summary>
        public void RemoveThemeHandler(RefreshCallback handler)
        {
            this.changeHandlers.Remove(handler);
            this.baseChangeHandlers.Remove(handler);
        }

        /// <summary>
        /// Builds a fresh map on each call: the two built-in names at 0 and 1, then every pair from
        /// ThemeNameProvider. Dictionary.Add throws if the provider repeats a built-in name or one
        /// of its own names. ThemeNameProvider must be set before this is called.
        /// </summary>
        public static Dictionary<string, int> GetThemeIndexMap()
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            dictionary.Add("ribbon.theme.dark", 0);
            dictionary.Add("ribbon.theme.light", 1);
            foreach (KeyValuePair<string, int> keyValuePair in ThemeManager.ThemeNameProvider.Invoke())
            {
                dictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return dictionary;
        }

        /// <summary>
        /// Replaced as a whole by each ApplyTheme. The shadowed-text helpers read
        /// textShadowDirection from it when given Default.
        /// </summary>
        public Theme ActiveTheme;

        private ThemeCode themeCode;

        /// <summary>
        /// Public static hooks that start out null and are set from outside this class. Their names
        /// do not match their delegate types, so go by the type.
        /// </summary>
        public static BitmapLoader Colors;

        public static CursorLoader CursorSource;

        public static IconLoader Buttons;

        public static StringLoader Lookup;

        public static CultureProvider Grids;

        public static ResourceExistsCheck Menus;

        public static ResourceNameAction Toolbars;

        public static StreamLoader StatusBars;

        /// <summary>
        /// Its pairs are added after the two built-in entries in GetThemeIndexMap, so its keys must
        /// differ from those.
        /// </summary>
        public static ThemeColorMapProvider ThemeNameProvider;

        public static XmlThemeLoader Images;

        private AppFonts themeState;

        /// <summary>
        /// One menu is shared by everyone who reads SharedContextMenu.
        /// </summary>
        private static ContextMenuStrip contextMenu;

        private Timer refreshTimer;

        /// <summary>
        /// Callbacks run after every base callback on each theme change.
        /// </summary>
        private readonly List<RefreshCallback> changeHandlers = new List<RefreshCallback>();

        /// <summary>
        /// Callbacks run first on each theme change.
        /// </summary>
        private readonly List<RefreshCallback> baseChangeHandlers = new List<RefreshCallback>();
    }
}
