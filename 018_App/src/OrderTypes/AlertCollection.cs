/*
 * Holds an ordered list of alerts, runs them against an incoming object, applies each fired
 * alert's after-execution rule, and saves and loads the list as XML. CheckAlerts gathers handlers
 * while checking and calls them only after all alerts are checked and removals done, so handlers
 * see the updated list. Coloring and filter alerts are checked but never disabled, chained or
 * removed by firing; they are the ones kept by a template save and replaced by a template load.
 * The optional factory creates alerts during load.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace OrderTypes
{
    public class AlertCollection
    {
        public AlertCollection(AlertFactory createNewAlert)
        {
            this.alertFactory = createNewAlert;
        }

        /// <summary>
        /// Only alerts that are both enabled and ready are checked. Check receives the shared
        /// handler list, whose entries are called with obj after the loop.
        /// </summary>
        public void CheckAlerts(object obj)
        {
            List<ObjectHandler> list = new List<ObjectHandler>();
            List<Alert> list2 = new List<Alert>();
            for (int i = 0; i < this.Alerts.Count; i++)
            {
                if (this.Alerts[i].Enabled2 && this.Alerts[i].IsReady)
                {
                    if (this.Alerts[i].Check(obj, list) && !this.Alerts[i].ColoringAlert && !this.Alerts[i].FilterAlert)
                    {
                        switch (this.Alerts[i].ExecuteState)
                        {
                            case Alert.ExecuteStateKind.Disable:
                                this.Alerts[i].Enabled2 = false;
                                break;
                            // Enables the first alert whose Name matches AssignedAlert and
                            // disables the firing alert, passing control along a chain. If no
                            // alert has that name, the user sees a message, but the firing alert
                            // is still disabled.
                            case Alert.ExecuteStateKind.Always:
                                {
                                    Alert assigned = this.Alerts.Find(delegate (Alert x)
                                    {
                                        return x.Name == this.Alerts[i].AssignedAlert;
                                    });
                                    if (assigned != null)
                                    {
                                        assigned.Enabled2 = true;
                                    }
                                    else
                                    {
                                        Dialogs.MessageBoxes.ShowMessage(Charting.Localization2.Translate("AlertBase.AfterExecuteType.AlertNotFinded"), null);
                                    }
                                    this.Alerts[i].Enabled2 = false;
                                    break;
                                }
                            // Removal is queued instead of done here so the indices of the running
                            // for loop stay valid.
                            case Alert.ExecuteStateKind.Remove:
                                list2.Add(this.Alerts[i]);
                                break;
                        }
                    }
                }
            }
            // Drains the queue, removing each queued alert from the list once the scan is over.
            while (list2.Count != 0)
            {
                this.Alerts.Remove(list2[0]);
                list2.RemoveAt(0);
            }
            // Handlers run after removals, in the order the checked alerts put them in the list.
            for (int i = 0; i < list.Count; i++)
            {
                list[i](obj);
            }
        }

        public Alert this[int index]
        {
            get
            {
                return this.Alerts[index];
            }
            set
            {
                this.Alerts[index] = value;
            }
        }

        /// <summary>
        /// True when any filter alert is enabled; readiness is not considered here.
        /// </summary>
        public bool HasPendingAlerts()
        {
            foreach (Alert alert in this.Alerts)
            {
                if (alert.FilterAlert && alert.Enabled2)
                {
                    return true;
                }
            }
            return false;
        }

        public XmlElement ToXml(bool forTemplate)
        {
            XmlElement result = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Alerts");
            for (int i = 0; i < this.Alerts.Count; i++)
            {
                // A template keeps only alerts marked as coloring alerts or FilterAlert. Flagged alerts are
                // never saved.
                if (!forTemplate || this[i].ColoringAlert || this[i].FilterAlert)
                {
                    if (!this[i].IsFlagged)
                    {
                        XmlElement element = this[i].XmlSettings;
                        result.AppendChild(element);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// In template mode only coloring and filter alerts are dropped and the rest stay;
        /// otherwise the whole list is cleared. Loaded alerts are appended after any kept ones, in
        /// XML child order.
        /// </summary>
        public void FromXml(XmlElement value, bool forTemplate)
        {
            if (forTemplate)
            {
                List<Alert> list = new List<Alert>();
                for (int i = 0; i < this.Alerts.Count; i++)
                {
                    if (this.Alerts[i].ColoringAlert || this.Alerts[i].FilterAlert)
                    {
                        list.Add(this.Alerts[i]);
                    }
                }
                for (int i = 0; i < list.Count; i++)
                {
                    this.Alerts.Remove(list[i]);
                }
            }
            else
            {
                this.Alerts.Clear();
            }
            for (int i = 0; i < value.ChildNodes.Count; i++)
            {
                // Each child node becomes one alert, made by the factory or as a plain Alert, with
                // its settings applied through the XmlSettings setter.
                Alert alert = (this.alertFactory == null) ? new Alert() : this.alertFactory();
                alert.XmlSettings = (value.ChildNodes[i] as XmlElement);
                this.Alerts.Add(alert);
            }
            // Invoked after every load when set; its return value is discarded.
            if (this.AlertsLoaded != null)
            {
                this.AlertsLoaded();
            }
        }

        public int Count
        {
            get
            {
                return this.Alerts.Count;
            }
        }

        /// <summary>
        /// Calls ClearCache on every alert, in list order.
        /// </summary>
        public void ClearCache2()
        {
            for (int i = 0; i < this.Alerts.Count; i++)
            {
                this.Alerts[i].ClearCache();
            }
        }

        private AlertFactory alertFactory;

        public AlertFactory AlertsLoaded;

        /// <summary>
        /// Public and mutable, so callers can change the list directly; the indexer, Count and
        /// every method work on this same list.
        /// </summary>
        public List<Alert> Alerts = new List<Alert>();
    }
}
