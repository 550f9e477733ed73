/*
 * Wraps logged messages as records that can be sorted by time and turned into an export view.
 * CreateFormat picks a subclass by message code. Each subclass states whether an extra button is
 * shown, its caption and its content type. Its GetContent turns a list of records of that same
 * subclass into a result: a report, rendered XML, a plain-text subscription listing, or null. The
 * shared base exposes the field set as an array list or as strings and orders records by creation
 * time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Linq;
using __n68e6084e94209a6777b9d3f1;
using __n35a652fb269e3783e6721ab1;
using __ne87e609552d703bec882e285;
using __nc4d8bd4e06fb686084fc937c;
using com.TalnoNor.Trading.message;
using g;
using Messages;
using App.Trading.Gateway;


namespace Export
{
    internal abstract class ExportFormat : LogRecord, IComparable, IComparable<LogRecord>
    {
        /// <summary>
        /// Timestamp is taken from the UTC clock at construction, so CompareTo sorts by the order
        /// in which records were created, not by any time held in the fields.
        /// </summary>
        protected ExportFormat(int msgCode, h.MessageFieldSet fieldSet)
        {
            Timestamp = DateTime.UtcNow;
            Code = msgCode;
            Fields = fieldSet;
        }
        /// <summary>
        /// Maps a code to a subclass. 72 gives XML, 473 gives report and 71 gives text. Any other
        /// code, such as 0, gives the empty format, whose GetContent returns null.
        /// </summary>
        public static ExportFormat CreateFormat(int code, h.MessageFieldSet fieldSet)
        {
            switch (code)
            {
            case 72:
                return new XmlExportFormat(code, fieldSet);
            case 473:
                return new ReportExportFormat(code, fieldSet);
            case 71:
                return new TextExportFormat(code, fieldSet);
                default:
                return new EmptyExportFormat(code, fieldSet);
            }
        }
        public ArrayList GetData()
        {
            return Fields.ToArrayList();
        }
        public string ToStringView()
        {
            return Fields.ToViewString();
        }
        public override string ToString()
        {
            return Fields.ToString();
        }
        /// <summary>
        /// Any argument that is not a LogRecord, null included, raises ArgumentException rather
        /// than sorting first.
        /// </summary>
        public int CompareTo(object obj)
        {
            LogRecord other = obj as LogRecord;
            if (other != null)
            {
                return this.CompareTo(other);
            }
            else
            {
                throw new ArgumentException("Invalid argument");
            }
        }
        /// <summary>
        /// Only two ExportFormat records can be compared, and any other LogRecord subtype throws.
        /// Records with equal timestamps compare as 0.
        /// </summary>
        public int CompareTo(LogRecord other)
        {
            ExportFormat right = other as ExportFormat;
            if (right != null)
            {
                return this.Timestamp.CompareTo(right.Timestamp);
            }
            else
            {
                throw new ArgumentException("Invalid argument");
            }
        }

        public int MessageCode
        {
            get { return Code; }
        }
    }
    /// <summary>
    /// Fallback for codes with no export: no button, an empty caption and no content.
    /// </summary>
    internal class EmptyExportFormat : ExportFormat
    {
        public EmptyExportFormat(int msgCode, h.MessageFieldSet fieldSet) : base(msgCode, fieldSet) { }
        public override bool DisplayAdditionalButton
        {
            get { return false; }
        }
        public override string AdditionalButtionText
        {
            get { return String.Empty; }
        }
        public override ContentTypeEnum ContentType
        {
            get { return ContentTypeEnum.NoContent; }
        }
        public override object GetContent(List<LogRecord> inputList) 
        {
            return null;
        }
    }
    internal class ReportExportFormat : ExportFormat
    {
        public ReportExportFormat(int msgCode, h.MessageFieldSet fieldSet) : base(msgCode, fieldSet) { }
        public override bool DisplayAdditionalButton
        {
            get { return true; }
        }
        public override string AdditionalButtionText
        {
            get { return "RPT"; }
        }        
        public override ContentTypeEnum ContentType
        {
            get { return ContentTypeEnum.Text; }
        }
        public override object GetContent(List<LogRecord> inputList) 
        {
            // Cast requires every record in the list to be a ReportExportFormat. ToList forces the
            // cast, so one record of another type throws InvalidCastException before any report is
            // built.
            List<ReportExportFormat> objList = inputList.Cast<ReportExportFormat>().ToList<ReportExportFormat>();
            ReportMessageExtractor extractor = new ReportMessageExtractor();
            List<ReportMessage> source = new List<ReportMessage>();
            // Messages from all records are collected into one list, in list order, so a single
            // report covers the whole selection.
            objList.ForEach(delegate (ReportExportFormat x)
            {
                source.AddRange(extractor.ExtractMessages(x.Fields).Cast<ReportMessage>().ToList<ReportMessage>());
            });
            
            return OrderReport.CreateReport(source);
        }
    }
    internal class XmlExportFormat : ExportFormat
    {   
        public XmlExportFormat(int msgCode, h.MessageFieldSet fieldSet) : base(msgCode, fieldSet) { }
        public override bool DisplayAdditionalButton
        {
            get { return true; }
        }
        public override string AdditionalButtionText
        {
            get { return "XML"; }
        }
        public override ContentTypeEnum ContentType
        {
            get { return ContentTypeEnum.Text; }
        }

        public override object GetContent(List<LogRecord> inputList) 
        {
            // Same precondition as the report format: the whole list must hold XmlExportFormat
            // records.
            List<XmlExportFormat> objList = inputList.Cast<XmlExportFormat>().ToList<XmlExportFormat>();           
            XmlMessageExtractor extractor = new XmlMessageExtractor(); 
            List<XmlMessage> source = new List<XmlMessage>();
            objList.ForEach(delegate (XmlExportFormat x)
            {
                source.AddRange(extractor.ExtractMessages(x.Fields).Cast<XmlMessage>().ToList<XmlMessage>());
            });

            // One render call covers the messages of every record, and an empty input list passes
            // an empty list on.
            return XmlRenderer.Render(source);
        }
    }
    internal class TextExportFormat : ExportFormat
    {
        public TextExportFormat(int msgCode, h.MessageFieldSet fieldSet) : base(msgCode, fieldSet) { }
        public override bool DisplayAdditionalButton
        {
            get { return true; }
        }
        public override string AdditionalButtionText
        {
            get { return "TXT"; }
        }
        public override ContentTypeEnum ContentType
        {
            get { return ContentTypeEnum.PlainText; }
        }
        public override object GetContent(List<LogRecord> inputList) 
        {
            // Builds the listing in two passes. First each record's fields are wrapped in a
            // SubscriptionRequest, then each request is written out. An empty list yields an empty
            // string.
            List<TextExportFormat> objList = inputList.Cast<TextExportFormat>().ToList<TextExportFormat>();
            List<SubscriptionRequest> requests = new List<SubscriptionRequest>();
            objList.ForEach(delegate (TextExportFormat x)
            {
                requests.Add(new SubscriptionRequest(x.Fields));
            });            
            StringBuilder content = new StringBuilder();
            foreach (SubscriptionRequest ssm in requests)
            {
                SubscriptionAction Operation = ssm.GetAction();
                // Any action other than SUBSCRIBE is printed as UNSUBSCRIBE:, and the header then
                // ends with a line break.
                content.Append(Operation == SubscriptionAction.SUBSCRIBE ? "SUBSCRIBE:" : "UNSUBSCRIBE:");
                content.AppendLine(String.Empty);
                foreach (SubscriptionItem item in ssm.FieldSet.GetItems<SubscriptionItem>(h.MessageFieldSet.SubscriptionItems))
                {
                    string tradableId = item.GetTradableId();
                    int seansId = item.GetRouteId();
                    int level = item.GetLevel();
                    string str1;
                    // Only the exact values 1, 2, 4 and 32 get a label. For example, level 4
                    // prints L3 (QUOTE_TRADES), while a value such as 3 prints UNKNOWN.
                    switch (level)
                    {
                        case 1:
                            str1 = "L1 (QUOTE1, INSTRUMENT_PRICE_MESSAGE)";
                            break;
                        case 2:
                            str1 = "L2 (QUOTE2, QUOTE2_AGGREGATED)";
                            break;
                        case 4:
                            str1 = "L3 (QUOTE_TRADES)";
                            break;
                        case 32:
                            str1 = "IDBM (INSTRUMENT_DAY_BAR_MESSAGE)";
                            break;
                        default:
                            str1 ="UNKNOWN";
                            break;
                    }
                    content.AppendLine(str1);
                    // The instrument is looked up in the shared application cache by tradable id
                    // and route id, once per item.
                    Instrument Instrument = ApplicationContext.GetInstance().DataManager.GetInstrumentCache().FindInstrument(tradableId.ToString(), seansId);
                    // When the cache has no match, the raw ids are printed instead. For example,
                    // tradable id X1 with route 7 gives TradableId: X1 RouteId: 7.
                    string str2 = Instrument != null ? Instrument.DisplayName : string.Format("TradableId: {0} RouteId: {1}", tradableId, seansId);
                    content.AppendLine(str2);
                }
                // A blank line separates one request's block from the next.
                content.AppendLine(String.Empty);
            }
            return content.ToString();
        }
    }
}
