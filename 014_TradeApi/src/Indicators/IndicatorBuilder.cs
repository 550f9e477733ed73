using TradeApi.ToolBelt;

namespace TradeApi.Indicators
{
	/// <summary>
	/// Описывает базовый класс для создания индикатора (BaseScript)
	/// </summary>
	public class IndicatorBuilder : BaseScript
    {
        #region Properties ********************************
        Lines lines;
        /// <summary>
        /// Управление видом и параметрами линий
        /// </summary>
        public Lines Lines { get { return lines; } }

        Clouds clouds;
        /// <summary>
        /// Управление облаками между линиями
        /// </summary>
        public Clouds Clouds { get { return clouds; } }

        Thresholds thresholds;
        /// <summary>
        /// Управление видом и параметрами пороговых линий
        /// </summary>
        public Thresholds Thresholds { get { return thresholds; } }
        BarStamps barStamps;
        /// <summary>
        /// Управление признаками баров
        /// </summary>
        public BarStamps BarStamps { get { return barStamps; } }

        Chart currentChart;

        /// <summary>
        /// График на котором отображается текущий бар
        /// </summary>
        public Chart ChartSource
        {
            // Returns null while no scripts cache or main chart exists, so callers must check for null before use.
            get
            {
                var cs = ScriptCache.Indicator?.MainChart;
                if (cs == null)
                    return null;
                // The Chart wrapper is cached and rebuilt only when the main chart object changes.
                if (currentChart == null)
                    currentChart = new Chart(cs, this, currentInternalInstrument);
                else if (currentChart.ChartStrategy != cs)
                {
                    // The old wrapper is disposed before being replaced, so that it does not stay
                    // attached to the previous chart.
                    ((System.IDisposable)currentChart).Dispose();
                    currentChart = new Chart(cs, this, currentInternalInstrument);
                }
                return currentChart;
            }
        }

        /// <summary>
        /// Короткое имя скрипта, которое отображается в первой колонке окна опций
        /// </summary>
        public string ScriptShortName
        {
            // Without a scripts cache, the getter returns an empty string and the setter does
            // nothing.
            get
            {
                if (ScriptCache.Indicator != null)
                    return ScriptCache.Indicator.GetIndicatorShortName();
                return "";
            }
            set
            {
                if (ScriptCache.Indicator != null)
                    ScriptCache.Indicator.SetIndicatorShortName(value);
            }
        }
        #endregion
        #region Methods ***********************************
        /// <summary>
        /// Указывание количества знаков после запятой для отображения операционной цены при работе в режиме DataWindow
        /// </summary>
        /// <param name="digits">Количество знаков после запятой для отображения операционной цены</param>
        public void SetIndicatorsDigits(int digits)
        {
            // The call is silently ignored when no scripts cache exists yet.
            if (ScriptCache.Indicator != null)
                ScriptCache.Indicator.IndicatorsDigits = digits;
        }
        #endregion

        /// <summary>
        /// All four collections are bound to this instance at construction, so they exist before
        /// any script code runs.
        /// </summary>
        public IndicatorBuilder()
        {
            lines = new Lines(this);
            clouds = new Clouds(this);
            thresholds = new Thresholds(this);
            barStamps = new BarStamps(this);

        }
    }
}
