using System;
using System.Collections.Generic;

namespace App.MarketHistory {
    internal enum PriceOffset {
        Field0 = 0,
        Field1 = 1,
        Field2 = 2,
        Field3 = 3
    }

    public interface IBarCodec {
        List<HistoryRecord> ParseRecords(byte[] bytes, int period, int serveroffset);

        /// <summary>
        /// offset is passed by ref, so the caller sees where the call leaves it and can read the
        /// next record from there.
        /// </summary>
        void ReadRecord(HistoryRecord record, byte[] bytes, ref int offset, Charting3.HistoryCatalog info);

        int ComputeOffset(int period, int isTrade);
    }

    public interface IBarHistory : IDisposable {
        long GetLeftTime(int index);

        double GetOpenPrice(int index);

        double GetHighPrice(int index);

        double GetLowPrice(int index);

        double GetClosePrice(int index);

        double GetVolume(int index);

        double GetVolumeAsk(int index);

        /// <summary>
        /// The length is a long, but the getters take an int index, so only indices up to
        /// int.MaxValue are reachable.
        /// </summary>
        long GetLength();

        com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType GetAggressorFlag(int index);

        int GetOpenInterest(int index);

        Charting3.PackedFieldId? GetBrokers(int index);

        /// <summary>
        /// The handler receives the history that changed.
        /// </summary>
        event Action<IBarHistory> HistoryChanged;
    }
}
