using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;
using Alert = OrderTypes.Alert;
using PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom;
using ProductType = com.TalnoNor.Trading.cache.ProductType;

namespace TableAlerts
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

    partial class PlaceOrderAlert
    {
        private OrderParameters OrderParams;
    }
}
