using System.Drawing;
using System.Windows.Forms;

namespace App.Alerts
{
    /// <summary>
    /// The small "i" icon beside a field of the alert screen: hovering it shows InfoText as a
    /// tooltip (no tooltip while the text is empty); a disabled icon is drawn greyed.
    /// </summary>
    public class InfoIconControl : Control
    {
        private const int IconSize = 14;

        private readonly ToolTip infoToolTip = new ToolTip();

        private string infoText = string.Empty;

        public InfoIconControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Size = new Size(IconSize, IconSize);
        }

        public string InfoText
        {
            get { return infoText; }
            set
            {
                infoText = value ?? string.Empty;
                infoToolTip.SetToolTip(this, infoText);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Bitmap icon = AppContext2.Instance.ThemeColors.GetBitmap("j_velnonix.notification_info_icon_14x14.png", false);
            if (icon == null)
                return;
            if (Enabled)
                e.Graphics.DrawImage(icon, new Rectangle(0, 0, IconSize, IconSize));
            else
                ControlPaint.DrawImageDisabled(e.Graphics, icon, 0, 0, BackColor);
        }

        protected override void OnEnabledChanged(System.EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                infoToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
