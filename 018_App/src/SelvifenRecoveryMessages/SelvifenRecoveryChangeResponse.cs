/*
 * Message carrying a FromValue and ToValue pair, each a plain int property over its own field. The
 * constructor stamps it with the recovery-change response code.
 */
using com.TalnoNor.Trading.message;

namespace SelvifenRecoveryMessages
{
  public class SelvifenRecoveryChangeResponse : Message
  {
    private int fromValue;

    private int toValue;

    public int FromValue
    {
      get
      {
        return fromValue;
      }
      set
      {
        fromValue = value;
      }
    }

    public int ToValue
    {
      get
      {
        return toValue;
      }
      set
      {
        toValue = value;
      }
    }

    public SelvifenRecoveryChangeResponse()
    {
      Code = CODE_SELVIFEN_RECOVERY_CHANGE_RESPONSE_MESSAGE;
    }
  }
}
