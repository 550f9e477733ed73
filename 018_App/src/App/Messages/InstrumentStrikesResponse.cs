/*
 * Message carrying strike data for one underlying, stamped with the strike response code.
 * StrikeInfo is an alias for InstrumentModels.InstrumentDate.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using StrikeInfo = InstrumentModels.InstrumentDate;

namespace App.Messages
{

  public class InstrumentStrikesResponse : com.TalnoNor.Trading.message.Message
  {
    public int StrikeCount;

    public string UnderlyingSymbol;

    /// <summary>
    /// Neither list is created in the constructor, so both stay null until a sender assigns them.
    /// </summary>
    public List<StrikePriceSettings> Strikes;

    public List<StrikeInfo> StrikeDetails;

    public double StrikeStep;

    public string ExpiryCode;

    public bool IsFinal;

    public InstrumentStrikesResponse()
    {
      Code = CODE_INSTRUMENT_STRIKES_RESPONSE;
    }
  }
}
