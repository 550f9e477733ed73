/*
 * Represents one row of a two-column back-testing data table, whose column headers come from the
 * Instrument and Remove resource keys. Each row takes a sequential string id from a static counter
 * and holds a ScripItemBackTestingData struct. The table's value and label queries are answered
 * from that struct. The column layout is built once in the static constructor and is shared by
 * every row.
 */
using AccountSelection;
using Core2;
using OrderEntry2;
using Runtime.Shared;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;

namespace ProjectWizard
{
    public partial class BackTestingDataItem : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// The id is fixed at construction and is unique per process run, because the counter only
        /// ever grows: the first row built gets "1", the next "2", and so on.
        /// </summary>
        public string ItemId
        {
            get { return itemId; }
        }

        /// <summary>
        /// The row's script data (a struct): returned by reference, so the data edit form's `Data.instrument = ...`
        /// changes the row's own copy, and a blank row's data starts empty.
        /// </summary>
        public ref ScripItemBackTestingData Data => ref data;

        /// <summary>
        /// The blank row passes no session settings to the base, and its data stays at the struct's
        /// default.
        /// </summary>
        public BackTestingDataItem() : base(null)
        {
            counter++;
            itemId = counter.ToString();
        }
        public BackTestingDataItem(ScripItemBackTestingData data, SessionSettings sessionSettings) : base(sessionSettings)
        {
            counter++;
            itemId = counter.ToString();
            this.data = data;
        }

        public int ColumnCount()
        {
            return columns.Length;
        }
        public void addItemListener(IItemListener listener)
        {
        }
        public void removeItemListener(IItemListener listener)
        {
        }
        /// <summary>
        /// Column 0 gives the instrument description, or null when no instrument is set. Every
        /// other index, including 1, gives an empty string.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return this.data.instrument?.InstrumentDescription;
                case 1:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// The out value carries the raw cell value from getValue. The returned label can differ
        /// from it: column 0 shows the instrument's DisplayName, while o holds its
        /// InstrumentDescription. Other columns fall back to o's text, or "" when o is null.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (column == 0)
            {
                if (this.data.instrument == null)
                {
                    return string.Empty;
                }

                return this.data.instrument.DisplayName;
            }

            if (o == null)
            {
                return "";
            }

            return o.ToString();
        }

        #region private data memebrs

        /// <summary>
        /// Shared by all rows and incremented in both constructors to produce ItemId.
        /// </summary>
        private static int counter;
        private readonly string itemId;
        private ScripItemBackTestingData data;
        /// <summary>
        /// One entry per column; ColumnCount and GetColumnParams both read this array.
        /// </summary>
        private static readonly ColumnParams[] columns;

        #endregion
        #region public methods
        /// <summary>
        /// Valid indices are 0 and 1; any other index throws IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }
        #endregion

        static BackTestingDataItem()
        {
            counter = 0;

            columns = new[] {
                    new ColumnParams("builder.ScriptDataEditScreen.Instrument",
                    110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Label, true),
                    new ColumnParams("builder.ScriptDataEditScreen.Remove",
                    60, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Label, true),
                };
        }
    }
}
