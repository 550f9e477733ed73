/*
 * Draws two SuperTrend-style lines: one from the chart's bars and ATR, and one from bars of a
 * user-chosen timeframe, with its own ATR and multiplier DigitM, mapped back onto each chart bar.
 * Init builds the chart ATR and registers the load handler. On the first NewBar, Update either
 * finds that the chart already uses the chosen timeframe or requests those bars. The handler then
 * builds the second ATR and back-fills all chart bars through Process and setMTFLine; after that,
 * each Opened tick recomputes bar 0. Fields ending in 1 hold the second line's trend state, and
 * the others hold the chart line's.
 */
namespace Valnolor {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Runtime.Script;
    using TradeApi.History;
    using TradeApi.Indicators;
    using TradeApi.Instruments;
    using DataType = TradeApi.History.DataType;
    using PriceType = TradeApi.History.PriceType;

    public class SuperTrendMTv3 : IndicatorBuilder

    {
        [InputParameter(InputType.Integer, "Period of ATR", 0)]
        [SimpleNumeric(1, 100)]
        public int AtrPeriod = 10;

        [InputParameter(InputType.Integer, "Digit", 1)]
        [SimpleNumeric(1, 100)]
        public int Digit = 3;

        /// <summary>
        /// Band multiplier for the chosen-timeframe line; Digit applies to the chart line.
        /// </summary>
        [InputParameter(InputType.Integer, "DigitM", 2)]
        [SimpleNumeric(1, 100)]
        public int DigitM = 3;
        
        [InputParameter(InputType.Boolean, "Display clouds", 3)]
        public bool IsCheckedCloud= false;
        
        [InputParameter(InputType.Color, "Up Trend Marker", 4)]
        public Color UpTrendColor = Color.Green;

        [InputParameter(InputType.Color, "Down Trend Marker", 5)]
        public Color DownTrendColor = Color.Red;

        [InputParameter(InputType.Combobox, "Period Timeframe", 6)]
        [ComboboxItem("Second", Period.SECOND1)]
        [ComboboxItem("Minute", Period.MIN1)]
        [ComboboxItem("Hour", Period.HOUR1)]
        [ComboboxItem("Day", Period.DAY1)]
        [ComboboxItem("Week", Period.WEEK)]
        [ComboboxItem("Month", Period.MONTH)]
        [ComboboxItem("Year", Period.YEAR)]
        public Period Timeframe = Period.MIN1;

        [InputParameter(InputType.Integer, "Value Timeframe", 7)]
        [SimpleNumeric(1, 99999)]
        public int PeriodValue = 60;


        [InputParameter(InputType.Combobox, "DataType Timeframe", 8)]
        [ComboboxItem("Ask", DataType.ASK)]
        [ComboboxItem("Bid", DataType.BID)]
        [ComboboxItem("Trade", DataType.TRADE)]
        public DataType DataT = DataType.TRADE;

        private BuiltInIndicator _ATR;
        private BuiltInIndicator _ATR1;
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
        /// <summary>
        /// Bars of the chosen timeframe. They are requested on the first NewBar unless the chart
        /// already uses that timeframe, and they are released in Complete.
        /// </summary>
        private BarData timeFrameData;
        private bool historyLoaded;
        /// <summary>
        /// Set on the first NewBar and never cleared in this class, so the timeframe check and the
        /// request run only once.
        /// </summary>
        private bool isProcessing;
        /// <summary>
        /// When true, the second line and the cloud copy the chart line on each Opened tick instead
        /// of reading timeFrameData.
        /// </summary>
        private bool isSameTF;
        
        
        public SuperTrendMTv3() {
            var dt = new DateTime(2099, 12, 25);
            this.Credentials.DateOfCreation = new DateTime(2019, 7, 15);
            this.Credentials.ExpirationDate = dt;
            this.Credentials.Password = "YOUR_SCRIPT_PASSWORD";
            this.Credentials.ProjectName = "Super trend multi timeframe";
            this.Lines.Set("SuperTrendMT");
            this.Lines["SuperTrendMT"].Color = Color.Blue;
            this.Lines.Set("SuperTrendMulti");
            this.Lines["SuperTrendMulti"].Color = Color.CadetBlue;
            this.Clouds.Set("SuperTrendMTClouds", GradientMode.FirstOverSecond, Color.Red, Color.Green);
            
            

            this.SeparateWindow = false;
        }

        public override void Init() {
            this.Clouds.Set("SuperTrendMTClouds", GradientMode.FirstOverSecond, this.DownTrendColor, this.UpTrendColor);
            
            if (!isSameTF) {
                this._ATR = this.IndicatorsManager.BuildIn.ATR(this.HistoryDataSeries, this.AtrPeriod);
                this.HistoricalDataManager.OnLoaded = data => {
                    // An empty series raises an alert and leaves historyLoaded false, so Update
                    // never calls Process and _ATR1 stays unset.
                    if (data.Count == 0) {
                        this.Notification.Alert(string.Format("DataType: {0} does not available in the TF", this.DataT));
                        return;
                    }
                    // The second ATR is built over the loaded series with the same AtrPeriod, so
                    // only the band multiplier differs from the chart line.
                    this._ATR1 = this.IndicatorsManager.BuildIn.ATR(data, this.AtrPeriod);
                    // Back-fill walks from the oldest chart bar to bar 0, so the state ending in 1
                    // advances in time order. historyLoaded is set only afterwards.
                    Process(this.HistoryDataSeries.Count - 1);
                    this.historyLoaded = true;
                };
                this.HistoricalDataManager.OnRemoved = (data) => {
                    this.HistoricalDataManager.RemoveCustom("TFSeries");
                };
            }
        }
        
        
        /// <summary>
        /// With no argument, only bar 0 is recomputed. With a count, that index and every index
        /// below it down to 0 are recomputed; for example, Process(2) handles bars 2, 1 and 0.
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
                var interval = new TradeApi.History.Interval(
                    this.HistoryDataSeries.GetTimeUtc(this.HistoryDataSeries.Count - 1),
                    DateTime.UtcNow);
                var timeRequest = this.HistoryDataSeries.HistoricalRequest as TimeHistoricalRequest;
                // Example: a chart request with Period MIN1 and Value 60 matches the defaults and
                // sets isSameTF. A request that is not time-based yields null and always leads to
                // a request for bars.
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
                
            // Every status but Opened, NewBar included, shifts the bands and trend into the prev
            // fields and returns, so the rest of Update runs on Opened ticks only.
            if (args != TickStatus.Opened) {
                _prevUP = _down;
                _prevDown = _up;
                _prevTrend = _currTrend;
                return;
            }
        
            if (args != TickStatus.Close) {
                // No band is computed until the chart holds at least AtrPeriod bars.
                if (this.HistoryDataSeries.Count < this.AtrPeriod)
                    return;
                
                var Priceg = (this.HistoryDataSeries.GetValue(PriceType.High, 0) +
                              this.HistoryDataSeries.GetValue(PriceType.Low, 0))/2;
                // _down is the upper band and _up is the lower one, each Digit ATRs away from the
                // bar's median.
                _down = Priceg+Digit *this._ATR.GetValue(0, 0);
                _up = Priceg-Digit* this._ATR.GetValue(0, 0);

                if (this.HistoryDataSeries.GetValue(PriceType.Close, 0) > _prevUP) {
                    _currTrend = 1;
                }
                else if (this.HistoryDataSeries.GetValue(PriceType.Close, 0) < _prevDown) {
                    _currTrend = -1;
                }
                else {
                    _currTrend = _prevTrend;
                }
                

                // A continuing uptrend keeps the lower band from falling below the last bar's
                // value, and the next block keeps the upper band from rising in a continuing
                // downtrend. A trend that has just changed takes the fresh band.
                if (_currTrend > 0 && _up < _prevDown && _currTrend <= _prevTrend) {
                    _up = _prevDown;
                }

                if (_currTrend < 0 && _down > _prevUP && _currTrend >= _prevTrend) {
                    _down = _prevUP;
                    
                }



                if (_currTrend == 1) {
                    this.Lines["SuperTrendMT"].SetValue(_up, 0);
                    
                }
                else {
                    this.Lines["SuperTrendMT"].SetValue(_down, 0);
                    
                }
                

                
                // Once history has loaded, only bar 0 is recomputed. With a matching timeframe,
                // the second line and the cloud use the chart line's values.
                if (this.historyLoaded && !this.isSameTF) {
                    this.Process();
                }
                else if (this.isSameTF) {
                    if (_currTrend == 1) {
                        this.Lines["SuperTrendMulti"].SetValue(_up, 0);
                    }
                    else {
                        this.Lines["SuperTrendMulti"].SetValue(_down, 0);
                    }


                    if (IsCheckedCloud)
                    {
                        this.Clouds["SuperTrendMTClouds"].Set(
                            this.Lines["SuperTrendMulti"].GetValue(0),
                            this.HistoryDataSeries.GetValue(PriceType.Open, 0),
                            0);
                    }
                }
            }
            
        }

        /// <summary>
        /// Maps a chart bar to the timeframe bar whose interval contains its time. It runs the band
        /// and trend steps on that bar's high, low and close and writes the result at the chart
        /// bar; a negative index changes nothing. Each call advances the state ending in 1. When
        /// several chart bars share one interval, the later calls therefore compare against the
        /// bands that interval produced on the earlier call.
        /// </summary>
        public void setMTFLine(int barIndex) {
            var barTime = this.HistoryDataSeries.GetTimeUtc(barIndex);
            var intervalIndex =
                this.timeFrameData.FindInterval(barTime);
            
            if (intervalIndex >= 0) {



                var Priceg =
                    (this.timeFrameData.GetHigh(intervalIndex) + this.timeFrameData.GetLow(intervalIndex)) / 2;
                // The ATR value at intervalIndex is used for each interval. Example: a median of
                // 200, an ATR of 4 and a DigitM of 3 give 212
                // and 188.
                _down1 = Priceg + DigitM * this._ATR1.GetValue(intervalIndex, 0);
                _up1 = Priceg - DigitM * this._ATR1.GetValue(intervalIndex, 0);

                if (this.timeFrameData.GetClose(intervalIndex) > _prevUP1) {
                    _currTrend1 = 1;
                }
                else if (this.timeFrameData.GetClose(intervalIndex) < _prevDown1) {
                    _currTrend1 = -1;
                }
                else {
                    _currTrend1 = _prevTrend1;
                }


                if (_currTrend1 > 0 && _up1 < _prevDown1 && _currTrend1 <= _prevTrend1) {
                    _up1 = _prevDown1;
                }

                if (_currTrend1 < 0 && _down1 > _prevUP1 && _currTrend1 >= _prevTrend1) {
                    _down1 = _prevUP1;
                }



                // A trend of 0 writes no value, so the line at that bar stays as it was.
                if (_currTrend1 == 1) {
                    this.Lines["SuperTrendMulti"].SetValue(_up1, barIndex);

                }
                else if (_currTrend1 == -1) {
                    
                    this.Lines["SuperTrendMulti"].SetValue(_down1, barIndex);
                }

                // The cloud spans the second line's value at this bar and that chart bar's open.
                if (IsCheckedCloud)
                {
                    this.Clouds["SuperTrendMTClouds"].Set(
                        this.Lines["SuperTrendMulti"].GetValue(barIndex),
                        this.HistoryDataSeries.GetValue(PriceType.Open, barIndex),
                        barIndex);
                }
                // These values carry over to the next call, so calls must come in time order, as
                // Process supplies them.
                _prevUP1 = _down1;
                _prevDown1 = _up1;
                _prevTrend1 = _currTrend1;
            }
        }
        
        public override void Complete() {
            // Releases the timeframe bars requested in Update.
            this.HistoricalDataManager.Remove(this.timeFrameData);
        }
    }
}
