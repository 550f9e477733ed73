using System.Drawing;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Описывает метку определенного бара, используя примитивную фигуру. Это позволяет визуально выделить бары с определенными свойствами и поведением.
    /// </summary>
    public sealed class BarStampPrimitiveFigure : IBarStampElement
    {
        /// <summary>
        /// Возвращает тип метки бара.
        /// </summary>
        public BarStampType Type { get { return BarStampType.PrimitiveFigure; } }

        /// <summary>
        /// Возвращает тип фигуры.
        /// </summary>
        public PrimitiveFigure Figure { get; private set; } = PrimitiveFigure.Circle;

        /// <summary>
        /// Возвращает цвет фигуры.
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// Возвращает смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.
        /// </summary>
        public int BarIndex { get; private set; }

        /// <summary>
        /// Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположена фигура.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Создает экземпляр класса BarStampPrimitiveFigure.
        /// </summary>
        /// <param name="color">Цвет фигуры.</param>
        /// <param name="barIndex">Смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.</param>
        /// <param name="value">Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположена фигура.</param>
        /// <param name="figure">Тип фигуры.</param>
        public BarStampPrimitiveFigure(Color color, int barIndex, double value,
            PrimitiveFigure figure = PrimitiveFigure.Circle)
        {
            // The figure defaults to Circle when no figure is given.
            this.Color = color;
            this.Figure = figure;
            this.BarIndex = barIndex;
            // Value is the price level the figure is placed against. BarIndex 0 is the current
            // bar.
            this.Value = value;
        }
    }
}
