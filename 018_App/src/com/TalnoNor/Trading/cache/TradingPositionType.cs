using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum TradingPositionType
    {
        MultyPosition,
        OnePosition,
        MultyPositionPerSide,
        NotPositionByFIFO,

        /// <summary>The position strip's names: one net position, or several (hedged) positions.</summary>
        Netting = OnePosition,
        Hedging = MultyPosition,
        /// <summary>The orders panel's name: positions netted per instrument (one position).</summary>
        ByInstrument = OnePosition,

        /// <summary>The order entry's names: one net position, all positions (hedged), and positions
        /// kept per side (gross, long and short apart).</summary>
        Net = OnePosition,
        Hedge = MultyPosition,
        Gross = MultyPositionPerSide,

        /// <summary>The position strip's exchange and FIFO kinds, whose server codes are not known here: negative,
        /// so no byte the server sends is taken for one of them.</summary>
        Exchange = -1,
        Fifo = -2,
        FIFO = Fifo
    }
}
