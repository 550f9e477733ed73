using System.Collections.Generic;
using com.TalnoNor.Trading.AdvancedChartNamespace;

namespace Charting
{
    /// <summary>
    /// The drawing types the chart offers for its instrument (what the panel's cycle-drawing-type hot key steps through):
    /// the chart model's allowed types for its current selection.
    /// </summary>
    public class DrawingTypeProvider
    {
        private readonly AdvancedChartControl chart;

        public DrawingTypeProvider(AdvancedChartControl chart)
        {
            this.chart = chart;
        }

        public List<AdvancedChartDrawingType> GetTypesListWithUpdatedShowModeStatus(Trading.Orders.IInstrument instrument)
        {
            var model = chart.ViewSettings;
            return model != null ? new List<AdvancedChartDrawingType>(model.allowedDrawingTypes) : new List<AdvancedChartDrawingType>();
        }
    }
}
