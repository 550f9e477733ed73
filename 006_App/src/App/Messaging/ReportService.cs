using com.TalnoNor.Trading.util;
using System;
using TalnoNor.Messages;

namespace App.Messaging
{
    /// <summary>
    /// Utility class for requesting reports from the server.
    /// </summary>
    internal partial class ReportService
    {
        private const string _Param_Login = "login";

        private MessageCaches _wrapperManager;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="parent">Parent</param>
        /// <param name="wrapperManager">Message wrapper manager</param>
        public ReportService(MessageProcessor2 parent,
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
        public InstrumentModels.__nce16bcb8b720a3705f6b4e75 GetReport(ReferenceModels.__n1bff12dc8d0b54d745c3ef6d reportParams)
        {
            // Without the value read from the parent's ezd there is no default wait timeout, so no
            // request is sent and null is returned.
            if (_parent.ezd == null) { return null; }

            // The parent's ezb is compared with the report id field to choose between the report
            // request and the stop order based request.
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
        public InstrumentModels.__nce16bcb8b720a3705f6b4e75 SendReportRequest(ReferenceModels.__n1bff12dc8d0b54d745c3ef6d reportParams)
        {
            ReportRequest reportPackage = new ReportRequest();
            // The request id is read back from the package so the collector below can match
            // replies carrying the same id.
            reportPackage.RequestId = (int)reportPackage.ReadRequestId();
            reportPackage.SetReportId(reportParams.__n4a03a67e54b2888222693e0d()); //reportParams.ReportType

            // Language is sent when the flag is unset or true; only an explicit false leaves it
            // out.
            if (!reportParams.__nf81a72c02d0819b64c7e9d58().HasValue || reportParams.__nf81a72c02d0819b64c7e9d58().Value)
            {
                reportPackage.SetLanguage(AdditionalProperties.__n9fbaf970defc174384f76eb3.__n6c78037753e7cddccf9d33bd());
            }

            if (reportParams.__n7ca496283075d244bb23370e().HasValue)
            {
                if (reportParams.__n7ca496283075d244bb23370e().Value)
                    reportPackage.SetIsTechnical(true);
            }

            foreach (System.Collections.Generic.KeyValuePair<string,string> pair in GetMergedParameters(reportParams)) 
            { 
                reportPackage.AddField(pair.Key, pair.Value);
            }

            // The request is sent before the collector is registered, so a very fast reply may
            // arrive before anything is waiting for it.
            _parent.SendRequest(reportPackage);

            ResultCollector messageFromServer = new ResultCollector();
            messageFromServer.ReferenceId = reportPackage.RequestId;

            // A timeout given in the params takes precedence over the parent's default.
            int maxWaitingTimeout = reportParams.__ne57835b4b74cfa25dcfe0e8f().HasValue ? reportParams.__ne57835b4b74cfa25dcfe0e8f().Value : _parent.ezd.fme;

            _wrapperManager.WaitForResponse(messageFromServer, maxWaitingTimeout);
            System.Collections.Generic.List<Messages2.FinalizableMessage> response = messageFromServer.Results;            

            // No results can mean either a business reject or a timeout; only a reject yields a
            // report, holding just its comment.
            if (response.Count == 0)
            {
                // Get error
                BusinessReject garriVikMsgError = messageFromServer.ResultMessage as BusinessReject;

                if (garriVikMsgError != null)
                {
                    InstrumentModels.__nce16bcb8b720a3705f6b4e75 outPutReport = new InstrumentModels.__nce16bcb8b720a3705f6b4e75();
                    outPutReport.__nc2604e2c46551e0693fa8525(garriVikMsgError.GetComment());
                    
                    return outPutReport;
                }

                // Null means the wait ran out, or the reply was neither a result nor a reject.
                return null;
            }
            else
            {
                return InstrumentModels.__nce16bcb8b720a3705f6b4e75.__nd39b5a9d119a90486aafa1fb(response);                
            }            
        }              

        /// <summary>
        /// Sends an extended report request and waits for the report.
        /// </summary>
        /// <param name="reportParams">Report params</param>
        /// <returns>Report</returns>
        public InstrumentModels.__nce16bcb8b720a3705f6b4e75 SendExtendedReportRequest(ReferenceModels.__n1bff12dc8d0b54d745c3ef6d reportParams)
        {
            StopOrderRequest reportPackage = new StopOrderRequest();
            reportPackage.RequestId = (int)reportPackage.ReadRequestId();
            // OrderType 1 and IsEnabled mark this stop order request as a report request;
            // IsEnabled also makes the collector wait for completion.
            reportPackage.OrderType = 1;
            // An empty description is stored in place of null.
            reportPackage.Description = !string.IsNullOrEmpty(reportParams.__nd5c510e21c581fafce33eade()) ? reportParams.__nd5c510e21c581fafce33eade() : "";
            reportPackage.AddField("reporttype", reportParams.__n4a03a67e54b2888222693e0d().ToString());
            reportPackage.IsEnabled = true;

            // Same rule as the plain request: language is added unless the flag is explicitly
            // false.
            if (reportParams.__nf81a72c02d0819b64c7e9d58().HasValue ? reportParams.__nf81a72c02d0819b64c7e9d58().Value : true)
            {
                reportPackage.Language = AdditionalProperties.__n9fbaf970defc174384f76eb3.__n6c78037753e7cddccf9d33bd();
            }

            if (reportParams.__n7ca496283075d244bb23370e().HasValue)
            {
                if (reportParams.__n7ca496283075d244bb23370e().Value)
                    reportPackage.IsTechnical = reportParams.__n7ca496283075d244bb23370e().Value;
            }

            foreach (System.Collections.Generic.KeyValuePair<string, string> pair in GetMergedParameters(reportParams))
            {
                reportPackage.AddField(pair.Key, pair.Value);
            }

            _parent.SendRequest(reportPackage);

            EntryCollector messageFromServer = new EntryCollector();
            // The collector takes its wait-for-completion setting from the request's IsEnabled
            // flag, so a multi-part reply is gathered in full.
            messageFromServer.WaitForCompletion = reportPackage.IsEnabled;
            messageFromServer.ReferenceId = reportPackage.RequestId;

            int maxWaitingTimeout = reportParams.__ne57835b4b74cfa25dcfe0e8f().HasValue ? reportParams.__ne57835b4b74cfa25dcfe0e8f().Value : _parent.ezd.fme;

            _wrapperManager.WaitForResponse(messageFromServer, maxWaitingTimeout);
            System.Collections.Generic.List<Messages2.CompletableMessage> response = messageFromServer.Entries;

            if (response.Count == 0)
            {
                // Get error
                BusinessReject garriVikMsgError = messageFromServer.ResultMessage as BusinessReject;

                if (garriVikMsgError != null)
                {
                    InstrumentModels.__nce16bcb8b720a3705f6b4e75 outPutReport = new InstrumentModels.__nce16bcb8b720a3705f6b4e75();
                    outPutReport.__nc2604e2c46551e0693fa8525(garriVikMsgError.GetComment());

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
        internal static InstrumentModels.__nce16bcb8b720a3705f6b4e75 ParseReportResponse(System.Collections.Generic.List<Messages2.CompletableMessage> response)
        {
            System.Text.StringBuilder reportBody = new System.Text.StringBuilder();
            response.ForEach(x => reportBody.Append(x.__na480fd7ca8c5d5f1662df5da()));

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
                    return InstrumentModels.__nce16bcb8b720a3705f6b4e75.__nd39b5a9d119a90486aafa1fb(xmlDoc);
                }
                else
                {
                    return InstrumentModels.__nce16bcb8b720a3705f6b4e75.__nd39b5a9d119a90486aafa1fb(InstrumentModels.__nce16bcb8b720a3705f6b4e75.__n2c10b90fe6cfe3743e72fa30(xmlDoc));
                }                
            }
            catch (Exception)
            {
                // XML string to XML structure convertion falled
            }

            return null;
        }

        /// <summary>
        /// Merges parameters from param (named params) property and from report form with complex parameters
        /// </summary>
        /// <param name="reportParams">Report params</param>
        /// <returns>Parameters dictionary with parameters from param (named params) property and from report form complex parameters</returns>
        private System.Collections.Generic.Dictionary<string, string> GetMergedParameters(ReferenceModels.__n1bff12dc8d0b54d745c3ef6d reportParams)
        {
            System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

            if (reportParams.__n8949ed847e7ff6f2746ba9bf() != null)
            {
                // Both ends of the range are converted from DateTime ticks by the Utils helper and
                // then sent as strings.
                parameters["fromDate"] = Utils.__n9eb94413645db4ecd78c1d06(reportParams.__n8949ed847e7ff6f2746ba9bf().__n9bdbd0a41ac862e552a306e6().Ticks).ToString();
                parameters["toDate"] = Utils.__n9eb94413645db4ecd78c1d06(reportParams.__n8949ed847e7ff6f2746ba9bf().__n008ea4b1ede5000564c94c4b().Ticks).ToString();
            }

            if (!string.IsNullOrEmpty(reportParams.__nd30c476e8354fa3ceb14031e.__n6d5c1e7f65b2108185ad6f38()))
            {
                parameters[_Param_Login] = reportParams.__nd30c476e8354fa3ceb14031e.__n6d5c1e7f65b2108185ad6f38();
            }

            if (string.IsNullOrEmpty(reportParams.__nc9667ca74b253b24854fa366()))
            {
                return parameters;
            }

            // The complex parameters come as a bare XML fragment of sibling elements, so they are
            // wrapped in a single root before parsing.
            string xmlString = "<top>" + reportParams.__nc9667ca74b253b24854fa366() + "</top>";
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
                Utils.__n93ab36ab64f21d2f8564a0ae(e);
            }

            return parameters;
        }

        #endregion
    }
}
