namespace App.Decoders
{
	using System ;
	using System.Collections.Generic;
	using System.Linq;
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages;
	using ReferenceModels;
	using Gateway ;
	
	
	/// <summary>
	/// Decodes contract details and narrows PointSize down to the smallest tick among the variable
	/// tick groups.
	/// </summary>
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
			// The contract id is read as a long but stored as an int for the name lookup, while
			// the date settings below use the full long.
			message.ContractId = (int)contractId;
			message.RouteName = clientContext.LookupName(message.ContractId);
			message.PointSize = fieldSet.GetDouble(fields.PointSize);
			List<VariableTickGroupFields> list = fieldSet.GetGroups<VariableTickGroupFields>(40);
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					double pointSize = list[i].GetPointSize();
					// A point size of zero counts as unset, so the first group's size is taken as
					// it is. For example, a point size of 0 with groups of 0.05 and 0.01 gives
					// 0.01.
					if (message.PointSize == 0.0)
					{
						message.PointSize = pointSize;
					}
					else
					{
						message.PointSize = Math.Min(message.PointSize, pointSize);
					}
				}
			}
			// Name stays null when the field is absent.
			message.Name = fieldSet.GetStringOrNull(fields.Name);
			message.StrikePriceSettings = OrderDetails.ToStrikePriceSettings(fieldSet);
			message.DateSettings = OrderDetails.ToInstrumentDates(fieldSet, clientContext, contractId);
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
