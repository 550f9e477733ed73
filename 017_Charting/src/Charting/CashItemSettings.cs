namespace Charting
{
    public class CashItemSettings
    {

        #region Fields

        public bool AllLargeVolumePriceLevel { get; set; }
        public bool GetCellData { get; set; }
        protected internal static bool isOptionEnabled;
        public bool IsProfileLoadMode { get; set; }
        public double ProfilePipSizeInCurrency { get; set; }
        public bool ShowWeekSeparators { get; set; }
        public static bool VolumeDotsWhenVolumeLoadingLimited { get; set; }

        #endregion

        #region Fields

        public double CustomBuyAmount { get; set; }
        public double CustomSellAmount { get; set; }
        public double CustomTotalAmount { get; set; }
        public bool DrawTicks { get; set; }
        public bool EnableVolHistDrawer { get; set; }
        public com.TalnoNor.Trading.cash.VolumeMode RawVolumeColoringMode { get; set; }
        public DataMode SeriesDataType { get; set; }

        #endregion

        #region Fields

        public double CustomVolumeAmount { get; set; }
        public DataMode ScaleType { get; set; }
        public bool ShowColoring { get; set; }
        public bool ShowProfile { get; set; }
        public bool UseTicksData { get; set; }
        public com.TalnoNor.Trading.cash.VolumeMode VolumeMode { get; set; }

        #endregion

        #region Fields the code above uses

        public DataMode DataMode { get; set; }

        #endregion
    }
}
