using System.Collections.Generic;

namespace AccountImport
{
    /// <summary>
    /// The importer the table-import dialog (Screens.TableImportForm) drives for one kind of row: the
    /// columns it takes and their default headers, the dialog's title, a new row from a line of the
    /// file (its values by header; null gives the empty template row), the column a header names
    /// (-1 when none) and the check of one edited cell. The basket orders, the account operations
    /// and the positions are imported through it.
    /// </summary>
    public interface ItemImporter<T>
    {
        List<int> AllowedImportColumns { get; }

        List<string> DefaultHeaders { get; }

        string Title { get; }

        T CreateItem(Dictionary<string, string> importParams);

        int GetColumnIndex(string columnName);

        ItemUpdateResult TryUpdateItemValue(T item, int columnIndex, string value);
    }
}
