/*
 * Defines a condition that targets one table column by index and adds that index to the base
 * condition's XML settings and to clones. The value constructor parses the string value at once;
 * the parameterless one does not.
 */
using System.Xml;
using Calendar;

#nullable disable

namespace Alerts
{
    public class ColumnCondition : Condition
    {
        public int ColumnIndex2 = -1;

        public ColumnCondition()
        {
            this.ColumnIndex2 = 0;
            this.Operation = ConditionType.Equal;
            this.GetValue().StringValue = "";
        }

        public ColumnCondition(int ColumnIndex, ConditionType Type, string Value)
        {
            this.ColumnIndex2 = ColumnIndex;
            this.Operation = Type;
            this.GetValue().StringValue = Value;
            this.GetValue().Parse();
        }

        public override XmlElement XmlSettings
        {
            get
            {
                XmlElement settings = base.XmlSettings;
                settings.SetAttribute("ColumnIndex", this.ColumnIndex2.ToString());
                return settings;
            }
            set
            {
                base.XmlSettings = value;
                // The base settings are applied first. A missing ColumnIndex attribute makes this
                // line throw, leaving the base settings already loaded.
                this.ColumnIndex2 = int.Parse(value.Attributes["ColumnIndex"].Value);
            }
        }

        public override object Clone()
        {
            // Passing the string through the value constructor parses it again; Link is copied
            // afterwards.
            return new ColumnCondition(this.ColumnIndex2, this.Operation, this.GetValue().StringValue)
            {
                Link = this.Link
            };
        }
    }
}
