namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using com.TalnoNor.Trading.util ;
	using FieldModel ;
	using Messages2 ;
	
	/// <summary>
	/// Decodes a margin event into a StopOutMessage, which is returned wrapped by Utils.Wrap.
	/// </summary>
	internal class StopOutDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			StopOutMessage message = new StopOutMessage();
			try
			{
				ProtocolFields fields = ProtocolFields.Instance;
				message.AccountId = fieldSet.GetInt(fields.AccountId).ToString();
				// The server sends a margin-call flag, so a stop-out is its negation: false on the
				// wire means a stop-out.
				message.IsStopOut = !fieldSet.GetBool(fields.IsMarginCall);
				message.Balance = fieldSet.GetDouble(fields.Balance);
				message.UsedMargin = fieldSet.GetDouble(fields.UsedMargin);
				message.AssetId = fieldSet.GetInt(fields.AssetId);
				message.StopOutType = ((StopOutType)fieldSet.GetInt(fields.StopoutType));
			}
			catch
			{
			}
			return new Message[]
			{
				Utils.Wrap(message)
			};
		}
	}
}
