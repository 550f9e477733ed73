/*
 * Imports manual positions row by row: each cell of a row is checked and written into an
 * ImportedPosition by column index, and a finished row is turned into an order and submitted.
 * Columns 0 to 16 map, in order, to the localized headers built in the constructor, and the same
 * indexes select the branch in UpdateValue. The symbol, route and exchange cells check one another
 * through FilterInstruments, so whether one is accepted depends on what the other two already
 * hold. A single OrderBuilder, created with dialog handlers at construction, is reused for each
 * submission, and Dispose removes those handlers again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using Accounts;
using Instruments2;
using OrderEntry;
using Resources;
using SpreadType = Instruments2.ManualSpread.SpreadType;
using SpreadMeasure = Instruments2.ManualSpread.SpreadMeasure;

using AccountGroup = OrderTypes.AccountGroup;
using ExecutionOptions = OrderTypes.OrderExecutionHelper;
using InstrumentInfo = Trading.Orders.IInstrument;
using ManualExecutionType = Trading.Orders.MessengerType;
using OrderEntryChecks = OrderSupport.OrderDialogs;
namespace AccountImport
{
    /// <summary>
    /// Serves as the ItemImporter for position rows: the caller creates items, passes cell text
    /// through TryUpdateItemValue and then submits each row. The instance must be disposed so the
    /// order builder's handlers are detached.
    /// </summary>
    internal class ImportPositionsScreen : IDisposable, ItemImporter<ImportPositionItem>
    {
        /// <summary>
        /// Column indexes 0 to 16 that may be imported. Each index is the position of its header in
        /// defaultHeaders and the case label used in UpdateValue.
        /// </summary>
        private readonly List<int> allowedImportColumns;
        /// <summary>
        /// Localized header texts in column order, 17 entries, so index 0 is Account, index 14 is
        /// Exchange and index 16 is Comment.
        /// </summary>
        private readonly List<string> defaultHeaders;

        public List<int> AllowedImportColumns => allowedImportColumns;

        public List<string> DefaultHeaders => defaultHeaders;

        public string Title => Charting.Localization2.Translate("screen.ImportPositions.Title");
        /// <summary>
        /// Shared template item with no position and no settings. It is the reference for
        /// column-name lookup and is what CreateItem returns for null parameters.
        /// </summary>
        private ImportPositionItem importedPositionEmpty;
        /// <summary>
        /// Single builder reused by TrySubmitPosition; each submission overwrites the fields it
        /// sets before Prepare and Submit.
        /// </summary>
        private OrderBuilder orderBuilder;
        /// <summary>
        /// Creates the builder for the current user session and sends its group confirmation and
        /// group order requests to the order dialogs. Dispose removes the same two handlers.
        /// </summary>
        private void InitOrderBuilder()
        {
            orderBuilder = new OrderBuilder(global::Charting.UserSession.Current);
            orderBuilder.GroupConfirmHandler += new Func<List<OrderTypes.GroupOperation>, AccountGroup, string, bool>(OrderEntryChecks.ConfirmGroupOrder);
            orderBuilder.GroupOrderHandler += new Func<List<OrderTypes.GroupOperation>, OrderTypes.GroupOperation, InstrumentDescription, double, double, int, int, DateTime, double, ProductType, bool>(OrderEntryChecks.ShowOrderDialog);
        }
        public ImportPositionsScreen()
        {
            allowedImportColumns = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            defaultHeaders = new List<string>()
            {
                Charting.Localization2.Translate("screen.ImportPositions.Account"),
                Charting.Localization2.Translate("screen.ImportPositions.Symbol"),
                Charting.Localization2.Translate("screen.ImportPositions.Route"),
                Charting.Localization2.Translate("screen.ImportPositions.Price"),
                Charting.Localization2.Translate("screen.ImportPositions.OpenTime"),
                Charting.Localization2.Translate("screen.ImportPositions.Side"),
                Charting.Localization2.Translate("screen.ImportPositions.Amount"),
                Charting.Localization2.Translate("screen.ImportPositions.PowerOfAttorney"),
                Charting.Localization2.Translate("screen.ImportPositions.OrderAlgorithm"),
                Charting.Localization2.Translate("screen.ImportPositions.OnBehalfOf"),
                Charting.Localization2.Translate("screen.ImportPositions.ReceivedBy"),
                Charting.Localization2.Translate("screen.ImportPositions.Commission"),
                Charting.Localization2.Translate("screen.ImportPositions.Spread"),
                Charting.Localization2.Translate("screen.ImportPositions.Counterparty"),
                Charting.Localization2.Translate("screen.ImportPositions.Exchange"),
                Charting.Localization2.Translate("screen.ImportPositions.CrossRate"),
                Charting.Localization2.Translate("screen.ImportPositions.Comment")
            };
            InitOrderBuilder();
            importedPositionEmpty = new ImportPositionItem(null, null);
        }
        /// <summary>
        /// Returns the shared template for null parameters. Otherwise it resolves each parameter
        /// name to a column index, keeping only names that map to an allowed column, and returns a
        /// fresh item with an empty position and the current settings.
        /// </summary>
        public ImportPositionItem CreateItem(Dictionary<string, string> importParams)
        {
            if (importParams == null)
            {
                return importedPositionEmpty;
            }

            var context = AppContext.Instance;
            var mappingColumnsValues = new Dictionary<int,string>();
            foreach (string column in importParams.Keys)
            {
                // -1 means the name matches no allowed column, and that parameter is skipped.
                int columnIndex = ColumnLookup.GetColumnIndex(importedPositionEmpty, column, AllowedImportColumns);
                if (columnIndex != -1)
                {
                    mappingColumnsValues[columnIndex] = importParams[column];
                }
            }
            return new ImportPositionItem(new ImportedPosition(), context.GetSettings());
        }
        /// <summary>
        /// Checks one cell and stores it in the row's position. The result reports success, an
        /// error text and, for the symbol column, the other columns that need to be checked again.
        /// </summary>
        public ItemUpdateResult TryUpdateItemValue(ImportPositionItem item, int columnIndex, string value)
        {
            return UpdateValue(item.ImportedPosition, columnIndex, value);
        }
        private ItemUpdateResult UpdateValue(ImportedPosition importedPosition, int columnIndex, string value)
        {
            
            // The symbol, route and exchange cases store the raw text before checking it, so a
            // rejected cell still changes the position. Side, Price, Amount, OpenTime and unknown
            // indexes break out to the final failure, which has an empty message.
            switch (columnIndex)
            {
                case 1://Instrument
                    // Route (2) and Exchange (14) are reported as affected because whether they
                    // are valid depends on the symbol.
                    var affected1 = new List<int>() { 2, 14 };
                    importedPosition.InstrumentName = value;

                    if (String.IsNullOrEmpty(value))
                    {
                        return new ItemUpdateResult(false, "Field cannot be empty", affected1);
                    }
                    // A symbol that exists somewhere, but not for the current route and exchange,
                    // gets a different message from one that does not exist at all.
                    if (ColumnLookup.FindInstruments(value).Count == 0)
                    {
                        return new ItemUpdateResult(false, $"Instrument {value} wasn't found", affected1);
                    }
                    // Empty route or exchange fields do not narrow the search, so when both are
                    // empty any known symbol passes.
                    if (FilterInstruments(value, importedPosition.RouteName, importedPosition.ExchangeName).Count == 0)
                    {
                        return new ItemUpdateResult(false, "Invalid Symbol for current Route/Exchange", affected1);
                    }
                    importedPosition.InstrumentName = value;
                    return new ItemUpdateResult(true, String.Empty, affected1);
                case 2://Route
                    importedPosition.RouteName = value;

                    if (String.IsNullOrEmpty(value))
                    {
                        return new ItemUpdateResult(false, "Field cannot be empty");
                    }
                    // The route is looked up by name in the session's route list; a missing route
                    // fails before the symbol is considered.
                    var routeByRouteName = global::Charting.UserSession.Current.GetRoutes().FindRouteByName(value);
                    if (routeByRouteName == null)
                    {
                        return new ItemUpdateResult(false, $"Can't find route {value}");
                    }
                    // While no symbol resolves, the route is accepted on its own and stored under
                    // the name the route object carries.
                    if (ColumnLookup.FindInstruments(importedPosition.InstrumentName).Count == 0)
                    {
                        importedPosition.RouteName = routeByRouteName.Name;
                        return new ItemUpdateResult(true, String.Empty);
                    }

                    var instrumentsList = FilterInstruments(importedPosition.InstrumentName, value, importedPosition.ExchangeName);
                    if (instrumentsList.Count == 0)
                    {
                        return new ItemUpdateResult(false, "Invalid Route for current Symbol/Exchange");
                    }
                    // The stored name comes from the first matching instrument, so the position
                    // keeps the route name as that instrument reports it rather than the typed
                    // text.
                    importedPosition.RouteName = instrumentsList.FirstOrDefault().RouteName;
                    return new ItemUpdateResult(true, String.Empty);
                case 14://Exchange
                    importedPosition.ExchangeName = value;

                    if (String.IsNullOrEmpty(value))
                    {
                        return new ItemUpdateResult(false, $"Field cannot be empty");

                    }

                    // An exchange is accepted on its own only while no symbol resolves and the
                    // session lists that exchange. An unknown exchange with no symbol goes on to
                    // the filter, which returns nothing, so it fails.
                    if (ColumnLookup.FindInstruments(importedPosition.InstrumentName).Count == 0 &&
                        global::Charting.UserSession.Current.GetExchanges().Contains(value))
                    {
                        importedPosition.ExchangeName = value;
                        return new ItemUpdateResult(true, String.Empty);
                    }

                    var instruments = FilterInstruments(importedPosition.InstrumentName, importedPosition.RouteName, value);
                    if (instruments.Count == 0)
                    {
                        return new ItemUpdateResult(false, "Invalid Exchange for current Symbol/Route");
                    }
                    // As with the route, the stored exchange is the TradingExchange of the first
                    // match.
                    importedPosition.ExchangeName = instruments.FirstOrDefault().TradingExchange;
                    return new ItemUpdateResult(true, String.Empty);
                case 0://Account
                    // The lookup result is stored even when nothing is found, which leaves null;
                    // TrySubmitPosition later refuses a row whose account is null.
                    importedPosition.TradingAccount = global::Charting.UserSession.Current.GetAccountCache().FindAccount(value);
                    if (importedPosition.TradingAccount == null)
                    {
                        return new ItemUpdateResult(false, string.Empty);
                    }
                    return new ItemUpdateResult(true, String.Empty);
                case 5://Side
                    int side;
                    // Text that cannot be parsed as a side breaks out to the generic failure.
                    if (ColumnLookup.TryParseSide(value, out side))
                    {
                        importedPosition.PositionType = side;
                        return new ItemUpdateResult(true, string.Empty);
                    }
                    break;
                case 3://Price
                    if (!String.IsNullOrEmpty(value) && ColumnLookup.TryParseDouble(value, out double price))
                    {
                        importedPosition.OpenPrice = price;
                        return new ItemUpdateResult(true, string.Empty);
                    }
                    break;
                case 6://Amount
                    if (!String.IsNullOrEmpty(value) && ColumnLookup.TryParseDouble(value, out double amount))
                    {
                        // Stored as an absolute value, so -100 and 100 give the same amount; the
                        // direction comes only from the Side column.
                        importedPosition.Amount = Math.Abs(amount);
                        return new ItemUpdateResult(true, string.Empty);
                    }
                    break;
                case 7://PowerOfAttorney
                    if (!String.IsNullOrEmpty(value))
                    {
                        var poaAcc = global::Charting.UserSession.Current.GetAccountCache().FindUser(value);
                        // The resolved id depends on TradingAccount, so the account cell has to be
                        // applied first for that account to be used. An unknown user is stored as
                        // "-1", and an empty cell leaves the earlier value and still succeeds.
                        importedPosition.PowerOfAttorney = poaAcc != null ? OrderTypes.PowerOfAttorneyService.ResolveUserId(poaAcc.Id, importedPosition.TradingAccount) : "-1";
                    }
                    return new ItemUpdateResult(true, string.Empty);
                case 4://OpenTime
                    // DateTime.TryParse uses the current culture, so the accepted date formats
                    // follow the machine's regional settings.
                    if (DateTime.TryParse(value, out DateTime volTime))
                    {
                        importedPosition.OpenTime = volTime;
                        return new ItemUpdateResult(true, string.Empty);
                    }
                    break;
                case 10://ReceivedBy
                    // An empty cell resets the value to Unspecified. Text must equal an enum description,
                    // ignoring case, or the row is rejected.
                    System.Nullable<ManualExecutionType> receivedBy = ManualExecutionType.Unspecified;
                    if (!String.IsNullOrEmpty(value))
                    {
                        // When several members share the same description, the first one returned
                        // by Enum.GetValues is used.
                        var type = Enum.GetValues(typeof(ManualExecutionType)).Cast<ManualExecutionType>()
                                                 .Where(x => Core.Enums.EnumDescriptionExtensions.GetDescription(x).ToLower() == value.ToLower());
                        if (type != null && type.Count() > 0)
                        {
                            receivedBy = type.First();
                        }
                        else
                        {
                            return new ItemUpdateResult(false, String.Empty);
                        }
                    }
                    importedPosition.ExecutionAlgorithm = receivedBy;
                    return new ItemUpdateResult(true, string.Empty);
                case 13://Counterparty
                    var instrumentDescription = importedPosition.GetInstrument();
                    // Null at any step of this chain leaves counterparties null, and then any text
                    // is accepted.
                    var counterparties = ((CachedInstrument)instrumentDescription)?.DataCache?.RouteCache.FindRouteById(instrumentDescription.RouteId)?.Counterparties;
                    // A cell is rejected only when it is non-empty and a counterparty list exists
                    // that does not contain it.
                    if (!String.IsNullOrEmpty(value) && counterparties != null && !counterparties.Contains(value))
                    {
                        return new ItemUpdateResult(false, string.Empty);
                    }
                    return new ItemUpdateResult(true, string.Empty);
                case 8://OrderAlgorithm
                    System.Nullable<ExecutionForManualAlgorithm> manualAlgo = null;
                    if (!String.IsNullOrEmpty(value))
                    {
                        int intMAlgo;
                        // Only a number that is a defined ExecutionForManualAlgorithm member is
                        // kept. A member name or an undefined number clears the field to null
                        // without an error.
                        if (Int32.TryParse(value, out intMAlgo) && Enum.IsDefined(typeof(ExecutionForManualAlgorithm), intMAlgo))
                        {
                            manualAlgo = (ExecutionForManualAlgorithm)intMAlgo;
                        }
                    }
                    importedPosition.ManualAlgo = manualAlgo;
                    return new ItemUpdateResult(true, string.Empty);
                case 9://OnBehalfOf
                    int? onBehalfOfUserId = null;
                    if (!String.IsNullOrEmpty(value))
                    {
                        // Users are matched by exact login; an unknown login stores null and still
                        // succeeds.
                        var subAccount = ExecutionOptions.GetOnBehalfOfUsers().Where(x => x.login == value);
                        if (subAccount.Count() > 0)
                        {
                            onBehalfOfUserId = subAccount.First().id;
                        }
                    }
                    importedPosition.ManualUserId = onBehalfOfUserId;
                    return new ItemUpdateResult(true, string.Empty);
                case 11://Commission
                    int comm;
                    // Non-numeric text, including an empty cell, leaves the commission plan
                    // unchanged and succeeds. Only numbers other than 0 and 1 are rejected.
                    if (Int32.TryParse(value, out comm))
                    {
                        if(comm == 0 || comm == 1)
                        {
                            importedPosition.ManualCommissionPlanType = comm;
                        }
                        else
                        {
                            return new ItemUpdateResult(false, $"Invalid Commission for manual: value must be 0 or 1 {{0 - Use user’s commission plan; 1 - Without commission}}.");
                        }
                        
                    }
                    return new ItemUpdateResult(true, string.Empty);
                case 12://Spread
                    // An empty cell keeps any earlier spread plan and succeeds.
                    if (!String.IsNullOrEmpty(value))
                    {
                        string validationSpread;
                        var spreadForManual = ParseManualSpread(value, out validationSpread);
                        if (spreadForManual == null)
                        {
                            return new ItemUpdateResult(false, validationSpread);
                        }
                        importedPosition.ManualSpreadPlan = spreadForManual;
                        return new ItemUpdateResult(true, string.Empty);
                    }
                    return new ItemUpdateResult(true, string.Empty);
                case 15:
                    // An empty cross rate cell clears the rate to null.
                    if (String.IsNullOrEmpty(value))
                    {
                        importedPosition.OpenCrossRatePrice = null;
                        return new ItemUpdateResult(true, string.Empty);
                    }
                    else if (ColumnLookup.TryParseDouble(value, out double crossRatePrice))
                    {
                        if (crossRatePrice == 0)
                        {
                            return new ItemUpdateResult(false, $"Invalid Cross Rate for manual: value must not be 0.");
                        }
                        // The value is converted to decimal to count its digits. For example,
                        // 1.2345678 has 7 decimal places and is rejected if MaxDecimalPlaces is lower.
                        if (Utils.GetDecimalPlaces((decimal)crossRatePrice) > CachedInstrument.MaxDecimalPlaces)
                        {
                            return new ItemUpdateResult(false, $"Max precision for Cross Rate is {CachedInstrument.MaxDecimalPlaces}");
                        }

                        // Negative rates are stored as absolute values, so -1.25 becomes 1.25.
                        importedPosition.OpenCrossRatePrice = Math.Abs(crossRatePrice);
                        return new ItemUpdateResult(true, string.Empty);
                    }
                    else
                    {
                        return new ItemUpdateResult(false, $"Invalid Cross Rate");
                    }
                case 16:
                    // The comment may be at most 128 characters, so exactly 128 is still accepted.
                    if (value.Length > 128)
                    {
                        return new ItemUpdateResult(false, Charting.Localization2.Translate("panel.OE.IncorrectCommentLenght"));
                    }
                    importedPosition.Comment = value;
                    return new ItemUpdateResult(true, string.Empty);
                default:
                    break;
            }
            return new ItemUpdateResult(false, string.Empty);
        }
        /// <summary>
        /// Accepts either the exact lowercase word "plan", which gives a plan-based spread with
        /// zero value, or "value|measure" with a lowercase measure of ticks, basis points or price.
        /// On failure it returns null and puts the reason in errorText.
        /// </summary>
        private ManualSpread ParseManualSpread(string spreadForManual, out string errorText)
        {
            errorText = String.Empty;
            if (spreadForManual == "plan")
            {
                return new ManualSpread(SpreadType.Plan, SpreadMeasure.Ticks, 0);
            }

            // Empty pieces are dropped, so "5||ticks" still gives two parts, while "5|ticks|x"
            // gives three and fails.
            var splited = spreadForManual.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (splited.Length != 2)
            {
                errorText = "Invalid manual spread(must be \"plan\" for user spread plan or  \"SpreadValue|SpreadMeasure\") for spread measure";
                return null;
            }
            var measure = splited[1];
            SpreadMeasure measureToType;
            if (measure == "ticks")
            {
                measureToType = SpreadMeasure.Ticks;
            }
            else if (measure == "basis points")
            {
                measureToType = SpreadMeasure.BasisPoints;
            }
            else if (measure == "price")
            {
                measureToType = SpreadMeasure.Price;
            }
            else
            {
                errorText = "Invalid spread measure (\"SpreadValue|SpreadMeasure\" were is spread measure is \"ticks\" or \"basis points\" or \"price\")";
                return null;
            }
            // The range checks use the number from Utils.ParseNumber. Ticks also require the raw
            // text to parse as Int64, so "5|ticks" yields a manual ticks spread of 5, while text
            // like "5.5" cannot pass the Int64 check.
            var value = Utils.ParseNumber(splited[0]);
            if (measureToType == SpreadMeasure.Ticks)
            {
                if (value < 1 || value > 9999999999)
                {
                    errorText = "Invalid spread value (\"SpreadValue|SpreadMeasure\" were is spread value for \"ticks\" greater or equal then \"1\" and less or equal then \"9 999 999 999\")";
                    return null;
                }
                long valueToLong;
                if (!Int64.TryParse(splited[0], out valueToLong))
                {
                    errorText = "Invalid spread value (\"SpreadValue|SpreadMeasure\" were is spread value for \"ticks\" must be integer)";
                    return null;
                }
            }
            else if (measureToType == SpreadMeasure.BasisPoints || measureToType == SpreadMeasure.Price)
            {
                // For basis points and price the lower bound is 0.0000001, so zero and negative
                // values fail. For example, a parsed value of 2.5 with "price" gives a manual
                // price spread of 2.5.
                if (value < 0.0000001 || value > 9999999999)
                {
                    errorText = "Invalid spread value (\"SpreadValue|SpreadMeasure\" were is spread value for \"basis points\" or \"price\" greater or equal then \"0.0000001\" and less or equal then \"9 999 999 999\")";
                    return null;
                }
            }
            return new ManualSpread(SpreadType.Manual, measureToType, value);
        }
        /// <summary>
        /// Uses the shared template item, so looking up a name does not need a real row.
        /// </summary>
        public int GetColumnIndex(string columnName)
        {
            return ColumnLookup.GetColumnIndex(importedPositionEmpty, columnName, AllowedImportColumns);
        }
        /// <summary>
        /// Returns the instruments with the given symbol, narrowed to the route and to the exchange
        /// when those are non-empty; an empty symbol gives an empty list. For example, with route R
        /// and an empty exchange, only instruments on R remain, on any exchange.
        /// </summary>
        private static List<InstrumentInfo> FilterInstruments(string symbol, string routeName, string exchange)
        {
            if (String.IsNullOrEmpty(symbol))
            {
                return new List<InstrumentInfo>();
            }
            List<InstrumentInfo> instruments = ColumnLookup.FindInstruments(symbol);
            if (!string.IsNullOrEmpty(routeName))
            {
                instruments = instruments.Where(instrument => instrument.RouteName == routeName)?.ToList();
            }
            if (!string.IsNullOrEmpty(exchange))
            {
                instruments = instruments.Where(instrument => instrument.TradingExchange == exchange)?.ToList();
            }
            return instruments;
        }

        /// <summary>The import of one row of the import dialog (the positions panel's name): its position sent.</summary>
        public bool ImportPositionFromRows(ImportPositionItem item)
        {
            return TrySubmitPosition(item.ImportedPosition);
        }

        /// <summary>
        /// Returns false when the account or instrument is missing, when the quantity is below the
        /// risk plan's minimum lots, when Prepare fails, or when any exception is thrown and
        /// logged. Otherwise it returns the result of Submit.
        /// </summary>
        public bool TrySubmitPosition(ImportedPosition importedPosition)
        {
            try
            {
                var instrumentInfo = importedPosition.GetInstrument();
                if (importedPosition.TradingAccount == null || instrumentInfo == null)
                    return false;
                // When the session is not enabled, the amount is converted to lots: 500 with a lot
                // size of 100 gives 5. Otherwise the amount is used as it is.
                var quantity = !AppContext.Instance.GetSession().IsEnabled
                    ? importedPosition.Amount / instrumentInfo.LotSize
                    : importedPosition.Amount;

                // The minimum lot check applies only to accounts with a risk plan.
                if (importedPosition.TradingAccount.RiskPlan != null)
                {
                    var orderQtyRestrictions = Trading.Orders.LotLimits.GetMinOrderLots(instrumentInfo, importedPosition.TradingAccount, Utils.DefaultProductType);
                    if (quantity < orderQtyRestrictions)
                    {
                        return false;
                    }
                }
                orderBuilder.AccountName = importedPosition.TradingAccount.AccountLogin;
                orderBuilder.Instrument = instrumentInfo;
                orderBuilder.Side = importedPosition.PositionType;
                orderBuilder.Quantity = quantity;
                orderBuilder.OrderType = 10070;
                // ToUniversalTime treats a time of unspecified kind as local, so a parsed time
                // without an offset is shifted from local time before it is sent as ticks.
                orderBuilder.SetOpenTime(importedPosition.OpenTime.ToUniversalTime().Ticks); // Open time
                orderBuilder.SetCommission(0);
                orderBuilder.SetPowerOfAttorney(importedPosition.PowerOfAttorney);
                orderBuilder.SetReceivedBy(importedPosition.ExecutionAlgorithm == null ? (int?)null : (int?)importedPosition.ExecutionAlgorithm);
                orderBuilder.Legs = importedPosition.ExtraParameters;
                orderBuilder.Price = importedPosition.OpenPrice;
                // Set on every call, so no stop price from an earlier row stays on the shared
                // builder.
                orderBuilder.StopPrice = Double.NaN;
                orderBuilder.SetCounterparty(importedPosition.CounterpartyName);
                orderBuilder.SetSpread(importedPosition.ManualSpreadPlan);
                orderBuilder.SetComment(importedPosition.Comment);
                // Prepare runs against the current session before anything is sent; if it returns
                // false, the method falls through and returns false.
                if (orderBuilder.Prepare(AppContext.Instance.GetSession(), true))
                {
                    return orderBuilder.Submit((object)true, false, (object)null);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return false;
            }
            return false;
        }
        /// <summary>
        /// Removes the two handlers added in InitOrderBuilder. Removing them with new delegate
        /// instances works because delegates to the same static method compare as equal.
        /// </summary>
        public void Dispose()
        {
            if (orderBuilder != null)
            {
                orderBuilder.GroupConfirmHandler -= new Func<List<OrderTypes.GroupOperation>, AccountGroup, string, bool>(OrderEntryChecks.ConfirmGroupOrder);
                orderBuilder.GroupOrderHandler -= new Func<List<OrderTypes.GroupOperation>, OrderTypes.GroupOperation, InstrumentDescription, double, double, int, int, DateTime, double, ProductType, bool>(OrderEntryChecks.ShowOrderDialog);
            }
        }
    }
}
