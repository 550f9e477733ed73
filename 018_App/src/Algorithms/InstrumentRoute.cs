/*
 * Describes one route of an algorithm: the tradable and route ids, the instrument name and group
 * id, a percent value and an expert-choice flag, all fixed at construction.
 */
using OrderTypes;

namespace Algorithms
{
    public class InstrumentRoute
    {
        public readonly string TradableId;

        public readonly int RouteId;

        public readonly string InstrumentName;

        public readonly int InstrumentGroupId;

        public readonly double Percent;

        public readonly bool IsExpertChoice;

        public IInstrument InstrumentRef;

        /// <summary>
        /// Instrument reads and writes the same InstrumentRef field, which starts null and is the
        /// only value that can change after construction.
        /// </summary>
        public IInstrument Instrument
        {
            get { return InstrumentRef; }
            set { InstrumentRef = value; }
        }

        public InstrumentRoute(string tradableId, int routeId, string instrumentName, double percent, bool isExpertChoice, int instrumentGroupId)
        {
            TradableId = tradableId;
            RouteId = routeId;
            InstrumentName = instrumentName;
            Percent = percent;
            IsExpertChoice = isExpertChoice;
            InstrumentGroupId = instrumentGroupId;
        }
    }
}
