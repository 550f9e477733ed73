/*
 * Holds, as plain get and set properties with no checks, the instrument, series index, label,
 * offset and data type that describe one chart series; the class computes nothing from them.
 */
namespace ScriptHosting
{
    /// <summary>
    /// Класс для хранения информации, относящейся к текущему инструменту для графика
    /// </summary>
    internal class SeriesDescriptor
    {
        private LorbeVik.Cache.Instruments.InstrumentDescription instrument;
        private int seriesIndex;
        private string label;
        private int offset;
        private com.TalnoNor.Trading.cash.ChartDataType dataType;

        /// <summary>
        /// Описание инструмента
        /// </summary>
        public LorbeVik.Cache.Instruments.InstrumentDescription Instrument
        {
            get { return instrument; }
            set { instrument = value; }
        }

        public int SeriesIndex
        {
            get { return seriesIndex; }
            set { seriesIndex = value; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// Stored as given, with no range or sign enforced here.
        /// </summary>
        public int Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public com.TalnoNor.Trading.cash.ChartDataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }
    }
}
