using System;
using System.Windows.Forms;

namespace ChartViews
{
    /// <summary>
    /// The drawing state of a performance chart view: setting NeedsRedraw has the view painted
    /// again (on its UI thread); AfterTransitionCallback runs once after the next paint.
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

        public Action AfterTransitionCallback { get; set; }

        /// <summary>The view has been painted: the redraw is done and the waiting callback runs.</summary>
        internal void Painted()
        {
            needsRedraw = false;
            Action callback = AfterTransitionCallback;
            AfterTransitionCallback = null;
            callback?.Invoke();
        }
    }
}
