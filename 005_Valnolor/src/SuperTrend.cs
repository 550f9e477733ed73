/*
 * Draws a SuperTrend-style line from the chart's bars. On each Opened tick it builds upper and
 * lower bands Digit ATRs away from the bar's median price. It picks the trend by comparing the
 * close with the last bands, then plots the band on the trailing side. Other tick statuses shift
 * the current bands and trend into the prev fields, so each calculation compares against the
 * values saved on the last non-Opened tick.
 */
namespace Valnolor {
    using System;
    using System.Drawing;
    using System.Linq;
    using Runtime.Script;
    using TradeApi.Indicators;
    using PriceType = TradeApi.History.PriceType;

    public class SuperTrend : IndicatorBuilder {

        
            [InputParameter(InputType.Integer, "Period of ATR", 0)]
        [SimpleNumeric(1, 100)]
        public int AtrPeriod = 10;

        [InputParameter(InputType.Integer, "Digit", 1)]
        [SimpleNumeric(1, 100)]
        public int Digit = 3;


        
        [InputParameter(InputType.Boolean, "Display clouds", 2)]
        public bool IsCheckedCloud = true;
        [InputParameter(InputType.Color, "Up Trend Marker", 3)]
        public Color UpTrendColor = Color.CadetBlue;

        [InputParameter(InputType.Color, "Down Trend Marker", 4)]
        public Color DownTrendColor = Color.OrangeRed;

        private BuiltInIndicator _ATR;
        private int _currTrend = 0;
        private double _prevUP = 0;
        private double _prevDown = 0;
        private int _prevTrend = 0;
        /// <summary>
        /// _down is the upper band and _up is the lower band. On non-Opened ticks, _down moves to
        /// _prevUP and _up moves to _prevDown.
        /// </summary>
        private double _down = 0;
        private double _up = 0;

        public SuperTrend() {
            this.Credentials.DateOfCreation = new DateTime(2019, 7, 15);
            this.Credentials.ExpirationDate = DateTime.MinValue;
            this.Credentials.Password = "YOUR_SCRIPT_PASSWORD";
            this.Credentials.ProjectName = "Super trend";
            this.Lines.Set("Supertrend");
            this.Lines["Supertrend"].Color = Color.Blue;
            
            this.Clouds.Set("SupertrendCloud", GradientMode.FirstOverSecond, this.DownTrendColor, this.UpTrendColor);
            this.SeparateWindow = false;
        }

        public override void Init() {
            this._ATR = this.IndicatorsManager.BuildIn.ATR(this.HistoryDataSeries, this.AtrPeriod);
            this.Clouds.Set("SupertrendCloud", GradientMode.FirstOverSecond, this.DownTrendColor, this.UpTrendColor);
        }

        public override void Update(TickStatus args) {
            if (this.HistoryDataSeries.Count < this.AtrPeriod)
                return;

            if (args != TickStatus.Opened) {
                _prevUP = _down;
                _prevDown = _up;
                _prevTrend = _currTrend;
                return;
            }
        
            if (args != TickStatus.Close) {
                

                // Example: a High of 105 and a Low of 95 give a median of 100. With an ATR of 2
                // and Digit 3, _down is 106 and _up is 94.
                var Priceg = (this.HistoryDataSeries.GetValue(PriceType.High, 0) +
                              this.HistoryDataSeries.GetValue(PriceType.Low, 0))/2;
                
                
               _down = Priceg+Digit *this._ATR.GetValue(0, 0);
                
                _up = Priceg-Digit* this._ATR.GetValue(0, 0);



                // A close above the last upper band, say 107 against 106, sets the trend to 1. A
                // close below the last lower band sets it to -1, and anything between keeps the
                // old trend.
                if (this.HistoryDataSeries.GetValue(PriceType.Close, 0) > _prevUP) {
                    _currTrend = 1;
                }
                else if (this.HistoryDataSeries.GetValue(PriceType.Close, 0) < _prevDown) {
                    _currTrend = -1;
                }
                else {
                    _currTrend = _prevTrend;
                }

                // Only when the trend was already 1 is the lower band kept from dropping, so a new
                // 93 after 94 is held at 94. The next block keeps the upper band from rising in a
                // continuing downtrend, and a trend that has just flipped takes the fresh band.
                if (_currTrend > 0 && _up < _prevDown && _currTrend <= _prevTrend) {
                    _up = _prevDown;
                }

                if (_currTrend < 0 && _down > _prevUP && _currTrend >= _prevTrend) {
                    _down = _prevUP;
                    
                }
                
                // A trend of 1 plots the lower band; -1 and the initial 0 plot the upper band.
                if (_currTrend == 1) {
                    this.Lines["Supertrend"].SetValue(_up, 0);
                    
                }
                else {
                    this.Lines["Supertrend"].SetValue(_down, 0);
                    
                }
                
                // The cloud spans the plotted value and the bar's open.
                if (IsCheckedCloud) {
                    this.Clouds["SupertrendCloud"].Set(
                        this.Lines["Supertrend"].GetValue(0),
                        this.HistoryDataSeries.GetValue(PriceType.Open, 0),
                        0);
                }
            }
            
            

        }
    }
}
