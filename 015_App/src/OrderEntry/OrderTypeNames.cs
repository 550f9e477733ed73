using OrderTypes;

namespace OrderEntry
{
    /// <summary>
    /// The names the order entries call on an order type (018's OrderTypeBase, which they name
    /// OrderParams): its type code (10030 limit, 10031 market, 10073 stop ...) is OrderTypeId;
    /// and on the session's order types (OrderTypeCollection): the type of a code is FindOrderType,
    /// the types by name GetAll. The order type's parameter list (AdvancedParams, ParamList) is its
    /// Properties.
    /// </summary>
    public static class OrderTypeNames
    {

        extension(OrderTypeBase orderType)
        {
            public System.Collections.ArrayList AdvancedParams => orderType.Properties;

        }

        // Whether the order type may run for the context's instrument (its route allows the type;
        // with the session check, the instrument's session too): IsAvailable under the entries' names.

        /// <summary>Enables the type's price fields as the order may be modified (ApplyPermissions).</summary>
        public static void Populate(this OrderTypeBase orderType, PositionBase order, OrderValidationContext context) => orderType.ApplyPermissions(order, context);

        /// <summary>The order's price and stop price as the type reads them from its parameters (GetTriggerPrices).</summary>
        public static void GetPrices(this OrderTypeBase orderType, OrderValidationContext context, out decimal price, out decimal? stopPrice) => orderType.GetTriggerPrices(context, out price, out stopPrice);

        /// <summary>The type's parameters as text, joined by the splitter (BuildDescription).</summary>
        public static string FormatParameters(this OrderTypeBase orderType, OrderValidationContext context, string splitter) => orderType.BuildDescription(context, splitter);
    }
}
