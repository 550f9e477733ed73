/*
 * Supplies one row of the portfolio groups table for a single account group, with four fixed
 * columns defined in a static array. getColumnLabel first fills the out value through getValue and
 * then returns the cell text. Column 1 shows the group's name and column 2 its model name; every
 * other column shows empty text. getValue gives the group's IsActive flag for column 0, its
 * ModelId for column 2 and an empty string for the rest. Item listeners are kept in a list that
 * never holds the same listener twice.
 */
using System;
using System.Collections.Generic;
using AccountSelection;
using Core2;
using PortfolioGroups;
using PmGroup = PortfolioGroups.AccountGroup;

namespace App.PortfolioManagement
{
    internal class GroupTableItem : global::Accounts.TableItemBase, ITableItem2.ITableItem
    {
        private readonly List<IItemListener> itemListeners;

        private PmGroup group;

        /// <summary>The group this row shows (the groups panel hands it on when the row is selected, and deletes it from the row).</summary>
        public PmGroup Model => group;

        /// <summary>
        /// Leaves group null, so ItemId and the group-backed columns need the other constructor.
        /// </summary>
        public GroupTableItem() : base(null)
        {
            itemListeners = new List<IItemListener>();
        }

        public GroupTableItem(PmGroup group, SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemListeners = new List<IItemListener>();
            this.group = group;
        }
        
        /// <summary>
        /// The row's key: the group's Id as text.
        /// </summary>
        public string ItemId => group.Id.ToString();

        /// <summary>
        /// Adding a listener that is already present does nothing, so each one appears once.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        /// <summary>
        /// Always four, the length of columnDefinitions.
        /// </summary>
        public int ColumnCount()
        {
            return columnDefinitions.Length;
        }

        /// <summary>
        /// Column 0 has no text, but its value is the IsActive flag. Column 3 has neither text nor
        /// value.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return group.Name;
                case 2:
                    return group.GetModelName();
                case 3:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// There is no bounds check, so i must be from 0 to 3.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columnDefinitions[i];
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return group.IsActive;
                case 2:
                    return group.ModelId;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Removing a listener that is not present does nothing.
        /// </summary>
        public void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Indexed by column number in the same order the switches above use. The four entries
        /// differ only in their localization key.
        /// </summary>
        private static readonly ColumnParams[] columnDefinitions = new ColumnParams[]
        {
            new ColumnParams("panel.PortfolioManagement.GroupsPanel.TableItem.Active", 65, ColumnAlignment.Left, false, true, false, false, false,
                0.0, 30, ColumnAlignment2.Left, true),
            new ColumnParams("panel.PortfolioManagement.GroupsPanel.TableItem.Name", 65, ColumnAlignment.Left, false, true, false, false, false,
                0.0, 30, ColumnAlignment2.Left, true),
            new ColumnParams("panel.PortfolioManagement.GroupsPanel.TableItem.Model", 65, ColumnAlignment.Left, false, true, false, false, false,
                0.0, 30, ColumnAlignment2.Left, true),
            new ColumnParams("panel.PortfolioManagement.GroupsPanel.TableItem.Remove", 65, ColumnAlignment.Left, false, true, false, false, false,
                0.0, 30, ColumnAlignment2.Left, true)
        };
    }
}
