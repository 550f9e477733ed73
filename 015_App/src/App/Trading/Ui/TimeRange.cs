/*
 * Holds a UTC time span and its mode, fixed at construction through private setters, alongside a
 * property table and a loaded flag that callers may change at any time.
 */
namespace App.Trading.Ui {
    using System;
    using System.Collections;

    public class TimeRange
    {
        private DateTime startTimeUtc;
        private DateTime endTimeUtc;
        private TimeMode mode;
        private Hashtable properties;
        private bool isLoaded;

        public DateTime StartTimeUtc
        {
            get { return startTimeUtc; }
            private set { startTimeUtc = value; }
        }

        public DateTime EndTimeUtc
        {
            get { return endTimeUtc; }
            private set { endTimeUtc = value; }
        }

        public TimeMode Mode
        {
            get { return mode; }
            private set { mode = value; }
        }

        public Hashtable Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
            set { isLoaded = value; }
        }

        /// <summary>
        /// Stores the arguments as given; nothing checks that the start comes before the end or
        /// that the values are in UTC.
        /// </summary>
        public TimeRange(DateTime startTimeUtc, DateTime endTimeUtc, TimeMode mode)
        {
            StartTimeUtc = startTimeUtc;
            EndTimeUtc = endTimeUtc;
            Mode = mode;
        }
    }
}
