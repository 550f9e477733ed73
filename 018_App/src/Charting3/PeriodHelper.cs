/*
 * Converts between integer chart periods, their labels and codes, and chart-type numbers, and
 * works out which base period a given period can be built from. Periods are minute counts, with 0
 * for a single tick, negative values for tick counts, and multiples of SecondPeriod and _Range
 * treated as families of their own. ResolvePeriod, ResolveBasePeriod and ResolveBasePeriodLoose
 * each choose a base from the period's shape, then fall back through fetchBasePeriod to whatever a
 * ChartPeriods set supports. FormatDateByPeriod, GetShortTicLabel and IsSingleBarPeriod build on
 * ResolvePeriod. All members are static and share no state beyond the constants.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.TalnoNor.Trading.cash;
using Charting3;
using Charting;
using Charting4;
using TradeHistory;
using ChartPeriods = Charting4.ChartPeriods;
namespace Charting3
{
    public class PeriodHelper
    {

        /// <summary>
        /// Periods are minute counts: GetBarOffset passes them to TimeSpan.FromMinutes, and
        /// ParseTic multiplies hours by 60. ResolvePeriod reads 0 as one tick and a negative value
        /// as a tick count. SecondPeriod and _Range are matched as multiples rather than used as
        /// durations.
        /// </summary>
        public const int TickPeriod = 0;
        public const int _TicBidAsk = 1;
        public const int FiveMinutes = 5;
        public const int FifteenMinutes = 15;
        public const int _30min = 30;
        public const int OneHour = 60;
        public const int FourHours = 240;
        public const int _1day = 1440;
        public const int OneWeek = 10080;
        public const int OneMonth = 43200;
        public const int OneYear = 525960;
        public const int _Range = 2011;
        public const int SecondPeriod = 10093;
        public const int MinusTwoPeriod = -2;

        /// <summary>
        /// Chart-type numbers. Kagi is 10 and ThreeLines 11, so declaration order differs from
        /// numeric order. GetChartTypeName, GetChartTypeIndex and GetChartDataType switch on these
        /// values.
        /// </summary>
        public const int ChartTypeLine = 0;
        public const int ChartTypeBar = 1;
        public const int _CandleChart = 2;
        public const int ChartTypeDot = 3;
        public const int ChartTypeDotLine = 4;
        public const int ChartTypeForest = 5;
        public const int ChartTypeSolid = 6;
        public const int ChartTypeEquivolume = 7;
        public const int ChartTypeCandleVolume = 8;
        public const int ChartTypeTicTacToe = 9;
        public const int ChartTypeThreeLines = 11;
        public const int ChartTypeRenko = 12;
        public const int ChartTypeKagi = 10;

        /**
         * Возвращает подпись графика, т.е. дату и время бара
         * @param t - время бара
         * @param tictype - период 15, 3800, 10708, 'Tick' и т.д.
         */
        public static string FormatDateByPeriod(DateTime t, int tictype, ClientSettings sesSett, DataCache2 dataCache)
        {
            string str = "";

            // The -1 seeds never survive, because ResolvePeriod assigns both values on every path.
            int basePeriod = -1;
            int barsCount = -1;

            // After this call tictype holds the base period, not the requested one. For example,
            // 2880 is formatted like its base 1440 (date only), and 90 like base 1 (hours and
            // minutes), when those bases are in the default set. A seconds multiple resolves to
            // base 0 and gets the millisecond template.
            ResolvePeriod(tictype, ref basePeriod, ref barsCount, null);

            tictype = basePeriod;
            string shortDatePattern = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
            string tpl = null;
            // The seconds template is reached only by a negative base or a positive SecondPeriod
            // multiple. The other templates run from finest to coarsest, and a base of OneYear or
            // more falls through to the year-only format.
            if (tictype < 0 || (tictype > 0 && tictype % SecondPeriod == 0))
            {
                tpl = "{0:" + shortDatePattern + " HH:mm:ss}";
            }
            else if (tictype == 0 || tictype == _Range)
            {
                tpl = "{0:" + shortDatePattern + " HH:mm:ss:fff}";

            }
            else if (tictype > 0 && tictype < OneHour)
            {
                tpl = "{0:" + shortDatePattern + " HH:mm}";

            }
            else if (tictype >= OneHour && tictype < _1day)
            {
                tpl = "{0:" + shortDatePattern + " HH:00}";
            }
            else if (tictype >= _1day && tictype < OneMonth)
            {
                tpl = "{0:" + shortDatePattern + "}";
            }
            else if (tictype >= OneMonth && tictype < OneYear)
            {
                tpl = "{0:MMMM-yyyy}";
            }
            else if (tictype > OneMonth)
            {
                tpl = "{0:yyyy}";
            }

            if (!string.IsNullOrEmpty(tpl))
            {
                str = String.Format(tpl, sesSett.ToLocalTime(t, dataCache));
            }

            return str;
        }

        /**
         * Возвращает заголовок границы времени, попадающего в текущий экран 
         * @param t - время бара
         * @param tictype - период 15, 3800, 10708, 'Tick' и т.д.
         * @param last - признак) является ли бар последним в списке
         * Вчера / Месяц назад / ... / Год назад / ...
         */
        public static string FormatDateLabel(DateTime t, int tictype, bool last, ClientSettings sesSett, DataCache2 dataCache)
        {
            string tSign = "";
            // Unlike FormatDateByPeriod, this uses the raw tictype. Up to an hour gives day, month
            // and year; above that, up to a day, gives month and year; anything longer gives only
            // the year. Zero and negative periods yield an empty string.
            if (tictype > 0)
            {
                if (tictype <= OneHour)
                    tSign = String.Format("{0:dd MMM yyyy}", sesSett.ToLocalTime(t, dataCache));
                else if (tictype > OneHour && tictype <= _1day)
                    tSign = String.Format("{0:MMM yyyy}", sesSett.ToLocalTime(t, dataCache));
                else
                    tSign = String.Format("{0:yyyy}", sesSett.ToLocalTime(t, dataCache));
            }
            return tSign;
        }

        /**
        * Рассчитывает время бара экстремумов и находит прорезку для него.
        * @param currentBarTime - время текущего тикбара 
        * @param baseBarPeriod - базовый период 
        * @param extBarPeriod - период для которого рассчитывается экстремум 
        */
        public static int GetBarOffset(long currentBarTime, int baseBarPeriod, int extBarPeriod)
        {
            // Both periods become TimeSpan ticks, so currentBarTime must be in ticks too. The
            // remainder says how far the bar lies into its extended-period slot, counted in base
            // bars. With base 5 and extended 60, a time 37 minutes past a whole 60-minute multiple
            // gives 37 / 5 = 7. baseBarPeriod must be non-zero because it is the divisor.
            long baseBarTime = TimeSpan.FromMinutes(baseBarPeriod).Ticks;
            long extBarTime = TimeSpan.FromMinutes(extBarPeriod).Ticks;
            return (int)((currentBarTime % extBarTime) / baseBarTime);
        }

        //строим базовый период на основе доступных (получаем ближайшие доступные)
        private static int fetchBasePeriod(int period, ChartPeriods allowedPeriods)
        {
            // Works on a new list, so removing SecondPeriod and _Range leaves allowedPeriods
            // itself as it was. Those two families are never offered as a base.
            List<int> list = new List<int>(allowedPeriods.GetPeriods());
            //убираем из списка запрещенные для построения через базовые периоды
            list.Remove(SecondPeriod);
            list.Remove(_Range);

            // With nothing left, the period itself comes back and the caller's ContainsPeriod
            // check decides the outcome. A single entry is returned whatever its value.
            if (list.Count == 0)
            {
                return period;
            }

            if (list.Count == 1)
            {
                return list[0];
            }

            list.Sort();

            // After sorting, the first entry above period ends the scan and its predecessor is
            // returned. When list[1] is already above period, list[0] comes back even if it
            // exceeds period. With allowed {5, 15, 60}: period 30 gives 15, period 1 gives 5, and
            // period 1440 runs off the end and gives 60.
            for (int i = 1; i < list.Count; i++)
            {
                if (list[i] > period)
                {
                    return list[i - 1];//ищет большее значение, а нам надо наибольшее из меньших
                }
            }

            return list[list.Count - 1];

        }

        /**
         * Получает базовый период, кратный текущему, и число баров для его построение на основе 
         * имеющихся исходных данных.  (! В этом случае базовый период больше текущего)
         * @return true - базовый период может быть построен на основе имеющихся данных 
         */
        public static bool ResolvePeriod(int period, ref int basePeriod, ref int barsCount, ChartPeriods supportedPeriods)
        {
            if (supportedPeriods == null)
            {
                supportedPeriods = ChartPeriods.DefaultPeriods;
            }

            // Splits period into a base period and the number of base bars per bar. For example,
            // -5 gives base 0 with 5 bars, and 0 or _Range gives base 0 with 1 bar.
            if (period < 0)
            {
                basePeriod = 0;
                barsCount = Math.Abs(period);
            }
            else if (period == 0 || period == _Range)
            {
                basePeriod = 0;
                barsCount = 1;
            }
            else if (period % SecondPeriod == 0)
            {
                basePeriod = 0;
                // A seconds multiple uses base 0 with five bars per SecondPeriod unit, so 3 *
                // SecondPeriod gives 15.
                barsCount = 5 * (period / SecondPeriod);
            }
            else if (period % OneYear == 0 || period % OneMonth == 0 || period % OneWeek == 0 || period % _1day == 0)
            {
                basePeriod = _1day;
                barsCount = period / _1day;
            }
            else
            {
                // Everything else, including hour multiples such as 240 or 90, is built from base
                // 1 with one bar per minute.
                basePeriod = 1;
                barsCount = period / 1;
            }

            // A tick base that is not supported succeeds only for a positive seconds multiple
            // whose own period or SecondPeriod is supported, and it keeps the computed barsCount.
            // Any other base is swapped for the neighbour fetchBasePeriod picks, and barsCount is
            // recomputed. With supported periods {5, 15, 60}, period 90 becomes base 5 with 18
            // bars.
            if (!supportedPeriods.ContainsPeriod(basePeriod))
            {
                if (basePeriod == 0)
                {
                    if (period > 0 && period % SecondPeriod == 0 && (supportedPeriods.ContainsPeriod(period) || supportedPeriods.ContainsPeriod(SecondPeriod)))
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    int basicallyPeriod = fetchBasePeriod(basePeriod, supportedPeriods);
                    // This check keeps period / basicallyPeriod from dividing by zero when the
                    // tick period is picked. basePeriod and barsCount then keep their earlier
                    // values, and the result reports whether 0 is supported.
                    if (basicallyPeriod != 0)
                    {
                        barsCount = period / basicallyPeriod;
                        basePeriod = basicallyPeriod;
                    }
                    
                    // When fetchBasePeriod had nothing to choose from, it returns the unsupported
                    // base itself, so this yields false.
                    return supportedPeriods.ContainsPeriod(basicallyPeriod);
                }
            }

            return true;
        }

        /**
         * Получает базовый период, кратный текущему, на основе 
         * имеющихся исходных данных (плюс определяет базовый период для данного периода - может быть и такое).  
         * (! В этом случае базовый период меньше либо равен текущего)
         */
        public static bool ResolveBasePeriod(int period, ref int basePeriod, ChartPeriods supportedPeriods)
        {
            if (supportedPeriods == null)
            {
                supportedPeriods = ChartPeriods.DefaultPeriods;
            }

            // The base is the largest standard unit that divides period evenly, tested from
            // OneYear down, and no bar count is produced. For example, 120 gives OneHour because
            // 240 does not divide it, 90 gives _30min, 45 gives FifteenMinutes and 7 gives 1. Tick
            // counts, 0, _Range and seconds multiples give base 0.
            if (period < 0)
            {
                basePeriod = 0;
            }
            else if (period == 0 || period == _Range)
            {
                basePeriod = 0;
            }
            else if (period % SecondPeriod == 0)
            {
                basePeriod = 0;
            }
            else if (period % OneYear == 0)
            {
                basePeriod = OneYear;
            }
            else if (period % OneMonth == 0)
            {
                basePeriod = OneMonth;
            }
            else if (period % OneWeek == 0)
            {
                basePeriod = OneWeek;
            }
            else if (period % _1day == 0)
            {
                basePeriod = _1day;
            }
            else if (period % FourHours == 0)
            {
                basePeriod = FourHours;
            }
            else if (period % OneHour == 0)
            {
                basePeriod = OneHour;
            }
            else if (period % _30min == 0)
            {
                basePeriod = _30min;
            }
            else if (period % FifteenMinutes == 0)
            {
                basePeriod = FifteenMinutes;
            }
            else if (period % FiveMinutes == 0)
            {
                basePeriod = FiveMinutes;
            }
            else
            {
                basePeriod = 1;
            }

            // An unsupported base is replaced as in ResolvePeriod, and it stays as it was when
            // fetchBasePeriod picks 0. The result tells whether the substitute is supported.
            if (!supportedPeriods.ContainsPeriod(basePeriod))
            {
                int basicallyPeriod = fetchBasePeriod(basePeriod, supportedPeriods);
                if (basicallyPeriod != 0)
                {
                    basePeriod = basicallyPeriod;
                }
                return supportedPeriods.ContainsPeriod(basicallyPeriod);
            }

            return true;
        }

        public static bool ResolveBasePeriodLoose(int period, ref int basePeriod)
        {
            // No period set is passed in, so support is always judged against the default periods.
            ChartPeriods supPeriods = ChartPeriods.DefaultPeriods;

            if (period < 0)
            {
                basePeriod = 0;
            }
            else if (period > 0 && period % _Range == 0)
            {
                basePeriod = _Range;
            }
            else if (period == 0 || period == _Range)
            {
                basePeriod = 0;
            }
            else if (period % SecondPeriod == 0)
            {
                basePeriod = SecondPeriod;
            }
            else if ((float)period / OneYear >= 1f)
            {
                basePeriod = OneYear;
            }
            else if ((float)period / OneMonth >= 1f)
            {
                basePeriod = OneMonth;
            }
            else if ((float)period / OneWeek >= 1f)
            {
                basePeriod = OneWeek;
            }
            else if ((float)period / _1day >= 1f)
            {
                basePeriod = _1day;
            }
            else if ((float)period / FourHours >= 1f)
            {
                basePeriod = FourHours;
            }
            else if ((float)period / OneHour >= 1f)
            {
                basePeriod = OneHour;               
            }
            else if ((float)period / _30min >= 1f)
            {
                basePeriod = _30min;
            }
            else if ((float)period / FifteenMinutes >= 1f)
            {
                basePeriod = FifteenMinutes;
            }
            else if ((float)period / FiveMinutes >= 1f)
            {
                basePeriod = FiveMinutes;
            }
            else
            {
                basePeriod = 1;
            }

            // fetchBasePeriod drops SecondPeriod and _Range, so a base from those branches that
            // the defaults lack is replaced from the ordinary periods.
            if (!supPeriods.ContainsPeriod(basePeriod))
            {
                int bPeriod = fetchBasePeriod(basePeriod, supPeriods);
                if (bPeriod != 0)
                {
                    basePeriod = bPeriod;
                }
                return supPeriods.ContainsPeriod(bPeriod);
            }
            return true;
        }

        /**
         * Проверяет является ли период кратным текущему
         */
        public static bool IsSingleBarPeriod(int period, bool isCustom, ChartPeriods supportPeriods)
        {
            // Period only seeds the ref argument, which ResolvePeriod overwrites. The answer is
            // whether one base bar makes a bar: 0 gives true, 1440 gives true when daily bars are
            // supported, and 90 gives false when base 1 is supported.
            int Period = period;
            int barsCount = 1;
            PeriodHelper.ResolvePeriod(period, ref Period, ref barsCount, supportPeriods);
            return barsCount == 1;
        }

        public static bool IsStandardPeriod(int period)
        {
            // True for exactly ten fixed minute periods, from 1 to OneYear. Ticks, tick counts,
            // SecondPeriod, _Range and custom multiples are not standard.
            switch (period)
            {
                case 1:
                    return true;
                case FiveMinutes:
                    return true;
                case FifteenMinutes:
                    return true;
                case _30min:
                    return true;
                case OneHour:
                    return true;
                case FourHours:
                    return true;
                case _1day:
                    return true;
                case OneWeek:
                    return true;
                case OneMonth:
                    return true;
                case OneYear:
                    return true;
                default:
                    return false;
            }
        }

        public static int GetPeriodIndex(int period)
        {
            // The index numbering does not follow period length (30 is 9, 240 is 10). Every
            // unlisted value, custom periods included, shares index 7.
            if (period == 0)
                return 8;//INTERVAL_TICK;

            if (period == 1)
                return 0;//INTERVAL_M1;

            if (period == 5)
                return 1;//INTERVAL_M5;

            if (period == 15)
                return 2;//INTERVAL_M15;

            if (period == 30)
                return 9;//INTERVAL_M30;

            if (period == 60)
                return 3;//INTERVAL_H1;

            if (period == 240)
                return 10;//INTERVAL_H4;

            if (period == 1440)
                return 4;//INTERVAL_D1;

            if (period == 10080)
                return 5;//INTERVAL_W1;

            if (period == 43200)
                return 6;//INTERVAL_MN1;
            
            return 7;//INTERVAL_TIMEFRAME;
        }

        public static int NormalizePeriod(int period)
        {
            // For inputs 8, 0 and 4 this reverses GetPeriodIndex. Input 11 also maps to the tick
            // period, and any other value passes through unchanged.
            if (period == 8 || period == 11)
                return 0;//INTERVAL_TICK;

            if (period == 0)
                return 1;//INTERVAL_M1;

            if (period == 4)
                return 1440;//INTERVAL_D1;

            return period;
        }

        public static ChartDataType GetChartDataType(int period)
        {
            // The argument is compared against chart-type constants. Only Kagi, Renko, ThreeLines
            // and TicTacToe get a special data type; every other number gets Default.
            switch (period)
            {
                case ChartTypeKagi: return ChartDataType.Kagi;
                case ChartTypeRenko: return ChartDataType.Renco;
                case ChartTypeThreeLines: return ChartDataType.ThreeLinesBreak;
                case ChartTypeTicTacToe: return ChartDataType.TicTac;
                default: return ChartDataType.Default;
            }
        }

        public static string[] GetChartTypeNames()
        {
            // Eleven names in display order. This order parts from the chart-type numbers after
            // solid: equivolume and candle-volume are absent and tic-tac-toe is last, so map a
            // picked name back with GetChartTypeIndex, not by position. The && in the tic-tac-toe
            // text is collapsed to &, matching GetChartTypeIndex.
            return new string[] {
                Localization2.Translate("chart.tool.line"),
                Localization2.Translate("chart.tool.bar"),
                Localization2.Translate("chart.tool.candle"),
                Localization2.Translate("chart.tool.dot"),
                Localization2.Translate("chart.tool.dotline"),
                Localization2.Translate("chart.tool.forest"),
                Localization2.Translate("chart.tool.solid"),
                Localization2.Translate("chart.tool.threelines"),
                Localization2.Translate("chart.tool.renko"),
                Localization2.Translate("chart.tool.kagi"),
                Localization2.Translate("chart.tool.tic_tac_toe").Replace("&&", "&")
            };
        }

        public static string GetChartTypeName(int chartType)
        {
            // Every number from 0 to 12 has a name; anything else gives an empty string. The
            // tic-tac-toe text is returned as translated, without the && replacement.
            switch (chartType)
            {
                case 0: return Localization2.Translate("chart.tool.line");
                case 1: return Localization2.Translate("chart.tool.bar");
                case 2: return Localization2.Translate("chart.tool.candle");
                case 3: return Localization2.Translate("chart.tool.dot");
                case 4: return Localization2.Translate("chart.tool.dotline");
                case 5: return Localization2.Translate("chart.tool.forest");
                case 6: return Localization2.Translate("chart.tool.solid");
                case 7: return Localization2.Translate("chart.tool.equivolume");
                case 8: return Localization2.Translate("chart.tool.candlevolume");
                case 9: return Localization2.Translate("chart.tool.tic_tac_toe");
                case ChartTypeThreeLines: return Localization2.Translate("chart.tool.threelines");
                case ChartTypeRenko: return Localization2.Translate("chart.tool.renko");
                case ChartTypeKagi: return Localization2.Translate("chart.tool.kagi");
                default: return "";
            }
        }

        public static int GetChartTypeIndex(string s)
        {
            // Compares s with each name as translated now, so matching follows the current
            // language. An unmatched string falls back to _CandleChart.
            if (s == Localization2.Translate("chart.tool.line"))
            {
                return 0;
            }
            else if (s == Localization2.Translate("chart.tool.bar"))
            {
                return 1;
            }
            else if (s == Localization2.Translate("chart.tool.candle"))
            {
                return 2;
            }
            else if (s == Localization2.Translate("chart.tool.dot"))
            {
                return 3;
            }
            else if (s == Localization2.Translate("chart.tool.dotline"))
            {
                return 4;
            }
            else if (s == Localization2.Translate("chart.tool.forest"))
            {
                return 5;
            }
            else if (s == Localization2.Translate("chart.tool.solid"))
            {
                return 6;
            }
            else if (s == Localization2.Translate("chart.tool.equivolume"))
            {
                return 7;
            }
            else if (s == Localization2.Translate("chart.tool.candlevolume"))
            {
                return 8;
            }
            else if (s == Localization2.Translate("chart.tool.tic_tac_toe").Replace("&&", "&"))
            {
                return 9;
            }
            else if (s == Localization2.Translate("chart.tool.threelines"))
            {
                return ChartTypeThreeLines;
            }
            else if (s == Localization2.Translate("chart.tool.renko"))
            {
                return ChartTypeRenko;
            }
            else if (s == Localization2.Translate("chart.tool.kagi"))
            {
                return ChartTypeKagi;
            }

            return _CandleChart;
        }

        public static string[] GetTicNames()
        {
            // Thirteen full period names, with month before week and seconds and range last.
            // GetShortTicNames uses the same order, so the two arrays line up by index.
            return new string[]{
                ( Localization2.Translate("chart.tic.1tic.name")),
                ( Localization2.Translate("chart.tic.1min.name")),
                ( Localization2.Translate("chart.tic.5min.name")),
                ( Localization2.Translate("chart.tic.15min.name")),
                ( Localization2.Translate("chart.tic.30min.name")),
                 (Localization2.Translate("chart.tic.1hour.name")),
                 (Localization2.Translate("chart.tic.4hour.name")),
                 (Localization2.Translate("chart.tic.1day.name")),
                 (Localization2.Translate("chart.tic.month.name")),
                 (Localization2.Translate("chart.tic.week.name")),
                 (Localization2.Translate("chart.tic.year.name")),
                 (Localization2.Translate("chart.tic.second.name")),
                 (Localization2.Translate("chart.tic.range.name"))
            };
        }

        /**
         * возвращает массив кратких названий периодов 
         */
        public static string[] GetShortTicNames()
        {
            return new string[]{
                ( Localization2.Translate("chart.tic.short.1tic.name")),
                ( Localization2.Translate("chart.tic.short.1min.name")),
                ( Localization2.Translate("chart.tic.short.5min.name")),
                ( Localization2.Translate("chart.tic.short.15min.name")),
                ( Localization2.Translate("chart.tic.short.30min.name")),
                 (Localization2.Translate("chart.tic.short.1hour.name")),
                 (Localization2.Translate("chart.tic.short.4hour.name")),
                 (Localization2.Translate("chart.tic.short.1day.name")),
                 (Localization2.Translate("chart.tic.short.month.name")),
                 (Localization2.Translate("chart.tic.short.week.name")),
                 (Localization2.Translate("chart.tic.short.year.name")),
                 (Localization2.Translate("chart.tic.short.second.name")),
                 (Localization2.Translate("chart.tic.short.range.name"))
            };
        }

        public static string GetShortTicName(int tic)
        {
            string str = "";
            // Only the thirteen exact fixed values, SecondPeriod and _Range themselves included,
            // have a short name here. Multiples and custom periods are labelled by
            // GetShortTicLabel.
            if (tic == 0)
                str = "chart.tic.short.1tic.name";
            else if (tic == 1)
                str = "chart.tic.short.1min.name";
            else if (tic == 60)
                str = "chart.tic.short.1hour.name";
            else if (tic == 5)
                str = "chart.tic.short.5min.name";
            else if (tic == 1440)
                str = "chart.tic.short.1day.name";
            else if (tic == 10080) 
                str = "chart.tic.short.week.name";
            else if (tic == 43200) 
                str = "chart.tic.short.month.name";
            else if (tic == 15)
                str = "chart.tic.short.15min.name";
            else if (tic == 30) 
                str = "chart.tic.short.30min.name";
            else if (tic == 240) 
                str = "chart.tic.short.4hour.name";
            else if (tic == 525960) 
                str = "chart.tic.short.year.name";
            else if (tic == 10093)
                str = "chart.tic.short.second.name";
            else if (tic == 2011) 
                str = "chart.tic.short.range.name";
            return Localization2.Translate(str);
        }

        public static string GetShortTicLabel(int tic)
        {
            // Exact fixed values are looked up as in GetShortTicName. A seconds multiple becomes
            // its count followed by the short seconds name; a range multiple puts the range name
            // first, then a space and the count.
            string str = "";
            if (tic == 0)
                str = "chart.tic.short.1tic.name";
            else if (tic == 1)
                str = "chart.tic.short.1min.name";
            else if (tic == 60)
                str = "chart.tic.short.1hour.name";
            else if (tic == 5)
                str = "chart.tic.short.5min.name";
            else if (tic == 1440)
                str = "chart.tic.short.1day.name";
            else if (tic == 10080)
                str = "chart.tic.short.week.name";
            else if (tic == 43200)
                str = "chart.tic.short.month.name";
            else if (tic == 15)
                str = "chart.tic.short.15min.name";
            else if (tic == 30)
                str = "chart.tic.short.30min.name";
            else if (tic == 240)
                str = "chart.tic.short.4hour.name";
            else if (tic == 525960)
                str = "chart.tic.short.year.name";
            else if (tic % SecondPeriod == 0)
                str = String.Format("{0}{1}", tic / SecondPeriod, Localization2.Translate("chart.tic.short.second.name"));
            else if (tic % _Range == 0)
                str = String.Format("{1} {0}", tic / _Range, Localization2.Translate("chart.tic.short.range.name"));
            else
            {

                // Reached only by values that match no exact or multiple test. A negative value is
                // a tick count, shown as its size followed by the short tick name.
                if (tic < 0)
                    return String.Format("{0}{1}", Math.Abs(tic), Localization2.Translate("chart.tic.short.1tic.name"));

                int basePeriod = 0;
                int barsCount = 0;
                // Other periods are split by ResolvePeriod over the default set and restated in a
                // coarser unit. A base under an hour becomes a count of 1-minute bars, and a
                // four-hour base becomes hours. For example, 2880 resolves to base 1440 with 2
                // bars.
                if (ResolvePeriod(tic, ref basePeriod, ref barsCount, null))
                {
                    if (basePeriod < OneHour)
                    {
                        basePeriod = 1;
                        barsCount = tic / basePeriod;
                    }
                    else if (basePeriod == FourHours)
                    {
                        basePeriod = OneHour;
                        barsCount = tic / basePeriod;
                    }
                    string str1 = GetShortTicLabel(basePeriod);
                    // The unit text comes from a recursive call on the fixed base period, with
                    // every '1' character removed before the bar count is prefixed.
                    str1 = str1.Replace("1", "");
                    return string.Format("{0}{1}", barsCount, str1);
                }
            }
            // When ResolvePeriod fails, the custom branch adds nothing and the method ends here
            // with str unchanged.
            return Localization2.Translate(str);
        }

        public static string GetTicShortCode(int tic)
        {
            // Fixed periods get fixed codes, and ParseTic accepts each of these literal codes
            // back.
            if (tic == 0)
                return "Tick";
            if (tic == 1)
                return "1m";
            if (tic == 60)
                return "1H";
            if (tic == 5)
                return "5m";
            if (tic == 1440)
                return "1D";
            if (tic == 10080)
                return "1W";
            if (tic == 43200)
                return "1M";
            if (tic == 15)
                return "15m";
            if (tic == 30)
                return "30m";
            if (tic == 240)
                return "4H";
            if (tic == 525960)
                return "1Y";
            if (tic == 10093)
                return "1s";
            if (tic == 2011)
                return "Rg";

            int per;

            // A tick count becomes its size followed by Tick, so -5 gives 5Tick.
            if (tic < 0) 
            {
                per = -tic;
                return per.ToString() + "Tick";
            };

            // Up to an hour the code is plain minutes. Up to a day it is hours plus leftover
            // minutes: 90 gives 1H30m and 120 gives 2H, and ParseTic reads these back as 90 and
            // 120.
            if (tic <= 60)
                return tic.ToString() + "m";

            if (tic <= 1440)
            {
                int extra = tic % 60;
                if (extra == 0)
                {
                    per = tic / 60;
                    return per.ToString() + "H";
                }
                else
                {
                    per = tic / 60;
                    return per.ToString() + "H" + extra.ToString() + "m";
                }
            }

            // Every seconds multiple is larger than a day, so it can only be caught here; 2 *
            // SecondPeriod gives 2s. Any other period above a day counts whole days by integer
            // division, so 2880 gives 2D and the remainder is dropped.
            if (tic%SecondPeriod == 0)
                return (tic / SecondPeriod).ToString() + "s";

            per = tic / 1440;
            return per.ToString() + "D";
        }

        public static int ParseTic(string s)
        {
            // Full translated names and the fixed short codes are matched first. Range is also
            // accepted for _Range.
            if (s == Localization2.Translate("chart.tic.1tic.name") || s == "Tick")
            {
                return 0;
            }
            if (s == Localization2.Translate("chart.tic.1min.name") || s == "1m")
            {
                return 1;
            }
            if (s == Localization2.Translate("chart.tic.1hour.name") || s == "1H")
            {
                return 60;
            }
            if (s == Localization2.Translate("chart.tic.4hour.name") || s == "4H")
            {
                return 240;
            }
            if (s == Localization2.Translate("chart.tic.5min.name") || s == "5m")
            {
                return 5;
            }
            if (s == Localization2.Translate("chart.tic.15min.name") || s == "15m")
            {
                return 15;
            }
            if (s == Localization2.Translate("chart.tic.30min.name") || s == "30m")
            {
                return 30;
            }
            if (s == Localization2.Translate("chart.tic.1day.name") || s == "1D")
            {
                return 1440;
            }
            if (s == Localization2.Translate("chart.tic.week.name") || s == "1W")
            {
                return 10080;
            }
            if (s == Localization2.Translate("chart.tic.month.name") || s == "1M")
            {
                return 43200;
            }
            if (s == Localization2.Translate("chart.tic.year.name") || s == "1Y")
            {
                return 525960;
            }
            if (s == Localization2.Translate("chart.tic.second.name") || s == "1s")
            {
                return 10093;
            }
            if (s == Localization2.Translate("chart.tic.range.name") || s == "Rg" || s == "Range")
            {
                return _Range;
            }

            // Digits are appended to strArray[index]. Each recognised unit letter is stored in
            // chArray[index] and moves to the next slot, and other characters are skipped. So
            // 1H30m yields numbers 1 and 30 with units H and m.
            char[] chArray = new char[2];
            string[] strArray = new string[] { "", "" };
            int index = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c >= '0' && c <= '9')
                {
                    strArray[index] = strArray[index] + c;
                    continue;
                }
                if (c == 'H' || c == 'm' || c == 'M' || c == 'D' || c == 'B' || c == 'W' || c == 'Y' || c == 'S' || c == 's')
                {
                    chArray[index] = c;
                    index++;
                }
            }
            try
            {
                int num3 = 0;
                // Only the first unit picks the formula, and only H adds the second number as
                // minutes. 1H30m gives 90, 2D gives 2880, 5B gives the tick count -5, and 3s gives
                // 3 * SecondPeriod. With no recognised unit, chArray[0] stays '\0' and the result
                // is 0.
                switch (chArray[0])
                {
                    case 'm':
                        // Minutes return the first number directly, ignoring any second part.
                        return int.Parse(strArray[0]);

                    case 'H':
                        num3 = 60 * int.Parse(strArray[0]);
                        if (chArray[1] == 'm')
                        {
                            num3 += int.Parse(strArray[1]);
                        }
                        break;

                    case 'D':
                        num3 = 1440 * int.Parse(strArray[0]);
                        break;

                    case 'W':
                        num3 = 10080 * int.Parse(strArray[0]);
                        break;

                    case 'M':
                        num3 = 43200 * int.Parse(strArray[0]);
                        break;

                    case 'Y':
                        num3 = 525960 * int.Parse(strArray[0]);
                        break;

                    case 'S':
                    case 's':
                        num3 = 10093 * int.Parse(strArray[0]);
                        break;

                    case 'B':
                        num3 = -int.Parse(strArray[0]);
                        break;
                }
                return num3;
            }
            catch (Exception)
            {
                // A missing or non-numeric number part makes int.Parse throw, as with H alone.
                // That error is rethrown as a plain Exception naming the input.
                throw new Exception(String.Format("Periods.getTicByName({0}) Illegal string format", s));
            }
        }

        public static string GetTicDescription(int tic)
        {
            // Fixed periods return their translated full names. Every other value gets an English
            // description built below.
            switch (tic)
            {
                case 0:
                    return (Localization2.Translate("chart.tic.1tic.name"));
                case 1:
                    return (Localization2.Translate("chart.tic.1min.name"));
                case 60:
                    return (Localization2.Translate("chart.tic.1hour.name"));
                case 240:
                    return (Localization2.Translate("chart.tic.4hour.name"));
                case 5:
                    return (Localization2.Translate("chart.tic.5min.name"));
                case 15:
                    return (Localization2.Translate("chart.tic.15min.name"));
                case 30:
                    return (Localization2.Translate("chart.tic.30min.name"));
                case 1440:
                    return (Localization2.Translate("chart.tic.1day.name"));
                case 10080:
                    return (Localization2.Translate("chart.tic.week.name"));
                case 43200:
                    return (Localization2.Translate("chart.tic.month.name"));
                case 525960:
                    return (Localization2.Translate("chart.tic.year.name"));
                case 10093:
                    return (Localization2.Translate("chart.tic.second.name"));
                case _Range:
                    return (Localization2.Translate("chart.tic.range.name"));                
            }
                int per;

                // For example, -5 gives 5 Ticks, 45 gives 45 Minutes, and 90 gives 1 Hour 30
                // Minutes, with singular Hour or Minute used only for a count of 1.
                if (tic < 0) 
                {
                    per = -tic;
                    return per.ToString() + " Ticks";
                }
                else if (tic == 0) 
                {
                    return "Tick";
                }
                else if (tic < 60)
                    return tic.ToString() + " Minutes";
                else if (tic < 1440)
                {
                    int hourPer = tic / 60;
                    int extra = tic % 60;
                    string label = (hourPer == 1) ? (hourPer.ToString() + " Hour ") : (hourPer.ToString() + " Hours ");
                    if (extra > 0)
                    {
                        label += (extra == 1) ? (extra.ToString() + " Minute") : (extra.ToString() + " Minutes");
                    }
                    return label;
                }

                // Seconds multiples all exceed a day, so they are checked after the minute and
                // hour ranges. Anything else counts whole days by integer division: 2880 gives 2
                // Days.
                if (tic % SecondPeriod == 0)
                {
                    per = tic / SecondPeriod;
                    return per.ToString() + " Seconds";
                }

                per = tic / 1440;
                return (per == 1) ? per.ToString() + " Day" : per.ToString() + " Days";

        }

        public static bool IsIntradayPeriod(int period)
        {
            // Only positive minute periods shorter than a day count as intraday. Ticks, tick
            // counts, periods of a day or more, and seconds and range multiples (all above 1440)
            // return false.
            return period > 0 && period < _1day;
        }
    }
}
