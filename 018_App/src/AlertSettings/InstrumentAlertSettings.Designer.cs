using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.TalnoNor.Trading.Alerts;
using Charting;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.Alerts.InstrumentAlert;

namespace AlertSettings
{
    public class InstrumentAlertSettings : AlertSettingsBase
    {
        public const string SettingsKey = "InstrumentAlertSettings";
        private AlertType _alertType;
        private AlertCondition _alertCondition;

        public AlertType AlertTypeValue
        {
            get { return this._alertType; }
            set { this._alertType = value; }
        }

        public AlertCondition AlertConditionValue
        {
            get { return this._alertCondition; }
            set { this._alertCondition = value; }
        }

        // The accessor forms the alert screens use.
        public AlertType GetAlertType() { return AlertTypeValue; }
        public void SetAlertType(AlertType value) { AlertTypeValue = value; }
        public AlertCondition GetCondition() { return AlertConditionValue; }
        public void SetCondition(AlertCondition value) { AlertConditionValue = value; }

        public static InstrumentAlertSettings Default
        {
            get { return new InstrumentAlertSettings(); }
        }

        public InstrumentAlertSettings()
            : base()
        {
            AlertTypeValue = AlertType.Last;
            AlertConditionValue = AlertCondition.More;
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                DynProperty property = new DynProperty("screen.Alerts.Label.AlertType", (int)AlertTypeValue, 185, "property.Alerts");
                {
                    List<Utils.ComboItem> list = new List<Utils.ComboItem>();
                    foreach (AlertType alertType in Enum.GetValues(typeof(AlertType)))
                    {
                        string typeStr = GetTypeStr(alertType);
                        if (typeStr != "#hidden#")
                            list.Add(new Utils.ComboItem(typeStr, (int)alertType));
                    }
                    property.Items = list.ToArray();
                    property.ValueType = 0;
                    property.SortIndex = 2;
                    arrayList.Add(property);
                }
                property = new DynProperty("screen.Alerts.Label.Condition", (int)AlertConditionValue, 185, "property.Alerts");
                {
                    List<Utils.ComboItem> list = new List<Utils.ComboItem>();
                    foreach (AlertCondition alertCondition in Enum.GetValues(typeof(AlertCondition)))
                    {
                        list.Add(new Utils.ComboItem(GetConditionStr(alertCondition), (int)alertCondition));
                    }
                    property.Items = list.ToArray();
                    property.ValueType = 0;
                    property.SortIndex = 3;
                    arrayList.Add(property);
                }
                return arrayList;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty property = DynProperty.FindProperty(properties, "screen.Alerts.Label.AlertType");
            if (property != null && property.Value is int)
            {
                int num = (int)property.Value;
                this.AlertTypeValue = (AlertType)num;
            }
            property = DynProperty.FindProperty(properties, "screen.Alerts.Label.Condition");
            if (property != null && property.Value is int)
            {
                int num = (int)property.Value;
                this.AlertConditionValue = (AlertCondition)num;
            }
        }

        public System.Xml.XmlElement XmlSettings
        {
            get
            {
                XmlElement xmlElement = SettingsXmlStore.XmlDocumentProvider.CreateElement("InstrumentAlertSettings");
                foreach (DynProperty property in Properties)
                {
                    xmlElement.AppendChild(property.ToXmlNode());
                }
                return xmlElement;
            }
            set
            {
                if (value == null)
                    return;
                var arrayList = new ArrayList();
                foreach (XmlNode xmlNode in value)
                {
                    arrayList.Add(new DynProperty(xmlNode));
                }
                callBack(arrayList);
            }
        }
    }

    public partial class AlertSettingsBase : ActionBase
    {
        private AlertImportance _importance;
        private AlertAfterExecuteAction _afterExecuteAction;
        private AlertNotification _notifications;

        #region Properties

        public AlertImportance Importance { get { return this._importance; } set { this._importance = value; } }
        public AlertAfterExecuteAction AfterExecuteAction { get { return this._afterExecuteAction; } set { this._afterExecuteAction = value; } }

        public AlertNotification Notifications
        {
            get => this._notifications;
            set => this._notifications = value;
        }

        // The accessor forms the alert screen uses.
        public AlertImportance GetImportance() { return Importance; }
        public void SetImportance(AlertImportance value) { Importance = value; }
        public AlertNotification GetNotifications() { return Notifications; }
        public void SetNotifications(AlertNotification value) { Notifications = value; }
        public AlertAfterExecuteAction GetAfterExecuteAction() { return AfterExecuteAction; }
        public void SetAfterExecuteAction(AlertAfterExecuteAction value) { AfterExecuteAction = value; }
        #endregion

        #region Constructors

        public AlertSettingsBase()      
        {
            Notifications = AlertNotification.Popup | AlertNotification.Sound;

            Importance = AlertImportance.Medium;
            AfterExecuteAction = AlertAfterExecuteAction.Remove;
        }

        #endregion

        public virtual ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();

                {
                    List<Utils.BoolValue> notifications = new List<Utils.BoolValue>();

                    foreach (AlertNotification alertNotification in Enum.GetValues(typeof(AlertNotification)).OfType<AlertNotification>().OrderBy(notification => GetNotificationIndex(notification)))
                    {
                        if (IsVisibleNotification(alertNotification))
                        {
                            notifications.Add(new Utils.BoolValue(GetAlertNotificationStr(alertNotification),
                                Notifications.HasFlag(alertNotification), (int)alertNotification));
                        }
                    }


                    DynProperty property = new DynProperty("screen.Alerts.Notification", new BoolValueOptions(notifications, true, false, Localization2.Translate("screen.Alerts.NotificationsAll")),
                        220, "property.Alerts")
                    {
                        SortIndex = 1,
                        ValueType = 0
                    };
                    arrayList.Add(property);
                }

                {
                    DynProperty property = new DynProperty("screen.Alerts.Label.Importance", (int)Importance, 185, "property.Alerts");
                    {
                        List<Utils.ComboItem> list = new List<Utils.ComboItem>();
                        foreach (AlertImportance alertImportance in Enum.GetValues(typeof(AlertImportance)))
                        {
                            list.Add(new Utils.ComboItem(GetImportanceStr(alertImportance), (int)alertImportance));
                        }
                        property.Items = list.ToArray();
                        property.ValueType = 0;
                        property.SortIndex = 4;
                        arrayList.Add(property);
                    }
                    property = new DynProperty("screen.Alerts.Label.AfterExecute", (int)AfterExecuteAction, 185, "property.Alerts");
                    {
                        List<Utils.ComboItem> list = new List<Utils.ComboItem>();
                        foreach (AlertAfterExecuteAction afterExecuteAction in Enum.GetValues(typeof(AlertAfterExecuteAction)))
                        {
                            list.Add(new Utils.ComboItem(GetAfterExecutionStr(afterExecuteAction), (int)afterExecuteAction));
                        }
                        property.Items = list.ToArray();
                        property.ValueType = 0;
                        property.SortIndex = 5;
                        arrayList.Add(property);

                    }
                }
                return arrayList;
            }
        }

        public virtual void callBack(ArrayList properties)
        {
            DynProperty property = DynProperty.FindProperty(properties, "screen.Alerts.Notification");
            if (property != null && property.Value is BoolValueOptions notifications)
            {
                AlertNotification alertNotification = AlertNotification.None;
                foreach (int key in notifications.BoolValues.Where(boolValue => boolValue.Checked).Select(boolValue => boolValue.Tag).Cast<object>())
                {
                    alertNotification |= (AlertNotification)key;                  
                }

                if (alertNotification != AlertNotification.None)
                    Notifications = alertNotification;
            }

            property = DynProperty.FindProperty(properties, "screen.Alerts.Label.Importance");
            {
                if (property != null && property.Value is int)
                {
                    int num = (int)property.Value;
                    this.Importance = (AlertImportance)num;
                }
                property = DynProperty.FindProperty(properties, "screen.Alerts.Label.AfterExecute");
                if (property != null && property.Value is int)
                {
                    int num = (int)property.Value;
                    this.AfterExecuteAction = (AlertAfterExecuteAction)num;
                }
            }
        }
    }
}
