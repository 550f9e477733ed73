/*
 * Declares two Messages. A risk plan names a plan id, an account and a plan name, and holds
 * RiskPlanData items in a list that starts empty. A risk warning carries a count, a text and
 * byte-sized level and kind values.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;

using com.TalnoNor.Trading;

namespace App.Alerts
{
    public class RiskPlanMessage : Message
    {
        public long PlanId;
        public string AccountId;
        public string PlanName;
        public List<RiskPlanData> PlanItems;

        public RiskPlanMessage()
        {
            Code = CODE_SELVIFEN_RISK_PLAN_MESSAGE;
            PlanItems = new List<RiskPlanData>();
        }
    }

    public class RiskWarningMessage : Message
    {
        public const string HeaderKey = "RiskRuleWarning.Header";
        /// <summary>
        /// These level constants are ints while Level is a byte; both 10 and 12 fit in a byte.
        /// </summary>
        public const int WarningLevel = 10;
        public const int ErrorLevel = 12;
        public int WarningCount;
        public string Text;
        public byte Level;
        public byte Kind;

        public RiskWarningMessage()
        {
            Code = CODE_RISK_WARN_MESSAGE;
        }
    }
}
