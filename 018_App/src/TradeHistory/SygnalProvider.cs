/*
 * Represents a provider with a fixed id, a name, and price, account, route and update-time fields.
 * UpdateFrom merges another instance into this one and reports whether anything changed.
 * ToXmlString and FromXml carry only id, name and price, so Account, Route and LastUpdated do not
 * survive a round trip.
 */
using System.Xml;
using System.Text;
using com.TalnoNor.Trading.util;

namespace TradeHistory
{
    public class SygnalProvider
    {
        private string _name;
        private string _id;

        public double Price;
        public string Account;
        public System.DateTime LastUpdated;
        public string Route;

        public string Name
        {
            get { return _name; }
        }

        public string Id
        {
            get { return _id; }
        }

        public SygnalProvider(string name, string id)
        {       
            _id = id;
            _name = name;
        }

        /// <summary>
        /// Compares name, Price, Account, LastUpdated and Route before overwriting them, so the
        /// result is true only when at least one differed; Id never changes. For example, a source
        /// that differs only in Price returns true, and a second call with the same source returns
        /// false.
        /// </summary>
        public bool UpdateFrom(SygnalProvider original)
        {
            if (original == null)
                return false;

            bool used = (_name != original._name ||
                   Price != original.Price ||
                   Account != original.Account ||
                   LastUpdated != original.LastUpdated ||
                   Route != original.Route);

            _name = original._name;
            Price = original.Price;
            Account = original.Account;    
            LastUpdated = original.LastUpdated;
            Route = original.Route;

            return used;
        }

        public string ToXmlString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("<SygnalProvider id=\"{0}\" name=\"{1}\" price=\"{2}\" />", _id, _name, Price.ToString()));

            return sb.ToString();
        }

        static public SygnalProvider FromXml(XmlNode node)
        {
            // Starts with empty strings, so a missing id or name attribute leaves "" rather than
            // null.
            SygnalProvider newP = new SygnalProvider("", "");

            if (node.Attributes["id"] != null)
            {
                newP._id = node.Attributes["id"].Value;
            }
            if (node.Attributes["name"] != null)
            {
                newP._name = node.Attributes["name"].Value;
            }
            if (node.Attributes["price"] != null)
            {
                newP.Price = Utils.ParseNumber(node.Attributes["price"].Value);
            }

            return newP;
        }
    }
}
