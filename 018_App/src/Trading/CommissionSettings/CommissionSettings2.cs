namespace Trading.CommissionSettings
{
    /// <summary>
    /// Представляет основные параметры расчета комиссии в заявке
    /// </summary>
    public class CommissionSettings2 
    {
        
        /// <summary>
        /// Тип инструмента по которому рассчитывается комиссия
        /// </summary>
        public com.TalnoNor.Trading.cache.Comissions.CommissionTypes CommissionType
        {
            // Plain backing-field property with no validation, so any enum value, including one
            // not defined, is stored as is.
            get { return commissionType; }
            set { commissionType = value; }
        }
        private com.TalnoNor.Trading.cache.Comissions.CommissionTypes commissionType;

        /// <summary>
        /// Действие под которое требуется рассчитать комиссию(Заявка/Сделка)
        /// </summary>
        public com.TalnoNor.Trading.cache.Comissions.CommissionOpearationType OperationType
        {
            get { return operationType; }
            set { operationType = value; }
        }
        private com.TalnoNor.Trading.cache.Comissions.CommissionOpearationType operationType;

        /// <summary>
        /// Расчетная комиссия
        /// </summary>
        public System.Collections.Generic.List<com.TalnoNor.Trading.cache.Comissions.ComissionItems.RevenueCommissionEntryItem> Entries
        {
            // Entries is not created here and starts as null, so callers must assign a list before
            // iterating it.
            get { return entries; }
            set { entries = value; }
        }
        private System.Collections.Generic.List<com.TalnoNor.Trading.cache.Comissions.ComissionItems.RevenueCommissionEntryItem> entries;

        /// <summary>
        /// Объем под который требуется рассчитать комиссию
        /// </summary>
        public double BaseRate
        {
            // Stored without range checks; zero or negative values pass through unchanged.
            get { return baseRate; }
            set { baseRate = value; }
        }
        private double baseRate;

        /// <summary>
        /// Коэффициент
        /// </summary>
        public double PriceFactor { get; set; } = 1;

        /// <summary>
        /// Коэффициент который передается с сервера в текущую валюту
        /// </summary>
        public double VolumeFactor { get; set; } = 1;

        /// <summary>
        /// Принадлежность к класу с включением в объем
        /// </summary>
        public bool IncludeVat
        {
            get { return includeVat; }
            set { includeVat = value; }
        }
        private bool includeVat;

        /// <summary>
        /// Признак включения в расчет комиссии
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Признак вычитания комиссии
        /// </summary>
        public bool RoundResult { get; set; } = true;

        /// <summary>
        /// Курс для перевода экв объема в текущую валюту
        /// </summary>
        public double DiscountFactor { get; set; } = 1;

        /// <summary>
        /// Курс для перевода экв объема в текущую валюту
        /// </summary>
        public double TaxFactor { get; set; } = 1;
    }
}
