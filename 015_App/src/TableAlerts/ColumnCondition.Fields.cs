using System.Collections.Generic;

namespace TableAlerts
{
    /// <summary>The column a condition tests, and the other conditions on that column it conflicts with.</summary>
    public partial class ColumnCondition
    {
        /// <summary>Index of the column (in binding order) whose value the condition tests.</summary>
        public int ColumnIndex;

        /// <summary>Localization key of the tooltip of the condition's operator in the filter editor.</summary>
        public string sortingOperatorTooltip;

        private List<OrderTypes.Condition> conflictingConditions = new List<OrderTypes.Condition>();

        /// <summary>The conditions on the same column with the same operator and another value.</summary>
        public List<OrderTypes.Condition> ConflictingConditions
        {
            get { return conflictingConditions; }
        }

        public void SetConflictingConditions(List<OrderTypes.Condition> conditions)
        {
            conflictingConditions = conditions;
        }
    }
}
