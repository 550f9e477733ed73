/*
 * Builds one cross-rates message from group 34. Each entry gives a base name, a quote name and a
 * price.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class RepeatingGroupDecoder : IMessageConverter
  {
    private IRouteDirectory routeDirectory;

    public RepeatingGroupDecoder(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      List<FieldSet> nestedGroup = fieldSet.GetGroups(34);
      App.Alerts.CrossRate[] rates = new App.Alerts.CrossRate[nestedGroup.Count];
      for (int index = 0; index < nestedGroup.Count; ++index)
      {
        rates[index] = new App.Alerts.CrossRate();
        int? assetId2 = nestedGroup[index].GetNullableInt(fields.AssetId2);
        // When AssetId2 is present, both names are looked up in the route directory's NameById
        // using the two asset ids. Otherwise the names are read as text from NameExp1 and
        // NameExp2.
        if (assetId2.HasValue)
        {
          string name1;
          string name2;
          this.routeDirectory.NameById.TryGetValue(nestedGroup[index].GetInt(fields.AssetId), out name1);
          this.routeDirectory.NameById.TryGetValue(assetId2.Value, out name2);
          rates[index].Base = name1;
          rates[index].Quote = name2;
        }
        else
        {
          rates[index].Base = nestedGroup[index].GetString(fields.NameExp1);
          rates[index].Quote = nestedGroup[index].GetString(fields.NameExp2);
        }
        // The price is read in both cases.
        rates[index].Price = nestedGroup[index].GetDouble(fields.Price);
      }
      return new Message[1]
      {
        new App.Alerts.CrossRatesMessage()
        {
          CrossRates = rates
        }
      };
    }
  }
}
