namespace Charting
{
    /// <summary>An indicator window under the names the price scale uses.</summary>
    public partial class SubWindow
    {
        /// <summary>The other instrument drawn in this window (an overlay sets itself here), its renderers,
        /// and its value range, which a new instrument resets.</summary>
        public InstrumentChartController fkb { get; set; }
        public double fhn { get { return cMaxFloatY; } set { cMaxFloatY = value; } }
        public double fhm { get { return cMinFloatY; } set { cMinFloatY = value; } }

        /// <summary>
        /// The scale mode of the overlay the window shows (its series settings' scale type) and
        /// whether its scale is tied to the chart's (its settings' InterdependentAxisMode): the
        /// indicators renderer hands the chart's over on each drawing. Nothing without an overlay.
        /// </summary>
        public DataMode DataMode
        {
            get { return fkb?.Settings != null ? fkb.Settings.ScaleType : DataMode.Regular; }
            set { if (fkb?.Settings != null) fkb.Settings.ScaleType = value; }
        }

        public bool InterdependentAxisMode
        {
            get { return fkb?.Settings != null && fkb.Settings.InterdependentAxisMode; }
            set { if (fkb?.Settings != null) fkb.Settings.InterdependentAxisMode = value; }
        }
    }
}
