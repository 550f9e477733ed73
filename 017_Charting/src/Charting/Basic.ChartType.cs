using __n3008c09e64ffbb286ccb09ac;
using ChartDataType = __n769bd89d87ef98146d31cb91.__n850a66e4a98dfda9190cdab0;

namespace Charting
{
    /// <summary>
    /// Utilities for chart data types
    /// </summary>
    public partial class ChartDataTypeResolver
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="typeEnum"></param>
        public ChartDataTypeResolver(ChartDataType typeEnum)
        {
            fbm = typeEnum;
        }

        /// <summary>
        /// Default history type for the data type
        /// </summary>
        public int DefaultHistoryType
        {
            get
            {
                return GetHistoryType(fbm, null);
            }
        }

        /// <summary>
        /// Gets the history type for the chart data type
        /// </summary>
        /// <param name="ChartDataType"></param>
        /// <param name="ins"></param>
        /// <returns></returns>
        public static int GetHistoryType(ChartDataType ChartDataType, Instrument ins = null)
        {
            // Only the tick type depends on the instrument; any type not listed maps to 0.
            switch (ChartDataType)
            {
                case ChartDataType.Tick:                        
                    if (ins != null)
                    {
                        return ins.DefaultChartHistoryType;
                    }
                    return 0;
                case ChartDataType.Minute:
                    return 1;
                case ChartDataType.MinuteIndicator:
                    return 1;
                case ChartDataType.Hour:
                    return 4;
                case ChartDataType.Day:
                    return 1000;
            }
            return 0;
        }

        #region Fields the code above uses

        public object Kind { get; set; }

        #endregion
    }
}
