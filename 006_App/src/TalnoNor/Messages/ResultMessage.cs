/*
 * Reply with code 80; PhonePasswordMessage reads its IsOk flag after waiting for it.
 */
using FieldModel;

namespace TalnoNor.Messages
{
  internal class ResultMessage : TradeMessageBase
  {
    public ResultMessage()
      : this(new FieldSet())
    {
    }

    public ResultMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 80;
    }
  }
}
