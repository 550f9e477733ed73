using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.PanelGroups;
using GradationScale;
using TableLookup;

namespace Heatmaps
{
    /// <summary>
    /// The gradation scale of an open heatmap by its GUID, and its intervals as the client API describes them.
    /// </summary>
    internal static class HeatmapScales
    {
        internal static GradationScaleControl Find(string guid)
        {
            foreach (Form form in WindowFinder.GetForms(false))
            {
                GradationScaleControl scale = ControlFinder.FindControls<GradationScaleControl, Form>(form).FirstOrDefault(s => s.Guid == guid);
                if (scale != null)
                    return scale;
            }
            return null;
        }

        /// <summary>
        /// The intervals of the scale, read on its thread.
        /// </summary>
        internal static List<ColorScaleInterval> Intervals(GradationScaleControl scale)
        {
            List<ColorScaleInterval> intervals = null;
            ClientApi.Parameters.JsonHelper.tm(scale, () => intervals = scale.GetIntervals());
            return intervals;
        }

        internal static object Describe(ColorScaleInterval interval, int index)
        {
            return new { Index = index, Text = interval.GetText(), From = interval.From, To = interval.To, Selected = interval.IsOn() };
        }
    }
}
