using System.Xml;

namespace ChartStyles
{
    /// <summary>
    /// A chart setting as the property editor shows it: the chart's name of Charting.DynProperty.
    /// The chart hands these out in its Properties lists and reads them back in callBack.
    /// </summary>
    public class PropertyItem : Charting.DynProperty
    {
        public PropertyItem()
        {
        }

        public PropertyItem(string name, object value, int type, string group) : base(name, value, type, group)
        {
        }

        public PropertyItem(string name, object value, int type, string group, string parentGroup) : base(name, value, type, group, parentGroup)
        {
        }

        public PropertyItem(string name, object value, int type, string group, object[] what) : base(name, value, type, group, what)
        {
        }

        public PropertyItem(string name, object value, int type, string group, string parentGroup, object[] what) : base(name, value, type, group, parentGroup, what)
        {
        }

        public PropertyItem(string name, object value, int type, string group, bool notSerialize) : base(name, value, type, group, notSerialize)
        {
        }

        public PropertyItem(XmlNode what) : base(what)
        {
        }
    }
}
