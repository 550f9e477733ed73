using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using PTAXData = com.TalnoNor.Trading.cache.PTAXData;
using com.TalnoNor.Trading.util;

namespace App.Caching
{
    /// <summary>
    /// Class represents a single day (series) of ptax-data.
    /// </summary>
    public class PtaxSnapshot
    {
        /// <summary>
        /// The type of the time (key) value.
        /// </summary>
        private const string TimeKey = "time";
        /// <summary>
        /// The type of the data (value) value.
        /// </summary>
        private const string ValueKey = "value";

        /// <summary>
        /// Time of rate
        /// </summary>
        public readonly DateTime Date;

        /// <summary>
        /// The collection of points in current day (series).
        /// </summary>
        public Dictionary<PTAXData.PointType, PtaxPoint> PointsByType = new Dictionary<PTAXData.PointType, PtaxPoint>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PtaxSnapshot"/> class.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        public PtaxSnapshot(DateTime dateTime)
        {
            Date = dateTime;
        }

        /// <summary>
        /// Adds the point item.
        /// </summary>
        public void AddPoint(string key, string value)
        {
            try
            {
                var type = ParsePointType(key);
                // A key that is not a valid point type, or that has no underscore, throws, is
                // logged below, and adds nothing.
                if (!PointsByType.ContainsKey(type))
                    PointsByType.Add(type, new PtaxPoint());

                if (IsTimeKey(key))
                {
                    PointsByType[type].Time = TimeSpan.Parse(value);
                }
                else
                {
                    // A '.' decimal separator is swapped for the current culture's separator
                    // before parsing in that culture.
                    PointsByType[type].Value =
                        Double.Parse(
                            value.Replace('.',
                                        Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                }
            }
            catch (Exception e)
            {
                Utils.Log("PTAXData::AddPointItem " + e.Message + " -- Key: " + key + " Value: " + value);
            }
        }

        private bool IsTimeKey(string key)
        {
            // The match ignores case and searches the whole key, so the type prefix itself must
            // not contain "time".
            return key != null && key.ToLower().Contains(TimeKey);
        }

        private PTAXData.PointType ParsePointType(string key)
        {
            var point = key.Substring(0, key.IndexOf('_'));
            return (PTAXData.PointType)Enum.Parse(typeof(PTAXData.PointType), point);
        }
    }

    /// <summary>
    /// Class represents a single point in the PTAX series of values. A single point
    /// consists of the time and data parts in each.
    /// </summary>
    public class PtaxPoint
    {
        /// <summary>
        /// Gets or sets the time (key) part of the point.
        /// </summary>
        /// <value>The key.</value>
        public TimeSpan Time;

        /// <summary>
        /// Gets or sets the data (value) part of the point.
        /// </summary>
        /// <value>The value.</value>
        public double Value;
    }
}
