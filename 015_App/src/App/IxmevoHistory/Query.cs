using System;
using System.Collections.Generic;
using Instrument1MGrid = Charting3.ChartHost;

namespace App.IxmevoHistory
{
    /// <summary>
    /// The history a test run replays: the series of its instruments (bid, ask and trades of each)
    /// and the range of time. The history vendor answers with the number of quotes to come and
    /// the probe that hands them out.
    /// </summary>
    internal class Query : EmulatorMessage
    {
        private readonly List<Instrument1MGrid> symbolGrid;
        private readonly DateTime? from;
        private readonly DateTime? to;
        private int quotesCount;
        private QuotesProbe probe;

        public Query(List<Instrument1MGrid> symbolGrid, DateTime? from, DateTime? to)
        {
            this.symbolGrid = symbolGrid;
            this.from = from;
            this.to = to;
        }

        public override MessageType GetMessageType() => MessageType.Subscribe;

        public bool IsShowQuantized() => false;

        public List<Instrument1MGrid> GetSymbolGrid() => symbolGrid;

        public DateTime? FromDate() => from;

        public DateTime? ToDate() => to;

        public void setQuotesCount(int count)
        {
            quotesCount = count;
        }

        public int getQuotesCount() => quotesCount;

        public void setRootFail(QuotesProbe probe)
        {
            this.probe = probe;
        }

        public QuotesProbe getRootFail() => probe;
    }
}
