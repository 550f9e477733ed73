/*
 * Defines a report request Message with code 92 and the name, type and value entries it sends as
 * parameters.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.message;
namespace App.Alerts
{
    public class ReportRequestMessage : Message
    {
        public string ReportName;
        public int ReportId;
        public ReportFilter Filter;
        public List<ReportParam> ReportParams;

        public ReportRequestMessage()
        {
            Code = 92;
            // The parameter list is created here, so callers can add entries right after
            // construction.
            ReportParams = new List<ReportParam>();
        }
    }
    public class ReportParam
    {
        public string ParamName;
        public AllowedReportParamType ParamType;
        public string ParamValue;
    }
}
