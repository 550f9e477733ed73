/*
 * Converts a product request reply into one entitlement response, casting its byte and short codes
 * to status, rejection and request-type enums.
 */
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;

namespace App.Decoders
{
  internal class RequestResponseDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      App.Alerts.EntitlementResponseMessage response = new App.Alerts.EntitlementResponseMessage();
      response.ProductId = fieldSet.GetInt(fields.FieldProductId);
      response.Entitlement = (EntitlementSubscriptions.ProductRequestStatus) fieldSet.GetByte(fields.FieldProductRequestStatus);
      response.RejectCode = (EntitlementSubscriptions.RejectionCode) fieldSet.GetShort(fields.ErrorCode);
      response.ProductCode = fieldSet.GetString(fields.Comment);
      response.RequestType = (com.TalnoNor.Trading.commons.cache.EntitlementSystem.EntitlementProductRequestType) fieldSet.GetByte(fields.FieldProductRequestType);
      // The request time arrives as a long and is converted to a DateTime by
      // Utils.ConvertToDateTime.
      response.EffectiveDate = Utils.ConvertToDateTime(fieldSet.GetLong(fields.FieldProductRequestTime));
      // Copies the end-of-response flag from the field set.
      response.ResponseEnd = fieldSet.GetBool(fields.ResponceEnd);
      return new Message[1]
      {
        response
      };
    }
  }
}
