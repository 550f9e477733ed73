/*
 * Provides a nearly invisible, topmost overlay spanning every monitor that catches mouse clicks
 * and the Escape key while the colour pipette is active. One shared instance is created lazily.
 * The mouse position decides whether the pipette cursor or the arrow shows. A left click or Escape
 * hides the overlay and reports back to PickerHost.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using App.Runtime;

namespace AdvancedControls {
    internal class ScreenPickerForm : Form {
        public static ScreenPickerForm Instance {
            get {
                // A disposed form cannot be shown again, so a fresh one replaces it.
                if (instance == null || instance.IsDisposed) {
                    instance = new ScreenPickerForm();
                }
                return instance;
            }
        }

        public Rectangle IgnoredBounds;
        private static ScreenPickerForm instance;
        private readonly Cursor pipetteCursor = new Cursor(ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.pipetteCursor.png", false).GetHicon());
        private Rectangle paintBounds;
        private Color transparentColor = Color.FromArgb(12, 165, 235);
        private readonly SolidBrush fillBrush = new SolidBrush(Color.Black);

        private ScreenPickerForm() {
            StartPosition = FormStartPosition.Manual;
            // Near-zero opacity keeps the overlay visible to hit testing, whereas keyed-out
            // transparent pixels would let clicks pass through to the windows below.
            Opacity = 0.01;
            AllowTransparency = true;
            // The fill colour differs from the transparency key, so painted pixels are not keyed out.
            TransparencyKey = transparentColor;
            fillBrush.Color = Color.Black;
            ShowInTaskbar = false;
            TopMost = true;
            FormBorderStyle = FormBorderStyle.None;
            DoubleBuffered = true;
            Bounds = PickerHost.GetVirtualScreenBounds();
            paintBounds = Bounds;
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // Painting the whole surface ensures no pixel matches the transparency key.
            e.Graphics.FillRectangle(fillBrush, paintBounds);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (keyData == Keys.Escape) {
                Hide();
                PickerHost.Instance.PipetteActive = false;
                // Returning true marks Escape as handled, so it goes no further.
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnVisibleChanged(EventArgs e) {
            Cursor = Visible && !IgnoredBounds.Contains(Cursor.Position) ? pipetteCursor : Cursors.Arrow;
            base.OnVisibleChanged(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            Cursor = !PickerHost.Instance.Bounds.Contains(PointToScreen(e.Location)) ? pipetteCursor : Cursors.Arrow;
            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                Hide();
                // A click over IgnoredBounds only switches the pipette off, while a click anywhere
                // else calls HideForm(true).
                if (!IgnoredBounds.Contains(PointToScreen(e.Location))) {
                    PickerHost.Instance.HideForm(true);
                } else {
                    PickerHost.Instance.PipetteActive = false;
                }
            }
            base.OnMouseClick(e);
        }
    }
}
