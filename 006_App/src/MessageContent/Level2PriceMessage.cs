/*
 * View for level-2 quote messages. Each listed message is decoded into a Quote2 message, and its
 * instrument is looked up in the session's instrument cache by tradable id and quote route. The
 * quote is then fed into a quote set kept per instrument description. Messages whose instrument is
 * not found add nothing, and the dictionary of quote sets is the content.
 */
using System.Collections.Generic;
using System.Linq;
using Creators;
using Fields;
using Quotes;
using LorbeVik.Cache.Instruments;
using VisualTrace;
using App.Decoders;
using FieldModel;
using MessageBase = Reports.ReportBase;
using Message = MessageLog.LogMessage;
using TextType = MessageLog.ContentKind;
using MessageField = FieldModel.ProtocolFields;
using CreatorContext = App.Decoders.ClientContext;
using Quote2Creator = App.Decoders.Quote2Decoder;
using InstrumentQuoteSet = Charting3.SpreadBook;
namespace MessageContent
{
/// <summary>
/// L2
/// </summary>

internal sealed class Level2PriceMessage : MessageBase
{
/// <summary>
/// The base code is always 102, even for messages created from code 111. GetContent reads the real
/// type back from the fields.
/// </summary>
public Level2PriceMessage(FieldSet fieldSet, long msgId)
: base(102, fieldSet, msgId)
{ }

public override bool DisplayAdditionalButton => true;

public override string AdditionalButtionText => "L2P";

public override TextType ContentType { get; } = TextType.Level2;

public override object GetContent(List<Message> inputList)
{
var inputBuilder = inputList.Cast<Level2PriceMessage>().ToList();
var fields = MessageField.Instance;
// Both decoders share this one context, built with a null argument.
var context = new CreatorContext(null);
var quote2Prov = new Quote2Creator(context);
var quote1Prov = new Level2Decoder(context);
var instrumentSet = new Dictionary<InstrumentDescription, InstrumentQuoteSet>();
// Quotes reach each instrument's set in input order.
foreach (var inputMessage in inputBuilder)
{
var fieldSet = inputMessage.Fields;
com.TalnoNor.Trading.message.Quote2Message message;
// Code 102 goes through the Quote2 creator and every other code through the aggregated depth
// decoder; only the first processed message is used.
if (fieldSet.GetShort(fields.MsgType) == 102)
message = quote2Prov.ConvertFields(fieldSet)[0] as com.TalnoNor.Trading.message.Quote2Message;
else
message = quote1Prov.ConvertFields(fieldSet)[0] as com.TalnoNor.Trading.message.Quote2Message;

var instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(message.TradableId, message.QuoteRouteId);
if (instrument != null)
{
// The first quote for an instrument creates its set, and later quotes with the same description go
// into that same set.
if (instrumentSet.TryGetValue(instrument.InstrumentDescription, out InstrumentQuoteSet value) == false)
instrumentSet[instrument.InstrumentDescription] = value = new InstrumentQuoteSet(instrument.InstrumentDescription);

value.newQuote(message);
}
}
return instrumentSet;
}

}
}
