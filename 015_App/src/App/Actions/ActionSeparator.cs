using TradeLogic;

namespace App.Actions
{
    /// <summary>A separator entry in an action strip.</summary>
    public class ActionSeparator : ActionBase
    {
        /// <summary>Initializes a new instance of the App.Actions.ActionSeparator class.</summary>
        public ActionSeparator()
            : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP")
        {
        }
    }
}
