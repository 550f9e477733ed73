/*
 * Adds an alert type and a condition to the base alert settings page and exposes them as typed
 * properties, as a property list for the settings editor, and as an XML element. Properties
 * appends a combo box for each of the two values to the base list. callBack reads them back by
 * their label keys, and Xml round-trips the whole list through OrderProperty.ToXml and back into
 * callBack. A new instance starts with type Last and condition More.
 */
using com.TalnoNor.Trading.Alerts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using com.TalnoNor.Trading.util;
using bq;

namespace AlertManagement
{
    public class InstrumentAlertSettings : AlertSettingsPage
    {
        public AlertType AlertType
        {
            get
            {
                return this.alertType;
            }
            set
            {
                this.alertType = value;
            }
        }

        public AlertCondition Condition
        {
            get
            {
                return this.condition;
            }
            set
            {
                this.condition = value;
            }
        }
        public const string XmlElementName = "InstrumentAlertSettings";

        /// <summary>
        /// Returns a new object on every read, so changes made to one default never reach another.
        /// </summary>
        public static InstrumentAlertSettings Default
        {
            get
            {
                return new InstrumentAlertSettings();
            }
        }

        public InstrumentAlertSettings()
        {
            this.AlertType = AlertType.Last;
            this.Condition = AlertCondition.More;
        }

        /// <summary>
        /// Builds the list anew on each read: the base properties, then the type combo in row 2 and
        /// the condition combo in row 3 of column 0, each holding its current value as an int.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                OrderProperty property = new OrderProperty("screen.Alerts.Label.AlertType", (int)this.AlertType, 185, "property.Alerts")
                {
                    Column = 0,
                    Row = 2
                };
                List<Utils.ComboItem> items = new List<Utils.ComboItem>();
                foreach (AlertType alertType in Enum.GetValues(typeof(AlertType)))
                {
                    // Types whose display string is the marker "#hidden#" are left out of the
                    // combo, while every condition is offered below.
                    if (InstrumentAlert.GetTypeStr(alertType) != "#hidden#")
                    {
                        items.Add(new Utils.ComboItem(InstrumentAlert.GetTypeStr(alertType), (int)alertType));
                    }
                }


                property.Items = items.ToArray();
                properties.Add(property);
                property = new OrderProperty("screen.Alerts.Label.Condition", (int)this.Condition, 185, "property.Alerts")
                {
                    Column = 0,
                    Row = 3
                };
                List<Utils.ComboItem> items2 = new List<Utils.ComboItem>();
                foreach (AlertCondition alertCondition in Enum.GetValues(typeof(AlertCondition)))
                {
                    items2.Add(new Utils.ComboItem(InstrumentAlert.GetConditionStr(alertCondition), (int)alertCondition));
                }


                property.Items = items2.ToArray();
                properties.Add(property);

                return properties;
            }
        }

        /// <summary>
        /// A property missing from the list, or one whose value is not a boxed int, leaves the
        /// current type or condition unchanged.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            OrderProperty property = OrderProperty.Find(properties, "screen.Alerts.Label.AlertType");
            
            if (property != null)
            {
                object obj = property.Value;
                if (obj is int result)
                {
                    this.AlertType = (AlertType)result;
                }
            }
            property = OrderProperty.Find(properties, "screen.Alerts.Label.Condition");
            if (property != null)
            {
                object obj = property.Value;
                if (obj is int result)
                {
                    this.Condition = (AlertCondition)result;
                }
            }
        }

        /// <summary>
        /// Serializes every entry of Properties, base entries included, as children of one element
        /// named by XmlElementName.
        /// </summary>
        public System.Xml.XmlElement Xml
        {
            get
            {
                System.Xml.XmlElement xmlElement = XmlDocumentHolder.Document.CreateElement(InstrumentAlertSettings.XmlElementName);
                foreach (OrderProperty property in this.Properties)
                {
                    xmlElement.AppendChild(property.ToXml());
                }
                return xmlElement;
            }
            set
            {
                // Null is ignored. Otherwise each child node becomes an OrderProperty and the list
                // is applied through callBack, so the same rule for missing or non-int values
                // holds.
                if (value == null)
                {
                    return;
                }
                ArrayList arrayList = new ArrayList();
                foreach (System.Xml.XmlNode node in value)
                {
                    arrayList.Add(new OrderProperty(node));
                }
                this.callBack(arrayList);
            }
        }
        private AlertType alertType;
        private AlertCondition condition;
    }
}
