/*
 * Holds a named theme's colors, brushes, text-shadow direction and resource paths, and loads
 * themed images, icons, cursors and streams by embedded resource name. Lookups try
 * "resources.theme.<Name>.<path>" first and fall back to the same path under the dark theme.
 * Brushes and pens asked for off the main thread come from per-theme caches of clones, and
 * threaded bitmap requests go through one cached BitmapPair per path.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Runtime;

namespace com.TalnoNor.Trading
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Theme
    {
        public string Name { get; set; }
        public ThemeColors Colors { get; set; }
        public ThemeBrushes Brushes { get; set; }
        public ImageAlignment textShadowDirection { get; set; }

        public string animationString { get; set; }

        public string Chart_BilletHoverCursor { get; set; }

        public string Chart_CloneModeCursor { get; set; }

        public string Chart_CrossCursor { get; set; }

        public string Chart_GrabCursor_FourWay_Path { get; set; }

        public string Chart_GrabCursor_TwoWay_Path { get; set; }

        public string Chart_HoverCursor { get; set; }

        public string Chart_LockCursor { get; set; }

        public string Infobar_GrabCusror { get; set; }

        public string TimeSelectorHoverCursor { get; set; }

        /// <summary>
        /// Entries live as long as the theme; GetOrAdd stores one value per key even when threads
        /// race to create it.
        /// </summary>
        private readonly ConcurrentDictionary<SolidBrush, SolidBrush> _backgroundThreadBrushesCache = new ConcurrentDictionary<SolidBrush, SolidBrush>();
        private readonly ConcurrentDictionary<Pen, Pen> _backgroundThreadPensCache = new ConcurrentDictionary<Pen, Pen>();
        private readonly ConcurrentDictionary<string, BitmapPair> threadSafeBitmapCache = new ConcurrentDictionary<string, BitmapPair>();

        public Theme(string name)
        {
            Name = name;
            Colors = new ThemeColors();
            Brushes = new ThemeBrushes();
            this.textShadowDirection = ImageAlignment.SouthEast;
            // Default resource paths, given relative to the theme's resource root.
            this.animationString = "components.LoadAnimationControl.animation.png";
            this.Infobar_GrabCusror = "b_toolbar.InfoBar.infobar_grabcursor.cur";
            this.TimeSelectorHoverCursor = "h_chart.cursors.TimeSelector_HoverCursorDark.png";
            this.Chart_GrabCursor_TwoWay_Path = "h_chart.cursors.Grab_Active_TwoWay_Light.png";
            this.Chart_GrabCursor_FourWay_Path = "h_chart.cursors.Grab_Active_FourWay_Light.png";
            this.Chart_CrossCursor = "h_chart.cursors.Cross_Cursor.cur";
            this.Chart_CloneModeCursor = "h_chart.cursors.CloneMode.png";
            this.Chart_BilletHoverCursor = "h_chart.cursors.finger.cur";
            this.Chart_HoverCursor = "h_chart.cursors.HoverCursorDark.png";
            this.Chart_LockCursor = "h_chart.cursors.cursor_lock_dark.png";
        }

        public override string ToString()
        {
            return Name;
        }

        public void CachePensAndBrushes()
        {
            Brushes.ApplyColors(Colors);
        }

        public SolidBrush GetBrushByCallingThread(SolidBrush brush, ScaleMode callingThread)
        {
            // Main-thread callers share the original; any other caller gets one clone per original
            // instance, made on first request and reused.
            if (callingThread == ScaleMode.MainThread)
            {
                return brush;
            }
            return _backgroundThreadBrushesCache.GetOrAdd(brush, (SolidBrush x) => (SolidBrush)x.Clone());
        }

        public Pen GetPenByCallingThread(Pen pen, ScaleMode callingThread)
        {
            if (callingThread == ScaleMode.MainThread)
            {
                return pen;
            }
            return _backgroundThreadPensCache.GetOrAdd(pen, (Pen x) => (Pen)x.Clone());
        }

        public APNGLib.APNG GetAPNG(string path)
        {
            APNGLib.APNG aPNG = new APNGLib.APNG();
            // Unlike the other lookups, the path keeps any leading dots; the stream is closed once
            // the animation has loaded from it.
            using (Stream stream = ThemeManager.StatusBars("resources.theme." + Name + "." + path) ?? ThemeManager.StatusBars("resources.theme.dark." + path))
            {
                aPNG.Load(stream);
            }
            return aPNG;
        }

        public Bitmap GetBitmap(string path, bool onlySpecificTheme = false)
        {
            try
            {
                // Leading dots are dropped, so ".icon.png" and "icon.png" name the same resource.
                // With onlySpecificTheme both the dark fallback and the blank tile are skipped, so
                // a missing image gives null; any exception also gives null.
                path = path.TrimStart('.');
                Bitmap bitmap = null;
                if (ThemeManager.Colors != null)
                {
                    bitmap = ThemeManager.Colors("resources.theme." + Name + "." + path);
                }
                if (bitmap == null && ThemeManager.Colors != null && !onlySpecificTheme)
                {
                    bitmap = ThemeManager.Colors("resources.theme.dark." + path);
                }
                if (bitmap == null && !onlySpecificTheme)
                {
                    bitmap = BlankBitmap(path);
                }
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The theme's images are not shipped: a missing one is a blank tile (plain grey, so that an image-only button
        /// can be seen) of the size its name gives ("16x16_icon_add.png", "16_16_close_default.png"), else of the 16x16
        /// of the theme's icons.
        /// </summary>
        private static Bitmap BlankBitmap(string path)
        {
            // "btn_120x40.png" gives 120 by 40 pixels; "a5x5.png" has one-digit sizes and
            // "1234x16.png" a four-digit run, so both get 16x16.
            System.Text.RegularExpressions.Match size = System.Text.RegularExpressions.Regex.Match(path, @"(?<![0-9])([0-9]{2,3})[x_]([0-9]{2,3})(?![0-9])");
            Bitmap blank = size.Success
                ? new Bitmap(int.Parse(size.Groups[1].Value), int.Parse(size.Groups[2].Value))
                : new Bitmap(16, 16);
            using (Graphics graphics = Graphics.FromImage(blank))
            {
                graphics.Clear(Color.Gray);
            }
            return blank;
        }

        public Bitmap GetBitmap(string path, ScaleMode callingThread)
        {
            // The BitmapPair for a path is made once per theme, then asked for the bitmap that
            // fits the calling thread.
            return threadSafeBitmapCache.GetOrAdd(path, (string key) => new BitmapPair(key)).GetBitmap(callingThread);
        }

        public Icon GetIcon(string path)
        {
            try
            {
                path = path.TrimStart('.');
                // Icons and cursors fall back to the dark theme like bitmaps but get no blank
                // tile; a missing or failing lookup gives null.
                return ThemeManager.Buttons("resources.theme." + Name + "." + path) ?? ThemeManager.Buttons("resources.theme.dark." + path);
            }
            catch
            {
                return null;
            }
        }

        public Cursor GetCursor(string path)
        {
            try
            {
                path = path.TrimStart('.');
                return ThemeManager.CursorSource("resources.theme." + Name + "." + path) ?? ThemeManager.CursorSource("resources.theme.dark." + path);
            }
            catch
            {
                return null;
            }
        }

        public Stream GetStream(string path)
        {
            if (ThemeManager.Colors != null)
            {
                return ThemeManager.StatusBars("resources.theme." + Name + "." + path) ?? ThemeManager.StatusBars("resources.theme.dark." + path);
            }
            return null;
        }

        public XmlDocument ToXml()
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode xmlNode = Colors.ToXml();
            // ImportNode copies the colors node into this new document, which AppendChild
            // requires, before it is tagged with the theme name and made the root.
            XmlNode node = xmlDocument.ImportNode(xmlNode, deep: true);
            node.Attributes.Append(xmlDocument.CreateAttribute("ThemeName"));
            node.Attributes["ThemeName"].Value = Name;
            xmlDocument.AppendChild(node);
            return xmlDocument;
        }
    }
}
