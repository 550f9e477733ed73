using System;
using System.Collections.Generic;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.TradingOriginal.cache;
using Runtime.Script;
using TradeApi.History;
using TradeApi.Indicators;
using TradeApi.InstrumenterDescriptions;
using TradeApi.Instruments;
using TradeApi.UnitTest.TestHistoryData;
using LorbeVik.Cache.Instruments;

namespace TradeApi.UnitTest
{
    /// <summary>
    /// Test helper that builds an indicator over a test instrument, loads it with made-up history
    /// and returns it wrapped as a BuiltInIndicator.
    /// </summary>
    internal static class TestIndicator
    {
        public static BuiltInIndicator Test(IndicatorBuilder inputIndicator, HistoricalRequest request, List<ITestHistoryData> testHistoryData)
        {
            // The request is checked first because everything after it depends on the request
            // resolved against the test instrument.
            if (request == null)
            {
                throw new ArgumentException("Request can't be null");
            }

            // The instrument provider is initialized before the test instrument is fetched from
            // it.
            TestInstrumentProvider.Initialize();

            ZallenixInstrumentDescription testInstrument = TestInstrumentProvider.GetInstrument();
            LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription = testInstrument.InstrumentDescription;
            Instrument instrument = Instrument.InstrumentFactory(testInstrument);
            // The incoming request is resolved against the test instrument, and the resolved copy
            // drives the time frame and the intervals.
            HistoricalRequest r = request.GetRequest(instrument);

            MktDataTimeFrameInfo timeFrameInfo = GetTFInfo(r);
            var horizon = ScriptCacheHost.GetInstance().ScriptCache.CreateDefaultHorizon();
            MktDataDataWatcher mktDataDataWatcher = MktDataDataWatcher.Create(instrumentDescription, timeFrameInfo, horizon, false, true, false);
            List<MktDataBaseInterval> mktDataBaseIntervalCol = GetBaseIntervals(r, testHistoryData);
            // History is loaded into the watcher before the indicator is created on it.
            mktDataDataWatcher.Reload(mktDataBaseIntervalCol, 0);
            // ------------------------------------------------------Create static indicator
            IndicatorBuilder tmp = inputIndicator;
            if (inputIndicator == null)
            {
                throw new ArgumentException("invalid indicator");
            }
            var tmpType = inputIndicator.GetType();
            // The indicator type needs a public parameterless constructor, which is handed to the
            // time manager below.
            var constructorInfo = tmpType.GetConstructor(new Type[] { });
            if (constructorInfo == null || !constructorInfo.IsPublic)
            {
                throw new ArgumentException("invalid constructor");
            }

            XmlDocument scriptOptions = TwoTypeScriptOptionsStaticWrapper.GetTwoTypeScriptOptions((ICSharpScript)tmp);

            TimeManagerAndScriptInterface staticTimeManager = new TimeManagerAndScriptInterface(
                    (string)scriptOptions.GetNodeValue("projectName", false),
                    string.Empty,
                    constructorInfo,
                    scriptOptions,
                    string.Empty,
                    string.Empty
                );

            TwoTypeScriptOptions c5p2 = ScriptCacheHost.GetInstance().ScriptCache.CreateTwoTypeScriptOptionsManager()
                .AddTwoTypeScriptOptions(staticTimeManager);

            c5p2.IScript = inputIndicator;
            c5p2.InstrumentDescription = instrumentDescription;
            c5p2.TimeFrameInfo = timeFrameInfo;
            c5p2.SetXml();

            // The options must have the script, instrument, time frame and XML set before the
            // watcher can create the indicator.
            IIndicator staticChart = mktDataDataWatcher.CreateIndicator(c5p2);

            if (staticChart == null)
                throw new InvalidOperationException("Can't create indicator");

            ScriptCacheImpl sc = new ScriptCacheImpl();
            sc.LinkedAccountScriptCache = c5p2;

            ((CSharpScript)inputIndicator).ScriptCache = sc;

            // The script gets its cache before the first refresh, so the indicator code can reach
            // it during the refresh.
            staticChart.Refresh(false);
            var histData = HistoricalData.HistoricalDataFactory(sc, mktDataDataWatcher, null, r);

            return new BuiltInIndicator(sc, histData, staticChart, null);
        }

        /// <summary>
        /// Overload that can also push a second batch of history after the indicator is built, as a
        /// later load would.
        /// </summary>
        public static BuiltInIndicator Test(IndicatorBuilder inputIndicator, HistoricalRequest request, List<ITestHistoryData> testHistoryData, List<ITestHistoryData> onLoadedTestHistoryData)
        {
            var builtInIndicator = Test(inputIndicator, request, testHistoryData);

            // With null, this behaves just like the three-argument overload.
            if (onLoadedTestHistoryData != null)
            {
                ZallenixInstrumentDescription testInstrument = TestInstrumentProvider.GetInstrument();
                LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription = testInstrument.InstrumentDescription;
                Instrument instrument = Instrument.InstrumentFactory(testInstrument);
                HistoricalRequest r = request.GetRequest(instrument);

                // The time frame comes from the indicator just built, so the new watcher matches
                // it.
                MktDataTimeFrameInfo timeFrameInfo = builtInIndicator.indicator.TimeFrameInfo;
                var horizon = ScriptCacheHost.GetInstance().ScriptCache.CreateDefaultHorizon();
                MktDataDataWatcher mktDataDataWatcher = MktDataDataWatcher.Create(instrumentDescription, timeFrameInfo, horizon, false, true, false);

                List<MktDataBaseInterval> mktDataBaseIntervalCol = GetBaseIntervals(r, onLoadedTestHistoryData);
                mktDataDataWatcher.Reload(mktDataBaseIntervalCol, 0);

                // The indicator's history manager is told about the new watcher and does not get a
                // rebuilt indicator.
                inputIndicator.HistoricalDataManager.HistoryLoaded(mktDataDataWatcher);
            }

            return builtInIndicator;
        }

        private static MktDataTimeFrameInfo GetTFInfo(HistoricalRequest request)
        {
            // The period goes in as the first argument and the data type enum is passed as its int
            // value.
            var className = request.GetPeriod();
            var mainConnection = (int)request.DataType;
            return new MktDataTimeFrameInfo(className, mainConnection, request.GetChartDataType(), request.GetAdditionalData(), null, false);
        }

        private static List<MktDataBaseInterval> GetBaseIntervals(HistoricalRequest request, List<ITestHistoryData> testHistoryData)
        {
            var current = GetTFInfo(request);
            MktDataTimeFrameSettings valueOrDefault = new MktDataTimeFrameSettings();
            valueOrDefault.ReplaceTimeFrameInfo(current);

            int step;
            // The base interval step comes from the request's time frame, and every test item is
            // converted with that same step.
            MktDataDataWatcher.GetBaseIntervalPeriod(valueOrDefault, out step);
            var res = new List<MktDataBaseInterval>();
            // Output keeps input order, and an empty list gives an empty result.
            testHistoryData.ForEach(x => res.Add(x.GetBaseInterval(step)));
            return res;
        }
    }
}
