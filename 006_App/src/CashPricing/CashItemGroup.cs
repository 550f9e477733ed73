/*
 * Keeps up to three candle series of one symbol and chart type in fixed slots, with a read
 * position per slot, and steps those positions forward in time. AddItem fills the slots, Prepare
 * picks the driving slot and decides whether all slots step together, and each Advance moves the
 * positions. UpdateCurrent copies the driving slot's series and position into currentItem and
 * currentIndex after every change.
 */
using System;
using HistoryData;
using AdditionalProperties;
using CandleSeries = Charting3.ChartHost;

namespace CashPricing
{
    partial class CashItemGroup
    {
        /// <summary>
        /// Read position per slot; -1 means the slot has not started, and both advance paths skip
        /// it.
        /// </summary>
        internal int[] itemIndices;
        /// <summary>
        /// Positions as they were before the last AdvanceAll step.
        /// </summary>
        internal int[] savedIndices;
        internal int readyState;
        internal bool hasAllItems;
        internal int currentSlot;

        internal int currentIndex;

        /// <summary>
        /// History type 1 goes to slot 0, 1000 to slot 1 and 4 to slot 2. Other types are dropped,
        /// and a second series of the same type replaces the first.
        /// </summary>
        internal void AddItem(CandleSeries cashitem)
        {
            switch (cashitem.HistoryType)
            {
                case 1: items[0] = cashitem; break;
                case 1000: items[1] = cashitem; break;
                case 4: items[2] = cashitem; break;
            }
            UpdateCurrent();
        }

        internal CashItemGroup()
        {
            items = new CandleSeries[3];
            itemIndices = new int[3] { -1, -1, -1 };
            savedIndices = new int[3] { -1, -1, -1 };
            UpdateCurrent();
        }

        /// <summary>
        /// Returns the slot AddItem would use for the series; unknown types fall to slot 0.
        /// </summary>
        internal static int GetPriority(CandleSeries cashitem)
        {
            switch (cashitem.HistoryType)
            {
                case 1: return 0;
                case 4: return 2;
                case 1000: return 1;
                default: return 0;
            }
        }
        internal void Prepare()
        {
            // Falls back to the first slot that holds candles only when the earlier slots are
            // missing or empty; otherwise the slot set at grouping is kept. currentItem must be
            // non-null afterwards, since its ChartType is read.
            if ((this.items[0] == null || this.items[0].Count == 0) && (this.items[1] == null || this.items[1].Count == 0) && this.items[2] != null)
            {
                currentSlot = 2;
            }
            else if ((this.items[0] == null || this.items[0].Count == 0) && this.items[1] != null)
            {
                currentSlot = 1;
            }
            UpdateCurrent();
            readyState = currentItem.ChartType;
            hasAllItems = readyState == 0 && items[0] != null && items[0].Count > 0 && items[1] != null && items[1].Count > 0 && items[2] != null && items[2].Count > 0;
        }
        internal void UpdateCurrent()
        {
            currentItem = items[currentSlot];
            currentIndex = itemIndices[currentSlot];
        }

        internal void Advance()
        {
            if (hasAllItems) AdvanceAll();
            else
            {
                itemIndices[currentSlot]++;
                if (items[1] == null) { UpdateCurrent(); return; }
                // Example: the driving slot's new candle opens at 10:05, and another slot's next
                // candles open at 10:00, 10:05 and 10:10. That slot moves two places and stops on
                // the 10:05 candle. A return of -1 ends the catch-up.
                long ol = items[currentSlot].GetOpenTime(itemIndices[currentSlot]);
                for (int i = 0; i < 3; i++)
                {
                    if (itemIndices[i] != -1 && currentSlot != i)
                    {
                        long olt = items[i].GetOpenTime(itemIndices[i] + 1);
                        while (olt <= ol && olt != -1)
                        {
                            itemIndices[i]++;
                            olt = items[i].GetOpenTime(itemIndices[i] + 1);
                        }
                    }
                }
                UpdateCurrent();
            }
        }
        private void AdvanceAll()
        {
            for (int i = 0; i < items.Length; i++)
                savedIndices[i] = itemIndices[i];

            // MaxValue ticks stands for no slot having a next candle. For example, next open times
            // 100, 100 and 160 give 100, so only the first two slots move.
            long minTime = DateTime.MaxValue.Ticks;
            for (int i = 0; i < items.Length; i++)
            {
                int pos = itemIndices[i];
                if (pos != -1 && pos < items[i].Count)
                {
                    long next = items[i].GetOpenTime(pos + 1);
                    if (next != -1) minTime = Math.Min(next, minTime);
                }
            }

            for (int i = 0; i < items.Length; i++)
            {
                int pos = itemIndices[i];
                if (pos != -1 && pos < items[i].Count)
                {
                    // Every slot whose next candle opens at that earliest time moves together,
                    // keeping them aligned. A slot on its last candle stays there until no slot has
                    // a next candle; then all move past their end, which ends the replay.
                    long next = items[i].GetOpenTime(pos + 1);
                    if (next != -1 ? next <= minTime : minTime == DateTime.MaxValue.Ticks)
                    {
                        itemIndices[i]++;
                    }
                }
            }
            UpdateCurrent();
        }

        /// <summary>
        /// Series that share symbol and chart type get the same key and so land in one group.
        /// </summary>
        internal static string BuildKey(CandleSeries ci)
        {
            return ci.Symbol + "$" + ci.ChartType;
        }
    }
}
