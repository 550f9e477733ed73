/*
 * An immutable serializable value holding an instrument description, an amount, the Analize flag
 * and the BuySell integer. The constructor sets them once and read-only properties expose them.
 */
using System;
using LorbeVik.Cache.Instruments;

namespace com.TalnoNor.Trading.controls.panels
{
    [Serializable]
    struct RowDataClass
    {
        #region Fields (4)

        private InstrumentDescription symbol;
        private double amount;
        private bool analize;
        private int buySell;
        #endregion Fields

        #region Properties (4)

        public InstrumentDescription Symbol
        {
            get { return symbol; }
        }

        public double Amount
        {
            get { return amount; }
        }

        public bool Analize
        {
            get { return analize; }
        }

        public int BuySell
        {
            get { return buySell; }
        }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// A default-constructed value has a null Symbol, Amount and BuySell of zero, and Analize
        /// false, since no member changes the fields after construction.
        /// </summary>
        public RowDataClass(InstrumentDescription symbol, double amount, bool analize, int buySell)
        {
            this.symbol = symbol;
            this.amount = amount;
            this.analize = analize;
            this.buySell = buySell;
        }

        #endregion Constructors

    }
}
