using com.TalnoNor.Trading.cash;
using Charting;
using System;
using System.Collections;

namespace Charting3
{
    /// <summary>
    /// Volume range chart mode
    /// </summary>
    public class VolumeRangeSettings : ChartMode
    {
        /// <summary>
        ///     Minimal volume size
        /// </summary>
        public decimal Volume { get { return minimalVolume; } }
		
        private decimal minimalVolume = 10m;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="additionalKey">Minimal volume size</param>
        public VolumeRangeSettings(string additionalKey = "")
        {
            // An empty key keeps the default of 10; otherwise the key is read back
            // as a decimal volume, so fractional volumes are restored too.
            if (!string.IsNullOrEmpty(additionalKey))
                minimalVolume = Convert.ToDecimal(additionalKey);
        }
        
        public VolumeRangeSettings(decimal volume): base()
        {
            minimalVolume = volume;
        }

        #region Override properties

        public override ChartDataType ChartDataType => ChartDataType.VolumeRange;

        /// <summary>
        /// This string feeds the single-string constructor, which reads it back as the Volume,
        /// fractional part included.
        /// </summary>
        public override string AdditionalKey => Volume.ToString();

        public override ArrayList Properties => new ArrayList() { new DynProperty("VolumeRange", Volume, 0, "property.appearance") };
        #endregion

        /// <summary>
        /// The value read back is cast to int first, so any fraction entered in the property is
        /// dropped: 12.7 becomes 12.
        /// </summary>
        public override void callBack(ArrayList v) => minimalVolume = (int)DynProperty.GetValue(v, "VolumeRange", Volume);

        /// <summary>
        /// Copies only the minimal volume, which is the only state this class holds.
        /// </summary>
        public override object Clone() => new VolumeRangeSettings(Volume);
    }
}
