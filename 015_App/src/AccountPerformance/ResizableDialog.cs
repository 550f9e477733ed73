/*
 * Hosts an order entry panel in a dialog that starts fixed-size; on each size change it becomes
 * user-resizable only while the panel's order entry control has asmu set, then the base dialog
 * applies the size.
 */
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
// The panel the saved order's dialog hosts: the order entry panel.
using ResizableHostForm = App.Panels.AdvancedOrderEntryPanel;

namespace AccountPerformance
{
	public class ResizableDialog : ControlDialog
	{
		public ResizableDialog(ResizableHostForm bar, string helpIndex) : base(bar)
		{
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.ResizeMode = Forms2.ResizeMode.CanMinimize;
			this.ThemeChanged();
		}

		public override void OnSizeChanged(Size s)
		{
			ResizableHostForm bar = this.zrb as ResizableHostForm;
			if (bar != null)
			{
				if (bar.OrderEntryControl.asmu)
				{
					this.FormBorderStyle = FormBorderStyle.Sizable;
					// While resizable, width can't drop below 676 and height below the order entry
					// control's current height.
					this.MinimumSize = new Size(676, bar.OrderEntryControl.Height);
				}
				else
				{
					this.MinimumSize = Size.Empty;
					this.FormBorderStyle = FormBorderStyle.FixedSingle;
				}
				this.FormBorderStyle = bar.OrderEntryControl.asmu ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
			}
			base.OnSizeChanged(s);
		}
	}
}
