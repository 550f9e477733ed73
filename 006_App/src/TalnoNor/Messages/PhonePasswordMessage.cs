/*
 * Sends a code-79 phone-password check and waits for its result. The login and password from the
 * request go into fields, with null becoming an empty string. The SequenceId serves as both the
 * RequestId and the matcher's reference. After the wait, the IsOk flag of a ResultMessage reply is
 * written back to the incoming message.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class PhonePasswordMessage : TradeMessageBase
  {
    public PhonePasswordMessage()
      : this(new FieldSet())
    {
    }

    public PhonePasswordMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 79;
    }

    public static void ProcessPhonePassword(MessageProcessor2 processor, Messages3.PhonePasswordRequest message)
    {
      PhonePasswordMessage request = new PhonePasswordMessage();
      string phonePassword = message.__nc7ad6d0b0a1dfa824997cdb1() ?? "";
      string login = message.__necff30cbeb89fa662fa27b8f() ?? "";
      request.SetField(processor.Session.FieldIds.Login, (object) login);
      request.SetField(processor.Session.FieldIds.PhonePwd, (object) phonePassword);
      long requestId = request.ReadRequestId();
      request.SetField(processor.Session.FieldIds.RequestId, (object) (int) requestId);
      OrderMatcher matcher = new OrderMatcher();
      matcher.ReferenceId = requestId;
      // 5000 is used as the wait when Settings is null.
      int timeout = processor.Settings == null ? 5000 : processor.Settings.Timeout;
      processor.SendRequest(request);
      processor.OrderCache.WaitForResponse(matcher, timeout, 25);
      ResultMessage result = matcher.ResultMessage as ResultMessage;
      // If the matcher holds no ResultMessage after the wait, including a reply of another type,
      // the method returns without writing anything back.
      if (result == null)
        return;
      ((Messages3.BrokerResponseWriter) message).__n4c777afcf0a86ac4fdea8d31(result.Fields.GetBool(processor.Session.FieldIds.IsOk));
    }
  }
}
