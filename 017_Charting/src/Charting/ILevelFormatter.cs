    /*
     * Declares ILevelFormatter, which turns a level and a double value into legend or value text.
     */
    namespace Charting
    {
        public interface ILevelFormatter
        {
            string FormatLegend(int level, double value);

            string FormatValue(int level, double value);
        }
    }
