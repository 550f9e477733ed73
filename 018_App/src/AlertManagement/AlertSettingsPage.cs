/*
 * Holds one alert's notification channels, importance and after-execution action, and trades them
 * with a generic property editor. Properties builds three OrderProperty rows from the current
 * field values each time it is read. callBack finds the edited rows again by the same three string
 * keys and writes the values back. The two sides meet only through those keys, so a key that is
 * missing from the list, or that carries a value of another type, leaves the matching setting as
 * it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using bq;
using com.TalnoNor.Trading.Alerts;
using BoolValue = com.TalnoNor.Trading.util.Utils.BoolValue;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;

namespace AlertManagement
{
    public class AlertSettingsPage : IInfoBarSource
    {
        private AlertImportance importance;

        private AlertAfterExecuteAction afterExecuteAction;

        private AlertNotification notification;

        public AlertImportance Importance
        {
            get
            {
                return importance;
            }
            set
            {
                importance = value;
            }
        }

        public AlertAfterExecuteAction AfterExecuteAction
        {
            get
            {
                return afterExecuteAction;
            }
            set
            {
                afterExecuteAction = value;
            }
        }

        public AlertNotification Notification
        {
            get
            {
                return notification;
            }
            set
            {
                notification = value;
            }
        }

        /// <summary>
        /// Defaults for a new page: both Popup and Sound flags set, Medium importance, and Remove
        /// after execution.
        /// </summary>
        public AlertSettingsPage()
        {
            Notification = AlertNotification.Popup | AlertNotification.Sound;
            Importance = AlertImportance.Medium;
            AfterExecuteAction = AlertAfterExecuteAction.Remove;
        }

        /// <summary>
        /// Builds a new list on every read, so edits to a returned list do not touch the fields
        /// until the list comes back through callBack.
        /// </summary>
        public virtual ArrayList Properties
        {
            get
            {
                ArrayList properties = new ArrayList();
                List<BoolValue> list = new List<BoolValue>();
                // Sorts the notification values by InstrumentAlert.GetNotificationIndex, not by
                // their numeric value. It then drops those that IsVisibleNotification rejects.
                // Each remaining value becomes a check box that is ticked when Notification
                // already holds that flag, with the value's int as its tag, which callBack ORs
                // back together.
                foreach (AlertNotification item in Enum.GetValues(typeof(AlertNotification)).OfType<AlertNotification>().OrderBy((AlertNotification notification) => InstrumentAlert.GetNotificationIndex(notification)).ToList())
                {
                    if (InstrumentAlert.IsVisibleNotification(item))
                    {
                        list.Add(new BoolValue(InstrumentAlert.GetAlertNotificationStr(item), Notification.HasFlag(item), (int)item));
                    }
                }

                // Wraps the check boxes in a multi-select value that carries a localized "all"
                // label. The row is stored under the key callBack looks for.
                OrderProperty property = new OrderProperty("screen.Alerts.Notification", new MultiSelectValue(list, false, false, Localizer.aaqt("screen.Alerts.NotificationsAll")), 220, "property.Alerts");
                property.aaes = 1;
                property.aaex = 0;
                properties.Add(property);
                // The current importance and each item's tag go through the same (int)(byte) cast,
                // so the stored value matches the tag of one combo item.
                property = new OrderProperty("screen.Alerts.Label.Importance", (int)(byte)Importance, 185, "property.Alerts");
                List<ComboItem> list2 = new List<ComboItem>();
                foreach (AlertImportance value in Enum.GetValues(typeof(AlertImportance)))
                {
                    list2.Add(new ComboItem(InstrumentAlert.GetImportanceStr(value), (int)(byte)value));
                }

                // Importance offers every AlertImportance value, with none filtered out, in the
                // order Enum.GetValues returns them.
                object[] items = list2.ToArray();
                property.aado = items;
                property.aaex = 0;
                property.aaes = 4;
                properties.Add(property);
                // Same pattern as importance, under the key that callBack reads for the
                // after-execution action.
                property = new OrderProperty("screen.Alerts.Label.AfterExecute", (int)(byte)AfterExecuteAction, 185, "property.Alerts");
                List<ComboItem> list3 = new List<ComboItem>();
                foreach (AlertAfterExecuteAction value2 in Enum.GetValues(typeof(AlertAfterExecuteAction)))
                {
                    list3.Add(new ComboItem(InstrumentAlert.GetAfterExecutionStr(value2), (int)(byte)value2));
                }

                items = list3.ToArray();
                property.aado = items;
                property.aaex = 0;
                property.aaes = 5;
                properties.Add(property);
                return properties;
            }
        }

        /// <summary>
        /// Each of the three settings is looked up on its own. A missing row or an unexpected value
        /// type skips only that setting.
        /// </summary>
        public virtual void callBack(ArrayList properties)
        {
            OrderProperty property = OrderProperty.aahe(properties, "screen.Alerts.Notification");
            if (property != null)
            {
                MultiSelectValue selection = property.ayng as MultiSelectValue;
                if (selection != null)
                {
                    AlertNotification alertNotification = AlertNotification.None;
                    // ORs together the tags of the checked boxes only. For example, checked tags 1
                    // and 4 give 5.
                    foreach (int item in selection.ayok.Where((BoolValue boolValue) => boolValue.Checked).Select(boolValue => boolValue.Tag).Cast<int>())
                    {
                        alertNotification = (AlertNotification)((int)alertNotification | item);
                    }

                    // When no box is checked the result stays None and Notification keeps its old
                    // value, so this path never clears every channel.
                    if (alertNotification != 0)
                    {
                        Notification = alertNotification;
                    }
                }
            }

            property = OrderProperty.aahe(properties, "screen.Alerts.Label.Importance");
            if (property != null)
            {
                // Only a boxed int is accepted. A value of any other type leaves Importance
                // unchanged, and the int is cast without a range check.
                if (property.ayng is int num)
                {
                    Importance = (AlertImportance)num;
                }
            }

            property = OrderProperty.aahe(properties, "screen.Alerts.Label.AfterExecute");
            // Same rule as importance: only an int value is applied.
            if (property != null && property.ayng is int num2)
            {
                AfterExecuteAction = (AlertAfterExecuteAction)num2;
            }
        }
    }
}
