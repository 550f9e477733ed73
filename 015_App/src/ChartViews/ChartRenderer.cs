using System.Windows.Forms;

namespace ChartViews
{
    /// <summary>
    /// The drawing state of a chart view: setting NeedsRedraw has the view painted
    /// again (on its UI thread).
    /// </summary>
    public class ChartRenderer
    {
        private readonly Control owner;
        private volatile bool needsRedraw;

        public ChartRenderer(Control owner)
        {
            this.owner = owner;
        }

        public bool NeedsRedraw
        {
            get { return needsRedraw; }
            set
            {
                needsRedraw = value;
                if (value && owner.IsHandleCreated && !owner.IsDisposed)
                {
                    if (owner.InvokeRequired)
                        owner.BeginInvoke(new MethodInvoker(owner.Invalidate));
                    else
                        owner.Invalidate();
                }
            }
        }
    }
}
