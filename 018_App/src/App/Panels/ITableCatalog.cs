/*
 * Finds named tables; each lookup returns a list, so a name or a type may match several tables or
 * none.
 */
using System.Collections.Generic;

namespace App.Panels
{
    public interface ITableCatalog
    {
        List<NamedTable> GetAllTables();

        List<NamedTable> GetTableByName(string name);

        List<NamedTable> GetTableByType(string type);
    }
}
