using System;
using System.Windows.Forms;
using Charting3;

namespace GridCellEditors
{
    /// <summary>
    /// The in-place editor of a time-frame cell: a list of the chart's standard periods
    /// (Charting.ChartPeriods.GetPeriodCodes) in the edited time frame's history type; picking one
    /// sets TimeFrame and raises TimeFrameChanged with it.
    /// </summary>
    public class ImageEditor : UserControl
    {
        private readonly ComboBox periods;
        private TimeFrameInfo timeFrame = new TimeFrameInfo(1);
        private bool filling;

        public ImageEditor()
        {
            periods = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            periods.SelectedIndexChanged += OnPeriodSelected;
            Controls.Add(periods);
            Height = periods.Height;
        }

        public event Action<Control, TimeFrameInfo> TimeFrameChanged;

        public TimeFrameInfo TimeFrame
        {
            get { return timeFrame; }
            set
            {
                timeFrame = value ?? new TimeFrameInfo(1);
                FillPeriods();
            }
        }

        private void FillPeriods()
        {
            filling = true;
            try
            {
                periods.Items.Clear();
                foreach (int code in Charting.ChartPeriods.GetPeriodCodes())
                {
                    TimeFrameInfo item = new TimeFrameInfo(code, timeFrame.HistoryType);
                    periods.Items.Add(item);
                    if (item.Period == timeFrame.Period)
                        periods.SelectedItem = item;
                }
            }
            finally
            {
                filling = false;
            }
        }

        private void OnPeriodSelected(object sender, EventArgs e)
        {
            if (filling || !(periods.SelectedItem is TimeFrameInfo selected))
                return;
            timeFrame = selected;
            TimeFrameChanged?.Invoke(this, selected);
        }
    }
}
