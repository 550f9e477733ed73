/*
 * Decodes one fee-group message: group name, code and owner are numeric fields turned into
 * strings, and each entry of group 42 becomes one allocation. Every allocation copies the
 * message's ModelType into its Priority, so all allocations of one message share that value.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using Messages2 ;
	using ManagementFeeMessage = App.Alerts.MamGroupMessage ;
	using MamAccountFee = App.Alerts.MamFeeAllocation ;
	
	internal class ManagementFeeDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ProtocolFields fields = ProtocolFields.Instance;
			ManagementFeeMessage message = new ManagementFeeMessage();
			message.GroupName = fieldSet.GetLong(fields.Id).ToString();
			message.GroupCode = fieldSet.GetInt(fields.UserId).ToString();
			message.ModelType = fieldSet.GetInt(fields.AssetId);
			message.Owner = fieldSet.GetInt(fields.CounterAccountId).ToString();
			message.IsEnabled = fieldSet.GetBool(fields.ActivateMamFee);
			foreach (FieldSet item in fieldSet.GetGroups(42))
			{
				// FeeType is the raw byte cast to the enum; a byte with no named member is kept as
				// it is, not rejected.
				message.Allocations.Add(new MamAccountFee
				{
					AccountName = item.GetInt(fields.AccountId).ToString(),
					FeeType = ((EMamManagementFeeType)item.GetByte(fields.MamAccountManagementFeeType)),
					FeeRate = item.GetDouble(fields.MamAccountManagementFee),
					FeeMinimum = item.GetDouble(fields.MamAccountPerformanceFee),
					Priority = message.ModelType
				});
			}
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
