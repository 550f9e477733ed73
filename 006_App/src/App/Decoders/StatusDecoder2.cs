/*
 * Builds one SelvifenRecoveryChangeResponse, aliased as StatusData, from two fields: the
 * ChangePwdStatus byte widened to int becomes FromValue, and FieldMinPasswordLength read as an int
 * becomes ToValue.
 */
using System;
using System.Runtime.CompilerServices;

using com.TalnoNor.Trading.message;

using FieldModel;

using TalnoNor.Messages;
using StatusData = SelvifenRecoveryMessages.SelvifenRecoveryChangeResponse;

namespace App.Decoders
{

    internal class StatusDecoder2: IMessageConverter
    {

        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fieldName = ProtocolFields.Instance;
			StatusData statusData = new StatusData();
			statusData.FromValue = (int)fieldSet.GetValueAs<byte>(fieldName.ChangePwdStatus);
			statusData.ToValue = fieldSet.GetValueAs<int>(fieldName.FieldMinPasswordLength);
			return new Message[]
			{
				statusData
			};
		}
	
    }
}
