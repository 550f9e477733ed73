using System.Collections.Generic;
using System.Linq;
using App.Messaging;
using Creators;
using Fields;
using TradingMessages;
using VisualTrace;
namespace MessageContent
{
/// <summary>
/// Order report
/// </summary>
internal sealed class XmlMessage : MessageBase
{
public XmlMessage(int msgCode, FieldSet fieldSet, long msgId)
: base(msgCode, fieldSet, msgId)
{ }

public override bool DisplayAdditionalButton => true;

public override string AdditionalButtionText => "XML";

public override TextType ContentType => TextType.TEXT;

public override object GetContent(System.Collections.Generic.List<Message> inputList)
{
// The input must hold only XmlMessage items; the order reports of all of them go into one XML
// document.
var messages = inputList.Cast<XmlMessage>().ToList();
var creator = new OrderReportCreator();
var reports = new List<OrderReportMessage>();
messages.ForEach(x => reports.AddRange(creator.ProcessMessages(x.fieldSet).Cast<OrderReportMessage>().ToList()));
return XmlReportSerializer.Serialize(reports);
}
}
}
