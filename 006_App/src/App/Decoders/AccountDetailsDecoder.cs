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
      Messages2.ProductMessage product = new Messages2.ProductMessage();
      product.SetId(fieldSet.GetInt(fields.FieldProductId));
      product.SetName(fieldSet.GetString(fields.Name));
      product.SetColorInFront(fieldSet.GetString(fields.FieldColorInFront));
      product.SetSummary(fieldSet.GetString(fields.Description));
      product.SetCategory(fieldSet.GetString(fields.FieldProductCategory));
      product.SetCurrencyId(fieldSet.GetInt(fields.FieldCurrencyId));
      product.SetProPrice(fieldSet.GetDouble(fields.FieldProductProPrice));
      product.SetNonProPrice(fieldSet.GetDouble(fields.FieldProductNonProPrice));
      product.SetHasDocuments(fieldSet.GetBool(fields.FieldProductHasDocuments));
      product.SetImage(fieldSet.GetBytes(fields.FieldImage));
      product.SetProductType(fieldSet.GetByte(fields.ProductType));
      // Optional flags get defaults when missing: IsDefault and IsFeatured default to false, and
      // IsActive defaults to true.
      product.SetIsDefault(fieldSet.GetNullableBool(fields.FieldProductIsDefault).GetValueOrDefault(false));
      product.SetIsActive(fieldSet.GetValueAs<bool?>(fields.FieldIsActive).GetValueOrDefault(true));
      product.SetIsFeatured(fieldSet.GetValueAs<bool?>(fields.FieldIsFeatured).GetValueOrDefault(false));
      // Both lists are created empty before being filled, so a product with no groups still has
      // empty, non-null lists.
      product.SetSettings(new List<EntitlementModels.ProductSetting>());
      product.SetStatuses(new List<EntitlementModels.ProductStatus>());
      // Group 93 holds settings and group 99 holds statuses.
      foreach (TalnoNor.Messages.InstrumentSettings setting in fieldSet.GetGroups<TalnoNor.Messages.InstrumentSettings>(93))
        product.GetSettings().Add(setting.ToSettings());
      foreach (TalnoNor.Messages.StatusResponse status in fieldSet.GetGroups<TalnoNor.Messages.StatusResponse>(99))
        product.GetStatuses().Add(status.ToMessage());
      return new Message[1]{ product };
    }
  }
}
