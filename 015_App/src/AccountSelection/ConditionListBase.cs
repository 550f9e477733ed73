using System.Collections;

namespace AccountSelection
{
    /// <summary>
    /// A list of colouring conditions as a settings property holds it for its table editor (the market depth
    /// panel's source and volume conditions): the conditions in their order, and the session settings the
    /// editor's rows (ConditionTableModel) are shown with.
    /// </summary>
    public abstract class ConditionListBase
    {
        protected IList conditions;
        protected TradeHistory.SessionSettings owner;

        protected ConditionListBase()
        {
            owner = global::Charting.AppContext.Instance.GetSettings();
        }
    }
}
