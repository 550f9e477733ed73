/*
 * Supports trading signals and strategy ideas. TradingSignal holds one signal and is filled from a
 * live message through FromMessage and UpdateFromMessage, which also looks up the instrument
 * asynchronously in the session cache. DbTradingSignal is filled from a table row instead and
 * keeps its prices as preformatted strings. SignalUtils builds a confirmation question from a
 * signal's price text, volume, side and account, and also checks image extensions, opens files and
 * encodes images as PNG. The other classes carry event data or screenshot reports, and the
 * event-argument classes fix their values in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.TradingIdeas;
using com.TalnoNor.Trading.util;
using Trading.Orders;
using System.Drawing;
using ap;
using at;
using bq;
using OrderRequest = HistoryRequests2.OrderTriggerState;
using PriceType = App.Alerts.OffsetType;
using SignalMessage = App.Alerts.OrderDetailsMessage;
using ProtectiveOrder = OrderTypes.ProtectiveOrder;
using BindingRules = Charting.ActiveTradeManager;
using OrderStatusMapper = OrderTypes.OrderStatusMapper;

namespace TradingIdeas
{
    using OrderEntry = OrderTypes.OrderTicket;

    public static class SignalUtils
    {
        /// <summary>
        /// Список поддерживаемых UGO расширений файлов картинок
        /// </summary>
        public static List<string> SupportedImageExtensions => new List<string> { "pdf", "jpg", "jpeg", "png" };

        /// <summary>
        /// Разрешен ли аналитикам писать идеи
        /// </summary>
        public static bool IsTradingIdeasAnalystEnabled => global::Charting.UserSession.Current.HasFeatureFlag("FUNCTION_TRADING_IDEAS_ANALYST");

        /// <summary>
        /// Проверяет, есть ли расширение переданного пути в списке поддерживаемых UGO расширений файлов
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsSupportedImage(string path)
        {
            // A null or empty path is rejected before splitting, so Split never runs on null.
            if (String.IsNullOrEmpty(path))
                return false;

            // Takes the text after the last dot. "scan.PDF" gives "PDF", while a path with no dot,
            // such as "report", gives the whole path, which then fails the match.
            var ext = path.Split('.').LastOrDefault();

            // A trailing dot, as in "file.", leaves an empty last piece, which is rejected here.
            if (string.IsNullOrEmpty(ext))
                return false;

            // The property builds a new list on each access, and the extension is lowercased with
            // the current culture before an exact comparison, so "JPG" matches "jpg".
            foreach (var e in SupportedImageExtensions)
                if (ext.ToLower() == e)
                    return true;

            return false;
        }

        public static bool OpenFile(string path)
        {
            // Only a non-empty path to an existing file reaches Process.Start; otherwise the
            // method returns false without starting anything.
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                // Any exception thrown while starting the process is not caught here and reaches
                // the caller.
                System.Diagnostics.Process.Start(path);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Формирует строку описания в зависимости от статуса сигнала.
        /// </summary>
        /// <param name="signal">сигнал, для которого формируется строка описания</param>
        /// <param name="titleKey">переменная для локализации</param>
        /// <param name="holder">холдер, для которого формируем строку файла</param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static string BuildConfirmationText(TradingSignal signal, string titleKey, OrderRequest holder = null, Account account = null)
        {
            // Short signals take their price text from Amount and others from Quantity. The call
            // is virtual, so a DbTradingSignal returns its stored table string instead of
            // formatting a number.
            string priceText = signal.GetPriceText(signal.IsShort ? RequestState.Amount : RequestState.Quantity);
            string margin = signal.Margin.HasValue ? signal.Account.GetAssetBalanceCorrect(signal.Instrument, signal.Side == 10000)
                .formatPrice(signal.Margin.Value) : string.Empty;

            // The volume is the multiplier, or 1.0 when none is set, times the lot size, unless
            // settings count in lots. For example, with no multiplier and a lot size of 100 the
            // volume is 100, or 1 when lots are on. The same price text fills both the price and
            // trailing-stop slots. The login comes from the given account, or else from the
            // current user. The product override wins over Product. Triple and then double spaces
            // are collapsed and trailing whitespace is trimmed.
            string confirmation = com.TalnoNor.Trading.util.Utils.CreateConfirmation(signal.VolumeType, signal.Side,
                                                                    (signal.QuantityMultiplier.HasValue ? signal.QuantityMultiplier.Value : 1.0) *
                                                                    (Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? 1 : signal.Instrument.LotSize),
                                                                    signal.TimeInForce, priceText, // цена
                                                                    priceText, // трейлинг стоп
                                                                    account != null
                                                                        ? account.AccountLogin
                                                                        : global::Charting.UserSession.Current.GetCurrentUser().Account
                                                                            .AccountLogin, signal.Instrument,
                                                                    signal.ProductTypeOverride.HasValue
                                                                        ? signal.ProductTypeOverride.Value
                                                                        : signal.Product, null,
                                                                    false, null,
                                                                    false, null).GetConfirmationText().Replace("   ", " ")
                                                                                                                                                                                                                      .Replace("  ", " ")
                                                                                                                                                                                                                      .TrimEnd();

            // The result is the translated title, the signal Id, a "\n\r" break, then the
            // confirmation in parentheses followed by " ?".
            return $"{Charting.Localization2.Translate(titleKey)} {signal.Id.ToString()}\n\r({confirmation}) ?";
        }

        public static byte[] ToPngBytes(Image img)
        {
            // ToArray copies the stream's contents, so the returned array stays usable after the
            // stream is disposed.
            using (var ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// Аргументы события, возникающего при получении УГО сигнала.
    /// </summary>
    public class SignalEventArgs : EventArgs
    {
        private TradingSignal signal;

        public TradingSignal Signal
        {
            get => signal;
            private set => signal = value;
        }

        /// <summary>
        /// Returns the same value as the Signal property.
        /// </summary>
        public TradingSignal GetSignal() { return Signal; }

        /// <summary>
        /// The signal is stored as given; a null is not rejected.
        /// </summary>
        public SignalEventArgs(TradingSignal signal) => Signal = signal;
    }

    /// <summary>
    /// Аргументы события, возникающего при получении стратегии.
    /// </summary>
    public class StrategyEventArgs : EventArgs
    {
        private TradingIdea strategy;

        public TradingIdea Strategy
        {
            get => strategy;
            private set => strategy = value;
        }

        public StrategyEventArgs(TradingIdea strategy) => Strategy = strategy;
    }

    /// <summary>
    /// Аргументы события, возникающего при получении подписки на стратегию.
    /// </summary>
    public class StrategySubscriptionEventArgs : EventArgs
    {
        /// <summary>
        /// Стратегия, которой принадлежит подписка.
        /// </summary>
        private TradingIdea strategy;

        public TradingIdea Strategy
        {
            get => strategy;
            private set => strategy = value;
        }

        /// <summary>
        /// Подписка на стратегию.
        /// </summary>
        private SubscriptionEntry subscription;

        public SubscriptionEntry Subscription
        {
            get => subscription;
            private set => subscription = value;
        }

        /// <summary>
        /// Both references are stored as given and can only be changed inside this class
        /// afterwards.
        /// </summary>
        public StrategySubscriptionEventArgs(TradingIdea strategy, SubscriptionEntry subscription)
        {
            Strategy = strategy;
            Subscription = subscription;
        }
    }

    /// <summary>
    /// Сырые данные уведомления.
    /// </summary>
    public class SignalTicket
    {
        public List<TicketLine> Title;
        public List<TicketLine> Text;
        /// <summary>
        /// Holds -1 when the constructor is called without an identifier.
        /// </summary>
        public long SignalId;
        public bool IsRefuseTicket;

        /// <param name="title">Заголовок</param>
        /// <param name="text">Текст</param>
        /// <param name="signalId">Идентификатор сигнала</param>
        /// <param name="isRefuseTicket"></param>
        public SignalTicket(List<TicketLine> title, List<TicketLine> text, long signalId = -1, bool isRefuseTicket = false)
        {
            Title = title;
            Text = text;
            SignalId = signalId;
            IsRefuseTicket = isRefuseTicket;
        }
    }

    /// <summary>
    /// Unlike the other argument classes it does not derive from EventArgs, but like them its
    /// values are fixed by the constructor.
    /// </summary>
    public class AccountFundsEventArgs
    {
        private Account account;
        private double availableFunds;

        public Account Account
        {
            get => account;
            private set => account = value;
        }

        public double AvailableFunds
        {
            get => availableFunds;
            private set => availableFunds = value;
        }

        public AccountFundsEventArgs(Account account, double availableFunds)
        {
            Account = account;
            AvailableFunds = availableFunds;
        }
    }

    public class ReportRequest
    {
        /// <summary>
        /// ВТС, которому принадлежит скриншот.
        /// </summary>
        public OrderEntry Processor;

        /// <summary>
        /// Заголовок скриншота.
        /// </summary>
        public string Title;

        /// <summary>
        /// Описание скриншота.
        /// </summary>
        public string Description;

        /// <summary>
        /// Время жизни скриншота.
        /// </summary>
        public int LifeTime;

        /// <summary>
        /// Сам скриншот.
        /// </summary>
        public Image Screenshot;

        private byte[] attachedFile;

        /// <summary>
        /// Файл, прикрепленный к скриншоту. Может быть null.
        /// </summary>
        public byte[] AttachedFile { get => attachedFile; set => attachedFile = value; }

        /// <summary>
        /// The internal setter means that only code in the same assembly can change the extension
        /// after construction.
        /// </summary>
        private string attachedFileExt;

        /// <summary>
        /// Расширения прикрепляемого файла (например, "pdf". Без точки). Может быть null.
        /// Записывается только при пересылке скриншота, при записи в бд ВТС бонд не учитывается.
        /// </summary>
        public string AttachedFileExt { get => attachedFileExt; internal set => attachedFileExt = value; }

        /// <summary>
        /// Every argument is stored as given, with no checks, so the processor, screenshot and
        /// attachment may all be null.
        /// </summary>
        public ReportRequest(OrderEntry proc, string title, string description, int lifeTime, Image screenshot,
                           byte[] attachedFile = null, string attachedFileExt = null)
        {
            Processor = proc;
            Title = title;
            Description = description;
            LifeTime = lifeTime;
            Screenshot = screenshot;
            AttachedFile = attachedFile;
            AttachedFileExt = attachedFileExt;
        }
    }

    /// <summary>
    /// Объект данных торгового сигнала
    /// </summary>
    public partial class TradingSignal
    {
        /// <summary>
        /// Базовый инструмент сигнала
        /// </summary>
        private Trading.Orders.IInstrument instrument;

        /// <summary>
        /// Идентификатор сигнала
        /// </summary>
        public long Id;

        /// <summary>
        /// Идентификатор стратегии
        /// </summary>
        public long SourceStrategyId;

        /// <summary>
        /// Статус сигнала
        /// </summary>
        public TradingIdeaSignalStatus Status;

        /// <summary>
        /// A public delegate field raised with null arguments by SetSeen and UpdateFromMessage, and
        /// only when the seen state actually changes.
        /// </summary>
        public EventHandler StatusChanged;

        /// <summary>
        /// Код ТС
        /// </summary>
        public long StrategyId;

        /// <summary>
        /// Короткий код ТС
        /// </summary>
        public string Path;

        /// <summary>
        /// Описание ТС
        /// </summary>
        public string StrategyDescription;

        /// <summary>
        /// Вычисляемое время сигнала(НЕ В СТРУКТУРЕ)
        /// </summary>
        public DateTime ActualTime;

        public bool IsFlagged;

        public bool IsHighlighted;

        /// <summary>
        /// Цена (стоп-цена)
        /// </summary>
        public double StopLossPrice = Double.NaN;

        /// <summary>
        /// Тейк-профит цена
        /// </summary>
        public double TakeProfitPrice = Double.NaN;

        /// <summary>
        /// Стоп-лосс цена
        /// </summary>
        public double StopPrice = Double.NaN;

        /// <summary>
        /// Тип стоп-цены
        /// </summary>
        public PriceType StopPriceKind;

        /// <summary>
        /// Тип стоп-лосса
        public PriceType StopLossKind;

        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime SignalTime;

        /// <summary>
        /// Время последнего обновления
        /// </summary>
        public DateTime CreatedTime;

        /// <summary>
        /// Объем
        /// </summary>
        public double Quantity;

        /// <summary>
        /// Объем в сумме
        public double Amount;

        public int Side;

        /// <summary>
        /// Тип объема (лотов или единиц)
        public int VolumeType;

        /// <summary>
        /// Тип продукта
        public ProductType Product;

        /// <summary>
        /// Тип продукта для переопределения настроек в портфельном режиме
        public ProductType? ProductTypeOverride;

        public int Rank;

        public TradingSignal ParentSignal;

        /// <summary>
        /// When set, this replaces the default of 1.0 in BuildConfirmationText and the minimum lot
        /// count in EffectivePrice.
        /// </summary>
        public double? QuantityMultiplier;

        /// <summary>
        /// Маржинальные средства
        public double? Margin;

        /// <summary>
        /// Варианты сделки
        public List<TradingSignal> Variants;

        /// <summary>
        /// Тип времени жизни идеи
        public int TimeInForce;

        /// <summary>
        /// Stored by UpdateFromMessage together with routeId, and read by ResolveInstrument, which
        /// looks up an instrument only when this text parses as a long.
        /// </summary>
        private string tradableKey;

        private int routeId;

        /// <summary>
        /// The constructor is protected, so outside code obtains instances through FromMessage or
        /// through derived classes.
        /// </summary>
        protected TradingSignal()
        {
        }

        public bool IsSeen => isSeen;

        /// <summary>
        /// Переопределяет состояние прочитанности сигнала на полученное и при необходимости генерирует событие изменения
        /// и отправляет сообщение вендору об изменении состояния прочитанности сигнала.
        /// </summary>
        /// <param name="IsNotSeen"></param>
        /// <param name="dontSendMessageToVendor"></param>
        public void SetSeen(bool IsNotSeen, bool dontSendMessageToVendor = false)
        {
            // An unchanged value returns at once, raising no event and sending no message.
            if (isSeen != IsNotSeen)
            {
                isSeen = IsNotSeen;
                StatusChanged?.Invoke(this, null);
                // A message goes out only when the value just stored is false and sending has not
                // been suppressed; storing true never sends.
                if (!dontSendMessageToVendor && !IsNotSeen)
                    // Отправляем сообщение, только если сигнал только что был просмотрен.
                    global::Charting.UserSession.Current.DCache.quoteCache.SendSignalCancellation(this);
            }
        }

        /// <summary>
        /// UpdateFromMessage also writes this field directly, which bypasses SetSeen and so never
        /// sends the vendor message.
        /// </summary>
        private bool isSeen;

        /// <summary>
        /// Returns QuantityMultiplier when it is set; otherwise it asks LotLimits for the minimum
        /// order lots for the instrument, account and effective product.
        /// </summary>
        public double EffectivePrice => QuantityMultiplier ?? LotLimits.GetMinOrderLots(Instrument, Account, ProductTypeOverride ?? Product);

        /// <summary>
        /// ПЕРВИЧНЫЙ ключ инструмента
        /// </summary>
        private string symbol;

        /// <summary>
        /// ШТР из адд.инфо
        /// </summary>
        private string strategyName;

        /// <summary>
        /// Базовый инструмент сигнала
        /// </summary>
        public Trading.Orders.IInstrument Instrument
        {
            get => instrument;
            private set
            {
                // A null value is ignored, so a failed lookup keeps the previous instrument and
                // Symbol.
                if (value == null) return;

                instrument = value;

                // Symbol is kept in step with the instrument as its full name with the route
                // removed.
                Symbol = CachedInstrument.RemoveRoute(value.FullName);
            }
        }

        /// <summary>
        /// ПЕРВИЧНЫЙ ключ инструмента
        /// </summary>
        public string Symbol
        {
            get => symbol;
            protected set => symbol = value;
        }

        /// <summary>
        /// ШТР из адд.инфо
        /// </summary>
        public string StrategyName
        {
            get => strategyName;
            protected set => strategyName = value;
        }

        /// <summary>
        /// Looked up in the session cache on every read, so it can change between reads and may be
        /// null.
        /// </summary>
        public TradingIdea StrategyInfo => global::Charting.UserSession.Current.DCache.quoteCache.GetStrategy(StrategyId);

        /// <summary>
        /// Торговый счет трейдера
        /// </summary>
        private Account account;

        public Account Account { get => account; set => account = value; }

        /// <summary>
        /// Комментарий аналитика (Описание ТС у аналитика)
        /// </summary>
        private string description;

        public virtual string Description { get => description; protected set => description = value; }

        /// <summary>
        /// Комментарий трейдера (причина отказа)
        /// </summary>
        private string remarks;

        public virtual string Remarks { get => remarks; protected set => remarks = value; }

        /// <summary>
        /// Время жизни сигнала в минутах
        /// </summary>
        private int lifetimeMinutes;

        public virtual int LifetimeMinutes { get => lifetimeMinutes; protected set => lifetimeMinutes = value; }

        /// <summary>
        /// Fetched from the session cache by Id on every read rather than stored.
        /// </summary>
        public ProtectiveOrder TradableInfo => global::Charting.UserSession.Current.DCache.quoteCache.GetOrder(Id);

        /// <summary>
        /// Код портфеля
        /// </summary>
        private short? timeLimit;

        public short? TimeLimit { get => timeLimit; set => timeLimit = value; }

        /// <summary>
        /// This flag decides throughout the class whether the price lives in Amount or in Quantity.
        /// </summary>
        public bool IsShort => VolumeType == 10073;

        /// <summary>
        /// Цена Лимит/Тейк-профит, в зависимости от изначального сигнала - продажа/покупка
        /// </summary>
        public virtual string GetPriceText(RequestState priceGroup)
        {
            // Without a resolved instrument every group yields null, including groups that would
            // not need formatting.
            if (Instrument == null)
                return null;

            switch (priceGroup)
            {
                case RequestState.Price:
                    // Non-absolute kinds are written raw in the invariant culture, so 1.5 becomes
                    // "1.5"; absolute prices are formatted by the instrument.
                    return StopPriceKind != PriceType.Absolute
                               ? StopLossPrice.ToString(CultureInfo.InvariantCulture)
                               : Instrument?.formatPrice(StopLossPrice, true);
                case RequestState.TakeProfit:
                    // A NaN take-profit gives an empty string; this group shares StopPriceKind
                    // rather than having its own kind.
                    return Double.IsNaN(TakeProfitPrice)
                               ? string.Empty
                               : (StopPriceKind != PriceType.Absolute
                                      ? TakeProfitPrice.ToString(CultureInfo.InvariantCulture)
                                      : Instrument?.formatPrice(TakeProfitPrice, true));
                case RequestState.Stop:
                    // The Stop group pairs StopPrice with StopLossKind.
                    return StopLossKind != PriceType.Absolute
                               ? StopPrice.ToString(CultureInfo.InvariantCulture)
                               : Instrument?.formatPrice(StopPrice, true);
                case RequestState.Quantity:
                    // A zero volume gives an empty string instead of a formatted "0".
                    return Quantity == 0
                               ? string.Empty
                               : Instrument.formatPrice(Quantity, true);
                case RequestState.Amount:
                    return Amount == 0
                               ? string.Empty
                               : Instrument.formatPrice(Amount, true);
                default:
                    // Any other group throws, so new enum values need their own case.
                    throw new ArgumentOutOfRangeException(nameof(priceGroup), priceGroup, null);
            }
        }

        /// <summary>
        /// Цена открытия
        /// </summary>
        public double Price => IsShort ? Amount : Quantity;

        /// <summary>
        /// Also true for any class derived from DbTradingSignal.
        /// </summary>
        public bool IsDbSignal => this is DbTradingSignal;

        /// <summary>
        /// Метод для создания объекта данных торгового сигнала в визуальном представлении целого приложения на основе полученного сообщения
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static async Task<TradingSignal> FromMessage(SignalMessage msg)
        {
            // The new instance is returned only when the update succeeds; an unknown route gives
            // null.
            var signal = new TradingSignal();
            if (await signal.UpdateFromMessage(msg, isNewSignal: true))
                return signal;

            return null;
        }

        /// <summary>
        /// Отображаемая цена стоп сигнала
        /// </summary>
        /// <returns></returns>
        public OrderRequest ToPriceBand() => new OrderRequest
                            {
                                StopPrice = StopLossPrice,
                                LimitPrice = TakeProfitPrice,
                                StopTriggerType = StopPriceKind,
                                TrailingPrice = StopPrice,
                                LimitTriggerType = StopLossKind
                            };

        /// <summary>
        /// Метод для обновления объекта данных торгового сигнала в визуальном представлении целого приложения на основе полученного сообщения
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="isNewSignal"></param>
        /// <returns></returns>
        public async Task<bool> UpdateFromMessage(SignalMessage msg, bool isNewSignal)
        {
            // A missing route stops the update before any field is written, so an existing signal
            // is left as it was.
            var route = global::Charting.UserSession.Current.DCache.RouteCache.FindRouteById(msg.type);

            if (route == null)
                return false;

            Id = msg.accountId;
            SourceStrategyId = msg.session;
            Path = msg.currency;
            StrategyDescription = msg.custom_currency;
            ActualTime = msg.CreatedAt;

            // The earlier seen state is kept so that StatusChanged fires at most once, at the end.
            var oldStatus = isSeen;

            // Seen becomes true only when startMargin has a value and that value is true.
            isSeen = msg.startMargin.HasValue && msg.startMargin.HasValue && msg.startMargin.Value;
            StopLossPrice = msg.Filled;
            TakeProfitPrice = msg.AveragePrice;
            StopPrice = msg.StopPrice;
            StopPriceKind = (PriceType)msg.OrderState;
            StopLossKind = (PriceType)msg.accountantMode;
            SignalTime = msg.Closed;
            CreatedTime = msg.UpdatedAt;
            tradableKey = msg.number;
            routeId = msg.type;

            // The lookup is awaited partway through the update, so the fields above are already
            // new while Side, volume and description still hold old values.
            await ResolveInstrument();

            Side = msg.maxTicketRank;
            TimeInForce = msg.FormatVersion;
            VolumeType = msg.internalAccountRank;

            if (msg.ValidityType != null)
                Product = (ProductType)msg.ValidityType.Value;
            else
                Product = ProductType.General;

            // VolumeType must be assigned before these lines because IsShort reads it. msg.Price
            // goes into exactly one of Quantity and Amount, and the other is set to zero.
            Quantity = IsShort ? 0 : msg.Price;
            Amount = IsShort ? msg.Price : 0;

            // Null when the strategy is not in the cache.
            StrategyName = StrategyInfo?.Title;

            // The cast truncates, so 90.7 minutes becomes 90; the result is negative when
            // SignalTime is later than ActualTime.
            LifetimeMinutes = (int) (ActualTime - SignalTime).TotalMinutes;

            Description = msg.time_zone;
            Remarks = msg.disclaimer_text;

            if (oldStatus != isSeen)
                StatusChanged?.Invoke(this, null);

            return true;
        }

        public async Task ResolveInstrument()
        {
            var cache = global::Charting.UserSession.Current.DCache;

            // An empty or non-numeric key skips the lookup and leaves Instrument unchanged.
            if (!string.IsNullOrEmpty(tradableKey) && long.TryParse(tradableKey, out var tradableId))
            {
                // The cache lookup runs on a task-pool task; a null result is then dropped by the
                // Instrument setter.
                var resolved = await Task.Factory.StartNew(() => cache.Instruments.GetInstrumentByIds(tradableId, routeId));

                Instrument = resolved;
            }
        }

        public override string ToString() => $@"ID: {Id}, {Instrument} at {Price}";
    }

    /// <summary>
    /// Сигнал полученный от вендора (т.е. НЕ через API !)
    /// </summary>
    public class DbTradingSignal : TradingSignal
    {
        /// <summary>
        /// Словарь со строковыми ценами, заполняемый из файла.
        /// </summary>
        readonly Dictionary<RequestState, string> prices;

        /// <summary>
        /// Each instance gets its own price map and an empty, non-null Variants list.
        /// </summary>
        protected DbTradingSignal() : base() { prices = new Dictionary<RequestState, string>(); Variants = new List<TradingSignal>(); }

        /// <summary>
        /// Загрузка из таблицы
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowIndex"></param>
        public static DbTradingSignal FromDataRow(QuickTable table, int rowIndex)
        {
            // A missing column, a failed cast or a failed parse on any field makes the whole row
            // return null.
            try
            {
                var login = table.GetCell("login", rowIndex).Text;

                var strategyName = table.GetCell("strategy_name", rowIndex).Text;

                var orderSymbol = table.GetCell("order_book_symbol", rowIndex).Text;

                // Casting the cell value needs a boxed double, and the cell text is kept
                // separately as the display string.
                var priceValue = (double)table.GetCell("price", rowIndex).Value;
                var priceStr = table.GetCell("price", rowIndex).Text;

                var signalActualTime = (DateTime) table.GetCell("signal_actual_time", rowIndex).Value;

                // This code is kept when the table has no time-in-force column.
                var tifId = 10011;
                if (table.HasColumn("order_book_tif"))
                {
                    var tifStr = table.GetCell("order_book_tif", rowIndex).Text;
                    // The text is translated before parsing, and only the first item of the result
                    // is used.
                    tifId = BindingRules.ParseTifWithExpiry(Charting.Localization2.Translate(
                                         tifStr)).Item1;
                }

                var lotType = OrderStatusMapper.GetOrderTypeCode(table.GetCell("order_book_type", rowIndex).Text);

                // Only the first space-separated word is parsed; empty side text makes the index
                // fail, and the row becomes null.
                var orderBookSide = BindingRules.ParseOrderSide(table.GetCell("order_book_side", rowIndex).Text.Split(new char[]
                                                                                                {
                                                                                                    ' '
                                                                                                }, StringSplitOptions
                                                                                                      .RemoveEmptyEntries)[0]);

                // A non-integer lifetime throws, which makes the row null.
                var lifeTime = int.Parse(table.GetCell("signal_lifetime", rowIndex).Value.ToString()); // количество минут

                // A failed parse leaves the Id at 0 instead of rejecting the row.
                long.TryParse(table.GetCell("tradingsignalid", rowIndex).Value.ToString(), out long tradingSignalId);

                var orderBookType = table.GetCell("order_book_symbol_type", rowIndex).Text;

                int.TryParse(table.GetCell("expyear", rowIndex).Text, out int yyyy);
                int.TryParse(table.GetCell("expmonth", rowIndex).Text, out int mm);
                int.TryParse(table.GetCell("expday", rowIndex).Text, out int dd);

                var exerciseprice = (double)table.GetCell("strikeprice", rowIndex).Value;

                // The value must be a string; unknown text falls back to Opened.
                var signalStatus = ParseStatus((string)table.GetCell("signal_status", rowIndex).Value);

                var takeprofit = (double)table.GetCell("takeprofit", rowIndex).Value;
                var takeprofitStr = table.GetCell("takeprofit", rowIndex).Text;

                var stoploss = (double)table.GetCell("stoploss", rowIndex).Value;
                var stoplossStr = table.GetCell("stoploss", rowIndex).Text;

                var description = table.GetCell("description", rowIndex).Text;

                var path = table.GetCell("signal_path", rowIndex).Text;

                // The stoploss column fills StopLossPrice, which backs the Price group, and
                // takeprofit fills StopPrice, which backs the Stop group; TakeProfitPrice stays
                // NaN.
                var signal = new DbTradingSignal
                             {
                                 Id = tradingSignalId,
                                 StopLossPrice = stoploss,
                                 StopPrice = takeprofit,
                                 SignalTime = signalActualTime,
                                 VolumeType = lotType,
                                 Side = orderBookSide,
                                 TimeInForce = tifId,
                                 Status = signalStatus,
                                 LifetimeMinutes = lifeTime,
                                 Description = description,
                                 Path = path
                             };

                // IsShort reads the VolumeType set in the initializer just above.
                if (signal.IsShort)
                {
                    signal.Amount = priceValue;
                    signal.SetPrice(RequestState.Amount, priceStr);
                }
                else
                {
                    signal.Quantity = priceValue;
                    signal.SetPrice(RequestState.Quantity, priceStr);
                }

                // The preformatted strings are stored, so GetPriceText returns the table text
                // rather than numbers formatted by an instrument.
                signal.SetPrice(RequestState.Price, stoplossStr);
                signal.SetPrice(RequestState.Stop, takeprofitStr);

                // Set directly because Instrument is never assigned here and so stays null.
                signal.Symbol = orderSymbol;
                signal.StrategyName = strategyName;

                return signal;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Установка цены в определённой группе
        /// </summary>
        /// <param name="priceGroup">Группа</param>
        /// <param name="price">Цена</param>
        void SetPrice(RequestState priceGroup, string price) => prices[priceGroup] = price;

        /// <summary>
        /// Получить цену в опрелённой группе
        /// </summary>
        /// <param name="priceGroup">Группа</param>
        public override string GetPriceText(RequestState priceGroup)
        {
            // A group that was never set, such as TakeProfit here, returns null.
            if (prices.ContainsKey(priceGroup))
                return prices[priceGroup];
            return null;
        }

        /// <summary>
        /// Состояние сигнала из строки
        /// </summary>
        /// <param name="status"></param>
        static TradingIdeaSignalStatus ParseStatus(string status)
        {
            // Matching is case-sensitive; a null or unknown string falls through to Opened.
            switch (status)
            {
                case "OPENED":
                    return TradingIdeaSignalStatus.Opened;
                case "MODIFIED":
                    return TradingIdeaSignalStatus.Modified;
                case "EXECUTED":
                    return TradingIdeaSignalStatus.Executed;
                case "CANCELED":
                    return TradingIdeaSignalStatus.Cancelled;
                case "INACTIVATED":
                    return TradingIdeaSignalStatus.CancelledInactive;
                case "EXPIRED":
                    return TradingIdeaSignalStatus.Expired;
                default:
                    return TradingIdeaSignalStatus.Opened;
            }
        }
    }
}
