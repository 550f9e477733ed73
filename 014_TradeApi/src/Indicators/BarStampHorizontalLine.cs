using System.Drawing;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Описывает горизотнтальную линию применяемую индикатором на баре. Это позволяет визуально выделить бары с определенными свойствами и поведением.
    /// </summary>
    public sealed class BarStampHorizontalLine : IBarStampElement
    {
        /// <summary>
        /// Возвращает тип метки бара.
        /// </summary>
        public BarStampType Type { get { return BarStampType.HorizontalLine; } }

        /// <summary>
        /// Возвращает цвет горизонтальной линии.
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// Возвращает смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.
        /// </summary>
        public int BarIndex { get; private set; }

        /// <summary>
        /// Уровень цены в точке, где будет отображаться горизонтальная линия.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Создает экземпляр класса BarStampHorizontalLine.
        /// </summary>
        /// <param name="color">Цвет линии.</param>
        /// <param name="barIndex">Смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар</param>
        /// <param name="value">Уровень цены в точке, где будет отображаться горизонтальная линия.</param>
        public BarStampHorizontalLine(Color color, int barIndex, double value)
        {
            // The line is drawn at the price level Value on the bar that is BarIndex bars back.
            this.Color = color;
            this.BarIndex = barIndex;
            // Value is in price units, not pixels.
            this.Value = value;
        }
    }
}
