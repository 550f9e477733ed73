/*
 * Evaluates grid rows against column-based condition groups and fires alert actions only when a
 * row's match state flips. Check asks CheckConditions whether any group matches, and
 * CheckConditions hands each column test to CheckCondition, which compares the row's cell with the
 * condition's typed value. itemStates remembers the last outcome per ItemId. Actions are queued
 * into the caller's list when a row changes to matching, and reverted with AntiRun when it changes
 * to not matching. ClearCache and ForgetItem reset that memory, and an exception during a check
 * disables the alert.
 */
using QuickTables;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using HotKeys;
using Calendar;
using OrderEntry;

#nullable disable

namespace Alerts
{
    public class ConditionalAlert : Alert
    {
        #region Fields (1)

        /// <summary>
        /// Holds the last match outcome for each ItemId. An absent key means the item has not been
        /// checked since creation, ClearCache or ForgetItem. Because this is a concurrent
        /// dictionary, calls can read and update it without outside locking.
        /// </summary>
        private ConcurrentDictionary<string, bool> itemStates;
        #endregion Fields

        #region Constructors (1)

        public ConditionalAlert()
        {
            this.itemStates = new ConcurrentDictionary<string, bool>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns whether the item matches now; the actions are not run here but added to
        /// actionsRun for the caller. Example for item A: the first check matches, so enabled
        /// actions are queued and A is stored as true. A second matching check returns true with
        /// nothing queued. A failing check then calls AntiRun on every action and stores false, and
        /// a further failing check does nothing.
        /// </summary>
        public override bool Check(object obj, List<ActionRunDelegate> actionsRun)
        {
            bool flag1 = false;
            try
            {
                GridItem baseItem = (GridItem)obj;
                bool flag2 = ConditionalAlert.CheckConditions(baseItem, this.ConditionGroups, this.IsFilterAlert);
                // Extra groups act as an additional AND filter, so both sets must match. An empty
                // extra list is skipped, because CheckConditions on an empty list would return
                // IsFilterAlert instead of a match result.
                if (flag2 && this.ExtraConditionGroups.Count > 0)
                    flag2 = ConditionalAlert.CheckConditions(baseItem, this.ExtraConditionGroups, this.IsFilterAlert);
                if (flag2)
                {
                    flag1 = true;

                    bool flag4;
                    // The item was already matching on the last check, so its actions are not
                    // queued again.
                    if (this.itemStates.TryGetValue(baseItem.ItemId, out flag4) && flag4)
                    {
                        return flag1;
                    }

                    for (int index = 0; index < this.Actions.Count; ++index)
                    {
                        // Disabled actions are skipped here, yet AntiRun below is called on all
                        // actions.
                        if (this.Actions[index].Enabled)
                            actionsRun.Add(new ActionRunDelegate(this.Actions[index].Run));
                    }

                    this.itemStates.AddOrUpdate(baseItem.ItemId, true, (key, oldValue) => true);
                }
                else
                {
                    bool flag4;
                    // Only an explicit false skips the revert. An item with no recorded state gets
                    // AntiRun on its first failing check.
                    if (this.itemStates.TryGetValue(baseItem.ItemId, out flag4) && !flag4)
                    {
                        return flag1;
                    }

                    for (int index = 0; index < this.Actions.Count; ++index)
                        this.Actions[index].AntiRun(baseItem);
                    this.itemStates.AddOrUpdate(baseItem.ItemId, false, (key, oldValue) => false);
                }
            }
            catch (Exception ex)
            {
                // Any failure disables the alert, shows an error box and logs it; this includes an
                // item that is not a GridItem or a condition that is not a ColumnCondition. The
                // value returned is whatever flag1 held before the throw.
                this.Enabled = false;
                string msg = "Error occured during alert execution: \"" + this.Name + "\". Alert was removed.";
                AdvancedMessageBox.ShowError(msg, null);
                Utils.LogException(ex, msg);
            }
            return flag1;
        }

        /// <summary>
        /// Groups are ORed and the conditions inside a group are ANDed; a condition also passes if
        /// any of its sub-conditions passes. Example: take groups {col2 &gt; 5, col3 = "x"} and
        /// {col4 &lt; 1}, and a row with col2 7, col3 "y" and col4 0. The first group fails at col3
        /// and the second passes, so the result is true.
        /// </summary>
        private static bool CheckConditions(GridItem item, List<ConditionGroup> conditionGroups, bool isFilterAlert)
        {
            try
            {
                ItemBase item1 = item as ItemBase;
                // Holds the number of cells in the row, or 0 when the item has no pricing data. It
                // is used to reject conditions whose column lies past the end of the row.
                int num1 = item1 != null && item1.pricing != null ? item1.pricing.row.Count : 0;
                // With no groups at all, the result depends only on the alert type: true for a
                // filter alert, false otherwise.
                if ((conditionGroups != null ? conditionGroups.Count : 0) == 0)
                    return isFilterAlert;
                // An item without pricing data, or one that is not an ItemBase, counts as
                // matching.
                if ((item1 != null ? item1.pricing : null) == null)
                    return true;
                for (int index1 = 0; index1 < conditionGroups.Count; ++index1)
                {
                    bool flag = true;
                    ConditionGroup conditionGroup = conditionGroups[index1];
                    for (int index2 = 0; index2 < conditionGroup.Conditions.Count; ++index2)
                    {
                        ColumnCondition condition1 = (ColumnCondition)conditionGroup.Conditions[index2];
                        if (condition1.ColumnIndex2 >= num1)
                        {
                            flag = false;
                            break;
                        }
                        QuickTableComparingType dataType = item1.GetDataType(condition1.ColumnIndex2);
                        // A non-string column with no raw value fails the condition here, before
                        // CheckCondition can try to cast that null.
                        if (dataType != QuickTableComparingType.CT_STRING && item1.pricing.row[condition1.ColumnIndex2].rawValue == null)
                        {
                            flag = false;
                            break;
                        }
                        flag = ConditionalAlert.CheckCondition(condition1, dataType, item1);
                        if (!flag)
                        {
                            // Sub-conditions are tested with the main condition's column data
                            // type.
                            foreach (ColumnCondition condition2 in condition1.GetSubConditions())
                            {
                                flag = ConditionalAlert.CheckCondition(condition2, dataType, item1);
                                if (flag)
                                    break;
                            }
                        }

                        if (!flag)
                            break;
                    }
                    if (flag)
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Operation and data type pairs that no case handles fall through to the final return and
        /// count as passing; for example, Less on a string column is true for every row. Contains
        /// and NotContains on non-string columns return false instead. The int, long and time cases
        /// unbox rawValue directly, so the raw value must be exactly that type or the cast throws.
        /// </summary>
        private static bool CheckCondition(ColumnCondition condition, QuickTableComparingType compareType, ItemBase baseItem)
        {
            var cell = baseItem.pricing.row[condition.ColumnIndex2];
            switch (condition.Operation)
            {
                case ConditionType.Equal:
                    {
                        // Equal uses the type passed in by the caller, while the other operations
                        // look it up again with GetDataType.
                        switch (compareType)
                        {
                            case QuickTableComparingType.CT_STRING:
                                // Only the cell text is lowercased; the condition's string is
                                // compared as it is stored.
                                return (cell.displayText?.ToLower()) == condition.GetValue().StringValue;
                            case QuickTableComparingType.CT_DOUBLE:
                                return ConditionalAlert.GetDoubleValue(cell) == condition.GetValue().DoubleValue;
                            case QuickTableComparingType.CT_INT:
                                return ((int)cell.rawValue) == condition.GetValue().IntValue;
                            case QuickTableComparingType.CT_LONG:
                                return ((long)cell.rawValue) == condition.GetValue().LongValue;
                            case QuickTableComparingType.CT_TIME:
                                // Times within one second count as equal. For example, 10:00:00.4
                                // and 10:00:01.2 differ by 0.8 s, so they match.
                                return Math.Abs((((DateTime)cell.rawValue) - condition.GetValue().DateValue).TotalSeconds) <= 1.0;
                            default:
                                break;
                        }
                        break;
                    }
                case ConditionType.NotEqual:
                    {
                        switch (baseItem.GetDataType(condition.ColumnIndex2))
                        {
                            case QuickTableComparingType.CT_STRING:
                                // Null cell text stays null and so differs from any condition
                                // string that is not null.
                                var condition1 = cell.displayText;
                                if (condition1 != null)
                                {
                                    condition1 = condition1.ToLower();
                                }
                                return condition1 != condition.GetValue().StringValue;
                            case QuickTableComparingType.CT_DOUBLE:
                                return !(ConditionalAlert.GetDoubleValue(cell) == condition.GetValue().DoubleValue);
                            case QuickTableComparingType.CT_INT:
                                return !((int)cell.rawValue == condition.GetValue().IntValue);
                            case QuickTableComparingType.CT_LONG:
                                return !((long)cell.rawValue == condition.GetValue().LongValue);
                            case QuickTableComparingType.CT_TIME:
                                // Only times more than one second apart count as not equal.
                                return Math.Abs((((DateTime)cell.rawValue) - condition.GetValue().DateValue).TotalSeconds) > 1.0;
                            default:
                                break;
                        }
                        break;
                    }
                case ConditionType.Less:
                    {
                        switch (baseItem.GetDataType(condition.ColumnIndex2))
                        {
                            case QuickTableComparingType.CT_DOUBLE:
                                return ConditionalAlert.GetDoubleValue(cell) < condition.GetValue().DoubleValue;
                            case QuickTableComparingType.CT_INT:
                                return ((int)cell.rawValue) < condition.GetValue().IntValue;
                            case QuickTableComparingType.CT_LONG:
                                return ((long)cell.rawValue) < condition.GetValue().LongValue;
                            case QuickTableComparingType.CT_TIME:
                                // Ordering of times is exact, without the one-second tolerance
                                // used by Equal and NotEqual.
                                return ((DateTime)cell.rawValue) < condition.GetValue().DateValue;
                            default:
                                break;
                        }
                        break;
                    }
                case ConditionType.LessOrEqual:
                    {
                        switch (baseItem.GetDataType(condition.ColumnIndex2))
                        {
                            case QuickTableComparingType.CT_DOUBLE:
                                return ConditionalAlert.GetDoubleValue(cell) <= condition.GetValue().DoubleValue;
                            case QuickTableComparingType.CT_INT:
                                return ((int)cell.rawValue) <= condition.GetValue().IntValue;
                            case QuickTableComparingType.CT_LONG:
                                return ((long)cell.rawValue) <= condition.GetValue().LongValue;
                            case QuickTableComparingType.CT_TIME:
                                return ((DateTime)cell.rawValue) <= condition.GetValue().DateValue;
                            default:
                                break;
                        }
                        break;
                    }
                case ConditionType.Greater:
                    {
                        switch (baseItem.GetDataType(condition.ColumnIndex2))
                        {
                            case QuickTableComparingType.CT_DOUBLE:
                                return ConditionalAlert.GetDoubleValue(cell) > condition.GetValue().DoubleValue;
                            case QuickTableComparingType.CT_INT:
                                return ((int)cell.rawValue) > condition.GetValue().IntValue;
                            case QuickTableComparingType.CT_LONG:
                                return ((long)cell.rawValue) > condition.GetValue().LongValue;
                            case QuickTableComparingType.CT_TIME:
                                return ((DateTime)cell.rawValue) > condition.GetValue().DateValue;
                            default:
                                break;
                        }
                        break;
                    }
                case ConditionType.GreaterOrEqual:
                    {
                        switch (baseItem.GetDataType(condition.ColumnIndex2))
                        {
                            case QuickTableComparingType.CT_DOUBLE:
                                return ConditionalAlert.GetDoubleValue(cell) >= condition.GetValue().DoubleValue;
                            case QuickTableComparingType.CT_INT:
                                return ((int)cell.rawValue) >= condition.GetValue().IntValue;
                            case QuickTableComparingType.CT_LONG:
                                return ((long)cell.rawValue) >= condition.GetValue().LongValue;
                            case QuickTableComparingType.CT_TIME:
                                return ((DateTime)cell.rawValue) >= condition.GetValue().DateValue;
                            default:
                                break;
                        }
                        break;
                    }

                case ConditionType.Contains:
                    {
                        if (baseItem.GetDataType(condition.ColumnIndex2) != QuickTableComparingType.CT_STRING)
                            return false;
                        var condition1 = cell.displayText;
                        if (condition1 != null)
                        {
                            condition1 = condition1.ToLower();
                        }
                        // Null or empty cell text never counts as containing the value, even when
                        // the condition string is empty.
                        return !string.IsNullOrEmpty(condition1)
                            && condition1.Contains(condition.GetValue().StringValue);
                    }
                case ConditionType.NotContains:
                    {
                        if (baseItem.GetDataType(condition.ColumnIndex2) != QuickTableComparingType.CT_STRING)
                            return false;
                        var condition1 = cell.displayText;
                        if (condition1 != null)
                        {
                            condition1 = condition1.ToLower();
                        }
                        // Null or empty cell text always counts as not containing the value.
                        return string.IsNullOrEmpty(condition1) || !condition1.Contains(condition.GetValue().StringValue);
                    }
            }
            return true;
        }

        /// <summary>
        /// Prefers the displayed text parsed with the current culture and falls back to the raw
        /// value unboxed as a double. Example, in a culture using '.' for decimals: text "1.5"
        /// gives 1.5, and text "n/a" with raw value 2.0 gives 2.0. If the text fails to parse and
        /// the raw value is not a double, the cast throws.
        /// </summary>
        private static double GetDoubleValue(GridStyle quickTableCell)
        {
            double result;
            if (!double.TryParse(quickTableCell.displayText, out result))
                return (double)quickTableCell.rawValue;
            return result;
        }

        /// <summary>
        /// Reverts all alert actions for the item
        /// </summary>
        /// <param name="item"></param>
        public void RunAntiActions(GridItem item)
        {
            // Unlike the revert path in Check, this leaves itemStates unchanged. An item still
            // recorded as matching will not have its actions queued again until its state flips or
            // is cleared.
            for (int index = 0; index < this.Actions.Count; ++index)
                this.Actions[index].AntiRun(item);
        }
        #endregion Methods
        protected override Alert CreateInstance()
        {
            // Returns a fresh alert with an empty item state map.
            return new ConditionalAlert();
        }

        public override Condition CreateConditionInstance()
        {
            // A new condition targets column 0, with Equal and an empty string value.
            return new ColumnCondition();
        }
        public override ActionBase CreateActionInstance(int code, Alert alert)
        {
            // Unknown codes throw inside AlertAction2.CreateAction.
            return AlertAction2.CreateAction(code, alert);
        }

        public override void ClearCache()
        {
            // After this, every item is treated as unseen: a matching item queues its actions
            // again, and a non-matching one gets AntiRun once.
            this.itemStates.Clear();
        }

        public void ForgetItem(string id)
        {
            bool trueValue;
            // Has the same effect for a single id; an unknown id is ignored.
            this.itemStates.TryRemove(id, out trueValue);
        }

        public void AddAction(AlertAction2 action)
        {
            // ParentAlert must be set for SendNotification to log anything for this action.
            action.ParentAlert = this;
            this.Actions.Add(action);
        }

        /// <summary>
        /// Collects the stored value strings of every condition on the given column, in group order
        /// and then condition order, keeping duplicates. ExtraConditionGroups and sub-conditions
        /// are not searched.
        /// </summary>
        public List<string> GetColumnValues(int colIndex)
        {
            List<string> stringList = new List<string>();
            for (int index1 = 0; index1 < this.ConditionGroups.Count; ++index1)
            {
                for (int index2 = 0; index2 < this.ConditionGroups[index1].Conditions.Count; ++index2)
                {
                    if (((ColumnCondition)this.ConditionGroups[index1].Conditions[index2]).ColumnIndex2 == colIndex)
                        stringList.Add(this.ConditionGroups[index1].Conditions[index2].GetValue().StringValue);
                }
            }
            return stringList;
        }

        #region Properties (1)
        public override bool HaveAnyConditions
        {
            get
            {
                // Counts the extra groups too, so an alert with only extra conditions still
                // reports that it has conditions.
                return base.HaveAnyConditions || this.ExtraConditionGroups.Count > 0;
            }
        }
        #endregion Properties
    }
}
