/*
 * Row item for one saved workspace in a quick table. Column 0 shows the workspace name and every
 * other column shows an empty string, while FileName keeps the path given by the caller. Each
 * constructor call takes the next value of a static counter as its ItemId, so ids are "1", "2" and
 * so on in creation order. Registering or removing a listener does nothing.
 */
using System.Windows.Forms;
using Core2;
using ITableItem2;
using Accounts;
using System;

namespace Screens
{
    public partial class WorkspaceStorageItem : TableItemBase, ITableItem
    {
        private static long instanceCounter = 0;

        public string ItemId
        {
            get { return itemId; }
        }

        public string FileName { private set; get; }

        public WorkspaceStorageItem(string workspaceName, string fileName, SessionSettings settings) : base(settings)
        {
            instanceCounter++;
            itemId = instanceCounter.ToString();

            this.workspaceName = workspaceName;
            this.FileName = fileName;
        }

        public int ColumnCount()
        {
            // Always 1, the length of the static columns array.
            return columns.Length;
        }

        public void addItemListener(AccountSelection.IItemListener listener) { }

        public void removeItemListener(AccountSelection.IItemListener listener) { }

        public object getValue(int column)
        {
            try
            {
                if (column == 0)
                    return workspaceName;

                else return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            return o.ToString();
        }

        private static readonly AccountSelection.ColumnParams[] columns =
        {
          new AccountSelection.ColumnParams("workspaceStorageScreen.storage",   110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0, 30, AccountSelection.ColumnAlignment2.Left, true)
        };

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            // Only index 0 exists; any other index throws IndexOutOfRangeException.
            return columns[i];
        }
    }
}
