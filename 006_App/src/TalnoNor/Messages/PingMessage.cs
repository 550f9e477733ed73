/*
 * Empty message whose only content is code 57 and the sequence id the base assigns.
 */
using FieldModel;

namespace TalnoNor.Messages
{
  internal class PingMessage : TradeMessageBase
  {
    public PingMessage()
      : this(new FieldSet())
    {
    }

    public PingMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 57;
    }
  }
}
