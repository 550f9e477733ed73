/*
 * Holds an account number and description, both overwritten by Update from a swap plan message's
 * plan id and plan description.
 */
using App.Messages;

namespace OrderTypes
{
    public class AccountInfo
    {
        public long Number;
        public string Description;
        // The plan's name: its description.

        public void Update(SwapPlanMessage message)
        {
            this.Number = message.PlanId;
            this.Description = message.PlanDescription;
        }

    }
}
