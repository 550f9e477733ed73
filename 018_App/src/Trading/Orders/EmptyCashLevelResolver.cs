/*
 * Supplies empty ask/bid pairs for multi-instruments and a working copy of an instrument's level-2
 * book that can be used up from the top. LevelQueue reads the level-2 cache through
 * CashLevelResolver.GetLevel2Cash and copies each ask and bid quote into a mutable LevelEntry
 * list. Its Consume methods then shrink or remove the first entry on one side. Wage acts as a side
 * switch: when it is negative, consuming an ask takes from the bids, and the reverse.
 * CashLevelPair carries the two collections returned by the resolvers.
 */
using System;
using System.Collections.Generic;

using com.TalnoNor.Trading.cache;
using av;

namespace Trading.Orders
{
    public class EmptyCashLevelResolver: CashLevelResolver
    {
        public static CashLevelPair CreateEmptyPair(MultiInstrument multiInstrument, Account acc)
        {
            string currentMutequotesSymbol = null;

            CashCollection askCollection = CashCollection.Create(currentMutequotesSymbol, CashSide.Ask, CashKind.Regular, null);
            CashCollection bidsCollection = CashCollection.Create(currentMutequotesSymbol, CashSide.Bid, CashKind.Regular, null);

            return new CashLevelPair(askCollection, bidsCollection);
        }
    }

    internal class LevelQueue
    {
        public TradingInstrument Instrument;
        public double Wage;
        public List<LevelEntry> AskLevels = new List<LevelEntry>();
        public List<LevelEntry> BidLevels = new List<LevelEntry>();

        public LevelQueue(Account acc, TradingInstrument instrument, double wage)
        {
            this.Instrument = instrument;
            this.Wage = wage;
            CashLevels lvl2 = CashLevelResolver.GetLevel2Cash(instrument);
            List<LevelItem> asks = new List<LevelItem>();
            List<LevelItem> bids = new List<LevelItem>();
            // Without level-2 data both lists stay empty, so later Consume calls return without
            // any change.
            if (lvl2 != null)
            {
                asks = CashCollection.ToItemList(lvl2.GetAsks(acc).GetItems(PriceMode.Regular), CollectionSort.Default, false, null, -1.0, -1);
                bids = CashCollection.ToItemList(lvl2.GetBids(acc).GetItems(PriceMode.Regular), CollectionSort.Default, false, null, -1.0, -1);
                foreach (LevelItem priceLvl in asks)
                {
                    this.AskLevels.Add(new LevelEntry(priceLvl.Quote.Price, priceLvl.Quote.Size, priceLvl.Quote.cTime));
                }
                foreach (LevelItem priceLvl in bids)
                {
                    this.BidLevels.Add(new LevelEntry(priceLvl.Quote.Price, priceLvl.Quote.Size, priceLvl.Quote.cTime));
                }
            }
        }

        /// <summary>
        /// Takes minSize lots from the first ask entry. Passing skipCoef as true bypasses the Wage
        /// redirect, which is how ConsumeBid hands over without bouncing back. Example: an entry
        /// Size of 300 with minSize 2 and LotSize 100 gives rest 100, so Size becomes 100. With
        /// Size 200, rest is 0 and the entry is removed. With Size 150, rest is negative and an
        /// exception is thrown.
        /// </summary>
        public void ConsumeAsk(double minSize, bool skipCoef = false)
        {
            if (!skipCoef && this.Wage < 0)
            {
                ConsumeBid(minSize, true);
                return;
            }

            if (this.AskLevels.Count <= 0 || !(minSize > 0))
                return;

            // Subtracting in decimal lets an exact match reach zero for the removal branch instead
            // of leaving a tiny double residue.
            decimal rest = (decimal)AskLevels[0].Size - (decimal)(minSize * this.Instrument.LotSize);
            if (rest == 0)
            {
                AskLevels.RemoveAt(0);
                return;
            }
            if (rest < 0)
                throw (new Exception("rest can't be less than zero"));
            else
                AskLevels[0].Size = (double)rest;
        }

        /// <summary>
        /// Mirror of ConsumeAsk on the bid list, with the same redirect, removal and exception
        /// rules.
        /// </summary>
        public void ConsumeBid(double minSize, bool skipCoef = false)
        {
            if (!skipCoef && this.Wage < 0)
            {
                ConsumeAsk(minSize, true);
                return;
            }

            if (this.BidLevels.Count <= 0 || !(minSize > 0))
                return;

            decimal rest = (decimal)BidLevels[0].Size - (decimal)(minSize * this.Instrument.LotSize);
            if (rest == 0)
            {
                BidLevels.RemoveAt(0);
                return;
            }
            if (rest < 0)
                throw (new Exception("rest can't be less than zero"));
            else
                BidLevels[0].Size = (double)rest;
        }
    }

    internal class LevelEntry
    {
        public double Price;
        public double Size;
        public DateTime Time;

        public LevelEntry(double price, double size, DateTime cTime)
        {
            this.Price = price;
            this.Size = size;
            this.Time = cTime;
        }
    }

    public class CashLevelPair
    {
        public CashCollection Asks;
        public CashCollection Bids;

        public CashLevelPair(CashCollection askCollection, CashCollection bidsCollection)
        {
            this.Asks = askCollection;
            this.Bids = bidsCollection;
        }
    }

}
