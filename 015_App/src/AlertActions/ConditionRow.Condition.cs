namespace AlertActions
{
    partial class ConditionRow
    {
        /// <summary>The condition the row shows and edits.</summary>
        public OrderTypes.Condition Condition
        {
            get { return condition; }
        }
    }
}
