using System.Collections;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The chart's properties dialog the panel opens for the chart (ShowChartProperties): the chart's property list in
    /// the program's properties form; on OK the chart takes the edited values and is drawn anew.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        private sealed class ChartPropertiesDialog : Resources.IPropertyProvider
        {
            public global::Charting.AdvancedChartControl Chart { get; set; }

            public void callBack(ArrayList properties)
            {
                Chart?.callBack(properties);
            }

            public void ShowFor(Form owner)
            {
                if (Chart == null)
                    return;
                ArrayList properties = Chart.Properties;
                global::Charting.AdvancedChartControl chart = Chart;
                App.Binding.PropertiesForm.ShowModal(new ControlLayout.ButtonBarInfo(properties, new EditedSettings(properties, this, () => chart.RequestRedraw()), ControlLayout.FormMode.OkCancel));
            }
        }

        private readonly ChartPropertiesDialog chartPropertiesForm = new ChartPropertiesDialog();
    }
}
