/*
 * Renders subscription messages as text. Each message starts with SUBSCRIBE or UNSUBSCRIBE, chosen
 * from its contract type. Each entry in group 2 then adds a line naming the quote level and a line
 * with the instrument's display name, or its tradable and route ids when the cache has no match. A
 * blank line ends each message.
 */
using System.Linq;
using System.Text;
using Fields;
using ProviderMessages;
using VisualTrace;
using FieldModel;
using MessageBase = Reports.ReportBase;
using Message = MessageLog.LogMessage;
using TextType = MessageLog.ContentKind;
using MarketDataCreator = TalnoNor.Messages.ContractTypeOrder;
using SubscriptionEntry = TalnoNor.Messages.TradableRequestFields;
namespace MessageContent
{
/// <summary>
/// Subscription
/// </summary>
internal sealed class SubscriptionMessage : MessageBase
{
public SubscriptionMessage(int msgCode, FieldSet fieldSet, long msgId)
: base(msgCode, fieldSet, msgId)
{ }

public override bool DisplayAdditionalButton => true;

public override string AdditionalButtionText => "TXT";

public override TextType ContentType => TextType.Text;

public override object GetContent(System.Collections.Generic.List<Message> inputList)
{
var readers = inputList.Cast<SubscriptionMessage>().ToList().Select(x => new MarketDataCreator(x.Fields)).ToList();
var sb = new StringBuilder();

foreach (var reader in readers)
{
// The two values are compared as bytes, and any contract type other than Subscribe prints
// UNSUBSCRIBE.
sb.Append((byte)reader.GetContractType() == (byte)Connections.SubscriptionAction.Subscribe ? "SUBSCRIBE:" : "UNSUBSCRIBE:");
sb.AppendLine(string.Empty);
foreach (var reader_entry in reader.Fields.GetGroups<SubscriptionEntry>(2))
{
var tradableId = reader_entry.GetTradableIdText();
var quoteRouteId = reader_entry.GetQuoteRouteId();
var quoteType = reader_entry.GetRequestType();
// Request type 1 maps to L1, 2 to L2, 4 to L3 and 32 to day bars. Any other value, e.g. 3, prints
// UNKNOWN.
sb.AppendLine(quoteType == 1 ? "L1 (QUOTE1, INSTRUMENT_PRICE_MESSAGE)" : quoteType == 2 ? "L2 (QUOTE2, QUOTE2_AGGREGATED)" : quoteType == 4 ? "L3 (QUOTE_TRADES)" : quoteType == 32 ? "IDBM (INSTRUMENT_DAY_BAR_MESSAGE)" : "UNKNOWN");
// The instrument cache is looked up with the text form of the tradable id.
var instr = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(tradableId.ToString(), quoteRouteId);
sb.AppendLine(instr != null ? instr.DisplayName : $"TradableId: {tradableId} RouteId: {quoteRouteId}");
}

sb.AppendLine(string.Empty);
}
return sb.ToString();
}
}
}
