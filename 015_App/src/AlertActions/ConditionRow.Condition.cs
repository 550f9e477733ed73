namespace AlertActions
{
    partial class ConditionRow
    {
        /// <summary>The condition the row shows and edits.</summary>
        public OrderTypes.Condition Condition
        {
            get { return condition; }
        }

        /// <summary>The condition group (an "or" filter) the row's condition stands in.</summary>
        public OrderTypes.ConditionGroup Group
        {
            get { return conditionGroup; }
        }
    }
}
