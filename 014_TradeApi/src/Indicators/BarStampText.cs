using System.Drawing;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Описывает метку определённого бара, используя текст. Это позволяет визуально выделить бары с определенными свойствами и поведением.
    /// </summary>
    public sealed class BarStampText : IBarStampElement
    {
        /// <summary>
        /// Возвращает тип метки бара.
        /// </summary>
        public BarStampType Type { get { return BarStampType.Text; } }

        /// <summary>
        /// Возвращает текст отображаемый на баре.
        /// </summary>
        public string Text { get; private set; }
            
        /// <summary>
        /// Возвращает шрифт текста.
        /// </summary>
        public Font Font { get; private set; }

        /// <summary>
        /// Возвращает цвет текста.
        /// </summary>
        public Color ForeColor { get; private set; }

        /// <summary>
        /// Возвращает цвет фона текста.
        /// </summary>
        public Color BackColor { get; private set; }

        /// <summary>
        /// Возвращает смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.
        /// </summary>
        public int BarIndex { get; private set; }

        /// <summary>
        /// Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположен текст.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// создает экземпляр класса BarStampText с указанными параметрами.
        /// </summary>
        /// <param name="text">Текст отображаемый на баре</param>
        /// <param name="font">Шрифт текста</param>
        /// <param name="foreColor">Цвет текста. Специфичный диапазон значений для переданного 
        /// значения цвета может отличаться в зависимости от настроек типа метки бара для конкретного индикатора.</param>
        /// <param name="backColor">Цвет фона текста. Специфичный диапазон значений для переданного 
        /// значения цвета может отличаться в зависимости от настроек типа метки бара для конкретного индикатора.</param>
        /// <param name="barIndex">Смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.</param>
        /// <param name="value">Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположен текст.</param>
        public BarStampText(string text, Font font, Color foreColor, Color backColor, int barIndex, double value)
        {
            // Text and font are stored as given and passed on unchanged in BarStamps.Set.
            this.Text = text;
            this.Font = font;
            this.ForeColor = foreColor;
            // The accepted colour range can depend on the indicator's bar-stamp settings.
            this.BackColor = backColor;
            this.BarIndex = barIndex;
            // Value is the price anchor. BarIndex 0 is the current bar.
            this.Value = value;
        }
    }
}
