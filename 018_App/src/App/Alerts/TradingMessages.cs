/*
 * Three message types built on the shared Message base, and each constructor stamps the inherited
 * Code that marks the message kind. InstrumentSnapshotMessage holds four loosely named values, and
 * CloneFields copies them into a new instance. IpoResponseMessage holds a list of nested IpoOffer
 * entries, and each offer owns its own list of IpoOfferTier price levels. StopOutMessage is a flat
 * set of public fields. Apart from that one copy method, the types only store data and do no work.
 */
using System;
using System.Collections.Generic;
using Trading.PriceLimits;
using OrderTypes;
using Charting3;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace App.Alerts
{
	public class InstrumentSnapshotMessage : com.TalnoNor.Trading.message.Message
	{
		public string FirstText;
		public long? LongValue;
		public int? CountValue;
		public string SecondText;

		public InstrumentSnapshotMessage ()
		{
			// Code comes from a named constant on the base type, while StopOutMessage below uses a
			// bare literal.
			Code = com.TalnoNor.Trading.message.Message.CODE_SELVIFEN_TRADE_INSTRUMENT;
		}

		/// <summary>
		/// The copy gets Code from its own constructor, so it matches the source. Only the four
		/// fields below are carried over; any other state inherited from Message keeps the new
		/// instance's defaults.
		/// </summary>
		public InstrumentSnapshotMessage CloneFields ()
		{
			InstrumentSnapshotMessage copy = new InstrumentSnapshotMessage { FirstText = FirstText, LongValue = LongValue, CountValue = CountValue, SecondText = SecondText };
			return copy;
		}
	}

	public class IpoResponseMessage : com.TalnoNor.Trading.message.Message
	{
		/// <summary>
		/// The list starts empty, so IpoOffers is non-null until someone assigns null. The setter
		/// stores the given list as is, without copying it.
		/// </summary>
		private System.Collections.Generic.List<IpoOffer> ipoOffers = new System.Collections.Generic.List<IpoOffer> ();

		public System.Collections.Generic.List<IpoOffer> IpoOffers
		{
			get
			{
				return ipoOffers;
			}
			set
			{
				ipoOffers = value;
			}
		}

		public IpoResponseMessage ()
		{
			Code = CODE_SELVIFEN_IPO_RESPONSE_MESSAGE;
		}

		/// <summary>
		/// Quantity is nullable, but Price and Amount are plain doubles, so an unset price or
		/// amount reads as 0 rather than as missing.
		/// </summary>
		public class IpoOffer
		{
			private string name;
			private string description;
			private long? quantity;
			private string currency;
			private double price;
			private double amount;
			private string status;
			/// <summary>
			/// An unset date reads as DateTime.MinValue.
			/// </summary>
			private DateTime date;
			public System.Collections.Generic.List<IpoOfferTier> Tiers {
				get
				{
					return tiers;
				}
				set
				{
					tiers = value;
				}
			}

			/// <summary>
			/// Tiers start as an empty list, and the setter replaces the reference without copying.
			/// </summary>
			private System.Collections.Generic.List<IpoOfferTier> tiers =
				new System.Collections.Generic.List<IpoOfferTier>();

			public string Name {
				get
				{
					return name;
				}
				set
				{
					name = value;
				}
			}

			public string Description {
				get
				{
					return description;
				}
				set
				{
					description = value;
				}
			}

			public long? Quantity {
				get
				{
					return quantity;
				}
				set
				{
					quantity = value;
				}
			}

			public string Currency {
				get
				{
					return currency;
				}
				set
				{
					currency = value;
				}
			}

			public double Price {
				get
				{
					return price;
				}
				set
				{
					price = value;
				}
			}

			public double Amount {
				get
				{
					return amount;
				}
				set
				{
					amount = value;
				}
			}

			public string Status {
				get
				{
					return status;
				}
				set
				{
					status = value;
				}
			}

			public DateTime Date {
				get
				{
					return date;
				}
				set
				{
					date = value;
				}
			}

		}

		/// <summary>
		/// One bid/ask level of an offer, with sizes held as doubles rather than whole counts.
		/// </summary>
		public class IpoOfferTier
		{
			private int level;
			private double bidPrice;
			private double askPrice;
			private double bidSize;
			private double askSize;
			public int Level {
				get
				{
					return level;
				}
				set
				{
					level = value;
				}
			}

			public double BidPrice {
				get
				{
					return bidPrice;
				}
				set
				{
					bidPrice = value;
				}
			}

			public double AskPrice {
				get
				{
					return askPrice;
				}
				set
				{
					askPrice = value;
				}
			}

			public double BidSize {
				get
				{
					return bidSize;
				}
				set
				{
					bidSize = value;
				}
			}

			public double AskSize {
				get
				{
					return askSize;
				}
				set
				{
					askSize = value;
				}
			}

		}

	}

	public class StopOutMessage : com.TalnoNor.Trading.message.Message
	{
		public string Note;
		public int Reason;
		public com.TalnoNor.Trading.message.StopOutType StopOutKind;
		public double Threshold;
		public double MarginLevel;
		public System.Boolean IsForced;

		public StopOutMessage ()
		{
			// A literal code, unlike the constant used by the other two classes in this file.
			Code = 13;
		}

	}



}
