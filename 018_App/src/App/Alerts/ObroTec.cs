/*
 * Defines data-holding types for alerts and algorithm messages: settings and rule shapes built
 * from public get/set properties over private backing fields, and message classes that carry
 * either one alert or a list of gainers/losers parameters. The second AlertMessage constructor
 * flattens an instrument alert into the message's own fields, after first chaining to the
 * parameterless constructor so that the message code is set before anything is copied. The
 * algorithm messages form an inheritance chain: the gainers/losers message fixes its code and
 * inherits a list of legs plus an optional sort order. No type here checks its values, so the
 * defaults come from the language (zero, false, null) except where a field is explicitly
 * initialized.
 */
using System;

namespace App.Alerts
{
    /// <summary>
    /// Holds one mode value, fifty-one optional metrics, an optional slot index, a keyed collection
    /// of entries and an enabled flag. Every metric and the slot index is nullable, so a stored
    /// zero stays distinct from "not set", and a fresh instance reports all of them as null.
    /// </summary>
    public class AlertSettings2
    {
        /// <summary>
        /// Unlike the metrics, Mode is not nullable, so an instance whose Mode was never set
        /// reports 0.
        /// </summary>
        private int mode;

        public int Mode { get => mode; set => mode = value; }

        private System.Nullable<double> metric01;

        public System.Nullable<double> Metric01 { get => metric01; set => metric01 = value; }

        private System.Nullable<double> metric02;

        public System.Nullable<double> Metric02 { get => metric02; set => metric02 = value; }

        private System.Nullable<double> metric03;

        public System.Nullable<double> Metric03 { get => metric03; set => metric03 = value; }

        private System.Nullable<double> metric04;

        public System.Nullable<double> Metric04 { get => metric04; set => metric04 = value; }

        private System.Nullable<double> metric05;

        public System.Nullable<double> Metric05 { get => metric05; set => metric05 = value; }

        private System.Nullable<double> metric06;

        public System.Nullable<double> Metric06 { get => metric06; set => metric06 = value; }

        private System.Nullable<double> metric07;

        public System.Nullable<double> Metric07 { get => metric07; set => metric07 = value; }

        private System.Nullable<double> metric08;

        public System.Nullable<double> Metric08 { get => metric08; set => metric08 = value; }

        private System.Nullable<double> metric09;

        public System.Nullable<double> Metric09 { get => metric09; set => metric09 = value; }

        private System.Nullable<double> metric10;

        public System.Nullable<double> Metric10 { get => metric10; set => metric10 = value; }

        private System.Nullable<double> metric11;

        public System.Nullable<double> Metric11 { get => metric11; set => metric11 = value; }

        private System.Nullable<double> metric12;

        public System.Nullable<double> Metric12 { get => metric12; set => metric12 = value; }

        private System.Nullable<double> metric13;

        public System.Nullable<double> Metric13 { get => metric13; set => metric13 = value; }

        private System.Nullable<double> metric14;

        public System.Nullable<double> Metric14 { get => metric14; set => metric14 = value; }

        private System.Nullable<double> metric15;

        public System.Nullable<double> Metric15 { get => metric15; set => metric15 = value; }

        private System.Nullable<double> metric16;

        public System.Nullable<double> Metric16 { get => metric16; set => metric16 = value; }

        private System.Nullable<double> metric17;

        public System.Nullable<double> Metric17 { get => metric17; set => metric17 = value; }

        private System.Nullable<double> metric18;

        public System.Nullable<double> Metric18 { get => metric18; set => metric18 = value; }

        /// <summary>
        /// Placed between Metric18 and Metric19 in declaration order; it is an int? rather than a
        /// double?, so it holds whole numbers only and is null until assigned.
        /// </summary>
        private System.Nullable<int> slotIndex;

        public System.Nullable<int> SlotIndex { get => slotIndex; set => slotIndex = value; }

        private System.Nullable<double> metric19;

        public System.Nullable<double> Metric19 { get => metric19; set => metric19 = value; }

        private System.Nullable<double> metric20;

        public System.Nullable<double> Metric20 { get => metric20; set => metric20 = value; }

        private System.Nullable<double> metric21;

        public System.Nullable<double> Metric21 { get => metric21; set => metric21 = value; }

        private System.Nullable<double> metric22;

        public System.Nullable<double> Metric22 { get => metric22; set => metric22 = value; }

        private System.Nullable<double> metric23;

        public System.Nullable<double> Metric23 { get => metric23; set => metric23 = value; }

        private System.Nullable<double> metric24;

        public System.Nullable<double> Metric24 { get => metric24; set => metric24 = value; }

        private System.Nullable<double> metric25;

        public System.Nullable<double> Metric25 { get => metric25; set => metric25 = value; }

        private System.Nullable<double> metric26;

        public System.Nullable<double> Metric26 { get => metric26; set => metric26 = value; }

        private System.Nullable<double> metric27;

        public System.Nullable<double> Metric27 { get => metric27; set => metric27 = value; }

        private System.Nullable<double> metric28;

        public System.Nullable<double> Metric28 { get => metric28; set => metric28 = value; }

        private System.Nullable<double> metric29;

        public System.Nullable<double> Metric29 { get => metric29; set => metric29 = value; }

        private System.Nullable<double> metric30;

        public System.Nullable<double> Metric30 { get => metric30; set => metric30 = value; }

        private System.Nullable<double> metric31;

        public System.Nullable<double> Metric31 { get => metric31; set => metric31 = value; }

        private System.Nullable<double> metric32;

        public System.Nullable<double> Metric32 { get => metric32; set => metric32 = value; }

        private System.Nullable<double> metric33;

        public System.Nullable<double> Metric33 { get => metric33; set => metric33 = value; }

        private System.Nullable<double> metric34;

        public System.Nullable<double> Metric34 { get => metric34; set => metric34 = value; }

        private System.Nullable<double> metric35;

        public System.Nullable<double> Metric35 { get => metric35; set => metric35 = value; }

        private System.Nullable<double> metric36;

        public System.Nullable<double> Metric36 { get => metric36; set => metric36 = value; }

        private System.Nullable<double> metric37;

        public System.Nullable<double> Metric37 { get => metric37; set => metric37 = value; }

        private System.Nullable<double> metric38;

        public System.Nullable<double> Metric38 { get => metric38; set => metric38 = value; }

        private System.Nullable<double> metric39;

        public System.Nullable<double> Metric39 { get => metric39; set => metric39 = value; }

        private System.Nullable<double> metric40;

        public System.Nullable<double> Metric40 { get => metric40; set => metric40 = value; }

        private System.Nullable<double> metric41;

        public System.Nullable<double> Metric41 { get => metric41; set => metric41 = value; }

        private System.Nullable<double> metric42;

        public System.Nullable<double> Metric42 { get => metric42; set => metric42 = value; }

        private System.Nullable<double> metric43;

        public System.Nullable<double> Metric43 { get => metric43; set => metric43 = value; }

        private System.Nullable<double> metric44;

        public System.Nullable<double> Metric44 { get => metric44; set => metric44 = value; }

        private System.Nullable<double> metric45;

        public System.Nullable<double> Metric45 { get => metric45; set => metric45 = value; }

        private System.Nullable<double> metric46;

        public System.Nullable<double> Metric46 { get => metric46; set => metric46 = value; }

        private System.Nullable<double> metric47;

        public System.Nullable<double> Metric47 { get => metric47; set => metric47 = value; }

        private System.Nullable<double> metric48;

        public System.Nullable<double> Metric48 { get => metric48; set => metric48 = value; }

        private System.Nullable<double> metric49;

        public System.Nullable<double> Metric49 { get => metric49; set => metric49 = value; }

        private System.Nullable<double> metric50;

        public System.Nullable<double> Metric50 { get => metric50; set => metric50 = value; }

        private System.Nullable<double> metric51;

        public System.Nullable<double> Metric51 { get => metric51; set => metric51 = value; }

        /// <summary>
        /// Nothing initializes this dictionary, so Entries is null until a caller assigns one. A
        /// dictionary built without a comparer treats keys case-sensitively, and Add with a key
        /// already present throws.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, OrderTypes.ValueInfoItem> entries;

        public System.Collections.Generic.Dictionary<string, OrderTypes.ValueInfoItem> Entries { get => entries; set => entries = value; }

        private bool isEnabled;

        /// <summary>
        /// Defaults to false, so a settings object stays disabled until a caller sets it.
        /// </summary>
        public bool IsEnabled { get => isEnabled; set => isEnabled = value; }
    }

    /// <summary>
    /// Pairs a label with three doubles and two enum values. The doubles are not nullable, so an
    /// unset one reads as 0.0, the enums start at their zero value, and the label is null until
    /// assigned.
    /// </summary>
    public class AlertLevel
    {
        private string label;
        public string Label { get => label; set => label = value; }

        private double firstValue;
        public double FirstValue { get => firstValue; set => firstValue = value; }

        private double secondValue;
        public double SecondValue { get => secondValue; set => secondValue = value; }

        private OrderTypes.SwitchMode category;
        public OrderTypes.SwitchMode Category { get => category; set => category = value; }

        private double thirdValue;
        public double ThirdValue { get => thirdValue; set => thirdValue = value; }

        private OrderTypes.ViewMode kind;
        public OrderTypes.ViewMode Kind { get => kind; set => kind = value; }
    }

    /// <summary>
    /// Threshold is nullable, so a rule can carry no threshold at all. Steps is not initialized and
    /// stays null until a list is assigned.
    /// </summary>
    public class AlertRule
    {
        private OrderTypes.ExecutionFlag source;
        public OrderTypes.ExecutionFlag Source { get => source; set => source = value; }

        private double? threshold;
        public double? Threshold { get => threshold; set => threshold = value; }

        private System.Collections.Generic.List<AlertRuleStep> steps;
        public System.Collections.Generic.List<AlertRuleStep> Steps { get => steps; set => steps = value; }
    }

    /// <summary>
    /// Step is a short, so it can hold only -32768 to 32767. Converting a larger int needs an
    /// explicit cast, which wraps silently in an unchecked context: (short)40000 gives -25536.
    /// </summary>
    public class AlertRuleStep
    {
        private short step;
        public short Step { get => step; set => step = value; }

        private double weight;
        public double Weight { get => weight; set => weight = value; }
    }

    public class AlertMessage : com.TalnoNor.Trading.message.Message
    {
        /// <summary>
        /// Only assigns the alert message code; every other field keeps its default value.
        /// </summary>
        public AlertMessage() : base()
        {
            Code = CODE_SELVIFEN_ALERT_MESSAGE;
        }

        /// <summary>
        /// Chaining to this() sets Code before the copy, and the instance then takes each value
        /// from the alert or its Settings. A null instrumentAlert, InstrumentDescription or
        /// Settings throws NullReferenceException at first use. Event is the only property not
        /// filled here, so it stays null.
        /// </summary>
        public AlertMessage(com.TalnoNor.Trading.Alerts.InstrumentAlert instrumentAlert) : this()
        {
            AlertId = instrumentAlert.AlertID;
            State = instrumentAlert.State;
            // The tradable id arrives as a string and is parsed to long, so "12345" becomes 12345.
            // A non-numeric string throws FormatException, a value beyond the long range throws
            // OverflowException, and null throws ArgumentNullException.
            InstrumentId = long.Parse(instrumentAlert.InstrumentDescription.GetCorrectTradableId());
            RouteId = instrumentAlert.InstrumentDescription.RouteId;
            Type = instrumentAlert.Settings.AlertTypeValue;
            Condition = instrumentAlert.Settings.AlertConditionValue;
            Value = instrumentAlert.Value;
            Importance = instrumentAlert.Settings.Importance;
            AfterExecuteAction = instrumentAlert.Settings.AfterExecuteAction;
            Action = instrumentAlert.Action;
            Notification = instrumentAlert.Settings.Notifications;
            MessageText = instrumentAlert.MessageText;
            Expiration = instrumentAlert.Expiration;
            // The basket order is assigned as is. The three basket fields below read through it
            // with ?., so a missing basket order or instrument yields null instead of an
            // exception.
            BasketOrder = instrumentAlert.BasketOrder;
            BasketTradableId = instrumentAlert.BasketOrder?.Instrument?.TradableId;
            // The ?. chain makes the result nullable, which matches BasketRouteId; with no basket
            // order or no instrument it is null.
            BasketRouteId = instrumentAlert.BasketOrder?.Instrument?.RouteId;
            // Takes the basket order's Account value, so the note is null whenever there is no
            // basket order.
            BasketNote = instrumentAlert.BasketOrder?.Account;
        }

        /// <summary>
        /// Номер оповещения
        /// </summary>
        private long alertId;
        public long AlertId { get => alertId; set => alertId = value; }

        /// <summary>
        /// Событие на бирже
        /// </summary>
        private System.Nullable<com.TalnoNor.Trading.Alerts.AlertEvent> alertEvent;
        /// <summary>
        /// Nullable so that a message can exist without an event; the converting constructor never
        /// sets it.
        /// </summary>
        public System.Nullable<com.TalnoNor.Trading.Alerts.AlertEvent> Event { get => alertEvent; set => alertEvent = value; }

        /// <summary>
        /// Статус оповещения
        /// </summary>
        private com.TalnoNor.Trading.Alerts.AlertState state;
        public com.TalnoNor.Trading.Alerts.AlertState State { get => state; set => state = value; }

        /// <summary>
        /// Инструмент
        /// </summary>
        private long instrumentId;
        public long InstrumentId { get => instrumentId; set => instrumentId = value; }

        /// <summary>
        /// Торговая площадка
        /// </summary>
        private int routeId;
        public int RouteId { get => routeId; set => routeId = value; }

        /// <summary>
        /// Типа оповещения
        /// </summary>
        private com.TalnoNor.Trading.Alerts.AlertType type;
        public com.TalnoNor.Trading.Alerts.AlertType Type { get => type; set => type = value; }

        /// <summary>
        /// Условие срабатывания оповещения
        /// </summary>
        private com.TalnoNor.Trading.Alerts.AlertCondition condition;
        public com.TalnoNor.Trading.Alerts.AlertCondition Condition { get => condition; set => condition = value; }

        private double value;
        /// <summary>
        /// Both accessors write this.value because, inside a setter, the bare name value means the
        /// incoming argument and not the field.
        /// </summary>
        public double Value { get => this.value; set => this.value = value; }

        /// <summary>
        /// Важность
        /// </summary>
        private com.TalnoNor.Trading.Alerts.AlertImportance importance;
        public com.TalnoNor.Trading.Alerts.AlertImportance Importance { get => importance; set => importance = value; }

        /// <summary>
        /// Действия после выполнения повещения
        /// </summary>
        private com.TalnoNor.Trading.Alerts.AlertAfterExecuteAction afterExecuteAction;
        public com.TalnoNor.Trading.Alerts.AlertAfterExecuteAction AfterExecuteAction { get => afterExecuteAction; set => afterExecuteAction = value; }

        /// <summary>
        /// Действия при выполнении
        /// </summary>
        private com.TalnoNor.Trading.Alerts.AlertAction action;
        public com.TalnoNor.Trading.Alerts.AlertAction Action { get => action; set => action = value; }

        /// <summary>
        /// Способ уведомления
        /// </summary>
        private com.TalnoNor.Trading.Alerts.AlertNotification notification;
        public com.TalnoNor.Trading.Alerts.AlertNotification Notification { get => notification; set => notification = value; }

        /// <summary>
        /// Текст сообщения уведомления
        /// </summary>
        private string messageText;
        public string MessageText { get => messageText; set => messageText = value; }

        /// <summary>
        /// Действительно до ...
        /// </summary>
        private System.DateTime expiration;
        /// <summary>
        /// A DateTime cannot be null, so a message built with the parameterless constructor reports
        /// DateTime.MinValue until Expiration is set.
        /// </summary>
        public System.DateTime Expiration { get => expiration; set => expiration = value; }

        private OrderTypes.BasketOrder basketOrder;
        public OrderTypes.BasketOrder BasketOrder { get => basketOrder; set => basketOrder = value; }

        /// <summary>
        /// Инструмент
        /// </summary>
        private string basketTradableId;
        public string BasketTradableId { get => basketTradableId; set => basketTradableId = value; }

        /// <summary>
        /// Торговая площадка
        /// </summary>
        private System.Nullable<int> basketRouteId;
        public System.Nullable<int> BasketRouteId { get => basketRouteId; set => basketRouteId = value; }

        private string basketNote;
        public string BasketNote { get => basketNote; set => basketNote = value; }
    }

    public class AlgorithmGainersLosersMessage : AlgorithmListMessage
    {
        /// <summary>
        /// Runs after the AlgorithmListMessage and AlgorithmBaseMessage constructors, so this
        /// assignment is the last one and replaces any code those constructors may set.
        /// </summary>
        public AlgorithmGainersLosersMessage()
        {
            Code = CODE_SELVIFEN_ALGORITHM_GAINERS_LOSERS_MESSAGE;
        }
    }

    public class AlgorithmListMessage : AlgorithmBaseMessage
    {
        /// <summary>
        /// The list is created empty when the instance is built, so Legs reads as an empty list
        /// rather than null. That holds only until a caller assigns through the setter, which
        /// accepts null.
        /// </summary>
        private System.Collections.Generic.List<AlgorithmSettings.GainersLosersParameters> legs = new System.Collections.Generic.List<AlgorithmSettings.GainersLosersParameters>();
        /// <summary>
        /// A public field rather than a property. It is null until set, so a reader can tell "no
        /// sort order given" apart from any number.
        /// </summary>
        public System.Nullable<int> SortOrder;
        public System.Collections.Generic.List<AlgorithmSettings.GainersLosersParameters> Legs { get => legs; set => legs = value; }

        // The gainers/losers panel's names: the list's items (Legs) and how many of each side it shows (SortOrder,
        // the decoder's FieldAlgorithmTop).
    }
}
