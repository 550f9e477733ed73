/*
 * Reads a stop-out event into a StopOutMessage, then returns the single message that
 * Utils.BuildMarginCallMessage builds from it. If reading fails, the error is logged and an empty
 * array is returned.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using com.TalnoNor.Trading.util ;
	using FieldModel ;
	using Messages2 ;
	using StopOutMessage = App.Alerts.StopOutMessage ;
	
	internal class StopOutDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			StopOutMessage message = new StopOutMessage();
			try
			{
				ProtocolFields fields = ProtocolFields.Instance;
				message.Note = fieldSet.GetInt(fields.AccountId).ToString();
				// IsForced is the negation of the margin-call flag: a margin call gives false, and
				// anything else gives true.
				message.IsForced = !fieldSet.GetBool(fields.IsMarginCall);
				message.Threshold = fieldSet.GetDouble(fields.Balance);
				message.MarginLevel = fieldSet.GetDouble(fields.UsedMargin);
				message.Reason = fieldSet.GetInt(fields.AssetId);
				message.StopOutKind = ((StopOutType)fieldSet.GetInt(fields.StopoutType));
			}
			catch (System.Exception ex)
			{
				// A field that fails to read drops the whole event, so no half-filled stop-out
				// is passed on.
				Utils.LogException(ex);
				return new Message[0];
			}
			return new Message[]
			{
				Utils.BuildMarginCallMessage(message)
			};
		}
	}
}
