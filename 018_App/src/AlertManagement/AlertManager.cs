/*
 * Keeps the client's view of instrument alerts in a dictionary keyed by alert id and turns server
 * alert messages into changes of that view. Incoming messages go through HandleAlert onto an event
 * queue whose Process event calls ProcessMessage. That method dispatches to the create, modify,
 * restart, remove, execute or expire handler, which updates the dictionary and the total and
 * active counters, raises the matching event and writes a log line. The Send methods never touch
 * the dictionary: they build request messages and pass them to the session's data cache.
 * LoadAlertsAsync turns a legacy alerts file into create requests and then deletes the file.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using cr;
using bq;
using LorbeVik.Cache.Instruments;
using ae;
using ap;
using fm;
using gi;
using Trading.Orders;
using AlertSettings;
using Utilities;
using OrderTypes;
using AlertMessage = App.Alerts.AlertMessage;
using CreateAlertRequest = Connections.AlertRaisedMessage;
using ModifyAlertRequest = Connections.AlertChangedMessage;
using AlertCommandRequest = Connections.AlertCancelCommand;

namespace AlertManagement
{
    public partial class AlertManager : IDisposable
    {
        /// <summary>
        /// Subscription uses a lock-free loop. It builds a new list from the delegate read, stores
        /// it with Interlocked.CompareExchange only if the field still holds that value, and
        /// retries with the newer value otherwise, so two threads subscribing at once both end up
        /// in the list. The other three events follow the same pattern.
        /// </summary>
        public event Action<InstrumentAlert> AlertCreated
        {
            add
            {
                Action<InstrumentAlert> current = alertCreated;
                Action<InstrumentAlert> original;
                do
                {
                    original = current;
                    Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref alertCreated, combined, original);
                } while (current != original);
            }
			// Removing a handler that is not subscribed yields the same list, so the exchange
			// succeeds on the first pass and nothing changes.
			remove
			{
				Action<InstrumentAlert> current = alertCreated;
				Action<InstrumentAlert> original;
			do
			{
				original = current;
				Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Remove(original, value);
				current = System.Threading.Interlocked.CompareExchange(ref alertCreated, combined, original);
			} while (current != original);
			}
        }

        /// <summary>
        /// Invoked directly from CreateAlert, on the thread that runs ProcessMessage.
        /// </summary>
        private Action<InstrumentAlert> alertCreated;
        public event Action<InstrumentAlert> AlertDeleted
        {
            add
            {
                Action<InstrumentAlert> current = alertDeleted;
                Action<InstrumentAlert> original;
                do
                {
                    original = current;
                    Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref alertDeleted, combined, original);
                } while (current != original);
            }
            remove
            {
                Action<InstrumentAlert> current = alertDeleted;
                Action<InstrumentAlert> original;
                do
                {
                    original = current;
                    Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref alertDeleted, combined, original);
                } while (current != original);
            }
        }

        private Action<InstrumentAlert> alertDeleted;
        public event Action<InstrumentAlert> AlertExecuted
        {
            add
            {
                Action<InstrumentAlert> current = alertExecuted;
                Action<InstrumentAlert> original;
                do
                {
                    original = current;
                    Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref alertExecuted, combined, original);
                } while (current != original);
            }
            remove
            {
                Action<InstrumentAlert> current = alertExecuted;
                Action<InstrumentAlert> original;
                do
                {
                    original = current;
                    Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref alertExecuted, combined, original);
                } while (current != original);
            }
        }

        private Action<InstrumentAlert> alertExecuted;
        public event Action<InstrumentAlert> AlertModified
        {
            add
            {
                Action<InstrumentAlert> current = alertModified;
                Action<InstrumentAlert> original;
                do
                {
                    original = current;
                    Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref alertModified, combined, original);
                } while (current != original);
            }
            remove
            {
                Action<InstrumentAlert> current = alertModified;
                Action<InstrumentAlert> original;
                do
                {
                    original = current;
                    Action<InstrumentAlert> combined = (Action<InstrumentAlert>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref alertModified, combined, original);
                } while (current != original);
            }
        }

        private Action<InstrumentAlert> alertModified;
        private static AlertManager instance;

        /// <summary>
        /// Snapshot taken at the time of the call: alerts added or removed later do not change the
        /// returned list, though its elements are the live alert objects.
        /// </summary>
        public List<InstrumentAlert> Alerts
        {
            get
            {
                return new List<InstrumentAlert>(alerts.Values);
            }
        }

        /// <summary>
        /// Kept as a separate counter rather than read from the dictionary; CreateAlert and
        /// RemoveAlert adjust it with Interlocked, and Clear sets it to zero.
        /// </summary>
        public int AlertCount
        {
            get
            {
                return this.alertCount;
            }
        }

        /// <summary>
        /// Raised when an active alert is created, on a NotActive to Active modify and on restart.
        /// Lowered on an Active to NotActive modify and when an active alert is removed.
        /// </summary>
        public int ActiveAlertCount
        {
            get
            {
                return this.activeAlertCount;
            }
        }



        /// <summary>
        /// Created on first access and reused afterwards; the constructor is private, so every
        /// caller shares this one manager.
        /// </summary>
        public static AlertManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AlertManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// True only when Localizer does not report the alerts screen as hidden and the
        /// FUNCTION_ALERTS rule is allowed; both are checked on every read.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return !Localization.Localizer.IsHidden("screen.Alerts") && global::com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_ALERTS", null);
            }
        }

        int alertCount;

        int activeAlertCount;

        /// <summary>
        /// Local set of alerts, added to only by CreateAlert and emptied by Clear; being
        /// concurrent, it lets Alerts take snapshots while messages are applied.
        /// </summary>
        private readonly ConcurrentDictionary<long, InstrumentAlert> alerts = new ConcurrentDictionary<long, InstrumentAlert>();

        private EventQueue<AlertMessage> processor;
        /// <summary>
        /// One settings object created with the manager; CreateDefaultAlert copies its properties
        /// into each new alert.
        /// </summary>
        public readonly InstrumentAlertSettings DefaultSettings = InstrumentAlertSettings.Default;

        /// <summary>
        /// ProcessMessage is subscribed here, before any caller can reach the manager, so every
        /// message passed to HandleAlert is handled by it.
        /// </summary>
        private AlertManager()
        {
            this.processor = new EventQueue<AlertMessage>("AlertMessageBufferedProcessor", true);
            this.processor.Process += this.ProcessMessage;
        }

        /// <summary>
        /// Starts the legacy file conversion without awaiting it; failures are caught and logged
        /// inside LoadAlertsAsync.
        /// </summary>
        public void Load()
        {
            this.LoadAlertsAsync();
        }

        /// <summary>
        /// Drops all alerts and zeroes both counters without raising AlertDeleted, so subscribers
        /// are not told about the alerts removed here; the queue's buffer is cleared as well.
        /// </summary>
        public void Clear()
        {
            ConcurrentDictionary<long, InstrumentAlert> concurrentDictionary = this.alerts;
            if (concurrentDictionary != null)
            {
                concurrentDictionary.Clear();
            }
            this.activeAlertCount = 0;
            this.alertCount = 0;
            this.processor.ClearBuffer();
        }

        /// <summary>
        /// Adds an alert for a Created message, or for an unknown id when the message carries no
        /// event. logEvent only controls the success log line; failures are always logged as
        /// errors.
        /// </summary>
        private void CreateAlert(AlertMessage alertMessage, bool logEvent)
        {
            string text;
            bool flag = false;
            // The instrument is looked up in the session's instrument cache by instrument and
            // route id; when nothing is found, no alert is stored and an error is logged.
            InstrumentDescription instrumentDescriptionByID = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByIds(alertMessage.InstrumentId, alertMessage.RouteId)?.InstrumentDescription;
            if (instrumentDescriptionByID != null)
            {
                InstrumentAlert instrumentAlert = new InstrumentAlert(alertMessage.AlertId, instrumentDescriptionByID);
                instrumentAlert.UpdateByMessage(alertMessage);

                // TryAdd fails when the id is already present: the existing alert is kept as it
                // is, no event is raised and the counters do not change.
                if (this.alerts.TryAdd(alertMessage.AlertId, instrumentAlert))
                {
                    // AlertCreated runs before the counters are incremented, so handlers reading
                    // AlertCount or ActiveAlertCount still see the old values.
                    if (alertCreated != null) alertCreated(instrumentAlert);
                    Interlocked.Increment(ref alertCount);
                    if (instrumentAlert.State == AlertState.Active)
                        Interlocked.Increment(ref activeAlertCount);
                    text = string.Format(Charting.Localization2.Translate("screen.Alerts.Log.Create"), instrumentAlert.AlertID, instrumentAlert.DefaultMessage);
                }
                else
                {
                    flag = true;
                    text = string.Format("AlertsManager::CreateAlert - Can't add Alert with ID {0}", alertMessage.AlertId);
                }
            }
            else
            {
                flag = true;
                text = string.Format("AlertsManager::CreateAlert - Can't find instrument for Alert with ID {0}", alertMessage.AlertId);
            }
            if (logEvent || flag)
            {
                AlertManager.LogMessage(text, flag);
            }
        }
        /// <summary>
        /// Applies a message to a known alert. The alert's state is compared with the message's
        /// state before the update: Active to NotActive lowers the active count and prepares the
        /// stop log line, and NotActive to Active raises it. Any other pair leaves the count alone.
        /// An unknown id is only logged as an error.
        /// </summary>
        private void ModifyAlert(AlertMessage alertMessage, bool logEvent)
        {
            string message;
            string text = null;
            bool flag = false;
            InstrumentAlert instrumentAlert;
            if (this.alerts.TryGetValue(alertMessage.AlertId, out instrumentAlert))
            {
                bool flag2 = instrumentAlert.State == AlertState.Active && alertMessage.State == AlertState.NotActive;
                bool flag3 = instrumentAlert.State == AlertState.NotActive && alertMessage.State == AlertState.Active;
                if (flag2)
                {
                    text = string.Format(Charting.Localization2.Translate("screen.Alerts.Log.Stop"), instrumentAlert.AlertID, instrumentAlert.DefaultMessage);
                    Interlocked.Decrement(ref activeAlertCount);
                }
                else if (flag3)
                    Interlocked.Increment(ref activeAlertCount);

                instrumentAlert.UpdateByMessage(alertMessage);
                if (alertModified != null) alertModified(instrumentAlert);
                message = string.Format(Charting.Localization2.Translate("screen.Alerts.Log.Modify"), instrumentAlert.AlertID, instrumentAlert.DefaultMessage);
            }
            else
            {
                flag = true;
                message = string.Format("AlertsManager::ModifyAlert - Can't modify Alert with ID {0}", alertMessage.AlertId);
            }
            // Writes the modify line and, for Active to NotActive, the stop line; LogMessage skips
            // the null text of the other cases.
            if (logEvent || flag)
            {
                AlertManager.LogMessage(message, flag);
                AlertManager.LogMessage(text, flag);
            }
        }

        /// <summary>
        /// Counts the restarted alert as active, applies the message, raises AlertModified and
        /// always logs the result, whatever logEvent would have been.
        /// </summary>
        private void RestartAlert(AlertMessage alertMessage)
        {
            string message;
            bool flag = false;
            InstrumentAlert instrumentAlert;
            if (this.alerts.TryGetValue(alertMessage.AlertId, out instrumentAlert))
            {
                Interlocked.Increment(ref activeAlertCount);
                instrumentAlert.UpdateByMessage(alertMessage);
                if (alertModified != null) alertModified(instrumentAlert);
                message = string.Format(Charting.Localization2.Translate("screen.Alerts.Log.Restart"), instrumentAlert.AlertID, instrumentAlert.DefaultMessage);
            }
            else
            {
                flag = true;
                message = string.Format("AlertsManager::RestartAlert - Can't restart Alert with ID {0}", alertMessage.AlertId);
            }
            AlertManager.LogMessage(message, flag);
        }

        /// <summary>
        /// The alert's state at removal decides whether the active count is lowered. AlertDeleted
        /// is raised after both counters are adjusted, the reverse of the order in CreateAlert.
        /// </summary>
        private void RemoveAlert(long alertId)
        {
            string message;
            bool flag = false;
            InstrumentAlert instrumentAlert;
            if (this.alerts.TryRemove(alertId, out instrumentAlert))
            {
                Interlocked.Decrement(ref alertCount);
                if (instrumentAlert.State == AlertState.Active)
                    Interlocked.Decrement(ref activeAlertCount);
                if (alertDeleted != null) alertDeleted(instrumentAlert);
                message = string.Format(Charting.Localization2.Translate("screen.Alerts.Log.Delete"), instrumentAlert.AlertID, instrumentAlert.DefaultMessage);
            }
            else
            {
                flag = true;
                message = string.Format("AlertsManager::RemoveAlert - Can't delete Alert with ID {0}", alertId);
            }
            AlertManager.LogMessage(message, flag);
        }

        /// <summary>
        /// Only raises AlertExecuted and logs; the stored alert, its state and the counters are
        /// left as they are.
        /// </summary>
        private void ExecuteAlert(long alertId)
        {
            string message;
            bool flag = false;
            InstrumentAlert instrumentAlert;
            if (this.alerts.TryGetValue(alertId, out instrumentAlert))
            {
                if (alertExecuted != null) alertExecuted(instrumentAlert);
                message = string.Format(Charting.Localization2.Translate("screen.Alerts.Log.Execute"), instrumentAlert.AlertID, instrumentAlert.DefaultMessage);
            }
            else
            {
                flag = true;
                message = string.Format("AlertsManager::ExecuteAlert - Can't execute Alert with ID {0}", alertId);
            }
            AlertManager.LogMessage(message, flag);
        }

        /// <summary>
        /// Only writes a log line: the alert stays stored, no event is raised and the counters are
        /// not touched.
        /// </summary>
        private void ExpireAlert(long alertId)
        {
            string message;
            bool flag = false;
            InstrumentAlert instrumentAlert;
            if (this.alerts.TryGetValue(alertId, out instrumentAlert))
            {
                message = string.Format(Charting.Localization2.Translate("screen.Alerts.Log.Expire"), instrumentAlert.AlertID, instrumentAlert.DefaultMessage);
            }
            else
            {
                flag = true;
                message = string.Format("AlertsManager::ExpireAlert - Can't expire Alert with ID {0}", alertId);
            }
            AlertManager.LogMessage(message, flag);
        }

        /// <summary>
        /// Converts alerts saved in the legacy file format into create requests, on a thread-pool
        /// task. Converted alerts are not added to the local dictionary here; they appear locally
        /// only through messages passed to HandleAlert. The finally block deletes the file on every
        /// path, including empty content, a null result and a parse error, so a file that was read
        /// is not converted again on the next Load.
        /// </summary>
        public Task LoadAlertsAsync()
        {
            return Task.Run(delegate()
            {
                try
                {
                    if (!File.Exists(Charting.AppConfig.AlertsFilePath))
                    {
                        return;
                    }
                    string input = File.ReadAllText(Charting.AppConfig.AlertsFilePath);
                    if (string.IsNullOrEmpty(input))
                    {
                        return;
                    }
                    // AllowNonPublicDefaultConstructor lets Json.NET create the old alert type
                    // through a non-public parameterless constructor.
                    List<InstrumentAlertOld> list = JsonConvert.DeserializeObject<List<InstrumentAlertOld>>(input, new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
                    });
                    if (list == null)
                    {
                        return;
                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        InstrumentAlertOld instrumentAlertOld = list[i];
                        if (instrumentAlertOld != null)
                        {
                            string text = (instrumentAlertOld.MessageText == null) ? null : instrumentAlertOld.MessageText.Trim();
                            // Skips entries with no instrument, a condition the server does not
                            // take (past LessOrEqual),
                            // message text outside 1 to 100 characters after trimming, or the
                            // ChangePR and Volume types. For example, "  Buy  " passes as "Buy",
                            // while whitespace-only text is dropped.
                            if (!(instrumentAlertOld.InstrumentDescription == null) && instrumentAlertOld.Condition <= AlertCondition.LessOrEqual && !string.IsNullOrEmpty(text) && text.Length >= 1 && text.Length <= 100 && instrumentAlertOld.Type != AlertType.ChangePR && instrumentAlertOld.Type != AlertType.Volume)
                            {
                                // Used when the old action matches none of the cases below: notify
                                // only, with the settings' default notifications.
                                AlertAction action = AlertAction.Notify;
                                InstrumentAlertSettings settings = new InstrumentAlertSettings
                                {
                                    AlertTypeValue = instrumentAlertOld.Type,
                                    AfterExecuteAction = instrumentAlertOld.AfterExecuteAction,
                                    AlertConditionValue = instrumentAlertOld.Condition
                                };

                                // VeryHigh is folded into High; old values with no case leave the
                                // settings' default importance.
                                switch (instrumentAlertOld.Importance)
                                {
                                    case AlertImportanceOld.High:
                                        settings.Importance = AlertImportance.High;
                                        break;

                                    case AlertImportanceOld.Medium:
                                        settings.Importance = AlertImportance.Medium;
                                        break;

                                    case AlertImportanceOld.VeryHigh:
                                        settings.Importance = AlertImportance.High;
                                        break;

                                }

                                // PlaceOrderAndPopupSound is the only old action that changes the
                                // alert's action as well as its notifications, turning it into
                                // PlaceOrderAndNotify with both popup and sound.
                                switch (instrumentAlertOld.Action)
                                {
                                    case AlertActionOld.Popup:
                                        settings.Notifications = AlertNotification.Popup;
                                        break;

                                    case AlertActionOld.Sound:
                                        settings.Notifications = AlertNotification.Sound;
                                        break;

                                    case AlertActionOld.PopupSound:
                                        settings.Notifications = (AlertNotification.Popup | AlertNotification.Sound);
                                        break;

                                    case AlertActionOld.PlaceOrderAndPopupSound:
                                        action = AlertAction.PlaceOrderAndNotify;
                                        settings.Notifications = (AlertNotification.Popup | AlertNotification.Sound);
                                        break;

                                }
                                // Built with id -1, the value every new alert in this class starts
                                // with before it is sent.
                                InstrumentAlert instrumentAlert = new InstrumentAlert(-1L, instrumentAlertOld.InstrumentDescription);
                                // callBack loads the converted settings' property list into the
                                // alert's own settings before the remaining fields are set on the
                                // alert.
                                instrumentAlert.Settings.callBack(settings.Properties);
                                instrumentAlert.Action = action;
                                instrumentAlert.Value = instrumentAlertOld.Value;
                                instrumentAlert.MessageText = text;
                                instrumentAlert.State = instrumentAlertOld.State;
                                // Each valid entry is sent as its own request. An exception on one
                                // entry ends the loop, so later entries are not sent, and the file
                                // is still deleted.
                                this.SendCreateRequest(instrumentAlert);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.LogException(e);
                }
                finally
                {
                    File.Delete(Charting.AppConfig.AlertsFilePath);
                }
            });
        }

        /// <summary>
        /// Sends the alert as a create request under its AccountId; the local dictionary changes
        /// only through messages passed to HandleAlert.
        /// </summary>
        public void SendCreateRequest(InstrumentAlert instrumentAlert)
        {
            CreateAlertRequest request = new CreateAlertRequest(instrumentAlert.AccountId, new AlertMessage(instrumentAlert));
            global::Charting.UserSession.Current.DCache.SendToVendor(request);
        }

        /// <summary>
        /// The explicit type and condition are set after callBack, so they take precedence over
        /// whatever the settings' properties hold. account must not be null, because its AccountId
        /// is read.
        /// </summary>
        public void SendCreateRequest(InstrumentDescription instrumentDescription, Account account, AlertSettingsBase settings, double value, AlertType type, AlertCondition condition)
        {
            InstrumentAlert instrumentAlert = new InstrumentAlert(-1L, instrumentDescription);
            instrumentAlert.Settings.callBack(settings.Properties);
            instrumentAlert.Settings.AlertTypeValue = type;
            instrumentAlert.Settings.AlertConditionValue = condition;
            instrumentAlert.Value = value;
            instrumentAlert.AccountId = account.AccountId;
            CreateAlertRequest request = new CreateAlertRequest(instrumentAlert.AccountId, new AlertMessage(instrumentAlert));
            global::Charting.UserSession.Current.DCache.SendToVendor(request);
        }
        public void SendModifyRequest(InstrumentAlert instrumentAlert)
        {
            ModifyAlertRequest request = new ModifyAlertRequest(instrumentAlert.AccountId, new AlertMessage(instrumentAlert));
            global::Charting.UserSession.Current.DCache.SendToVendor(request);
        }

        /// <summary>
        /// The new condition and value are set on a clone of the passed alert rather than on the
        /// alert itself, and the clone's message text is set to null before the request is built.
        /// </summary>
        public bool SendModifyRequest(InstrumentAlert instrumentAlert, double value, AlertCondition condition)
        {
            InstrumentAlert instrumentAlert2 = (InstrumentAlert)instrumentAlert.Clone();
            instrumentAlert2.Settings.AlertConditionValue = condition;
            instrumentAlert2.Value = value;
            instrumentAlert2.MessageText = null;
            ModifyAlertRequest request = new ModifyAlertRequest(instrumentAlert2.AccountId, new AlertMessage(instrumentAlert2));
            global::Charting.UserSession.Current.DCache.SendToVendor(request);
            // True once the server's reply sequence to the request is complete.
            return request.IsLast;
        }
        /// <summary>
        /// Sends a command for an alert by id and account without checking whether that alert is
        /// held locally.
        /// </summary>
        public void SendCommand(long alertId, string accountId, AlertCommand command)
        {
            AlertCommandRequest request = new AlertCommandRequest(accountId, alertId, command);
            global::Charting.UserSession.Current.DCache.SendToVendor(request);
        }
        /// <summary>
        /// Falls back to the first watchlist instrument when the default description gives no
        /// instrument. With an empty watchlist, the instrument stays unset. The new alert expires at
        /// the end of the current day in server (UTC) time, as alerts keep their expiration (the editor offers no earlier day).
        /// </summary>
        public InstrumentAlert CreateDefaultAlert()
        {
            InstrumentAlert instrumentAlert = new InstrumentAlert(-1L, InstrumentDescription.DefaultInstrumentDescription);
            instrumentAlert.Settings.callBack(DefaultSettings.Properties);
            // Date drops the time of day, so adding one day and subtracting one second gives
            // 23:59:59 of the same day; for a server time of 14:30, the alert expires at 23:59:59
            // that day.
            instrumentAlert.Expiration = com.TalnoNor.Trading.util.Utils.ServerUtcTime.Date.AddDays(1).AddSeconds(-1);
            if (instrumentAlert.Instrument == null)
            {
                // The user's watchlists are the favourite lists of the session.
                List<InstrumentDescription> watchlist = TradeHistory.TradeApplication.Instance?.Session?.Favorites?.GetInstrumentDescriptions() ?? new List<InstrumentDescription>();
                if (watchlist.Count > 0)
                {
                    instrumentAlert.InstrumentDescription = watchlist[0];
                }
            }
            return instrumentAlert;
        }

        /// <summary>
        /// Only queues the message; the dictionary, counters and events change later, when the
        /// queue calls ProcessMessage. It must not be called after Dispose, which sets the queue to
        /// null.
        /// </summary>
        public void HandleAlert(AlertMessage msg)
        {
            this.processor.Push(msg);
        }

        /// <summary>
        /// Dispatches one queued message. With an event, the matching handler runs, and creates and
        /// modifies are logged. Without an event, the message is treated as the current state for
        /// its id: a known id is modified and an unknown id is created, both without a success log
        /// line. Event values not listed in the switch are ignored.
        /// </summary>
        private void ProcessMessage(AlertMessage alertMessage)
        {
            AlertEvent? messageEvent = alertMessage.Event;
            if (messageEvent != null)
            {
                switch (messageEvent.GetValueOrDefault())
                {
                    case AlertEvent.Deleted:
                        RemoveAlert(alertMessage.AlertId);
                        break;

                    case AlertEvent.Executed:
                        ExecuteAlert(alertMessage.AlertId);
                        break;

                    case AlertEvent.Expired:
                        ExpireAlert(alertMessage.AlertId);
                        break;

                    case AlertEvent.Created:
                        CreateAlert(alertMessage, true);
                        break;

                    case AlertEvent.Modifyed:
                        ModifyAlert(alertMessage, true);
                        break;

                    case AlertEvent.Restarted:
                        RestartAlert(alertMessage);
                        break;
                }
            }
            else
            {
                InstrumentAlert instrumentAlert;
                if (this.alerts.TryGetValue(alertMessage.AlertId, out instrumentAlert))
                {
                    this.ModifyAlert(alertMessage, false);
                }
                else
                {
                    this.CreateAlert(alertMessage, false);
                }
            }
        }

        /// <summary>
        /// Null or empty messages are skipped, which is how ModifyAlert's optional stop line is
        /// dropped; isException picks the Error level over Info.
        /// </summary>
        private static void LogMessage(string message, bool isException)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Utils.Log("Alerts", message, isException ? QuoteField2.Error : QuoteField2.Info);
            }
        }

        /// <summary>
        /// Unsubscribes before disposing the queue and clears the field, so a second Dispose does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.processor != null)
            {
                this.processor.Process -= this.ProcessMessage;
                this.processor.Dispose();
                this.processor = null;
            }
        }

    }
}
