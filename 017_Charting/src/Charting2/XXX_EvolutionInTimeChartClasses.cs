/*
 * Holds two small formatting classes. PlainValueAxis prints axis values with the default
 * double-to-string conversion. SeriesLabelFormatter builds the crosshair Y text from the scale
 * units in the stored settings and falls back to the base formatting when no instrument is given.
 */
using Charting;

namespace Charting2
{
	/// <summary>
	/// Кастомная ось Y
	/// </summary>
	internal class PlainValueAxis : VerticalScaleRenderer
    {
        public PlainValueAxis(ChartScaleSettings settings) :
			base(settings)
		{ }

		/// <summary>
		/// The default double.ToString is used for all values, regardless of the axis argument.
		/// </summary>
		protected override string FormatValue(double value, AxisKind axis = AxisKind.Price)
		{
			return value.ToString();
		}
	}

    /// <summary>
    /// Кастомный планнер
    /// </summary>
    public partial class SeriesLabelFormatter : PriceScaleMarker
    {
        public SeriesLabelFormatter(Charting.ChartControl chart, CashItemSettings chartSettings) :
            base(chart)
        {
            this.chartSettings = chartSettings;
        }

        /// <summary>
        /// Возвращает строку для отображения Y координаты на курсоре
        /// </summary>
        protected override string GetFormattedY(int index, double dataX, GAIB instrument)
        {
            // Without an instrument, the base formatting is used.
            if (instrument == null)
            {
                return base.GetFormattedY(index, dataX, instrument);
            }

            string currentValue = string.Empty;
            // Null settings are read as mode 0.
            DataMode balanceScaleUnits = (DataMode)(chartSettings != null ? (int)chartSettings.ScaleUnits : 0);

            switch (balanceScaleUnits)
            {
                // Cурс/Курс
                case DataMode.Currency:
                    {
                        // The value is first rounded to the instrument's point size, then
                        // formatted by the instrument.
                        double pixelSizeRoundedValue = instrument.RoundPriceToNearestPointSize(dataX);
                        currentValue = instrument.formatPrice(pixelSizeRoundedValue, true);
                    }
                    break;
                // %
                case DataMode.Percent:
                    // Two decimals with the current culture's group separator plus a percent sign;
                    // 12.345 gives "12.35%" under en-US.
                    currentValue = string.Format("{0}%", dataX.ToString("N2"));
                    break;
                // $
                case DataMode.Dollars:
                    if (chartSettings != null)
                    {
                        // Converted with the settings' CurrencyConverter, then rounded and
                        // formatted by the instrument; with null settings the result stays empty.
                        double converted = chartSettings.CurrencyConverter.Convert(dataX);
                        currentValue = instrument.formatPrice(instrument.roundPrice(converted), true);
                    }
                    break;
            }

            // Any other mode returns an empty string.
            return currentValue;

        }

        #region Fields

        protected internal CashItemSettings chartSettings;

        #endregion
    }
}
