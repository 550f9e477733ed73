using System;
using System.Collections.Generic;

namespace App.MarketHistory {
    /// <summary>
    /// Which value of a tick record is read: the (bid or trade) price or size, or the ask's.
    /// </summary>
    internal enum PriceOffset {
        Field0 = 0,
        Field1 = 1,
        Field2 = 2,
        Field3 = 3,
        Price = Field0,
        Size = Field1,
        AskPrice = Field2,
        AskSize = Field3
    }

    public interface IBarCodec {
        /// <summary>
        /// The records of a history file's bytes (header included).
        /// </summary>
        List<HistoryRecord> Decode(byte[] bytes, int period, int serveroffset);

        /// <summary>
        /// Writes one record at offset; offset is passed by ref, so the caller sees where the call
        /// leaves it and writes the next record from there.
        /// </summary>
        void WriteRecord(HistoryRecord record, byte[] bytes, ref int offset, Charting3.HistoryCatalog info);

        /// <summary>
        /// The size in bytes of one record of the layout.
        /// </summary>
        int GetRecordSize(int period, int isTrade);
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
