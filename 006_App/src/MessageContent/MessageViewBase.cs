/*
 * Wraps a field set, its message code and an id in a view object, and chooses the view subclass
 * from the code. Create does the choosing, both for fresh field sets and for FromJson, which
 * rebuilds a field set from a JSON string and reads the code back out of its data; ExportToJson
 * runs the other way, from fields to a JSON string. RegisterFactory hands FromJson to a static
 * member of another type so code there can rebuild views. MsgMessageView takes the inner field
 * sets of each view and sends each one back through Create.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MessageContent
{
    internal abstract class MessageViewBase : __n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6, __n0d83db6a3c145660abe44715.__n05c789610213d00b1127957a
    {
        private readonly __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 messageCode;
        protected readonly a.FieldSet fields;

        /// <summary>
        /// Set once in the constructor; views rebuilt from a batch by MsgMessageView get -1.
        /// </summary>
        public long Id { get; private set; }

        protected MessageViewBase(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 msgCode, a.FieldSet fieldSet, long msgId)
        {
            Id = msgId;
            messageCode = msgCode;
            fields = fieldSet;
        }

        /// <summary>
        /// Assigns FromJson to a static member of another type, so code holding only that member
        /// can turn a JSON string and an id into a view.
        /// </summary>
        public static void RegisterFactory()
        {
            __n652af8f58c2f05272c488746.__nffccef1e40791e7be9e743bd.__n2ac5206a1ed186f0068a3b82 = FromJson;
        }

        /// <summary>
        /// Quote2 and Quote2Aggregated both map to Level2MessageView, whose constructor sets the
        /// code to Quote2 in either case. Any code not listed falls to EmptyMessageView, so the
        /// result is never null. The subclasses built without a code argument set their own code in
        /// their constructor.
        /// </summary>
        public static MessageViewBase Create(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 msgCode, a.FieldSet fieldSet, long msgId)
        {
            switch (msgCode)
            {
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.XmlData:
                    return new XmlMessageView(msgCode, fieldSet, msgId);
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.ReportData:
                    return new ReportMessageView(msgCode, fieldSet, msgId);
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.TextData:
                    return new TextMessageView(msgCode, fieldSet, msgId);
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.QuoteSubscription:
                    return new SubscriptionMessageView(msgCode, fieldSet, msgId);
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.Quote2:
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.Quote2Aggregated:
                    return new Level2MessageView(fieldSet, msgId);
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.MessageBatch:
                    return new MsgMessageView(fieldSet, msgId);
                case __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.HistoricalBarData:
                    return new HistoryMessageView(fieldSet, msgId);
                default:
                    return new EmptyMessageView(msgCode, fieldSet, msgId);
            }
        }

        public ArrayList GetData()
        {
            return fields.ejh();
        }

        public string ToStringView()
        {
            return fields.ejg();
        }

        public override string ToString()
        {
            return fields.ToString();
        }

        /// <summary>
        /// Writes every field to a FieldSetWriter, passing int.MaxValue as the second argument, and
        /// gives what the writer returns to a serializer to get the JSON string.
        /// </summary>
        public string ExportToJson()
        {
            var writer = new Messaging2.FieldSetWriter();
            fields.Write(writer, int.MaxValue);
            return __nc3ca25a93c7434f8a9ab41bd.__nc6a07b6c652b17ca0e10a953.__n6a96c914c131c9342113c71d(writer.vz());
        }

        /// <summary>
        /// Deserializes the JSON into a byte array and reads a new field set from those bytes. It
        /// then takes the message code from the field with id clx and dispatches through Create, so
        /// the view type comes from the data and not from the caller.
        /// </summary>
        public static __n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6 FromJson(string json, long msgId)
        {
            byte[] bytes = __nc3ca25a93c7434f8a9ab41bd.__nc6a07b6c652b17ca0e10a953.__n9848b00d43d3b906958081d9<byte[]>(json);
            var fieldSet = new a.FieldSet();
            var source = new Messaging2.FieldSetWriter((IEnumerable<byte>)bytes);
            fieldSet.egx(source);
            var ids = a.FieldIds.fyw;
            return Create((__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461)fieldSet.eia(ids.clx), fieldSet, msgId);
        }

        public __n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 MessageCode => messageCode;
    }

    internal class MsgMessageView : MessageViewBase
    {
        public MsgMessageView(a.FieldSet fieldSet, long msgId) : base(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.MessageBatch, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => true;
        public override string AdditionalButtionText => "MSG";
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.Messages;

        /// <summary>
        /// Every element of inputList must be a MsgMessageView, or Cast throws
        /// InvalidCastException. Each inner field set is rebuilt through Create from its own code
        /// field with id -1. All of them go into one flat list, in input order and nested order.
        /// </summary>
        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList)
        {
            var views = inputList.Cast<MsgMessageView>().ToList();
            var result = new List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6>();
            var reader = new Messaging.FieldSetReader(new Messaging.FieldSetContext(null));
            var ids = a.FieldIds.fyw;
            foreach (var view in views)
            {
                foreach (a.FieldSet inner in reader.cjk(view.fields))
                {
                    var code = (__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461)inner.eia(ids.clx);
                    result.Add(Create(code, inner, -1L));
                }
            }
            return result;
        }
    }
}
