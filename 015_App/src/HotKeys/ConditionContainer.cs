/*
 * Exposes each stored condition as a grid row, wrapping it together with the owner in a new
 * ConditionGridItem each time the sequence is enumerated.
 */
namespace HotKeys{
    using System.Collections.Generic;
    using com.TalnoNor.Trading.gui.panel;

    public abstract partial class ConditionContainer<TValue> : ConditionBase {
        public override IEnumerable<GridItem> AllEntries {
            get {
                foreach (Condition<TValue> condition in this.conditions) {
                    yield return new AccountsUi.ConditionGridItem<TValue>(this.owner, condition);
                }
            }
        }
    }
}
