/*
 * Instrument details message: identifiers (number, symbol, ISIN, CUSIP, long name), price format
 * (decimals, tick size and lot size), an image as raw bytes, a kind byte, session and holiday
 * lists, and trading flags. Every property simply stores and returns its field, with no checks.
 */
using System.Drawing;
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using CommonLib;
using EntitlementSubscriptions;


namespace App.Alerts
{
	public class InstrumentDetailsMessage : Message
	{
		public InstrumentDetailsMessage()
		{
			this.Code = 125;
		}

		private int number;
		private string symbol;
		private string isin;
		private string cusip;
		private string longName;
		private int decimals;
		/// <summary>
		/// Decimals, TickSize and LotSize are stored independently; nothing here derives one from
		/// another.
		/// </summary>
		private double tickSize;
		private double lotSize;
		private bool isActive;
		/// <summary>
		/// The Image property hands out the same array it holds, so changes through it alter the
		/// message's data.
		/// </summary>
		private byte[] image;
		/// <summary>
		/// Kind is a byte, so it ranges from 0 to 255.
		/// </summary>
		private byte kind;

		/// <summary>
		/// These lists are not created here, so Sessions and Holidays are null until assigned;
		/// check before adding to them.
		/// </summary>
		private List<InstrumentFilter> sessions;
		private List<FilterOptions> holidays;

		/// <summary>
		/// The three flags start false until the sender sets them.
		/// </summary>
		private bool isTradable;
        private bool isShortable;
        private bool isMarginable;


        public int Number
        {
            get => this.number;
            set => this.number = value;
        }

        public string Symbol
        {
            get => this.symbol;
            set => this.symbol = value;
        }

        public string Isin
        {
            get => this.isin;
            set => this.isin = value;
        }

        public string Cusip
        {
            get => this.cusip;
            set => this.cusip = value;
        }

        public string LongName
        {
            get => this.longName;
            set => this.longName = value;
        }

        public int Decimals
        {
            get => this.decimals;
            set => this.decimals = value;
        }

        public double TickSize
        {
            get => this.tickSize;
            set => this.tickSize = value;
        }

        public double LotSize
        {
            get => this.lotSize;
            set => this.lotSize = value;
        }

        public bool IsActive
        {
            get => this.isActive;
            set => this.isActive = value;
        }

        public byte[] Image
        {
            get => this.image;
            set => this.image = value;
        }

        public byte Kind
        {
            get => this.kind;
            set => this.kind = value;
        }

        public List<InstrumentFilter> Sessions
        {
            get => this.sessions;
            set => this.sessions = value;
        }

        public List<FilterOptions> Holidays
        {
            get => this.holidays;
            set => this.holidays = value;
        }

        public bool IsTradable
        {
            get => this.isTradable;
            set => this.isTradable = value;
        }

        public bool IsShortable
        {
            get => this.isShortable;
            set => this.isShortable = value;
        }

        public bool IsMarginable
        {
            get => this.isMarginable;
            set => this.isMarginable = value;
        }
    }
}
