/*
 * Holds the order-entry form's values and turns them into the two things other code asks for: a
 * list of additional order properties and the matching instrument route. BuildAdditionalProperties
 * starts from the fields built from Execution and MinimumQuantity, then appends fields for
 * MaximumQuantity and CrossRate only when those are set. FindRoute asks the terminal's route
 * directory for the routes under DisplayName and picks the first one whose route, exchange and
 * display name match. Both methods only read the current property values and change no state.
 */
using System;
using System.Collections;
using System.Linq;
using AppServices;
using BrokerModels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace OrderEntry
{
    public class OrderEntryModel
    {
	    private static int nextId;
        /// <summary>
        /// Each new instance takes the shared counter's current value and then increments it, so
        /// the first model gets Id 0, the next 1, and so on.
        /// </summary>
        public int Id { get; private set; } = nextId++;
        public Account Account { get; set; }
        public String DisplayName { get; set; }
        public String RouteName { get; set; }
        public Double Price { get; set; }
        public DateTime ExpiryTime { get; set; }
        public Int32 Quantity { get; set; }
        public Double LimitPrice { get; set; }
        public String OrderType { get; set; }
        public KeyEnumDisplayName? Side { get; set; }
        public OrderEntryAllowedAction TimeInForce { get; set; }
        public String TradingExchange { get; set; }
        public String InstrumentCode { get; set; }
        public ExecutionForManualAlgorithm? Execution { get; set; }
        public Int32? MinimumQuantity { get; set; }
        public Int32? MaximumQuantity { get; set; }
        public Double? CrossRate { get; set; }

        public ArrayList BuildAdditionalProperties()
        {
            var fields = KeyDisplayName.ContinueOnFieldsElseResume(Execution, MinimumQuantity);
            // The MaximumQuantity and CrossRate fields are added only when those values are set,
            // so a model with neither returns just the starting list.
            if (MaximumQuantity != null)
                fields.AddRange(PriorityDisplayNames.ContinueOnFieldsElseResume((int) MaximumQuantity));

            if (CrossRate != null)
            {
                var kdn = new DoubleValue("AdditionalProperty.crossrate.button.text",
                    "AdditionalProperty.crossrate.button.tooltip");
                kdn.DoResetDefaultValue(true);
                // The cast unwraps the nullable rate, which the check above guarantees is set.
                kdn.UpdatedDefaultValue((double) CrossRate);
                var property = new AppPaths.ConnectionField("AdditionalProperty.crossrate", kdn,
                    223, "property.Order Entry", "");
                fields.Add(property);
            }

            return fields;
        }

        public Instrument FindRoute()
        {
            // Without all three names a route cannot be matched, so null is returned before the
            // route directory is queried.
            if (string.IsNullOrEmpty(DisplayName) || string.IsNullOrEmpty(RouteName) || string.IsNullOrEmpty(TradingExchange))
                return null;

            // FirstOrDefault yields null when no route matches, so callers get null both here and
            // for missing names.
            return ApplicationContext.TerminalContext().Services.GetRouteDirectory()
                .GetInstrumentRoutes(DisplayName)
                .FirstOrDefault(MatchesRoute);

            bool MatchesRoute(Instrument i)
            {
                // Display names are compared as given and again after collapsing the candidate's
                // white space, so a route whose name differs only in spacing still matches.
                return i.RouteName == RouteName && i.TradingExchange == TradingExchange &&
                       (i.DisplayName == DisplayName || Colorization.CollapseWhiteSpace(i.DisplayName) == DisplayName);
            }
        }
    }
}
