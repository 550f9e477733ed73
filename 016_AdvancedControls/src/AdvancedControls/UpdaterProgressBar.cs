/*
 * Draws a thin themed progress bar as three bands inside a one-pixel border: the filled part, a 2
 * px gap and the empty remainder. ThemeChanged swaps in the updater's own brushes and OnPaint
 * computes the band widths from Value and Maximum.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;

namespace AdvancedControls {
    [ComponentName("UpdaterProgressBar")]
    public class UpdaterProgressBar : AdvancedProgressBar {
        private IContainer components;
        public UpdaterProgressBar() {
            Bounds = new Rectangle(16, 94, 428, 8);
        }
        protected override void OnSizeChanged(System.EventArgs e) {
            base.OnSizeChanged(e);
        }
        protected override void ThemeChanged() {
            fillBrush = ThemeManager.Instance.ActiveTheme.Brushes.UpdaterProgressBackgroundBrush;
            filledBrush = ThemeManager.Instance.ActiveTheme.Brushes.UpdaterProgressBarBrush;
            textBrush = ThemeManager.Instance.ActiveTheme.Brushes.UpdaterProgressLineEmptyBrush;
        }
        protected override void OnPaint(PaintEventArgs e) {
            Rectangle rectangle = new Rectangle(0, 0, Width, Height);
            // Multiplying before dividing keeps integer precision; with Width 428, Value 50 and
            // Maximum 100 the filled width is 426 * 50 / 100 = 213.
            int num = (Width - 2) * Value / Maximum;
            // The 2 px gap is only used once something is filled, so at Value 0 the empty band
            // covers all 426 inner pixels.
            int num2 = ((num == 0) ? 0 : 2);
            int num3 = Width - 2 - num - num2;
            Rectangle rectangle2 = new Rectangle(1, 1, num, Height - 2);
            e.Graphics.FillRectangle(fillBrush, rectangle);
            e.Graphics.FillRectangle(filledBrush, rectangle2);
            // In the example the empty band starts at x 216 and is 428 - 2 - 213 - 2 = 211 wide;
            // at full progress it is skipped.
            if (num3 > 0) {
                Rectangle rectangle3 = new Rectangle(rectangle2.Right + num2, 1, num3, Height - 2);
                e.Graphics.FillRectangle(textBrush, rectangle3);
            }
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
