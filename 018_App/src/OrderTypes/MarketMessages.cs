/*
 * Turns market feed records into typed objects. Each message class passes a ParameterSetMessage to
 * the MarketMessageBase constructor, which copies its header fields. The class then parses the
 * copied Content string, KEY=value pairs split on ';', into its own fields; unknown keys are
 * ignored and a repeated key keeps its last value. CopyFrom lets an existing instance take the
 * values of a newer one of the same class and raise Changed. CompanyProfile and CalendarRecord
 * instead read the child elements of an XmlElement by name, and CompanyProfile returns what it
 * holds as label/value string tables for display.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using App.Alerts;
using com.TalnoNor.Trading.util;

namespace OrderTypes
{
    /// <summary>
    /// Holds the header fields all market messages share and the Changed event that CopyFrom
    /// raises; subclasses add the parsed payload.
    /// </summary>
    public class MarketMessageBase
    {
        public string Symbol;
        /// <summary>
        /// Set from the source message's width; BrokerTransactionMessage chooses its parser from
        /// that same value.
        /// </summary>
        public int MessageType;
        public string Content;
        public int Height;
        public int Left, Revision;
        public int Version;
        /// <summary>
        /// Copies tag, width, label, height, order, left and top into Symbol, MessageType, Content,
        /// Height, Version, Left and Revision in that pairing. With a null message every field
        /// stays at its default and Content stays null.
        /// </summary>
        public MarketMessageBase(ParameterSetMessage message)
        {
            if (message == null) return;
            Symbol = message.tag;
            MessageType = message.width;
            Content = message.label;
            Height = message.height;
            Version = message.order;
            Left = message.left;
            Revision = message.top;
        }
        /// <summary>
        /// Raised after the fields are copied, both by the base CopyFrom and by every override
        /// shown here.
        /// </summary>
        public event EventHandler Changed;
        /// <summary>
        /// Calls the handlers with this message as sender and empty event args; with no handler
        /// attached nothing happens.
        /// </summary>
        public virtual void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Takes Height, Version, Left and Revision from the given message but keeps this
        /// instance's Symbol, MessageType and Content, then raises Changed.
        /// </summary>
        public virtual void CopyFrom(MarketMessageBase message)
        {
            Height = message.Height;
            Version = message.Version;
            Left = message.Left;
            Revision = message.Revision;
            OnChanged();
        }
    }

    /// <summary>
    /// Price message whose percentage change is not read from the feed but computed at construction
    /// from the last price and the day change.
    /// </summary>
    public class PriceChangeMessage : MarketMessageBase
    {
        public string BrokerCode
        {
            get { return brokerCode; }
            set { brokerCode = value; }
        }

        public double LastPrice
        {
            get { return lastPrice; }
            set { lastPrice = value; }
        }

        public double ChangePercent
        {
            get { return changePercent; }
            set { changePercent = value; }
        }

        public double DayChange
        {
            get { return dayChange; }
            set { dayChange = value; }
        }

        public double WeekChange
        {
            get { return weekChange; }
            set { weekChange = value; }
        }

        public double MonthChange
        {
            get { return monthChange; }
            set { monthChange = value; }
        }

        public double QuarterChange
        {
            get { return quarterChange; }
            set { quarterChange = value; }
        }

        private string brokerCode;
        private double lastPrice = 0;
        private double changePercent = 0;
        private double dayChange = 0;
        private double monthChange = 0;
        private double weekChange = 0;
        private double quarterChange = 0;
        /// <summary>
        /// A pair such as "DAY_CHANGE=1.5=x" still yields 1.5, because only the text between the
        /// first and second '=' is used. No key sets changePercent; it is always computed after the
        /// loop.
        /// </summary>
        public PriceChangeMessage(ParameterSetMessage message)
            : base(message)
        {
            // An empty Content gives one empty item, which has no '=' and is skipped, so every
            // numeric field stays 0 and brokerCode stays null.
            string[] arr1 = Content.Split(';');
            foreach (string item in arr1)
            {
                string[] arr2 = item.Split('=');
                if (arr2.Length >= 2)
                {
                    switch (arr2[0])
                    {
                        case "STOCK_BROKER_CODE":
                            brokerCode = arr2[1];
                            break;
                        case "LAST_TYPE":
                            // LAST_TYPE is the key that feeds lastPrice.
                            lastPrice = Utils.ParseNumber(arr2[1]);
                            break;
                        case "DAY_CHANGE":
                            dayChange = Utils.ParseNumber(arr2[1]);
                            break;
                        case "MONTH_CHANGE":
                            monthChange = Utils.ParseNumber(arr2[1]);
                            break;
                        case "WEEK_CHANGE":
                            weekChange = Utils.ParseNumber(arr2[1]);
                            break;
                        case "QUARTER_CHANGE":
                            quarterChange = Utils.ParseNumber(arr2[1]);
                            break;
                    }
                }
            }
            try
            {
                // lastPrice - dayChange is the previous price; when it is zero the division would
                // give infinity or NaN, so the percentage is set to 0, and a NaN in either input
                // also gives 0.
                if (lastPrice - dayChange == 0 || double.IsNaN(lastPrice) || double.IsNaN(dayChange))
                {
                    changePercent = 0;
                }
                else
                {
                    // The numerator reduces to dayChange, so this is dayChange / previous price *
                    // 100: for a last price of 110 and a day change of 10 the previous price is
                    // 100 and the result is 10.
                    changePercent = ((lastPrice - (lastPrice - dayChange)) / (lastPrice - dayChange)) * 100;
                }
                // Math.Round with two digits rounds a midpoint to the even digit by default, so
                // 0.125 becomes 0.12, not 0.13.
                changePercent = Math.Round(changePercent, 2);
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the message is still built with
                // whatever changePercent held at that point.
                Utils.LogException(ex);
            }
        }
        /// <summary>
        /// Like the other overrides, this one calls OnChanged but does not copy the base fields.
        /// </summary>
        public override void CopyFrom(MarketMessageBase message)
        {
            // A message of another class makes the call a no-op, and Changed is not raised.
            PriceChangeMessage newMsg = message as PriceChangeMessage;
            if (newMsg == null) return;
            brokerCode = newMsg.brokerCode;
            lastPrice = newMsg.lastPrice;
            changePercent = newMsg.changePercent;
            dayChange = newMsg.dayChange;
            weekChange = newMsg.weekChange;
            monthChange = newMsg.monthChange;
            quarterChange = newMsg.quarterChange;
            OnChanged();
        }
    }

    /// <summary>
    /// Broker transaction message with three content layouts; the source message's width chooses
    /// which parser fills the same five fields.
    /// </summary>
    public class BrokerTransactionMessage : MarketMessageBase
    {
        public string BrokerCode
        {
            get { return brokerCode; }
            set { brokerCode = value; }
        }

        public string TransactionType
        {
            get { return transactionType; }
            set { transactionType = value; }
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public double TransactionVolume
        {
            get { return transactionVolume; }
            set { transactionVolume = value; }
        }

        public double VolumePercentage
        {
            get { return volumePercentage; }
            set { volumePercentage = value; }
        }

        private string brokerCode;
        private string transactionType = "";
        private DateTime date;
        private double transactionVolume = 0;
        private double volumePercentage = 0;
        public BrokerTransactionMessage(ParameterSetMessage message)
            : base(message)
        {
            // The base constructor has already kept its defaults on null; this return stops the
            // switch from reading width on a null message.
            if (message == null) return;
            // Widths 4, 5 and 6 pick the session, total and net parsers; any other width leaves
            // all five fields at their defaults.
            switch (message.width)
            {
                case 4:
                    ParseSessionVolume();
                    break;
                case 5:
                    ParseTotalVolume();
                    break;
                case 6:
                    ParseNetTransaction();
                    break;
            }
        }
        /// <summary>
        /// Total-volume layout: TRANSACTION_VOLUME_TL and TRANSACTION_VOLUME_PERCENTAGE fill the
        /// volume and percentage, and TYPE is read as well.
        /// </summary>
        private void ParseTotalVolume()
        {
            try
            {
                string[] arr1 = Content.Split(';');
                foreach (string item in arr1)
                {
                    string[] arr2 = item.Split('=');
                    if (arr2.Length >= 2)
                    {
                        switch (arr2[0])
                        {
                            case "BROCKER_CODE":
                                brokerCode = arr2[1];
                                break;
                            case "TYPE":
                                transactionType = arr2[1];
                                break;
                            case "DATE":
                                // DateTime.TryParse uses the current culture; text it can't read
                                // leaves date unchanged, at DateTime.MinValue unless an earlier
                                // DATE item set it.
                                DateTime dtm = new DateTime();
                                if (DateTime.TryParse(arr2[1], out dtm))
                                {
                                    date = dtm;
                                }
                                break;
                            case "TRANSACTION_VOLUME_TL":
                                transactionVolume = Utils.ParseNumber(arr2[1]);
                                break;
                            case "TRANSACTION_VOLUME_PERCENTAGE":
                                volumePercentage = Utils.ParseNumber(arr2[1]);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops parsing at that item; fields read before it keep the values
                // already set.
                Utils.LogException(ex);
            }
        }
        /// <summary>
        /// Session layout: unlike the total and net layouts it has no TYPE key, so transactionType
        /// stays an empty string.
        /// </summary>
        private void ParseSessionVolume()
        {
            try
            {
                string[] arr1 = Content.Split(';');
                foreach (string item in arr1)
                {
                    string[] arr2 = item.Split('=');
                    if (arr2.Length >= 2)
                    {
                        switch (arr2[0])
                        {
                            case "BROCKER_CODE":
                                brokerCode = arr2[1];
                                break;
                            case "DATE":
                                DateTime dtm = new DateTime();
                                if (DateTime.TryParse(arr2[1], out dtm))
                                {
                                    date = dtm;
                                }
                                break;
                            case "TRANSACTION_VOLUME_SESSION_1":
                                transactionVolume = Utils.ParseNumber(arr2[1]);
                                break;
                            case "TRANSACTION_VOLUME_SEANS1_PERCENTAGE":
                                volumePercentage = Utils.ParseNumber(arr2[1]);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }
        /// <summary>
        /// Net layout: the NetTransactionDifference value goes into transactionVolume and
        /// Percentage into volumePercentage.
        /// </summary>
        private void ParseNetTransaction()
        {
            try
            {
                string[] arr1 = Content.Split(';');
                foreach (string item in arr1)
                {
                    string[] arr2 = item.Split('=');
                    if (arr2.Length >= 2)
                    {
                        switch (arr2[0])
                        {
                            case "BROCKER_CODE":
                                brokerCode = arr2[1];
                                break;
                            case "TYPE":
                                transactionType = arr2[1];
                                break;
                            case "DATE":
                                DateTime dtm = new DateTime();
                                if (DateTime.TryParse(arr2[1], out dtm))
                                {
                                    date = dtm;
                                }
                                break;
                            // These keys are mixed case and, like every case in these switches,
                            // must match exactly.
                            case "NetTransactionDifference":
                                transactionVolume = Utils.ParseNumber(arr2[1]);
                                break;
                            case "Percentage":
                                volumePercentage = Utils.ParseNumber(arr2[1]);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }
        /// <summary>
        /// Copies the five parsed fields from another BrokerTransactionMessage and raises Changed;
        /// a message of another class is ignored without raising it.
        /// </summary>
        public override void CopyFrom(MarketMessageBase message)
        {
            BrokerTransactionMessage newMsg = message as BrokerTransactionMessage;
            if (newMsg == null) return;
            brokerCode = newMsg.brokerCode;
            transactionType = newMsg.transactionType;
            date = newMsg.date;
            transactionVolume = newMsg.transactionVolume;
            volumePercentage = newMsg.volumePercentage;
            OnChanged();
        }
    }

    /// <summary>
    /// Economic calendar entry; every text field starts as an empty string, so a key absent from
    /// Content leaves it empty rather than null.
    /// </summary>
    public class EconomicEventMessage : MarketMessageBase
    {
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public string Country
        {
            get { return country; }
            set { country = value; }
        }

        public string Period
        {
            get { return period; }
            set { period = value; }
        }

        public string EventName
        {
            get { return eventName; }
            set { eventName = value; }
        }

        public string Importance
        {
            get { return importance; }
            set { importance = value; }
        }

        public string Actual
        {
            get { return actual; }
            set { actual = value; }
        }

        public string Forecast
        {
            get { return forecast; }
            set { forecast = value; }
        }

        public string Previous
        {
            get { return previous; }
            set { previous = value; }
        }

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        private string country = "", period = "", eventName = "",
            importance = "", actual = "", forecast = "", previous = "", remark = "";
        private DateTime date;
        public EconomicEventMessage(ParameterSetMessage message)
            : base(message)
        {
            // "COUNTRY=X;IMPORTANCE=High" sets country and importance and leaves the other text
            // fields empty and date at DateTime.MinValue.
            string[] arr1 = Content.Split(';');
            foreach (string item in arr1)
            {
                string[] arr2 = item.Split('=');
                if (arr2.Length >= 2)
                {
                    switch (arr2[0])
                    {
                        case "DATE":
                            DateTime dtm = new DateTime();
                            if (DateTime.TryParse(arr2[1], out dtm))
                            {
                                date = dtm;
                            }
                            break;
                        case "COUNTRY":
                            country = arr2[1];
                            break;
                        case "PERIOD":
                            period = arr2[1];
                            break;
                        // EVENTNAME and EVENT both set eventName, so when both appear the later
                        // item in Content wins.
                        case "EVENTNAME":
                        case "EVENT":
                            eventName = arr2[1];
                            break;
                        case "IMPORTANCE":
                            importance = arr2[1];
                            break;
                        case "ACTUAL":
                            actual = arr2[1];
                            break;
                        case "FORECAST":
                            forecast = arr2[1];
                            break;
                        case "PREVIOUS":
                            previous = arr2[1];
                            break;
                        case "REMARK":
                            // Only line feeds become spaces; carriage returns stay, so "a\r\nb"
                            // becomes "a\r b".
                            remark = arr2[1].Replace("\n", " ");
                            break;
                    }
                }
            }
        }
        public override void CopyFrom(MarketMessageBase message)
        {
            EconomicEventMessage newMsg = message as EconomicEventMessage;
            if (newMsg == null) return;
            date = newMsg.date;
            country = newMsg.country;
            period = newMsg.period;
            eventName = newMsg.eventName;
            importance = newMsg.importance;
            actual = newMsg.actual;
            forecast = newMsg.forecast;
            previous = newMsg.previous;
            remark = newMsg.remark;
            OnChanged();
        }
    }

    /// <summary>
    /// Bid and ask counts, each parsed with Utils.ParseNumber and left at 0 when its key is
    /// missing.
    /// </summary>
    public class OrderBookMessage : MarketMessageBase
    {
        public double ActiveBidOrders
        {
            get { return activeBidOrders; }
            set { activeBidOrders = value; }
        }

        public double ProceedingBidOrders
        {
            get { return proceedingBidOrders; }
            set { proceedingBidOrders = value; }
        }

        public double ActiveAskOrders
        {
            get { return activeAskOrders; }
            set { activeAskOrders = value; }
        }

        public double ProceedingAskOrders
        {
            get { return proceedingAskOrders; }
            set { proceedingAskOrders = value; }
        }

        private double activeBidOrders = 0, proceedingBidOrders = 0, activeAskOrders = 0, proceedingAskOrders = 0;
        public OrderBookMessage(ParameterSetMessage message)
            : base(message)
        {
            // "ACTIVE_ORDERS_BID=12;ACTIVE_ORDERS_ASK=7" sets the active bid count to 12 and the
            // active ask count to 7, leaving both proceeding counts at 0.
            string[] arr1 = Content.Split(';');
            foreach (string item in arr1)
            {
                string[] arr2 = item.Split('=');
                if (arr2.Length >= 2)
                {
                    switch (arr2[0])
                    {
                        case "ACTIVE_ORDERS_BID":
                            activeBidOrders = Utils.ParseNumber(arr2[1]);
                            break;
                        case "PROCEEDING_ORDERS_BID":
                            proceedingBidOrders = Utils.ParseNumber(arr2[1]);
                            break;
                        case "ACTIVE_ORDERS_ASK":
                            activeAskOrders = Utils.ParseNumber(arr2[1]);
                            break;
                        case "PROCEEDING_ORDERS_ASK":
                            proceedingAskOrders = Utils.ParseNumber(arr2[1]);
                            break;
                    }
                }
            }
        }
        public override void CopyFrom(MarketMessageBase message)
        {
            OrderBookMessage newMsg = message as OrderBookMessage;
            if (newMsg == null) return;
            activeAskOrders = newMsg.activeAskOrders;
            proceedingAskOrders = newMsg.proceedingAskOrders;
            activeBidOrders = newMsg.activeBidOrders;
            proceedingBidOrders = newMsg.proceedingBidOrders;
            OnChanged();
        }
    }

    /// <summary>
    /// Carries one TURNOVER value; any other key in Content is ignored.
    /// </summary>
    public class TurnoverMessage : MarketMessageBase
    {
        public double Turnover
        {
            get { return turnover; }
            set { turnover = value; }
        }

        private double turnover = 0;
        public TurnoverMessage(ParameterSetMessage message)
            : base(message)
        {
            string[] arr1 = Content.Split(';');
            foreach (string item in arr1)
            {
                string[] arr2 = item.Split('=');
                if (arr2.Length >= 2)
                {
                    // Compared with ==, so the key must match this upper-case spelling exactly.
                    if (arr2[0] == "TURNOVER")
                    {
                        turnover = Utils.ParseNumber(arr2[1]);
                    }
                }
            }
        }
        public override void CopyFrom(MarketMessageBase message)
        {
            TurnoverMessage newMsg = message as TurnoverMessage;
            if (newMsg == null) return;
            turnover = newMsg.turnover;
            OnChanged();
        }
    }

    /// <summary>
    /// Company details filled from XML by ParseProfile and ParsePartner and returned as label/value
    /// string tables.
    /// </summary>
    public class CompanyProfile
    {
        public string CompanyCode = "";
        public string Sector = "";
        public DateTime EstablishmentDate;
        public string ImkbCode = "";
        public string RegisteredCapital = "";
        public DateTime IpoDate;
        public DateTime FirstTradeDate;
        public int EmployeeCount;
        public string GeneralManager = "";
        public string WorkerUnion = "";
        public string EmployerUnion = "";
        public string Phone = "";
        public string Fax = "";
        public string Address = "";
        public string Web = "";
        public string BoardMembers = "";
        public string Title = "";
        /// <summary>
        /// One partner row; which list it joins is decided by its Type element in ParsePartner.
        /// </summary>
        private class Partner
        {
            public string PartnerName = "";
            public double TotalAssets = 0;
            public double OwnershipPercent = 0;
        }

        /// <summary>
        /// Both lists grow with each accepted ParsePartner call and nothing here clears them, so
        /// parsing the same record twice lists it twice.
        /// </summary>
        private List<Partner> typeTwoPartners = new List<Partner>();
        private List<Partner> typeOnePartners = new List<Partner>();

        public CompanyProfile()
        {
        }

        /// <summary>
        /// Child elements are matched by exact, case-sensitive name; unknown ones are skipped and a
        /// repeated element keeps its last value. InnerXml returns markup, so an '&amp;' in the
        /// text arrives as "&amp;amp;".
        /// </summary>
        public void ParseProfile(XmlElement elem)
        {
            try
            {
                if (elem == null) return;
                for (int i = 0; i < elem.ChildNodes.Count; i++)
                {
                    XmlNode node = elem.ChildNodes[i];
                    if (node.Name == "SIRKETKODU")
                    {
                        CompanyCode = node.InnerXml;
                    }
                    else if (node.Name == "FAALIYETALANI")
                    {
                        Sector = node.InnerXml;
                    }
                    else if (node.Name == "KURULUSTARIHI")
                    {
                        DateTime dtm = new DateTime();
                        // A date that fails TryParse leaves the field at its earlier value,
                        // DateTime.MinValue on a new profile.
                        if (DateTime.TryParse(node.InnerXml, out dtm))
                        {
                            EstablishmentDate = dtm;
                        }
                    }
                    else if (node.Name == "IMKBKODU")
                    {
                        ImkbCode = node.InnerXml;
                    }
                    else if (node.Name == "KAYITLISERMAYE")
                    {
                        RegisteredCapital = node.InnerXml;
                    }
                    else if (node.Name == "HALKAACILMATARIHI")
                    {
                        DateTime dtm = new DateTime();
                        if (DateTime.TryParse(node.InnerXml, out dtm))
                        {
                            IpoDate = dtm;
                        }
                    }
                    else if (node.Name == "ILKISLEMTARIHI")
                    {
                        DateTime dtm = new DateTime();
                        if (DateTime.TryParse(node.InnerXml, out dtm))
                        {
                            FirstTradeDate = dtm;
                        }
                    }
                    else if (node.Name == "GENELMUDUR")
                    {
                        GeneralManager = node.InnerXml;
                    }
                    else if (node.Name == "ISCISENDIKA")
                    {
                        WorkerUnion = node.InnerXml;
                    }
                    else if (node.Name == "ISVERENSENDIKA")
                    {
                        EmployerUnion = node.InnerXml;
                    }
                    else if (node.Name == "PERSONELSAYISI")
                    {
                        int nm = 0;
                        // A non-integer count keeps the earlier EmployeeCount instead of the 0
                        // that TryParse writes to nm.
                        if (int.TryParse(node.InnerXml, out nm))
                        {
                            EmployeeCount = nm;
                        }
                    }
                    else if (node.Name == "TELEFON")
                    {
                        Phone = node.InnerXml;
                    }
                    else if (node.Name == "FAKS")
                    {
                        Fax = node.InnerXml;
                    }
                    else if (node.Name == "SIRKETMERKEZIADRESI")
                    {
                        Address = node.InnerXml;
                    }
                    else if (node.Name == "WEBADRESI")
                    {
                        Web = node.InnerXml;
                    }
                    else if (node.Name == "YONETIMKURULUUYELERI")
                    {
                        BoardMembers = node.InnerXml;
                    }
                    else if (node.Name == "SIRKETISMI")
                    {
                        Title = node.InnerXml;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Reads one partner record and keeps it only when its company code equals CompanyCode, so
        /// ParseProfile must run first; before that CompanyCode is empty and every partner is
        /// dropped.
        /// </summary>
        public void ParsePartner(XmlElement elem)
        {
            try
            {
                if (elem == null) return;
                Partner item = new Partner();
                int type = -1;
                string sirketKodu = "";
                for (int i = 0; i < elem.ChildNodes.Count; i++)
                {
                    XmlNode node = elem.ChildNodes[i];
                    // Only this element name is compared case-insensitively; the other names must
                    // match exactly.
                    if (node.Name.ToLowerInvariant() == "sirketkodu")
                    {
                        sirketKodu = node.InnerXml;
                    }
                    else if (node.Name == "IstirakOrtakIsmi")
                    {
                        item.PartnerName = node.InnerXml;
                    }
                    else if (node.Name == "IstirakOrtakOran")
                    {
                        item.OwnershipPercent = Utils.ParseNumber(node.InnerXml);
                    }
                    else if (node.Name == "IstirakOrtakYTL")
                    {
                        item.TotalAssets = Utils.ParseNumber(node.InnerXml);
                    }
                    else if (node.Name == "Type")
                    {
                        // A missing Type leaves -1 and an unreadable one becomes 0, as TryParse
                        // writes 0 on failure; either way the partner joins neither list.
                        int.TryParse(node.InnerXml, out type);
                    }
                }
                // An empty record code is rejected even when CompanyCode is also empty, so two
                // blanks never match.
                if (!string.IsNullOrEmpty(sirketKodu) && CompanyCode == sirketKodu)
                {
                    if (type == PartnerTypeOne)
                    {
                        typeOnePartners.Add(item);
                    }
                    else if (type == PartnerTypeTwo)
                    {
                        typeTwoPartners.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Returns a 7 by 2 table of label and value; a date never set prints as the short form of
        /// DateTime.MinValue in the current culture.
        /// </summary>
        public string[,] GetContactDetails()
        {
            try
            {
                return new string[,]
                {
                    {"Establishment Date", EstablishmentDate.ToShortDateString()},
                    {"Ipo Date", IpoDate.ToShortDateString()},
                    {"First Trade Date", FirstTradeDate.ToShortDateString()},
                    {"Phone", Phone},
                    {"Fax", Fax},
                    {"Address", Address},
                    {"Web", Web}
                };
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Board members come as one text block, exactly as read from the XML.
        /// </summary>
        public string[,] GetManagementInfo()
        {
            try
            {
                return new string[,]
                {
                    {"General Manager", GeneralManager},
                    {"Members Of Board", BoardMembers}
                };
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Two rows, the title and the registered capital, the latter kept as raw text from the
        /// XML.
        /// </summary>
        public string[,] GetCapitalInfo()
        {
            try
            {
                return new string[,]
                {
                    {"Title", Title},
                    {"Registred Capital", RegisteredCapital}, 
                };
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// The label cell is an empty string, so only the sector text carries meaning.
        /// </summary>
        public string[,] GetSectorInfo()
        {
            try
            {
                return new string[,]
                {
                    {"", Sector}
                };
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns a header row plus one row per partner, so two type-one partners give a 3 by 3
        /// array. A type other than PartnerTypeOne or PartnerTypeTwo returns null, and an empty
        /// list returns only the header row.
        /// </summary>
        public string[,] GetPartnerTable(int type)
        {
            try
            {
                string[,] result = null;
                List<Partner> items = null;
                if (type == PartnerTypeOne)
                {
                    items = typeOnePartners;
                }
                else if (type == PartnerTypeTwo)
                {
                    items = typeTwoPartners;
                }
                if (items != null)
                {
                    result = new string[items.Count + 1, 3];
                    result[0, 0] = "Name";
                    result[0, 1] = "Total Assets";
                    result[0, 2] = "%";
                    for (int i = 0; i < items.Count; i++)
                    {
                        result[i + 1, 0] = items[i].PartnerName;
                        // Numbers use the default ToString, so their format follows the current
                        // culture.
                        result[i + 1, 1] = items[i].TotalAssets.ToString();
                        result[i + 1, 2] = items[i].OwnershipPercent.ToString();
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }
        /// <summary>
        /// Values the Type element must hold for ParsePartner to keep a partner, and the only types
        /// GetPartnerTable accepts.
        /// </summary>
        public const int PartnerTypeOne = 1;
        public const int PartnerTypeTwo = 2;
    }
    /// <summary>
    /// One calendar row read from XML; text fields start empty and date fields stay
    /// DateTime.MinValue until a readable value arrives.
    /// </summary>
    public class CalendarRecord
    {
        public string calendarId = "";
        public DateTime Date;
        public DateTime TsiDate;
        public string Calendar = "";
        public string Status = "";
        public string ParentId = "";
        public DateTime LastUpdateDate;
        public int TsiInt;
        public string Visible = "";
        public string GroupId = "";
        public string SendStatus = "";
        public DateTime SendDate;
        public string Criteria = "";

        public CalendarRecord()
        {
        }

        /// <summary>
        /// Matches child elements by exact name, skipping unknown ones and keeping the last value
        /// of a repeated element.
        /// </summary>
        public void ParseCalendarRecord(XmlElement elem)
        {
            try
            {
                if (elem == null) return;
                for (int i = 0; i < elem.ChildNodes.Count; i++)
                {
                    XmlNode node = elem.ChildNodes[i];
                    if (node.Name == "intCID")
                    {
                        calendarId = node.InnerXml;
                    }
                    else if (node.Name == "dtmDate")
                    {
                        DateTime dtm = new DateTime();
                        if (DateTime.TryParse(node.InnerXml, out dtm))
                        {
                            Date = dtm;
                        }
                    }
                    else if (node.Name == "strTSI")
                    {
                        // An empty element leaves TsiDate untouched, as a failed TryParse would.
                        if (!string.IsNullOrEmpty(node.InnerXml))
                        {
                            DateTime dtm = new DateTime();
                            if (DateTime.TryParse(node.InnerXml, out dtm))
                            {
                                TsiDate = dtm;
                            }
                        }
                    }
                    else if (node.Name == "strCalendar")
                    {
                        Calendar = node.InnerXml;
                    }
                    else if (node.Name == "intStatus")
                    {
                        Status = node.InnerXml;
                    }
                    else if (node.Name == "intParentID")
                    {
                        ParentId = node.InnerXml;
                    }
                    else if (node.Name == "dtmLastUpdateDate")
                    {
                        DateTime dtm = new DateTime();
                        if (DateTime.TryParse(node.InnerXml, out dtm))
                        {
                            LastUpdateDate = dtm;
                        }
                    }
                    else if (node.Name == "intVisible")
                    {
                        Visible = node.InnerXml;
                    }
                    else if (node.Name == "intTSIInt")
                    {
                        int nm = 0;
                        // A non-integer value keeps TsiInt at its earlier value.
                        if (int.TryParse(node.InnerXml, out nm))
                        {
                            TsiInt = nm;
                        }
                    }
                    else if (node.Name == "intGroupID")
                    {
                        GroupId = node.InnerXml;
                    }
                    else if (node.Name == "intSendStatus")
                    {
                        SendStatus = node.InnerXml;
                    }
                    else if (node.Name == "dtmSendDate")
                    {
                        DateTime dtm = new DateTime();
                        if (DateTime.TryParse(node.InnerXml, out dtm))
                        {
                            SendDate = dtm;
                        }
                    }
                    else if (node.Name == "strKriter")
                    {
                        Criteria = node.InnerXml;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown; fields set before the failing element keep
                // their new values.
                Utils.LogException(ex);
            }
        }
    }
}
