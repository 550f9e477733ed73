/*
 * Turns a chart host's settings and a time range into a history request and sends it, wrapped in a
 * PositionUpdate, through the vendor connection. RequestHistory checks its inputs,
 * CreateHistoryRequest fills the request, and SendHistoryRequest wraps it and sends it only when
 * the connection is up.
 */
using System;
using TradeHistory;
using OrderTypes;
using PatternPrediction;
using Connections;
using Charting3;
using com.TalnoNor.Trading.util;

namespace HistoryRequests2
{
  public class HistoryRequester
  {
    private TradeApplication application;

    public HistoryRequester(TradeApplication application)
    {
      this.application = application;
    }

    public void RequestHistory(ChartHost item, PatternPredictor data, IInstrument instrument, long from, long to)
    {
      if (data == null || item == null)
        return;

      // A bound of zero or less cancels the request without notice. from and to are never compared
      // with each other.
      if (from <= 0 || to <= 0)
        return;

      int historyType = item.HistoryType;
      // The request uses the host's own instrument, while the instrument argument goes only into
      // the outgoing message.
      HistoryRequest historyParams = CreateHistoryRequest(item.GetInstrument(), item.Quotes, from, to,
          historyType);
      // The period is set here because CreateHistoryRequest builds the options with period 0.
      historyParams.Options.Period = item.Period;
      SendHistoryRequest(data, instrument, historyParams);
    }

    private void SendHistoryRequest(PatternPredictor data, IInstrument instrument, HistoryRequest historyParams)
    {
      VendorConnection2 dCache = GetVendorConnection();
      // Skips sending when there is no connection or it is not connected. Send errors are traced,
      // not thrown.
      if (dCache == null || !dCache.Connected)
        return;
      try
      {
        PositionUpdate msg = CreateUpdateMessage(data, instrument, historyParams);
        dCache.SendMessageToVendor(msg);
      }
      catch (Exception ex)
      {
        Utils.WriteTrace(ex);
      }
    }

    private VendorConnection2 GetVendorConnection()
    {
      // Falls back to the global application when none was given. A stream of any other type gives
      // null.
      return (application ?? TradeApplication.Instance)?.TradeManager?.DCache.VendorStream as VendorConnection2;
    }

    private static PositionUpdate CreateUpdateMessage(PatternPredictor data, IInstrument instrument, HistoryRequest historyParams)
    {
      return new PositionUpdate
      {
        Account = instrument,
        Security = data,
        Exchange = historyParams,
        Rank = historyParams.Options.Period,
        Depth = historyParams.Options.HistoryType
      };
    }

    private HistoryRequest CreateHistoryRequest(IInstrument instrument, QuoteCache qc, long from, long to, int historyType)
    {
      HistoryRequest request = new HistoryRequest
      {
        Options = new TimeFrameInfo(0, historyType),
        AutoUpdate = false,
        StartTicks = from,
        EndTicks = to
      };
      request.SetInstrument(instrument);
      DataCache2 cache = qc?.GetVendorCatalog();
      TradingDataManager manager = cache?.TradeConnection;
      // Uses the current user's account id, or an empty string when the manager, user or account
      // is missing.
      request.Comment = ((manager != null && manager.CurrentUser != null && manager.CurrentUser.Account != null) ? manager.CurrentUser.Account.AccountId : "");
      return request;
    }
  }
}
