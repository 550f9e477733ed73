// Stand-in for the HTML renderer library's WinForms label (namespace TheArtOfDev.HtmlRenderer.WinForms), which no
// package serves here: the builder's function lookup panel (015 Builder/Panels/FunctionLookupPanel) shows a function's
// documentation, an HTML text (DocumentationRendering), in it. Plain form: the HTML is shown as its text (tags
// dropped, line and paragraph breaks kept, entities decoded), word-wrapped in the label's font; with
// AutoSizeHeightOnly the label takes the height its text needs at its width. Styles are not applied.
using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TheArtOfDev.HtmlRenderer.WinForms
{
    public class HtmlLabel : Control
    {
        private static readonly Regex BreakTags = new Regex(@"<\s*(br|/p|/div|/li|/tr|/h[1-6])\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex Tags = new Regex(@"<[^>]*>");
        private static readonly Regex Spaces = new Regex(@"[ \t\r\n]+");

        private string plainText = "";
        private bool autoSizeHeightOnly;

        public HtmlLabel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>The label's height follows its text; its width stays as laid out.</summary>
        public bool AutoSizeHeightOnly
        {
            get { return autoSizeHeightOnly; }
            set
            {
                autoSizeHeightOnly = value;
                FitHeight();
            }
        }

        /// <summary>The text the user selected: none, as this plain label offers no selection.</summary>
        public string SelectedText
        {
            get { return ""; }
        }

        /// <summary>The style sheet the HTML is shown with (kept; styles are not applied here).</summary>
        public string BaseStylesheet { get; set; }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                plainText = ToPlainText(value);
                FitHeight();
                Invalidate();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            FitHeight();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FitHeight();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, plainText, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.Left | TextFormatFlags.Top);
        }

        private void FitHeight()
        {
            if (!autoSizeHeightOnly || Width <= 0)
                return;
            Size needed = TextRenderer.MeasureText(plainText.Length == 0 ? " " : plainText, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
            if (Height != needed.Height)
                Height = needed.Height;
        }

        private static string ToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return "";
            string text = Spaces.Replace(html, " ");
            text = BreakTags.Replace(text, "\n");
            text = Tags.Replace(text, "");
            text = WebUtility.HtmlDecode(text);
            return Regex.Replace(text, @" *\n *", "\n").Trim();
        }
    }
}
