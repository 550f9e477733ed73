/*
 * Models one alert on an instrument: a fixed AlertID, an InstrumentDescription that resolves the
 * live IInstrument through the trade manager, an InstrumentAlertSettings object with type,
 * condition, importance, notifications and after-execute action, plus the threshold Value,
 * message, expiration, action, state and an optional basket order. UpdateByMessage overwrites an
 * existing alert from an incoming AlertMessage, and Clone builds a copy whose settings pass
 * through the settings' Properties and callBack pair. The static helpers turn alert enums into
 * localized labels, read the current market value for an alert type, and pick a type or condition
 * from a history type or a pair of prices.
 */
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.util;
using System;
using com.TalnoNor.Trading.cache;
using AlertSettings;
using App.Alerts;
using Charting;
using OrderTypes;
using TradeHistory;

namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class InstrumentAlert : ICloneable
	{
		public const int MIN_MESSAGE_LENGTH = 1;
		public const int MAX_MESSAGE_LENGTH = 100;

		/// <summary>
		/// Readonly, so only the public constructor assigns it; Clone passes it on, so a clone
		/// carries the same id.
		/// </summary>
		public readonly long AlertID;

        public IInstrument Instrument;
        private InstrumentDescription _instrumentDescription;

        public InstrumentDescription InstrumentDescription
		{
			get
			{
				return _instrumentDescription;
			}
			// Each non-null description triggers a lookup by TradableId and RouteId, and
			// Instrument becomes whatever that lookup returns; assigning null leaves Instrument as
			// it was.
			set
			{
				_instrumentDescription = value;
				if (_instrumentDescription != null)
					Instrument = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(_instrumentDescription.TradableId, _instrumentDescription.RouteId);
			}
		}

        /// <summary>
        /// The private constructor creates this, so it starts with type Last, condition More,
        /// Medium importance, Remove after execution and Popup plus Sound notifications;
        /// DefaultMessage and FormattedValue read it without a null check.
        /// </summary>
        public InstrumentAlertSettings Settings { get; set; }

        public double Value { get; set; }

        private string _messageText;

        public string DefaultMessage
        {
            get
            {
                // The name falls back from the instrument's display name to the description's name
                // to an empty string, then the type label, condition label and formatted value
                // follow, each after one space, so with no instrument and no description the text
                // starts with a space.
                return (Instrument?.DisplayName ?? InstrumentDescription?.InstrumentName ?? string.Empty) + " " + GetTypeStr(this.Settings.AlertTypeValue) + " " + GetConditionStr(this.Settings.AlertConditionValue) + " " + this.FormattedValue;
            }
        }

        public string MessageText
        {
            get
            {
                // Null or empty stored text means the message follows DefaultMessage, so it
                // changes with the type, condition, value or instrument.
                return string.IsNullOrEmpty(_messageText) ? DefaultMessage : _messageText;
            }
            set
            {
                // Text equal to the current default is stored as null so it keeps tracking the
                // default later; null is stored as null, and any other text, including an empty
                // string, is stored as given, where an empty string still reads back as the
                // default.
                if (value == null || !DefaultMessage.Equals(value))
                    _messageText = value;
                else
                    _messageText = null;
            }
        }

		public string FormattedValue
		{
			get
			{
				string ret = null;
                // Price types go through the instrument's price formatting, ChangePR uses two
                // decimals with group separators (3.14159 gives "3.14"), and Volume uses the
                // level-one volume formatter; any other type leaves ret null.
                switch (this.Settings.AlertTypeValue)
				{
					case AlertType.Ask:
					case AlertType.Bid:
					case AlertType.Last:
						ret = Instrument?.formatPrice(Value, true);
						break;
					case AlertType.ChangePR:
						ret = Value.ToString("N2");
						break;
					case AlertType.Volume:
						if (Instrument != null)
						{
						    // Implied mode is off when the application or its session is missing;
						    // when on, the value is divided by the lot size first, so 500 with a
						    // lot size of 100 is formatted as 5.
						    bool impliedMode = TradeApplication.Instance?.Session?.IsEnabled ?? false;
                            ret = Instrument.Level1.getFormatVolume(impliedMode ? Value / Instrument.LotSize : Value, impliedMode, ProductType.General);
                        }
                        else
                        {
                            ret = null;
                        }
						break;
				}

				// Without an instrument, or when a formatter gives null or empty text, the raw
				// value's default string is used, so a Last alert at 12.5 with no instrument shows
				// "12.5" in the current culture.
				return string.IsNullOrEmpty(ret) ? Value.ToString() : ret;
			}
		}

        public DateTime Expiration { get; set; }

        public AlertAction Action { get; set; }

        public AlertState State { get; set; }

		public BasketOrder BasketOrder { get; set; }

		/// <summary>
		/// The account the alert belongs to (its id); the alert requests carry it.
		/// </summary>
		public string AccountId { get; set; }

		/// <summary>
		/// A new alert has the default settings and only notifies (placing an order is chosen
		/// explicitly).
		/// </summary>
		private InstrumentAlert()
		{
			Settings = new InstrumentAlertSettings();
			Action = AlertAction.Notify;
			State = AlertState.Active;
		}

		/// <summary>
		/// Chaining to the private constructor first puts the default settings, action and state in
		/// place before the id and description are set, and setting the description resolves
		/// Instrument.
		/// </summary>
		public InstrumentAlert(long alertID, InstrumentDescription instrumentDescription) : this()
		{
			AlertID = alertID;
			InstrumentDescription = instrumentDescription;
		}

		public void UpdateByMessage(AlertMessage alertMessage)
		{
		    // The existing Settings object is updated in place, so anything holding a reference to
		    // it sees the new values.
		    Settings.AlertTypeValue = alertMessage.Type;
		    Settings.AlertConditionValue = alertMessage.Condition;
		    Settings.Importance = alertMessage.Importance;
		    Settings.AfterExecuteAction = alertMessage.AfterExecuteAction;
		    Settings.Notifications = alertMessage.Notification;

            Action = alertMessage.Action;
		    Value = alertMessage.Value;
		    // Assigned after type, condition and Value so the setter's comparison with
		    // DefaultMessage uses the new values.
		    MessageText = alertMessage.MessageText;
		    Expiration = alertMessage.Expiration;
		    State = alertMessage.State;
            // The numeric instrument id is turned into a string for the lookup; if nothing is
            // found the description becomes null, and the setter then leaves Instrument unchanged.
            InstrumentDescription = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(alertMessage.InstrumentId.ToString(), alertMessage.RouteId)?.InstrumentDescription;
			BasketOrder = alertMessage.BasketOrder;
			if (alertMessage.BasketOrder != null)
			{
				// The basket's instrument is looked up only when both a tradable id and a route id
				// arrive, and its account is replaced only by a non-empty note; otherwise the
				// basket keeps what the message carried.
				if (!string.IsNullOrEmpty(alertMessage.BasketTradableId) && alertMessage.BasketRouteId.HasValue)
					BasketOrder.Instrument = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(alertMessage.BasketTradableId, alertMessage.BasketRouteId.Value);

				if (!string.IsNullOrEmpty(alertMessage.BasketNote))
					BasketOrder.Account = alertMessage.BasketNote;
			}
		}

		public object Clone()
		{
			// The public constructor reruns the instrument lookup for the clone, and MessageText
			// is copied through its getter, so default text is stored as null again by the setter;
			// BasketOrder is passed as the same reference.
			var clone = new InstrumentAlert(AlertID, InstrumentDescription)
			{
				AccountId = AccountId,
				Action = Action,
				Value = Value,
				State = State,
				MessageText = MessageText,
				BasketOrder = BasketOrder,
				Expiration = Expiration,
				IsAllowOTHTrading = IsAllowOTHTrading
			};
		    // Settings are copied by feeding this alert's property list into the clone's own fresh
		    // settings. Only notifications passing IsVisibleNotification appear in that list, so
		    // only those flags reach the clone, and if none of them are set the clone keeps its
		    // default Popup and Sound.
		    clone.Settings.callBack(Settings.Properties);
            return clone;
		}

		public bool IsAllowedForChart()
		{
            // True only when State has underlying value 0 and the type is Ask, Bid or Last;
            // ChangePR and Volume alerts never qualify.
            return (State == 0 && (Settings.AlertTypeValue == AlertType.Ask || Settings.AlertTypeValue == AlertType.Bid || Settings.AlertTypeValue == AlertType.Last));
		}

        /// <summary>
        /// Returns NaN for a null instrument, an unhandled type or a missing change percent, so
        /// callers must check with double.IsNaN; a missing day volume becomes 0, and prices are
        /// read for the session's selected account.
        /// </summary>
        public static double GetValueByType(IInstrument instrument, AlertType type)
        {
            if (instrument != null)
            {
                switch (type)
                {
                    case AlertType.Ask:
                        return instrument.Level1.getAsk(TradeApplication.Instance.Session.SelectedAccount);
                    case AlertType.Bid:
                        return instrument.Level1.getBid(TradeApplication.Instance.Session.SelectedAccount);
                    case AlertType.Last:
                        return instrument.Level1.getLastPrice(TradeApplication.Instance.Session.SelectedAccount);
                    case AlertType.Volume:
                        return Utils.ValueOrDefault(instrument.InstrumentDayInfo.CurrentVolume, 0);
                    case AlertType.ChangePR:
                        var val = instrument.Level1.getChangePercent(TradeApplication.Instance.Session.SelectedAccount);
                        return val.HasValue ? val.Value : double.NaN;
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// Each label helper returns null for a value it does not handle, and the alert-type list
        /// in InstrumentAlertSettings.Properties keeps only labels that differ from "#hidden#".
        /// </summary>
        public static string GetTypeStr(AlertType type)
        {
            switch (type)
            {
                case AlertType.Ask:
                    return Localization2.Translate("panel.watchlist.Ask");
                case AlertType.Bid:
                    return Localization2.Translate("panel.watchlist.Bid");
                case AlertType.ChangePR:
                    return Localization2.Translate("panel.watchlist.ChangePr");
                case AlertType.Last:
                    return Localization2.Translate("panel.watchlist.Last");
                case AlertType.Volume:
                    return Localization2.Translate("panel.watchlist.Volume");
            }
            return null;
        }

        public static string GetConditionStr(AlertCondition condition)
        {
            switch (condition)
            {
                case AlertCondition.LessOrEqual:
                    return Localization2.Translate("screen.Alerts.Condition.LessOrEqual");
                case AlertCondition.Less:
                    return Localization2.Translate("screen.Alerts.Condition.Less");
                case AlertCondition.More:
                    return Localization2.Translate("screen.Alerts.Condition.More");
                case AlertCondition.MoreOrEqual:
                    return Localization2.Translate("screen.Alerts.Condition.MoreOrEqual");
            }
            return null;
        }

        public static string GetImportanceStr(AlertImportance importance)
        {
            switch (importance)
            {
                case AlertImportance.High:
                    return Localization2.Translate("screen.Alerts.Importance.High");
                case AlertImportance.Medium:
                    return Localization2.Translate("screen.Alerts.Importance.Medium");
                case AlertImportance.Low:
                    return Localization2.Translate("screen.Alerts.Importance.Low");
            }
            return null;
        }

        public static string GetAfterExecutionStr(AlertAfterExecuteAction afterExecute)
        {
            switch (afterExecute)
            {
                case AlertAfterExecuteAction.Stop:
                    return Localization2.Translate("screen.Alerts.AfterExecute.Stop");
                case AlertAfterExecuteAction.Remove:
                    return Localization2.Translate("screen.Alerts.AfterExecute.Remove");
            }
            return null;
        }
        
        public static string GetAlertActionStr(AlertAction action)
        {
            switch (action)
            {
                case AlertAction.PlaceOrderAndNotify:
                    // When the rule denies placing orders, the "#hidden#" marker comes back
                    // instead of a label, so lists can drop this choice.
                    return global::com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_ALERTS_PLACE_ORDER", null) ? Localization2.Translate("screen.Alerts.Action.PlaceOrderAndNotify") : "#hidden#";
                case AlertAction.Notify:
                    return Localization2.Translate("screen.Alerts.Action.Notify");
            }
            return null;
        }

        public static string GetAlertNotificationStr(AlertNotification notification)
        {
            switch (notification)
            {
                case AlertNotification.Popup:
                    return Localization2.Translate("screen.Alerts.Action.Popup");
                case AlertNotification.Sound:
                    return Localization2.Translate("screen.Alerts.Action.Sound");
                case AlertNotification.Email:
                    return Localization2.Translate("screen.Alerts.Action.Email");
                case AlertNotification.Push:
                    return Localization2.Translate("screen.Alerts.Action.Push");
            }
            return null;
        }

	    /// <summary>
	    /// Sort key for the notification list in AlertSettingsBase.Properties: None, Email, Push,
	    /// Popup, then Sound; any other value gets -1 and sorts first.
	    /// </summary>
	    public static int GetNotificationIndex(AlertNotification notification)
	    {
	        switch (notification)
	        {
                case AlertNotification.None:
                    return 0;
                case AlertNotification.Email:
                    return 1;
                case AlertNotification.Push:
                    return 2;
                case AlertNotification.Popup:
                    return 3;   
                case AlertNotification.Sound:
                    return 4;
	        }
	        return -1;
	    }

	    public static bool IsVisibleNotification(AlertNotification notification)
	    {
            // None is never shown, Email and Push depend on their rules, and every other value,
            // including Popup and Sound, is shown.
            switch (notification)
	        {
                case AlertNotification.None:
                    return false;
                case AlertNotification.Email:
                    return global::com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_ALERTS_EMAIL", null);
                case AlertNotification.Push:
                    return global::com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_ALERTS_PUSH", null);
	        }

	        return true;
	    }

	    public static double GetPriceByHistoryType(int historyType, IInstrument instrument, Trading.cache.Account account)
	    {
	        // NaN comes back when either the instrument or the account is missing.
	        if (instrument == null || account == null)
	            return double.NaN;
            // Uses the same mapping as GetAlertTypeByHistoryType (1 to bid, 1000 to ask, anything
            // else to last), so a price and the alert type chosen for it agree.
            switch (historyType)
            {
                case 1:
                    return instrument.Level1.getBid(account);
                case 1000:
                    return instrument.Level1.getAsk(account);
                default:
                    return instrument.Level1.getLastPrice(account);
            }
	    }

        public static AlertType GetAlertTypeByHistoryType(int historyType)
        {
            switch (historyType)
            {
                case 1:
                    return AlertType.Bid;
                case 1000:
                    return AlertType.Ask;
                default:
                    return AlertType.Last;
            }
        }

        /// <summary>
        /// Alert 12 over current 10 gives More, alert 8 gives Less; equal prices, or a NaN in
        /// either, make both comparisons false and return null.
        /// </summary>
        public static AlertCondition? GetConditionByCurrentPriceAndAlertPrice(double currentPrice, double alertPrice)
	    {
	        if (alertPrice > currentPrice)
	        {
	            return AlertCondition.More;
	        }
            if (alertPrice < currentPrice)
            {
                return AlertCondition.Less;
            }
	        return null;
	    }
	}
}
