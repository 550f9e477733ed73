/*
 * Holds a start and end time with an integer step and an active flag. Clone copies all four values
 * into a new instance.
 */
using System;

namespace MarketData
{
    public class DateRange
    {
        private System.DateTime fromTime;

        private System.DateTime toTime;

        public DateTime From { get => fromTime; set => fromTime = value; }

        public DateTime To { get => toTime; set => toTime = value; }

        private int step;
        public int Step { get => step; set => step = value; }

        private bool isActive;
        public bool IsActive { get => isActive; set => isActive = value; }


        public DateRange(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        public DateRange Clone()
        {
            // The object initializer sets the private fields directly, so the copy also carries
            // Step and IsActive, which the constructor does not take.
            return new DateRange(From, To) { step = step, isActive = isActive };
        }
    }
}
