/*
 * Orders instruments for display: non-options come before options. Options are ordered by base
 * name, expiry, strike, put/call and strike version, and futures by source name, then continuous
 * contracts first, then expiry. Other pairs are ordered by how closely their display name or
 * description matches a lowercase filter pattern, falling back to display name.
 */
using System.Collections.Generic;
using Instruments2;
namespace AccountLookup
{
	public partial class InstrumentComparer : IComparer<Trading.Orders.IInstrument>
	{
		public InstrumentComparer(string pattern)
		{
			this._pattern = pattern?.ToLower();
		}
		public InstrumentComparer() : this(default(string)) { }
		
		public int Compare(Trading.Orders.IInstrument x, Trading.Orders.IInstrument y)
		{
			bool xIsOption = x.isOptionSymbol();
			bool yIsOption = y.isOptionSymbol();

			bool xIsFuture = x.isFutureSymbol();
			bool yIsFurure = y.isFutureSymbol();
			// Sorting order:
			//1. Non options symbols should go first
			//2. Options sorted by base instrument
			//3. Options sorted by expiration date
			//4. Options sorted by strike price
			//5. Options sorted by call put

			int compareValue = xIsOption.CompareTo(yIsOption);

			// A nonzero value means exactly one is an option; false sorts before true, so the
			// non-option goes first.
			if (compareValue == 0)
			{
				if (xIsOption && yIsOption)
				{
					if (x.ForwardBaseInstrument != null &&
						y.ForwardBaseInstrument != null)
						compareValue = string.Compare(x.ForwardBaseInstrument.DisplayName, y.ForwardBaseInstrument.DisplayName);
					// When both bases exist and differ, the pair is ordered by pattern and display
					// name instead; if either base is null, compareValue stays 0 and expiry
					// decides.
					if (compareValue != 0)
					{
						return CompareRegular(x,y);
					}
					if (compareValue == 0)
						compareValue = x.ExpDate.CompareTo(y.ExpDate);
					if (compareValue == 0)
						compareValue = x.StrikePrice.CompareTo(y.StrikePrice);
					if (compareValue == 0)
						compareValue = x.PutCall.CompareTo(y.PutCall);
					if (compareValue == 0)
						compareValue = string.Compare(x.StrikeVersion, y.StrikeVersion);

					return compareValue;
				}
				else if (xIsFuture && yIsFurure)
				{
					compareValue = string.CompareOrdinal(x.SourceName, y.SourceName);
					if (compareValue == 0)
					{
						// Operands are swapped so a continuous contract sorts before a dated one
						// with the same source name.
						compareValue = y.IsContiniousContract.CompareTo(x.IsContiniousContract);
					}
					if (compareValue == 0)
						compareValue = x.ExpDate.CompareTo(y.ExpDate);

					return compareValue;
				}
				else
				{
					return CompareRegular(x,y);
				}
			}
			else
			{
				return compareValue;
			}
		}

		int CompareRegular(Trading.Orders.IInstrument x, Trading.Orders.IInstrument y)
		{
			// The helpers call StartsWith and Contains on the pattern, so they run only when one
			// is set.
			if (!string.IsNullOrEmpty(_pattern)) // filter pattern is specified
			{
				string lowerDisplayNameX = x.DisplayName?.ToLower();
				string lowerDisplayNameY = y.DisplayName?.ToLower();
				string lowerDescriptionX = x.Description?.ToLower();
				string lowerDescriptionY = y.Description?.ToLower();

				int compareResult;

				// Tried in order: exact display name, display-name prefix or substring, then the
				// same for description; the first helper that separates the pair, or finds both
				// matching, supplies the result.
				if (xsEqualsY(lowerDisplayNameX, lowerDisplayNameY, out compareResult) ||
					xContainsY(lowerDisplayNameX, lowerDisplayNameY, out compareResult) ||
					xsEqualsY(lowerDescriptionX, lowerDescriptionY, out compareResult) ||
					xContainsY(lowerDescriptionX, lowerDescriptionY, out compareResult))
				{
					return compareResult;
				}
				else  // filter pattern is not specified or it does not match none of symbols
				{
					return string.Compare(x.DisplayName, y.DisplayName);
				}
			}
			else  // filter pattern is not specified or it does not match none of symbols
			{
				return string.Compare(x.DisplayName, y.DisplayName);
			}
		}

		bool xsEqualsY(string a, string b, out int result)
		{
			// With pattern "ab", a "ab" and b "abc" give false.CompareTo(true) = -1, so the exact
			// match sorts first; both matching returns true with 0, and neither returns false.
			bool aStartsWith = a == _pattern;
			bool bStartsWith = b == _pattern;
			result = bStartsWith.CompareTo(aStartsWith);
			if (result == 0 && aStartsWith)
			{
				return true;
			}

			return result != 0;
		}

		bool xContainsY(string a, string b, out int result)
		{
			bool aStartsWith = string.IsNullOrEmpty(a) ? false : a.StartsWith(_pattern);
			bool bStartsWith = string.IsNullOrEmpty(b) ? false : b.StartsWith(_pattern);
			// Prefix matches beat substring matches, which beat non-matches, and ties within a
			// tier sort by the lowercase text: with pattern "ab", "abx" precedes "xab", which
			// precedes "xyz".
			result = bStartsWith.CompareTo(aStartsWith);
			if (result == 0 && aStartsWith)
			{
				result = a.CompareTo(b);
				return true;
			}

			bool aContains = false;

			if (result == 0)
			{
				// Contains comparison
				aContains = string.IsNullOrEmpty(a) ? false : a.Contains(_pattern);
				bool bContains = string.IsNullOrEmpty(b) ? false : b.Contains(_pattern);
				result = bContains.CompareTo(aContains);
			}

			if (result == 0 && aContains)
			{
				result = a.CompareTo(b);
				return true;
			}

			return result != 0;
		}
	}
}
