/*
 * Carries symbol and price data as event arguments. Two constructors fill different fields: one
 * takes symbol, price, prefMmId, amount and route, and the other takes symbol, limit price, price,
 * a year, month and day, and a call value. Any field a constructor skips keeps its default. The
 * range, step, take-profit, stop-loss and side values are set afterwards through their setters.
 */
namespace Positions {
    using System;
    using System.Windows.Forms;

    public class QuoteEventArgs : EventArgs
    {
        private string symbol;

        private double price;

        private double limitPrice;

        private int year;

        private int month;

        private int day;

        /// <summary>
        /// Stored only by the second constructor and 0 otherwise.
        /// </summary>
        private int call;

        private double minPrice;

        private double maxPrice;

        private double step;

        /// <summary>
        /// This field and stopLoss stay null until set, so an absent value is distinct from 0.
        /// </summary>
        private double? takeProfit;

        private double? stopLoss;

        /// <summary>
        /// Defaults to Unspecified, the enum's first member, because no constructor assigns it.
        /// </summary>
        private QuoteEventArgs.OrderSide side;

        public string Symbol
        {
            get
            {
                return this.symbol;
            }
        }

        public double Price
        {
            get
            {
                return this.price;
            }
        }

        /// <summary>
        /// Returns -1 when the object came from the second constructor, which never sets amount.
        /// </summary>
        public double Amount
        {
            get
            {
                return this.amount;
            }
        }

        public double LimitPrice
        {
            get
            {
                return this.limitPrice;
            }
        }

        public int Year
        {
            get
            {
                return this.year;
            }
        }

        public int Month
        {
            get
            {
                return this.month;
            }
        }

        public int Day
        {
            get
            {
                return this.day;
            }
        }

        public int Call
        {
            get
            {
                return this.call;
            }
        }

        public string PrefMmId
        {
            get
            {
                return this.prefMmId;
            }
        }

        public string Route
        {
            get
            {
                return this.route;
            }
        }

        /// <summary>
        /// Unlike the properties above, MinPrice, MaxPrice, Step, TakeProfit, StopLoss and Side can
        /// change after construction.
        /// </summary>
        public double MinPrice
        {
            get
            {
                return this.minPrice;
            }
            set
            {
                this.minPrice = value;
            }
        }

        public double MaxPrice
        {
            get
            {
                return this.maxPrice;
            }
            set
            {
                this.maxPrice = value;
            }
        }

        public double Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }

        public double? TakeProfit
        {
            get
            {
                return this.takeProfit;
            }
            set
            {
                this.takeProfit = value;
            }
        }

        public double? StopLoss
        {
            get
            {
                return this.stopLoss;
            }
            set
            {
                this.stopLoss = value;
            }
        }

        public QuoteEventArgs.OrderSide Side
        {
            get
            {
                return this.side;
            }
            set
            {
                this.side = value;
            }
        }

        /// <summary>
        /// Field initializers run before either constructor body, so these defaults remain only
        /// when the second constructor is used.
        /// </summary>
        private double amount = -1d;

        private string prefMmId = "";

        private string route = "";

        /// <summary>
        /// Leaves limitPrice, year, month, day and call at 0.
        /// </summary>
        public QuoteEventArgs(string symbol, double price, string prefMMID, double amount, string route)
        {
            this.symbol = symbol;
            this.price = price;
            this.prefMmId = prefMMID;
            this.amount = amount;
            this.route = route;
        }

        /// <summary>
        /// In this constructor limitPrice comes before price. It leaves prefMmId and route empty
        /// and amount at -1.
        /// </summary>
        public QuoteEventArgs(string symbol, double limitPrice, double price, int year, int month, int day, int call)
        {
            this.symbol = symbol;
            this.price = price;
            this.year = year;
            this.month = month;
            this.day = day;
            this.limitPrice = limitPrice;
            this.call = call;
        }

        public enum OrderSide
        {
            Unspecified,
            Bid,
            Ask
        }
    }
}
