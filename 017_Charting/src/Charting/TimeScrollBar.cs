using System;
using System.Collections;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AppCore;
using Localization;
using com.TalnoNor.Trading.util;

namespace Charting
{
    /// <summary>
    /// Класс, описывающий поведение полоски быстрой прокрутки графика
    /// </summary>
    public class TimeScrollBar : ChartElement
    {
        /// <summary>
        /// Перетаскивается ли ползунок или находится ли над скроллбаром курсор
        /// </summary>
        public bool IsHovered
        {
            // Stays true for the whole drag, even after the cursor has left the bar.
            get { return (mouseState == DragState2.dragging || stateMouseCursor == ChartDrawing.HoverState.cursorMove); }
        }

        /// <summary>
        /// Ширина одного бара на скроллбаре в пикселях
        /// </summary>
        private double scaleWX
        {
            get
            {
                // Returns exactly 1 when there are no bars or the visible window is wider than all
                // bars plus the right margin. CalcScrollPosition checks the same condition to
                // stretch the slider over the whole bar.
                if (Bars == null || Bars.Count == 0 || chart.MainWindow.BarWidth > Bars.Count + chart.BarsToRight)
                    return 1;
                // Width minus one pixel spread over all bars plus the empty bars on the right.
                // Example: width 501, 900 bars, 100 to the right gives 500 / 1000 = 0.5 px per
                // bar.
                return (rect.Width - 1) / ((double)Bars.Count + (double)chart.BarsToRight);
            }
        }
     
        /// <summary>
        /// Положение текущего видимого участка чарта в графике, включая баров справа
        /// </summary>
        /// <param name="window"></param>
        /// <param name="rightX"></param>
        /// <param name="leftX"></param>
        /// <returns></returns>
        protected virtual bool CalcScrollPosition(ChartWindow2 window, out int rightX, out int leftX)
        {
            if (Bars == null)
            {
                rightX = leftX = 0;
                return false;
            }

            double scaleWX = this.scaleWX;

            // Only the fallback case takes this path, not a real ratio of exactly 1.
            if (Bars.Count == 0 || chart.MainWindow.BarWidth > Bars.Count + chart.BarsToRight)
            {
                rightX = rect.Right;
                leftX = rect.Left;
            }
            else
            {
                // Example: Left 0, LastBarIndex 199, scale 0.5 gives right 101. With BarWidth 100,
                // left is 50.
                rightX = rect.Left + (int)Math.Round((window.LastBarIndex + 1) * scaleWX) + 1;
                leftX = rect.Left + (int)Math.Round((window.LastBarIndex - window.BarWidth) * scaleWX);
                if (leftX < rect.Left)
                    leftX = rect.Left;
            }
            
            return true;
        }

        /// <summary>
        /// Ширина маркера на скроллбаре
        /// </summary>
        private static int ScrollMarkerWidth = 20;

        /// <summary>
        /// Конструктор
        /// </summary>
        public TimeScrollBar(ChartCanvas chart)
        {
            _visible = true;
            receiveMouseEvent = true;
            this.chart = chart;
        }
        
        public override void Draw(System.Drawing.Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			if (!Visible || !_visible)
				return;

            // rect is rebuilt from bordRect on every draw, so the offsets below do not pile up
            // between frames.
            rect = bordRect;
		    if (window.PriceScale != null)
		    {
                // Keeps the bar from running under the price scale.
                bordRect.Width = rect.Width = window.ChartRect.Width - window.PriceScaleWidth + 1;
		    }

		    rect.X = window.ContentRectangle.X;
            rect.Width -= window.ContentRectangle.X;
            rect.Y += 8;
            rect.Height -= 9;

            if (!CalcScrollPosition(window, out int rightX, out int leftX))
                return;

            // Widens one pixel on each side per pass until the slider is at least 8 px wide, so it
            // stays grabbable when the visible part is tiny.
            while (rightX - leftX < 8)
            {
                rightX++;
                leftX--;
            }

            scrollRect = new Rectangle(leftX, rect.Top, rightX - leftX, 10);

            if (!_backgroundIsUsed)
                gr.FillRectangle
                (
                    _colorHorizontalScaleAxisFill, 
                    window.ChartRect.X, 
                    rect.Y, 
                    window.ChartRect.Width, 
                    rect.Height
                );
            ChartDrawing.DrawCenterTR(gr, scrollRect, stateMouseCursor, false);
        }
		
		#region Методы управления

	    private bool IsMouseBesideSlider(Point cursor)
	    {
            if (!Visible || mouseState == DragState2.dragging || !bordRect.Contains(cursor))
                return false;

            // && binds tighter than ||, so this reads as "left of the slider" or "right of it but
            // within the bar width".
            return cursor.X > 0 && cursor.X < scrollRect.X || cursor.X > scrollRect.X + scrollRect.Width && cursor.X < rect.Width;
	    }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            _colorHorizontalScaleAxisFill = ThemeProvider.ThemeManager().CurrentTheme.Chart_TimeScaleBackColorBrush;
        }

	    /// <summary>
		/// Вчислить положение соотв-е клику мышью
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		protected virtual double calci1(int x)
		{
			// Truncates to a whole bar index. Example: Left 0, scale 0.5, x 101 gives 202.
			return (int)((x - rect.Left) / scaleWX);
		}

		/// <summary>
		/// Вычислить положение окна после смещения на +-1 бар, при двигании окна мышью
		/// </summary>
		/// <param name="leftArrowClick"></param>
		/// <returns></returns>
		protected virtual double calcShiftByArrow(bool leftArrowClick)
		{
            // The step is a thirtieth of the visible bars, at least one. Example: 90 visible bars
            // shift by 3.
            double step = chart.MainWindow.BarWidth / 30d;
			if (step < 1)
				step = 1;

            return Math.Round(chart.MainWindow.LastBarIndex + (leftArrowClick ? -step : step));
		}

		/// <summary>
		/// Вычислить положение окна после прокрутки колесиком мыши
		/// </summary>
		/// <param name="delta"></param>
		/// <returns></returns>
		protected virtual double calcShiftByWheel(int delta)
		{
			if (Bars == null)
				return chart.MainWindow.LastBarIndex;

            // A thirtieth of the scrollable range, scaled by wheel notches of 120. Example: 1000
            // bars, 20 to the right, 120 visible gives 30 per notch; delta -240 gives -60.
            int step = (int)((Bars.Count + chart.BarsToRight - chart.MainWindow.BarWidth) / 30d);
			step = (step != 0 ? step : 1) * delta / 120;
			// A result of zero is replaced by one bar in the wheel's direction, so a wheel event
			// always moves the window.
			if (step == 0)
				step = delta < 0 ? -1 : 1;
            return chart.MainWindow.LastBarIndex + step;
		}

	    public override bool ProcessMouseMove(ChartMouseEventArgs e)
	    {
            if (!receiveMouseEvent)
                return false;

            OldMouseLocation = e.Location;

            bool res = false;

	        ChartDrawing.HoverState oldMouseCursorState;
            if (mouseState == DragState2.dragging)
	        {
	            // Subtracting the grab offset keeps the point where the slider was grabbed under
	            // the cursor, instead of letting its edge jump to the cursor.
	            double i1_ = calci1(e.X - mouseDragXOffset);
                if (chart.CheckAndSeti1(i1_, false, null, null, false))
                    e.Handled = true;
            }

            oldMouseCursorState = ChartDrawing.HoverState.cursorDefined;
            // While dragging, the move cursor is kept even outside the bar.
            if(rect.Contains(e.X, e.Y) || mouseState == DragState2.dragging)
            {
                oldMouseCursorState = ChartDrawing.HoverState.cursorMove;
                res = true;
            }

            if (oldMouseCursorState != stateMouseCursor)
	        {
                stateMouseCursor = oldMouseCursorState;
                e.Handled = true;
            }

	        var ch = chart as AdvancedChart2;
	        if (ch != null)
	        {
                // The side panel appears only while the cursor is over the track beside the slider
                // and no drag is running. It then previews the position under the cursor.
                ch.SidePanel.Visible = IsMouseBesideSlider(e.Location);
                if (ch.SidePanel.Visible && ch.CheckAndSeti1(calci1(e.X), false, ch.SidePanel.Window, ch.SidePanel.ScrollBar.Bars, false))
	                e.Handled = true;
            }

	        return res;
        }

        public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
            if (!receiveMouseEvent || e.Button != MouseButtons.Left)
				return false;

			bool handled = bordRect.Contains(e.X, e.Y);//if click inside panel

            bool pointScrollRect = scrollRect.Contains(e.X, e.Y);//if click inside graphics

			//process scrollbar
            if (scrollRect.Contains(e.X, e.Y))
                mouseState = DragState2.dragging;
            else
                mouseState = DragState2.Default;

		    MouseLocation = e.Location;

			// Measured from the right edge because, while dragging, calci1 of the adjusted x
			// becomes the last visible bar index.
			mouseDragXOffset = e.Location.X - (scrollRect.Right - 1);

            // A click on the track outside the slider jumps straight there and never starts a
            // drag.
            if (rect.Contains(e.Location) && !pointScrollRect)
			{
				double i1_ = calci1(e.X);
                if (chart.CheckAndSeti1(i1_, false, null, null, false))
                    e.Handled = true;
                mouseState = DragState2.Default;
				handled = true;
            }

			return handled;
		}

        public override bool ProcessMouseUp(ChartMouseEventArgs e)
		{
            base.ProcessMouseUp(e);
            // Returning false leaves the release available to other elements.
            mouseState = DragState2.Default;
			return false;
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
            base.ProcessMouseLeave(e);

            stateMouseCursor = ChartDrawing.HoverState.cursorDefined;
            mouseState = DragState2.Default;
		}

		public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            if (!receiveMouseEvent)
                return false;

            // The wheel scrolls only with the modifier state the scroll mode asks for; otherwise
            // the event is passed on.
            if ((Utils.ChartWheelScrollMode == WheelScrollMode.WithShift && Control.ModifierKeys != Keys.Shift) ||
                (Utils.ChartWheelScrollMode == WheelScrollMode.Plain && Control.ModifierKeys == Keys.Shift))
                return false;

            double i1 = calcShiftByWheel(e.Delta);
            chart.CheckAndSeti1(i1, false, null, null, false);

			return true;
		}
		#endregion

        #region Public properties

        /// <summary>
        /// Список панелей ПАНЕЛИ СВОЙСТВ
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                return base.Properties;
            }
        }

        /// <summary>
        /// Обработчик изменений в панели свойств графика
        /// </summary>
        /// <param name="properties"></param>
        public override void callBack(ArrayList properties)
        {
        }

        #endregion

        /// <summary>
        /// Координаты прямоугольника ползунка скролла.
        /// </summary>
        internal protected Rectangle scrollRect;
        /// <summary>
        /// Прямоугольник, в котором расположена полоза скроллинга, не включая надписи
        /// </summary>
        internal protected Rectangle rect;

        private ChartCanvas chart;
        private Rectangle bordRect;
        private Point OldMouseLocation;
        private ChartDrawing.HoverState stateMouseCursor;
        private DragState2 mouseState;
        private Point MouseLocation;
        private int mouseDragXOffset;
        private bool _visible;
        private bool receiveMouseEvent;
        private bool _backgroundIsUsed;
        private Brush _colorHorizontalScaleAxisFill;
    }
}
