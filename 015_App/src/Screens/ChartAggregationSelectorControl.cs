using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TimeFrame = Parties.TimeFrame;
using TimeFrameInfo = Charting3.TimeFrameInfo;

namespace Screens
{
    /// <summary>
    /// The time-frame popup a time-frame selector opens (the chart's aggregation: period, chart type
    /// and its settings, with the user's saved list), under the name the selectors call: it is the
    /// time-frame edit form (App.ConnectionSetup.TimeFrameEditForm), shown at a point or centred on
    /// the owner form, with the selector's Parties.TimeFrame lists passed as the form's TimeFrameInfo
    /// lists and back. The form marks no entry as current, so the selector's current time frame is
    /// not passed on.
    /// </summary>
    public static class ChartAggregationSelectorControl
    {
        public static void ShowChartTypeDataIntervalPopup(bool showAllTimeFrames, IInstrument instrument, Action<List<TimeFrame>> savedListChanged,
            Action<TimeFrame> timeFrameSelected, List<TimeFrame> timeFrames, TimeFrame selectedTimeFrame, Point location, Form parent)
        {
            global::App.ConnectionSetup.TimeFrameEditForm.ShowAtLocation(showAllTimeFrames, instrument, ToSelectorList(savedListChanged), ToSelector(timeFrameSelected),
                ToFormList(timeFrames), location, parent);
        }

        public static void ShowChartTypeDataIntervalPopup(bool showAllTimeFrames, IInstrument instrument, Action<List<TimeFrame>> savedListChanged,
            Action<TimeFrame> timeFrameSelected, List<TimeFrame> timeFrames, TimeFrame selectedTimeFrame, Form parent)
        {
            global::App.ConnectionSetup.TimeFrameEditForm.ShowCenteredOn(showAllTimeFrames, instrument, ToSelectorList(savedListChanged), ToSelector(timeFrameSelected),
                ToFormList(timeFrames), parent);
        }

        private static List<TimeFrameInfo> ToFormList(List<TimeFrame> timeFrames)
        {
            return timeFrames == null ? new List<TimeFrameInfo>() : timeFrames.Cast<TimeFrameInfo>().ToList();
        }

        private static Action<List<TimeFrameInfo>> ToSelectorList(Action<List<TimeFrame>> savedListChanged)
        {
            if (savedListChanged == null)
            {
                return null;
            }
            return list => savedListChanged(list?.Select(ToTimeFrame).ToList());
        }

        private static Action<TimeFrameInfo> ToSelector(Action<TimeFrame> timeFrameSelected)
        {
            if (timeFrameSelected == null)
            {
                return null;
            }
            return info => timeFrameSelected(ToTimeFrame(info));
        }

        /// <summary>
        /// The form's entry as the selector's time frame: an entry that is one already stays itself,
        /// any other is rebuilt from its period, history type, chart mode, spread plan and session flag.
        /// </summary>
        private static TimeFrame ToTimeFrame(TimeFrameInfo info)
        {
            if (info == null || info is TimeFrame)
            {
                return (TimeFrame)info;
            }
            return new TimeFrame(info.Period, info.HistoryType, info.Mode, info.Plan, info.OnlyMainSession);
        }
    }
}
