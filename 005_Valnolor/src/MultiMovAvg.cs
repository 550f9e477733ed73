/*
 * Draws a moving average of the chart's bars, and a second line built from a moving average of
 * bars on a user-chosen timeframe. Each line passes through a band step that can hold its level
 * while the trend continues. Init builds the chart average and registers the load handler. On the
 * first NewBar, Update either finds that the chart already uses the chosen timeframe or requests
 * bars for that timeframe. Once those bars load, the handler builds the second average and
 * back-fills every chart bar through Process and setMTFLine, after which each Opened tick
 * recomputes bar 0.
 */
using System;
using System.Collections.Generic;


namespace Valnolor
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Runtime.Script;
    using TradeApi.Indicators;
    using TradeApi.Instruments;
    using TradeApi.History;
    using DataType = TradeApi.History.DataType;
    using PriceType = TradeApi.History.PriceType;

    /// <summary>
    /// Selects the MAMode that Init passes to the built-in MA, both for the chart series and for
    /// the chosen-timeframe series.
    /// </summary>
    public enum StrategyType
    {
        SMA,EMA,SMMA,LWMA
    }
    public class MultiMovAvg : IndicatorBuilder
    {
        private BuiltInIndicator _ATR;
        /// <summary>
        /// Average over timeFrameData with period MULTIMovavg. It stays unset until the load
        /// handler runs with a non-empty series.
        /// </summary>
        private BuiltInIndicator _ATR1;
        /// <summary>
        /// Trend for the chart line: +1 up, -1 down, 0 before any direction is found. The prev
        /// fields hold the last values, copied there on non-Opened ticks.
        /// </summary>
        private int _currTrend = 0;
        private int _currTrend1 = 0;
        private double _prevUP = 0;
        private double _prevUP1 = 0;
        private double _prevDown = 0;
        private double _prevDown1 = 0;
        private int _prevTrend = 0;
        private int _prevTrend1 = 0;
        private double _down = 0;
        private double _down1 = 0;
        private double _up = 0;
        private double _up1 = 0;
        private BarData timeFrameData;
        /// <summary>
        /// Set only after the load handler has built _ATR1 and back-filled the chart, so Update
        /// never calls Process before that data exists.
        /// </summary>
        private bool historyLoaded;
        /// <summary>
        /// Set on the first NewBar and never cleared in this class, so the timeframe check and the
        /// request run only once.
        /// </summary>
        private bool isProcessing;
        /// <summary>
        /// True when the chart's own time request already has the chosen Period and value. The
        /// second line then copies the chart line instead of reading timeFrameData.
        /// </summary>
        private bool isSameTF;
        
        [InputParameter(InputType.Combobox, "Indicator", 0)]
        [ComboboxItem("SMA", StrategyType.SMA)]
        [ComboboxItem("EMA", StrategyType.EMA)]
        [ComboboxItem("SMMA", StrategyType.SMMA)]
        [ComboboxItem("LWMA", StrategyType.LWMA)]
        public StrategyType Strategy = StrategyType.EMA;
        
        
        [InputParameter(InputType.Integer, "Period movavg", 1)]
        [SimpleNumeric(1, 900)]
        public int Movavg = 21;
        
        [InputParameter(InputType.Integer,  "MULTIPeriod movavg", 2)]
        [SimpleNumeric(1, 900)]
        public int MULTIMovavg = 21;


        [InputParameter(InputType.Combobox, "Period Timeframe", 3)]
        [ComboboxItem("Second", Period.SECOND1)]
        [ComboboxItem("Minute", Period.MIN1)]
        [ComboboxItem("Hour", Period.HOUR1)]
        [ComboboxItem("Day", Period.DAY1)]
        [ComboboxItem("Week", Period.WEEK)]
        [ComboboxItem("Month", Period.MONTH)]
        [ComboboxItem("Year", Period.YEAR)]
        public Period Timeframe = Period.MIN1;

        [InputParameter(InputType.Integer, "Value Timeframe", 4)]
        [SimpleNumeric(1, 99999)]
        public int PeriodValue = 15;


        [InputParameter(InputType.Combobox, "DataType Timeframe", 5)]
        [ComboboxItem("Ask", DataType.ASK)]
        [ComboboxItem("Bid", DataType.BID)]
        [ComboboxItem("Trade", DataType.TRADE)]
        public DataType DataT = DataType.TRADE;

        public MultiMovAvg() {
            this.Credentials.Author = "";
            this.Credentials.Description = "";
            this.Credentials.Company = "";
            this.Credentials.Copyrights = "";
            this.Credentials.DateOfCreation = new DateTime(2020, 9, 6);
            this.Credentials.ExpirationDate = DateTime.MinValue;
            this.Credentials.Version = "";
            this.Credentials.Password = "YOUR_SCRIPT_PASSWORD";
            this.Credentials.ProjectName = "Moving average multi timeframe";
            
            this.Lines.Set("EMATrendMT");
            this.Lines["EMATrendMT"].Color = Color.Blue;
            this.Lines.Set("EMATrendMulti");
            this.Lines["EMATrendMulti"].Color = Color.Yellow;
            
            this.SeparateWindow = false;
        }

        public override void Init() {

            if (!isSameTF) {
                // Each Strategy value maps to the MAMode of the same name. Every enum member has a
                // branch, so _ATR is always assigned here.
                if (Strategy == StrategyType.SMA)
                {
                    this._ATR = this.IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, this.Movavg, TradeApi.Indicators.MAMode.SMA);
                }
                if (Strategy == StrategyType.EMA)
                {
                    this._ATR = this.IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, Movavg, TradeApi.Indicators.MAMode.EMA);
                }

                if (Strategy == StrategyType.SMMA)
                {
                    this._ATR = this.IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, Movavg, TradeApi.Indicators.MAMode.SMMA);
                }
                if (Strategy == StrategyType.LWMA)
                {
                    this._ATR = this.IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, Movavg, TradeApi.Indicators.MAMode.LWMA);
                }
                
                this.HistoricalDataManager.OnLoaded = data => {
                    // An empty result raises an alert and leaves historyLoaded false, so Update
                    // keeps skipping Process and _ATR1 stays unset.
                    if (data.Count == 0) {
                        this.Notification.Alert(string.Format("DataType: {0} does not available in the TF", this.DataT));
                        return;
                    }
                    if (Strategy == StrategyType.SMA)
                    {
                        this._ATR1 = this.IndicatorsManager.BuildIn.MA(this.timeFrameData, this.MULTIMovavg, TradeApi.Indicators.MAMode.SMA);
                    }

                    
                    if (Strategy == StrategyType.EMA)
                    {
                        this._ATR1 =this.IndicatorsManager.BuildIn.MA(this.timeFrameData, MULTIMovavg, TradeApi.Indicators.MAMode.EMA);
                    }

                    
                    if (Strategy == StrategyType.SMMA)
                    {
                        this._ATR1 =
                            this.IndicatorsManager.BuildIn.MA(this.timeFrameData, this.MULTIMovavg, TradeApi.Indicators.MAMode.SMMA);
                    }
                    
                    
                    if (Strategy == StrategyType.LWMA)
                    {
                        
                        this._ATR1 = this.IndicatorsManager.BuildIn.MA(this.timeFrameData, this.MULTIMovavg, TradeApi.Indicators.MAMode.LWMA);
                    }
                    // Back-fill runs from the oldest chart bar (Count - 1) down to the current bar
                    // (0), so the state ending in 1 advances in time order. historyLoaded is set
                    // only afterwards, so Update starts refreshing bar 0 once every bar has been
                    // handled.
                    Process(this.HistoryDataSeries.Count - 1);
                    this.historyLoaded = true;
                };
                this.HistoricalDataManager.OnRemoved = (data) => {
                    this.HistoricalDataManager.RemoveCustom("TFSeries");
                };
            }
        }
        
            /// <summary>
            /// With no argument, only bar 0 is recomputed. With a count, every bar from that index
            /// down to 0 is recomputed in that order; for example, Process(2) calls setMTFLine for
            /// 2, then 1, then 0.
            /// </summary>
            private void Process(int? count = null) {
            
           
            if (count == null) {
                this.setMTFLine(0);
                return;
            }
        
            for (int i = count.Value; i >= 0; i--) {
                this.setMTFLine(i);
            }
        }
        
        public override void Update(TickStatus args) {
            if (args == TickStatus.NewBar && !this.isProcessing) {
                
                this.isProcessing = true;
                // The request covers the time of the oldest bar up to the current UTC time.
                var interval = new TradeApi.History.Interval(
                    this.HistoryDataSeries.GetTimeUtc(this.HistoryDataSeries.Count - 1),
                    DateTime.UtcNow);
                var timeRequest = this.HistoryDataSeries.HistoricalRequest as TimeHistoricalRequest;
                // A chart request that is not time-based makes the cast null and always takes the
                // request path. Example: a chart request with Period MIN1 and Value 15 matches the
                // defaults and sets isSameTF.
                if (timeRequest != null && this.Timeframe == timeRequest.Period &&
                    this.PeriodValue == timeRequest.Value) {
                    isSameTF = true;
                    
                }
                else {
                    this.timeFrameData = this.HistoricalDataManager.Get(
                        new TimeHistoricalRequest(
                            this.HistoryDataSeries.HistoricalRequest.Instrument,
                            this.DataT,
                            this.Timeframe,
                            this.PeriodValue),
                        interval) as BarData;   
                    
                }
            }  
                
            // Every status other than Opened, NewBar included, only shifts this bar's values into
            // the prev fields and returns. The code below therefore runs on Opened ticks only.
            if (args != TickStatus.Opened) {
                _prevUP = _down;
                _prevDown = _up;
                _prevTrend = _currTrend;
                return;
            }
        
            if (args != TickStatus.Close) {
                if (this.HistoryDataSeries.Count < this.MULTIMovavg)
                    return;
                
                
                // Both band values start from the same average value, so the step below differs
                // from the average only where a band is held at the last bar's level.
                _down = this._ATR.GetValue(0, 0);
                _up = this._ATR.GetValue(0, 0);


                // A close above _prevUP turns the trend up, and a close below _prevDown turns it
                // down. Otherwise the previous trend carries over.
                if (this.HistoryDataSeries.GetValue(PriceType.Close, 0) > _prevUP)
                {
                    _currTrend = +1;
                }
                else if (this.HistoryDataSeries.GetValue(PriceType.Close, 0) < _prevDown)
                {
                    _currTrend = -1;
                }
                else
                {
                    _currTrend = _prevTrend;
                }

                // While an uptrend continues (the trend was already +1), _up may not fall below
                // the last bar's value. For example, a last value of 100 and a new 98 keep 100.
                // The next block mirrors this for _down in a downtrend.
                if (_currTrend > 0 && _up < _prevDown && _currTrend <= _prevTrend)
                {
                    _up = _prevDown;
                }

                if (_currTrend < 0 && _down > _prevUP && _currTrend >= _prevTrend)
                {
                    _down = _prevUP;
                }

                
                
                
                if (_currTrend == 1)
                {
                    this.Lines["EMATrendMT"].SetValue(_up, 0);
                }
                else
                {
                    this.Lines["EMATrendMT"].SetValue(_down, 0);
                }

                
                
                
                // Once the chosen-timeframe bars have loaded, only bar 0 is recomputed through
                // setMTFLine. With a matching timeframe, the second line repeats the chart line's
                // value.
                if (this.historyLoaded && !this.isSameTF) {
                    this.Process();
                }
                else if (this.isSameTF) {

                    if (_currTrend == 1)
                    {
                        this.Lines["EMATrendMulti"].SetValue(_up, 0);
                    }
                    else
                    {
                        this.Lines["EMATrendMulti"].SetValue(_down, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the timeframe bar whose interval holds the chart bar's time and writes the second
        /// line at that chart bar. Index 0 writes the average directly and leaves the state ending
        /// in 1 untouched. A positive index runs the same band and trend steps as Update, but
        /// against that timeframe bar's close. A negative index writes nothing.
        /// </summary>
        public void setMTFLine(int barIndex) {
            var barTime = this.HistoryDataSeries.GetTimeUtc(barIndex);
            var intervalIndex =
                this.timeFrameData.FindInterval(barTime);
            if (intervalIndex == 0) {
                this.Lines["EMATrendMulti"]
                    .SetValue(
                        this._ATR1.GetValue(
                            intervalIndex,
                            0),
                        barIndex);    
                
            }
                    
            if (intervalIndex > 0) {

                
                _down1 = this._ATR1.GetValue(intervalIndex, 0);
                _up1 = this._ATR1.GetValue(intervalIndex, 0);


                if (this.timeFrameData.GetClose( intervalIndex) > _prevUP1)
                {
                    _currTrend1 = +1;
                }
                else if (this.timeFrameData.GetClose( intervalIndex) < _prevDown1)
                {
                    _currTrend1 = -1;
                }
                else
                {
                    _currTrend1 = _prevTrend1;
                }

                if (_currTrend1 > 0 && _up1 < _prevDown1 && _currTrend1 <= _prevTrend1)
                {
                    _up1 = _prevDown1;
                }

                if (_currTrend1 < 0 && _down1 > _prevUP1 && _currTrend1 >= _prevTrend1)
                {
                    _down1 = _prevUP1;
                }


                if (_currTrend1 == 1)
                {
                    this.Lines["EMATrendMulti"].SetValue(_up1, barIndex);
                }
                else if(_currTrend1 == -1)
                {
                    this.Lines["EMATrendMulti"].SetValue(_down1, barIndex);
                }

                // These assignments feed the next call, so setMTFLine must be called in time order
                // for the state to follow the timeframe bars.
                _prevUP1 = _down1;
                _prevDown1 = _up1;
                _prevTrend1 = _currTrend1;
            }
        }
        
        
        public override void Complete() {
            this.HistoricalDataManager.Remove(this.timeFrameData);
        }
    }
}
