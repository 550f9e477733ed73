/*
 * Fallback view for message codes without their own type: it shows no extra button, has empty
 * button text and content type NONE, and GetContent always returns null.
 */
using System.Collections.Generic;
using Fields;
using VisualTrace;
namespace MessageContent
{
/// <summary>
/// Instance of Message
/// </summary>
internal sealed class EmptyMessage : MessageBase
{
public EmptyMessage(int msgCode, FieldSet fieldSet, long msgId)
: base(msgCode, fieldSet, msgId)
{ }

public override bool DisplayAdditionalButton => false;

public override string AdditionalButtionText => string.Empty;
public override TextType ContentType => TextType.NONE;//NONE
public override object GetContent(List<Message> inputList)
{
return null;
}
}
}
