/*
 * Wraps one data object as a row of a five-column quick table. getValue maps a column index to a
 * value read from the wrapped data, and getColumnLabel turns that value into display text. The
 * static tables give each column's comparison type and display parameters by the same index. Each
 * instance takes its id from a static counter when it is built. The listener methods do nothing.
 */
using System;
using bb;
using com.TalnoNor.Trading.util;

namespace App.Trading.QuickTable
{
    public class QuickTableItem : aw.bix, __ndb271c6283a9374453af79b1.__n3a70df7070ada2855916f822
    {
        #region Fields

        /// <summary>
        /// Next id to hand out; it is shared by all instances and only ever incremented, so ids
        /// keep rising for the life of the process.
        /// </summary>
        static int countInstance;
        private readonly int id;
        private readonly __n6545361f0976cb1fdbed0671.__n25c45c40e86ab467cf99daa8 __data;

        /// <summary>
        /// Indexed by column in the same order as getValue and columnParams: columns 0 and 3
        /// compare as strings, and columns 1, 2 and 4 compare as doubles.
        /// </summary>
        private static readonly QuickTableComparingType[] tableTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.String,
            QuickTableComparingType.Double,
            QuickTableComparingType.Double,
            QuickTableComparingType.String,
            QuickTableComparingType.Double
        };

        /// <summary>
        /// One entry per column. ColumnCount reports this array's length, so adding a column means
        /// extending this array, tableTypes and the switch in getValue together.
        /// </summary>
        private static readonly rg[] columnParams = new rg[]
        {
            new rg("general.Instrument", 40, qv.Left, false, true, false, false, false, 0d, 30, rh.None, true),
            new rg("Externalpanels.GainersLosersList.Item.Change", 40, qv.Right, false, true, false, false, false, 0d, 30, rh.ValueSign, true),
            new rg("Externalpanels.GainersLosersList.Item.Volume", 40, qv.Right, false, false, false, false, false, 0d, 30, rh.None, true),
            new rg("AdditionalProperty.Exchange", 40, qv.Left, false, false, true, true, false, 0d, 30, rh.None, true),
            new rg("Externalpanels.GainersLosersList.Item.Last", 40, qv.Right, false, true, false, false, false, 0d, 30, rh.TickDirection, true)
        };

        #endregion

        #region Properties

        public string ItemId => id.ToString();

        #endregion

        #region Constructor

        public QuickTableItem(__n6545361f0976cb1fdbed0671.__n25c45c40e86ab467cf99daa8 data)
          : base(null)
        {
            // The first item gets id 0, the second id 1, and so on.
            id = countInstance;
            countInstance++;

            this.__data = data;
        }

        #endregion

        #region Methods

        public object getValue(int column)
        {
            // Columns 2 and 4 substitute double.NaN for a null result so that getColumnLabel can
            // cast them to double. An index outside 0 to 4 yields an empty string.
            switch (column)
            {
                case 0:
                    return __data.__n2e5c389d5293c55d7c6c2b38();
                case 1:
                    return __data.__nb802c3abb8a4ab59adc8ccd1();
                case 2:
                    return __data.__nb1777666ded1049c45d19f5c() ?? double.NaN;
                case 3:
                    return __data.__n6cfb7396e5eddc4dd47404a4();
                case 4:
                    return __data.__nf75dda929d011ae51fe9064e() ?? double.NaN;
                default:
                    return string.Empty;
            }
        }

        public string getColumnLabel(int column, out object value)
        {
            // The out parameter hands back the raw cell value alongside its text.
            value = getValue(column);
            switch (column)
            {
                case 2:
                    // A value of 1234.5 prints with group separators and two decimals under the
                    // "N" format in the current culture. NaN shows the localized "general.N_A"
                    // text instead.
                    return !double.IsNaN((double)value)? 
                        ((double)value).ToString("N"): 
                        __n9e264195f8c08a29f3d8820d.__nb9a65da5735b7e46fb0c0db3.__ndc1530a969e78e8b67ae2564("general.N_A");
                case 4:
                     // Column 4 uses the value's plain ToString rather than the "N" format.
                     return !double.IsNaN((double)value) ? 
                     value.ToString(): 
                     __n9e264195f8c08a29f3d8820d.__nb9a65da5735b7e46fb0c0db3.__ndc1530a969e78e8b67ae2564("general.N_A");
                default:
                    // For an index of 5 or higher, getValue returned an empty string, so the label
                    // is empty too.
                    return value.ToString();
            }
        }

        /// <summary>
        /// No-op: listeners are neither stored nor called.
        /// </summary>
        public void addItemListener(yg listener)
        {
        }

        public void removeItemListener(yg listener)
        {
        }

        #endregion

        #region Grid Settings

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public rg GetColumnParams(int i)
        {
            // There is no range check, so an index outside 0 to 4 throws IndexOutOfRangeException.
            return columnParams[i];
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Uses the same indexing as columnParams, so an out-of-range index throws here too.
            return tableTypes[columnIndex];
        }

        #endregion
    }
}
