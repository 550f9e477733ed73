using System.Drawing;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Описывает метку определенного бара, используя изображение. Это позволяет визуально выделить бары с определенными свойствами и поведением.
    /// </summary>
    public sealed class BarStampImage : IBarStampElement
    {
        /// <summary>
        /// Возвращает тип метки бара.
        /// </summary>
        public BarStampType Type { get { return BarStampType.Image; } }

        /// <summary>
        /// Возвращает изображение, которое будет отображено на баре.
        /// </summary>
        public Image Image { get; private set; }

        /// <summary>
        /// Возвращает смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.
        /// </summary>
        public int BarIndex { get; private set; }

        /// <summary>
        /// Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположено изображение.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Создает экземпляр класса BarStampImage.
        /// </summary>
        /// <param name="image">Изображение, которое будет отображено на баре.</param>
        /// <param name="barIndex">Смещение бара, к которому необходимо применить текущие данные. 0 = текущий бар.</param>
        /// <param name="value">Уровень цены в точке, выше или ниже которой, в зависимости от настроек, расположено изображение.</param>
        public BarStampImage(Image image, int barIndex, double value)
        {
            // The image is stored by reference and handed to the indicator as is when the stamp is
            // set.
            this.Image = image;
            this.BarIndex = barIndex;
            // Value is the price anchor. Placement above or below it depends on the settings.
            this.Value = value;
        }
    }
}
