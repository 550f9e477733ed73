using System.Drawing;
using Runtime.Script;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Маркеры линии индикатора.
    /// </summary>
	public sealed class Markers
    {
        private int lineIndex;
        CSharpIndicator indicator;

        /// <summary>
        /// Очищает все маркеры линии.
        /// </summary>
        public void Clear()
        {
            // Removes the markers of this line only, on every bar.
            indicator.ClearMarkers(lineIndex);
        }


        /// <summary>
        /// Удаляет маркер линии.
        /// </summary>
        /// <param name="offset">Смещение бара, на котором необходимо удалить маркер линии. 0 - текущий бар.</param>
        private void Remove(int offset = 0, int to = 0)
        {
            indicator.RemoveMarker(lineIndex, offset, Color.Empty);
        }

        /// <summary>
        /// Устанавливает маркер линии в точке пересечении с текущим баром. 
        /// </summary>
        /// <param name="color">Цвет маркера.</param>
        /// <param name="offset">Смещение бара, на котором необходимо установить маркер линии. 0 - текущий бар.</param>
        public void Set(Color color, int offset = 0)
        {
            // A marker is placed where this line crosses the bar. Offset 0 is the current bar.
            indicator.SetMarker(lineIndex, offset, color);
        }

        internal Markers(int lineIndex, CSharpIndicator indicator)
        {
            // lineIndex must match the owning IndicatorLine so that markers go to that line.
            this.lineIndex = lineIndex;
            this.indicator = indicator;
        }
    }
}
