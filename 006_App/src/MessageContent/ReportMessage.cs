/*
 * View for position reports. Each listed message's field set is decoded into position report
 * messages, which are gathered in input order. The formatter then turns the whole list into one
 * JSON report.
 */
using System.Collections.Generic;
using System.Linq;
using Creators;
using Fields;
using Reporting;
using TradingMessages;
using VisualTrace;

namespace MessageContent
{
/// <summary>
/// Position report
/// </summary>
internal sealed class ReportMessage : MessageBase
{
public ReportMessage(int msgCode, FieldSet fieldSet, long msgId)
: base(msgCode, fieldSet, msgId)
{ }

public override bool DisplayAdditionalButton => true;

public override string AdditionalButtionText => "RPT";

public override TextType ContentType => TextType.TEXT;

public override object GetContent(List<Message> inputList)
{
// Every input must be a ReportMessage, otherwise Cast throws.
var messages = inputList.Cast<ReportMessage>().ToList();
var creator = new PositionReportCreator();
var reports = new List<PositionReportMessage>();
messages.ForEach(x => reports.AddRange(creator.ProcessMessages(x.fieldSet).Cast<PositionReportMessage>().ToList()));
return ReportFormatter.ToJsonReport(reports);
}
}
}
