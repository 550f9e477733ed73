using System.Collections.Generic;
using com.TalnoNor.Trading.gui.panel;

namespace AccountSelection
{
    /// <summary>The market depth panel's colouring by volume: a condition per size threshold.</summary>
    public class VolumeConditionsList : ConditionSourceBase<double>
    {
        public VolumeConditionsList(List<Condition<double>> conditions)
        {
            this.conditions = conditions ?? new List<Condition<double>>();
        }

        public List<Condition<double>> Conditions
        {
            get { return (List<Condition<double>>)conditions; }
        }
    }
}
