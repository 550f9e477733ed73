using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using TradePanel = App.Panels.ApplicationPanelBase;

namespace AccountPerformance
{
	public partial class ControlDialog : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm, IDisposable
	{
		public ControlDialog(TradePanel bar)
		{

			zrb = bar;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Text = bar.Text;
			this.Size = new Size(zrb.ytw, zrb.ytx);
			this.StartPosition = FormStartPosition.CenterScreen;

			// Moves the panel's first content panel (the scrollable host of its controls) into the
			// dialog; adding a control to a new parent removes it from the old one.
			foreach (Control c in zrb.Controls)
				if (c is AdvancedControls.AdvancedScrollablePanel)
				{
					this.Controls.Add(c);
					break;
				}
			bar.zap = this;
			// This subscription is removed in Dispose, so each dialog must be disposed to release
			// the handler.
			Screens.MainForm.Instance.GuiTick6 += zrb.UpdateTotal;
		}

		public DialogResult ShowAndClose(IWin32Window owner = null)
		{
			DialogResult dia = this.ShowDialog(owner);
			// Closes after the modal call returns, so the caller gets the result without closing
			// the dialog itself.
			this.Close();
			return dia;
		}

		public virtual void OnSizeChanged(Size s)
		{
			// Adds top and bottom padding to the height, e.g. 300 high with 5 and 5 padding
			// becomes 310.
			this.Size = new Size(s.Width, s.Height + this.Padding.Bottom + this.Padding.Top);
		}

		void IDisposable.Dispose()
		{
			Screens.MainForm.Instance.GuiTick6 -= zrb.UpdateTotal;
		}
	}
}
