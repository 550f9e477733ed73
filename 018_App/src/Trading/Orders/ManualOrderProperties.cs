/*
 * Defines the manual order type. The constructor builds a template list of order-entry properties
 * once. GetPropertyCopy clones one template by key and adapts it to the current AdvancedParams,
 * for example by filling the last bid, the cross rate, counterparties or on-behalf-of choices and
 * by switching visibility. UpdateDependentProperties attaches a tooltip flag to the price and a
 * length check to the comment. IsOrderTypeAllowed gates the type on instrument, permission and
 * route, and the entered price serves as both volume and price. Default spread type and spread
 * measure come from localization entries parsed as integers.
 */
using System;
using System.Collections;
using System.Linq;
using bq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
    public class ManualOrderProperties : OrderTypeBase
    {
        /// <summary>
        /// Identifier of this order type; CreateCopy returns a fresh instance with the same
        /// identifier.
        /// </summary>
        public override int OrderTypeId => 10070;

        /// <summary>
        /// These keys double as property names for FindByName and, for the spread keys, as
        /// localization keys for display names.
        /// </summary>
        public const string SpreadValueKey = "controls.SpreadControl.SpreadValue";
        public const string SpreadKey = "controls.SpreadControl.Spread";
        public const string OrderAlgorithmKey = "controls.ExecutionControl.OrderAlgorithm";
        public const string OnBehalfOfKey = "controls.ExecutionControl.OnBehalfOf";
        public const string CommentKey = "controls.Manual.Comment";
        public const string CommissionKey = "controls.Manual.Commission";
        public const string CounterpartyKey = "panel.newOrderEntry.Counterparty";
        public const string CrossRateKey = "AdditionalProperty.crossrate";

        /// <summary>
        /// CreateSpreadMeasureItem switches on these same strings, written there as literals, so
        /// the two must stay equal.
        /// </summary>
        private const string TicksMeasureKey = "controls.SpreadControl.SpreadMeasure.Ticks";
        private const string BasisPointsMeasureKey = "controls.SpreadControl.SpreadMeasure.BasisPoints";
        private const string PriceMeasureKey = "controls.SpreadControl.SpreadMeasure.Price";
        private const string ParticularKey = "oe.particular";
        private const string SltpSeparatorKey = "oe.sltpSeparator";

        /// <summary>
        /// Builds the full property list at construction, so every instance, including those from
        /// CreateCopy, has all templates before GetPropertyCopy is called.
        /// </summary>
        public ManualOrderProperties()
        {
            AddOrderEntryProperty();
        }

        protected override void AddOrderEntryProperty()
        {
            // Base properties come first, and those added here follow, numbered by sortIndex from
            // 1. Traced: cross rate 1, date 2, spread 3, spread value 4, commission 5, particular
            // 6, algorithm 7, on behalf of 8, counterparty 9, the base order-entry property 10 if
            // present, comment 11 and separator 12. Without the base property, comment and
            // separator become 10 and 11.
            base.AddOrderEntryProperty();
            int sortIndex = 1;
            // The price template keeps whatever sort index CreatePriceProperty gives it, since
            // none is assigned here.
            OrderProperty property = CreatePriceProperty(PriceProperty);
            property.Category = PropertyType.Price;
            // The smallest price is one unit of the last decimal place; with MaxDecimalPlaces 4
            // that is 10^-4 = 0.0001.
            property.Minimum = Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
            property.DecimalPlaces = CachedInstrument.MaxDecimalPlaces;
            Properties.Add(property);
            CrossRateProperty value = new CrossRateProperty("AdditionalProperty.crossrate.button.text", "AdditionalProperty.crossrate.button.tooltip");
            // The initializer's Minimum of 0 is replaced just below by the decimal-place step, so
            // the effective minimum equals the increment.
            property = new OrderProperty(CrossRateKey, value, 223, "property.Order Entry", "")
            {
                SortIndex = sortIndex++,
                Minimum = 0.0,
                Maximum = 9999999999.0,
                MinimalStep = 1E-05,
                Category = PropertyType.Price
            };
            // With MaxDecimalPlaces 5 the step is 0.00001 and matches MinimalStep. With fewer
            // places the increment is coarser than MinimalStep.
            double step = Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
            property.Minimum = step;
            property.Increment = step;
            property.DecimalPlaces = CachedInstrument.MaxDecimalPlaces;
            Properties.Add(property);
            property = CreateTimeProperty(DateProperty);
            property.SortIndex = sortIndex++;
            property.Category = PropertyType.Order;
            Properties.Add(property);
            // Read once and used both as the spread combo's initial value and to decide whether
            // the spread value property starts enabled.
            SpreadSettings.SpreadType spreadType = GetDefaultSpreadType();
            // The value is the enum cast to int and must equal one of the combo ids 0, 1 or 2 for
            // an item to match.
            property = new OrderProperty(SpreadKey, (int)spreadType, 185, "property.Order Entry")
            {
                Items = new object[]
                {
                    new Utils.ComboItem(Localizer.Translate("controls.SpreadControl.SpreadType.NoSpread"), 0),
                    new Utils.ComboItem(Localizer.Translate("controls.SpreadControl.SpreadType.UserSpread"), 1),
                    new Utils.ComboItem(Localizer.Translate(SpreadValueKey), 2)
                },
                IsEditable = false,
                ControlStyle = 0,
                SortIndex = sortIndex++,
                Category = PropertyType.Order
            };
            // Registering the spread value as a dependent lets a change of spread type refresh
            // that property.
            property.DependentProperties.Add(SpreadValueKey);
            Properties.Add(property);
            // The template's measure items are built without an instrument, so the ticks item uses
            // whole ticks. GetPropertyCopy rebuilds them with the instrument.
            property = new OrderProperty(SpreadValueKey, GetDefaultSpreadMeasure(), 203, "property.Order Entry", "")
            {
                Items = new object[]
                {
                    CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.Ticks", null),
                    CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.BasisPoints", null),
                    CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.Price", null)
                },
                IsEnabled = (spreadType == SpreadSettings.SpreadType.SpreadMeasure),
                EnableCondition = new int[1] { 2 },
                SortIndex = sortIndex++,
                Category = PropertyType.Order
            };
            Properties.Add(property);
            property = new OrderProperty(CommissionKey, 0, 185, "property.Order Entry")
            {
                Items = CommissionHelper.GetCommissionItems().ToArray(),
                ControlStyle = 0,
                IsEditable = false,
                SortIndex = sortIndex++,
                Category = PropertyType.Order
            };
            Properties.Add(property);
            // The value is translated tooltip text rather than user input. GetPropertyCopy
            // translates it again and decides visibility.
            property = new OrderProperty(ParticularKey, Localizer.Translate("property.oe.particular.tooltip"), 224, "property.Order Entry")
            {
                SortIndex = sortIndex++
            };
            Properties.Add(property);
            property = new OrderProperty(OrderAlgorithmKey, 0, 185, "property.Order Entry")
            {
                Items = ExecutionOptions.GetAlgorithmItems().ToArray(),
                ControlStyle = 0,
                IsEditable = false,
                SortIndex = sortIndex++,
                Category = PropertyType.Order
            };
            Properties.Add(property);
            // Starts with -1 and no items; GetPropertyCopy fills the real choices on each call.
            property = new OrderProperty(OnBehalfOfKey, -1, 185, "property.Order Entry")
            {
                Items = new object[0],
                ControlStyle = 0,
                IsEditable = false,
                SortIndex = sortIndex++,
                Category = PropertyType.Order
            };
            Properties.Add(property);
            // Same -1 value and empty list as on-behalf-of but with ControlStyle 3; its items come
            // later from the instrument's route.
            property = new OrderProperty(CounterpartyKey, -1, 185, "property.Order Entry")
            {
                Items = new object[0],
                ControlStyle = 3,
                IsEditable = false,
                SortIndex = sortIndex++,
                Category = PropertyType.Order
            };
            Properties.Add(property);
            // Moves the base class's order-entry property after counterparty. If the base did not
            // add it, the numbering simply continues.
            OrderProperty orderEntryProperty = OrderProperty.FindByName(Properties, OrderEntryProperty);
            if (orderEntryProperty != null)
            {
                orderEntryProperty.SortIndex = sortIndex++;
            }
            property = new OrderProperty(CommentKey, string.Empty, 3, "property.Order Entry")
            {
                SortIndex = sortIndex++,
                Category = PropertyType.Order
            };
            Properties.Add(property);
            // Takes the final sortIndex without incrementing, since nothing is added after it.
            property = new OrderProperty(SltpSeparatorKey, string.Empty, 224, "property.Order Entry")
            {
                SortIndex = sortIndex
            };
            Properties.Add(property);
        }

        /// <summary>
        /// Returns null when the key names no template. Otherwise it clones the template and
        /// adjusts the copy. The spread, date and default branches discard that clone and return a
        /// property from the base class or a fresh time property instead.
        /// </summary>
        public override OrderProperty GetPropertyCopy(string key, AdvancedParams advancedParams)
        {
            OrderProperty source = OrderProperty.FindByName(Properties, key);
            OrderProperty property = null;
            if (source != null)
            {
                property = source.Clone();
                bool isDealerAdmin;
                switch (key)
                {
                    case PriceProperty:
                        // The price defaults to the last bid only when both the instrument and its
                        // quote exist; otherwise the template value stays.
                        if (advancedParams.Instrument != null && advancedParams.Instrument.LastQuote != null)
                        {
                            property.Value = advancedParams.Instrument.LastQuote.Bid;
                        }
                        property.DecimalPlaces = CachedInstrument.MaxDecimalPlaces;
                        property.Increment = Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
                        // Unlike the template, whose minimum is one decimal step, the copy allows
                        // 0.
                        property.Minimum = 0.0;
                        property.Items = new object[0];
                        property.DisplayName = Localizer.Translate("panel.newOrderEntry.pricePanel");
                        break;
                    case SpreadValueKey:
                        // Rebuilt with the instrument so the ticks item can switch to tenths for
                        // instruments in fractional-forex tick mode.
                        property.Items = new object[3]
                        {
                        CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.Ticks", advancedParams.Instrument),
                        CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.BasisPoints", advancedParams.Instrument),
                        CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.Price", advancedParams.Instrument)
                        };
                        property.EnableCondition = 2;
                        property.DisplayName = Localizer.Translate(SpreadValueKey);
                        break;
                    case SpreadKey:
                        property = base.GetPropertyCopy(key, advancedParams);
                        property.DisplayName = Localizer.Translate(SpreadKey);
                        break;
                    case DateProperty:
                        property = CreateTimeProperty(DateProperty);
                        // Relies on the fresh time property having at least three items; the third
                        // is forced to false for manual orders.
                        property.Items[2] = false;
                        property.DisplayName = Localizer.Translate("panel.newOrderEntry.manualOrder.Date");
                        break;
                    case OrderAlgorithmKey:
                        // Only dealer admins get on-behalf-of as a dependent of the algorithm; the
                        // Contains check keeps it from being listed twice.
                        if (ExecutionOptions.IsDealerAdmin && !property.DependentProperties.Contains(OnBehalfOfKey))
                        {
                            property.DependentProperties.Add(OnBehalfOfKey);
                        }
                        break;
                    case CommissionKey:
                        property.Items = CommissionHelper.GetCommissionItems().ToArray();
                        property.ToolTip = Localizer.Translate("controls.Manual.Commission.ToolTip");
                        break;
                    case OnBehalfOfKey:
                        isDealerAdmin = ExecutionOptions.IsDealerAdmin;
                        // For non-admins the property is hidden but still filled with items;
                        // admins also get EnableCondition 0.
                        property.IsVisible = isDealerAdmin;
                        property.Value = -1;
                        property.Items = ExecutionOptions.GetOnBehalfOfItems().ToArray();
                        if (isDealerAdmin)
                        {
                            property.EnableCondition = 0;
                        }
                        break;
                    case CrossRateKey:
                        // Without an account the rate is 0. With one, a null instrument, a null
                        // data cache or no price found all give 0 through GetValueOrDefault.
                        if (advancedParams.Account == null)
                        {
                            (property.Value as CrossRateProperty).CrossRate = 0.0;
                        }
                        else
                        {
                            double? crossPriceForPositionType = advancedParams.Instrument?.DataCache?.CrossRates.GetCrossPriceForPositionType(advancedParams.Instrument, advancedParams.Account, advancedParams.PositionType);
                            (property.Value as CrossRateProperty).CrossRate = crossPriceForPositionType.GetValueOrDefault();
                        }
                        break;
                    case ParticularKey:
                        property.DisplayName = Localizer.Translate("property.oe.particular");
                        property.Value = Localizer.Translate("property.oe.particular.tooltip");
                        property.IsVisible = advancedParams.ShowParticular;
                        // Hiding also moves the property into the hidden group, so it is not
                        // listed under order entry.
                        property.Group = (advancedParams.ShowParticular ? "property.Order Entry" : "property.hidden");
                        break;
                    case SltpSeparatorKey:
                        property.Value = string.Empty;
                        property.DisplayName = string.Empty;
                        // The separator appears only when both flags are set; for example,
                        // ShowSltp true with ShowParticular false hides it.
                        property.IsVisible = (advancedParams.ShowSltp && advancedParams.ShowParticular);
                        property.Group = (((advancedParams.ShowSltp && advancedParams.ShowParticular) ? "property.Order Entry" : "property.hidden"));
                        break;
                    case CounterpartyKey:
                        property.IsVisible = advancedParams.CounterpartyEnabled;
                        property.Group = (advancedParams.CounterpartyEnabled ? "property.Order Entry" : "property.hidden");
                        property.Items = GetCounterpartyItems(advancedParams.Instrument);
                        property.Value = -1;
                        // Enabled only when the route yields at least one counterparty, and the
                        // value is reset to -1 on every copy.
                        property.IsEnabled = property.Items.Length != 0;
                        property.ToolTip = Localizer.Translate("panel.newOrderEntry.Counterparty.descr");
                        break;
                    default:
                        property = base.GetPropertyCopy(key, advancedParams);
                        break;
                }
            }
            return property;
        }

        /// <summary>
        /// Ignores which property changed and recomputes the same two entries on each call. It
        /// returns only the properties it found and updated, or an empty list if neither exists.
        /// The price gets the pair {true, tooltip}. The comment gets {too long, message}, where a
        /// 129-character comment gives true and a 128-character one gives false.
        /// </summary>
        public override ArrayList UpdateDependentProperties(OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams)
        {
            ArrayList arrayList = new ArrayList();
            var priceProperty = OrderProperty.FindByName(allProperties, PriceProperty);
            if (priceProperty != null)
            {
                priceProperty.Items = new object[2]
                {
                true,
                Localizer.Translate("panel.OE.ManualPriceTooltip"),
                };
                arrayList.Add(priceProperty);
            }
            var commentProperty = OrderProperty.FindByName(allProperties, CommentKey);
            // A null or non-string comment value is skipped, so no length flag is set for it.
            if (commentProperty != null && commentProperty.Value is string text)
            {
                commentProperty.Items = new object[2]
                {
                    text.Length > 128,
                    Localizer.Translate("panel.OE.IncorrectCommentLenght")
                };
                arrayList.Add(commentProperty);
            }
            return arrayList;
        }

        /// <summary>
        /// Checks run in order and the first failure returns false. The instrument must exist and
        /// not be composite, and the params must not be read-only. The user also needs the
        /// positions-admin permission, and the instrument's route, found by name, must exist and be
        /// tradable.
        /// </summary>
        public override bool IsOrderTypeAllowed(AdvancedParams advancedParams)
        {
            TradingInstrument instrument = advancedParams.Instrument;
            if (instrument == null)
            {
                return false;
            }
            if (instrument is CompositeInstrument)
            {
                return false;
            }
            if (advancedParams.IsReadOnly)
            {
                return false;
            }
            if (!hv.AppContext.Current.Permissions.IsAllowed("FUNCTION_POSITIONSADMIN"))
            {
                return false;
            }
            Route route = instrument.DataCache?.Routes.GetRouteByName(instrument.RouteName);
            if (route == null || !route.IsTradable)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Volume here is the price alone; quantity and multiplier are not applied.
        /// </summary>
        public override decimal ComputeOrderVolume(AdvancedParams advancedParams) => advancedParams.Price;

        public override void GetPrices(AdvancedParams advancedParams, out decimal price, out decimal? stopPrice)
        {
            price = advancedParams.Price;
            // Manual orders carry no stop price, so it is set to null.
            stopPrice = null;
        }

        /// <summary>
        /// Produces "price" followed by ":&lt;formatted price&gt;; " when the message has a price.
        /// A missing price becomes NaN and leaves just "price". Without an instrument, the raw
        /// double's ToString is used instead of instrument formatting.
        /// </summary>
        public override string GetOrderDescription(hr.OrderMessage baseMessage)
        {
            TradingInstrument instrument = baseMessage.Instrument;
            double price = baseMessage.Price.GetValueOrDefault(double.NaN);
            string description = "price";
            if (!double.IsNaN(price))
            {
                description += $":{((instrument != null) ? instrument.formatPricePrecision(price) : price.ToString())}; ";
            }
            return description;
        }

        /// <summary>
        /// Copies no state; the new instance rebuilds its templates in its constructor.
        /// </summary>
        public override OrderTypeBase CreateCopy() => new ManualOrderProperties();


        /// <summary>
        /// Falls back to NoSpread when the localization entry is empty, is not an integer, or a
        /// call throws. A parsed integer is cast without checking that it names a defined
        /// SpreadType.
        /// </summary>
        private SpreadSettings.SpreadType GetDefaultSpreadType()
        {
            SpreadSettings.SpreadType result = SpreadSettings.SpreadType.NoSpread;
            try
            {
                if (!Localizer.IsEmpty("OrderEntry.ManualOrderParameter.SpreadType") && int.TryParse(Localizer.Translate("OrderEntry.ManualOrderParameter.SpreadType"), out var parsed))
                {
                    result = (SpreadSettings.SpreadType)parsed;
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Returns the integer 0 by default, or an object[] measure item when the localization
        /// entry parses to a known measure. Unknown values also leave 0, so callers may receive
        /// either type.
        /// </summary>
        private object GetDefaultSpreadMeasure()
        {
            object result = 0;
            try
            {
                if (!Localizer.IsEmpty("OrderEntry.ManualOrderParameter.SpreadValueType") && int.TryParse(Localizer.Translate("OrderEntry.ManualOrderParameter.SpreadValueType"), out var parsed))
                {
                    switch ((SpreadSettings.SpreadMeasure)parsed)
                    {
                        case SpreadSettings.SpreadMeasure.BasisPoints:
                            result = CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.BasisPoints", null);
                            break;
                        case SpreadSettings.SpreadMeasure.Price:
                            result = CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.Price", null);
                            break;
                        case SpreadSettings.SpreadMeasure.Ticks:
                            result = CreateSpreadMeasureItem("controls.SpreadControl.SpreadMeasure.Ticks", null);
                            break;
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Returns {measureKey, item}. Basis points and price use one decimal step, e.g. 0.01 for
        /// MaxDecimalPlaces 2. Ticks, which is also the fallback for any other string, use 1, or
        /// 0.1 with one decimal place when the instrument is in fractional-forex tick mode. A null
        /// instrument counts as not fractional.
        /// </summary>
        private object[] CreateSpreadMeasureItem(string measureMode, TradingInstrument instrument)
        {
            string contextMenuKey;
            string measureKey;
            decimal minimum;
            int decimalPlaces;
            decimal increment;
            decimal step;
            int measureId;
            string iconPart;
            switch (measureMode)
            {
                case "controls.SpreadControl.SpreadMeasure.BasisPoints":
                    contextMenuKey = "CONTEXT_MENU_SPREAD_MEASURE_BASIS_POINTS";
                    measureKey = "controls.SpreadControl.SpreadMeasure.BasisPoints";
                    minimum = (decimal)Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
                    decimalPlaces = CachedInstrument.MaxDecimalPlaces;
                    increment = (decimal)Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
                    step = (decimal)Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
                    measureId = 2;
                    iconPart = "basic_points";
                    break;
                case "controls.SpreadControl.SpreadMeasure.Price":
                    contextMenuKey = "CONTEXT_MENU_SPREAD_MEASURE_PRICE";
                    measureKey = "controls.SpreadControl.SpreadMeasure.Price";
                    minimum = (decimal)Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
                    decimalPlaces = CachedInstrument.MaxDecimalPlaces;
                    increment = (decimal)Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
                    step = (decimal)Math.Pow(10.0, -CachedInstrument.MaxDecimalPlaces);
                    measureId = 1;
                    iconPart = "price";
                    break;
                default:
                    {
                        bool isFractionalForex;
                        if (instrument != null)
                        {
                            isFractionalForex = (dz.OffsetModeCalculator.GetOffsetMode(instrument) == OffsetModeView.TicksFractionalForForex);
                        }
                        else
                        {
                            isFractionalForex = false;
                        }
                        contextMenuKey = "CONTEXT_MENU_SPREAD_MEASURE_TICS";
                        measureKey = "controls.SpreadControl.SpreadMeasure.Ticks";
                        // new decimal(1, 0, 0, false, 1) is 1 scaled by one decimal place, i.e.
                        // 0.1.
                        minimum = (isFractionalForex) ? new decimal(1, 0, 0, isNegative: false, 1) : Decimal.One;
                        decimalPlaces = ((isFractionalForex) ? 1 : 0);
                        increment = ((isFractionalForex) ? new decimal(1, 0, 0, false, 1) : Decimal.One);
                        step = ((isFractionalForex) ? new decimal(1, 0, 0, false, 1) : Decimal.One);
                        measureId = 0;
                        iconPart = "ticks";
                        break;
                    }
            }
            string iconPath = "components.numeric.spread." + iconPart + ".1_toolbar_split_button.png";
            // The item is null when split buttons are off, so the second element of the returned
            // pair may be null.
            object item = go.ToolbarSettings.ShowSplitButtons ? Utils.CreateSpreadItem(measureId, contextMenuKey, measureKey, minimum,
                9999999999m, decimalPlaces, increment, step, iconPath, Localizer.Translate) : null;
            return new object[2] { measureKey, item };
        }

        /// <summary>
        /// Returns an empty array when there is no instrument, the instrument is a portfolio, no
        /// route is found by id, or the route has no counterparties. Otherwise it returns one combo
        /// item per counterparty name, used as both text and value.
        /// </summary>
        private object[] GetCounterpartyItems(TradingInstrument instrument)
        {
            if (instrument == null || instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
            {
                return new object[0];
            }
            Route route = instrument.DataCache?.Routes?.GetRouteById(instrument.RouteId);
            if (route == null || route.Counterparties.Count == 0)
            {
                return new object[0];
            }
            return route.Counterparties.Select((string counterparty) => new Utils.ComboItem(counterparty, counterparty)).ToArray();
        }
    }
}
