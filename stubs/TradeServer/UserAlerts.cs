// Stand-in for the broker's trading server: the price alerts of one user. The terminal creates an
// alert (484), changes it (485) or sends it a command (486: start, stop, delete); each change comes
// back as the alert's message (483) with the change as its event, and a logon gets the user's alerts
// as they stand (483 without an event). The alerts are kept while the stand-in runs; they do not fire.
using System.Collections.Generic;
using FieldModel;

namespace TradeServer
{
    internal class UserAlerts
    {
        // The terminal's alert events (AlertEvent), states (AlertState) and commands (AlertCommand).
        private const byte Deleted = 1, Created = 4, Modified = 5, Restarted = 6;
        private const byte Active = 0, NotActive = 1;
        private const byte Start = 0, Stop = 1, Delete = 2;

        private static readonly Dictionary<string, UserAlerts> users = new Dictionary<string, UserAlerts>();
        private static long nextId;

        private readonly ProtocolFields f = ProtocolFields.Instance;
        private readonly Dictionary<long, FieldSet> alerts = new Dictionary<long, FieldSet>();

        public static UserAlerts Of(string login)
        {
            lock (users)
            {
                if (!users.TryGetValue(login, out UserAlerts user))
                    users[login] = user = new UserAlerts();
                return user;
            }
        }

        /// <summary>The fields of an alert the terminal sends and reads back.</summary>
        private int[] AlertFields => new[]
        {
            f.TradableInstrumentId, f.RouteId, f.FieldAlertType, f.FieldAlertCondition, f.FieldAlertValue,
            f.FieldAlertImportance, f.FieldAlertAfterExecute, f.FieldAlertAction, f.FieldAlertNotification, f.Text, f.Date
        };

        /// <summary>
        /// A request on the user's alerts: the alert's message with the change, or null when the
        /// request names an alert the user does not have.
        /// </summary>
        public FieldSet Handle(FieldSet request)
        {
            short code = request.GetShort(f.MsgType);
            lock (alerts)
            {
                long id = code == 484 ? ++nextId : request.GetLong(f.FieldAlertId);
                if (code == 484)
                    alerts[id] = new FieldSet();
                if (!alerts.TryGetValue(id, out FieldSet alert))
                    return null;
                byte alertEvent = Modified;
                if (code == 486)
                {
                    byte command = request.GetByte(f.FieldAlertCommand);
                    if (command == Delete)
                    {
                        alerts.Remove(id);
                        alertEvent = Deleted;
                    }
                    else
                    {
                        alert.SetByte(f.FieldAlertStatus, command == Start ? Active : NotActive);
                        alertEvent = command == Start ? Restarted : Modified;
                    }
                }
                else
                {
                    foreach (int field in AlertFields)
                        if (request.HasField(field))
                            alert.SetValue(field, request.GetValue(field));
                    if (code == 484)
                    {
                        alert.SetByte(f.FieldAlertStatus, Active);
                        alertEvent = Created;
                    }
                }
                return Message(id, alert, alertEvent);
            }
        }

        /// <summary>The user's alerts as they stand, for a logon.</summary>
        public List<FieldSet> Snapshot()
        {
            lock (alerts)
            {
                List<FieldSet> result = new List<FieldSet>();
                foreach (KeyValuePair<long, FieldSet> alert in alerts)
                    result.Add(Message(alert.Key, alert.Value, null));
                return result;
            }
        }

        private FieldSet Message(long id, FieldSet alert, byte? alertEvent)
        {
            FieldSet m = TradingAccount.Message(483, -1);
            m.SetLong(f.FieldAlertId, id);
            if (alertEvent.HasValue)
                m.SetByte(f.FieldAlertEvent, alertEvent.Value);
            m.SetByte(f.FieldAlertStatus, alert.GetByte(f.FieldAlertStatus));
            foreach (int field in AlertFields)
                if (alert.HasField(field))
                    m.SetValue(field, alert.GetValue(field));
            return m;
        }
    }
}
