using System;
using System.Windows.Forms;

namespace OptionCharts
{
	/// <summary>
	/// The control a chart of the option analyzer is drawn in: double-buffered painting, the redraw request, the
	/// text shown while there is no data, and the chart's controller (what the analyzer drives it through).
	/// </summary>
	public abstract class ChartHost : UserControl
	{
		private readonly RedrawState redrawState;

		protected ChartHost()
		{
			redrawState = new RedrawState(this);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		public RedrawState RedrawState
		{
			get { return redrawState; }
		}

		/// <summary>Shown in the middle of the chart while it has nothing to draw.</summary>
		public string NoDataMessage { get; set; }

		public object Controller { get; protected set; }

		/// <summary>The theme changed: the chart takes its container's colours and is drawn again.</summary>
		public virtual void ThemeChanged()
		{
			if (Parent != null)
			{
				BackColor = Parent.BackColor;
				ForeColor = Parent.ForeColor;
			}
			RedrawState.NeedFullRedraw = true;
		}

		/// <summary>Repaints the chart; from another thread the repaint is posted to the control's own.</summary>
		internal void RequestRedraw()
		{
			if (IsDisposed)
			{
				return;
			}
			if (InvokeRequired)
			{
				if (IsHandleCreated)
				{
					BeginInvoke(new Action(Invalidate));
				}
				return;
			}
			Invalidate();
		}
	}
}
