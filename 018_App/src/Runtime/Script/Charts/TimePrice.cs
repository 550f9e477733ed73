namespace Runtime.Script.Charts
{
    using System;

    /// <summary>
    /// TimePrice struct represents a time and a price.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public struct TimePrice
    {
        private readonly DateTime time;
        private readonly double price;

        /// <summary>
        /// The time.
        /// </summary>
        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        /// The price.
        /// </summary>
        public double Price
        {
            get { return price; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimePrice"/> struct with
        /// the specified time and price.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="price">The price.</param>
        public TimePrice(DateTime time, double price)
        {
            this.time = time;
            this.price = price;
        }

        public override bool Equals(object obj)
        {
            // Null and boxed values of other types are unequal.
            if (!(obj is TimePrice))
                return false;
            TimePrice tp = (TimePrice)obj;
            // double.Equals treats NaN as equal to NaN, so for a NaN price this disagrees with ==.
            if (this.time.Equals(tp.time))
                return this.price.Equals(tp.price);
            else
                return false;
        }

        public bool Equals(TimePrice obj)
        {
            if (this.time.Equals(obj.time))
                return this.price.Equals(obj.price);
            else
                return false;
        }

        public override int GetHashCode()
        {
            // The product is zero whenever either hash is zero, as for a price of 0.0, so all such
            // values share one hash.
            return this.time.GetHashCode() * this.price.GetHashCode();
        }

        public override string ToString()
        {
            // Formats with the current culture, so the text varies between machines.
            return string.Format("Time = {0}, Price = {1}", this.time, this.price);
        }

        public static bool operator ==(TimePrice t1, TimePrice t2)
        {
            // Uses double ==, so a NaN price is never equal even to itself, unlike Equals.
            return t1.price == t2.price && t1.time == t2.time;
        }

        public static bool operator !=(TimePrice t1, TimePrice t2)
        {
            return !(t1 == t2);
        }
        /// <summary>
        /// Adds the given the price to a TimePrice.
        /// </summary>
        /// <param name="tp">The first (TimePrice) number to add.</param>
        /// <param name="price">The second (Double) number to add.</param>
        /// <returns>The sum of the two number (TimePrice).</returns>
        public static TimePrice operator +(TimePrice tp, double price)
        {
            // Price arithmetic is plain double math with no rounding, and NaN or infinity carries
            // through. Time is kept unchanged.
            return new TimePrice(tp.time, tp.price + price);
        }

        /// <summary>
        /// Increases the time by specified amount.
        /// </summary>
        /// <param name="tp">The first (TimePrice) number to add.</param>
        /// <param name="time">The second (DateTime) number to add.</param>
        /// <returns>The sum of the two numbers (TimePrice).</returns>
        public static TimePrice operator +(TimePrice tp, DateTime time)
        {
            // The argument's Ticks are added as a duration, not a point in time: a DateTime of
            // 36,000,000,000 ticks moves the time one hour later. AddTicks throws
            // ArgumentOutOfRangeException if the result leaves DateTime's range.
            return new TimePrice(tp.time.AddTicks(time.Ticks), tp.price);
        }

        /// <summary>
        /// Subtracts the given price from the TimePrice.
        /// </summary>
        /// <param name="tp">The TimePrice to subtract from.</param>
        /// <param name="price">The (double) price to subtract.</param>
        /// <returns>The difference of the two number (TimePrice).</returns>
        public static TimePrice operator -(TimePrice tp, double price)
        {
            return new TimePrice(tp.time, tp.price - price);
        }

        /// <summary>
        /// Subtracts the given ticks from the TimePrice.
        /// </summary>
        /// <param name="tp">The TimePrice to subtract from.</param>
        /// <param name="time">The (DateTime) ticks to subtract.</param>
        /// <returns>The difference of the two numbers (TimePrice).</returns>
        public static TimePrice operator -(TimePrice tp, DateTime time)
        {
            // Ticks is never negative, so negating it cannot overflow. AddTicks still throws if
            // the result falls before DateTime.MinValue.
            return new TimePrice(tp.time.AddTicks(-time.Ticks), tp.price);
        }

        /// <summary>
        /// Adds the specified price to a TimePrice.
        /// </summary>
        public static TimePrice Add(TimePrice tp, double price)
        {
            return new TimePrice(tp.time, tp.price + price);
        }

        /// <summary>
        /// Increases the time by specified amount.
        /// </summary>
        public static TimePrice Add(TimePrice tp, DateTime time)
        {
            // Follows the same tick rule as operator +.
            return new TimePrice(tp.time.AddTicks(time.Ticks), tp.price);
        }

        /// <summary>
        /// Subtracts the given price from the TimePrice.
        /// </summary>
        public static TimePrice Subtract(TimePrice tp, double price)
        {
            return new TimePrice(tp.time, tp.price - price);
        }

        /// <summary>
        /// Subtracts the given ticks from the TimePrice.
        /// </summary>
        public static TimePrice Subtract(TimePrice tp, DateTime time)
        {
            // Follows the same tick rule as operator -.
            return new TimePrice(tp.time.AddTicks(-time.Ticks), tp.price);
        }
    }
}
