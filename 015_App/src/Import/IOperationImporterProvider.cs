using System.Collections.Generic;

namespace Import
{
    /// <summary>
    /// What the account-operations import asks of its source: the operation labels the server knows
    /// (id -> name; a row's operation label must be one of them) and the description of an imported
    /// row that is sent with it.
    /// </summary>
    public interface IOperationImporterProvider
    {
        Dictionary<int, string> GetOperationLabels();

        string GetImportDescription(AccountOperationItemData accountOperationItemData);
    }
}
