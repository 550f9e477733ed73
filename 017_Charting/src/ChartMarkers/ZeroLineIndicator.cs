using System;
using System.Drawing;
using AppCore;
using Charting;

namespace ChartMarkers
{
    /// <summary>
    /// Класс для индикаторра CumulativePlChar.
    /// </summary>
    public class ZeroLineIndicator : ColumnsRenderer
    {
        #region PRIVATE MEMBERS

        private PriceSeries serie;

        private Pen barGreenPen;

        #endregion PRIVATE MEMBERS

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ZeroLineIndicator(PriceSeries serie)
        {
            this.serie = serie;
        }

        /// <summary>
        /// Рисует график.
        /// </summary>
        /// <param name="gr">Графические данные из окна.</param>
        /// <param name="window">Окно.</param>
        /// <param name="windowsContainer">Контейнер окон.</param>
        /// <param name="advParams">Дополнительные параметры.</param>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, Object advParams = null)
        {
            if (!Visible) return;

            // The zero line spans this renderer's Rectangle, not the window content area.
            Int32 y = (Int32)window.Coordinates.ValueToY(0d);
            // barGreenPen is only set in ThemeChanged, so ThemeChanged must run before the first
            // draw.
            gr.DrawLine(barGreenPen, Rectangle.Left, y, Rectangle.Right, y);

            base.Draw(gr, window, windowsContainer, advParams);
        }

        /// <summary>
        /// Находит минимальное и максимальное значения гистограммы.
        /// </summary>
        /// <param name="min">Минимальное значение.</param>
        /// <param name="max">Максимальное значение.</param>
        /// <param name="window">Окно.</param>
        /// <returns>Флаг успешного поиска мин-макс.</returns>
        public override Boolean FindMinMax(out Double min, out Double max, ChartWindow2 window)
        {
            min = Double.MaxValue;
            max = Double.MinValue;

            if (serie == null || serie.Count == 0 || serie.Length == 0) return false;

            for (Int32 i = 0; i < serie.Count; i++)
            {
                // Column 0 is skipped, so only columns 1 and up count toward the range.
                for (Int32 j = 1; j < serie.Length; j++)
                {
                    Double val = serie.GetValue(i, j);
                    min = Math.Min(min, val);
                    max = Math.Max(max, val);
                }
            }

            // The range is made symmetric around zero so the zero line sits mid-height. Example:
            // data from −30 to 80 gives a range of −80 to 80.
            Double maximum = Math.Max(Math.Abs(min), Math.Abs(max));

            min = -maximum;
            max = maximum;

            return true;
        }

        protected override Single GetX(Int32 index, Int32 level, Single widthCandle, Single widthBetweenCandles, ChartWindow2 window)
        {
            // Even levels use column slot 2 and odd levels use slot 1. Each index takes
            // (bars.Length − 1) candle widths plus one gap.
            Int32 j = (level % 2 == 0) ? 2 : 1;

            return Rectangle.X + window.ScrollOffset - widthBetweenCandles - widthCandle + ((bars.Length - 1) * widthCandle + widthBetweenCandles) * index + widthBetweenCandles + widthCandle * (j - 1);
        }

        /// <summary>
        /// Устанвливает новую тему пользовательского интерфейса.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // A new pen is created on each theme change; the old one is disposed first.
            if (barGreenPen != null) barGreenPen.Dispose();
            barGreenPen = new Pen(ThemeProvider.ThemeManager().Resources.AccountPerformance_AgregatePlChartZeroLineColor, 1);
        }
    }
}
