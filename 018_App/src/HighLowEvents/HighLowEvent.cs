/*
 * Mutable data record for one high/low event, holding identifying, price, timing and display
 * values in private fields behind plain get/set properties. No property validates or derives
 * anything: Range is stored on its own rather than computed from Top and Bottom. Unset members
 * keep their defaults, so strings are null, numbers zero, Time is DateTime.MinValue and
 * IsConfirmed false.
 */
using com.TalnoNor.Trading.commons.cache.Algorithm.HighLow;
using System;

namespace HighLowEvents
{
    public class HighLowEvent
    {
        private long id;

        private int period;

        private int shift;

        private string symbol;

        private int offset;

        private double price;

        private double top;

        private double bottom;

        private double range;

        private DateTime time;

        private double previous;

        private double next;

        private HighLowEventType eventType;

        private string label;

        private string description;

        private double score;

        private bool isConfirmed;

        public long Id
        {
            get { return id; }
            set { id = value; }
        }

        public int Period
        {
            get { return period; }
            set { period = value; }
        }

        public int Shift
        {
            get { return shift; }
            set { shift = value; }
        }

        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        public int Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public double Price
        {
            get { return price; }
            set { price = value; }
        }

        public double Top
        {
            get { return top; }
            set { top = value; }
        }

        public double Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public double Range
        {
            get { return range; }
            set { range = value; }
        }

        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public double Previous
        {
            get { return previous; }
            set { previous = value; }
        }

        public double Next
        {
            get { return next; }
            set { next = value; }
        }

        public HighLowEventType EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public double Score
        {
            get { return score; }
            set { score = value; }
        }

        public bool IsConfirmed
        {
            get { return isConfirmed; }
            set { isConfirmed = value; }
        }
    }
}
