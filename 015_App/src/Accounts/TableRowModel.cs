using System.Collections.Generic;

namespace Accounts
{
    /// <summary>
    /// What a table keeps on each of its items: the table row that shows it, whether the alerts
    /// and the filters let it be shown, and the values of the user's formula columns.
    /// </summary>
    public class TableRowModel
    {
        /// <summary>Number format of totals ("N" unless the server sends another one).</summary>
        public static string DefaultFormat = "N";

        public TableRowModel()
        {
            IsActive = true;
            AlertVisible = true;
            FilterVisible = true;
            IsVisible = true;
            ExtraValues = new Dictionary<int, object>();
            ExtraLabels = new Dictionary<int, string>();
        }

        /// <summary>The row of the table that shows this item; null while the item is in no table.</summary>
        public QuickTableControls.TableRow Row { get; set; }

        public bool IsActive { get; set; }

        /// <summary>Set when the item's row left a table that is being disposed.</summary>
        public bool IsDetached { get; set; }

        /// <summary>The colours must be reset once the item gets a row.</summary>
        public bool NeedsColorReset { get; set; }

        /// <summary>False while a hiding alert hides the item.</summary>
        public bool AlertVisible { get; set; }

        /// <summary>False while the table's filters hide the item.</summary>
        public bool FilterVisible { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>Values of the formula columns, by column index.</summary>
        public Dictionary<int, object> ExtraValues { get; private set; }

        /// <summary>Texts of the formula columns, by column index.</summary>
        public Dictionary<int, string> ExtraLabels { get; private set; }
    }
}
