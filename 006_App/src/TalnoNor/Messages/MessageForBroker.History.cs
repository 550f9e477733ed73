using System;
using System.Collections.Generic;
using FieldModel;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using Messages3;
using ReferenceModels;
using LorbeVik.Cache.Instruments;
using HistoryData;
using Helpers;
using Messages2;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace TalnoNor.Messages
{
    internal partial class SecurityDataResponse
    {
        public long GetTradableId()
        {
            return Fields.GetLong(FieldTags.TradableId);
        }
        public long GetInstrumentId()
        {
            return Fields.GetLong(FieldTags.SecurityId);
        }
        public byte[] GetPayload()
        {
            return Fields.GetBytes(FieldTags.Payload);
        }
    }

    internal partial class QuoteHistoryRequest
    {
        public bool IsActive()
        {
            // A missing Active field reads as false.
            return fields.GetNullableBool(FieldTags.Active).GetValueOrDefault();
        }
        public bool IsTradable()
        {
            return fields.GetBool(FieldTags.Tradable);
        }
        public List<Charting3.BaseInterval> GetBars(int period, int historyType, bool addInvalidBars = false)
        {
            // Ticks are read from repeating group 23. Each tick becomes at most one bar, and bars
            // come out in the same order as the groups.
            List<TickFields> ticks = fields.GetGroups<TickFields>(23);
            List<Charting3.BaseInterval> bars = new List<Charting3.BaseInterval>();
            int barIndex = 0;
            DateTime lowerBound = DateTime.MinValue;
            DateTime upperBound = DateTime.MaxValue;

            foreach (TickFields tick in ticks)
            {
                DateTime time = tick.GetTradeTime();
                double? bid = tick.GetBidPrice();
                double? ask = tick.GetAskPrice();
                double? last = tick.GetLastPrice();
                double? open = tick.GetOpenPrice();
                double? high = tick.GetHighPrice();
                double? low = tick.GetLowPrice();
                double? settle = tick.GetSettlePrice();
                double? minPrice = tick.GetMinPrice();
                double? pointSize = tick.GetPointSize();
                double? maxPrice = tick.GetMaxPrice();
                long volume = tick.GetVolume();
                byte? side = tick.GetSide();

                // Both bounds are fixed at the DateTime extremes, so only a tick stamped exactly
                // MinValue or MaxValue is skipped.
                if (time <= lowerBound || time >= upperBound)
                {
                    continue;
                }

                // The bar layout is slot 0 for time in ticks, slots 1 to 5 for prices or volume,
                // and slot 6 for the volume or count. When a historyType matches no branch, slots
                // 0 to 5 stay at 0.
                double[] values = new double[7];
                long positiveVolume = volume > 0L ? volume : 0L;

                // A period of 0 gives one bar per tick with a count of 1 in slot 6. Any other
                // period fills slot 6 with the tick's volume clamped at zero, so a volume of -5
                // becomes 0.
                if (period == 0)
                {
                    if (historyType == 1 || historyType == 1000)
                    {
                        values[0] = time.Ticks;
                        values[1] = settle.GetValueOrDefault(double.NaN);
                        values[2] = high.GetValueOrDefault(double.NaN);
                        values[3] = double.NaN;
                        // Unlike the neighbouring slots this one uses .Value, so a tick with no
                        // low price or no min price throws InvalidOperationException here and no
                        // NaN is substituted.
                        values[4] = low.Value;
                        values[5] = minPrice.Value;
                    }
                    else if (historyType == 4)
                    {
                        values[0] = time.Ticks;
                        values[1] = pointSize.GetValueOrDefault(double.NaN);
                        values[2] = pointSize.GetValueOrDefault(double.NaN);
                        values[3] = double.NaN;
                        values[4] = double.NaN;
                        // The max price uses .Value, so it must be present on every tick when
                        // historyType is 4 and period is 0.
                        values[5] = maxPrice.Value;
                    }

                    values[6] = 1d;
                }
                else
                {
                    if (historyType == 0 || historyType == 1 || historyType == 4 || historyType == 1000)
                    {
                        values[0] = time.Ticks;
                        values[1] = bid.GetValueOrDefault(double.NaN);
                        values[2] = open.GetValueOrDefault(double.NaN);
                        values[3] = ask.GetValueOrDefault(double.NaN);
                        values[4] = last.GetValueOrDefault(double.NaN);
                        // For historyType 4 slot 5 carries the max price, with NaN when it is
                        // missing. Every other matching type puts the clamped volume there.
                        values[5] = historyType == 4 ? maxPrice.GetValueOrDefault(double.NaN) : positiveVolume;
                    }

                    values[6] = positiveVolume;
                }

                Charting3.BaseInterval bar = period == 0
                    ? new Charting3.QuoteBar(time.Ticks, values, period, barIndex)
                    : new Charting3.BaseInterval(time.Ticks, values, period, barIndex);

                if (side.HasValue)
                {
                    // A signed side splits into magnitude and sign. A raw byte of 0xFE reads as
                    // -2, which gives MainType 2 and IsNegative true. A raw 0x80 reads as -128,
                    // and its absolute value overflows sbyte, so Math.Abs throws
                    // OverflowException.
                    bar.Session = (MainTypes)(byte)Math.Abs((sbyte)side.Value);
                    bar.Separated = (sbyte)side.Value < 0;
                }

                if (historyType == 4)
                {
                    byte? status = tick.GetStatusCode();
                    // A missing status code maps to 255. Every other history type gets -1 instead,
                    // so the two cases stay distinguishable.
                    bar.AgressorFlag = (Quote3Message.AgressorFlagType)(status.HasValue ? status.Value : 255);
                    bar.Kind = tick.GetKind();
                }
                else
                {
                    bar.AgressorFlag = unchecked((Quote3Message.AgressorFlagType)(-1));
                }

                short? decimals = tick.GetDecimals();
                bar.Decimals = decimals.HasValue ? (int?)decimals.Value : null;
                bar.Sequence = tick.GetSequence().GetValueOrDefault();

                // Bars that fail IsValid are dropped unless addInvalidBars is set, so the returned
                // list can be shorter than the tick group.
                if (bar.IsValidBar || addInvalidBars)
                {
                    bars.Add(bar);
                }
            }

            return bars;
        }
    }
}
