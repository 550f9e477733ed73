/*
 * Builds one CancelPortfolioModelMessage: ModelId is read as a nullable int from the portfolio
 * system id field, and Revision as a plain int from the portfolio model id field.
 */
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{
    internal class ValueDecoder: IMessageConverter
    {

		public  Message[] ConvertFields(FieldSet fieldSet)
		{
			App.Alerts.CancelPortfolioModelMessage valueData = new App.Alerts.CancelPortfolioModelMessage();
			ProtocolFields fieldName = ProtocolFields.Instance;
			valueData.ModelId = fieldSet.GetNullableInt(fieldName.FieldPortfolioSystemId);
			valueData.Revision = fieldSet.GetInt(fieldName.FieldPortfolioModelId);
			return new Message[]
			{
				valueData
			};
		}
	
    }
}
