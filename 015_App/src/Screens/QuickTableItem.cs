/*
 * Represents one row of a six-column property table whose only interactive part is a check column.
 * The static constructor fills the shared column definitions and comparison types. getValue maps a
 * column index to the row's label, check state, key, number or an empty string, and getColumnLabel
 * turns that value into display text. Create builds the row, attaches it to a QuickTable and
 * disables and restyles its check cell. Setting CheckedState stores the new state, copies it onto
 * a RowPropertyClass tag's visible flag, and then notifies every registered listener in the order
 * they were added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Concurrent;

namespace Screens
{
    internal class QuickTableItem : Accounts.TableItemBase, ITableItem2.ITableItem, System.IDisposable
    {
        /// <summary>
        /// Shared by every row; the static constructor sets it to 0, so new rows start with state
        /// image 0.
        /// </summary>
        private static int _defaultStateImageIndex;
        /// <summary>
        /// Shared six-entry column layout, one entry per index that getValue handles; ColumnCount
        /// reports its length.
        /// </summary>
        private static AccountSelection.ColumnParams[] _columns;
        /// <summary>
        /// Comparison type per column for sorting; only column 5, the number, compares numerically.
        /// </summary>
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] _dataTypes;

        private object _tag;
        private bool _checked;
        private int _number;
        private string _key;
        private string _label;
        private string _itemId;
        /// <summary>
        /// Listeners are kept unique and are notified in list order by fireUpdate.
        /// </summary>
        private readonly List<AccountSelection.IItemListener> _listeners = new List<AccountSelection.IItemListener>();

        /// <summary>
        /// A row of a property table belongs to no session, so the row base gets no session settings; the text
        /// and the state image the row used to hand its list-item base are kept on the row itself.
        /// </summary>
        public QuickTableItem(string text) : base((TradeHistory.SessionSettings)null)
        {
            this.Text = text;
            this.StateImageIndex = _defaultStateImageIndex;
        }

        /// <summary>The text the row was created with.</summary>
        public string Text { get; set; }

        /// <summary>The state image shown with the row (the shared default, 0, unless changed).</summary>
        public int StateImageIndex { get; set; }

        #region Properties

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public string ItemId
        {
            get { return _itemId; }
        }

        /// <summary>The check column's value (column 1).</summary>
        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        /// <summary>
        /// Alias of Checked; both read and write the same field.
        /// </summary>
        public bool IsChecked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        public int ColumnCount()
        {
            return _columns.Length;
        }

        public void addItemListener(AccountSelection.IItemListener listener)
        {
            // Adding a listener that is already present is ignored, so each listener is notified
            // only once per update.
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }


        public void removeItemListener(AccountSelection.IItemListener listener)
        {
            // Removing a listener that was never added does nothing.
            if (_listeners.Contains(listener))
            {
                _listeners.Remove(listener);
            }
        }


        public object getValue(int column)
        {
            try
            {
                // Columns 3 and 4 and any index outside 0 to 5 yield an empty string; column 1
                // yields a boxed bool.
                switch (column)
                {
                    case 0:
                        return Label;

                    case 1:
                        return _checked;

                    case 2:
                        return (Key);

                    case 3:
                        return ("");

                    case 4:
                        return ("");

                    case 5:
                        return (_number);

                    default:
                        return "";
                }
            }
            catch (System.Exception ex)
            {
                // A failure is logged and the column shows as empty, so the exception does not
                // reach the table.
                com.TalnoNor.Trading.util.Utils.LogException(ex);
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            // A null value, such as an unset Label or Key, shows as empty text; otherwise the
            // check column reads as True or False.
            if (o == null)
            {
                return "";
            }
            return o.ToString();
        }


        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            AccountSelection.ColumnParams columnParams = _columns[i];
            // Columns 0 and 5 are marked hidden each time their parameters are requested.
            if (i == 0 || i == 5)
            {
                columnParams.Hidden = true;
            }
            return columnParams;
        }

        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            // Indices at or past the end of the defined types fall back to NONE.
            if (columnIndex < _dataTypes.Length)
            {
                return _dataTypes[columnIndex];
            }
            return com.TalnoNor.Trading.util.QuickTableComparingType.NONE;
        }

        public static QuickTableItem Create(QuickTableControls.QuickTable quickTable, string Text, object Tag, bool Checked)
        {
            QuickTableItem item = new QuickTableItem(Text);
            item.Tag = Tag;
            // Sets the field directly rather than through CheckedState, so no listener is notified
            // while the row is being built.
            item._checked = Checked;
            // The row must exist before the lines below read Row and its cells.
            quickTable.GetOrCreateRow(item);
            // The check cell in column 1 is disabled and given a fresh style of kind 4.
            item.Row.Cells[1, true].IsEnabled = false;
            item.Row.Cells[1, true].Style = new QuickTableControls.CellStyle();
            item.Row.Cells[1, true].Style.Kind = 4;
            return item;
        }

        public virtual void fireUpdate()
        {
            // Each listener receives this row in registration order.
            for (int i = 0; i < _listeners.Count; i++)
            {
                _listeners[i].updateItem(this);
            }
        }

        public override CheckState CheckedState
        {
            get
            {
                if (_checked)
                {
                    return CheckState.Checked;
                }
                return CheckState.Unchecked;
            }

            set
            {
                // Any state other than Checked, including Indeterminate, counts as unchecked.
                _checked = value == CheckState.Checked;
                // When the tag is a row property, its visible flag follows the check state.
                if (Tag is com.TalnoNor.Trading.controls.cache.RowPropertyClass)
                {
                    var rowProp = (com.TalnoNor.Trading.controls.cache.RowPropertyClass)Tag;
                    rowProp.visible = _checked;
                }
                // Listeners are notified only after both the field and the tag are updated, so
                // they see the new state.
                fireUpdate();
            }
        }


        static QuickTableItem()
        {
            _defaultStateImageIndex = 0;
            _columns = new AccountSelection.ColumnParams[6]
            {
            new AccountSelection.ColumnParams("group", 2),
            new AccountSelection.ColumnParams("", 20),
            new AccountSelection.ColumnParams("Properties.CheckBoxTreeTableItem.All", 140),
            new AccountSelection.ColumnParams("", 20),
            new AccountSelection.ColumnParams("", 20),
            new AccountSelection.ColumnParams("", 20),
            };
            _dataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[6]
            {
            com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
            com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
            com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
            com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
            com.TalnoNor.Trading.util.QuickTableComparingType.STRING,
            com.TalnoNor.Trading.util.QuickTableComparingType.NUMBER
            };
        }


    }
}
