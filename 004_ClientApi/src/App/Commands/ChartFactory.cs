namespace App.Commands
{
    internal static class ChartFactory
    {
        /// <summary>
        /// Maps the requested chart type in bgd to a chart definition; an unrecognised type string
        /// returns null, so callers must check the result.
        /// </summary>
        public static global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc CreateChart(Core.jd timeFrame)
        {
            global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc definedTimeFrame = null;
            switch (timeFrame.bgd)
            {
                case "tick":
                    // The tick count arrives in bge and is negated here; a request of 1 becomes -1
                    // and is then turned into 0, while 5 becomes -5.
                    int interval = -timeFrame.bge;
                    interval = interval == -1 ? 0 : interval;
                    // Tick charts also carry bgm and bgl into the definition, which no other case
                    // sets.
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(interval, -1, global::__nb985e63faa0fe00bef309a82.__n378ae5f90cf4110634b92dab.__n3ad7334ee0192442056f450e(com.TalnoNor.Trading.cash.ChartDataType.bns, interval, "")) { __n05b17d08cead67ff08efff46 = timeFrame.bgm, __n8112b1e7dd43434ec1c87cd2 = timeFrame.bgl };
                    break;
                case "time":
                    // Time charts read their period kind from bgg, while renko and Heikin-Ashi
                    // read it from bgf, so the two fields are not interchangeable.
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc.__n551cfcc775d978658b9e8e62((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1,
                        global::__nb985e63faa0fe00bef309a82.__n378ae5f90cf4110634b92dab.__n3ad7334ee0192442056f450e(com.TalnoNor.Trading.cash.ChartDataType.bns, -1, ""));
                    break;
                case "priceRange":
                    // Price range charts pass the fixed value 2011 as the first argument and put
                    // the range size from bge on the settings object.
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(2011, -1, new global::__nb985e63faa0fe00bef309a82.__n29f355200a387736770807b0("") { __n265d44dc52a3243dabb48166 = timeFrame.bge });
                    break;
                case "renkoNew":
                    var style = (com.TalnoNor.Trading.cash.RenkoStyle)timeFrame.bgi;
                    int content = timeFrame.bgn;
                    // Size and period are always 50 here; the request cannot change them.
                    int size = 50;
                    int period = 50;
                    bool isAuto = timeFrame.bgj;
                    bool isWaitCloseLast = true;
                    bool isDynamic = timeFrame.bgk;
                    var timePeriods = (com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgf;
                    var timePeriodsValue = timeFrame.bge;
                    // Whatever this check finds, isWaitCloseLast stays true, since it already
                    // starts true.
                    if (!isAuto && timePeriods == com.TalnoNor.Trading.cash.TimePeriods.USER_SECONDS && timePeriodsValue == 1)
                    {
                        isWaitCloseLast = true;
                    }
                    var renko = new global::__nb985e63faa0fe00bef309a82.__n54b4f1d07423d6ed859095d2(style, content, size, period, isAuto, isWaitCloseLast, isDynamic);
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc.__n551cfcc775d978658b9e8e62(timePeriods, timePeriodsValue), -1, renko);
                    break;
                case "kagi":
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc.__n551cfcc775d978658b9e8e62((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1, new global::__nb985e63faa0fe00bef309a82.__nd525bf7a0368b4c5e89d86bc(timeFrame.bgn));
                    break;
                case "pnf":
                    // The same bge value is given both to the point-and-figure settings and to the
                    // period helper below.
                    var time = timeFrame.bge;
                    var changesStyle = (com.TalnoNor.Trading.cash.PNFStyle)timeFrame.bgi;
                    var action = timeFrame.bgn;
                    var pnf = new global::__nb985e63faa0fe00bef309a82.__ne922675e9627ea8f979da4fc(time, changesStyle, action);
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc.__n551cfcc775d978658b9e8e62((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1, pnf);
                    break;
                case "lineBreak":
                    var s1 = new global::__nb985e63faa0fe00bef309a82.__n4e0c289ae1116b4834dec370(timeFrame.bgp);
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc.__n551cfcc775d978658b9e8e62((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgg, timeFrame.bge), -1, s1);
                    break;
                case "volume":
                    // Volume charts pass bge directly as the first argument instead of building it
                    // through the period helper.
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(timeFrame.bge, -1, global::__nb985e63faa0fe00bef309a82.__n378ae5f90cf4110634b92dab.__n3ad7334ee0192442056f450e(com.TalnoNor.Trading.cash.ChartDataType.bns, -1, ""));
                    break;
                case "HeikenAshi":
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc.__n551cfcc775d978658b9e8e62((com.TalnoNor.Trading.cash.TimePeriods)timeFrame.bgf, timeFrame.bge), -1,
                        com.TalnoNor.Trading.cash.ChartDataType.blj, null);
                    break;
                case "VolumeRange":
                    // Volume range passes 0 as the first argument and keeps the range size from
                    // bge on its settings object.
                    definedTimeFrame = new global::__nb985e63faa0fe00bef309a82.__n47448569d4a18cf81ab0b6dc(0, -1, new global::__nb985e63faa0fe00bef309a82.__n1233211429852b95b59de1f2(timeFrame.bge));
                    break;
            }
            return definedTimeFrame;
        }
    }
}
