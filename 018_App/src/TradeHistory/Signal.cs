/*
 * Carries one trade signal's fields and maps them to and from a Sygnal XML element. ToXml and
 * FromXml must use the same attribute names, including the spelling Commision and the Sygnal
 * prefixes. Only the eleven attributes that ToXml writes survive a round trip, so IsConfirmed,
 * Route, Limit, StopPrice and Notes come back at their defaults. Copy returns a separate object
 * with most fields duplicated.
 */
using System;
using System.Xml;
using com.TalnoNor.Trading.util;

namespace TradeHistory
{
    public class Signal
    {
        public string Id;
        public System.DateTime Date;
        public string ProviderId;
        public string ProviderName;
        public string Instrument;
        public double Quantity;
        public double Price;
        public double Commission;
        public string ProviderAccount;
        public int TradeAction;
        public string UserRecipientId;
        public bool IsConfirmed;
        public string Route;
        public double Limit;
        public double StopPrice;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string Notes = "";

        public Signal()
        {
        }

        /// <summary>
        /// Id, UserRecipientId and Notes are not copied, so the copy has a null Id and
        /// UserRecipientId and an empty Notes string.
        /// </summary>
        public Signal Copy()
        {
            return new Signal
            {
                Date = Date,
                ProviderId = ProviderId,
                ProviderName = ProviderName,
                Instrument = Instrument,
                Quantity = Quantity,
                Price = Price,
                Commission = Commission,
                ProviderAccount = ProviderAccount,
                TradeAction = TradeAction,
                IsConfirmed = IsConfirmed,
                Route = Route,
                Limit = Limit,
                StopPrice = StopPrice
            };
        }

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement v;

            v = doc.CreateElement("Sygnal");
            v.Attributes.Append(doc.CreateAttribute("ID"));
            v.Attributes.Append(doc.CreateAttribute("Date"));
            v.Attributes.Append(doc.CreateAttribute("SygnalProviderID"));
            v.Attributes.Append(doc.CreateAttribute("SygnalProviderName"));
            v.Attributes.Append(doc.CreateAttribute("Instrument"));
            v.Attributes.Append(doc.CreateAttribute("Quantity"));
            v.Attributes.Append(doc.CreateAttribute("Price"));
            v.Attributes.Append(doc.CreateAttribute("Commision"));
            v.Attributes.Append(doc.CreateAttribute("SygnalProviderAccount"));
            v.Attributes.Append(doc.CreateAttribute("TradeAction"));
            v.Attributes.Append(doc.CreateAttribute("UserRecipientID"));

            v.Attributes["ID"].Value = Id;
            // Stored as a tick count, so reading it back needs no date format. The DateTimeKind is
            // not stored.
            v.Attributes["Date"].Value = Date.Ticks.ToString();
            v.Attributes["SygnalProviderID"].Value = ProviderId;
            v.Attributes["SygnalProviderName"].Value = ProviderName;
            v.Attributes["Instrument"].Value = Instrument;
            // double.ToString uses the current culture, so the written text may use a comma as the
            // decimal separator.
            v.Attributes["Quantity"].Value = Quantity.ToString();
            v.Attributes["Price"].Value = Price.ToString();
            v.Attributes["Commision"].Value = Commission.ToString();
            v.Attributes["SygnalProviderAccount"].Value = ProviderAccount;
            v.Attributes["TradeAction"].Value = TradeAction.ToString();
            v.Attributes["UserRecipientID"].Value = UserRecipientId;

            return v;
        }

        /// <summary>
        /// Every attribute is optional, and a missing one leaves its field at the default. A Date
        /// or TradeAction value that is not an integer makes Int64.Parse or int.Parse throw out of
        /// this method.
        /// </summary>
        public static Signal FromXml(XmlNode node)
        {
            Signal tmp = new Signal();

            if (node.Attributes["ID"] != null)
            {
                tmp.Id = node.Attributes["ID"].Value;
            }
            if (node.Attributes["Date"] != null)
            {
                // new DateTime(ticks) gives DateTimeKind.Unspecified, whatever the kind was when
                // the value was written.
                tmp.Date = new System.DateTime(Int64.Parse(node.Attributes["Date"].Value));
            }
            if (node.Attributes["SygnalProviderID"] != null)
            {
                tmp.ProviderId = node.Attributes["SygnalProviderID"].Value;
            }
            if (node.Attributes["SygnalProviderName"] != null)
            {
                tmp.ProviderName = node.Attributes["SygnalProviderName"].Value;
            }
            if (node.Attributes["Instrument"] != null)
            {
                tmp.Instrument = node.Attributes["Instrument"].Value;
            }
            if (node.Attributes["Quantity"] != null)
            {
                // Quantity, Price and Commission are parsed with Utils.ParseNumber, while
                // TradeAction and Date use the integer parsers.
                tmp.Quantity = Utils.ParseNumber(node.Attributes["Quantity"].Value);
            }
            if (node.Attributes["Price"] != null)
            {
                tmp.Price = Utils.ParseNumber(node.Attributes["Price"].Value);
            }
            if (node.Attributes["Commision"] != null)
            {
                tmp.Commission = Utils.ParseNumber(node.Attributes["Commision"].Value);
            }
            if (node.Attributes["SygnalProviderAccount"] != null)
            {
                tmp.ProviderAccount = node.Attributes["SygnalProviderAccount"].Value;
            }
            if (node.Attributes["TradeAction"] != null)
            {
                tmp.TradeAction = int.Parse(node.Attributes["TradeAction"].Value);
            }
            if (node.Attributes["UserRecipientID"] != null)
            {
                tmp.UserRecipientId = node.Attributes["UserRecipientID"].Value;
            }

            return tmp;
        }
    }
}
