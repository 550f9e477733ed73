/*
 * Holds risk settings for each instrument type in order entry: a percent, an amount and a flag
 * that chooses which of the two applies. One shared list, seeded once by the static constructor
 * with four types, is the only store. SerializeAll writes that list as
 * "type:usePercent:percent:amount" records joined by "|", and DeserializeAll updates the matching
 * entries from such text. ToString gives the localized type name and FormatValue the display
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace OrderSupport
{
    public class RiskParam
    {
        /// <summary>
        /// The constructor always replaces this with its argument.
        /// </summary>
        private InstrumentTypeEnum instrumentType = InstrumentTypeEnum.Forex;
        private decimal percent;
        private decimal amount;
        /// <summary>
        /// New entries start in percent mode, with zero percent and zero amount.
        /// </summary>
        private bool usePercent = true;
        /// <summary>
        /// All returns this same list instance, so callers change the shared entries directly.
        /// </summary>
        private static List<RiskParam> all;

        public InstrumentTypeEnum InstrumentType
        {
            get { return instrumentType; }
        }

        public decimal Percent
        {
            get { return percent; }
            set { percent = value; }
        }

        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public bool UsePercent
        {
            get { return usePercent; }
            set { usePercent = value; }
        }

        public static List<RiskParam> All
        {
            get { return all; }
        }

        public RiskParam(InstrumentTypeEnum riskClassName) : base()
        {
            this.instrumentType = riskClassName;
        }

        /// <summary>
        /// Seeds one entry each for Forex, Futures, Stocks and Corporate, then stores their
        /// serialized defaults in Utils.RiskParamsData.
        /// </summary>
        static RiskParam()
        {
            RiskParam.all = new List<RiskParam>();
            if (RiskParam.all != null)
            {
                RiskParam.all.Add(new RiskParam(InstrumentTypeEnum.Forex));
                RiskParam.all.Add(new RiskParam(InstrumentTypeEnum.Futures));
                RiskParam.all.Add(new RiskParam(InstrumentTypeEnum.Stocks));
                RiskParam.all.Add(new RiskParam(InstrumentTypeEnum.Corporate));
                Utils.RiskParamsData = RiskParam.SerializeAll();
            }
        }

        /// <summary>
        /// Each entry becomes "type:usePercent:percent:amount", using the enum's integer value and
        /// default ToString forms, with records joined by "|". For example, type 2 in percent mode
        /// with 1.5 and 100 gives "2:True:1.5:100". On an exception the error is logged and "" is
        /// returned.
        /// </summary>
        public static string SerializeAll()
        {
            try
            {
                if (RiskParam.all != null)
                {
                    string str = "";
                    for (int i = 0; i < RiskParam.all.Count; i++)
                    {
                        str = string.Concat(str, ((int)RiskParam.all[i].InstrumentType).ToString(), ":");
                        str = string.Concat(str, RiskParam.all[i].usePercent.ToString(), ":");
                        // The decimals use the current culture's format, which decimal.TryParse in
                        // DeserializeAll also reads.
                        str = string.Concat(str, RiskParam.all[i].Percent.ToString(), ":");
                        str = string.Concat(str, RiskParam.all[i].Amount.ToString());
                        str = string.Concat(str, "|");
                    }
                    // Drops the trailing separator left by the last record.
                    str = str.TrimEnd(new char[] { '|' });
                    return str;
                }
                return "";
            }
            catch (Exception exception)
            {
                Utils.LogException(exception);
                return "";
            }
        }

        /// <summary>
        /// Only existing entries are updated. Records with fewer than four fields, an unparsable
        /// type or a type not in the list are skipped, and fields past the fourth are ignored. Null
        /// or empty input does nothing, and exceptions are logged.
        /// </summary>
        public static void DeserializeAll(string val)
        {
            try
            {
                if (!string.IsNullOrEmpty(val))
                {
                    if (RiskParam.all != null)
                    {
                        string[] strArrays = val.Split(new char[] { '|' });
                        for (int i = 0; i < strArrays.Length; i++)
                        {
                            string str = strArrays[i];
                            string[] strArrays1 = str.Split(new char[] { ':' });
                            if (strArrays1.Length >= 4)
                            {
                                string str1 = strArrays1[0];
                                InstrumentTypeEnum instrumentTypeEnum;
                                // Enum.TryParse accepts the integer form that SerializeAll writes
                                // as well as names.
                                if (Enum.TryParse<InstrumentTypeEnum>(str1, out instrumentTypeEnum))
                                {
                                    InstrumentTypeEnum instrumentTypeEnum1 = instrumentTypeEnum;
                                    RiskParam riskParam = null;
                                    // The first entry with this type is taken; if the text repeats
                                    // a type, the later record wins.
                                    for (int j = 0; j < RiskParam.all.Count; j++)
                                    {
                                        if (RiskParam.all[j].InstrumentType == instrumentTypeEnum1)
                                        {
                                            riskParam = RiskParam.all[j];
                                            break;
                                        }
                                    }
                                    if (riskParam != null)
                                    {
                                        string str2 = strArrays1[1];
                                        bool flag = false;
                                        // A flag that fails to parse becomes false, which switches
                                        // the entry to amount mode.
                                        bool.TryParse(str2, out flag);
                                        riskParam.UsePercent = flag;
                                        string str3 = strArrays1[2];
                                        decimal num = new decimal();
                                        // A percent or amount that fails to parse leaves the old
                                        // value in place.
                                        if (decimal.TryParse(str3, out num))
                                        {
                                            riskParam.Percent = num;
                                        }
                                        string str4 = strArrays1[3];
                                        decimal num1 = new decimal();
                                        if (decimal.TryParse(str4, out num1))
                                        {
                                            riskParam.Amount = num1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Utils.LogException(exception);
            }
        }

        /// <summary>
        /// The type name comes from localization keys; unknown instrument types give an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            string str;
            switch (this.instrumentType)
            {
                case InstrumentTypeEnum.Forex:
                    {
                        str = AppPaths.Localization.GetText("panel.newOrderEntry.risksParams.Forex");
                        break;
                    }
                case InstrumentTypeEnum.Futures:
                    {
                        str = AppPaths.Localization.GetText("panel.newOrderEntry.risksParams.Futures");
                        break;
                    }
                case InstrumentTypeEnum.Stocks:
                    {
                        str = AppPaths.Localization.GetText("panel.newOrderEntry.risksParams.Stocks");
                        break;
                    }
                case InstrumentTypeEnum.Corporate:
                    {
                        str = AppPaths.Localization.GetText("panel.newOrderEntry.risksParams.Corporate");
                        break;
                    }
                default:
                    {
                        str = "";
                        break;
                    }
            }
            return str;
        }

        public string FormatValue(Account acc)
        {
            // Amount mode needs an account to format the amount; with no account it returns "".
            if (!this.usePercent)
            {
                if (acc == null)
                {
                    return "";
                }
                return acc.formatTruncatePrice((double)this.Amount);
            }
            // Percent mode ignores the account, so 1.5 gives "1.50%", with separators set by the
            // current culture.
            return string.Concat(this.Percent.ToString("N2"), "%");
        }
    }
}
