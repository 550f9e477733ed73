/*
 * View for order reports. Each listed message's fields are converted by the contract decoder, and
 * the results are cast to the report message type and gathered in input order. The whole list is
 * then serialized to XML as the content.
 */
using System.Collections.Generic;
using System.Linq;
using App.Messaging;
using Creators;
using Fields;
using TradingMessages;
using VisualTrace;
using FieldModel;
using App.Decoders;
using MessageBase = Reports.ReportBase;
using Message = MessageLog.LogMessage;
using TextType = MessageLog.ContentKind;
using OrderReportCreator = App.Decoders.ContractDecoder;
using OrderReportMessage = App.Alerts.TextFlagMessage;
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

public override TextType ContentType => TextType.Table;

public override object GetContent(System.Collections.Generic.List<Message> inputList)
{
var messages = inputList.Cast<XmlMessage>().ToList();
var creator = new OrderReportCreator();
var reports = new List<OrderReportMessage>();
// Both Cast calls throw if an input message or a converted item has a different type.
messages.ForEach(x => reports.AddRange(creator.ConvertFields(x.Fields).Cast<OrderReportMessage>().ToList()));
return XmlReportSerializer.Serialize(reports);
}
}
}
