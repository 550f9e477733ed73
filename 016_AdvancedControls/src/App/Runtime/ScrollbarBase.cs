using System.Windows.Forms;

namespace App.Runtime
{
    /// <summary>
    /// Base of the owner-drawn scroll bars: the range (Minimum, Maximum, SmallChange,
    /// LargeChange), the value and the thumb-drag state. A subclass lays out and paints the thumb
    /// and turns mouse input into values; a released button ends its drag.
    /// </summary>
    public abstract class ScrollbarBase : Control
    {
        protected int scrollValue;
        protected int scrollTop;
        protected int ThumbHeight;
        protected int delta;
        protected bool isScroll;
        protected bool isScrolling;

        private int minimum;
        private int maximum = 100;
        private int smallChange = 1;
        private int largeChange = 10;

        protected ScrollbarBase()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            jbInit();
        }

        public int Minimum
        {
            get { return minimum; }
            set { minimum = value; Invalidate(); }
        }

        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; Invalidate(); }
        }

        public int SmallChange
        {
            get { return smallChange; }
            set { smallChange = value; }
        }

        public int LargeChange
        {
            get { return largeChange; }
            set { largeChange = value; Invalidate(); }
        }

        public virtual int Value
        {
            get { return scrollValue; }
            set { scrollValue = value; Invalidate(); }
        }

        protected abstract void jbInit();

        protected abstract void MoveThumb(int position);

        protected abstract int GetThumbHeight();

        protected abstract void RecalculateScrollTop();

        protected override void OnMouseUp(MouseEventArgs e)
        {
            isScroll = false;
            isScrolling = false;
            base.OnMouseUp(e);
        }
    }
}
