using Performance;

namespace AccountPerformanceUi
{
    partial class AccountPerformanceChartControl
    {
        // The data the charts are filled from (UpdateData3).
        private global::AccountPerformance.DataSeriesBase dataProvider;
    }
}
