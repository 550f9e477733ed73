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




namespace Reports
{

    internal abstract partial class ReportBase : LogMessage, IJsonExportable
    {
        #region ICloneable Members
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
            MessageFactory.JsonParser = FromJson;
        }

        /// <summary>
        /// Maps a protocol message code to its report type; unknown codes become a GenericReport.
        /// Codes 111 and 102 both produce an OrderReport.
        /// </summary>
        public static ReportBase CreateFromCode(int msgCode, FieldSet fieldSet, long msgId)
        {
            // most common
            switch (msgCode)
            {
                case 72:
                    return new SnapshotReport(msgCode, fieldSet, msgId);
                case 473:
                    return new TableReport(msgCode, fieldSet, msgId);
                case 482:
                    return new TextReport(msgCode, fieldSet, msgId);
                case 71:
                    return new StatusReport(msgCode, fieldSet, msgId);
                case 111:
                case 102:
                    return new OrderReport(fieldSet, msgId);
                case 432:
                    return new MessageReport(fieldSet, msgId);
				 case 404:
                    return new NewsReport(fieldSet, msgId);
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

        /// <summary>
        /// Writes the fields to binary with no size limit and stores the bytes as JSON, which
        /// FromJson reads back.
        /// </summary>
        public string ExportToJson()
        {
            BinaryBuffer bf = new BinaryBuffer();
            Fields.Write(bf, int.MaxValue);

            return Utilities.JsonHelper.Serialize(bf.ToArray());
        }

        /// <summary>
        /// Reverses ExportToJson: the JSON holds the raw field bytes, and the report type is picked
        /// again from the message type field.
        /// </summary>
        public static LogMessage FromJson(string json, long msgId)
        {
            var byteArray = Utilities.JsonHelper.Deserialize<byte[]>(json);
            FieldSet fieldSet = new FieldSet();
            BinaryBuffer stream = new BinaryBuffer(byteArray);
            fieldSet.Read(stream);

            ProtocolFields messageCodeKey = ProtocolFields.Instance;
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

            // Every entry in inputList must be a TextReport, or Cast throws. Each converted
            // message is read as UTF-8 JSON and added as an indented block ending with a newline;
            // an empty list gives an empty string.
            var settingsDecoder = new OrderSettingsDecoder();

            {
                var messages = new List<Messages2.MetadataReader>();

                inputList.Cast<TextReport>().ToList().ForEach(x => messages.AddRange(settingsDecoder.ConvertFields(x.Fields).Select(y => (Messages2.MetadataReader) y).ToList()));

                string result = string.Empty;
                foreach (Messages2.MetadataReader message in messages)
                {
                    var bytes = message.ToBytes();

                    var json = System.Text.Encoding.UTF8.GetString(bytes);
                    var jsonList = JsonModels.JsonEntry.ParseList(json);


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

        /// <summary>
        /// Every entry must be a TableReport; all of their messages are combined into one table.
        /// </summary>
        public override object GetContent(List<LogMessage> inputList)
        {

            var listDecoder = new NestedListDecoder2();
            var messages = new List<Messages2.FinalizableMessage>();

            inputList.Cast<TableReport>().ToList().ForEach(x => messages.AddRange(listDecoder.ConvertFields(x.Fields).Select(y => (Messages2.FinalizableMessage) y).ToList()));

            return InstrumentModels.MessageTableBuilder.BuildTable(messages);
        }
    }
	internal class MessageReport : ReportBase
    {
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

        /// <summary>
        /// Every entry must be a MessageReport. Each one may hold several compressed field sets,
        /// and each set becomes its own report with id -1, since it has no log id of its own.
        /// </summary>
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
                    int messageCode = messageValue.GetShort(messageCodeKey.MsgType);
                    wrappedMessages.Add(ReportBase.CreateFromCode(messageCode, messageValue, -1L));
                }
            }

            return wrappedMessages;
        }
    }
}
namespace TalnoNor.Messages
{
    internal enum ReportLevel
    {
        /// <summary>
        /// Info message - description for example instrunemt descriptions
        /// </summary>
        [Description("info")]
        Info,
        /// <summary>
        /// Error report - for example instrunemt params
        /// </summary>
        [Description("error report")]
        ErrorReport
    }

    /// <summary>
    /// The numeric values do not follow the order of the names: Neutral is 0 and None is -1.
    /// </summary>
    public enum TradeDirection
    {
        None = -1,
        Buy = 1,
        Neutral = 0,
        Sell = 2,
        Cancel = 3
    }

    public enum FieldCode
    {
        Value00,
        Value01,
        Value02,
        Value03,
        Value04,
        Value05,
        Value06,
        Value07,
        Value08,
        Value09,
        Value10,
        Value11,
        Value12,
        Value13,
        Value14,
        Value15,
        Value16,
        Value17,
        Value18,
        Value19,
    }

    public enum Switch
    {
        Disabled,
        Enabled
    }
}
namespace App.Messaging
{
    /// <summary>
    /// Bit flags; Read | Write gives 3.
    /// </summary>
    [Flags]
    internal enum AccessFlags
    {
        None = 0,
        Read = 1,
        Write = 2
    }

    internal interface ISocketConnection:IDisposable
    {
        bool SendData(byte[] message);
        void Disconnect();
        bool Connected { get; }

    }

}
namespace Serialization
{
    internal interface IFieldCodec
    {
        byte WireCode { get; }

        Type ValueType { get; }

        Object Read(BinaryBuffer buffer);

        void Write(BinaryBuffer buffer, object value);
    }
}
namespace SelviFen.Messages
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal enum PercentAbsoluteDayType : byte
    {
        Worst,
        Best,
    }
}
namespace Gateway
{
    public interface IRouteDirectory
    {

        com.TalnoNor.Trading.message.Message[] ParseMessages(byte[] msg);

        void Reset();

        Hashtable LegacyTable { get; }

        Dictionary<int, string> NameById { get; }

        string LookupName(int id);

        System.Collections.Concurrent.ConcurrentDictionary<int, string> IdToName { get; }

        System.Collections.Concurrent.ConcurrentDictionary<string, int> NameToId { get; }

        Dictionary<int, Dictionary<int, string>> RouteTable { get; }

        string GetRouteName(int routeId, int sourceId);

        int MaxRetries { get; set; }

        string SessionId { get; set; }

    }

}
namespace Connectivity
{
    internal enum LinkState
    {
        Disconnected = 0,
        Connected = 1
    }
}
