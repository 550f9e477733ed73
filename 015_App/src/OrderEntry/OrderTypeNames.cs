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
        public static int GetOrderType(this OrderTypeBase orderType) => orderType.OrderTypeId;

        public static int GetOrderTypeId(this OrderTypeBase orderType) => orderType.OrderTypeId;

        public static int GetId(this OrderTypeBase orderType) => orderType.OrderTypeId;

        extension(OrderTypeBase orderType)
        {
            public System.Collections.ArrayList AdvancedParams => orderType.Properties;

            public System.Collections.ArrayList ParamList => orderType.Properties;
        }

        public static OrderTypeBase GetOrderType(this OrderTypeCollection orderTypes, int id) => orderTypes.FindOrderType(id);

        public static OrderTypeBase GetOrderTypeById(this OrderTypeCollection orderTypes, int id) => orderTypes.FindOrderType(id);

        public static System.Collections.Generic.Dictionary<string, OrderTypeBase> GetOrderTypes(this OrderTypeCollection orderTypes) => orderTypes.GetAll();
    }
}
