/*
 * Draws and drives a horizontal scrollbar, keeping an integer Value and the thumb's pixel offset
 * in step. The Value setter clamps the number, raises ValueChanged and then Scroll, and repaints.
 * OnPaint first calls RecalculateScrollTop to turn Value into an offset, then paints the track and
 * thumb through ScrollbarPainter. Mouse input goes the other way: OnMouseDown and OnMouseMove set
 * the inherited drag flags and call MoveThumb, which turns a pointer X back into Value. The thumb
 * length from GetThumbHeight feeds both directions.
 */
using AdvancedControls;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace App.Runtime
{
    [ComponentName("AdvancedHorisontalScrollbar")]
    public class AdvancedHorisontalScrollbar : ScrollbarBase
    {
        /// <summary>
        /// Backing delegate for ValueChangedEvent; the Value setter invokes it directly after
        /// clamping.
        /// </summary>
        private EventHandler ValueChanged;
        /// <summary>
        /// Backing delegate for ScrollOccurred; it is invoked with EndScroll and the clamped value
        /// on every Value assignment.
        /// </summary>
        private ScrollEventHandler Scroll;

        public AdvancedHorisontalScrollbar()
            : base()
        {

        }

        protected override void jbInit()
        {
            Name = "AdvancedHorisontalScrollbar";
            // Default height of 8 pixels; turning AutoSize on later sets it to 6.
            Height = 8;
        }

        public event System.EventHandler ValueChangedEvent
        {
            // Adds without a lock: the loop builds the combined delegate from a snapshot and
            // installs it only if the field still holds that snapshot, retrying when another
            // thread changed it in between.
            add
            {
                EventHandler fixHandler = this.ValueChanged;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler combine = (EventHandler)Delegate.Combine(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.ValueChanged, combine, temp);
                }
                while (fixHandler != temp);
            }
            // Same retry loop with Delegate.Remove; removing a handler that was never added leaves
            // the list as it was.
            remove
            {
                EventHandler fixHandler = this.ValueChanged;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler remove = (EventHandler)Delegate.Remove(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.ValueChanged, remove, temp);
                }
                while (fixHandler != temp);
            }
        }

        public event System.Windows.Forms.ScrollEventHandler ScrollOccurred
        {
            // Same compare-and-swap retry as ValueChangedEvent, on the Scroll field.
            add
            {
                ScrollEventHandler fixHandler = this.Scroll;
                ScrollEventHandler temp;
                do
                {
                    temp = fixHandler;
                    ScrollEventHandler combine = (ScrollEventHandler)Delegate.Combine(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.Scroll, combine, temp);
                }
                while (fixHandler != temp);
            }
            remove
            {
                ScrollEventHandler fixHandler = this.Scroll;
                ScrollEventHandler temp;
                do
                {
                    temp = fixHandler;
                    ScrollEventHandler remove = (ScrollEventHandler)Delegate.Remove(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.Scroll, remove, temp);
                }
                while (fixHandler != temp);
            }
        }

        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
                // Height is forced only when AutoSize becomes true; turning it off keeps the
                // current height.
                if (base.AutoSize)
                {
                    Height = 6;
                }
            }
        }
        public override int Value
        {
            get
            {
                return scrollValue;
            }
            set
            {
                // Clamps to Minimum..Math.Max(Minimum, Maximum - LargeChange), so the thumb never
                // passes the last full page: with 0..100 and LargeChange 10, 95 becomes 90 and -5
                // becomes 0. When LargeChange exceeds the range, every input ends at Minimum.
                if (value > Maximum - LargeChange)
                {
                    scrollValue = Math.Max(Minimum, Maximum - LargeChange);
                }
                else if (value < Minimum)
                {
                    scrollValue = Minimum;
                }
                else
                {
                    scrollValue = value;
                }


                // Both events fire on every assignment, even when the clamped value equals the old
                // one; a handler that sets Value re-enters this setter.
                if (ValueChanged != null)
                {
                    ValueChanged(this, new EventArgs());
                }

                if (Scroll != null)
                {
                    Scroll(this, new ScrollEventArgs(ScrollEventType.EndScroll, scrollValue));
                }

                Refresh();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Recomputes scrollTop and ThumbHeight from Value first, so the thumb follows values
            // set from code.
            RecalculateScrollTop();
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            ScrollbarPainter.DrawBackground(e.Graphics, rect);
            // Below 17 pixels of width only the track is drawn; 17 is also the minimum thumb
            // length from GetThumbHeight.
            if (Width >= 17)
            {
                int scrollTop = this.scrollTop;
                // The hover colour is chosen when the pointer is anywhere in the parent's client
                // area on screen, not only over the thumb.
                bool mouseInForm = Parent.RectangleToScreen(Parent.ClientRectangle).Contains(Control.MousePosition);
                Rectangle scrollActiveRect = new Rectangle(scrollTop, 0, ThumbHeight, 7);

                if (mouseInForm)
                {
                    ScrollbarPainter.DrawThumb(e.Graphics, scrollActiveRect, ScrollbarPainter.ThumbState.Hover, false);
                }
                else
                {
                    ScrollbarPainter.DrawThumb(e.Graphics, scrollActiveRect, ScrollbarPainter.ThumbState.Normal, false);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Point eLocation = e.Location;
            int iScrollTop = scrollTop;

            // The hit box starts at row 1 and is 6 pixels tall, while the painted thumb starts at
            // row 0 and is 7 tall.
            Rectangle scrollActiveRect = new Rectangle(new Point(iScrollTop, 1), new Size(GetThumbHeight(), 6));
            if (scrollActiveRect.Contains(eLocation))
            {
                // Keeps the grab offset inside the thumb so a drag moves the thumb by the
                // pointer's motion instead of snapping its edge to the pointer.
                delta = eLocation.X - iScrollTop;
                isScroll = true;
            }
            else
            {
                if (eLocation.X > 0 && eLocation.X < Width)
                {
                    // MoveThumb ignores calls unless isScroll is set, so the flag is raised for
                    // this one call only; a track click moves the thumb to the click minus the
                    // stored delta without starting a drag.
                    isScroll = true;
                    MoveThumb(eLocation.X);
                    isScroll = false;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (isScroll)
            {
                // A press inside the thumb latches isScroll; the first move after it turns on
                // isScrolling, and from then on every move drags the thumb.
                isScrolling = true;
            }
            if (isScrolling)
            {
                MoveThumb(e.X);
            }
        }

        protected override void MoveThumb(int X)
        {
            //сколько всего поместиться в компонет данных
            int _Data = (Maximum - Minimum);
            //допустимый размер полосы прогресса
            int _Height = Width - GetThumbHeight();

            // Skips an empty or inverted range and a thumb as wide as the control, which also
            // keeps the division below from using zero.
            if ((isScroll) && (_Data > 0) && (_Height > 0))
            {
                int XX = X - delta;

                // Clamps the offset to 0..travel so the thumb stays inside the control.
                if (XX < 0)
                    scrollTop = XX = 0;
                else if (XX > _Height)
                    scrollTop = XX = _Height;
                else
                    scrollTop = X - delta;
                //получаем процент
                float f = Minimum + ((float)scrollTop / (float)_Height) * (Maximum - Minimum - LargeChange);
                // The thumb offset maps linearly to Minimum..Maximum-LargeChange. Example: width 200,
                // thumb 40 gives 160 px of travel. Offset 80 with Minimum 0, Maximum 100 and
                // LargeChange 10 gives 0.5*90=45.
                Value = (int)f;
            }
        }

        protected override int GetThumbHeight()
        {
            int Height = Width;
            // Length is the page's share of the range times the width: LargeChange 10 of 0..100
            // gives 20 pixels on a 200-pixel bar, and 8 on an 80-pixel bar, which the floor raises
            // to 17.
            int ThumprogHeight = (int)(((float)LargeChange / (float)(Maximum - Minimum)) * Height);

            if (ThumprogHeight > Height)
            {
                ThumprogHeight = Height;
            }
            // The floor applies after the width cap, so it wins on a control narrower than 17
            // pixels.
            if (ThumprogHeight < 17)
            {
                ThumprogHeight = 17;
            }

            return ThumprogHeight;
        }

        protected override void RecalculateScrollTop()
        {
            // An out-of-range Value is first pushed back through the setter, which clamps it,
            // fires both events and calls Refresh; the offset is then recomputed on the repaint
            // that follows.
            if (Value < Minimum || Value > Math.Max(Minimum, Maximum - LargeChange))
            {
                Value = scrollValue;
                return;
            }

            ThumbHeight = GetThumbHeight();
            //сколько можно расположить
            int maxTop = Width - ThumbHeight;
            //сколько всего nоместиться
            int _Data = Maximum - Minimum - LargeChange;
            float scrollTopPercent = 0f;
            // With no page left to scroll the thumb stays at 0. Example: Value 45 on 0..100 with
            // LargeChange 10, width 200 and thumb 20 gives 45/90 of 180, so scrollTop is 90.
            if (_Data > 0)
                scrollTopPercent = (float)(Value - Minimum) / (float)_Data;

            float scrollTopf = scrollTopPercent * maxTop;
            scrollTop = (int)scrollTopf;
        }
    }
}
