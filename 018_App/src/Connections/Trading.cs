/*
 * Defines the message objects exchanged with a trading server, plus a small family of immutable
 * dated result values. Every message derives from the abstract TerminalMessage, which holds the
 * fields common to all messages: account, request id, batch flags, description, the raw source
 * message, any child messages and the endpoint. Each subclass overrides Code with one fixed
 * MessageType2 value, so a message's kind comes from its class and not from any field. Some
 * subclasses take their data through a constructor and keep it behind private setters, while
 * others are filled through public or internal setters after construction. The result types build
 * a chain DatedResult → AmountResult or PercentResult → BestWorstResult or TradableRouteResult,
 * and ResultSummary groups an average with a best and a worst result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.message;
using App.Alerts;
using TradeHistory;
using Charting2;
using HistoryRequests2;
using App.Portfolio;
using OrderTypes;
using App.Messages;
using LorbeVik.Cache.Instruments;
using IOrderTicket = Trading.Orders.IOrderTicket;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.TradingIdeas;

namespace Connections
{
    /// <summary>
    /// Carries a title and a numeric handle, both freely settable; neither has a default beyond
    /// null and zero.
    /// </summary>
    public class SessionRequest : TerminalMessage
    {
        private string title;
        private long handle;

        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.SessionRequest;

        public string Title
        {
            get => title;
            set => title = value;
        }

        public long Handle
        {
            get => handle;
            set => handle = value;
        }
    }

    public abstract partial class TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public abstract MessageType2 Code { get; }
        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        public string AccountId { get; set; }
        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        public string RequestId { get; set; }
        public bool IsLast { get; set; }
        public int Sequence { get; set; }

        public string Description { get; set; }

        public Message SourceMessage { get; set; }

        /// <summary>
        /// This has no initializer, so it stays null until a caller assigns a list; code that reads
        /// it must handle null.
        /// </summary>
        public List<Message> ChildMessages { get; set; }

        public ServerEndpoint Endpoint { get; set; }
    }

    /// <summary>
    /// Address and SSL flag are set once in the constructor and are read-only afterwards, because
    /// the setters are private; the address is stored as given, with no checks.
    /// </summary>
    public class ServerEndpoint
    {
        public string Address { get; private set; }
        public bool UseSsl { get; private set; }

        public ServerEndpoint(string address, bool useSSL)
        {
            this.Address = address;
            this.UseSsl = useSSL;
        }
    }

    /// <summary>
    /// The two dates are not checked against each other, so StartDate may come after EndDate, and
    /// an unset date stays DateTime.MinValue.
    /// </summary>
    public class DateRangeRequest : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.DownloadActiveIdeas;

        /// <summary>
        /// Дата запроса начала периода
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Дата запроса окончания периода
        /// </summary>
        public DateTime EndDate { get; set; }
    }

    public class DataBatch : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.DownloadCommandResultMessage;

        public IOrderTicket[] Records { get; set; }

        /// <summary>
        /// As a byte, Level only holds values from 0 to 255.
        /// </summary>
        public byte Level { get; set; }

        public PriceRange Report { get; set; }
    }

    /// <summary>
    /// The constructor requires the output message, but the public setter lets it be replaced or
    /// set to null later.
    /// </summary>
    public class OutputEnvelope : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.DownloadICCalcResult;

        public MetadataControlMessage OutputMessage { get; set; }

        public OutputEnvelope(MetadataControlMessage outputMessage)
        {
            this.OutputMessage = outputMessage;
        }
    }

    public class ProductOrder : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.GetLastSignal;

        public string Symbol { get; set; }

        public ProductType ProductKind { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// The account that holds the position.
        /// </summary>
        public string azez { get; set; }
    }

    /// <summary>
    /// All query criteria have internal setters, so only code in the same assembly can fill them.
    /// The nullable IsActive and Level let "not specified" (null) differ from false or zero.
    /// </summary>
    public class InstrumentQuery : TerminalMessage
    {
        private bool? isActive;
        public bool? IsActive
        {
            get => isActive;
            internal set => isActive = value;
        }

        private string filter;
        public string Filter
        {
            get => filter;
            // The setter stores the value first, then strips at most one leading "[" and one
            // trailing "]". For example, "[ABC]" becomes "ABC", "[[x]]" becomes "[x]", and "["
            // becomes "", because after the first removal the string no longer ends with "]".
            internal set
            {
                filter = value;
                // Null and empty strings are stored unchanged, since StartsWith and EndsWith are
                // never called on them.
                if (!string.IsNullOrEmpty(filter))
                {
                    filter = filter.StartsWith("[") ? filter.Remove(0, 1) : filter;
                    // This step runs on the already shortened string, so its length is taken after
                    // the leading bracket is gone.
                    filter = filter.EndsWith("]") ? filter.Remove(filter.Length - 1, 1) : filter;
                }
            }
        }

        private List<string> names;
        public List<string> Names
        {
            get => names;
            internal set => names = value;
        }

        private List<InstrumentTypeEnum> instrumentTypes;
        public List<InstrumentTypeEnum> InstrumentTypes
        {
            get => instrumentTypes;
            internal set => instrumentTypes = value;
        }

        private byte? level;
        public byte? Level
        {
            get => level;
            internal set => level = value;
        }

        private string exchange;
        public string Exchange
        {
            get => exchange;
            internal set => exchange = value;
        }

        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.SubscribeMessage;

        private InstrumentListResponse2 info;
        /// <summary>
        /// Unlike the query criteria above, this has a public setter, so any caller can attach the
        /// response data.
        /// </summary>
        public InstrumentListResponse2 Info
        {
            get => info;
            set => info = value;
        }
    }

    public class TextMessage : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.GetSessionsOnOtherInstance;

        private string text;
        public string Text
        {
            get => text;
            set => text = value;
        }
    }

    /// <summary>
    /// Has no data of its own; only the inherited fields and the fixed Code are sent.
    /// </summary>
    public class HeartbeatMessage2 : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.TradingModelReviewMessage;
    }

    public class AuthMessage : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.GetOrdersWithCustomerOrderId;

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    public class BalanceMessage : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.GetRiskLevelMessage;

        public double Amount { get; set; }
    }

    /// <summary>
    /// The constructor takes systemId before modelId; swapping the arguments compiles silently
    /// because both are int.
    /// </summary>
    public class SystemModelMessage : TerminalMessage
    {
        private int modelId;
        private int systemId;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.SubscribeModelMessage;

        /// <summary>
        /// Идентификатор торговой системы
        /// </summary>
        public int ModelId
        {
            get => modelId;
            private set => modelId = value;
        }

        /// <summary>
        /// Идентификатор торгового счета
        /// </summary>
        public int SystemId
        {
            get => systemId;
            private set => systemId = value;
        }

        public SystemModelMessage(int systemId, int modelId)
        {
            // The constructor writes the backing fields directly, and the private setters give the
            // same effect, so both ids are fixed after construction.
            this.systemId = systemId;
            this.modelId = modelId;
        }
    }

    /// <summary>
    /// The description is kept in Description2, a separate property from the inherited Description,
    /// which the constructor leaves unset.
    /// </summary>
    public class SystemInfo : TerminalMessage
    {
        private int systemId;
        private string name;
        private string description;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.CreateCatalogueMessage;

        /// <summary>
        /// Идентификатор торговой системы
        /// </summary>
        public int SystemId
        {
            get => systemId;
            private set => systemId = value;
        }

        /// <summary>
        /// Наименование торгового счета
        /// </summary>
        public string Name
        {
            get => name;
            private set => name = value;
        }

        /// <summary>
        /// Описание торгового счета
        /// </summary>
        public string Description2
        {
            get => description;
            private set => description = value;
        }

        public SystemInfo(int systemId, string name, string description)
        {
            this.SystemId = systemId;
            this.Name = name;
            this.Description2 = description;
        }
    }

    /// <summary>
    /// Collects two separate lists: model groups and responses that hold generated orders. Both can
    /// only be added to, never removed from, and duplicates are kept.
    /// </summary>
    public class GroupRegistry : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.DownloadStatisticsMessage;

        private readonly List<ModelGroup> groups = new List<ModelGroup>();

        public GroupRegistry()
        {
        }

        public void AddGroup(ModelGroup group)
        {
            groups.Add(group);
        }

        public List<ModelGroup> GetGroups()
        {
            // A new list is returned, so callers can change it without touching the registry's own
            // list; the ModelGroup objects inside are still shared.
            return new List<ModelGroup>(groups);
        }

        private readonly List<PortfolioGeneratedOrdersResponse> itemGroups = new List<PortfolioGeneratedOrdersResponse>();

        public void AddItemGroup(PortfolioGeneratedOrdersResponse group)
        {
            itemGroups.Add(group);
        }

        public List<GeneratedOrder> GetItems()
        {
            // Flattens the orders of every added response in insertion order. For example,
            // responses holding 2 and 3 orders give one list of 5. Each added response and its
            // Orders must be non-null, or SelectMany throws when the list is built.
            return itemGroups.SelectMany(x => x.Orders).ToList();
        }
    }

    /// <summary>
    /// Pairs a model id with an account id; both are fixed by the constructor.
    /// </summary>
    public class ModelGroup
    {
        private string accountId;
        private int modelId;

        public ModelGroup(int modelId, string accountId)
        {
            this.ModelId = modelId;
            this.AccountId = accountId;
        }

        public string AccountId
        {
            get => accountId;
            private set => accountId = value;
        }

        public int ModelId
        {
            get => modelId;
            private set => modelId = value;
        }

        /// <summary>
        /// ReplyCode and NoticeCode are constants and return the same values for every instance,
        /// whatever ids it holds.
        /// </summary>
        public int ReplyCode => 10031;

        public int NoticeCode => 10011;
    }

    public class ModelMessage : TerminalMessage
    {
        /// <summary>
        /// The snapshot is set only by the constructor, because the setter is private.
        /// </summary>
        private PortfolioSnapshot model;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.DeleteCatalogueMessage;

        /// <summary>
        /// Модель
        /// </summary>
        public PortfolioSnapshot Model
        {
            get => model;
            private set => model = value;
        }

        public ModelMessage(PortfolioSnapshot model)
        {
            this.Model = model;
        }
    }

    /// <summary>
    /// Only the inherited fields and the fixed Code are sent.
    /// </summary>
    public class EmptyMessage : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.ICmdGetInstrumentCatalogue;
    }

    public partial class PortfolioStatisticsRequest : TerminalMessage
    {
        /// <summary>
        /// The type and the time range are fixed by the chosen constructor. Null start and end
        /// times mean no range was given.
        /// </summary>
        private PortfolioStatisticsType statisticsType;
        private DateTime? startTime;
        private DateTime? endTime;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.PortfolioStatisticsMessage;

        public PortfolioStatisticsType StatisticsType
        {
            get => statisticsType;
            private set => statisticsType = value;
        }

        public DateTime? StartTime
        {
            get => startTime;
            private set => startTime = value;
        }

        public DateTime? EndTime
        {
            get => endTime;
            private set => endTime = value;
        }

        /// <summary>
        /// Unlike the other fields, this is publicly settable and untyped, so readers must know
        /// what to cast it to.
        /// </summary>
        private object payload;
        public object Payload
        {
            get => payload;
            set => payload = value;
        }

        /// <summary>
        /// The DateTime arguments are stored as nullable values, so a request built here always has
        /// both times set.
        /// </summary>
        public PortfolioStatisticsRequest(string accountId, PortfolioStatisticsType type, DateTime startTime, DateTime endTime)
        {
            this.AccountId = accountId;
            this.StatisticsType = type;
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public PortfolioStatisticsRequest(string accountId, PortfolioStatisticsType type)
        {
            this.AccountId = accountId;
            this.StatisticsType = type;
            // Setting these to null explicitly marks a request with no time range; the fields
            // would be null anyway by default.
            this.StartTime = null;
            this.EndTime = null;
        }
    }

    /// <summary>
    /// All four values are readonly fields set once in the constructor, so a summary cannot change
    /// after it is built.
    /// </summary>
    public class ResultSummary
    {
        public readonly double AveragePercent;
        public readonly double AverageAmount;
        public readonly BestWorstResult BestResult;
        public readonly BestWorstResult WorstResult;

        public ResultSummary(double averagePercent, double averageAmount, BestWorstResult bestResult, BestWorstResult worstResult)
        {
            this.AveragePercent = averagePercent;
            this.AverageAmount = averageAmount;
            this.BestResult = bestResult;
            this.WorstResult = worstResult;
        }
    }

    /// <summary>
    /// The constructor passes date and percent up the chain: PercentResult stores Percent and
    /// DatedResult stores Date. This class then adds the tradable and route ids.
    /// </summary>
    public class TradableRouteResult : PercentResult
    {
        public readonly long TradableId;
        public readonly int RouteId;

        public TradableRouteResult(DateTime date, double percent, long tradableId, int routeId) : base(date, percent)
        {
            this.TradableId = tradableId;
            this.RouteId = routeId;
        }
    }

    /// <summary>
    /// Adds its own Percent field on top of AmountResult. It does not derive from PercentResult, so
    /// a BestWorstResult cannot be used where a PercentResult is expected. For example, new
    /// BestWorstResult(d, 5.0, 120.0) holds Date d, Amount 120.0 and Percent 5.0.
    /// </summary>
    public class BestWorstResult : AmountResult
    {
        public readonly double Percent;

        public BestWorstResult(DateTime date, double percent, double amount) : base(date, amount)
        {
            this.Percent = percent;
        }
    }

    public class AmountResult : DatedResult
    {
        public readonly double Amount;

        public AmountResult(DateTime date, double amount) : base(date)
        {
            this.Amount = amount;
        }
    }

    public class PercentResult : DatedResult
    {
        public readonly double Percent;

        public PercentResult(DateTime date, double percent) : base(date)
        {
            this.Percent = percent;
        }
    }

    /// <summary>
    /// The protected constructor means only subclasses can create instances, and Date is fixed at
    /// creation.
    /// </summary>
    public abstract class DatedResult
    {
        public readonly DateTime Date;

        protected DatedResult(DateTime date)
        {
            this.Date = date;
        }
    }

    /// <summary>
    /// The constructor takes systemId, modelId, accountId and status in that order. AccountId goes
    /// to the inherited property, which stays publicly settable, unlike the other three.
    /// </summary>
    public class AccountStatusMessage : TerminalMessage
    {
        private int modelId;
        private int systemId;
        private AccountStatus accountStatus;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.ModifyFiltersSignalMessage;

        /// <summary>
        /// Идентификатор модели
        /// </summary>
        public int ModelId
        {
            get => modelId;
            private set => modelId = value;
        }

        public int SystemId
        {
            get => systemId;
            private set => systemId = value;
        }

        public AccountStatus AccountStatus
        {
            get => accountStatus;
            private set => accountStatus = value;
        }

        public AccountStatusMessage(int systemId, int modelId, string accountId, AccountStatus accountStatus)
        {
            this.AccountId = accountId;
            this.ModelId = modelId;
            this.SystemId = systemId;
            this.AccountStatus = accountStatus;
        }
    }

    /// <summary>
    /// ArrayList holds untyped elements, so readers must cast each item, and any object type can be
    /// added.
    /// </summary>
    public class ItemListMessage : TerminalMessage
    {
        private System.Collections.ArrayList items;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.CancelOrderSignalMessage;

        public System.Collections.ArrayList Items
        {
            get => items;
            set => items = value;
        }
    }

    /// <summary>
    /// Inherits Key, Value, Filter and Label from QueryMessage and changes only the Code it
    /// reports.
    /// </summary>
    public class DetailedQuery : QueryMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.GetTradingModelParamsMessage;
    }

    public class QueryMessage : TerminalMessage
    {
        private string key;
        public string Key
        {
            get => key;
            set => key = value;
        }

        /// <summary>
        /// The field is named value, so the setter must write this.value to tell it apart from the
        /// setter's implicit parameter of the same name.
        /// </summary>
        private string value;
        public string Value
        {
            get => this.value;
            set => this.value = value;
        }

        private ProxySettings filter;
        public ProxySettings Filter
        {
            get => filter;
            set => filter = value;
        }

        private string label;
        public string Label
        {
            get => label;
            set => label = value;
        }

        /// <summary>
        /// Команда запроса (перегружается в потомках)
        /// </summary>
        public override MessageType2 Code => MessageType2.QueryMessage;
    }

    /// <summary>
    /// Both values come only from the constructor. A null RouteId is a valid state, separate from
    /// route zero.
    /// </summary>
    public class SubscriptionRequest : TerminalMessage
    {
        private SubscriptionAction subscriptionType;
        private int? routeId;

        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.IniTradingModelSubscriptionMessage;

        public SubscriptionAction SubscriptionType
        {
            get => subscriptionType;
            private set => subscriptionType = value;
        }

        public int? RouteId
        {
            get => routeId;
            private set => routeId = value;
        }

        public SubscriptionRequest(SubscriptionAction subsType, int? routeId)
        {
            this.SubscriptionType = subsType;
            this.RouteId = routeId;
        }
    }

    /// <summary>
    /// Like ItemListMessage, it holds an untyped ArrayList, so the elements need casts when read.
    /// </summary>
    public class BatchListMessage : TerminalMessage
    {
        private System.Collections.ArrayList items;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.BatchListMessage;

        public System.Collections.ArrayList Items
        {
            get => items;
            set => items = value;
        }
    }

    public class IdMessage : TerminalMessage
    {
        private long id;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.OrderAmendmentSignalMessage;

        public long Id
        {
            get => id;
            set => id = value;
        }
    }

    /// <summary>
    /// A fully mutable record of instrument data. ProductKind is nullable here, unlike the
    /// non-nullable ProductKind on ProductOrder, so "unknown" can be stored.
    /// </summary>
    public class ProductDetails : TerminalMessage
    {
        private string symbol;
        public string Symbol
        {
            get => symbol;
            set => symbol = value;
        }

        private long id;
        public long Id
        {
            get => id;
            set => id = value;
        }

        private double price;
        public double Price
        {
            get => price;
            set => price = value;
        }

        private string currency;
        public string Currency
        {
            get => currency;
            set => currency = value;
        }

        private int multiplier;
        public int Multiplier
        {
            get => multiplier;
            set => multiplier = value;
        }

        private int precision;
        public int Precision
        {
            get => precision;
            set => precision = value;
        }

        private int quantity;
        public int Quantity
        {
            get => quantity;
            set => quantity = value;
        }

        private int sequence2;
        public int Sequence2
        {
            get => sequence2;
            set => sequence2 = value;
        }

        private DateTime expiry;
        public DateTime Expiry
        {
            get => expiry;
            set => expiry = value;
        }

        private ProductType? productKind;
        public ProductType? ProductKind
        {
            get => productKind;
            set => productKind = value;
        }

        private string exchange;
        public string Exchange
        {
            get => exchange;
            set => exchange = value;
        }

        /// <summary>
        /// The byte arrays are stored by reference, so later changes to the array the caller passed
        /// in show through this property.
        /// </summary>
        private byte[] payload;
        public byte[] Payload
        {
            get => payload;
            set => payload = value;
        }

        private byte[] signature;
        public byte[] Signature
        {
            get => signature;
            set => signature = value;
        }

        private string reference;
        public string Reference
        {
            get => reference;
            set => reference = value;
        }

        private OrderTriggerState extra;
        public OrderTriggerState Extra
        {
            get => extra;
            set => extra = value;
        }

        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.OpenSignalMessage;
    }

    public class AckMessage : TerminalMessage
    {
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.ConnectionTestMessage;
    }

    /// <summary>
    /// Number is a long, separate from the inherited int Sequence; setting one does not affect the
    /// other.
    /// </summary>
    public class SequenceMessage : TerminalMessage
    {
        private long number;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.ConnectChangeMessage;

        public long Number
        {
            get => number;
            set => number = value;
        }
    }

    /// <summary>
    /// Status and strategy id are both publicly settable and have no constructor, so a new instance
    /// starts with the enum's default value and id zero.
    /// </summary>
    public class TradingStrategySubscription : TerminalMessage
    {
        private TradingStrategySubscriptionStatus status;
        private long strategyId;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.TradingModelChangingMessage;

        public TradingStrategySubscriptionStatus Status
        {
            get => status;
            set => status = value;
        }

        public long StrategyId
        {
            get => strategyId;
            set => strategyId = value;
        }
    }

    /// <summary>
    /// InnerMessage is separate from the inherited SourceMessage; the two can point to different
    /// messages or both stay null.
    /// </summary>
    public class MessageWrapper : TerminalMessage
    {
        private string text;
        private Message innerMessage;
        /// <summary>
        /// Команда запроса
        /// </summary>
        public override MessageType2 Code => MessageType2.MasterRequestSlaveMessage;

        public string Text
        {
            get => text;
            set => text = value;
        }

        public Message InnerMessage
        {
            get => innerMessage;
            set => innerMessage = value;
        }
    }
}
