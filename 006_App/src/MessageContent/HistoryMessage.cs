/*
 * View for code 404 history messages. Each listed message is rebuilt as an instrument bars
 * message. Those that carry a bar request in field 23 have their bars joined into JSON records,
 * and the combined list is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Fields;
using ProviderMessages;
using Quotes;
using VisualTrace;

namespace MessageContent
{
/// <summary>
/// H
/// </summary>
internal sealed class HistoryMessage : MessageBase
{
public HistoryMessage(FieldSet fieldSet, long msgId)
: base(404, fieldSet, msgId)
{

}
public override bool DisplayAdditionalButton => true;

public override string AdditionalButtionText => "H";

public override TextType ContentType => TextType.JSON;

public override object GetContent(List<Message> inputList)
{
var msgs = new List<InstrumentBarsMessage>();
// Every item must be a HistoryMessage, otherwise Cast throws while the list is built.
inputList.Cast<HistoryMessage>().ToList().ForEach(x => msgs.Add(new InstrumentBarsMessage(x.fieldSet)));
var jsonList = new List<JsonInstrumentBarMessage>();
foreach (var msg in msgs)
{
var request = msg.FieldSet.GetField<BarRequest>(23);
if (request != null)
{
    // Source type is 0 when the request has no start, else 1. Unit is 1 for count-only or
    // start-without-end requests and 4 otherwise; e.g. no start and no count gives 0 and 4.
    var sourceType = 1;
    if (!request.GetStart().HasValue)
        sourceType = 0;
    int unit;
    if (sourceType == 0)
        unit = request.GetCount().HasValue ? 1 : 4;
    else
        unit = request.GetEnd().HasValue ? 4 : 1;
    jsonList.AddRange(msg.Joins(sourceType, unit, true, false, null, true));
}
}
return jsonList;
}
}
}
