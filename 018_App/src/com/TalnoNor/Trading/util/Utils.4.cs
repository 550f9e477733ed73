/*
 * Builds the detail messages that trace account operations, margin calls, risk-rule blocks and
 * order dialogs to the web log, and holds formatting helpers for volumes, time spans, dates and
 * instrument names. The four Build methods share one pattern: they return null when
 * IsTraceMessagesToWeb is off, look the account up in the cache, fill DetailField name/value
 * pairs, drop every pair whose value is null or empty and pack the rest into a DetailMessage as
 * string pairs. AdjustHistoryRange moves a chart's requested tick window toward where history
 * exists, and it uses BuildHistoryPath to find the offline folder. Two background worker threads
 * each poll their own locked queue every 30 ms and run the queued WorkItem callbacks.
 * FormatTimeSpan and GetDateTimeFormat read static unit strings and a Culture that are filled by
 * Initialize, so Initialize has to run first.
 */
namespace com.TalnoNor.Trading.util
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using App.Alerts;
    using App.Messages;
    using App.Messages2;
    using Charting;
    using Charting3;
    using Charting4;
    using Dialogs;
    using History;
    using OrderTypes;
    using TradeHistory;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.message;
    using LorbeVik.Cache.Instruments;
    using ChartPeriods = Charting4.ChartPeriods;

    public partial class Utils
    {
        /// <summary>
        /// Turns an account operation into a detail message. It returns null when tracing is off or
        /// when the operation type is Adjustment or Spread. Every field is built before the type
        /// check, even for types that end up returning null.
        /// </summary>
        public static DetailMessage BuildAccountOperationMessage(AccountOperationMessage message)
        {
            if (!TradeApplication.Instance.TradeManager.IsTraceMessagesToWeb)
            {
                return null;
            }

            // When no account is found, the User field becomes null and is dropped, and the
            // Account field shows the raw AccountID instead of a login.
            Account account = TradeApplication.Instance.TradeManager.DCache?.AccountCache.FindAccount(message.AccountID);
            // A non-multi-asset account with a default balance formats amounts in that balance's
            // asset. A multi-asset account, an account without a default balance, or no account at
            // all looks the asset up by the message's currency name. The amount formatting below
            // also copes with a null asset.
            Asset asset = ((account != null) && ((account.AccountType != AccountType.MultiAsset) && (account.assetBalanceDefault != null)))
                ? account.assetBalanceDefault.Asset
                : TradeApplication.Instance.TradeManager.DCache.FindAssetByName(message.Currency);
            DetailField value2 = new DetailField {
                Name = "AdditionalProperty.User",
                Value = (account != null) ? account.UserLogin : null
            };
            DetailField value3 = new DetailField {
                Name = "AdditionalProperty.Account",
                Value = (account != null) ? account.AccountLogin : message.AccountID
            };
            DetailField value4 = new DetailField {
                Name = "AdditionalProperty.OperationID",
                Value = message.OperationID
            };
            // A missing amount gives an empty string, so the field is dropped. Without an asset
            // the amount is rounded to two places, so 10.126 becomes 10.13. With an asset, the
            // asset's truncating price format is used.
            string amount = !message.Amount.HasValue ? string.Empty : ((asset == null) ? (Math.Round(message.Amount.Value, 2).ToString()) : asset.formatTruncatePrice(message.Amount.Value));
            DetailField value6 = new DetailField {
                Name = "AdditionalProperty.AccountOperationAmount",
                Value = amount
            };
            // A missing balance, or one equal to zero, yields an empty value and the field is
            // dropped, so a zero balance is never shown. Otherwise the value is the balance, a
            // space and the currency, for example "250.5 USD" in the current number format.
            DetailField value8 = new DetailField {
                Name = "AdditionalProperty.Balance",
                Value = (!message.Balance.HasValue || (Convert.ToDouble(message.Balance.Value) == 0.0)) ? "" : (message.Balance.Value + " " + message.Currency)
            };
            // A missing time gives an empty string and DateTime.MinValue gives null. The filter
            // below drops both, so only a real timestamp, passed through toTicks, is shown.
            DetailField value10 = new DetailField {
                Name = "AdditionalProperty.Time",
                Value = !message.CreatedAt.HasValue ? "" : ((message.CreatedAt.Value == DateTime.MinValue) ? null : toTicks(message.CreatedAt.Value.Ticks).ToString())
            };
            DetailField value12 = new DetailField {
                Name = "AdditionalProperty.Comment",
                Value = message.Comment
            };
            List<DetailField> props = new List<DetailField>();
            string dialogTitle = null;
            // Only the types listed in the try block raise the log level to Information. The flag
            // stays false for every other type, and also when the try block fails.
            bool isDisplayAdditionalDialog = false;
            try
            {
                AccountOperationType type = (AccountOperationType)message.OperationType;
                // Adjustment and Spread operations produce no message at all, so the caller gets
                // null, the same as when tracing is off.
                if ((type == AccountOperationType.Adjustment) || (type == AccountOperationType.Spread))
                {
                    return null;
                }

                if ((type == AccountOperationType.Blocking) || (type == AccountOperationType.Deposit) || (type == AccountOperationType.Transfer) || (type == AccountOperationType.Withdraw) || (type == AccountOperationType.Unblocking) || (type == AccountOperationType.Custodial))
                {
                    isDisplayAdditionalDialog = true;
                }

                // The title is the translation of "AdditionalProperty." plus the enum name, so the
                // Deposit type gives the key "AdditionalProperty.Deposit". An int with no named
                // member formats as the number itself.
                dialogTitle = Localization2.Translate(string.Format("AdditionalProperty.{0}", type));
            }
            catch
            {
                // If anything in the try block throws, the title falls back to a plain text with
                // the raw type number. The message is still built, at Debug level.
                dialogTitle = "Unknown account operation type #" + message.OperationType.ToString();
            }

            // This field repeats the dialog title, so the operation type appears both in the data
            // rows and in the message name.
            DetailField operationType = new DetailField {
                Name = "AdditionalProperty.Operation type",
                Value = dialogTitle
            };
            // This sequence fixes the order in which the rows appear in the message data.
            props.AddRange(new DetailField[] { value2, value3, value4, operationType, value6, value8, value10, value12 });
            List<string[]> strProps = new List<string[]>();
            // Null or empty values are skipped, so the data array can be shorter than the field
            // list. Each remaining entry is a two-element array holding the field name and its
            // value.
            foreach (DetailField prop in props)
            {
                if (!string.IsNullOrEmpty(prop.Value))
                {
                    strProps.Add(new string[] { prop.Name, prop.Value });
                }
            }

            // The level is Information for the types flagged above and Debug for all others.
            return new DetailMessage { 
                Name = dialogTitle,
                Data = strProps.ToArray(),
                LogCateg = "1",
                LogLevel = isDisplayAdditionalDialog ? ConnectionState.Information : ConnectionState.Debug
            };
        }

        /// <summary>
        /// Builds the margin-call detail message from a stop-out message, or returns null when
        /// tracing is off. The asset is looked up by message.Reason and the account by
        /// message.Note.
        /// </summary>
        public static DetailMessage BuildMarginCallMessage(StopOutMessage message)
        {
            if (!TradeApplication.Instance.TradeManager.IsTraceMessagesToWeb)
            {
                return null;
            }

            Asset asset = TradeApplication.Instance.TradeManager.DCache.FindAsset(message.Reason);
            Account account = TradeApplication.Instance.TradeManager.DCache?.AccountCache.FindAccount(message.Note);
            DetailField value2 = new DetailField {
                Name = "AdditionalProperty.User",
                Value = (account != null) ? account.UserLogin : null
            };
            DetailField value3 = new DetailField {
                Name = "AdditionalProperty.Account",
                Value = (account != null) ? account.AccountLogin : null
            };
            // This field name is translated here, while the other names stay as keys. The
            // threshold and the margin level are both formatted with the asset found above.
            DetailField value4 = new DetailField {
                Name = Localization2.Translate("AdditionalProperty.Projected balance"),
                Value = asset.formatTruncatePrice(message.Threshold)
            };
            DetailField value5 = new DetailField {
                Name = "AdditionalProperty.Margin used",
                Value = asset.formatTruncatePrice(message.MarginLevel)
            };
            // The time shown is the current server UTC time passed through toTicks, not a time
            // carried by the message.
            DetailField value6 = new DetailField {
                Name = "AdditionalProperty.Time",
                Value = toTicks(ServerUtcTime.Ticks).ToString()
            };
            DetailField value7 = new DetailField {
                Name = "AdditionalProperty.Message",
                Value = Localization2.Translate("AdditionalProperty.MarginCallMessage.Message")
            };
            DetailField value8 = new DetailField {
                Name = "AdditionalProperty.StopOutType",
                Value = message.StopOutKind.ToString()
            };
            List<DetailField> props = new List<DetailField>();
            // These five fields are candidates in every case. Depending on IsForced, exactly one
            // more field is appended: the message text or the stop-out type.
            props.AddRange(new DetailField[] { value2, value3, value4, value5, value6 });
            string msg = null;
            // A forced message gets the margin-warning header and the translated warning text.
            // Otherwise the header says the margin call was reached, and the stop-out kind is
            // listed instead.
            if (message.IsForced)
            {
                msg = Localization2.Translate("AdditionalProperty.MarginCallMessage.header.MarginWarning");
                props.Add(value7);
            }
            else
            {
                msg = Localization2.Translate("AdditionalProperty.MarginCallMessage.header.MarginCallReached");
                props.Add(value8);
            }

            List<string[]> strProps = new List<string[]>();
            foreach (DetailField prop in props)
            {
                if (!string.IsNullOrEmpty(prop.Value))
                {
                    strProps.Add(new string[] { prop.Name, prop.Value });
                }
            }

            // Margin messages are logged at Error level in both branches.
            return new DetailMessage { 
                Name = msg,
                Data = strProps.ToArray(),
                LogCateg = "1",
                LogLevel = ConnectionState.Error
            };
        }

        /// <summary>
        /// Builds a "trading disabled by risk rules" message. It returns null when tracing is off,
        /// when the reason is not one of the seven handled RiskStatusReason values, or when
        /// Multiplier holds 2. The reason is read from message.Side and the account is looked up by
        /// message.OrderId.
        /// </summary>
        public static DetailMessage BuildRiskLimitMessage(TradingRequestMessage message)
        {
            if (!TradeApplication.Instance.TradeManager.IsTraceMessagesToWeb)
            {
                return null;
            }

            string reason = null;
            // Each handled value maps to its own translation key under RiskManagement.Messages.
            // Any other value returns null before any field is built.
            switch (message.Side)
            {
                case RiskStatusReason.WeeklyLimit:
                    reason = Localization2.Translate("RiskManagement.Messages.WeeklyLimit");
                    break;

                case RiskStatusReason.MaxTrailingLimit:
                    reason = Localization2.Translate("RiskManagement.Messages.MaxTrailingLimit");
                    break;

                case RiskStatusReason.DailyLimit:
                    reason = Localization2.Translate("RiskManagement.Messages.DailyLimit");
                    break;

                case RiskStatusReason.MaxOrdersPerDay:
                    reason = Localization2.Translate("RiskManagement.Messages.MaxOrdersPerDay");
                    break;

                case RiskStatusReason.MaxUnrealizedLossLimit:
                    reason = Localization2.Translate("RiskManagement.Messages.MaxUnrealizedLossLimit");
                    break;

                case RiskStatusReason.MaxDailyProfit:
                    reason = Localization2.Translate("RiskManagement.Messages.MaxDailyProfit");
                    break;

                case RiskStatusReason.MaxRelativeDrawDownLevel:
                    reason = Localization2.Translate("RiskManagement.Messages.MaxRelativeDrawDownLevel");
                    break;

                default:
                    return null;
            }

            // Reached only when a translation returned null; in that case no message is built.
            if (reason == null)
            {
                return null;
            }
            // A Multiplier value of 2 suppresses the message, while a null Multiplier or any other
            // value lets it through.
            if ((message.Multiplier != null) && (message.Multiplier.Value == 2))
            {
                return null;
            }
            Account account = TradeApplication.Instance.TradeManager.DCache?.AccountCache.FindAccount(message.OrderId);
            DetailField value44 = new DetailField {
                Name = "AdditionalProperty.User",
                Value = (account != null) ? account.UserLogin : null
            };
            DetailField value45 = new DetailField {
                Name = "AdditionalProperty.Account",
                Value = (account != null) ? account.AccountLogin : null
            };
            DetailField value46 = new DetailField {
                Name = "AdditionalProperty.Message",
                Value = reason
            };
            List<DetailField> props = new List<DetailField>();
            props.AddRange(new DetailField[] { value44, value45, value46 });
            List<string[]> strProps = new List<string[]>();
            // The title is the translated property text. The data holds at most three rows: user,
            // account and reason.
            string msg = Localization2.TranslateProperty("Trading disabled by risk rules");
            foreach (DetailField prop in props)
            {
                if (!string.IsNullOrEmpty(prop.Value))
                {
                    strProps.Add(new string[] { prop.Name, prop.Value });
                }
            }

            // No LogLevel is set here, so the message keeps whatever default DetailMessage has.
            return new DetailMessage { 
                Name = msg,
                Data = strProps.ToArray(),
                LogCateg = "1"
            };
        }

        /// <summary>
        /// Builds the detail message for an order dialog. The message must be an
        /// OrderDialogMessage; otherwise, as when tracing is off, the result is null. The shown
        /// values come from pTable, and the open order found by dialog.OrderId only adds the
        /// Created By row.
        /// </summary>
        public static DetailMessage BuildOrderDialogMessage(Message message, OrderMessageBase pTable)
        {
            OrderDialogMessage dialog = message as OrderDialogMessage;
            if (!TradeApplication.Instance.TradeManager.IsTraceMessagesToWeb || (dialog == null))
            {
                return null;
            }
            // The contract held in pTable is preferred. The cache lookup below is used only when
            // it is null and pTable names an instrument.
            IInstrument rexId = pTable.Contract;
            ProtectiveOrder orderDesc = (TradeApplication.Instance != null) ? TradeApplication.Instance.TradeManager.DCache?.OpenOrdersCache.FindOrder(dialog.OrderId) : null;
            List<DetailField> props = new List<DetailField>();
            Account account = TradeApplication.Instance.TradeManager.DCache?.AccountCache.FindAccount(dialog.Account);
            DetailField value2 = new DetailField {
                Name = "AdditionalProperty.User",
                Value = (account != null) ? account.UserLogin : null
            };
            props.Add(value2);
            DetailField value3 = new DetailField {
                Name = "AdditionalProperty.Account",
                Value = (account != null) ? account.AccountLogin : null
            };
            props.Add(value3);
            // When pTable's comment text is present, it is listed under "Position ID".
            if (!string.IsNullOrEmpty(pTable.Comment))
            {
                DetailField value4 = new DetailField {
                    Name = "Position ID",
                    Value = Convert.ToString(pTable.Comment)
                };
                props.Add(value4);
            }

            // Without an instrument in pTable, neither the instrument row nor the route row is
            // added. With one, the resolved instrument's names win over the raw InstrumentName and
            // RouteName.
            if (pTable.Instrument != null)
            {
                if (rexId == null)
                {
                    rexId = TradeApplication.Instance.TradeManager.DCache?.Instruments.GetInstrument(pTable.Instrument);
                }

                DetailField value6 = new DetailField {
                    Name = "AdditionalProperty.Instrument",
                    Value = (rexId != null) ? rexId.DisplayName : pTable.Instrument.InstrumentName
                };
                props.Add(value6);
                DetailField item = new DetailField {
                    Name = "AdditionalProperty.Route",
                    Value = (rexId != null) ? rexId.RouteName : pTable.Instrument.RouteName
                };
                props.Add(item);
            }

            // The price always has two decimals whatever the instrument, so 1.23456 shows as
            // "1.23", with the current culture's separator.
            if (pTable.Price.HasValue)
            {
                DetailField value7 = new DetailField {
                    Name = "AdditionalProperty.Amount",
                    Value = $"{pTable.Price.Value:0.00}"
                };
                props.Add(value7);
            }

            // A null creator becomes an empty string, which the filter drops, so this row appears
            // only when the creator is known.
            if (orderDesc != null)
            {
                DetailField value8 = new DetailField {
                    Name = "Created By",
                    Value = orderDesc.OrderCreatedByUser ?? ""
                };
                props.Add(value8);
            }

            if (pTable.DisplayQuantity.HasValue)
            {
                DetailField value9 = new DetailField {
                    Name = "AdditionalProperty.Operation",
                    Value = ActiveTradeManager.GetOperationName(pTable.DisplayQuantity.Value)
                };
                props.Add(value9);
            }

            // StopPrice is listed under the Price row, in Convert.ToString's current-culture form.
            if (pTable.StopPrice.HasValue)
            {
                DetailField value10 = new DetailField {
                    Name = "AdditionalProperty.Price",
                    Value = Convert.ToString(pTable.StopPrice.Value)
                };
                props.Add(value10);
            }

            // This row uses the current server UTC time, not a time taken from the order.
            DetailField value11 = new DetailField {
                Name = "AdditionalProperty.DateTime",
                Value = ServerUtcTime.ToString()
            };
            props.Add(value11);
            // Enum.GetName returns null for a value with no named PlacedFrom member, and the
            // filter then drops the row.
            if (pTable.Origin.HasValue)
            {
                DetailField value12 = new DetailField {
                    Name = "AdditionalProperty.Send from",
                    Value = Enum.GetName(typeof(ActiveTradeManager.PlacedFrom), pTable.Origin.Value)
                };
                props.Add(value12);
            }

            // Every order dialog gets this same fixed key as its title, whatever the order.
            string msg = "AdditionalProperty.Rollback position";
            List<string[]> strProps = new List<string[]>();
            foreach (DetailField prop in props)
            {
                if (!string.IsNullOrEmpty(prop.Value))
                {
                    strProps.Add(new string[] { prop.Name, prop.Value });
                }
            }

            return new DetailMessage { 
                Name = msg,
                Data = strProps.ToArray(),
                LogCateg = "1"
            };
        }

        /// <summary>
        /// Lists the orders bound to an order for a cancel warning. Each one reads "Order #", the
        /// position id, the order type name, the quantity text and "@" with the price, and all are
        /// joined with ", " into the translated template. It returns an empty string when order or
        /// the list is null or when the list is empty; order is not used beyond that check.
        /// </summary>
        public static string FormatBoundedOrdersWarning(ProtectiveOrder order, List<ProtectiveOrder> boundedOrders)
        {
            string result = "";
            if (((order == null) || (boundedOrders == null)) || (boundedOrders.Count < 1))
            {
                return result;
            }
            List<string> boundOrdersStr = new List<string>();
            foreach (ProtectiveOrder o in boundedOrders)
            {
                // For order type 10033, the stop-limit text and the price text are joined by a
                // slash, for example "1.2050/1.2000". Every other type shows the price text alone.
                string price = (o.OrderType == 10033) ? (o.StopLimitText + "/" + o.PriceText) : o.PriceText;
                boundOrdersStr.Add("Order #" + o.PositionId + " " + OrderTypeMapper.GetOrderTypeName(o.OrderType, null) + " " + o.QuantityText + " @" + price);
            }

            return string.Format(Localization2.Translate("general.trading.orderCanceling.Warning.boundedOrders"), String.Join(", ", boundOrdersStr));
        }

        /// <summary>
        /// Returns the translated unspread-price attention when the instrument uses unspread prices
        /// in market-depth order entry and orderType is not 10031. Otherwise, and for a null
        /// instrument, it returns an empty string.
        /// </summary>
        public static string GetUnspreadedPriceAttention(IInstrument instrument, int orderType)
        {
            if (instrument == null)
            {
                return "";
            }
            string result = "";
            if (instrument.UseUnsprededPriceInMarketDepthOE && (orderType != 10031))
            {
                result = result + Localization2.Translate("general.trading.useNonSpreadPriceAttention");
            }

            return result;
        }

        /// <summary>
        /// Builds a date/time pattern from Culture, so PrepareCulture must have run first.
        /// DATE_TIME_SHORT, the default, gives short date plus short time; DATE_TIME_LONG gives
        /// short date plus long time; ONLY_DATE gives the short date. Any other value gives the
        /// short time alone.
        /// </summary>
        public static string GetDateTimeFormat(PropertyKindB format = PropertyKindB.DATE_TIME_SHORT)
        {
            if (format == PropertyKindB.DATE_TIME_SHORT)
            {
                return (Culture.DateTimeFormat.ShortDatePattern + " " + Culture.DateTimeFormat.ShortTimePattern);
            }

            if (format == PropertyKindB.DATE_TIME_LONG)
            {
                return (Culture.DateTimeFormat.ShortDatePattern + " " + Culture.DateTimeFormat.LongTimePattern);
            }

            if (format == PropertyKindB.ONLY_DATE)
            {
                return Culture.DateTimeFormat.ShortDatePattern;
            }

            return Culture.DateTimeFormat.ShortTimePattern;
        }

        /// <summary>
        /// Abbreviation is tried when the global AbbreviateVolumes setting or the
        /// IsAbbreviateVolumes argument asks for it; a null argument counts as false. If
        /// abbreviation is not used, the result is stVolume when it is not empty, else
        /// volume.ToString().
        /// </summary>
        public static string FormatVolume(double volume, string stVolume, bool? IsAbbreviateVolumes = new bool?())
        {
            if (AbbreviateVolumes || (IsAbbreviateVolumes.HasValue ? IsAbbreviateVolumes.Value : false))
            {
                (bool ret, string strResult) tuple = AbbreviateVolume(volume, 1);
                // For volumes below 1000 in size, AbbreviateVolume reports false, so the plain
                // text is used even when abbreviation is on.
                if (tuple.ret)
                {
                    return tuple.strResult;
                }
            }

            return (!string.IsNullOrEmpty(stVolume) ? stVolume : volume.ToString());
        }

        /// <summary>
        /// Divides by the largest fitting power of 1000, from thousand to trillion, and compares
        /// the absolute value so negative volumes are scaled too. For example, 2,500,000 is divided
        /// to 2.5, passed through TruncateDecimals at the given precision and gets the suffix "M".
        /// Without a suffix, the number is formatted as "N" with that precision and the flag is
        /// false.
        /// </summary>
        public static (bool, string) AbbreviateVolume(double volume, int precision)
        {
            string suffix = "";
            string value = null;
            // Each test uses >=, so exactly 1000 already takes the K branch and becomes 1 with
            // "K".
            if (Math.Abs(volume) >= 1000000000000.0)
            {
                volume /= 1000000000000.0;
                suffix = "T";
            }
            else if (Math.Abs(volume) >= 1000000000.0)
            {
                volume /= 1000000000.0;
                suffix = "B";
            }
            else if (Math.Abs(volume) >= 1000000.0)
            {
                volume /= 1000000.0;
                suffix = "M";
            }
            else if (Math.Abs(volume) >= 1000.0)
            {
                volume /= 1000.0;
                suffix = "K";
            }

            bool flag = !string.IsNullOrEmpty(suffix);
            if (flag)
            {
                value = TruncateDecimals(volume, precision).ToString() + suffix;
            }
            else
            {
                value = volume.ToString("N" + precision);
            }

            return (flag, value);
        }

        /// <summary>
        /// In offline mode, shows the translated disconnected-mode message box and returns false;
        /// otherwise returns true with no message.
        /// </summary>
        public static bool CheckOnlineMode()
        {
            if (TradeApplication.Instance.TradeManager.IsOfflineMode)
            {
                MessageBoxes.ShowMessage(Localization2.Translate("AdditionalProperty.OperationInDisconnectedMode"), null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks back from to one calendar day at a time, counting only Monday to Friday, until
        /// daysCount weekdays are counted; the time of day is kept. A Monday with daysCount 1 steps
        /// over Sunday and Saturday and ends on the previous Friday. A daysCount of zero or less
        /// leaves from equal to to.
        /// </summary>
        public static void GetStartDateBackByTradingDays(out DateTime from, DateTime to, int daysCount)
        {
            from = to;
            // DateTime.MinValue is returned unchanged, because stepping a day back from it would
            // throw ArgumentOutOfRangeException.
            if (to == DateTime.MinValue)
            {
                return;
            }
            int s = 0;
            while (s < daysCount)
            {
                from = from.AddDays(-1.0);
                if ((from.DayOfWeek != DayOfWeek.Saturday) && (from.DayOfWeek != DayOfWeek.Sunday))
                {
                    s++;
                }
            }
        }

        /// <summary>
        /// Shifts the tick window fromTick..toTick in place. The instrument is resolved first, with
        /// GetInstrument for portfolios and FindInstrument otherwise, and custom periods then leave
        /// the window untouched. For futures and options, both ends move back by the whole hours
        /// since the trade date's opening. In the history, locked or first-run case, the window is
        /// re-anchored to end at a found history time. Any exception is logged and the window keeps
        /// the values it had.
        /// </summary>
        public static void AdjustHistoryRange(ref long fromTick, ref long toTick, InstrumentDescription instrDescr, ChartHost data, ChartPeriods AllowedPeriods, bool HistoryDataMode, bool customPeriodMode)
        {
            try
            {
                IInstrument tinfo = null;
                if (instrDescr != null)
                {
                    if (instrDescr.InstrumentType == InstrumentTypeEnum.PORTFOLIO)
                    {
                        tinfo = TradeApplication.Instance.TradeManager.DCache?.Instruments.GetInstrument(instrDescr);
                    }
                    else
                    {
                        tinfo = TradeApplication.Instance.TradeManager.DCache?.Instruments.FindInstrument(instrDescr);
                    }
                }

                if (customPeriodMode)
                {
                    return;
                }

                if ((tinfo != null) && ((tinfo.InstrType == InstrumentTypeEnum.FUTURES) || (tinfo.InstrType == InstrumentTypeEnum.OPTIONS)))
                {
                    DateTime openTime = tinfo.Session.GetTradeDateCorrectedTimeUTC(tinfo.ContractMonthDate, ChartKind.TIME_opening);
                    // Before the opening time, the window is left as it is.
                    if (ServerUtcTime > openTime)
                    {
                        // The cast applies to TotalHours before the multiplication, so the offset
                        // is whole hours in ticks, at 10,000,000 ticks per second. For example,
                        // 5.7 hours since opening becomes 5 hours, which is 180,000,000,000 ticks.
                        // Both ends move by the same amount, so the window keeps its width.
                        long addTicks = (long)(ServerUtcTime - openTime).TotalHours * 60L * 60L * 10000000L;
                        fromTick -= addTicks;
                        toTick -= addTicks;
                    }
                }
                else if ((data is ExportedHistorySeries) || HistoryDataMode || IsFirstRun || IsLocked)
                {
                    // This branch runs for exported history series, in history data mode, or when
                    // IsFirstRun or IsLocked is set.
                    ChartHost descData = data;
                    if (descData != null)
                    {
                        // Takes the open time of the series' bar 0, or 0 for an empty series. The
                        // value 0 is turned into -1, which marks that no time has been found yet.
                        long time = descData.Count > 0 ? descData.GetOpenTime(0) : 0L;
                        if (time == 0L)
                        {
                            time = -1L;
                        }
                        int barsMinutes = -1;
                        // When the series itself has no bar time, the period is resolved to a bar
                        // size in minutes. The quote cache's series for the same instrument, bar
                        // size and history type is then tried instead.
                        if (time == -1L)
                        {
                            int index2 = -1;
                            PeriodHelper.ResolvePeriod(descData.Period, ref barsMinutes, ref index2, AllowedPeriods);
                            // The lookup yields null when DCache is null or when its
                            // QuoteController is not a QuoteCache.
                            ChartHost baseData = (TradeApplication.Instance.TradeManager.DCache?.QuoteController as QuoteCache)?[descData.InstrumentDescription, barsMinutes, descData.HistoryType];
                            time = (baseData != null && baseData.Count > 0) ? baseData.GetOpenTime(0) : 0L;
                            if (time == 0L)
                            {
                                time = -1L;
                            }
                        }

                        // The offline history folder and the instrument history list are tried
                        // only when IsLocked or IsFirstRun is set and the instrument was resolved.
                        if (time == -1L && (IsLocked || IsFirstRun))
                        {
                            if (tinfo != null)
                            {
                                try
                                {
                                    // A bar size of 1440 minutes selects daily history and 0
                                    // selects trades. Any other bar size selects minute history.
                                    HistoryPeriodMode tradePeriodMode = (barsMinutes == 1440) ? HistoryPeriodMode.HISTORY_PERIOD_DAY : HistoryPeriodMode.HISTORY_PERIOD_MIN;
                                    if (barsMinutes == 0)
                                    {
                                        tradePeriodMode = HistoryPeriodMode.HISTORY_PERIOD_TRADES;
                                    }

                                    // Slashes in the short name become commas, so a name like
                                    // "EUR/USD" stays one folder level, "EUR,USD".
                                    string strPath = BuildHistoryPath(descData.HistoryType, AppConfig.HistoryFolder, tinfo.ShortName.Replace("/", ","), tinfo.RouteName, tradePeriodMode);
                                    if (!string.IsNullOrEmpty(strPath) && Directory.Exists(strPath))
                                    {
                                        HistoryCatalog offlineInstrumentInfo = new HistoryCatalog(strPath) {
                                            Kind = ChartElements.All
                                        };
                                        // A catalog whose FirstTime is DateTime.MinValue counts as
                                        // holding no data, and time stays -1.
                                        if (offlineInstrumentInfo.FirstTime != DateTime.MinValue)
                                        {
                                            time = offlineInstrumentInfo.FirstTime.Ticks;
                                        }
                                    }

                                    // As the last source, the first instrumentHistory entry whose
                                    // InstrumentName equals the instrument's FullName supplies its
                                    // To time.
                                    if ((time == -1L) && (TradeApplication.Instance.TradeManager.DCache != null) && (TradeApplication.Instance.TradeManager.DCache.instrumentHistory != null))
                                    {
                                        for (int i = 0; i < TradeApplication.Instance.TradeManager.DCache.instrumentHistory.Count; i++)
                                        {
                                            if (TradeApplication.Instance.TradeManager.DCache.instrumentHistory[i].InstrumentName == tinfo.FullName)
                                            {
                                                time = TradeApplication.Instance.TradeManager.DCache.instrumentHistory[i].To.Ticks;
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // A failure here is logged, and the method goes on with
                                    // whatever time was set before the failure.
                                    LogException(exc);
                                }
                            }
                        }

                        if (time != -1L)
                        {
                            // The found ticks are read as a local DateTime and compared with the
                            // server time; DateTime comparison looks at the ticks only. A time
                            // that is not earlier than the server time leaves the window
                            // unchanged.
                            DateTime tfrom = new DateTime(time, DateTimeKind.Local);
                            if (ServerUtcTime > tfrom)
                            {
                                // The window keeps its width and ends at the found time. A
                                // one-hour window of 36,000,000,000 ticks becomes the hour that
                                // ends at that time.
                                long count = toTick - fromTick;
                                fromTick = tfrom.Ticks - count;
                                toTick = tfrom.Ticks;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>
        /// Builds offlinePath\instrumentName\instrumentRoute\period\subdir. The period folder is
        /// 1min, 1day or tic, and subdir is TRADES for history type 4 and QUOTES otherwise. For
        /// example, "H", "EUR,USD", "R", minute mode and type 4 give "H\EUR,USD\R\1min\TRADES". Any
        /// other period mode returns null.
        /// </summary>
        public static string BuildHistoryPath(int HistoryType, string offlinePath, string instrumentName, string instrumentRoute, HistoryPeriodMode historyPeriodMode = HistoryPeriodMode.HISTORY_PERIOD_MIN)
        {
            string dirPath = null;
            string subdir = (HistoryType == 4) ? "TRADES" : "QUOTES";
            if (historyPeriodMode == HistoryPeriodMode.HISTORY_PERIOD_MIN)
            {
                dirPath = offlinePath + @"\" + instrumentName + @"\" + instrumentRoute + @"\1min\" + subdir;
            }
            else if (historyPeriodMode == HistoryPeriodMode.HISTORY_PERIOD_DAY)
            {
                dirPath = offlinePath + @"\" + instrumentName + @"\" + instrumentRoute + @"\1day\" + subdir;
            }
            else if (historyPeriodMode == HistoryPeriodMode.HISTORY_PERIOD_TRADES)
            {
                dirPath = offlinePath + @"\" + instrumentName + @"\" + instrumentRoute + @"\tic\" + subdir;
            }

            return dirPath;
        }

        /// <summary>
        /// Formats a span according to format, and trailing spaces are trimmed from the result. The
        /// unit texts are the static fields filled by LoadTimeSpanStrings, so that method must run
        /// first for the units to appear.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan span, TimePeriodsStringFormat format = TimePeriodsStringFormat.SHORT_ALL_PERIODS)
        {
            string str = null;
            switch (format)
            {
                case TimePeriodsStringFormat.SHORT_ALL_PERIODS:
                    // Lists days, hours, minutes and seconds, leaving out each part that is zero.
                    // ConfigFolder holds the translated "h" unit and ExportFolder the "m" unit.
                    // For example, 1 day, 5 minutes and 3 seconds give 1, DaysSuffix, 5,
                    // ExportFolder, 3, SecondsSuffix. A span under one second gives an empty
                    // string.
                    str = $"{((span.Days > 0) ? $"{span.Days:0}{DaysSuffix} " : string.Empty)}{((span.Hours > 0) ? $"{span.Hours:0}{ConfigFolder} " : string.Empty)}{((span.Minutes > 0) ? $"{span.Minutes:0}{ExportFolder} " : string.Empty)}{((span.Seconds > 0) ? $"{span.Seconds:0}{SecondsSuffix}" : string.Empty)}";
                    break;

                case TimePeriodsStringFormat.VERYLONG_TWO_PERIODS:
                    // Splits the whole days into 364-day units with the TempFolder suffix, plus
                    // the remaining days with DaysSuffix, so 400 days give "1" TempFolder and "36"
                    // DaysSuffix. Both parts appear for any positive day count, even with zero
                    // units, and a span under one day gives an empty string.
                    str = $"{((span.Days > 0) ? string.Format("{0:0}{1} ", span.Days / 364, TempFolder) : string.Empty)}{((span.Days > 0) ? string.Format("{0:0}{1} ", span.Days % 364, DaysSuffix) : string.Empty)}";
                    break;

                case TimePeriodsStringFormat.LONG_TWO_PERIODS:
                    // Shows only days and hours, each left out when zero; minutes and seconds are
                    // ignored.
                    str = $"{((span.Days > 0) ? $"{span.Days:0}{DaysSuffix} " : string.Empty)}{((span.Hours > 0) ? $"{span.Hours:0}{ConfigFolder} " : string.Empty)}";
                    break;

                case TimePeriodsStringFormat.SMALL_TWO_PERIODS:
                    // Shows the hours and minutes components as two-digit hh:mm, so 2 h 5 min
                    // gives "02:05". Days are not included.
                    str = $"{string.Format("{0:00}:", span.Hours)}{string.Format("{0:00} ", span.Minutes)}";
                    break;

                case TimePeriodsStringFormat.TINY_TWO_PERIODS:
                    // Shows the minutes and seconds components as mm:ss, so 75 seconds gives
                    // "01:15".
                    str = $"{string.Format("{0:00}:", span.Minutes)}{string.Format("{0:00}", span.Seconds)}";
                    break;

                case TimePeriodsStringFormat.ONE_PERIOD:
                    // Spans up to 10 ms keep one decimal, for example "2.5 ms". Spans below 1 s
                    // show the whole milliseconds component only.
                    if (span.TotalMilliseconds <= 10.0)
                    {
                        str = $"{span.TotalMilliseconds:f1} {MillisecondsSuffix}";
                    }
                    else if (span.TotalMilliseconds < 1000.0)
                    {
                        str = $"{span.Milliseconds} {MillisecondsSuffix}";
                    }
                    else if (span.TotalSeconds < 60.0)
                    {
                        // From 1 s up to one minute, shows the seconds and milliseconds components
                        // with a literal "s", so 1.25 s gives "1 s 250" followed by
                        // MillisecondsSuffix.
                        str = $"{span.Seconds} s {span.Milliseconds} {MillisecondsSuffix}";
                    }
                    else
                    {
                        // Minutes come from TotalMinutes rounded down, so they are the whole
                        // total minutes. The seconds shown are only the seconds component.
                        str = $"{Math.Floor(span.TotalMinutes):f0} m {span.Seconds} {SecondsSuffix}";
                    }

                    break;

                case TimePeriodsStringFormat.ONE_PERIOD_SMALL_LIMITED:
                    // Uses the same parts as SHORT_ALL_PERIODS. Only when all of them are zero,
                    // which means a span under one second, does it fall through to the millisecond
                    // forms below.
                    str = $"{((span.Days > 0) ? $"{span.Days:0}{DaysSuffix} " : string.Empty)}{((span.Hours > 0) ? $"{span.Hours:0}{ConfigFolder} " : string.Empty)}{((span.Minutes > 0) ? $"{span.Minutes:0}{ExportFolder} " : string.Empty)}{((span.Seconds > 0) ? $"{span.Seconds:0}{SecondsSuffix}" : string.Empty)}";
                    if (str != "")
                    {
                        break;
                    }

                    if (span.Milliseconds > 10000)
                    {
                        str = Math.Round(span.TotalSeconds, 2) + " " + SecondsSuffix;
                        break;
                    }

                    // Spans below 0.01 ms are multiplied by 1000 and shown with the BrokerCode
                    // unit, which comes from the "mks" key. For example, 0.005 ms gives 5 followed
                    // by that unit.
                    if (span.TotalMilliseconds < 0.01)
                    {
                        str = Math.Round(span.TotalMilliseconds * 1000.0, 2) + " " + BrokerCode;
                        break;
                    }

                    // Any remaining span shows its milliseconds rounded to two places, so 250.25
                    // ms gives "250.25" followed by MillisecondsSuffix.
                    str = Math.Round(span.TotalMilliseconds, 2) + " " + MillisecondsSuffix;
                    break;
            }

            return str.TrimEnd(new char[] { ' ' });
        }

        /// <summary>
        /// Fills the static unit fields from the "timeSpanTimePeriodsString." keys: s for
        /// SecondsSuffix, ms for MillisecondsSuffix, mks for BrokerCode, m for ExportFolder, d for
        /// DaysSuffix, h for ConfigFolder and y for TempFolder. The fields keep the translations
        /// that were current when this ran.
        /// </summary>
        public static void LoadTimeSpanStrings()
        {
            SecondsSuffix = Localization2.Translate($"timeSpanTimePeriodsString.{"s"}");
            MillisecondsSuffix = Localization2.Translate($"timeSpanTimePeriodsString.{"ms"}");
            BrokerCode = Localization2.Translate($"timeSpanTimePeriodsString.{"mks"}");
            ExportFolder = Localization2.Translate($"timeSpanTimePeriodsString.{"m"}");
            DaysSuffix = Localization2.Translate($"timeSpanTimePeriodsString.{"d"}");
            ConfigFolder = Localization2.Translate($"timeSpanTimePeriodsString.{"h"}");
            TempFolder = Localization2.Translate($"timeSpanTimePeriodsString.{"y"}");
        }

        /// <summary>
        /// Prepares what the formatting helpers read (the time-span suffixes); the start calls it
        /// once the program's settings are loaded.
        /// </summary>
        public static void Initialize()
        {
            LoadTimeSpanStrings();
            PrepareCulture();
        }

        /// <summary>
        /// Takes the culture of the chosen language for the date and time formats
        /// (GetDateTimeFormat); called again whenever the language changes.
        /// </summary>
        public static void PrepareCulture()
        {
            Culture = Localization2.GetCulture();
        }

        /// <summary>
        /// Starts the quick-table worker thread only if none exists yet, so later calls do nothing.
        /// Because it is a background thread, it does not keep the process alive.
        /// </summary>
        public static void StartQuickTableProcessor()
        {
            if (QuickTableThread == null)
            {
                QuickTableThread = new Thread(new ThreadStart(Utils.ProcessQuickTableQueue));
                QuickTableThread.Name = "QuickTable Processor";
                QuickTableThread.IsBackground = true;
                QuickTableThread.Start();
            }
        }

        /// <summary>
        /// A table job (sorting, rebuilding rows) for the quick-table worker; low-priority jobs go to
        /// the slow-table worker.
        /// </summary>
        public static void QueueJob(WorkItem job) { EnqueueQuickTable(job); }
        /// <summary>
        /// RunInBackground goes to the same quick-table queue as QueueJob.
        /// </summary>
        public static void RunInBackground(WorkItem job) { EnqueueQuickTable(job); }
        public static void QueueLowPriorityJob(WorkItem job) { EnqueueSlowTable(job); }

        /// <summary>
        /// Adds the job under the queue's lock, which is the same lock the worker takes to dequeue.
        /// Any exception from Enqueue is swallowed, so the caller is never told of a failure. Jobs
        /// queued before StartQuickTableProcessor runs wait in the queue until it does.
        /// </summary>
        public static void EnqueueQuickTable(WorkItem tableProcessing)
        {
            lock (QuickTableQueue)
            {
                try
                {
                    QuickTableQueue.Enqueue(tableProcessing);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// An endless polling loop: each pass takes at most one job and then sleeps 30 ms, so the
        /// queue drains at most about 33 jobs a second.
        /// </summary>
        private static void ProcessQuickTableQueue()
        {
            while (true)
            {
                try
                {
                    WorkItem item = null;
                    // Only the dequeue happens under the lock. The callback runs outside it, so
                    // threads that enqueue are not blocked while a job runs.
                    lock (QuickTableQueue)
                    {
                        if (QuickTableQueue.Count > 0)
                        {
                            item = QuickTableQueue.Dequeue();
                        }
                    }

                    if (item != null)
                    {
                        // A null Callback is skipped, but the item is still disposed. If the
                        // callback throws, Dispose is not reached and the exception is logged
                        // below.
                        item.Callback?.Invoke(item.Parameter);
                        item.Dispose();
                    }

                    Thread.Sleep(30);
                }
                catch (Exception exc)
                {
                    // Logging instead of rethrowing keeps the loop alive, so one failing job does
                    // not stop the worker.
                    LogException(exc);
                }
            }
        }

        /// <summary>
        /// Starts the slow-table worker only if none exists yet, as a background thread at
        /// BelowNormal priority.
        /// </summary>
        public static void StartSlowTableProcessor()
        {
            if (SlowTableThread == null)
            {
                SlowTableThread = new Thread(new ThreadStart(Utils.ProcessSlowTableQueue));
                SlowTableThread.Name = "SlowTable Processor";
                SlowTableThread.IsBackground = true;
                SlowTableThread.Priority = ThreadPriority.BelowNormal;
                SlowTableThread.Start();
            }
        }

        /// <summary>
        /// Unlike EnqueueQuickTable, this does not catch exceptions, so an exception from Enqueue
        /// reaches the caller.
        /// </summary>
        public static void EnqueueSlowTable(WorkItem tableProcessing)
        {
            lock (SlowTableQueue)
            {
                SlowTableQueue.Enqueue(tableProcessing);
            }
        }

        /// <summary>
        /// Runs the same polling loop as the quick-table worker, on its own queue and lock: one job
        /// per pass, then a 30 ms sleep, with exceptions logged.
        /// </summary>
        private static void ProcessSlowTableQueue()
        {
            while (true)
            {
                try
                {
                    WorkItem item = null;
                    lock (SlowTableQueue)
                    {
                        if (SlowTableQueue.Count > 0)
                        {
                            item = SlowTableQueue.Dequeue();
                        }
                    }

                    if (item != null)
                    {
                        // After the callback runs, the item's Callback is cleared; unlike the
                        // quick worker, this one does not dispose the item.
                        item.Callback.Invoke(item.Parameter);
                        item.Callback = null;
                    }

                    Thread.Sleep(30);
                }
                catch (Exception exc)
                {
                    LogException(exc);
                }
            }
        }

        /// <summary>The symbol cell's text of an order row: the instrument's display name, empty without an instrument.</summary>
        public static string GetInstrumentText(IInstrument ins)
        {
            return ins?.DisplayName ?? string.Empty;
        }

        /// <summary>
        /// The tooltip of a row's symbol cell: the instrument's description (its long text), else its
        /// display name; empty without an instrument.
        /// </summary>
        public static string GetInstrumentToolTip(global::Trading.Orders.IInstrument ins)
        {
            if (ins == null)
                return string.Empty;
            return !string.IsNullOrEmpty(ins.Description) ? ins.Description : (ins.DisplayName ?? string.Empty);
        }

        /// <summary>
        /// Returns a fixed English type label. The CFD flag takes precedence over the instrument
        /// type, so a CFD of any type reads "CFD". Types without a case give "General", and a null
        /// instrument gives an empty string.
        /// </summary>
        public static string GetInstrumentTypeName(IInstrument ins)
        {
            if (ins == null)
            {
                return "";
            }

            if (ins.IsCfd)
            {
                return "CFD";
            }

            switch (ins.InstrType)
            {
                case InstrumentTypeEnum.FOREX:
                    return "Forex";

                case InstrumentTypeEnum.EQUITIES:
                    return "Stock";

                case InstrumentTypeEnum.FUTURES:
                    return "Futures";

                case InstrumentTypeEnum.OPTIONS:
                    return "Options";

                case InstrumentTypeEnum.FORWARD:
                    return "Forward";

                case InstrumentTypeEnum.INDICES:
                    return "Index";

                case InstrumentTypeEnum.CRYPTO_CCY:
                    return "Crypto ccy";

                case InstrumentTypeEnum.SPREADBET:
                    return "Spreadbet";

                case InstrumentTypeEnum.BOND:
                    return "Bond";

                case InstrumentTypeEnum.ETF:
                    return "ETF";

                case InstrumentTypeEnum.TBILL:
                    return "T-Bill";

                case InstrumentTypeEnum.SPOT:
                    return "Spot";

                case InstrumentTypeEnum.CORPORATE:
                    return "Corporate";
            }

            return "General";
        }

        /// <summary>
        /// Unlike GetInstrumentTypeName, a null instrument gives "General" rather than an empty
        /// string. Otherwise the type and the CFD flag are passed to the other overload.
        /// </summary>
        public static string GetInstrumentCategory(IInstrument ins)
        {
            if (ins == null)
            {
                return "General";
            }

            return GetInstrumentCategory(ins.InstrType, ins.IsCfd);
        }
    }
}
