/*
 * Holds the trading defaults for one base instrument type: lot size, volume limits and step,
 * scale, and price increments. The constructors chain. The first sets the volume defaults, the
 * second derives the small and big price steps and the price digits from one increment, and the
 * third then overrides the digits and the lot size. SetVolumeLimits snaps new limits onto
 * multiples of the lot step. In that method -1 means "leave unchanged". Clone builds a new
 * instance of the same type and fills it through CopyTo, which copies the settable values through
 * their properties.
 */
using System;
using com.TalnoNor.Trading.cache;

namespace OrderTypes
{
	public class InstrumentSettings : ICloneable
	{
		private BaseInstrumentType instrumentType;

		private int lotSize;

		private decimal defaultVolume;

		private decimal minVolume;

		private decimal maxVolume;

		private decimal volumeStep;

		private double scale;

		private int digitsMode;

		private int priceDigits;

		private double priceStep;

		private double bigPriceStep;

		private double smallPriceStep;

		public BaseInstrumentType InstrumentType
		{
			get
			{
				return this.instrumentType;
			}
		}

		public InstrumentSettings(BaseInstrumentType type)
		{
			// The price step, price digits and the big and small steps stay 0 here; only the
			// priceInc constructors set them.
			this.instrumentType = type;
			this.lotSize = 1;
			this.minVolume = decimal.One;
			this.scale = 10000.0;
			// Scale must be assigned first, because the maximum volume is derived from it: 10000 ×
			// 10 gives 100000.
			this.maxVolume = (decimal)this.scale * new decimal(10);
			this.volumeStep = decimal.One;
			this.defaultVolume = decimal.One;
			this.digitsMode = 0;
		}

		public InstrumentSettings(BaseInstrumentType type, double priceInc) : this(type)
		{
			this.priceStep = priceInc;
			// Both steps are multiples of the increment. For example, 0.0001 gives a small step of
			// 0.0002, a big step of 0.001 and 4 price digits.
			this.smallPriceStep = this.priceStep * 2.0;
			this.bigPriceStep = this.priceStep * 10.0;
			this.priceDigits = InstrumentSettings.CountDecimals(priceInc);
		}

		public InstrumentSettings(BaseInstrumentType type, double priceInc, int precision, int lotSize) : this(type, priceInc)
		{
			// The explicit precision replaces the digit count that the chained constructor took
			// from priceInc.
			this.priceDigits = precision;
			this.lotSize = lotSize;
		}

		/// <summary>
		/// Counts the characters after the first '.' or ',' in the culture-formatted text, and
		/// returns 0 when there is no separator; 0.01 gives 2.
		/// </summary>
		public static int CountDecimals(double price)
		{
			string text = price.ToString();
			int num = text.IndexOfAny(new char[]
			{
				'.',
				','
			});
			int result = (num == -1) ? 0 : (text.Length - num - 1);
			// At 6 or more digits the value is formatted again as a float, whose fewer significant
			// digits can shorten a long binary tail.
			if (result >= 6)
			{
				text = ((float)price).ToString();
				num = text.IndexOfAny(new char[]
				{
					'.',
					','
				});
				result = ((num == -1) ? 0 : (text.Length - num - 1));
			}
			return result;
		}

		public int LotSize
		{
			get
			{
				return this.lotSize;
			}
			set
			{
				this.lotSize = value;
			}
		}

		public decimal DefaultVolume
		{
			get
			{
				return this.defaultVolume;
			}
			set
			{
				this.defaultVolume = value;
			}
		}

		public decimal MinVolume
		{
			get
			{
				return this.minVolume;
			}
			set
			{
				this.minVolume = value;
			}
		}

		public void SetVolumeLimits(decimal min, decimal max, decimal lotStep)
		{
			// Each limit is snapped only when both it and the step are given. A minimum below the
			// step becomes the step; otherwise it rounds up to a multiple: min 1.2 with step 0.5
			// gives ceiling(2.4) × 0.5 = 1.5.
			if (min != decimal.MinusOne && lotStep != decimal.MinusOne)
			{
				if (min < lotStep)
				{
					min = lotStep;
				}
				else
				{
					min = Math.Ceiling(min / lotStep) * lotStep;
				}
			}
			if (max != decimal.MinusOne && lotStep != decimal.MinusOne)
			{
				// A maximum at or below the step becomes the step; otherwise it rounds down: max
				// 7.3 with step 0.5 gives truncate(14.6) × 0.5 = 7.0.
				if (max <= lotStep)
				{
					max = lotStep;
				}
				else
				{
					max = Math.Truncate(max / lotStep) * lotStep;
				}
			}
			// A -1 argument leaves the stored value as it was.
			if (min != decimal.MinusOne)
			{
				this.minVolume = min;
			}
			if (max != decimal.MinusOne)
			{
				this.maxVolume = max;
			}
			if (lotStep != decimal.MinusOne)
			{
				this.volumeStep = lotStep;
			}
		}

		public decimal MaxVolume
		{
			get
			{
				return this.maxVolume;
			}
			set
			{
				// Zero and negative values are ignored and the previous maximum stays; CopyTo goes
				// through this setter as well.
				if (value <= decimal.Zero)
				{
					return;
				}
				this.maxVolume = value;
			}
		}

		public decimal VolumeStep
		{
			get
			{
				return this.volumeStep;
			}
			set
			{
				this.volumeStep = value;
			}
		}

		public double Scale
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
			}
		}

		public int DigitsMode
		{
			get
			{
				return this.digitsMode;
			}
			set
			{
				this.digitsMode = value;
			}
		}

		public int PriceDigits
		{
			get
			{
				return this.priceDigits;
			}
			set
			{
				this.priceDigits = value;
			}
		}

		public double PriceStep
		{
			get
			{
				return this.priceStep;
			}
			set
			{
				this.priceStep = value;
			}
		}

		public double BigPriceStep
		{
			get
			{
				return this.bigPriceStep;
			}
			set
			{
				this.bigPriceStep = value;
			}
		}

		public double SmallPriceStep
		{
			get
			{
				return this.smallPriceStep;
			}
			set
			{
				this.smallPriceStep = value;
			}
		}

		public object Clone()
		{
			// The constructor leaves the price fields at 0, so their values come from CopyTo; the
			// instrument type is taken here because CopyTo does not copy it.
			InstrumentSettings settings = new InstrumentSettings(this.instrumentType);
			this.CopyTo(settings);
			return settings;
		}

		public void CopyTo(InstrumentSettings sett)
		{
			sett.LotSize = this.LotSize;
			sett.DefaultVolume = this.DefaultVolume;
			sett.MaxVolume = this.MaxVolume;
			sett.MinVolume = this.MinVolume;
			sett.VolumeStep = this.VolumeStep;
			sett.Scale = this.Scale;
			sett.DigitsMode = this.DigitsMode;
			sett.PriceDigits = this.PriceDigits;
			sett.PriceStep = this.PriceStep;
			sett.BigPriceStep = this.BigPriceStep;
			sett.SmallPriceStep = this.SmallPriceStep;
		}
	}
}
