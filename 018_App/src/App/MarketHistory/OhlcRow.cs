/*
 * A mutable open/high/low/close row whose fields start at -1.0. Empty is one shared instance that
 * other code compares against by reference, so writing its fields would change it for every user.
 */
using System;

namespace App.MarketHistory
{
    public class OhlcRow : ICloneable {
        public double Open = -1.0;
        public double High = -1.0;
        public double Low = -1.0;
        public double Close = -1.0;
        public static readonly OhlcRow Empty = new OhlcRow();

        public OhlcRow() {
        }

        public OhlcRow(double open, double high, double low, double close) {
            this.Open = open;
            this.High = high;
            this.Low = low;
            this.Close = close;
        }

        public object Clone() {
            return new OhlcRow(this.Open, this.High, this.Low, this.Close);
        }
    }
}
