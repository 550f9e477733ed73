/*
 * Decodes each listed message's field set into instrument bar data messages. It parses each
 * message's raw bytes as UTF-8 text into JSON records and returns all of them as one string of
 * indented JSON blocks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Creators;
using Fields;
using JsonRecords;
using Newtonsoft.Json;
using TradingMessages;
using VisualTrace;

namespace MessageContent
{
/// <summary>
/// InstrumentBarData
/// </summary>
internal sealed class JsonMessage : MessageBase
{
public JsonMessage(int msgCode, FieldSet fieldSet, long msgId)
: base(msgCode, fieldSet, msgId)
{ }

public override bool DisplayAdditionalButton => true;

public override string AdditionalButtionText => "TXT";

public override TextType ContentType => TextType.PLAIN_JSON;

public override object GetContent(List<Message> inputList)
{
var messages = inputList.Cast<JsonMessage>().ToList();
var creator = new InstrumentBarDataCreator();
var barMessages = new List<InstrumentBarDataMessage>();
messages.ForEach(x => barMessages.AddRange(creator.ProcessMessages(x.fieldSet).Cast<InstrumentBarDataMessage>().ToList()));
var text = string.Empty;
foreach (var barMessage in barMessages)
{
var data = barMessage.GetRawBytes();
var records = JsonRecord.ParseList(Encoding.UTF8.GetString(data));
// Each serialized record list is followed by a newline. With no bar data the result stays an empty
// string.
text = string.Concat(text, JsonConvert.SerializeObject(records, Formatting.Indented), "\n");
}
return text;
}
}
}
