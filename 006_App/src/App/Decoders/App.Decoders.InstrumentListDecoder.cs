namespace App.Decoders
{
	using System.Collections.Generic;
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	using Gateway ;
	using ReferenceModels ;
	
	
	/// <summary>
	/// Decodes the specification of a single instrument, including its variable tick groups.
	/// </summary>
	internal class InstrumentListDecoder : IMessageConverter
	{
		private ClientContext clientContext;

		internal InstrumentListDecoder(IRouteDirectory parentDecoder)
		{
			// The route directory passed in must be a ClientContext, or this cast throws.
			clientContext = (ClientContext)parentDecoder;
		}
		
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			InstrumentSpecification message = new InstrumentSpecification();
			message.Description = fieldSet.GetString(fields.Description);
			message.LotSize = fieldSet.GetLong(fields.LotSize);
			message.PointSize = fieldSet.GetDouble(fields.PointSize);
			message.TickCost = fieldSet.GetDouble(fields.TickCoast);
			// Variable ticks are built after PointSize is read because BuildVariableTicks takes it
			// as an input.
			List<VariableTickGroupFields> lst = fieldSet.GetGroups<VariableTickGroupFields>(40);
			message.VariableTicks = VariableTickGroupFields.BuildVariableTicks(lst, message.PointSize);
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
