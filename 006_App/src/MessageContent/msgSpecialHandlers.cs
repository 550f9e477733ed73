/*
 * Defines the view subclasses for historical bar data and quote subscription messages. Both wrap
 * each view's field set in a helper object before building content. The history view collects bars
 * into one list, choosing two integer arguments per message from which optional values are
 * present. The subscription view writes a text listing of each request's quote levels and
 * instruments, and names each instrument through the client session's lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.TalnoNor.Trading.message;
using LorbeVik;

namespace MessageContent
{
    internal class HistoryMessageView : MessageViewBase
    {
        public HistoryMessageView(a.FieldSet fieldSet, long msgId) : base(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461.HistoricalBarData, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => true;
        public override string AdditionalButtionText => "H";
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.History;

        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList)
        {
            // Cast throws InvalidCastException if any element is not a HistoryMessageView.
            var hbds = inputList.Cast<HistoryMessageView>().ToList();
            var allMsgs = new List<Aggregation.hd>();

            hbds.ForEach(x => allMsgs.Add(new Aggregation.hd(x.fields)));

            var hdArray = new List<__n6b285dcbf5f9f87339b269a9.__na8d1d99ed35773c2630e31ed>();
            foreach (Aggregation.hd hbd in allMsgs)
            {
                var bars = hbd.fwo.ejc<Aggregation.ec>(23);
                // A message whose read with 23 returns null adds nothing to the result.
                if (bars != null)
                {
                    // tag is 1 when bco() has a value, 0 otherwise. With tag 0, mode is 1 if bct()
                    // has a value, else 4; with tag 1, mode is 4 if bcy() has a value, else 1.
                    // Example: bco() empty and bct() empty gives tag 0 and mode 4.
                    int tag = 1;
                    if (!bars.bco().HasValue) tag = 0;

                    int mode;
                    if (tag == 0) mode = bars.bct().HasValue ? 1 : 4;
                    else mode = bars.bcy().HasValue ? 4 : 1;

                    hdArray.AddRange(hbd.byg(tag, mode, true));
                }
            }
            return hdArray;
        }
    }

    internal class SubscriptionMessageView : MessageViewBase
    {
        public SubscriptionMessageView(__n7af3a0905d874f57980a2ecd.__naa85be9cad1e8c0594a3c461 msgCode, a.FieldSet fieldSet, long msgId) : base(msgCode, fieldSet, msgId) { }
        public override bool DisplayAdditionalButton => true;
        public override string AdditionalButtionText => "TXT";
        public override __n652af8f58c2f05272c488746.ContentKind ContentType => __n652af8f58c2f05272c488746.ContentKind.Text;

        public override object GetContent(List<__n652af8f58c2f05272c488746.__nae492705d9716ddea24052e6> inputList)
        {
            var quoteSuRe = inputList.Cast<SubscriptionMessageView>().ToList();
            List<Aggregation.iq> allMsgs = new List<Aggregation.iq>();
            quoteSuRe.ForEach(x => allMsgs.Add(new Aggregation.iq(x.fields)));

            StringBuilder sb = new StringBuilder();
            foreach (var y1 in allMsgs)
            {
                Aggregation.ip subscribeMode = y1.cgi();

                // The default value of the mode prints SUBSCRIBE and any other value prints
                // UNSUBSCRIBE. The AppendLine with an empty string then ends the header line.
                sb.Append(subscribeMode == default(Aggregation.ip) ? "SUBSCRIBE:" : "UNSUBSCRIBE:");
                sb.AppendLine(String.Empty);

                // Each group adds two lines: the level label, then the instrument name.
                foreach (Aggregation.SubscriptionGroup group in y1.fwo.ejd<Aggregation.SubscriptionGroup>(2))
                {
                    string tradableId = group.bgn();
                    int routeId = group.bgp();
                    int quoteLevel = group.bgr();

                    // Only the values 1, 2, 4 and 32 have labels. Any other value, for example 3,
                    // prints UNKNOWN.
                    var type = quoteLevel == 1 ? "L1 (QUOTE1, INSTRUMENT_PRICE_MESSAGE)"
                             : quoteLevel == 2 ? "L2 (QUOTE2, QUOTE2_AGGREGATED)"
                             : quoteLevel == 4 ? "L3 (QUOTE_TRADES)"
                             : quoteLevel == 32 ? "IDBM (INSTRUMENT_DAY_BAR_MESSAGE)"
                             : "UNKNOWN";

                    sb.AppendLine(type);

                    var instrument = __n2b8b3ae9539348712c3a0c33.ClientSession.__n27cf74a60a98ba95bdcc84d8().__n0f6c5a40f4c74c9c260175d2.__nd46f66c1183f27a705a3e7aa().GetInstrumentByTradableIdRouteId(tradableId, routeId);
                    // When the lookup returns null, the line falls back to the raw ids, for
                    // example "TradableId: ABC RouteId: 7".
                    string name = instrument != null ? instrument.DisplayName : $"TradableId: {tradableId} RouteId: {routeId}";
                    sb.AppendLine(name);
                }
                // A blank line separates one message's block from the next.
                sb.AppendLine(String.Empty);
            }
            return sb.ToString();
        }
    }
}
