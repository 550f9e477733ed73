using System.Drawing;
using Runtime.Script;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Облако с цветовым градиентом между линиями.
    /// </summary>
    public sealed class Cloud
    {
        /// <summary>
        /// cloudIndex is the cloud's position in Clouds. All calls to the indicator identify the
        /// cloud by this index.
        /// </summary>
        CSharpIndicator indicator;
        int cloudIndex;
        /// <summary>
        /// Colours are kept as ARGB integers, the form the indicator calls expect.
        /// </summary>
        int iColor1, iColor2;
        double value1, value2;
        int timeShift;
        double valueShift;
        GradientMode gradientMode;

        /// <summary>
        /// Задает значения облака
        /// </summary>
        /// <param name="value1">Значение облака 1</param>
        /// <param name="value2">Значение облака 2</param>
        /// <param name="offset">Смещение бара на котором задается значение облака</param>
        public void Set(double value1, double value2, int offset = 0)
        {
            this.value1 = value1;
            this.value2 = value2;
            indicator.SetCloud(cloudIndex, offset, value1, value2, iColor1, iColor2, gradientMode, timeShift);
        }

        /// <summary>
        /// Цвет градиента облака когда значение 1 облака выше чем значение 2
        /// </summary>
        public Color ColorAscending
        {
            get
            {
                return Color.FromArgb(iColor1);
            }
            set
            {
                // Both colours are pushed together, so changing one colour resends the other
                // unchanged.
                iColor1 = value.ToArgb();
                indicator.SetCloudColors(cloudIndex, iColor1, iColor2);
            }
        }

        /// <summary>
        /// Цвет градиента облака когда значение 1 облака ниже чем значение 2
        /// </summary>
        public Color ColorDescending
        {
            get
            {
                return Color.FromArgb(iColor2);
            }
            set
            {
                iColor2 = value.ToArgb();
                indicator.SetCloudColors(cloudIndex, iColor1, iColor2);
            }
        }

        /// <summary>
        /// Метод градиента цвета: линейный или экпоненцальный
        /// </summary>
        public GradientMode GradientMode
        {
            get
            {
                return gradientMode;
            }
            set
            {
                // The new mode is stored first, then pushed to the indicator, so the getter and
                // later Set calls agree with it.
                gradientMode = value;
                indicator.SetCloudGradient(cloudIndex, gradientMode);
            }
        }

        /// <summary>
        /// Смещение значения 2 во времени
        /// </summary>
        public int TimeShift
        {
            get
            {
                return timeShift;
            }
            set
            {
                // The shift is stored locally and also sent to the indicator. Set() also passes
                // this value on every call.
                timeShift = value;
                indicator.SetCloudTimeShift(cloudIndex, timeShift);
            }
        }

        /// <summary>
        /// Смещение значения 2 по вертикали
        /// </summary>
        public double ValueShift
        {
            get
            {
                return valueShift;
            }
            set
            {
                // This setter is the only place the vertical shift is sent. Set() does not resend
                // it.
                valueShift = value;
                indicator.SetCloudValueShift(cloudIndex, valueShift);
            }
        }

        /// <summary>
        /// The constructor only stores the settings. Nothing is sent to the indicator until a
        /// setter or Set() is called.
        /// </summary>
        internal Cloud(CSharpIndicator indicator, int index, GradientMode gradientMode, Color color1, Color color2)
        {
            this.indicator = indicator;
            cloudIndex = index;
            this.gradientMode = gradientMode;
            iColor1 = color1.ToArgb();
            iColor2 = color2.ToArgb();
        }
    }
}
