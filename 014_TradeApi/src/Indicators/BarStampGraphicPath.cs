using System.Drawing;
using System.Drawing.Drawing2D;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Описывает метку определённого бара используя графический путь. Это позволяет визуально выделить бары с определенными свойствами и поведением.
    /// </summary>
    public sealed class BarStampGraphicPath : IBarStampElement
    {
        /// <summary>
        /// Возвращает тип метки бара.
        /// </summary>
        public BarStampType Type { get { return BarStampType.GraphicPath; } }

        /// <summary>
        /// Возвращает графический путь для рисования на баре.
        /// </summary>
        public GraphicsPath GraphicsPath { get; private set; }

        /// <summary>
        /// Возвращает цвет рисунка.
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// Возвращает смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.
        /// </summary>
        public int BarIndex { get; private set; }

        /// <summary>
        /// Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположен рисунок.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Создает экземпляр класса BarStampGraphicPath.
        /// </summary>
        /// <param name="graphicsPath">Графический путь для рисования на баре.</param>
        /// <param name="color">Цвет рисунка.</param>
        /// <param name="barIndex">Смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар</param>
        /// <param name="value">Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположен рисунок.</param>
        public BarStampGraphicPath(GraphicsPath graphicsPath, Color color, int barIndex, double value)
        {
            // The path is stored by reference and passed on unchanged when the stamp is set.
            this.GraphicsPath = graphicsPath;
            this.Color = color;
            this.BarIndex = barIndex;
            // Value is the price anchor. Whether the drawing goes above or below it depends on the
            // indicator's settings.
            this.Value = value;
        }
    }
}
