/*
 * Builds an indicator over hand-made history for unit tests. The request is resolved for the test
 * instrument, and its period and data type become the time frame. The test items become base
 * intervals of that period and are loaded into a series with no quote cache. The indicator script
 * is then attached to that series, refreshed and wrapped with historical data. The second overload
 * then passes another data set through the builder's history manager.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Charting3;
using Indicators;
using Runtime.Script;
using TradeApi.History;
using TradeApi.Indicators;
using TradeApi.Instruments;
using TradeApi.UnitTest.TestHistoryData;
using LorbeVik.Cache.Instruments;
using MktDataBaseInterval = Charting3.BaseInterval;
using MktDataTimeFrameInfo = Charting3.TimeFrameInfo;
using MktDataDataWatcher = Charting3.ChartHost;
using ZallenixInstrumentDescription = Trading.Orders.IInstrument;
using Instrument = TradeApi.Instruments.Instrument;

namespace TradeApi.UnitTest
{
    internal static class TestIndicator
    {
        public static BuiltInIndicator Test(IndicatorBuilder inputIndicator, HistoricalRequest request, List<ITestHistoryData> testHistoryData)
        {
            if (request == null)
            {
                throw new ArgumentException("Request can't be null");
            }

            // Initialize runs before GetInstrument here. The second overload calls GetInstrument
            // only after this overload has run.
            TestInstrumentProvider.Initialize();

            ZallenixInstrumentDescription testInstrument = TestInstrumentProvider.GetInstrument();
            LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription = testInstrument.InstrumentDescription;
            Instrument instrument = Instrument.InstrumentFactory(testInstrument);
            // Everything below uses this resolved r, not the request that was passed in.
            HistoricalRequest r = request.GetRequest(instrument);

            MktDataTimeFrameInfo timeFrameInfo = GetTFInfo(r);
            MktDataDataWatcher mktDataDataWatcher = CreateWatcher(testInstrument, timeFrameInfo);
            List<MktDataBaseInterval> mktDataBaseIntervalCol = GetBaseIntervals(r, testHistoryData);
            // The series is loaded with the test bars before the indicator is checked or created.
            // A null testHistoryData list throws in GetBaseIntervals before this point.
            mktDataDataWatcher.Reload(mktDataBaseIntervalCol, 0);
            // ------------------------------------------------------Create static indicator
            if (inputIndicator == null)
            {
                throw new ArgumentException("invalid indicator");
            }
            // Without a public parameterless constructor, an ArgumentException is thrown. The
            // constructor is only checked and never invoked, because the given instance itself is
            // converted below.
            var tmpType = inputIndicator.GetType();
            var constructorInfo = tmpType.GetConstructor(new Type[] { });
            if (constructorInfo == null || !constructorInfo.IsPublic)
            {
                throw new ArgumentException("invalid constructor");
            }

            // The indicator is built as the program builds one from a script (its settings from
            // the script's own description), then set on the instrument, time frame and series.
            ScriptIndicator staticChart = ScriptIndicator.FromScript((ICSharpScript)inputIndicator);

            if (staticChart == null)
                throw new InvalidOperationException("Can't create indicator");

            // The indicator takes the same instrument description and time frame as the series,
            // and the series is both its parent and its holder.
            staticChart.InstrumentDescription = instrumentDescription;
            staticChart.TimeFrameInfo = timeFrameInfo;
            staticChart.Parent = mktDataDataWatcher;
            mktDataDataWatcher.AddIndicator(staticChart);

            // The script cache comes from a cast to CSharpScript and is shared by the historical
            // data and the returned wrapper.
            var sc = ((CSharpScript)inputIndicator).ScriptCache;

            staticChart.Refresh(false);
            var histData = HistoricalData.HistoricalDataFactory(sc, mktDataDataWatcher, null, r);

            return new BuiltInIndicator(sc, histData, staticChart, null);
        }

        /// <summary>
        /// A null onLoadedTestHistoryData returns the first overload's result unchanged.
        /// </summary>
        public static BuiltInIndicator Test(IndicatorBuilder inputIndicator, HistoricalRequest request, List<ITestHistoryData> testHistoryData, List<ITestHistoryData> onLoadedTestHistoryData)
        {
            var builtInIndicator = Test(inputIndicator, request, testHistoryData);

            if (onLoadedTestHistoryData != null)
            {
                ZallenixInstrumentDescription testInstrument = TestInstrumentProvider.GetInstrument();
                LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription = testInstrument.InstrumentDescription;
                Instrument instrument = Instrument.InstrumentFactory(testInstrument);
                HistoricalRequest r = request.GetRequest(instrument);

                // The time frame is reused from the built indicator rather than recomputed, so
                // both series share it.
                MktDataTimeFrameInfo timeFrameInfo = builtInIndicator.indicator.TimeFrameInfo;
                MktDataDataWatcher mktDataDataWatcher = CreateWatcher(testInstrument, timeFrameInfo);

                List<MktDataBaseInterval> mktDataBaseIntervalCol = GetBaseIntervals(r, onLoadedTestHistoryData);
                mktDataDataWatcher.Reload(mktDataBaseIntervalCol, 0);

                // Unlike the first series, this one is not added to the indicator; it is only
                // passed to HistoryLoaded.
                inputIndicator.HistoricalDataManager.HistoryLoaded(mktDataDataWatcher);
            }

            return builtInIndicator;
        }

        private static MktDataTimeFrameInfo GetTFInfo(HistoricalRequest request)
        {
            return new MktDataTimeFrameInfo(request.GetPeriod(), (int)request.DataType, request.GetChartDataType(), request.GetAdditionalData());
        }

        /// <summary>
        /// A series of the test instrument that holds the bars it is given, with no quote cache
        /// behind it and no live quotes.
        /// </summary>
        private static MktDataDataWatcher CreateWatcher(ZallenixInstrumentDescription instrument, MktDataTimeFrameInfo timeFrameInfo)
        {
            return new TestHistorySeries(instrument, timeFrameInfo);
        }

        private static List<MktDataBaseInterval> GetBaseIntervals(HistoricalRequest request, List<ITestHistoryData> testHistoryData)
        {
            // The base interval step is the request's period, and every test item is converted
            // with that same step.
            int step = request.GetPeriod();
            var res = new List<MktDataBaseInterval>();
            // Each item gives one interval, in list order.
            testHistoryData.ForEach(x => res.Add(x.GetBaseInterval(step)));
            return res;
        }
    }
}
