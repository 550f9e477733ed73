using App.Messaging;
using com.TalnoNor.Trading.util;
using FieldModel;
using System;
using System.Collections.Generic;
using LorbeVik.Connection;

namespace TalnoNor.Messages
{
    /// <summary>
    /// Group entry type 67 inside ItemListMessage. Name comes from the field named
    /// FieldMdExchangeName.
    /// </summary>
    internal class ItemNameMessage : FieldSet
    {
        #region Constructor

        public ItemNameMessage()
            : base(67)
        { }

        public ItemNameMessage(BinaryBuffer buffer)
            : base(67, buffer)
        { }

        #endregion

        public string Name
        {
            get { return GetString(Schema.FieldMdExchangeName); }
        }
    }

    /// <summary>
    /// Type 68. Property names do not follow the schema field names, so check the field constant,
    /// not the property name, when mapping.
    /// </summary>
    internal class DetailedRecordMessage : FieldSet
    {
        public DetailedRecordMessage()
            : base(68)
        { }

        public DetailedRecordMessage(BinaryBuffer buffer)
            : base(68, buffer)
        { }

        public string Code
        {
            // Null when the field is absent, unlike GetString.
            get { return GetStringOrNull(Schema.Name); }
        }

        public long Id
        {
            get { return GetLong(Schema.TradableInstrumentId); }
        }

        public int Quantity
        {
            get { return GetInt(Schema.RouteId); }
        }

        public double Price
        {
            get { return GetDouble(Schema.FieldInterestChange); }
        }

        public int Rank
        {
            get { return GetInt(Schema.FieldBehavior); }
        }

        public double? StopPrice
        {
            // Null when the field is absent, so a missing stop price can be told apart from zero.
            get { return GetNullableDouble(Schema.LastPrice); }
        }

        public int Level
        {
            get { return this.GetValueAs<int>(Schema.InstrumentId); }
        }

        public int Depth
        {
            get { return this.GetValueAs<int>(Schema.FieldInstrumentTypeId); }
        }

        public string Comment
        {
            get { return this.GetValueAs<string>(Schema.FieldTradingExchange); }
        }

        public string Description
        {
            get { return GetStringOrNull(Schema.FieldMarketDataExchange); }
        }
    }

    internal class AlgorithmRangeMessage : FieldSet
    {
        #region Constructor

        public AlgorithmRangeMessage()
            : base(109)
        {
        }

        public AlgorithmRangeMessage(BinaryBuffer buffer)
            : base(109, buffer)
        {
        }

        #endregion

        /// <summary>
        /// The raw byte is cast to the enum; unknown values pass through unchecked.
        /// </summary>
        public com.TalnoNor.Trading.commons.cache.Algorithm.AlgorithmRangeType RangeType
        {
            get { return (com.TalnoNor.Trading.commons.cache.Algorithm.AlgorithmRangeType)GetByte(Schema.FieldTimeRangeType); }
        }

        public int RangeValue
        {
            get { return GetInt(Schema.FieldTimeRangeNumber); }
        }
    }

    internal class AckMessage : FieldSet
    {
        public AckMessage()
            : base(108)
        { }

        public AckMessage(BinaryBuffer buffer)
            : base(108, buffer)
        { }
    }

    internal class NotifyMessage : FieldSet
    {
        public NotifyMessage()
            : base(107)
        {
        }

        public NotifyMessage(BinaryBuffer buffer)
            : base(107, buffer)
        {
        }
    }

    /// <summary>
    /// Types 117 and 116 share the HeatmapGroupRecord layout and differ only in message id.
    /// </summary>
    internal class ControlRequest : HeatmapGroupRecord
    {
        public ControlRequest()
            : base(117)
        { }

        public ControlRequest(BinaryBuffer buffer)
            : base(117, buffer)
        { }
    }

    internal class ControlResponse : HeatmapGroupRecord
    {
        public ControlResponse()
            : base(116)
        { }

        public ControlResponse(BinaryBuffer buffer)
            : base(116, buffer)
        { }
    }

    internal class GroupListMessage : FieldSet
    {
        /// <summary>
        /// Group id 69 has to match GroupItemMessage's type.
        /// </summary>
        public List<GroupItemMessage> Entries
        {
            get { return this.GetGroups<GroupItemMessage>(69); }
        }

        public GroupListMessage()
            : base(101)
        { }

        public GroupListMessage(BinaryBuffer buffer)
            : base(101, buffer)
        { }
    }

    internal class GroupItemMessage : FieldSet
    {
        public GroupItemMessage()
            : base(69)
        { }

        public GroupItemMessage(BinaryBuffer buffer)
            : base(69, buffer)
        { }

        public long Id
        {
            get { return GetLong(Schema.TradableInstrumentId); }
        }

        public int Sequence
        {
            get { return GetInt(Schema.InstrumentId); }
        }

        public int SubSequence
        {
            get { return GetInt(Schema.FieldInstrumentTypeId); }
        }

        public string Symbol
        {
            get { return GetStringOrNull(Schema.Name); }
        }

        public int Qty
        {
            get { return GetInt(Schema.RouteId); }
        }

        /// <summary>
        /// Gets bid price.
        /// </summary>
        /// <value>Bid price.</value>
        public double Bid
        {
            get { return GetDouble(Schema.High); }
        }

        /// <summary>
        /// Gets ask price.
        /// </summary>
        /// <value>Ask price.</value>
        public double Ask
        {
            get { return GetDouble(Schema.Low); }
        }

        public double Last
        {
            get { return GetDouble(Schema.LastPrice); }
        }

        public double High
        {
            get { return GetDouble(Schema.LastSize); }
        }

        public DateTime Time
        {
            get { return GetDateTime(Schema.LastTradeDate); }
        }

        public double Low
        {
            get { return GetDouble(Schema.FieldInterestChange); }
        }

        public double Open
        {
            get { return GetDouble(Schema.FieldAbsoluteChange); }
        }

        public int Flags
        {
            get { return GetInt(Schema.FieldHighLowEvent); }
        }

        public string Currency
        {
            get { return GetStringOrNull(Schema.FieldMdExchangeName); }
        }

        public string Exchange
        {
            get { return GetStringOrNull(Schema.FieldTradingExchange); }
        }

        public double Spread
        {
            get { return GetDouble(Schema.VolumeTotal); }
        }
    }

    /// <summary>
    /// Type 103, with only a default constructor, so it cannot be read from a buffer through this
    /// class.
    /// </summary>
    internal class SummaryMessage : FieldSet
    {
        public SummaryMessage()
            : base(103)
        { }

        /// <summary>
        /// GetValueAs converts the stored field value to the requested type.
        /// </summary>
        public long Timestamp
        {
            get { return this.GetValueAs<long>(Schema.TradableInstrumentId); }
        }

        public int Priority
        {
            get { return this.GetValueAs<int>(Schema.FieldTradeRouteId); }
        }

        public string Label
        {
            get { return this.GetValueAs<string>(Schema.FieldInstrumentName); }
        }

        public int Index
        {
            get { return this.GetValueAs<int>(Schema.FieldInstrumentTypeId); }
        }

        public double Rate
        {
            get { return this.GetValueAs<double>(Schema.FieldPercent); }
        }

        public int Weight
        {
            get { return this.GetValueAs<int>(Schema.FieldMarketConsensusPercentType); }
        }

        public bool IsActive
        {
            get { return this.GetValueAs<bool>(Schema.FieldAlgorithmTopLongTopShortExpertChoice); }
        }
    }

    internal class RateMessage : FieldSet
    {
        public RateMessage()
            : base(58)
        { }

        public RateMessage(BinaryBuffer buffer)
            : base(58, buffer)
        { }

        public string Ticker
        {
            get { return GetString(Schema.Name); }
        }

        public double BidRate
        {
            get { return GetDouble(Schema.TotalQuantity); }
        }

        public double AskRate
        {
            get { return GetDouble(Schema.TotalQuantityForMarginAvailable); }
        }

        public OrderTypes.SwitchMode Side
        {
            // The raw byte is cast to the enum without a range check.
            get { return (OrderTypes.SwitchMode)GetByte(Schema.CalculationMethod); }
        }

        public double Mid
        {
            get { return GetDouble(Schema.TodayTradedQty); }
        }

        public byte Status
        {
            get { return GetByte(Schema.AssetTradingMode); }
        }
    }

    internal class DisplaySettingsMessage : FieldSet
    {
        public DisplaySettingsMessage()
            : base(50)
        { }

        public DisplaySettingsMessage(BinaryBuffer buffer)
            : base(50, buffer)
        { }

        public byte GetStyle()
        {
            return GetByte(Schema.ExerciseStyle);
        }

        public void SetStyle(byte style)
        {
            SetValue(Schema.ExerciseStyle, style);
        }

        /// <summary>
        /// Sets the format.
        /// </summary>
        /// <param name="format">The format.</param>
        public void SetFormat(string format)
        {
            SetValue(Schema.DateFormat, format);
        }

        /// <summary>
        /// Gets the format.
        /// </summary>
        public string GetFormat()
        {
            return GetString(Schema.DateFormat);
        }

        public void SetRounded(bool value)
        {
            SetValue(Schema.OptionsUseLongCp, value);
        }

        public bool GetRounded()
        {
            return GetBool(Schema.OptionsUseLongCp);
        }

        /// <summary>
        /// Gets the separator.
        /// </summary>
        public string GetSeparator()
        {
            return GetString(Schema.OptionsSeparator);
        }

        /// <summary>
        /// Sets the separator.
        /// </summary>
        /// <param name="separator">The separator.</param>
        public void SetSeparator(string separator)
        {
            SetValue(Schema.OptionsSeparator, separator);
        }

        public void SetNegative(bool value)
        {
            SetValue(Schema.OptionsUseDesc, value);
        }

        public bool GetNegative()
        {
            return GetBool(Schema.OptionsUseDesc);
        }
    }

    /// <summary>
    /// Type 30. Sorting puts Primary nodes first and Backup nodes last.
    /// </summary>
    internal class ClusterNodeGroup : FieldSet, IComparable
    {
        public ClusterNodeGroup()
            : base(30)
        {
        }

        public ClusterNodeGroup(BinaryBuffer buffer)
            : base(30, buffer)
        {
        }

        public int GetNodeId()
        {
            return GetInt(Schema.NodeId);
        }

        public bool IsPrimary()
        {
            return GetBool(Schema.NodeReportable);
        }

        public ServerConnectionMode GetConnectionMode()
        {
            return (ServerConnectionMode)GetInt(Schema.ConnectionMode);
        }

        /// <summary>
        /// Group id 12 holds one address entry per transport.
        /// </summary>
        public List<DescriptionFields> GetNodes()
        {
            return this.GetGroups<DescriptionFields>(12);
        }

        /// <summary>
        /// Tries the exact transport first, then the fallback; logs and returns null when a node
        /// has no usable address.
        /// </summary>
        public string GetUrl(bool useSSL)
        {
            string url = FindUrl(useSSL);

            if (!string.IsNullOrEmpty(url)) { return url; }

            url = FindFallbackUrl(useSSL);

            if (!string.IsNullOrEmpty(url)) { return url; }

            Utils.Log("Node ID='{0}' hasn't any URL for '{1}' mode ", GetNodeId(), useSSL ? "Secure" : "Non-secure");

            return null;
        }

        public string FindUrl(bool useSSL)
        {
            List<DescriptionFields> urls = GetNodes();

            foreach (DescriptionFields url in urls)
            {
                // Sequence number 1 marks the secure address and 0 the plain one. An entry without
                // a protocol field is accepted for either mode.
                if ((useSSL && url.GetSequenceNumber() == 1) ||
                   (!useSSL && url.GetSequenceNumber() == 0))
                {
                    return url.GetDescription();
                }
            }

            foreach (DescriptionFields url in urls)
            {
                if (!url.HasField(Schema.AddressProtocol))
                {
                    return url.GetDescription();
                }
            }

            return null;
        }

        public string FindFallbackUrl(bool useSSL)
        {
            List<DescriptionFields> urls = GetNodes();

            foreach (DescriptionFields url in urls)
            {
                // In secure mode the plain address is the last resort; in plain mode there is no
                // fallback.
                if (useSSL && url.GetSequenceNumber() == 0)
                {
                    return url.GetDescription();
                }
            }

            return null;
        }

        public int CompareTo(object obj)
        {
            return CompareWith(obj as ClusterNodeGroup);
        }

        public int CompareWith(ClusterNodeGroup clusterNodeGroup)
        {
            // A null or non-node argument sorts after this node.
            if (clusterNodeGroup == null)
            {
                return -1;
            }

            ServerConnectionMode thisNodeMode = GetConnectionMode();
            ServerConnectionMode compNodeMode = clusterNodeGroup.GetConnectionMode();

            if (thisNodeMode == compNodeMode)
            {
                return 0;
            }

            // Equal modes compare as 0. Backup is always last and Primary first; any other pair is
            // ordered against Primary only.
            if (thisNodeMode == ServerConnectionMode.Backup)
            {
                return 1;
            }

            if (thisNodeMode == ServerConnectionMode.Primary)
            {
                return -1;
            }

            if (compNodeMode == ServerConnectionMode.Primary)
            {
                return 1;
            }

            return -1;
        }

        public override string ToString()
        {
            return string.Format("ClusterNodeGroup::{0}(ssl)::{1}(non ssl)::{2}::{3} (node id)", FindUrl(true),
            FindUrl(false), GetConnectionMode().ToString(), GetNodeId());
        }
    }

    internal class ServerGroupMessage : FieldSet
    {
        public string Host
        {
            get { return this.GetValueAs<string>(Schema.FieldTitle); }
        }

        public string Address
        {
            get { return this.GetValueAs<string>(Schema.FieldTooltip); }
        }

        public string Region
        {
            get { return this.GetValueAs<string>(Schema.FieldUrl); }
        }

        public byte Order
        {
            get { return this.GetValueAs<byte>(Schema.FieldBrokerMessageResponseType); }
        }

        /// <summary>
        /// Group id 63 nests SymbolNames entries for this server group.
        /// </summary>
        public List<SymbolNames> Nodes
        {
            get { return this.GetGroups<SymbolNames>(63); }
        }

        /// <summary>
        /// Type 111.
        /// </summary>
        public ServerGroupMessage()
            : base(111)
        { }

        public ServerGroupMessage(BinaryBuffer buffer)
            : base(111, buffer)
        { }
    }

    internal class SessionInfoMessage : FieldSet
    {
        public DateTime StartTime
        {
            get { return this.GetValueAs<DateTime>(Schema.FieldAnnouncementDate); }
        }

        public DateTime EndTime
        {
            get { return this.GetValueAs<DateTime>(Schema.FieldDeclarationDate); }
        }

        public DateTime OpenTime
        {
            get { return this.GetValueAs<DateTime>(Schema.FieldRecordDate); }
        }

        public DateTime CloseTime
        {
            get { return this.GetValueAs<DateTime>(Schema.FieldExDate); }
        }

        public DateTime ExpiryTime
        {
            get { return this.GetValueAs<DateTime>(Schema.FieldPaymentDate); }
        }

        /// <summary>
        /// A nullable type is requested so a missing price reads as null rather than zero.
        /// </summary>
        public double? LimitPrice
        {
            get { return this.GetValueAs<double?>(Schema.Amount); }
        }

        public string Title
        {
            get { return this.GetValueAs<string>(Schema.FieldUnit); }
        }

        public string Label
        {
            get { return this.GetValueAs<string>(Schema.Name); }
        }

        public string Summary
        {
            get { return this.GetValueAs<string>(Schema.Description); }
        }

        public long Sequence
        {
            get { return this.GetValueAs<long>(Schema.TradableInstrumentId); }
        }

        public string Reference
        {
            get { return this.GetValueAs<string>(Schema.FieldTradingExchange); }
        }

        public byte Kind
        {
            get { return this.GetValueAs<byte>(Schema.Type); }
        }

        public int Count
        {
            get { return this.GetValueAs<int>(Schema.FieldCountryId); }
        }

        public double? Amount
        {
            get { return this.GetValueAs<double?>(Schema.FieldTaxationDetailRate); }
        }

        /// <summary>
        /// Type 102.
        /// </summary>
        public SessionInfoMessage()
            : base(102)
        { }

        public SessionInfoMessage(BinaryBuffer buffer)
            : base(102, buffer)
        { }
    }

    internal class DocumentMessage : FieldSet
    {
        public DocumentMessage()
            : base(92)
        { }

        public DocumentMessage(BinaryBuffer buffer)
            : base(92, buffer)
        { }

        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        /// <value>The document id.</value>
        private int DocumentId
        {
            get { return GetInt(Schema.FieldDocumentId); }
            set { SetInt(Schema.FieldDocumentId, value); }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        private string Name
        {
            get { return GetString(Schema.Name); }
            set { SetString(Schema.Name, value); }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        private string Content
        {
            get { return GetString(Schema.FieldDocumentContent); }
            set { SetString(Schema.FieldDocumentContent, value); }
        }

        public EntitlementSubscriptions.ContentItem ToDocument()
        {
            return new EntitlementSubscriptions.ContentItem(DocumentId,
                Name, Content);
        }

        #region Construct

        /// <summary>
        /// Creates the specified document id.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <param name="name">The name.</param>
        /// <param name="content">The content.</param>
        /// <returns>The document message.</returns>
        public static DocumentMessage Create(int documentId, string name, string content)
        {
            DocumentMessage request = new DocumentMessage();
            request.DocumentId = documentId;
            request.Name = name;
            request.Content = content;
            return request;
        }
        #endregion
    }
}
