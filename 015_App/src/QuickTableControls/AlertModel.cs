using System;
using System.Collections.Generic;
using System.Xml;
using OrderTypes;
using Alert = OrderTypes.Alert;

namespace QuickTableControls
{
    /// <summary>
    /// The alerts of a table (its filter, its search, its colouring rules and the user's alerts)
    /// and their application to the table's items: each enabled alert checks an item and the
    /// actions of the alerts it matches run on it (hiding actions let a filtered row be shown,
    /// colouring actions colour it ...).
    /// </summary>
    public class AlertModel
    {
        private readonly Func<Alert> alertFactory;

        public AlertModel(Func<Alert> alertFactory)
        {
            this.alertFactory = alertFactory;
            Alerts = new List<Alert>();
        }

        public List<Alert> Alerts { get; set; }

        /// <summary>Makes the alert of a text search (set by the table).</summary>
        public Func<Alert> SearchAlertFactory { get; set; }

        public int GetAlertCount()
        {
            return Alerts.Count;
        }

        public Alert GetAlert(int index)
        {
            return Alerts[index];
        }

        /// <summary>Some enabled filter hides rows.</summary>
        public bool HasFilters()
        {
            for (int i = 0; i < Alerts.Count; i++)
            {
                if (Alerts[i].Enabled2 && Alerts[i].FilterAlert)
                    return true;
            }
            return false;
        }

        /// <summary>Checks every enabled alert against an item and runs the actions of those it matches.</summary>
        public void Apply(object item)
        {
            Alert[] alerts = Alerts.ToArray();
            for (int i = 0; i < alerts.Length; i++)
            {
                if (!alerts[i].Enabled2)
                    continue;
                List<ObjectHandler> actions = new List<ObjectHandler>();
                alerts[i].Check(item, actions);
                for (int j = 0; j < actions.Count; j++)
                    actions[j](item);
            }
        }

        /// <summary>Forgets which items matched, so the next check runs every match's actions again.</summary>
        public void ClearCache()
        {
            for (int i = 0; i < Alerts.Count; i++)
                Alerts[i].ClearCache();
        }

        /// <summary>The user's alerts as XML (the table's own filter and search are not stored when common is false).</summary>
        public XmlElement ToXml(bool common)
        {
            XmlElement element = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Alerts");
            for (int i = 0; i < Alerts.Count; i++)
                element.AppendChild(Alerts[i].XmlSettings);
            return element;
        }

        /// <summary>Reads the alerts written by ToXml; each is made by the table's alert factory, the search by the table.</summary>
        public void FromXml(XmlElement element, bool common)
        {
            if (element == null)
                return;
            List<Alert> alerts = new List<Alert>();
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement alertElement = node as XmlElement;
                if (alertElement == null)
                    continue;
                // The list is laid out by position (SetAlerts): the table's filter first, its text search second,
                // which the table makes itself, so that it stays the table's search.
                Alert alert = alerts.Count == 1 && SearchAlertFactory != null ? SearchAlertFactory() : alertFactory();
                alert.XmlSettings = alertElement;
                alerts.Add(alert);
            }
            Alerts = alerts;
        }
    }
}
