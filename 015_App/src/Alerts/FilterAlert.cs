/*
 * Acts as a free-text row filter over a quick table: a row passes when the displayed text of any
 * visible, non-hidden cell contains the filter string, ignoring case. Check runs PricingCell,
 * writes the result into the row's pricingParitalValid flag and then returns it; a thrown
 * exception disables the filter. The table given to the constructor supplies column visibility and
 * is passed on to instances made by CreateInstance.
 */
using com.TalnoNor.Trading.util;
using QuickTables;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using AccountsPanel;
using Calendar;
using OrderEntry;

#nullable disable

namespace Alerts
{
    public partial class FilterAlert : Alert
    {
        public FilterAlert(QuickTable2 table)
        {
            this.columnsTable = table;
            IsFilter = true;
        }

        public override bool Check(object obj, List<ActionRunDelegate> actionsRun)
        {
            bool flag1 = false;
            try
            {
                ItemBase baseInstrument = (ItemBase)obj;
                bool flag2 = this.PricingCell(baseInstrument);
                baseInstrument.pricing.pricingParitalValid = flag2;
                if (flag2)
                    flag1 = true;
            }
            catch (Exception ex)
            {
                this.Enabled = false;
                string msg = "Error occured during alert execution: \"" + this.Name + "\". Alert was removed.";
                AdvancedMessageBox.ShowError(msg, null);
                Utils.LogException(ex, msg);
            }
            return flag1;
        }

        private bool PricingCell(ItemBase item)
        {
            // Only the first condition of the first group is used, and it must be a TextCondition.
            // An empty group list throws here, and Check then disables the alert.
            TextCondition pricingFilterCondition = this.ConditionGroups[0]?.Conditions[0] as TextCondition;

            if (pricingFilterCondition?.GetValue() == null)
                return false;

            var conditionValue = pricingFilterCondition.GetValue().StringValue;

            // Cells and columns share one index, so the table must have at least as many columns
            // as the row has cells. Percent group separators are removed before matching; with ","
            // as that separator, "1,250" matches the filter "1250". An empty filter string matches
            // any visible cell that has text.
            for (int colIndex = 0; colIndex < item.pricing.row.Count; colIndex++)
            {
                if (!string.IsNullOrEmpty(item.pricing.row[colIndex].displayText)
                    && this.columnsTable.tableColumns[colIndex].Visible
                    && !this.columnsTable.tableColumns[colIndex].Hidden
                    && item.pricing.row[colIndex].displayText.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.PercentGroupSeparator, "").IndexOf(conditionValue, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }


        protected override Alert CreateInstance()
        {
            return new FilterAlert(this.columnsTable);
        }

        public override Condition CreateConditionInstance()
        {
            return new ColumnCondition();
        }

        public override ActionBase CreateActionInstance(int code, Alert alert)
        {
            return AlertAction2.CreateAction(code, alert);
        }
    }
}
