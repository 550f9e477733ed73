/*
 * Decodes any field set to an empty message array, so callers receive no messages; each call
 * allocates a new array.
 */
using System;
using System.Runtime.CompilerServices;

using com.TalnoNor.Trading.message;

using FieldModel;

namespace App.Decoders
{

    internal class EmptyDecoder: IMessageConverter
    {
        public EmptyDecoder(ClientContext parentDecoder) : base()
		{
		}

		/// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			return new Message[0];
		}
	
    }
}
