/*
 * Themed link label that keeps at most one link span, opens that link's string data with
 * Process.Start on a left click, and shows a hand cursor over right-aligned text. The font always
 * comes from the theme state, and the active link colour is taken from the active theme on
 * construction or when ResetActiveLinkColor is called. The chosen RenderingHint is applied to the
 * Graphics before the base LinkLabel paints. StyledLinkLabel derives from it and stores its own
 * font, so for that subclass the Font setter has an effect.
 */
using System;


using System.ComponentModel;

using System.Diagnostics;

using System.Drawing;

using System.Drawing.Text;

using System.Linq;



using System.Windows.Forms;

using App.Runtime;

using App.Shared;



namespace AdvancedControls

{
    [ComponentName("AdvancedLink")]

    public class BrandingLinkLabel : LinkLabel, IIdentifiedItem

    {

        /// <summary>
        /// Identifier created once per instance by SessionIdProvider in the constructor; it has no
        /// setter.
        /// </summary>
        public string Guid { get { return this.guid; } }



        private readonly string guid;



        public BrandingLinkLabel()

        {

            this.Font = ThemeManager.Instance.ThemeState.AdvancedLinkFont;

            this.guid = SessionIdProvider.CreateSessionGuid();

            this.LinkBehavior = LinkBehavior.HoverUnderline;

            this.ActiveLinkColor = ThemeManager.Instance.ActiveTheme.Colors.ActiveLinkColor;

        }



        /// <summary>
        /// Getter always returns the theme's AdvancedLinkFont and the setter discards its value, so
        /// the assignment in the constructor and any designer or caller assignment have no effect.
        /// </summary>
        [Browsable(false)]

        [EditorBrowsable(EditorBrowsableState.Never)]

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

        public override Font Font { get { return ThemeManager.Instance.ThemeState.AdvancedLinkFont; } set { } }



        private TextRenderingHint renderingHint;



        public TextRenderingHint RenderingHint

        {

            get { return this.renderingHint; }

            set { this.renderingHint = value; }

        }



        /// <summary>
        /// Replaces every existing link with a single one; Item1 is the start character and Item2
        /// the length, so for Text "Visit site" the tuple (6, 4) makes "site" the link, with url as
        /// its LinkData.
        /// </summary>
        public void AddLink(string url, (int, int) value)

        {            

            this.Links.Clear();

            this.Links.Add(value.Item1, value.Item2, url);

        }



        /// <summary>
        /// Only left presses reach the base handler, so right or middle presses do not activate a
        /// link.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)

        {

            if (e.Button == MouseButtons.Left)

                base.OnMouseDown(e);

        }



		/// <summary>
		/// Base is not called, so the click is handled entirely here: only a left click whose
		/// LinkData is a string starts a process with it.
		/// </summary>
		protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)

		{

			if (e.Button == MouseButtons.Left)

			{

				if (e.Link.LinkData is string url)

					Process.Start(url);

			}

		}



        protected override void OnTextChanged(EventArgs e)

        {

            // Text can change while the control is being torn down; stopping here avoids measuring
            // and touching the cursor on a disposed control.
            if (IsDisposed)

                return;



            // With right-aligned text the text sits against the right edge: for a client width of
            // 200 and text 80 wide, the hand cursor area runs from x = 120 to 200.
            if (this.TextAlign == ContentAlignment.MiddleRight)

            {

                Size sz = TextRenderer.MeasureText(Text, Font);

                Rectangle linkRect = new Rectangle(this.ClientRectangle.Right - sz.Width, 0, sz.Width, sz.Height);



                if (linkRect.Contains(PointToClient(Cursor.Position)))

                    Cursor = Cursors.Hand;

                else

                    Cursor = Cursors.Default;

            }



            base.OnTextChanged(e);

        }



        /// <summary>
        /// Same right-edge hit test as in OnTextChanged, but using the mouse location from the
        /// event rather than the global cursor position.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.TextAlign == ContentAlignment.MiddleRight)
            {
                Size sz = TextRenderer.MeasureText(Text, Font);
                Rectangle linkRect = new Rectangle(this.ClientRectangle.Right - sz.Width, 0, sz.Width, sz.Height);
                Cursor = linkRect.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            }
        }

        public void ResetActiveLinkColor()

        {

            this.ActiveLinkColor = ThemeManager.Instance.ActiveTheme.Colors.ActiveLinkColor;

        }



        protected override void OnPaint(PaintEventArgs e)

        {

            e.Graphics.TextRenderingHint = RenderingHint;

            base.OnPaint(e);

        }

    }

    public class StyledLinkLabel : BrandingLinkLabel

    {

        private Font font;



        public StyledLinkLabel()

        {

            this.font = ThemeManager.Instance.ThemeState.AdvancedLinkFont;

        }



        public override Font Font

        {

            get { return this.font; }

            set { this.font = value; }

        }

    }

}
