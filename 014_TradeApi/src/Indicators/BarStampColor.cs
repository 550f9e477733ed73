using System.Drawing;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Описывает метку определенного бара, для изменения его цвета. Это позволяет визуально выделить бары с определенными свойствами и поведением.
    /// </summary>
    public sealed class BarStampColor : IBarStampElement
    {
        /// <summary>
        /// Возвращает тип метки бара.
        /// </summary>
        public BarStampType Type { get { return BarStampType.BarColor; } }

        /// <summary>
        /// Возвращает цвет бара на который он был необходимо заменить.
        /// </summary>
        public Color BarColor { get; private set; }

        /// <summary>
        /// Возвращает цвет фитилей бара на который он был необходимо заменить.
        /// </summary>
        public Color WicksColor { get; private set; }

        /// <summary>
        /// Возвращает смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.
        /// </summary>
        public int BarIndex { get; private set; }

        /// <summary>
        /// Создает экземпляр класса BarStampColor с цветом бара по умолчанию.
        /// </summary>
        /// <param name="barColor">Цвет бара</param>
        /// <param name="wicksColor">Цвет фитилей бара. Если установлено Empty название цвета, то используется цвет бара.</param>
        /// <param name="barIndex">Смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар</param>
        public BarStampColor(Color barColor, Color wicksColor, int barIndex)
        {
            // An empty wicksColor means the bar colour is also used for the wicks.
            this.BarColor = barColor;
            this.WicksColor = wicksColor;
            // BarIndex counts back from the current bar: 0 is the current bar and 1 is the
            // previous one.
            this.BarIndex = barIndex;
        }
    }
}
