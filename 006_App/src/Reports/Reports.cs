/*
 * Wraps decoded protocol field sets as log entries and picks a report class from the message type
 * code. Each class decides whether it shows an extra button, what that button's label and content
 * kind are, and how a selection of entries becomes displayable content. An entry is stored as JSON
 * holding its field set's binary form. FromJson, set as the content factory by RegisterFactory,
 * reads the type code back from the fields and goes through CreateFromCode, so a stored entry
 * returns as the same class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Common;
using MessageLog;
using com.TalnoNor.Data.message.controller;
using com.TalnoNor.Trading.message;
using Gateway;
using CashPricing;
using FieldModel;
using Reports;
using TalnoNor.Messages;
using Export;
using App.Decoders;
using App.Messaging;
using com.TalnoNor.Trading.message.controller;
using MessageContent;




namespace Reports
{

    internal abstract partial class ReportBase : LogMessage, App.Content2.IContentItem
    {
        #region ICloneable Members
        /// <summary>
        /// Set only from the constructor's msgId; ExportToJson does not write it, so FromJson takes
        /// the id from its caller.
        /// </summary>
        public long Id { get; private set; }

        #endregion

        protected ReportBase(int msgCode, FieldSet fieldSet, long msgId)
        {
            Id = msgId;
            this.messageCode = msgCode;

            Fields = fieldSet;
        }
        public static void RegisterFactory()
        {
            // Points ContentRegistry at FromJson, so content it rebuilds from JSON goes through
            // CreateFromCode; calling this again sets the same delegate.
            App.Content2.ContentRegistry.ContentFactory = FromJson;
        }

        /// <summary>
        /// Maps a protocol message code to its report type; unknown codes become a GenericReport.
        /// Codes 111 and 102 both produce a Level2PriceMessage.
        /// </summary>
        public static ReportBase CreateFromCode(int msgCode, FieldSet fieldSet, long msgId)
        {
            // most common
            switch (msgCode)
            {
                case 72:
                    return new XmlMessage(msgCode, fieldSet, msgId);
                case 473:
                    return new TableReport(msgCode, fieldSet, msgId);
                case 482:
                    return new TextReport(msgCode, fieldSet, msgId);
                case 71:
                    return new SubscriptionMessage(msgCode, fieldSet, msgId);
                case 111:
                case 102:
                    return new Level2PriceMessage(fieldSet, msgId);
                case 432:
                    return new MessageReport(fieldSet, msgId);
				 case 404:
                    return new NewsReport(fieldSet, msgId);
                // Any code not listed above yields a GenericReport, which has no button and null
                // content.
                default:
                    return new GenericReport(msgCode, fieldSet, msgId);
            }
        }

        public ArrayList GetData()
        {
            return Fields.DescribeList();
        }

        /// <summary>
        /// представление контента сообщения в текстовом виде
        /// </summary>
        /// <returns></returns>
        public string ToStringView()
        {
            return Fields.Describe();
        }

        public override string ToString()
        {
            return this.Fields.ToString();
        }

        public string ExportToJson()
        {
            BinaryBuffer bf = new BinaryBuffer();
            // The whole field set is written, MsgType included, and FromJson needs that field to
            // choose the class again.
            Fields.Write(bf, int.MaxValue);

            return Core.Json.JsonHelper.Serialize(bf.ToArray());
        }

        public static ReportBase FromJson(string json, long msgId)
        {
            var byteArray = Core.Json.JsonHelper.Deserialize<byte[]>(json);
            FieldSet fieldSet = new FieldSet();
            BinaryBuffer stream = new BinaryBuffer(byteArray);
            // Read is the counterpart of Write in ExportToJson, so the JSON must come from that
            // method.
            fieldSet.Read(stream);

            ProtocolFields messageCodeKey = ProtocolFields.Instance;
            // For example, JSON exported from a TableReport holds MsgType 473, which leads
            // CreateFromCode back to TableReport.
            int msgCode = fieldSet.GetShort(messageCodeKey.MsgType);

            return CreateFromCode(msgCode, fieldSet, msgId);
        }

        public int MessageCode
        {
            get
            {
                return this.messageCode;
            }
        }

        /// <summary>
        /// A plain enum cast maps the log's content kind to the registry's, so the two enums must
        /// keep matching underlying values.
        /// </summary>
        App.Content2.ContentKind App.Content2.IContentItem.ContentType => (App.Content2.ContentKind)ContentType;

        /// <summary>
        /// Every item in inputList must be a LogMessage, or Cast throws InvalidCastException when
        /// ToList enumerates it.
        /// </summary>
        object App.Content2.IContentItem.GetContent(List<App.Content2.IContentItem> inputList) => GetContent(inputList.Cast<LogMessage>().ToList());
    }
}
namespace Reports
{
    internal class GenericReport : ReportBase
    {
        public GenericReport(int msgCode, FieldSet fieldSet, long msgId)
            : base(msgCode, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton
        {
            get
            {
                return false;
            }
        }

        public override string AdditionalButtionText
        {
            get
            {
                return string.Empty;
            }
        }

        public override MessageLog.ContentKind ContentType
        {
            get
            {
                return ContentKind.None;
            }
        }

        public override object GetContent(List<LogMessage> inputList)
        {
            return null;
        }
    }

    internal class TextReport : ReportBase
    {
        public TextReport(int msgCode, FieldSet fieldSet, long msgId)
            : base(msgCode, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton
        {
            get
            {
                return true;
            }
        }

        public override string AdditionalButtionText
        {
            get
            {
                return "TXT";
            }
        } 

        public override MessageLog.ContentKind ContentType
        {
            get
            {
                return ContentKind.Text;
            }
        }

        public override object GetContent(List<LogMessage> inputList)
        {

            var settingsDecoder = new OrderSettingsDecoder();

            {
                var messages = new List<App.Alerts.MetadataControlMessage>();

                // Every entry must be a TextReport and every converted message a
                // MetadataControlMessage, or the casts throw; messages from all entries are
                // gathered in input order.
                inputList.Cast<TextReport>().ToList().ForEach(x => messages.AddRange(settingsDecoder.ConvertFields(x.Fields).Select(y => (App.Alerts.MetadataControlMessage) y).ToList()));

                string result = string.Empty;
                foreach (App.Alerts.MetadataControlMessage message in messages)
                {
                    var bytes = message.MetadataData;

                    // MetadataData is read as UTF-8 JSON; if the text is not valid JSON,
                    // JToken.Parse throws and the whole call fails.
                    var json = System.Text.Encoding.UTF8.GetString(bytes);
                    var jsonList = Newtonsoft.Json.Linq.JToken.Parse(json);


                    // Each payload is re-serialized indented and followed by a newline, so two
                    // messages give two JSON blocks in a row, and no messages give an empty
                    // string.
                    result += Newtonsoft.Json.JsonConvert.SerializeObject(jsonList, Newtonsoft.Json.Formatting.Indented) + "\n";
                }
                return result;
            }
        }
    }

    internal class TableReport : ReportBase
    {
        public TableReport(int msgCode, FieldSet fieldSet, long msgId)
            : base(msgCode, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton
        {
            get
            {
                return true;
            }
        }

        public override string AdditionalButtionText
        {
            get
            {
                return "RPT";
            }
        }

        public override MessageLog.ContentKind ContentType
        {
            get
            {
                return ContentKind.Table;
            }
        }

        public override object GetContent(List<LogMessage> inputList)
        {

            var listDecoder = new NestedListDecoder2();
            var messages = new List<App.Alerts.ReportGroupResponseMessage>();

            // The messages of all entries go into one list, so the table set is built from the
            // whole selection at once; the same casts must hold as in TextReport.
            inputList.Cast<TableReport>().ToList().ForEach(x => messages.AddRange(listDecoder.ConvertFields(x.Fields).Select(y => (App.Alerts.ReportGroupResponseMessage) y).ToList()));

            return Trading.Orders.QuickTableSet.FromMessages(messages);
        }
    }
	internal class MessageReport : ReportBase
    {
        /// <summary>
        /// The code is fixed to 432, the code that CreateFromCode maps to this class.
        /// </summary>
        public MessageReport(FieldSet fieldSet, long msgId)
            : base(432, fieldSet, msgId)
        {
        }

        public override bool DisplayAdditionalButton
        {
            get
            {
                return true;
            }
        }

        public override string AdditionalButtionText
        {
            get
            {
                return "MSG";
            }
        }

        public override MessageLog.ContentKind ContentType
        {
            get
            {
                return ContentKind.Messages;
            }
        }

        public override object GetContent(List<LogMessage> inputList)
        {
            List<MessageReport> myList = inputList.Cast<MessageReport>().ToList();
            List<LogMessage> wrappedMessages = new List<LogMessage>();
            CompressedMessageDecoder deserializer = new CompressedMessageDecoder(new ClientContext(null));
            ProtocolFields messageCodeKey = ProtocolFields.Instance;
            foreach (var value in myList)
            {
                foreach (var messageValue in deserializer.DecodeFieldSets(value.Fields))
                {
                    // Each nested field set carries its own MsgType, so it becomes whatever report
                    // class its code maps to. A nested 432 becomes another MessageReport, whose
                    // content is decoded only when it is asked for.
                    int messageCode = messageValue.GetShort(messageCodeKey.MsgType);
                    // Every nested report gets Id -1, so Id cannot tell nested reports apart.
                    wrappedMessages.Add(ReportBase.CreateFromCode(messageCode, messageValue, -1L));
                }
            }

            return wrappedMessages;
        }
    }
}
