using System.Collections.Generic;
using Accounts;

namespace AccountImport
{
    partial class BasketOrderImporter : ItemImporter<BasketOrderItem>
    {
        private readonly List<int> allowedImportColumns;
        private readonly List<string> defaultHeaders;
        /// <summary>The empty row the import maps its column names on (and hands out for a null row).</summary>
        private readonly BasketOrderItem templateItem;
    }
}
