/*
 * Panel that double-buffers, rebuilds its clipping region from its client area on resize or when
 * it is missing, and paints the shared theme footer band through AdvancedForm.DrawFooter unless
 * ShowFooter is cleared.
 */
namespace AdvancedControls
{
  using com.TalnoNor.Trading.controls.AdvancedStyle;
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  class ThemedFooterPanel : Panel
  {
    protected override void OnResize(EventArgs eventargs)
    {
      base.OnResize(eventargs);

      this.Region = new Region(this.ClientRectangle);
    }

    public bool ShowFooter = true;

    public ThemedFooterPanel()
    {
      this.DoubleBuffered = true;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);

      if (Region == null)
      {
        Region = new Region(ClientRectangle);
      }

      if (ShowFooter)
      {
        AdvancedForm.DrawFooter(e.Graphics, this.ClientRectangle);
      }
    }
  }
}
