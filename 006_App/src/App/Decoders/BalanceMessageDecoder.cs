/*
 * Passes the whole field set to a new SecurityDataResponse and returns it as the only message.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using TalnoNor.Messages;

namespace App.Decoders
{

    internal class BalanceMessageDecoder: IMessageConverter
    {
        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			return new Message[]
			{
				new SecurityDataResponse(fieldSet)
			};
		}
	
    }
}
