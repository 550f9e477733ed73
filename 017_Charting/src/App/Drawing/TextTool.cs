/*
 * Draws a text label at the drawing's first screen point and edits it in place with a borderless
 * TextBox on the chart control. InitControl creates the box and sets the static IsEditing flag.
 * CommitEdit, reached by Enter, by Escape with nothing changed, or by losing focus, writes the
 * text back, removes and disposes the box, clears the flag and calls the refresh callback. While
 * the box exists Draw skips the label, and hit-testing uses the size measured at the last draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Charting;
using ChartTools;

namespace App.Drawing
{

    public partial class TextTool : ChartDrawing, ITextEditor
    {
        /// <summary>
        /// Static, so shared by every TextTool: true from any InitControl until its CommitEdit.
        /// </summary>
        public static bool IsEditing
        {
            get
            {
                return mode;
            }
            private set
            {
                mode = value;
            }
        } 
        public TextTool(DrawingTool dcTool)
            : base(dcTool)
        {
            // Stays empty until the first Draw measures the text, so a label that was never drawn
            // cannot be hit.
            this.buttonSize = SizeF.Empty;
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            RectangleF rect = new RectangleF(screenPoints[0][0], screenPoints[0][1], buttonSize.Width, buttonSize.Height);

            bool res = rect.Contains(x, y);

            return res;
        }

        protected override int FindSelectedPoint(int x, int y)
        {
            return -1;
        }

        protected SizeF MeasureText(Graphics gr)
        {
            // Spaces become underscores before measuring, so the hit box keeps the width of
            // trailing spaces that MeasureString leaves out by default.
            return gr.MeasureString(((ChartTools2.TextTool)dc).Text.Replace(" ", "_"), dc.TextFont);
        }

        protected void DrawText(Graphics gr, bool highlight, float x, float y)
        {

            // Measured on every draw, so the hit box follows text and font changes.
            buttonSize = MeasureText(gr);

            gr.DrawString(((ChartTools2.TextTool)dc).Text, dc.TextFont, dc.BackBrush, x, y);
        }

        public override void Draw(System.Drawing.Graphics gr, ChartWindow ww, DrawParams param)
        {
            // While the edit box is open it shows the text, so the label is not drawn beneath it.
            if (textBox != null)
                return;

            DrawText(gr, false, screenPoints[0][0], screenPoints[0][1]);
            base.Draw(gr, ww, param);

        }

        protected override void DrawAllPoints(Graphics gr, ChartWindow ww)
        {
        }

        public void InitControl(Control parent, ChartStyles.UpdateCallback refreshHandler = null)
        {
            // A second call while a box is open is ignored.
            if (textBox != null)
                return;

            this.rtRefreshHandler = refreshHandler;

            TextTool.IsEditing = true;
            
            textBox = new TextBox();
            textBox.TabStop = false;
            textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
            textBox.LostFocus += new EventHandler(textBox_LostFocus);
            textBox.TextChanged += new EventHandler(textBox_TextChanged);

            textBox.BackColor = ((ChartTools2.TextTool)dc).BackgroundColor;
            parent.Controls.Add(textBox);
            textBox.BorderStyle = BorderStyle.None;
            textBox.Font = dc.TextFont;
            textBox.ForeColor = dc.ForeColor;
            textBox.Location = new Point(screenPoints[0][0], screenPoints[0][1]);
            TooltipTypes.ToolTipR.Instance().SetToolTip(textBox, Localization2.Translate("chart.tools.TextTool.ToolTip"), false, false);
            textBox.Text = ((ChartTools2.TextTool)dc).Text;
            // Sizes the box even when the initial text is empty and setting it raised no
            // TextChanged.
            textBox_TextChanged(null, null);
            // Everything is selected so that typing replaces the old text.
            textBox.SelectAll();
            textBox.Focus();


        }

        public void CommitEdit()
        {
            if (textBox == null)
                return;

            ((ChartTools2.TextTool)dc).Text = textBox.Text;

            // The box is kept in a local so the field can be nulled, and its handlers are detached
            // before removal and disposal so those steps cannot call CommitEdit again.
            TextBox box = textBox;
            box.KeyDown -= new KeyEventHandler(textBox_KeyDown);
            box.LostFocus -= new EventHandler(textBox_LostFocus);
            box.TextChanged -= new EventHandler(textBox_TextChanged);

            if (textBox.Parent != null)
                textBox.Parent.Controls.Remove(textBox);

            textBox = null;
            box.Dispose();
            TextTool.IsEditing = false;

            // The callback lets the chart redraw now that Draw no longer skips the label.
            if (rtRefreshHandler != null)
                rtRefreshHandler.Invoke();


        }


        void textBox_LostFocus(object sender, EventArgs e)
        {
            CommitEdit();
        }


        void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Enter does not commit.
            if (e.KeyCode == Keys.Return && !e.Control)
            {
                CommitEdit();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // The first Escape reverts the edits, and a second one, with the text now
                // unchanged, commits and closes the box.
                if(textBox.Text.Equals(((ChartTools2.TextTool)dc).Text))
                    CommitEdit();
                else
                    textBox.Text = ((ChartTools2.TextTool)dc).Text;
            }
        }

        void textBox_TextChanged(object sender, EventArgs e)
        {
            if(textBox != null)
                textBox.Width = (TextRenderer.MeasureText(textBox.Text, textBox.Font).Width + 30);
        }

        #region Fields

        protected internal SizeF buttonSize;
        protected internal static bool mode;
        protected internal ChartStyles.UpdateCallback rtRefreshHandler;

        #endregion

        #region Fields the code above uses

        protected internal TextBox textBox;

        #endregion
    }
}
