/*
 * Wraps a list of DataPoint values and reduces it to an average and to its first and last values.
 * AverageValue reads one DataPoint accessor, FirstValue and LastValue read a second, and Equals
 * compares points pairwise through a third. The series holds no state beyond the list itself.
 */
using System.Collections.Generic;
using System.Linq;
using DataPoint = Charting.Formatting.DataPoint;

namespace Statistics
{
    public class PointSeries : System.IEquatable<PointSeries>
     {
        public List<DataPoint> Points { get; set; }
        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to that list show in
        /// this series.
        /// </summary>
        public PointSeries(List<DataPoint> extr)
        {
            Points = extr;
        }
        /// <summary>
        /// AverageValue, FirstValue and LastValue all throw on an empty list.
        /// </summary>
        public double AverageValue() 
        {
            return (double)Points.Average(x => x.__n56df86d31434c1f4709dde24());
        }

        public double FirstValue()
        {
            return Points[0].__n9962a03f50261d33c02a4099();
        }

        public double LastValue()
        {
            return Points.Last().__n9962a03f50261d33c02a4099();
        }

        #region IEqualityOverride
        /// <summary>
        /// Two series are equal when their counts match and each pair at the same index is equal
        /// under the third accessor, so order matters and two empty series are equal; a null
        /// argument gives false.
        /// </summary>
        public bool Equals(PointSeries otherPoints)
        {
            if (otherPoints is null)
            {
                return false;
            }
            if (Points.Count != otherPoints.Points.Count)
            {
                return false;
            }
            for(int i = 0; i < Points.Count; i++)
            {
                if (!Points[i].__nd29a73c0378ee728e33efa3c().Equals(otherPoints.Points[i].__nd29a73c0378ee728e33efa3c()))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
