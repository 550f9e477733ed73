using System;
using System.Collections.Generic;
using System.ComponentModel;
using com.TalnoNor.Trading.message;

namespace Positions
{
	/// <summary>
	/// The source the asset balances panel imports account operations from (a file the user picks in the
	/// import dialog): the operation labels are the account operation types the server knows (their number and
	/// their localized name), and an imported row is described by its own details text, or by its operation's
	/// name when it has none.
	/// </summary>
	public class ImportFileSource : Import.IOperationImporterProvider
	{
		public Dictionary<int, string> GetOperationLabels()
		{
			var labels = new Dictionary<int, string>();
			foreach (AccountOperationType type in Enum.GetValues(typeof(AccountOperationType)))
			{
				if (!labels.ContainsKey((int)type))
					labels.Add((int)type, GetName(type));
			}
			return labels;
		}

		public string GetImportDescription(Import.AccountOperationItemData accountOperationItemData)
		{
			if (accountOperationItemData == null)
				return string.Empty;
			string details = accountOperationItemData.GetDetails();
			if (!string.IsNullOrEmpty(details))
				return details;
			int id;
			if (int.TryParse(accountOperationItemData.GetOperationLabelId(), out id) && Enum.IsDefined(typeof(AccountOperationType), id))
				return GetName((AccountOperationType)id);
			return string.Empty;
		}

		private static string GetName(AccountOperationType type)
		{
			var field = typeof(AccountOperationType).GetField(type.ToString());
			var description = field != null ? (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) : null;
			return description != null ? description.Description : type.ToString();
		}
	}
}
