/*
 * Decodes strike details for one contract. The contract id sets StrikeCount and, through the
 * client context, UnderlyingSymbol. StrikeStep starts from the point-size field and is lowered to
 * the smallest point size among the variable-tick groups.
 */
namespace App.Decoders
{
	using System ;
	using System.Collections.Generic;
	using System.Linq;
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages;
	using ContractDetails = App.Messages.InstrumentStrikesResponse;
	using Gateway ;
	
	
	internal class MinimumPriceDecoder : IMessageConverter
	{
		private ClientContext clientContext;

		internal MinimumPriceDecoder(IRouteDirectory parentDecoder)
		{
			clientContext = (ClientContext)parentDecoder;
		}
		
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			ContractDetails message = new ContractDetails();
			long contractId = fieldSet.GetLong(fields.ContractId);
			message.StrikeCount = (int)contractId;
			message.UnderlyingSymbol = clientContext.LookupName(message.StrikeCount);
			message.StrikeStep = fieldSet.GetDouble(fields.PointSize);
			List<VariableTickGroupFields> list = fieldSet.GetGroups<VariableTickGroupFields>(40);
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					double pointSize = list[i].GetPointSize();
					// A zero step counts as unset, so the first group's size replaces it instead
					// of Math.Min keeping zero; for example, 0 followed by groups of 0.5 and 0.25
					// gives 0.25, while a start of 0.1 with the same groups stays 0.1.
					if (message.StrikeStep == 0.0)
					{
						message.StrikeStep = pointSize;
					}
					else
					{
						message.StrikeStep = Math.Min(message.StrikeStep, pointSize);
					}
				}
			}
			message.ExpiryCode = fieldSet.GetStringOrNull(fields.Name);
			message.Strikes = OrderDetails.ToStrikePriceSettings(fieldSet);
			// This passes the contract id, where the instrument-list decoder passes null.
			message.StrikeDetails = OrderDetails.ToInstrumentDates(fieldSet, clientContext, contractId);
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
