using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class RecordListDecoder : IMessageConverter
  {
    /// <summary>
    /// Copies every session in group 102 into a single session list message, field by field,
    /// keeping the order in which they arrive.
    /// </summary>
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      Messages2.SessionListMessage sessionList = new Messages2.SessionListMessage();
      foreach (TalnoNor.Messages.SessionInfoMessage session in fieldSet.GetGroups<TalnoNor.Messages.SessionInfoMessage>(102))
      {
        List<SessionModels.SessionInfo> sessions = sessionList.GetSessions();
        SessionModels.SessionInfo sessionInfo = new SessionModels.SessionInfo();
        sessionInfo.SetStartTime(session.StartTime);
        sessionInfo.SetEndTime(session.EndTime);
        sessionInfo.SetOpenTime(session.OpenTime);
        sessionInfo.SetCloseTime(session.CloseTime);
        sessionInfo.SetExpiryTime(session.ExpiryTime);
        sessionInfo.SetLimitPrice(session.LimitPrice);
        sessionInfo.SetTitle(session.Title);
        sessionInfo.SetLabel(session.Label);
        sessionInfo.SetSummary(session.Summary);
        sessionInfo.SetSequence(session.Sequence);
        sessionInfo.SetReference(session.Reference);
        sessionInfo.SetKind(session.Kind);
        sessionInfo.SetCount(session.Count);
        sessionInfo.SetAmount(session.Amount);
        sessions.Add(sessionInfo);
      }
      return new Message[1]
      {
        sessionList
      };
    }
  }
}
