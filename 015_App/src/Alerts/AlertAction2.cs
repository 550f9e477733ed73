/*
 * Maps integer action codes to localized display names and to concrete alert action objects, and
 * gives each action shared helpers for logging alert events and for running itself without an
 * argument. GetActionName and CreateAction accept the same codes: 1, 2 and 4 through 8. Code 3, or
 * any other value, gives an empty name from the first and an exception from the second. Actions
 * reach the event log through SendNotification, which needs ParentAlert set, as
 * ConditionalAlert.AddAction does.
 */
using System;
using com.TalnoNor.Trading.util;
using QuickTables;
using OrderEntry;
using HotKeys;
using System.Windows.Forms;
using Calendar;
using Localization;

#nullable disable

namespace Alerts
{
    public abstract partial class AlertAction2 : ActionBase
    {
        /// <summary>
        /// Code 5 returns the fixed text "Hiding" instead of a localized key, so its label is the
        /// same in every UI language; unknown codes give an empty string, not an error.
        /// </summary>
        public static string GetActionName(int code)
        {
            switch (code)
            {
                case 1:
                    return Localizer.Localize("screen.tableAlerts.action.message");
                case 2:
                    return Localizer.Localize("screen.tableAlerts.action.sound");
                case 4:
                    return Localizer.Localize("screen.tableAlerts.action.coloring");
                case 5:
                    return "Hiding";
                case 6:
                    return Localizer.Localize("screen.tableAlerts.action.placeOrder");
                case 7:
                    return Localizer.Localize("screen.tableAlerts.action.cancelOrder");
                case 8:
                    return Localizer.Localize("screen.tableAlerts.action.closePosition");
                default:
                    return string.Empty;
            }
        }

        public override string ToString()
        {
            return this.displayName;
        }

        /// <summary>
        /// Each code builds an action bound to the given alert. ConditionalAlert and FilterAlert
        /// both route CreateActionInstance here, so an unsupported code surfaces there as an
        /// exception.
        /// </summary>
        public static AlertAction2 CreateAction(
            int code,
            Alert alert)
        {
            switch (code)
            {
                case 1:
                    return new MessageAlertAction(alert);
                case 2:
                    return new PlaySoundAction(alert);
                case 4:
                    return new ColorizeRowAction(alert);
                case 5:
                    return new HideRowAction(alert);
                case 6:
                    return new PlaceOrderAction(alert);
                case 7:
                    return new CancewelroToction(alert);
                case 8:
                    return new ClosePositionAction(alert);
                default:
                    throw new Exception("CreateActionByCode(): Illegal code");
            }
        }

        protected void SendNotification(string text)
        {
            // If the user, cache or event log is missing, or ParentAlert is null, the notification
            // is dropped silently instead of throwing.
            if (AppContext2.AppContext.CurrentUser() == null || AppContext2.AppContext.CurrentUser().Cache == null || AppContext2.AppContext.CurrentUser().Cache.GetEventLog() == null || this.ParentAlert == null)
                return;
            AppContext2.AppContext.CurrentUser().Cache.GetEventLog().AddEvent(new EventRecord(Utils.GetCurrentTime(), "Alert: " + this.ParentAlert.Name, text, EventType.Alert));
        }

        public AlertAction2(Alert alert) : base(alert)
        {
            // ToString returns this value, so an action shows as an empty string unless
            // displayName is set later.
            this.displayName = "";
        }

        public string GetDetails()
        {
            return "";
        }

        public void RunAction()
        {
            // Passes a null argument to Run, the same method that ConditionalAlert.Check queues as
            // a delegate.
            this.Run(null);
        }
    }
}
