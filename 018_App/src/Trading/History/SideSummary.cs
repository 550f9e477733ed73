/*
 * Calculate condenses Entries into two price totals, one for entries whose PositiveTradedDirection
 * is 10000 and one for 10001, plus their mean ATR. The properties only report what the last
 * Calculate stored.
 */
using System;
using System.Collections.Generic;

namespace Trading.History
{
	public class SideSummary
	{
		public List<VWAPSessionBorder> Entries;
		private double _positive;
		public int DominantSide;
		private double _negative;

		public double NetVolume
		{
			get 
			{
				return _positive;
			}
		}

		public double MinVolume
		{
			get 
			{
				return _negative;
			}
		}

		public double MaxVolume
		{
			get 
			{
				return _negative + _positive;
			}
		}

		public decimal AverageValue
		{
			get 
			{
				return _ATR;
			}
		}

		private decimal _ATR;

		public SideSummary() 
		{
			 Entries = new List<VWAPSessionBorder>();
		}

		/// <summary>
		/// MinVolume gets the smaller total, NetVolume their absolute difference and MaxVolume
		/// their sum, which equals the larger total. DominantSide is 10000 only when that total is
		/// larger, so a tie gives 10001. For example, totals 30 and 20 give 20, 10, 30 and 10000.
		/// With no entries, the average ATR keeps its earlier value.
		/// </summary>
		public void Calculate()
		{
			double totalPositveDirection = 0;
			double totalNegativeDirection = 0;

			decimal totATR=0;

			foreach(VWAPSessionBorder s in Entries)
			{
				if(s.PositiveTradedDirection == 10000)
				{
					totalPositveDirection += s.price;
				}
				else if(s.PositiveTradedDirection == 10001)
				{
					totalNegativeDirection += s.price;
				}

				totATR+=s.ATR;
			}

			if(Entries.Count>0)
			{
				_ATR = totATR/Entries.Count;
			}

			_negative = Math.Min(totalPositveDirection, totalNegativeDirection);
			_positive = (totalPositveDirection - totalNegativeDirection);
			
			DominantSide = _positive > 0 ? 10000 : 10001;

			_positive = Math.Abs(_positive);
		}
	}
}
