/*
 * Holds one feed's execution settings, including account and route overrides, an instrument list,
 * a mapping string, quantity scaling, a DefaultTif code and loss limits. ToXml and LoadFromXml map
 * the fields to attributes of a SygnalFeedSettings element. Clone and CopyFrom duplicate the same
 * set of fields and leave Id and Enabled out. FeedSettingsCollection stores instances by id and
 * uses CopyFrom to push one template onto every entry.
 */
using System;
using System.Xml;

namespace TradeHistory
{
    public class SygnalFeedSettings : ICloneable
    {
        /// <summary>
        /// LoadFromXml keeps a field's initial value when its attribute is missing, so an element
        /// without AutoConfirmSygnalExecution still loads as true.
        /// </summary>
        public bool AutoConfirmSygnalExecution = true;
        public string Id;

        public string UseSpecificAccount;
        /// <summary>
        /// Empty rather than null by default; ToXml fills this attribute only when the value is not
        /// null.
        /// </summary>
        public string UseSpecificRoute = "";

        private string _InstrumentsList;
        public bool InstrumentListInclude;

        public bool Enabled;
        public bool Active;

        public bool UseMaping;
        private string _MapingString = string.Empty;
        /// <summary>
        /// Starts at 1 with UseQtyCoefficient true, so an element missing both loads with a
        /// coefficient of 1 in use.
        /// </summary>
        public double QtyCoefficient = 1;
        public bool UseQtyCoefficient = true;
        public double QtyFixedValue;
        public bool UseQtyFixedValue;

        /// <summary>
        /// Starts at 10011, one of the three values the DefaultTif setter accepts.
        /// </summary>
        private int _defaultTif = 10011;

        public bool UseMaxDayLoss;
        public bool UseMaxPositionLoss;
        public double MaxPositionLoss;
        public double MaxDayLoss;

        public OrderKind MaxPositionLossType;
        public OrderKind MaxDayLossType;

        public string InstrumentsList
        {
            get { return _InstrumentsList; }
            set { _InstrumentsList = value; }
        }

        public string MapingString
        {
            get { return _MapingString; }
            set { _MapingString = value; }
        }

        public int DefaultTif
        {
            get { return _defaultTif; }
            set
            {
                // Any other value is ignored without error, so assigning 5 keeps the previous
                // value. This applies to values read by LoadFromXml as well.
                if (value == 10011 || value == 10008 || 
                    value == 10010)
                {
                    _defaultTif = value;
                }
            }
        }

        #region ICloneable Members

        /// <summary>
        /// The clone has a null Id and Enabled false, because neither is copied; its string fields
        /// refer to the same immutable strings as the source.
        /// </summary>
        public object Clone()
        {
            return new SygnalFeedSettings()
            {
                AutoConfirmSygnalExecution = AutoConfirmSygnalExecution,
                UseSpecificAccount = UseSpecificAccount,
                UseSpecificRoute = UseSpecificRoute,
                InstrumentsList = InstrumentsList,
                InstrumentListInclude = InstrumentListInclude,                
                Active = Active,
                UseMaping = UseMaping,
                MapingString = MapingString,
                QtyCoefficient = QtyCoefficient,
                QtyFixedValue = QtyFixedValue,
                UseQtyCoefficient = UseQtyCoefficient,
                UseQtyFixedValue = UseQtyFixedValue,
                DefaultTif = DefaultTif,
                UseMaxDayLoss = UseMaxDayLoss,
                UseMaxPositionLoss = UseMaxPositionLoss,
                MaxDayLoss = MaxDayLoss,
                MaxPositionLoss = MaxPositionLoss,
                MaxDayLossType = MaxDayLossType,
                MaxPositionLossType = MaxPositionLossType
            };
        }

        /// <summary>
        /// Copies the same fields as Clone into this instance but keeps Id and Enabled. After
        /// ApplyDefaults, each entry in FeedSettingsCollection therefore keeps its own key and
        /// enabled state. A null argument changes nothing.
        /// </summary>
        public void CopyFrom(SygnalFeedSettings sett)
        {
            if (sett == null)
                return;

            AutoConfirmSygnalExecution = sett.AutoConfirmSygnalExecution;
            UseSpecificAccount = sett.UseSpecificAccount;
            UseSpecificRoute = sett.UseSpecificRoute;
            InstrumentListInclude = sett.InstrumentListInclude;
            InstrumentsList = sett.InstrumentsList;
            Active = sett.Active;
            UseMaping = sett.UseMaping;
            MapingString = sett.MapingString;
            QtyCoefficient = sett.QtyCoefficient;
            UseQtyCoefficient = sett.UseQtyCoefficient;
            QtyFixedValue = sett.QtyFixedValue;
            UseQtyFixedValue = sett.UseQtyFixedValue;
            // Goes through the DefaultTif setter; the source's value already passed that setter,
            // so it is always accepted.
            DefaultTif = sett.DefaultTif;
            UseMaxDayLoss = sett.UseMaxDayLoss;
            UseMaxPositionLoss = sett.UseMaxPositionLoss;
            MaxDayLoss = sett.MaxDayLoss;
            MaxPositionLoss = sett.MaxPositionLoss;
            MaxDayLossType = sett.MaxDayLossType;
            MaxPositionLossType = sett.MaxPositionLossType;
        }

        #endregion

        /// <summary>
        /// Every attribute is created first and filled afterwards. An attribute that is never given
        /// a value, such as UseSpecificRoute when it is null, still appears with an empty value.
        /// </summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement v;

            v = doc.CreateElement("SygnalFeedSettings");
            v.Attributes.Append(doc.CreateAttribute("id"));
            v.Attributes.Append(doc.CreateAttribute("Enabled"));
            v.Attributes.Append(doc.CreateAttribute("Active"));
            v.Attributes.Append(doc.CreateAttribute("AutoConfirmSygnalExecution"));
            v.Attributes.Append(doc.CreateAttribute("UseSpecificAccount"));
            v.Attributes.Append(doc.CreateAttribute("UseSpecificRoute"));
            v.Attributes.Append(doc.CreateAttribute("InstrumentsList"));
            v.Attributes.Append(doc.CreateAttribute("InstrumentListInclude"));
            v.Attributes.Append(doc.CreateAttribute("UseMaping"));
            v.Attributes.Append(doc.CreateAttribute("MapingString"));
            v.Attributes.Append(doc.CreateAttribute("qtyCoefficient"));
            v.Attributes.Append(doc.CreateAttribute("qtyFixedValue"));
            v.Attributes.Append(doc.CreateAttribute("useQtyCoefficient"));
            v.Attributes.Append(doc.CreateAttribute("useQtyFixedValue"));
            v.Attributes.Append(doc.CreateAttribute("defaultTif"));
            v.Attributes.Append(doc.CreateAttribute("useMaxDayLoss"));
            v.Attributes.Append(doc.CreateAttribute("useMaxPositionLoss"));
            v.Attributes.Append(doc.CreateAttribute("useTradeonlyIntraday"));
            v.Attributes.Append(doc.CreateAttribute("MaxDayLoss"));
            v.Attributes.Append(doc.CreateAttribute("MaxPositionLoss"));
            v.Attributes.Append(doc.CreateAttribute("MaxDayLossType"));
            v.Attributes.Append(doc.CreateAttribute("MaxPositionLossType"));

            v.Attributes["id"].Value = Id;
            v.Attributes["Enabled"].Value = Enabled.ToString();
            v.Attributes["Active"].Value = Active.ToString();
            v.Attributes["AutoConfirmSygnalExecution"].Value = AutoConfirmSygnalExecution.ToString();
            v.Attributes["UseSpecificAccount"].Value = UseSpecificAccount;
            if (UseSpecificRoute != null)
            {
                v.Attributes["UseSpecificRoute"].Value = UseSpecificRoute;
            }
            v.Attributes["InstrumentsList"].Value = InstrumentsList;
            v.Attributes["InstrumentListInclude"].Value = InstrumentListInclude.ToString();
            v.Attributes["UseMaping"].Value = UseMaping.ToString();
            v.Attributes["MapingString"].Value = MapingString;
            // double.ToString here and double.Parse in LoadFromXml both use the current culture,
            // so a value written under one culture may fail to parse under another.
            v.Attributes["qtyCoefficient"].Value = QtyCoefficient.ToString();
            v.Attributes["qtyFixedValue"].Value = QtyFixedValue.ToString();
            v.Attributes["useQtyCoefficient"].Value = UseQtyCoefficient.ToString();
            v.Attributes["useQtyFixedValue"].Value = UseQtyFixedValue.ToString();
            v.Attributes["defaultTif"].Value = DefaultTif.ToString();
            v.Attributes["useMaxDayLoss"].Value = UseMaxDayLoss.ToString();
            v.Attributes["useMaxPositionLoss"].Value = UseMaxPositionLoss.ToString();
            v.Attributes["MaxDayLoss"].Value = MaxDayLoss.ToString();
            v.Attributes["MaxPositionLoss"].Value = MaxPositionLoss.ToString();
            // Enums are stored as their integer values and cast back on load, so renumbering
            // OrderKind members changes what stored settings mean.
            v.Attributes["MaxDayLossType"].Value = ((int)MaxDayLossType).ToString();
            v.Attributes["MaxPositionLossType"].Value = ((int)MaxPositionLossType).ToString();
     
            return v;
        }

        /// <summary>
        /// Reads only the attributes that are present, so loading into an instance that already has
        /// values merges rather than resets. Id is not read here; FeedSettingsCollection sets it
        /// from the same element. A malformed bool or number throws out of this method, and
        /// FeedSettingsCollection.Load turns that into a false result.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            if (node.Attributes["AutoConfirmSygnalExecution"] != null)
            {
                AutoConfirmSygnalExecution = bool.Parse(node.Attributes["AutoConfirmSygnalExecution"].Value);
            }
            if (node.Attributes["UseSpecificAccount"] != null)
            {
                UseSpecificAccount = node.Attributes["UseSpecificAccount"].Value;
            }
            if (node.Attributes["UseSpecificRoute"] != null)
            {
                UseSpecificRoute = node.Attributes["UseSpecificRoute"].Value;
            }
            if (node.Attributes["InstrumentsList"] != null)
            {
                InstrumentsList = node.Attributes["InstrumentsList"].Value;
            }
            if (node.Attributes["InstrumentListInclude"] != null)
            {
                InstrumentListInclude = bool.Parse(node.Attributes["InstrumentListInclude"].Value);
            }
            if (node.Attributes["Enabled"] != null)
            {
                Enabled = bool.Parse(node.Attributes["Enabled"].Value);
            }
            if (node.Attributes["Active"] != null)
            {
                Active = bool.Parse(node.Attributes["Active"].Value);
            }
            if (node.Attributes["UseMaping"] != null)
            {
                UseMaping = bool.Parse(node.Attributes["UseMaping"].Value);
            }
            if (node.Attributes["MapingString"] != null)
            {
                MapingString = node.Attributes["MapingString"].Value;
            }
            if (node.Attributes["qtyCoefficient"] != null)
            {
                QtyCoefficient = double.Parse(node.Attributes["qtyCoefficient"].Value);
            }
            if (node.Attributes["qtyFixedValue"] != null)
            {
                QtyFixedValue = double.Parse(node.Attributes["qtyFixedValue"].Value);
            }
            if (node.Attributes["useQtyCoefficient"] != null)
            {
                UseQtyCoefficient = bool.Parse(node.Attributes["useQtyCoefficient"].Value);
            }
            if (node.Attributes["useQtyFixedValue"] != null)
            {
                UseQtyFixedValue = bool.Parse(node.Attributes["useQtyFixedValue"].Value);
            }
            if (node.Attributes["defaultTif"] != null)
            {
                // An integer outside the three accepted codes parses but is dropped by the setter,
                // so a new instance keeps 10011.
                DefaultTif = int.Parse(node.Attributes["defaultTif"].Value);
            }
            if (node.Attributes["useMaxDayLoss"] != null)
            {
                UseMaxDayLoss = bool.Parse(node.Attributes["useMaxDayLoss"].Value);
            }
            if (node.Attributes["useMaxPositionLoss"] != null)
            {
                UseMaxPositionLoss = bool.Parse(node.Attributes["useMaxPositionLoss"].Value);
            }
            if (node.Attributes["MaxDayLoss"] != null)
            {
                MaxDayLoss = double.Parse(node.Attributes["MaxDayLoss"].Value);
            }
            if (node.Attributes["MaxPositionLoss"] != null)
            {
                MaxPositionLoss = double.Parse(node.Attributes["MaxPositionLoss"].Value);
            }
            if (node.Attributes["MaxDayLossType"] != null)
            {
                // The integer is cast without a range check, so a number that is no defined
                // OrderKind member is kept as it is.
                MaxDayLossType = (OrderKind)int.Parse(node.Attributes["MaxDayLossType"].Value);
            }
            if (node.Attributes["MaxPositionLossType"] != null)
            {
                MaxPositionLossType = (OrderKind)int.Parse(node.Attributes["MaxPositionLossType"].Value);
            }       
        }
    }
}
