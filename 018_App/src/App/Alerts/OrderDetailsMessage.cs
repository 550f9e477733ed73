/*
 * Message describing one order of an account and session, with prices, fill amount, state,
 * timestamps, ranks, currencies and display text; the constructor sets Code to 96.
 */
using System;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class OrderDetailsMessage : Message
    {
        public long accountId;
        public long session;
        public string number;
        public int type;
        public double Price;
        public double StopPrice;

        public byte accountantMode;

        public double Filled;

        public double AveragePrice;

        public byte OrderState;

        public DateTime CreatedAt;

        public DateTime UpdatedAt;

        public DateTime Closed;

        public int internalAccountRank;
        public int maxTicketRank;
        public string currency;
        public string custom_currency;

        public string disclaimer_text;
        public string time_zone;

        /// <summary>
        /// These two are the only nullable fields, so a message can carry no value for them instead
        /// of false or zero.
        /// </summary>
        public bool? startMargin;
        public byte? ValidityType;

        /// <summary>
        /// Starts at 10030 in every new instance, and keeps that value unless a sender overwrites
        /// it.
        /// </summary>
        public int FormatVersion = 10030;

        public OrderDetailsMessage() { Code = 96; }
    }
}
