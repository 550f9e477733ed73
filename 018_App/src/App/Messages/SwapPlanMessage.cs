/*
 * Message holding a plan's id, name and description. The constructor sets its code to the
 * swap-plan code.
 */
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace App.Messages
{
  public class SwapPlanMessage : com.TalnoNor.Trading.message.Message
  {
    public long PlanId;

    public string PlanName;

    public string PlanDescription;

    public SwapPlanMessage()
    {
      Code = CODE_SWAP_PLAN;
    }
  }
}
