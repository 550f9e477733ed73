using System;

namespace Screens
{
    /// <summary>
    /// The names the time-frame edit form (App.ConnectionSetup.TimeFrameEditForm) calls the panel by,
    /// each the panel's member of that use.
    /// </summary>
    partial class TimeFramePropertiesPanel
    {
        /// <summary>
        /// The time frame the controls show (= Series). A time frame that is not a Parties.TimeFrame
        /// is rebuilt as one from its period, history type, chart mode, spread plan, session flag and
        /// level 2 / volume dot flags.
        /// </summary>
        public Charting3.TimeFrameInfo arxn
        {
            get { return Series; }
            set
            {
                Series = value == null || value is Parties.TimeFrame
                    ? (Parties.TimeFrame)value
                    : new Parties.TimeFrame(value.Period, value.HistoryType, value.Mode, value.Plan, value.OnlyMainSession)
                    {
                        IsLevel2Visible = value.IsLevel2Visible,
                        IsVolumeDotsVisible = value.IsVolumeDotsVisible
                    };
            }
        }

        /// <summary>The saved time frame can be shown here (= IsTimeFrameVisible).</summary>
        public bool uuj(Charting3.TimeFrameInfo info)
        {
            return IsTimeFrameVisible(info as Parties.TimeFrame
                ?? new Parties.TimeFrame(info.Period, info.HistoryType, info.Mode, info.Plan, info.OnlyMainSession));
        }
    }
}
