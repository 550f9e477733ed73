using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;
using Alert = OrderTypes.Alert;
using AppContext = Core2.AppContext;
using InstrumentCache = Resources.InstrumentCache;
using OrderParameters = Instruments2.OrderParameters;
using PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom;
using ProductType = com.TalnoNor.Trading.cache.ProductType;

namespace TableAlerts
{
    partial class PlaceOrderAlert
    {
        private OrderParameters OrderParams;
    }
}
