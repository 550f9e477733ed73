using System.Collections.Generic;
using com.TalnoNor.Trading.gui.panel;

namespace AccountSelection
{
    /// <summary>
    /// The market depth panel's colouring by source: a condition per quote source (market maker), with the
    /// market makers of the instrument the editor offers to pick from.
    /// </summary>
    public class SourceConditionsList : ConditionSourceBase<string>
    {
        public SourceConditionsList(List<Condition<string>> conditions)
        {
            this.conditions = conditions ?? new List<Condition<string>>();
        }

        public List<Condition<string>> Conditions
        {
            get { return (List<Condition<string>>)conditions; }
        }

        /// <summary>The quote sources of the panel's instrument (null: none known).</summary>
        public List<string> MarketMakers { get; set; }
    }
}
