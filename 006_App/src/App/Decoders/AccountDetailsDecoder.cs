using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class AccountDetailsDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      App.Alerts.InstrumentDetailsMessage product = new App.Alerts.InstrumentDetailsMessage();
      product.Number = fieldSet.GetInt(fields.FieldProductId);
      product.Symbol = fieldSet.GetString(fields.Name);
      // The category (the catalogue's group, ProductEntitlement.Exchange), the colour and the summary.
      product.Isin = fieldSet.GetString(fields.FieldProductCategory);
      product.Cusip = fieldSet.GetString(fields.FieldColorInFront);
      product.LongName = fieldSet.GetString(fields.Description);
      // The currency's asset id (ProductEntitlement.Decimals).
      product.Decimals = fieldSet.GetInt(fields.FieldCurrencyId);
      // The non-professional and the professional fee (ProductEntitlement.MinPrice and MaxPrice).
      product.TickSize = fieldSet.GetDouble(fields.FieldProductNonProPrice);
      product.LotSize = fieldSet.GetDouble(fields.FieldProductProPrice);
      product.IsActive = fieldSet.GetBool(fields.FieldProductHasDocuments);
      // The logo comes as raw bytes, as a custom list's image does.
      product.Image = fieldSet.GetBytes(fields.RawBytes);
      product.Kind = fieldSet.GetByte(fields.ProductType);
      // Optional flags get defaults when missing: IsDefault defaults to false and IsActive to true. The
      // featured flag (IsMarginable) has no tag in this protocol's table, so it stays false.
      product.IsTradable = fieldSet.GetNullableBool(fields.FieldProductIsDefault).GetValueOrDefault(false);
      product.IsShortable = fieldSet.GetValueAs<bool?>(fields.FieldIsActive).GetValueOrDefault(true);
      // Both lists are created empty before being filled, so a product with no groups still has
      // empty, non-null lists.
      product.Sessions = new List<EntitlementSubscriptions.InstrumentFilter>();
      product.Holidays = new List<EntitlementSubscriptions.FilterOptions>();
      // Group 93 holds settings and group 99 holds statuses.
      foreach (TalnoNor.Messages.InstrumentSettings setting in fieldSet.GetGroups<TalnoNor.Messages.InstrumentSettings>(93))
        product.Sessions.Add(setting.ToSettings());
      foreach (TalnoNor.Messages.StatusResponse status in fieldSet.GetGroups<TalnoNor.Messages.StatusResponse>(99))
        product.Holidays.Add(status.ToMessage());
      return new Message[1]{ product };
    }
  }
}
