using System;
using System.Collections.Generic;
using System.Linq;
using Google.ProtocolBuffers.Messages;
using com.TalnoNor.Trading.util;
using TimeZoneHelper = TradeHistory.TimeZoneConverter;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// Holds the trading sessions of one market together with the server time zone offset; session
    /// times are read in that zone.
    /// </summary>
    [Serializable]
    public class SessionsContainer
    {
        public readonly int Id;
        public readonly string Name;

        /// <summary>
        /// Номер текущей торговой сессии.
        /// </summary>
        public int CurrentSessionId;

        public bool UseIntradayMarginCoef = false;

        /// <summary>
        /// Часовой пояс сервера. Все время торговых сессий надо рассматривать именно по этому часовому поясу
        /// </summary>
        public int TimeZoneOffset;

        /// <summary>
        /// Торговые сессии
        /// </summary>
        public List<TradingSession> Sessions;

        /// <summary>
        /// Признак отсутствия доступа к аукционной торговле
        /// </summary>
        public bool BlockTrading;

        public DateTime ServerBeginDayDate;

        public TradingSession GetSessionByID(int Id)
        {
            // Returns null when no session has this Id; callers must check.
            return Sessions.FirstOrDefault(m => m.Id == Id);
        }

        public SessionsContainer(int id, string name)
        {
            Id = id;
            Name = name;
            // Starts with an empty list so GetSessionByID and ToMessage never see a null
            // collection.
            Sessions = new List<TradingSession>();
        }

        public SessionsContainerMessage ToMessage()
        {
            // BlockTrading and ServerBeginDayDate are not copied into the message.
            return new SessionsContainerMessage
            {
                Id = Id,
                Name = Name,
                CurrentSessionId = CurrentSessionId,
                UseIntradayMarginCoef = UseIntradayMarginCoef,
                Sessions = Sessions,
                TimeZoneOffset = TimeZoneOffset
            };
        }
        
    }

    //полня информация о сессиях и рынках
    [Serializable]
    public class TradingSession
    {
        #region свойства              
        public int Id;
        public string Description;
        //начало основной сессии.
        public TimeSpan Begin;
        //конец основной сессии.          
        public TimeSpan End;
        // для вычисления, в текущей ли сессии время
        private TimeSpan _begin, _end;
        /// <summary>
        /// Date for which _begin and _end were last computed; starts as default(DateTime), so the
        /// first call always recomputes.
        /// </summary>
        private DateTime _date;

        /// <summary>
        /// Eight entries: indexes 0 to 6 follow DayOfWeek (0 is Sunday), index 7 holds the hours of
        /// a shortened day.
        /// </summary>
        private TimeSpan[] begins;
        private TimeSpan[] ends;
        /// <summary>
        /// Часовой пояс, по которому считаются параметры сессии
        /// </summary>
        public string timeZoneID;
        /// <summary>
        /// Начало текущего дня на сервере (по часовому поясу сервера)
        /// </summary>
        public DateTime ServerBeginDayDate;
        /// <summary>
        /// Основной тип сессии..
        /// </summary>
        public MainTypes MainType;
        /// <summary>
        /// Подтип сессии.
        /// </summary>
        public SubTypes SubType;
        /// <summary>
        /// Признак внутридневной сессии
        /// </summary>
        public bool isIntraday;
        /// <summary>
        /// Норматив снижения 2-го фонового уровня маржи позиций только по количеству до нуля
        /// </summary>
        public bool DecreaseOnlyPositionCount;
        /// <summary>
        /// Признак основного клиринга и постклиринга
        /// </summary>
        public DayPeriods DayPeriod;

        public List<int> AllowedOrderTypes;

        public SessionOpeartions AllowedOperations;

        /// <summary>
        /// Список исключений во времени торговли (для коротких дней и праздников)
        /// </summary>
        public List<HolidayDescription> HolidaysList;
        #endregion свойства

        #region методы
        /// <summary>
        /// Returns true when the time of day lies inside this session's hours for that calendar
        /// date, inclusive at both ends. Begin and end are cached per date, so repeated calls for
        /// the same day skip the holiday scan.
        /// </summary>
        public bool CheckSession(DateTime datetime) {
            var date = datetime.Date;
            if (_date != date) {
                HolidayDescription holidayDescription = null;
                // Only the first holiday entry matching the date is used.
                for (int i = 0; i < HolidaysList.Count; i++) {
                    if (HolidaysList[i].Date == date) {
                        holidayDescription = HolidaysList[i];
                        break;
                    }
                }

                var isHoliday = holidayDescription != null;
                // A holiday that is not SHORTED uses the normal weekday hours here; only a
                // shortened day switches to slot 7.
                var isShort = isHoliday && holidayDescription.HolidayType == DayType.SHORTED;
                
                var dayOfWeek = datetime.DayOfWeek;

                _begin = GetBegin(dayOfWeek, isShort);
                _end = GetEnd(dayOfWeek, isShort);

                _date = date;
            }

            var time = datetime.TimeOfDay;
            // Equal begin and end fall through to false, so a zero-length session never matches.
            if (_begin < _end)
            {
                if (_begin <= time && time <= _end)
                    return true;
            }
            else if (_begin > _end)// на пересечение суток
            {
                // Overnight session, e.g. begin 19:00 and end 02:00: 23:30 and 01:00 match, 12:00
                // does not.
                if (time >= _begin || time <= _end)
                    return true;
            }
            return false;
        }

        public TimeSpan GetBegin(DayOfWeek dayOfWeek, bool isShort=false)
        {
            // Index 7 is the shortened-day slot; the array must have at least eight entries or
            // this throws.
            if (isShort) return begins[7];
            return begins[(int)dayOfWeek];
        }
        public TimeSpan GetEnd(DayOfWeek dayOfWeek, bool isShort = false)
        {
            if (isShort) return ends[7];
            return ends[(int)dayOfWeek];
        }

        /// <summary>
        /// Текущая дата по времени сервера
        /// </summary>
        public DateTime ServerTodayDate
        {
            get
            {
                // Without a zone id, or when the helper finds no zone, the stored value is used as
                // is.
                var tz = timeZoneID != null ? TimeZoneHelper.GetTimeZone(timeZoneID) : null;
                if (tz != null)
                {
                    // ServerBeginDayDate is treated as UTC here and shifted into the session zone
                    // before the date is taken.
                    return TimeZoneInfo.ConvertTimeFromUtc(ServerBeginDayDate, tz).Date;
                }
                else return ServerBeginDayDate.Date;
            }
        }
        #endregion методы

        #region статические методы
        public bool IsMain
        {
            get {
                return this.DayPeriod == DayPeriods.MAIN;
            }
        }

        /// <summary>
        /// Проверяет является ли тип торгов входящим в предторговый
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsPreType(MainTypes type)
        {
            switch (type)
            {
                case MainTypes.AUCTION_PRE_OPEN:
                case MainTypes.CONTINUOUS_PRE:
                case MainTypes.AUCTION_PRE_CLOSE:
                case MainTypes.AUCTION_PRE_MAIN_OPEN:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Проверяет является ли тип торгов входящим в основной
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsMainType(MainTypes type)
        {
            // Opening auction through clearing form the main trading phase; none of these belong
            // to IsPreType or IsPostType.
            return (type == MainTypes.AUCTION_OPEN ||
                    type == MainTypes.MAIN_CONTINUOUS1 ||
                    type == MainTypes.IN_BETWEEN_CLEARING ||
                    type == MainTypes.MAIN_CONTINUOUS2 ||
                    type == MainTypes.AUCTION_CLOSE ||
                    type == MainTypes.CLEARING);
        }

        /// <summary>
        /// Проверяет является ли тип торжов входящим в постторговый
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsPostType(MainTypes type)
        {
            switch (type)
            {
                // Settlement clearing counts as post-trading, unlike CLEARING, which counts as
                // main.
                case MainTypes.SETTLEMENT_CLEARING:
                case MainTypes.AUCTION_POST_OPEN:
                case MainTypes.CONTINUOUS_POST:
                case MainTypes.AUCTION_POST_CLOSE:
                    return true;
                default:
                    return false;
            }
        }
        #endregion статические методы

        #region конструкторы
        public TradingSession()
        {
            Description = "";
            Begin = new TimeSpan();
            End = new TimeSpan();
            AllowedOrderTypes = new List<int>();
            // Eight slots: seven weekdays plus the shortened-day entry.
            begins = new TimeSpan[8];
            ends = new TimeSpan[8];
            HolidaysList = new List<HolidayDescription>();
        }

        /// <summary>
        /// The arrays are stored as passed, not copied, and must hold eight entries. Begin and End
        /// capture today's local weekday at construction and do not change later.
        /// </summary>
        public TradingSession(string description, DayPeriods dayPeriod, TimeSpan[] begins, TimeSpan[] ends) : this()
        {
            this.Description = description;
            this.DayPeriod = dayPeriod;
            this.begins = begins;
            this.ends = ends;
            this.Begin = GetBegin(Utils.ServerTime.DayOfWeek, false);
            this.End = GetEnd(Utils.ServerTime.DayOfWeek, false);
        }
        public TradingSession(string description, DayPeriods dayPeriod, TimeSpan begin, TimeSpan end) : this()
        {
            this.Description = description;
            this.DayPeriod = dayPeriod;
            // The same hours for every weekday and for the shortened day.
            this.begins = new TimeSpan[] { begin, begin, begin, begin, begin, begin, begin, begin };
            this.ends = new TimeSpan[] { end, end, end, end, end, end, end, end };
            this.Begin = begin; 
            this.End = end;
        }
        #endregion конструкторы

        public override string ToString()
        {
            return String.Format("({0} - {1})", Begin, End) + (IsMain ? "  Main" : "");
        }
    }
}
