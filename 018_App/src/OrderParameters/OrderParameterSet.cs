/*
 * Mutable set of order parameters. Each property reads and writes its own field with no
 * validation, defaults or checks between values, so consumers must check values such as Side and
 * Validity themselves.
 */
using com.TalnoNor.Trading.cache;
using TradeHistory;
using OrderTypes;

namespace OrderParameters
{
  public class OrderParameterSet
  {
    /// <summary>
    /// References such as the account and instrument are stored as given, not copied.
    /// </summary>
    private Account ownerAccount;

    private IInstrument instrument;

    private double price;

    private double stopPrice;

    /// <summary>
    /// Unlike the other prices, the limit price is nullable, so null can stand for no limit price,
    /// while Price and StopPrice default to 0.
    /// </summary>
    private double? limitPrice;

    /// <summary>
    /// Side and Validity are plain ints with no range enforced here.
    /// </summary>
    private int side;

    private int validity;

    private PriceRange route;

    private ListenerFlags strategy;

    private ProductType productKind;

    public Account OwnerAccount
    {
      get
      {
        return ownerAccount;
      }
      set
      {
        ownerAccount = value;
      }
    }

    public IInstrument Instrument
    {
      get
      {
        return instrument;
      }
      set
      {
        instrument = value;
      }
    }

    public double Price
    {
      get
      {
        return price;
      }
      set
      {
        price = value;
      }
    }

    public double StopPrice
    {
      get
      {
        return stopPrice;
      }
      set
      {
        stopPrice = value;
      }
    }

    public double? LimitPrice
    {
      get
      {
        return limitPrice;
      }
      set
      {
        limitPrice = value;
      }
    }

    public int Side
    {
      get
      {
        return side;
      }
      set
      {
        side = value;
      }
    }

    public int Validity
    {
      get
      {
        return validity;
      }
      set
      {
        validity = value;
      }
    }

    public PriceRange Route
    {
      get
      {
        return route;
      }
      set
      {
        route = value;
      }
    }

    public ListenerFlags Strategy
    {
      get
      {
        return strategy;
      }
      set
      {
        strategy = value;
      }
    }

    public ProductType ProductKind
    {
      get
      {
        return productKind;
      }
      set
      {
        productKind = value;
      }
    }
  }
}
