/*
 * Passes the field set unchanged to a new ResultMessage constructor and returns that message as
 * the single entry in the array.
 */
using System;
using System.Runtime.CompilerServices;

using com.TalnoNor.Trading.message;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{

    internal class QuoteMessageDecoder: IMessageConverter
    {

        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			return new Message[]
			{
				new ResultMessage(fieldSet)
			};
		}
	
    }
}
