/*
 * Serializable struct that pairs an instrument with an int history type; its default holds a null
 * instrument and 0.
 */
namespace com.TalnoNor.Trading.util
{
    using OrderTypes;
    using System;

    [Serializable]
    public struct ScripItemBackTestingData
    {
        public IInstrument instrument;
        public int HistoryType;
    }
}
