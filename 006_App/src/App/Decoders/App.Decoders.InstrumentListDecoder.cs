/*
 * Decodes one instrument specification: symbol, revision, tick size and point value come from
 * scalar fields, and the variable-tick groups under key 40 are folded into Ticks. The result is
 * returned as a one-element array.
 */
namespace App.Decoders
{
	using System.Collections.Generic;
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	using Gateway ;
	using InstrumentSpecification = App.Messages.InstrumentListResponse ;
	
	
	internal class InstrumentListDecoder : IMessageConverter
	{
		private ClientContext clientContext;

		internal InstrumentListDecoder(IRouteDirectory parentDecoder)
		{
			// The cast requires the directory passed in to be a ClientContext; any other
			// implementation throws InvalidCastException at construction.
			clientContext = (ClientContext)parentDecoder;
		}
		
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			InstrumentSpecification message = new InstrumentSpecification();
			message.Symbol = fieldSet.GetString(fields.Description);
			message.Revision = fieldSet.GetLong(fields.LotSize);
			message.TickSize = fieldSet.GetDouble(fields.PointSize);
			message.PointValue = fieldSet.GetDouble(fields.TickCoast);
			List<VariableTickGroupFields> lst = fieldSet.GetGroups<VariableTickGroupFields>(40);
			// TickSize must already be set here, because BuildVariableTicks takes it as an
			// argument.
			message.Ticks = VariableTickGroupFields.BuildVariableTicks(lst, message.TickSize);
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
