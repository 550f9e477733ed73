/*
 * Passes the field set unchanged to a new PortfolioStatisticsResponse constructor and returns that
 * response as the single message in the array.
 */
using System;
using System.Runtime.CompilerServices;

using com.TalnoNor.Trading.message;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{

    internal class ConfigMessageDecoder: IMessageConverter
    {

        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			return new Message[]
			{
				new PortfolioStatisticsResponse(fieldSet)
			};
		}
	
    }
}
