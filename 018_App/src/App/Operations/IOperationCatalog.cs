using System.Collections.Generic;

namespace App.Operations
{
	/// <summary>
	/// The funding operations the user may make (id and localized name) and the text of one
	/// account operation sent to the server (OperationCatalog, over the server's trade API).
	/// </summary>
	public interface IOperationCatalog
	{
		string FormatOperation(AccountOperationItem accountOperationItemData);

		Dictionary<int, string> LoadOperations();
	}
}
