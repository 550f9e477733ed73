/*
 * Passes the field set unchanged to a new SecurityDataExtendedResponse constructor and returns
 * that response as the single message in the array.
 */
using System;
using System.Runtime.CompilerServices;

using com.TalnoNor.Trading.message;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{

    internal class ExecutionMessageDecoder: IMessageConverter
    {

        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			return new Message[]
			{
				new SecurityDataExtendedResponse(fieldSet)
			};
		}
	
    }
}
