using System.Collections.Generic;
using TradeLogic;

namespace App.Actions
{
    /// <summary>An action that groups other actions.</summary>
    public class ActionGroup : ActionBase
    {
        /// <summary>Initializes a new instance of the App.Actions.ActionGroup class.</summary>
        /// <param name="key">The key.</param>
        public ActionGroup(string key) : base("GROUP",key)
        {
            // A group starts with an empty child list, so callers can add actions without a null
            // check.
            mRpt = new List<ActionBase>();
        }
        /// <summary>Initializes a new instance of the App.Actions.ActionGroup class.</summary>
        /// <param name="ID">Identifier for the group.</param>
        /// <param name="key">The key.</param>
        public ActionGroup(string ID, string key) : base(ID, key)
        {
            // Each instance gets its own list, so groups never share children.
            mRpt = new List<ActionBase>();
        }
    }
}
