/*
 * Translates in both directions between the script runtime's panel types and the string names that
 * panels carry. GetPanelNames gives every name for a type, and filled orders, order history,
 * orders and positions each have three names. GetPanelType folds each of those names back to its
 * single type, so for every name in GetPanelNames(t), GetPanelType returns t. SetSearcher keeps
 * one catalog in a static field that is shared by the whole process.
 */
namespace App.Panels
{
    // Runtime here is the script runtime (018), not App.Runtime of the controls.
    using Runtime = global::Runtime;

    public static class PanelNameMapper
    {
        private static ITableCatalog searcher;

        /// <summary>
        /// The field is static, so the catalog passed in the latest call replaces any earlier one
        /// for every caller in the process.
        /// </summary>
        public static void SetSearcher(ITableCatalog searcher)
        {
            PanelNameMapper.searcher = searcher;
        }

        /// <summary>
        /// Each call builds a new array, so a caller may change what it gets back without affecting
        /// later calls. A type with no case here, NotSpecified among them, gets a one-element array
        /// holding an empty string rather than an empty array. A caller that loops over the result
        /// therefore sees one entry and must check for the empty name.
        /// </summary>
        public static string[] GetPanelNames(Runtime.Script.PanelType panelType)
        {
            switch (panelType)
            {
                case Runtime.Script.PanelType.Accounts:
                    return new[] { "ASSET_BALANCES_PANEL" };

                case Runtime.Script.PanelType.PositionBalance:
                    return new[] { "BALANCEPANEL" };

                case Runtime.Script.PanelType.EventLog:
                    return new[] { "EVENTSPANEL" };

                case Runtime.Script.PanelType.CurrenciesExsposure:
                    return new[] { "EXPOSITIONPANEL" };

                case Runtime.Script.PanelType.FilledOrders:
                    // This case and the next three list three names for one type, and GetPanelType
                    // has a matching case for each name. Adding or renaming a variant means
                    // changing both switches, or the round trip from type to name and back to type
                    // breaks.
                    return new[] { "NEWTRADESPANEL", "BUILDERTRADESPANEL","TSL_TRADESPANEL"  };

                case Runtime.Script.PanelType.OrderHistory:
                    return new[] { "NAME_ORDERHISTORY_PANEL", "BUILDERORDERBOOKPANEL", "TSL_ORDERBOOKPANEL" };

                case Runtime.Script.PanelType.Orders:
                    return new[] { "ORDERSPANEL", "BUILDERORDERSPANEL" ,"TSL_ORDERSPANEL"};

                case Runtime.Script.PanelType.Positions:
                    return new[] { "POSITIONSPANEL", "BUILDERPOSITIONPANEL","TSL_POSITIONSPANEL" };

                case Runtime.Script.PanelType.TimeSales:
                    return new[] { "TRADESPANEL" };

                case Runtime.Script.PanelType.Watchlist:
                    return new[] { "INFORMERPANEL" };

                case Runtime.Script.PanelType.MarketDepth:
                    return new[] { "LEVEL2PANEL" };

                default:
                    return new[] { string.Empty };
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A null, empty or unknown name falls to
        /// NotSpecified, and so does a name in other casing such as "tradespanel". The empty string
        /// that GetPanelNames returns for unknown types also maps to NotSpecified.
        /// </summary>
        public static Runtime.Script.PanelType GetPanelType(string panelType)
        {
            switch (panelType)
            {
                case "ASSET_BALANCES_PANEL":
                    return Runtime.Script.PanelType.Accounts;

                case "BALANCEPANEL":
                    return Runtime.Script.PanelType.PositionBalance;

                case "EVENTSPANEL":
                    return Runtime.Script.PanelType.EventLog;

                case "EXPOSITIONPANEL":
                    return Runtime.Script.PanelType.CurrenciesExsposure;

                case "NEWTRADESPANEL":
                case "BUILDERTRADESPANEL":
                case "TSL_TRADESPANEL":
                    return Runtime.Script.PanelType.FilledOrders;

                case "NAME_ORDERHISTORY_PANEL":
                case "BUILDERORDERBOOKPANEL":
                case "TSL_ORDERBOOKPANEL":
                    return Runtime.Script.PanelType.OrderHistory;

                case "ORDERSPANEL":
                case "BUILDERORDERSPANEL":
                case "TSL_ORDERSPANEL":
                    return Runtime.Script.PanelType.Orders;

                case "POSITIONSPANEL":
                case "BUILDERPOSITIONPANEL":
                case "TSL_POSITIONSPANEL":
                    return Runtime.Script.PanelType.Positions;
                
                case "TRADESPANEL":
                    return Runtime.Script.PanelType.TimeSales;
                
                case "INFORMERPANEL":
                    return Runtime.Script.PanelType.Watchlist;
                
                case "LEVEL2PANEL":
                    return Runtime.Script.PanelType.MarketDepth;

                default:
                    return Runtime.Script.PanelType.NotSpecified;
            }
        }        

    }    
}
