/*
 * Lazily wraps each condition in conditions, paired with owner, in a new ConditionTableModel table
 * row, so every enumeration builds fresh row objects.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.gui.panel;
using Positions;

namespace AccountSelection
{
    /// <summary>
    ///     Abstract condition.
    /// </summary>
    public abstract partial class ConditionSourceBase<TValue> : ConditionListBase
    {
        #region Methods

        public IEnumerable<ITableItem> GetEnumerator()
        {
            foreach (Condition<TValue> condition in conditions)
            {
                yield return new ConditionTableModel<TValue>(owner, condition);
            }
        }
        #endregion
    }
}
