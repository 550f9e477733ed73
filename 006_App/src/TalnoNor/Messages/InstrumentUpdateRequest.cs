using System;
using System.Collections.Generic;
using FieldModel;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using Messages3;
using ReferenceModels;
using LorbeVik.Cache.Instruments;
using HistoryData;
using Helpers;
using Messages2;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace TalnoNor.Messages
{
    internal class InstrumentUpdateRequest : TradeMessageBase
    {
        public InstrumentUpdateRequest()
            : this(new FieldSet())
        {
        }

        public InstrumentUpdateRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 403;
            SetDefaults();
        }

        public DateTime StartTime
        {
            get
            {
                if (!HasField(FieldTags.StartTime))
                {
                    return DateTime.MinValue;
                }

                return (DateTime)GetField(FieldTags.StartTime);
            }

            set
            {
                SetField(FieldTags.StartTime, value);
            }
        }

        public DateTime EndTime
        {
            get
            {
                if (!HasField(FieldTags.EndTime))
                {
                    return DateTime.MinValue;
                }

                return (DateTime)GetField(FieldTags.EndTime);
            }

            set
            {
                SetField(FieldTags.EndTime, value);
            }
        }

        /// <summary>
        /// This property is stored under the PortfolioId tag, and QuoteRouteId and AccountNumber
        /// below are also stored under tags with other names. Readers of the field set must use the
        /// same tags. TradableId, a long, goes under the long tradable instrument id tag.
        /// </summary>
        public int InstrumentId
        {
            get
            {
                if (!HasField(FieldTags.PortfolioId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.PortfolioId);
            }

            set
            {
                SetField(FieldTags.PortfolioId, value);
            }
        }

        public long TradableId
        {
            get
            {
                if (!HasField(FieldTags.TradableInstrumentId))
                {
                    return 0L;
                }

                return (long)GetField(FieldTags.TradableInstrumentId);
            }

            set
            {
                SetField(FieldTags.TradableInstrumentId, value);
            }
        }

        public int QuoteRouteId
        {
            get
            {
                if (!HasField(FieldTags.AccountId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.AccountId);
            }

            set
            {
                SetField(FieldTags.AccountId, value);
            }
        }

        public string ExchangeCode
        {
            get
            {
                return GetField(FieldTags.ExchangeCode) as string;
            }

            set
            {
                SetField(FieldTags.ExchangeCode, value);
            }
        }

        public int AccountNumber
        {
            get
            {
                if (!HasField(FieldTags.InstrumentId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.InstrumentId);
            }

            set
            {
                SetField(FieldTags.InstrumentId, value);
            }
        }

        public byte Channel
        {
            get
            {
                if (!HasField(FieldTags.Channel))
                {
                    return 0;
                }

                return (byte)GetField(FieldTags.Channel);
            }

            set
            {
                SetField(FieldTags.Channel, value);
            }
        }

        public short Flags
        {
            get
            {
                if (!HasField(FieldTags.Flags))
                {
                    return 0;
                }

                return (short)GetField(FieldTags.Flags);
            }

            set
            {
                SetField(FieldTags.Flags, value);
            }
        }

        public int Mode
        {
            get
            {
                if (!HasField(FieldTags.Mode))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.Mode);
            }

            set
            {
                SetField(FieldTags.Mode, value);
            }
        }

        public int ClientId
        {
            get
            {
                if (!HasField(FieldTags.ClientId))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.ClientId);
            }

            set
            {
                SetField(FieldTags.ClientId, value);
            }
        }

        public int Tradability
        {
            get
            {
                if (!HasField(FieldTags.Tradability))
                {
                    return 0;
                }

                return (int)GetField(FieldTags.Tradability);
            }

            set
            {
                SetField(FieldTags.Tradability, value);
            }
        }

        public byte Level
        {
            get
            {
                if (!HasField(FieldTags.Level))
                {
                    return 0;
                }

                return (byte)GetField(FieldTags.Level);
            }

            set
            {
                SetField(FieldTags.Level, value);
            }
        }

        public static InstrumentUpdateRequest FromMessage(TradeRecord message, MessageProcessor parent)
        {
            InstrumentUpdateRequest request = new InstrumentUpdateRequest();

            // A value of 0 means unset, so the time field stays absent. The getter then returns
            // DateTime.MinValue.
            if (message.StartedAt != 0L)
            {
                request.StartTime = new DateTime(message.StartedAt);
            }

            if (message.EndedAt != 0L)
            {
                request.EndTime = new DateTime(message.EndedAt);
            }

            if (message.Instrument != null)
            {
                InstrumentDescription description = message.Instrument;

                // Continuous instruments are addressed by InstrumentId and all others by
                // TradableId, and only one of the two is ever set. Convert throws if the id does
                // not fit in the target type.
                if (description.IsContiniouse)
                {
                    request.InstrumentId = Convert.ToInt32(description.InstrumentId);
                }

                else
                {
                    request.TradableId = Convert.ToInt64(description.TradableId);
                }

                request.QuoteRouteId = description.QuoteRouteId;
            }

            if (!string.IsNullOrEmpty(message.Symbol))
            {
                request.ExchangeCode = message.Symbol;
            }

            // The comment and note are used only when they parse as an int. Text that doesn't
            // parse leaves the AccountNumber or ClientId field absent, and the getter then reads
            // it as 0.
            if (!string.IsNullOrEmpty(message.Comment))
            {
                int accountNumber;

                if (Int32.TryParse(message.Comment, out accountNumber))
                {
                    request.AccountNumber = accountNumber;
                }
            }

            // These casts truncate without a check. A precision of 300 becomes channel 44.
            request.Channel = (byte)message.Precision;
            request.Flags = (short)message.Quantity;
            request.Mode = 4;

            if (!string.IsNullOrEmpty(message.Note))
            {
                int clientId;

                if (Int32.TryParse(message.Note, out clientId))
                {
                    request.ClientId = clientId;
                }
            }

            // The request id is assigned after the content fields are set and before Tradability
            // and Level.
            request.AssignRequestId();

            // Tradability is set only for series that are not closed. For a closed one the field
            // stays absent and the getter reads it as 0.
            if (!message.IsClosed)
            {
                request.Tradability = CandleSeries.DefaultTradability;
            }

            request.Level = (byte)(int)message.Category;

            return request;
        }
    }
}
