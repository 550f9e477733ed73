/*
 * Turns a chart description into a Parties.TimeFrame by switching on its bgd string and building
 * the settings object each chart kind needs, mostly from bge, plus bgf, bgg, bgi, bgj, bgk, bgl,
 * bgm, bgn or bgp as the kind requires. Every frame built here gets -1 as its second constructor
 * argument. The string match is case-sensitive, and an unknown kind matches no case, so the method
 * returns null.
 */
namespace App.Commands
{
    internal static class ChartFactory
    {
        public static global::Parties.TimeFrame CreateChart(Core.jd timeFrame)
        {
            global::Parties.TimeFrame definedTimeFrame = null;
            switch (timeFrame.bgd)
            {
                case "tick":
                    // The tick interval is the negated bge, with -1 mapped to 0: bge 1 gives 0,
                    // and bge 5 gives -5.
                    int interval = -timeFrame.bge;
                    interval = interval == -1 ? 0 : interval;
                    definedTimeFrame = new global::Parties.TimeFrame(interval, -1, global::Charting3.ChartMode.CreateMode(com.TalnoNor.Trading.cash.ChartDataType.Default, interval, "")) { IsVolumeDotsVisible = timeFrame.bgm, IsLevel2Visible = timeFrame.bgl };
                    break;
                case "time":
                    // Time, kagi, point-and-figure and line-break charts take the period kind from
                    // bgg with bge as its count, while renko and Heiken-Ashi read the period kind
                    // from bgf.
                    definedTimeFrame = new global::Parties.TimeFrame(global::Parties.TimeFrame.GetPeriodMinutes((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1,
                        global::Charting3.ChartMode.CreateMode(com.TalnoNor.Trading.cash.ChartDataType.Default, -1, ""));
                    break;
                case "priceRange":
                    // The range size comes from bge, and the first argument is the fixed value
                    // 2011.
                    definedTimeFrame = new global::Parties.TimeFrame(2011, -1, new global::Charting3.RangeSettings("") { RangeSize = timeFrame.bge });
                    break;
                case "renkoNew":
                    var style = (com.TalnoNor.Trading.cash.RenkoStyle)timeFrame.bgi;
                    int content = timeFrame.bgn;
                    // Size and period are fixed at 50 and are not read from the description.
                    int size = 50;
                    int period = 50;
                    bool isAuto = timeFrame.bgj;
                    bool isWaitCloseLast = true;
                    bool isDynamic = timeFrame.bgk;
                    var timePeriods = (com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgf;
                    var timePeriodsValue = timeFrame.bge;
                    if (!isAuto && timePeriods == com.TalnoNor.Trading.cash.TimePeriods.Second && timePeriodsValue == 1)
                    {
                        isWaitCloseLast = true;
                    }
                    var renko = new global::Charting3.RenkoSettings(style, content, size, period, isAuto, isWaitCloseLast, isDynamic);
                    definedTimeFrame = new global::Parties.TimeFrame(global::Parties.TimeFrame.GetPeriodMinutes(timePeriods, timePeriodsValue), -1, renko);
                    break;
                case "kagi":
                    definedTimeFrame = new global::Parties.TimeFrame(global::Parties.TimeFrame.GetPeriodMinutes((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1, new global::Charting3.KagiSettings(timeFrame.bgn));
                    break;
                case "pnf":
                    var time = timeFrame.bge;
                    var changesStyle = (com.TalnoNor.Trading.cash.PNFStyle)timeFrame.bgi;
                    var action = timeFrame.bgn;
                    // bge feeds both the point-and-figure settings and the period count passed to
                    // GetPeriodMinutes below.
                    var pnf = new global::Charting3.PointAndFigureSettings(time, changesStyle, action);
                    definedTimeFrame = new global::Parties.TimeFrame(global::Parties.TimeFrame.GetPeriodMinutes((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1, pnf);
                    break;
                case "lineBreak":
                    var s1 = new global::Charting3.ThreeLineBreakSettings(timeFrame.bgp);
                    definedTimeFrame = new global::Parties.TimeFrame(global::Parties.TimeFrame.GetPeriodMinutes((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1, s1);
                    break;
                case "volume":
                    // Volume charts pass bge straight through as the first argument instead of
                    // converting it with GetPeriodMinutes.
                    definedTimeFrame = new global::Parties.TimeFrame(timeFrame.bge, -1, global::Charting3.ChartMode.CreateMode(com.TalnoNor.Trading.cash.ChartDataType.Default, -1, ""));
                    break;
                case "HeikenAshi":
                    definedTimeFrame = new global::Parties.TimeFrame(global::Parties.TimeFrame.GetPeriodMinutes((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgf, timeFrame.bge), -1,
                        com.TalnoNor.Trading.cash.ChartDataType.HeikinAshi, null);
                    break;
                case "VolumeRange":
                    // Volume-range charts use 0 as the first argument and carry bge only inside
                    // VolumeRangeSettings.
                    definedTimeFrame = new global::Parties.TimeFrame(0, -1, new global::Charting3.VolumeRangeSettings(timeFrame.bge));
                    break;
            }
            return definedTimeFrame;
        }
    }
}
