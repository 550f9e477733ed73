/*
 * Widens a value of any Message subtype to the Message base type through a shared converter
 * instance kept for each type argument.
 */
using System;
using System.Runtime.CompilerServices;

namespace Messaging
{
	internal class MessageUpcasts
	{
		[Serializable]
		private sealed class MessageConverter<T> where T : com.TalnoNor.Trading.message.Message
		{
			public MessageConverter()
			{
			}
			internal com.TalnoNor.Trading.message.Message ToMessage(T x)
			{
				// The T : Message constraint makes this an implicit reference conversion, so the
				// same object comes back.
				return x;
			}
			static MessageConverter()
			{
			}
			public static readonly MessageUpcasts.MessageConverter<T> Instance = new MessageUpcasts.MessageConverter<T>();
		}
	}
}
