/*
 * Reads the field set through MetadataControlMessage and copies its type, id, flag, name and
 * payload into one MetadataReader message, which is returned alone.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using Messages2 ;
	using TalnoNor.Messages ;
	using MetadataReader = App.Alerts.MetadataControlMessage ;
	using MetadataKind = App.Alerts.MetadataScope ;
	using MetadataFlagKind = App.Alerts.MetadataClass ;
	
	internal class OrderSettingsDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			MetadataControlMessage control = new MetadataControlMessage(fieldSet);
			MetadataReader message = new MetadataReader();
			// The enum casts carry the raw numeric value over without any range check.
			message.MetadataKey = (MetadataKind)control.MetadataType;
			message.MetadataId = control.MetadataId;
			message.MetadataCategory = (MetadataFlagKind)((int)control.MetadataFlag.Value);
			message.MetadataName = control.MetadataName;
			message.MetadataData = control.MetadataPayload;
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
