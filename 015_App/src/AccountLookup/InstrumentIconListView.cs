using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calendar;

namespace AccountLookup
{
  /// <summary>
  /// Comparer that orders options and futures by contract details and all other instruments
  /// by how well their display name or description matches the search pattern.
  /// Matched names are shown first.
  /// </summary>
  public class SymbolOrderComparer : IComparer<Trading.Orders.IInstrument>
  {
    /// <summary>
    /// Stored lower-cased once so each comparison can match against lower-cased names and
    /// descriptions without re-casing the pattern.
    /// </summary>
    private string _pattern;

    public SymbolOrderComparer(string pattern)
    {
      _pattern = pattern?.ToLower();
    }
    public SymbolOrderComparer() : this((string)null)
    {
    }

    public int Compare(Trading.Orders.IInstrument a, Trading.Orders.IInstrument b) {
      bool optA = a.isOptionSymbol();
      bool optB = b.isOptionSymbol();
      bool futA = a.isFutureSymbol();
      bool futB = b.isFutureSymbol();

      // false sorts before true, so non-options come before options; the later branches run only
      // when both are options or both are not.
      int result = optA.CompareTo(optB);
      if (result == 0)
      {
        if (optA && optB)
        {
          // The underlying is compared only when both sides have one; otherwise ordering falls
          // through to expiry.
          if (a.ForwardBaseInstrument != null && b.ForwardBaseInstrument != null)
          {
            result = string.Compare(a.ForwardBaseInstrument.DisplayName, b.ForwardBaseInstrument.DisplayName);
          }
          if (result == 0) result = a.ExpDate.CompareTo(b.ExpDate);
          if (result == 0) result = a.StrikePrice.CompareTo(b.StrikePrice);
          if (result == 0) result = a.PutCall.CompareTo(b.PutCall);
        }
        else if (futA && futB)
        {
          // Operands are swapped so a continuous contract (true) sorts before dated contracts.
          result = b.IsContiniousContract.CompareTo(a.IsContiniousContract);

          if (result == 0) result = a.ExpDate.CompareTo(b.ExpDate);
        }
        else if (!string.IsNullOrEmpty(_pattern)) //if pattern is empty then we fall back to sorting by display name only.
        {
          string dispNameA = a.DisplayName?.ToLower();
          string dispNameB = b.DisplayName?.ToLower();

          string descA = a.Description?.ToLower();
          string descB = b.Description?.ToLower();

          //first check for exact matches on the display names
          if (IsExactMatch(dispNameA, dispNameB, out result))
          {
            // Two exact display-name matches are ordered by description.
            if (result == 0) result = string.Compare(descA, descB);
            return result;
          }

          //now check matches at the start.
          if (StartsWithPattern(dispNameA, dispNameB, out result))
          {
            return result;
          }

          //check exact match in description.
          if (IsExactMatch(descA, descB, out result))
          {
            return result;
          }

          //check matches at the start in the description.
          if (StartsWithPattern(descA,descB, out result))
          {
            return result;
          }

          result = string.Compare(a.DisplayName, b.DisplayName);//default sort in else case.
        }
        else
          result = string.Compare(a.DisplayName, b.DisplayName);//default sort in final else case.
      }
      return result;
    }
 
    private bool IsExactMatch(string a, string b, out int result)
    {
      // Both strings are lower-cased, so this is a case-insensitive equality; a null name never
      // matches a non-null pattern.
      bool aIsExact = a == _pattern;
      bool bIsExact = b == _pattern;

      // Swapped operands make the matching side sort first, e.g. aIsExact=true, bIsExact=false
      // gives -1.
      result = bIsExact.CompareTo(aIsExact);
      if (result == 0 && aIsExact)
      {
        //ideally if both are exact then it wouldn't be here since it will be only one of this element.
        return true;
      }

      return result != 0;
    }

    private bool StartsWithPattern(string a, string b, out int result)
    {
      // Empty or null text is skipped before StartsWith; an empty pattern never reaches here
      // because Compare checks for it.
      bool aStart = !string.IsNullOrEmpty(a) && a.StartsWith(_pattern);
      bool bStart = !string.IsNullOrEmpty(b) && b.StartsWith(_pattern);

      result = bStart.CompareTo(aStart);
      if (result == 0 && aStart)
      {
        //sort based on name, if both are starting.
        result = a.CompareTo(b);

        return true;
      }

      // Substring matches are checked only when neither or both start with the pattern; when both
      // start, the method has already returned.
      bool aMid = false;
      if (result == 0)
      {
        aMid = !string.IsNullOrEmpty(a) && a.Contains(_pattern);
        bool bMid = !string.IsNullOrEmpty(b) && b.Contains(_pattern);

        result = bMid.CompareTo(aMid);
      }


      if (result == 0 && aMid)
      {
        result = a.CompareTo(b);

        return true;
      }

      return result != 0;
    }
  }

  /// <summary>
  /// Equality comparer on display names.
  /// </summary>
  public class DisplayNameEqualityComparer : IEqualityComparer<Trading.Orders.IInstrument>
  {
    private static DisplayNameEqualityComparer _insProvider;

    /// <summary>
    /// Singleton reference for all.
    /// </summary>
    public static DisplayNameEqualityComparer Instance
    {
      get
      {
        // Not synchronized; concurrent first access can create more than one instance, which
        // compare the same way.
        if(_insProvider == null)
        {
          _insProvider = new DisplayNameEqualityComparer();
        }
        return _insProvider;
      }
    }

    /// <summary>
    /// See <see cref="IEqualityComparer.Equals"/> for more info.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public bool Equals(Trading.Orders.IInstrument x, Trading.Orders.IInstrument y)
    {
      if (x == null || y == null)
        return false;
      // A null DisplayName on x throws here.
      return x.DisplayName.Equals(y.DisplayName);
    }

    /// <summary>
    /// See <see cref="IEqualityComparer.GetHashCode"/> for more info.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int GetHashCode(Trading.Orders.IInstrument obj)
    {
      if (obj == null) return 0;
      // Must stay consistent with Equals: both use DisplayName with ordinal, case-sensitive
      // equality.
      return obj.DisplayName.GetHashCode();
    }
  }
}
