using com.TalnoNor.Trading.util;
using System;
using TalnoNor.Messages;
using OrderReport = Trading.Orders.QuickTableSet;
using ReportParams = App.Messages.ReportDefinition;

namespace App.Messaging
{
    /// <summary>
    /// Utility class for requesting reports from the server.
    /// </summary>
    internal partial class ReportService
    {
        private const string _Param_Login = "login";

        private MessageCaches _wrapperManager;

        private App.Trading.Gateway.ZaltalixGateway _parent;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="parent">Parent</param>
        /// <param name="wrapperManager">Message wrapper manager</param>
        public ReportService(App.Trading.Gateway.ZaltalixGateway parent,
                  MessageCaches wrapperManager)
        {
            _parent = parent;
            _wrapperManager = wrapperManager;            
        }               

        /// <summary>
        /// Gets report.
        /// </summary>
        /// <param name="reportParams">Report params</param>
        /// <returns>Report</returns>
        public OrderReport GetReport(ReportParams reportParams)
        {
            // Without the settings of a connect there is no default wait timeout, so no request is
            // sent and null is returned.
            if (_parent.Settings == null) { return null; }

            // The highest field number the server takes is compared with the report id field to
            // choose between the report request and the stop order based request.
            if (_parent.Session.ProtocolVersion >= FieldModel.ProtocolFields.Instance.FieldReportId)
            {
                return SendReportRequest(reportParams);
            }

            return SendExtendedReportRequest(reportParams);
        }               

        /// <summary>
        /// Sends a report request and waits for the report.
        /// </summary>
        /// <param name="reportParams">Report params</param>
        /// <returns>Report</returns>
        public OrderReport SendReportRequest(ReportParams reportParams)
        {
            ReportRequest reportPackage = new ReportRequest();
            // The request id is read back from the package so the collector below can match
            // replies carrying the same id.
            reportPackage.RequestId = (int)reportPackage.ReadRequestId();
            reportPackage.SetReportId(reportParams.ReportId); //reportParams.ReportType

            // Language is sent when the flag is unset or true; only an explicit false leaves it
            // out.
            if (!reportParams.IsPublic.HasValue || reportParams.IsPublic.Value)
            {
                reportPackage.SetLanguage(global::Charting.Localization2.CurrentLocale);
            }

            if (reportParams.IsScheduled.HasValue)
            {
                if (reportParams.IsScheduled.Value)
                    reportPackage.SetIsTechnical(true);
            }

            foreach (System.Collections.Generic.KeyValuePair<string,string> pair in GetMergedParameters(reportParams)) 
            { 
                reportPackage.AddField(pair.Key, pair.Value);
            }

            ResultCollector messageFromServer = new ResultCollector();
            messageFromServer.ReferenceId = reportPackage.RequestId;
            // Registered before the send, so a reply that comes at once still finds it.
            _wrapperManager.Register(messageFromServer);
            _parent.SendRequest(reportPackage);

            // A timeout given in the params takes precedence over the parent's default.
            int maxWaitingTimeout = reportParams.PageSize.HasValue ? reportParams.PageSize.Value : _parent.Settings.Timeout;

            _wrapperManager.WaitForResponse(messageFromServer, maxWaitingTimeout);
            System.Collections.Generic.List<App.Alerts.ReportGroupResponseMessage> response = messageFromServer.Results;            

            // No results can mean either a business reject or a timeout; only a reject yields a
            // report, holding just its comment.
            if (response.Count == 0)
            {
                // Get error
                BusinessReject garriVikMsgError = messageFromServer.ResultMessage as BusinessReject;

                if (garriVikMsgError != null)
                {
                    OrderReport outPutReport = new OrderReport();
                    outPutReport.ErrorText = garriVikMsgError.GetComment();
                    
                    return outPutReport;
                }

                // Null means the wait ran out, or the reply was neither a result nor a reject.
                return null;
            }
            else
            {
                return OrderReport.FromMessages(response);                
            }            
        }              

        /// <summary>
        /// Sends an extended report request and waits for the report.
        /// </summary>
        /// <param name="reportParams">Report params</param>
        /// <returns>Report</returns>
        public OrderReport SendExtendedReportRequest(ReportParams reportParams)
        {
            StopOrderRequest reportPackage = new StopOrderRequest();
            reportPackage.RequestId = (int)reportPackage.ReadRequestId();
            // OrderType 1 and IsEnabled mark this stop order request as a report request;
            // IsEnabled also makes the collector wait for completion.
            reportPackage.OrderType = 1;
            // An empty description is stored in place of null.
            reportPackage.Description = !string.IsNullOrEmpty(reportParams.ReportName) ? reportParams.ReportName : "";
            reportPackage.AddField("reporttype", reportParams.ReportId.ToString());
            reportPackage.IsEnabled = true;

            // Same rule as the plain request: language is added unless the flag is explicitly
            // false.
            if (reportParams.IsPublic.HasValue ? reportParams.IsPublic.Value : true)
            {
                reportPackage.Language = global::Charting.Localization2.CurrentLocale;
            }

            if (reportParams.IsScheduled.HasValue)
            {
                if (reportParams.IsScheduled.Value)
                    reportPackage.IsTechnical = reportParams.IsScheduled.Value;
            }

            foreach (System.Collections.Generic.KeyValuePair<string, string> pair in GetMergedParameters(reportParams))
            {
                reportPackage.AddField(pair.Key, pair.Value);
            }

            EntryCollector messageFromServer = new EntryCollector();
            // The collector takes its wait-for-completion setting from the request's IsEnabled
            // flag, so a multi-part reply is gathered in full.
            messageFromServer.WaitForCompletion = reportPackage.IsEnabled;
            messageFromServer.ReferenceId = reportPackage.RequestId;
            _wrapperManager.Register(messageFromServer);
            _parent.SendRequest(reportPackage);

            int maxWaitingTimeout = reportParams.PageSize.HasValue ? reportParams.PageSize.Value : _parent.Settings.Timeout;

            _wrapperManager.WaitForResponse(messageFromServer, maxWaitingTimeout);
            System.Collections.Generic.List<Messages2.CompletableMessage> response = messageFromServer.Entries;

            if (response.Count == 0)
            {
                // Get error
                BusinessReject garriVikMsgError = messageFromServer.ResultMessage as BusinessReject;

                if (garriVikMsgError != null)
                {
                    OrderReport outPutReport = new OrderReport();
                    outPutReport.ErrorText = garriVikMsgError.GetComment();

                    return outPutReport;
                }
                else
                {
                    return null;
                }
                
            }
            else
            {
                return ParseReportResponse(response);
            }
        }               

        #region Additional

        /// <summary>
        /// Joins the reply parts in arrival order and parses them as one XML document; returns null
        /// if the XML does not load.
        /// </summary>
        internal static OrderReport ParseReportResponse(System.Collections.Generic.List<Messages2.CompletableMessage> response)
        {
            System.Text.StringBuilder reportBody = new System.Text.StringBuilder();
            response.ForEach(x => reportBody.Append(x.GetText()));

            string builtXmlString = reportBody.ToString();

            // Any text before the XML declaration is dropped. Text with neither a declaration nor
            // a report element is wrapped into a garrivik-response/report document.
            int startTagIndex = builtXmlString.IndexOf("<?xml");

            if (startTagIndex >= 0)
            {
                builtXmlString = builtXmlString.Remove(0, startTagIndex);
            }
            else if (!builtXmlString.Contains("<report>"))
            {
                builtXmlString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><garrivik-response><report>" + builtXmlString + "</report></garrivik-response>";
            }

            try
            {
                // With XmlResolver set to null, external entities and DTDs are not resolved while
                // the server text is parsed.
                var xmlDoc = new System.Xml.XmlDocument { XmlResolver = null };
                xmlDoc.LoadXml(builtXmlString);

                var tableNodes = xmlDoc.GetElementsByTagName("table");

                // Replies holding table elements go to the XML overload; otherwise the document is
                // first converted by the other static helper.
                if (tableNodes != null && tableNodes.Count > 0)
                {     
                    return OrderReport.FromXml(xmlDoc);
                }
                else
                {
                    return OrderReport.FromXml(OrderReport.ConvertReportToTable(xmlDoc));
                }                
            }
            catch (Exception e)
            {
                // XML string to XML structure convertion falled
                Utils.LogException(e);
            }

            return null;
        }

        /// <summary>
        /// Merges parameters from param (named params) property and from report form with complex parameters
        /// </summary>
        /// <param name="reportParams">Report params</param>
        /// <returns>Parameters dictionary with parameters from param (named params) property and from report form complex parameters</returns>
        private System.Collections.Generic.Dictionary<string, string> GetMergedParameters(ReportParams reportParams)
        {
            System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

            if (reportParams.Period != null)
            {
                // Both ends of the range are converted from DateTime ticks by the Utils helper and
                // then sent as strings.
                parameters["fromDate"] = Utils.toTicks(reportParams.Period.From().Ticks).ToString();
                parameters["toDate"] = Utils.toTicks(reportParams.Period.To().Ticks).ToString();
            }

            if (!string.IsNullOrEmpty(reportParams.Options.Title))
            {
                parameters[_Param_Login] = reportParams.Options.Title;
            }

            if (string.IsNullOrEmpty(reportParams.Filter))
            {
                return parameters;
            }

            // The complex parameters come as a bare XML fragment of sibling elements, so they are
            // wrapped in a single root before parsing.
            string xmlString = "<top>" + reportParams.Filter + "</top>";
            var xmlDoc = new System.Xml.XmlDocument { XmlResolver = null };

            try
            {
                xmlDoc.LoadXml(xmlString);

                foreach (System.Xml.XmlNode node in xmlDoc.ChildNodes[0].ChildNodes)
                {
                    // Each element needs name and value attributes. A missing one throws, which is
                    // logged, and the parameters parsed before it are kept.
                    string key = node.Attributes["name"].Value;
                    if (!parameters.ContainsKey(key))
                    {
                        parameters[key] = node.Attributes["value"].Value;
                    }
                }
            }
            catch (Exception e)
            {
                // A parse error is logged rather than thrown, and the report is still requested
                // with the parameters gathered so far.
                Utils.LogException(e);
            }

            return parameters;
        }

        #endregion
    }
}
