/*
 * Turns each session entry in group 102 into a dividend calendar entry and adds it to one
 * DividendResponseMessage. An empty group gives an empty list.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class RecordListDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      App.Alerts.DividendResponseMessage sessionList = new App.Alerts.DividendResponseMessage();
      foreach (TalnoNor.Messages.SessionInfoMessage session in fieldSet.GetGroups<TalnoNor.Messages.SessionInfoMessage>(102))
      {
        List<App.Calendar.DividendCalendarEntry> sessions = sessionList.Dividends;
        App.Calendar.DividendCalendarEntry sessionInfo = new App.Calendar.DividendCalendarEntry();
        // The fields are copied in a fixed pairing: for example, StartTime goes into
        // AnnouncementDate, LimitPrice into Amount and Amount into Rate. Any change has to keep
        // both sides of each pairing in step.
        sessionInfo.AnnouncementDate = session.StartTime;
        sessionInfo.DeclarationDate = session.EndTime;
        sessionInfo.RecordDate = session.OpenTime;
        sessionInfo.ExDate = session.CloseTime;
        sessionInfo.PaymentDate = session.ExpiryTime;
        sessionInfo.Amount = session.LimitPrice;
        sessionInfo.Symbol = session.Title;
        sessionInfo.CompanyName = session.Label;
        sessionInfo.Currency = session.Summary;
        sessionInfo.Identifier = session.Sequence;
        sessionInfo.Remarks = session.Reference;
        sessionInfo.Status = session.Kind;
        sessionInfo.Decimals = session.Count;
        sessionInfo.Rate = session.Amount;
        sessions.Add(sessionInfo);
      }
      return new Message[1]
      {
        sessionList
      };
    }
  }
}
