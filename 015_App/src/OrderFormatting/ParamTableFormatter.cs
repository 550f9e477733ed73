/*
 * Builds a one-line, angle-bracketed summary of an order parameter table, or a fixed message when
 * the table is null or incomplete, appending fields in a fixed order, each followed by "; ".
 */
using System;
using System.Runtime.CompilerServices;
using OrderParamTable = Instruments2.OrderParameters;

namespace OrderFormatting {
    internal static class ParamTableFormatter {
        public static string DescribeParams(OrderParamTable param) {
            if (param == null) {
                return Charting.Localization2.Translate("property.actions.emptyOrderParams");
            }
            string a = "<";
            // A non-empty description takes precedence and is returned without brackets or any
            // field checks.
            if (!string.IsNullOrEmpty(param.GetDescription())) {
                return param.GetDescription();
            }
            if (param.GetInstrument() != null) {
                var c = param.GetInstrument();
                // Each check below returns "Illegal param table" at the first missing field,
                // discarding the text built so far.
                a = string.Concat(a, BrokerModels.InstrumentFormatter.FormatInstrument(c.InstrumentName, c.RouteName), "; ");
            } else {
                return "Illegal param table";
            }
            if (param.GetPlacement().HasValue) {
                a = string.Concat(a, Charting.ActiveTradeManager.GetOrderSideName(param.GetPlacement().Value), "; ");
            } else {
                return "Illegal param table";
            }
            var obj = param.GetOrderType();
            // The 10031 default applies only when the type is absent, and that case returns at the
            // next check, so it never reaches the price test.
            var orderType = obj ?? 10031;
            if (param.GetOrderType().HasValue) {
                a = string.Concat(a, OrderTypes.OrderTypeMapper.GetOrderTypeName(orderType, null), "; ");
            } else {
                return "Illegal param table";
            }
            if (param.GetQuantity().HasValue) {
                a = string.Concat(a, param.GetQuantity().Value.ToString(), "; ");
            } else {
                return "Illegal param table";
            }
            // Type 10031 carries no price; any other type requires one.
            if (orderType != 10031) {
                if (param.GetPrice().HasValue) {
                    // The plain price, up to ten decimals and no grouping (Utils.PriceFormat is
                    // the offset display mode in this version, not a number format).
                    a = string.Concat(a, param.GetPrice().Value.ToString("0.##########"), "; ");
                } else {
                    return "Illegal param table";
                }
            }

            // Trims the final separator, e.g. "<I; S; T; 5; 1.25; " becomes "<I; S; T; 5; 1.25>".
            return a.TrimEnd(new[]{';', ' '})+ ">";
        }
    }
}
