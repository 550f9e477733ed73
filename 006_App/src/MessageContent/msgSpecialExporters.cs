/*
 * Defines the view subclasses for empty, text, report, XML and level-2 quote messages. Each one
 * sets its button flag, button label and content kind, and its GetContent turns a list of views
 * into display content. GetContent casts the whole list to its own class, so a list that mixes
 * view types throws. Text, report and XML views first turn every view's field set into typed
 * messages and then format them all together. The level-2 view parses one quote per view and
 * merges the quotes per instrument.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using com.TalnoNor.Trading.message;
using LorbeVik;
using LorbeVik.Cache.Instruments;

namespace MessageContent
{
    // =================================================================================================================
    // ОБРАБОТЧИКИ ДЛЯ ЭКСПОРТА (TXT/RPT/XML/L2P)
    // =================================================================================================================

    internal class EmptyMessageView : MessageViewBase
    {
        /// <summary>
        /// Create uses this view for any code it does not list. It shows no button and reports
        /// content kind None, and GetContent returns null for any input.
        /// </summary>
        public EmptyMessageView(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 msgCode, a.FieldSet fieldSet, long msgId) : base(msgCode, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => false;
        public override string AdditionalButtionText => string.Empty;
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.None;
        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList) { return null; }
    }

    internal class TextMessageView : MessageViewBase
    {
        public TextMessageView(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 msgCode, a.FieldSet fieldSet, long msgId) : base(msgCode, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => true;
        public override string AdditionalButtionText => "TXT";
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.Text;

        /// <summary>
        /// Each typed message gives up its bytes, which are decoded as UTF-8 and passed to a
        /// parser. The parse result is serialized as indented JSON, followed by a newline. An empty
        /// input list gives an empty string.
        /// </summary>
        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList)
        {
            var idbm = inputList.Cast<TextMessageView>().ToList();
            var splitter = new Messaging.li();
            var allMessages = new List<__n7af3a0905d874f57980a2ecd.__nf735fc1580f33617647e7b90>();
            // Gathers the typed messages of every view into one list before any formatting,
            // keeping input order.
            idbm.ForEach(x => allMessages.AddRange(splitter.__nfcee17e4893c66c089188c33(x.fields).Cast<__n7af3a0905d874f57980a2ecd.__nf735fc1580f33617647e7b90>()));

            string td = string.Empty;
            foreach (var tMsg in allMessages)
            {
                var bt = tMsg.__nbcf2a6d715234d0c13a40bb6();
                var yz = __naffed4430891b377305c1d61.__n7645988fa35a1e73f793f430.__n4c1fa507f00cd8bd9ca21f07(Encoding.UTF8.GetString(bt));
                td += JsonConvert.SerializeObject(yz, Newtonsoft.Json.Formatting.Indented) + "\n";
            }
            return td;
        }
    }

    internal class ReportMessageView : MessageViewBase
    {
        public ReportMessageView(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 msgCode, a.FieldSet fieldSet, long msgId) : base(msgCode, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => true;
        public override string AdditionalButtionText => "RPT";
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.Data;

        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList)
        {
            var history = inputList.Cast<ReportMessageView>().ToList();
            var splitter = new Messaging.my();
            var msgs = new List<__n7af3a0905d874f57980a2ecd.__n00108a238a40159cf24c51dc>();
            // Messages from all views are collected first and passed as one list to a single
            // static call, whose result is returned unchanged.
            history.ForEach(x => msgs.AddRange(splitter.__nfcee17e4893c66c089188c33(x.fields).Cast<__n7af3a0905d874f57980a2ecd.__n00108a238a40159cf24c51dc>()));

            return __n207e792794091da86ed3932c.MAcB.__n8e55c98e114d7c4e40cc759d(msgs);
        }
    }

    internal class XmlMessageView : MessageViewBase
    {
        public XmlMessageView(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 msgCode, a.FieldSet fieldSet, long msgId) : base(msgCode, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => true;
        public override string AdditionalButtionText => "XML";
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.Data;

        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList)
        {
            var reInfo = inputList.Cast<XmlMessageView>().ToList();
            var splitter = new Messaging.nz();
            var msgs = new List<__n7af3a0905d874f57980a2ecd.__n420e45e8fc609580e5ec5657>();
            // As with reports, the messages of all views go into one list, and the static call's
            // result is returned unchanged.
            reInfo.ForEach(x => msgs.AddRange(splitter.__nfcee17e4893c66c089188c33(x.fields).Cast<__n7af3a0905d874f57980a2ecd.__n420e45e8fc609580e5ec5657>()));

            return Messaging2.bp.ahu(msgs);
        }
    }

    internal class Level2MessageView : MessageViewBase
    {
        /// <summary>
        /// Create sends both Quote2 and Quote2Aggregated here, and the base code is Quote2 for
        /// both. GetContent tells the two apart by reading the code field again.
        /// </summary>
        public Level2MessageView(a.FieldSet fieldSet, long msgId) : base(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.Quote2, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => true;
        public override string AdditionalButtionText => "L2P";
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.Level2;

        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList)
        {
            var quotes = inputList.Cast<Level2MessageView>().ToList();
            var ids = a.FieldIds.fyw;
            // Both readers share one context, and each view's field set goes to only one of them.
            var context = new Messaging.FieldSetContext(null);
            var quote2Reader = new Messaging.mt(context);
            var aggregatedReader = new Messaging.ms(context);

            var result = new Dictionary<InstrumentDescription, __n6b285dcbf5f9f87339b269a9.__n85c55e307c1ee2025969a2f6>();
            foreach (var q in quotes)
            {
                a.FieldSet fieldSet = q.fields;
                Quote2Message quote;
                // A code field equal to 102 selects the first reader and any other value selects
                // the second. Only element [0] of the parsed result is used.
                if (fieldSet.eia(ids.clx) == 102)
                    quote = quote2Reader.__nfcee17e4893c66c089188c33(fieldSet)[0] as Quote2Message;
                else
                    quote = aggregatedReader.__nfcee17e4893c66c089188c33(fieldSet)[0] as Quote2Message;

                // Looks up the instrument through the client session by the quote's tradable id
                // and route id. Quotes whose lookup returns null are left out of the result.
                var instr = __n2b8b3ae9539348712c3a0c33.ClientSession.__n27cf74a60a98ba95bdcc84d8().__n0f6c5a40f4c74c9c260175d2.__nd46f66c1183f27a705a3e7aa().GetInstrumentByTradableIdRouteId(quote.TradableId, quote.QuoteRouteId);
                if (instr != null)
                {
                    // The first quote for an instrument creates its aggregate, keyed by
                    // InstrumentDescription, and later quotes with that description feed the same
                    // object in input order. For example, three quotes, two for one instrument and
                    // one for another, give a dictionary with two entries.
                    if (!result.TryGetValue(instr.InstrumentDescription, out __n6b285dcbf5f9f87339b269a9.__n85c55e307c1ee2025969a2f6 val))
                        result[instr.InstrumentDescription] = val = new __n6b285dcbf5f9f87339b269a9.__n85c55e307c1ee2025969a2f6(instr.InstrumentDescription);
                    val.newQuote((QuoteMessage)quote);
                }
            }

            return result;
        }
    }
}
