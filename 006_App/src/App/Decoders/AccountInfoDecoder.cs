/*
 * Copies four values from a received field set into a new AccountInfoData: the integer account id,
 * the maintenance and available margins as doubles, and the date. Returns that message as a
 * one-element array.
 */
using System;

using com.TalnoNor.Trading.message;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{

    internal class AccountInfoDecoder: IMessageConverter
    {

        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fieldName = ProtocolFields.Instance;
			Messages2.AccountInfoData accountInfo = new Messages2.AccountInfoData();
			accountInfo.AccountId = fieldSet.GetInt(fieldName.AccountId);
			accountInfo.MaintenanceMargin = fieldSet.GetDouble(fieldName.MaintanceMargin);
			accountInfo.AvailableMargin = fieldSet.GetDouble(fieldName.AvailableMargin);
			accountInfo.Date = fieldSet.GetDateTime(fieldName.Date);
			return new Message[]
			{
				accountInfo
			};
		}
	
    }
}
