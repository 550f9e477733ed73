using System.Collections.Generic;
using System.Linq;
using Creators;
using Fields;
using VisualTrace;
namespace MessageContent
{
/// <summary>
/// Nested messages
/// </summary>
internal sealed class NestedMessage : MessageBase
{
/// <summary>
/// True value for display button for each message
/// </summary>
public override bool DisplayAdditionalButton => true;

/// <summary>
/// Additional button name for visual trace
/// </summary>
public override string AdditionalButtionText => "MSG";

public override TextType ContentType => TextType.MESSAGE;

public NestedMessage(FieldSet fieldSet, long msgId)
: base(432, fieldSet, msgId)
{
}

public override object GetContent(List<Message> inputList)
{
// The list must hold only NestedMessage items; Cast throws InvalidCastException on any other type.
var messages = inputList.Cast<NestedMessage>().ToList();
var result = new List<Message>();
var reader = new NestedMessageReader(new CreatorContext(null));
var fields = MessageField.Instance;
foreach (var message in messages)
{
foreach (FieldSet nestedFieldSet in reader.ReadNested(message.fieldSet))
{
// Each nested field set is dispatched by its own message code, so nested entries become their
// concrete types and their id is -1.
int msgCode = nestedFieldSet.GetFieldValue(fields.MSG_CODE);
result.Add(Create(msgCode, nestedFieldSet, -1L));
}
}
return result;
}
}
}
