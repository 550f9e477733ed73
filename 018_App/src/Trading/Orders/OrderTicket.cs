/*
 * Holds the fields of one order as plain properties, each backed by a private field with no
 * checks, so any mix of values can be stored and checking is left to whoever reads the ticket.
 * Value-type fields are nullable, so null marks a field that was never set instead of a default
 * such as zero or false. Clone gives a second ticket whose own fields can then be set on their
 * own, though the objects they point to stay shared.
 */
using Trading.Orders;
using System;
using LorbeVik.Cache.Instruments;


namespace Trading.Orders { public class OrderTicket : ICloneable { 

 private com.TalnoNor.Trading.cache.Account account;
public com.TalnoNor.Trading.cache.Account Account { get { return account; } set { account = value; } }
    
 private InstrumentDescription instrument;
public InstrumentDescription Instrument { get { return instrument; } set { instrument = value; } }
    
 private int? quantity;
public int? Quantity { get { return quantity; } set { quantity = value; } }
    
 private int? displayQuantity;
public int? DisplayQuantity { get { return displayQuantity; } set { displayQuantity = value; } }
    
 private int? positionId;
public int? PositionId { get { return positionId; } set { positionId = value; } }
    
 private int? linkedId;
public int? LinkedId { get { return linkedId; } set { linkedId = value; } }
    
 private com.TalnoNor.Trading.cache.ProductType? productType;
public com.TalnoNor.Trading.cache.ProductType? ProductType { get { return productType; } set { productType = value; } }
    
 private double? price;
public double? Price { get { return price; } set { price = value; } }
    
 private double? stopPrice;
public double? StopPrice { get { return stopPrice; } set { stopPrice = value; } }
    
 private double? limitPrice;
public double? LimitPrice { get { return limitPrice; } set { limitPrice = value; } }
    
 private double? triggerPrice;
public double? TriggerPrice { get { return triggerPrice; } set { triggerPrice = value; } }
    
 private OrderRequest route;
public OrderRequest Route { get { return route; } set { route = value; } }
    
 private string comment;
public string Comment { get { return comment; } set { comment = value; } }
    
 private DateTime? expiryTime;
public DateTime? ExpiryTime { get { return expiryTime; } set { expiryTime = value; } }
    
 private long? orderNumber;
public long? OrderNumber { get { return orderNumber; } set { orderNumber = value; } }
    
 /// <summary>
 /// An untyped ArrayList, so entries come back as object and must be cast when read; a cloned
 /// ticket refers to this same list, so adding to one history adds to both.
 /// </summary>
 private System.Collections.ArrayList history;
public System.Collections.ArrayList History { get { return history; } set { history = value; } }
    
 /// <summary>
 /// Clone copies only this reference, so the original and the copy share one OrderTemplate until
 /// one of them is given a new one; OrderTemplate.Clone makes a separate copy.
 /// </summary>
 private OrderTemplate template;
public OrderTemplate Template { get { return template; } set { template = value; } }
    
 private com.TalnoNor.Trading.util.PlacedFrom? origin;
public com.TalnoNor.Trading.util.PlacedFrom? Origin { get { return origin; } set { origin = value; } }
    
 private AdvancedParams attributes;
public AdvancedParams Attributes { get { return attributes; } set { attributes = value; } }
    
 private string tag;
public string Tag { get { return tag; } set { tag = value; } }
    
 private short? priority;
public short? Priority { get { return priority; } set { priority = value; } }
    
 private double? slippage;
public double? Slippage { get { return slippage; } set { slippage = value; } }
    
 private string reference;
public string Reference { get { return reference; } set { reference = value; } }
    
 private bool? isAutomated;
public bool? IsAutomated { get { return isAutomated; } set { isAutomated = value; } }
        
 public OrderTicket()
 { }

 /// <summary>
 /// MemberwiseClone makes a shallow copy: the nullable numbers, dates and flags are copied by
 /// value, while Account, Instrument, Route, History, Template and Attributes still refer to the
 /// same objects as the original ticket.
 /// </summary>
 public object Clone()
 {
 return MemberwiseClone();
 }

}
}
