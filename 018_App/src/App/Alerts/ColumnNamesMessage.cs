/*
 * Wraps a list of column names, keeping the caller's list by reference, so later changes to that
 * list show through Items.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class ColumnNamesMessage
    {
        private List<string> _items;

        public List<string> Items
        {
            get
            {
                return _items;
            }

            private set
            {
                _items = value;
            }
        }

        public ColumnNamesMessage(List<string> data)
        {
            Items = data;
        }
    }
}
