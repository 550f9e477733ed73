/*
 * ProfitCalculator derives a value and a percentage from BaseValue and Amount, where Mode decides
 * whether Amount is a fixed figure or a percent. ScaledProfit then weights the value and divides
 * it by the price gap between entry and exit times Multiplier.
 */
using System;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
  public class ProfitCalculator
  {
    #region Enums

        [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
        public enum CalculationType
    {
      Fixed,
      Percentage
    }

    #endregion

    private CalculationType _typeComm;

    public CalculationType Mode
    {
      get { return _typeComm; }
      set { _typeComm = value; }
    }

    private double _currencyRate;

    public double EntryPrice
    {
      get { return _currencyRate; }
      set { _currencyRate = value; }
    }

    private double _entryPrice;

    public double ExitPrice
    {
      get { return _entryPrice; }
      set { _entryPrice = value; }
    }

    private int _decimalsExchange;

    public int Quantity
    {
      get { return _decimalsExchange; }
      set { _decimalsExchange = value; }
    }

    private int _decimalsClient;

    public int Precision
    {
      get { return _decimalsClient; }
      set { _decimalsClient = value; }
    }

    private double _factor;

    public double Multiplier
    {
      get { return _factor; }
      set { _factor = value; }
    }

    private double _comm;

    public double BaseValue
    {
      get { return _comm; }
      set { _comm = value; }
    }

    private double _quantity;

    public double Weight
    {
      get { return _quantity; }
      set { _quantity = value; }
    }

    private double _commLots;

    public double Amount
    {
      get { return _commLots; }
      set { _commLots = value; }
    }



    /// <summary>
    /// In percentage mode, a base of 2000 with Amount 1.5 gives 30 before Utils.abmk is applied
    /// with Precision. In fixed mode, Amount passes straight through.
    /// </summary>
    public double RoundedValue
    {
      get
      {
        if (Mode == CalculationType.Percentage)
        {
          var val = BaseValue * (Amount / 100);
          return double.IsInfinity(val) ? 0 : Utils.abmk(val, Precision);
        }
        else
        {
          return Utils.abmk(Amount, Precision);
        }
      }
    }

    /// <summary>
    /// In fixed mode, 30 over a base of 2000 gives 1.5. A zero base with a non-zero amount gives
    /// infinity, which maps to 0; 0/0 gives NaN, which passes through.
    /// </summary>
    public double ReturnPercent
    {
      get
      {
        if (Mode == CalculationType.Percentage)
        {
          return Utils.abmk(Amount, 2);
        }
        else
        {
          var val = (Amount / BaseValue) * 100;
          return double.IsInfinity(val) ? 0 : Utils.abmk(val, 2);
        }
      }
    }

    /// <summary>
    /// Equal entry and exit prices make the divisor 0, giving infinity or NaN.
    /// </summary>
    public double ScaledProfit
    {
      get
      {
        return RoundedValue * Weight / PriceDifference;
      }
    }

    private double PriceDifference
    {
      get
      {
        // NaN is checked first because casting NaN to decimal throws. Example: 101.25 and 100.75
        // with Multiplier 10 give 5.
        if (double.IsNaN(EntryPrice) || double.IsNaN(ExitPrice))
          return double.NaN;
        return (double)Math.Abs((decimal)EntryPrice - (decimal)ExitPrice) * Multiplier;
      }
    }
  }
}
