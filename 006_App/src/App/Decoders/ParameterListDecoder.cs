/*
 * Reads a tag and a width byte, then joins the key/value rows of group 11 into a single label
 * string.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class ParameterListDecoder : IMessageConverter
  {
    private IRouteDirectory routeDirectory;

    internal ParameterListDecoder(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      App.Alerts.ParameterSetMessage parameterList = new App.Alerts.ParameterSetMessage();
      ProtocolFields fields = ProtocolFields.Instance;
      parameterList.tag = fieldSet.GetString(fields.QuoteId);
      parameterList.width = fieldSet.GetByte(fields.Type);
      string str1 = "";
      System.Collections.Generic.List<FieldSet> nestedGroup = fieldSet.GetGroups(11);
      if (nestedGroup.Count > 0)
      {
        for (int index = 0; index < nestedGroup.Count; ++index)
        {
          string str2 = nestedGroup[index].GetString(fields.Key);
          string str3 = nestedGroup[index].GetString(fields.Value);
          // Each pair adds "key=value;". For example, rows (a,1) and (b,2) give "a=1;b=2;", and an
          // empty group leaves the label as "".
          str1 = str1 + str2 + "=" + str3 + ";";
        }
      }
      parameterList.label = str1;
      return new Message[1]
      {
        parameterList
      };
    }
  }
}
