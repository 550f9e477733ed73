/*
 * Carries nine display strings describing a data source, set and read through plain properties.
 * CreateNotAvailable gives an instance in which every property holds the same translated
 * not-available text, and DataSourceTracker.GetInfo returns it when no calculator is available.
 */
namespace App.DataSource
{
    /// <summary>
    /// Класс-обёртка для отображения информации от DATA_SOURCE, используемый всплывашкой
    /// </summary>
    public class DataSourceInfo
    {
        /// <summary>
        /// Each property only wraps its backing field, with no validation;
        /// DataSourceTracker.GetInfo fills them from calculator text methods whose names differ
        /// from these, e.g. DataSourceType receives LastPriceText().
        /// </summary>
        public string DataSourceType { get => _dataSourceType; set => _dataSourceType = value; }
        public string DataSourceName { get => _dataSourceName; set => _dataSourceName = value; }
        public string DataTelroNextus { get => _dataTelroNextus; set => _dataTelroNextus = value; }
        public string DataSourceSource { get => _dataSourceSource; set => _dataSourceSource = value; }
        public string DataSourceFrequency { get => _dataSourceFrequency; set => _dataSourceFrequency = value; }
        public string DataSourceDelay { get => _dataSourceDelay; set => _dataSourceDelay = value; }
        public string DataSourceProvider { get => _dataSourceProvider; set => _dataSourceProvider = value; }
        public string DataSourceCurrency { get => _dataSourceCurrency; set => _dataSourceCurrency = value; }
        public string DataSourceExchange { get => _dataSourceExchange; set => _dataSourceExchange = value; }

        private string _dataSourceType;
        private string _dataSourceName;
        private string _dataTelroNextus;
        private string _dataSourceSource;
        private string _dataSourceFrequency;
        private string _dataSourceDelay;
        private string _dataSourceProvider;
        private string _dataSourceCurrency;
        private string _dataSourceExchange;

        /// <summary>
        /// Translates the general.N_A key once and reuses that string for all nine properties, so
        /// no property is left null.
        /// </summary>
        public static DataSourceInfo CreateNotAvailable()
        {
            string n = global::Charting.Localization2.Translate("general.N_A");
            return new DataSourceInfo()
            {
                DataSourceType = n,
                DataSourceName = n,
                DataTelroNextus = n,
                DataSourceSource = n,
                DataSourceFrequency = n,
                DataSourceDelay = n,
                DataSourceProvider = n,
                DataSourceCurrency = n,
                DataSourceExchange = n
            };
        }
    }
}
