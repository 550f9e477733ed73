namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using Messages2 ;
	
	/// <summary>
	/// Decodes a management fee message and its per-account fee groups into one
	/// ManagementFeeMessage.
	/// </summary>
	internal class ManagementFeeDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			ManagementFeeMessage message = new ManagementFeeMessage();
			message.Id = fieldSet.GetLong(fields.Id).ToString();
			message.UserId = fieldSet.GetInt(fields.UserId).ToString();
			message.AssetId = fieldSet.GetInt(fields.AssetId);
			message.CounterAccountId = fieldSet.GetInt(fields.CounterAccountId).ToString();
			message.ActivateMamFee = fieldSet.GetBool(fields.ActivateMamFee);
			// Each group adds one account fee, in the order the groups arrive; no groups leaves
			// AccountFees as it was created.
			foreach (FieldSet item in fieldSet.GetGroups(42))
			{
				message.AccountFees.Add(new MamAccountFee
				{
					AccountId = item.GetInt(fields.AccountId).ToString(),
					ManagementFeeType = ((EMamManagementFeeType)item.GetByte(fields.MamAccountManagementFeeType)),
					ManagementFee = item.GetDouble(fields.MamAccountManagementFee),
					PerformanceFee = item.GetDouble(fields.MamAccountPerformanceFee),
					AssetId = message.AssetId
				});
			}
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
