/*
 * Abstract base for message views that wrap a field set together with a message code and an id.
 * Create maps a code to its view subclass and falls back to EmptyMessage. ExportToJson writes the
 * field set into a byte buffer and serializes those bytes as JSON. FromJson reverses this and
 * takes the code from the decoded fields to choose the subclass. RegisterDeserializer hooks
 * FromJson into JsonToMsgConverter.
 */
using System;
using System.Collections;
using App.Messaging;
using Fields;
using MessageViews;
using Serialization;
using VisualTrace;

namespace MessageContent
{
    internal abstract partial class MessageBase : Message, IMessageView
    {
        #region Properties
        /// <summary>
        /// Set only in the constructor. It is not part of the exported JSON, so FromJson takes it
        /// from its caller.
        /// </summary>
        public long MessageId { get; private set; }

        #endregion Properties

        #region Constructors
        protected MessageBase(int msgCode, FieldSet fieldSet, long msgId)
        {
            MessageId = msgId;
            this.MessageCode = msgCode;
            this.fieldSet = fieldSet;
        }

        #endregion Constructors

        #region Static data
        /// <summary>
        /// Call this function at once as if to init class contains required converter
        /// </summary>
        public static void RegisterDeserializer()
        {
            JsonToMsgConverter.Deserializer = FromJson;
        }
        #endregion Static data

        #region Public Methods
        /// <summary>
        /// Codes 102 and 111 both give a level-2 view. An unknown code, e.g. 999, gives an
        /// EmptyMessage that keeps code 999.
        /// </summary>
        public static MessageBase Create(int msgCode, FieldSet fieldSet, long msgId)
        {
            switch (msgCode)
            {
                case 72: return new XmlMessage(msgCode, fieldSet, msgId);//XML
                case 473: return new ReportMessage(msgCode, fieldSet, msgId);//RPT
                case 482: return new JsonMessage(msgCode, fieldSet, msgId);//TXT
                case 71: return new SubscriptionMessage(msgCode, fieldSet, msgId);//TXT
                case 102:
                case 111: return new Level2PriceMessage(fieldSet, msgId);//L2P
                case 432: return new NestedMessage(fieldSet, msgId);//MSG
                case 404: return new HistoryMessage(fieldSet, msgId);//H
                default: return new EmptyMessage(msgCode, fieldSet, msgId);
            }
        }

        /// <summary>
        /// Get data from field set
        /// </summary>
        /// <returns></returns>
        public ArrayList GetData()
        {
            return fieldSet.GetData();
        }

        public string ToStringView()
        {
            return fieldSet.ToStringView();
        }

        public override string ToString()
        {
            return fieldSet.ToString();
        }

        public string ExportToJson()
        {
            var bufferForWrite = new ByteBuffer();
            fieldSet.Write(bufferForWrite, Int32.MaxValue);
            return JsonSerializerHelper.Serialize(bufferForWrite.getRawData());
        }

        public static Message FromJson(string json, long msgId)
        {
            var bytes = JsonSerializerHelper.Deserialize<byte[]>(json);
            var fs = new FieldSet();
            var bufferForRead = new ByteBuffer(bytes);
            fs.Read(bufferForRead);
            // The code comes from the decoded fields rather than the caller, so a round trip
            // restores the same subclass.
            return Create(fs.GetFieldValue(MessageField.Instance.MSG_CODE), fs, msgId);
        }

        #endregion Public Methods

        #region Properties
        /// <summary>
        /// Assigned once in the constructor and read-only afterwards.
        /// </summary>
        public int MessageCode { get; }

        #endregion Properties
    }
}
