/*
 * Static helpers and constants for reading a user's rules. CheckRule and getRuleStringValueStatic
 * look a name up in a Hashtable of rules and return null when the table is null or has no such
 * key; otherwise CheckRule returns a boxed bool and getRuleStringValueStatic returns the stored
 * value's text. IsColumnAllowed instead reads the rule set of the running application's trade
 * manager cache. It sends names with the VALUE_ prefix to a value lookup and every other name to a
 * per-user permission check. The constants are the rule names used as keys, and every lookup
 * compares their text, which for some constants differs from the identifier.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace com.TalnoNor.Trading
{
    [Serializable]
    public class RulesSet
    {
        /// <summary>
        /// Returns object rather than bool so callers get three outcomes: null when ruleSet is null
        /// or has no entry for name, otherwise true or false. Hashtable matches keys with the key's
        /// own equality, so for string keys the spelling and letter case must match exactly.
        /// </summary>
        public static object CheckRule( string name, Hashtable ruleSet )
        {
            if( ruleSet != null && ruleSet.ContainsKey( name ) )
            {
                // The stored value is turned into text first, so an int 8 and the string "8"
                // behave alike.
                string obj = ruleSet[ name ].ToString();

                // Only the texts 1, 2, 4 and 8, or true in any letter case, count as enabled; 0,
                // 3, 16, yes or an empty string all give false. For example, a stored bool true
                // becomes "True", is lowered to "true", and so the result is true.
                return obj == "2" ||
                       obj == "4" ||
                       obj == "8" ||
                       obj == "1" ||
                       obj.ToLower() == "true";
            }

            // Returning null here instead of false lets a caller tell a missing rule apart from
            // one that is present but disabled.
            return null;
        }

        /// <summary>
        /// Returns the stored value's text as object, or null under the same conditions as
        /// CheckRule. A rule stored as a bool false therefore comes back as the text False, not as
        /// a bool.
        /// </summary>
        public static object getRuleStringValueStatic( string name, Hashtable ruleSet )
        {
            if( ruleSet != null && ruleSet.ContainsKey( name ) )
            {
                return ruleSet[ name ].ToString();
            }

            return null;
        }

        /// <summary>
        /// Whether the user's rules let the account table show a column tied to the rule: a function rule
        /// (FUNCTION_...) when it is allowed for the logged-in user, a value rule (VALUE_...) when it has a
        /// value for him; without a session nothing is allowed.
        /// </summary>
        public static bool IsColumnAllowed( string ruleName )
        {
            // Every link is null-conditional, so a missing application instance, trade manager,
            // cache or rule set all end as null and the method returns false instead of throwing.
            var rules = TradeHistory.TradeApplication.Instance?.TradeManager?.DCache?.Rules;
            if( rules == null || string.IsNullOrEmpty( ruleName ) )
                return false;
            // The prefix test is case-sensitive and is the only thing that picks the path. A
            // VALUE_ rule whose GetRuleValue result is null or empty counts as not allowed, so a
            // rule that is present with an empty value behaves like an absent one.
            if( ruleName.StartsWith( "VALUE_" ) )
                return !string.IsNullOrEmpty( rules.GetRuleValue( ruleName ) );
            // Every other name goes to isAllowedForMyUser, including names such as
            // MANUAL_BACKTESTER or MAX_GTD_DURATION that start with neither FUNCTION_ nor VALUE_.
            return rules.isAllowedForMyUser( ruleName );
        }

        /// <summary>
        /// These constants are the rule names used as keys. Because they are const, their text is
        /// copied into each compiled caller, so changing one means rebuilding every assembly that
        /// uses it. The text must match the key exactly as the rules store it.
        /// </summary>
        public const string FUNCTION_INSTRUMENT_PORTFOLIO = "FUNCTION_INSTRUMENT_PORTFOLIO";
        public const string FUNCTION_ORDER_BOOK = "FUNCTION_ORDER_BOOK";

        public const string FUNCTION_RESERVER_WITHDRAWAL = "FUNCTION_RESERVER_WITHDRAWAL";
        public const string FUNCTION_TRANSFER = "FUNCTION_TRANSFER";
        public const string FUNCTION_PART_IN_TRANSFER = "FUNCTION_PART_IN_TRANSFER";

        public const string FUNCTION_HISTORY_DATA_MANAGER = "FUNCTION_HISTORY_DATA_MANAGER";

        public const string FUNCTION_LEVEL2 = "FUNCTION_LEVEL2";
        public const string FUNCTION_SCALPER = "FUNCTION_SCALPER";

        /// <summary>
        /// Both of these identifiers differ from their text, which is FUNCTION_ACC_PERF and
        /// FUNCTION_CURRENCY_EXCHANGE, and every lookup uses the text.
        /// </summary>
        public const string FUNCTION_ACCOUNTPERFOMANCE = "FUNCTION_ACC_PERF";
        public const string FUNCTION_OE2014 = "FUNCTION_CURRENCY_EXCHANGE";

        public const string FUNCTION_CHART = "FUNCTION_CHART";
        public const string FUNCTION_NEWS = "FUNCTION_NEWS";

        public const string FUNCTION_SHOW_ORDERS = "FUNCTION_SHOW_ORDERS";
        public const string FUNCTION_SHOW_POSITIONS = "FUNCTION_SHOW_POSITIONS";
        public const string FUNCTION_ACCOUNTS = "FUNCTION_ACCOUNTS";

        public const string FUNCTION_WATCHLIST = "FUNCTION_WATCHLIST";
        public const string FUNCTION_FXBOARD = "FUNCTION_FXBOARD";

        public const string FUNCTION_LEVEL3 = "FUNCTION_LEVEL3";
        public const string FUNCTION_MATRIX = "FUNCTION_MATRIX";
        public const string FUNCTION_EVENT_LOG = "FUNCTION_EVENT_LOG";
        public const string FUNCTION_POSITION_BALANCE = "FUNCTION_POSITION_BALANCE";

        public const string FUNCTION_CUR_EXP = "FUNCTION_CUR_EXP";
        public const string FUNCTION_BUILDER = "FUNCTION_BUILDER";

        public const string FUNCTION_BASKET = "FUNCTION_BASKET";

        public const string FUNCTION_SCRIPT_BUILDER = "FUNCTION_SCRIPT_BUILDER";

        public const string FUNCTION_SYMBOL_INFO = "FUNCTION_SYMBOL_INFO";

        public const string FUNCTION_ECONOMIC_CALENDAR = "FUNCTION_ECONOMIC_CALENDAR";

        public const string FUNCTION_GRID = "FUNCTION_GRID";

        public const string FUNCTION_OPTION_TRADER = "FUNCTION_OPTION_TRADER";

        public const string FUNCTION_MARGIN_INFO = "FUNCTION_MARGIN_INFO";

        public const string FUNCTION_CHART_CLUSTER = "FUNCTION_CHART_CLUSTER";
        public const string FUNCTION_CHART_MARKET_PROFILE = "FUNCTION_CHART_MARKET_PROFILE";
        public const string FUNCTION_CHART_PRICE_STATISTIC = "FUNCTION_CHART_PRICE_STATISTIC";
        public const string FUNCTION_CHART_VOLUME_PROFILE = "FUNCTION_CHART_VOLUME_PROFILE";
        public const string FUNCTION_CHART_BAR_STATISTIC = "FUNCTION_CHART_BAR_STATISTIC";
        public const string FUNCTION_CHART_VOLUME_BARS = "FUNCTION_CHART_VOLUME_BARS";
        public const string FUNCTION_CHART_TIME_AND_SALES = "FUNCTION_CHART_TIME_AND_SALES";
        public const string FUNCTION_CHART_BAR_PATTERN = "FUNCTION_CHART_BAR_PATTERN";
        public const string FUNCTION_CHART_SEASONALITY = "FUNCTION_CHART_SEASONALITY";

        public const string FUNCTION_SHOW_VISIBLE_FUNDS = "FUNCTION_SHOW_VISIBLE_FUNDS";

        public const string FUNCTION_ASSETS = "FUNCTION_ASSETS";

        public const string FUNCTION_EXT_RISK = "FUNCTION_EXT_RISK";
        public const string FUNCTION_CHART_VWAP = "FUNCTION_CHART_VWAP";
        public const string FUNCTION_CHART_VOLUME_DOTS = "FUNCTION_CHART_VOLUME_DOTS";
        public const string FUNCTION_MARKET_SIGNALS = "FUNCTION_MARKET_SIGNALS";
        public const string FUNCTION_TRADING_IDEAS_ANALYST = "FUNCTION_TRADING_IDEAS_ANALYST";
        public const string FUNCTION_AGGRESSOR_BALANCE = "FUNCTION_AGGRESSOR_BALANCE";
        public const string FUNCTION_SUPER_DOM = "FUNCTION_SUPER_DOM";

        /// <summary>
        /// The text lacks the FUNCTION_ prefix that the identifier has. IsColumnAllowed still
        /// treats it as a permission rule, because it tests only for VALUE_.
        /// </summary>
        public const string FUNCTION_MANUAL_BACKTESTER = "MANUAL_BACKTESTER";

        public const string FUNCTION_OMNIBUS_ACCOUNT_MANAGEMENT = "FUNCTION_OMNIBUS_ACCOUNT_MANAGEMENT";

        public const string FUNCTION_TRADING_CENTRAL = "FUNCTION_TRADING_CENTRAL";

        public const string FUNCTION_PORTFOLIO_MANAGEMENT_ADMIN = "FUNCTION_PORTFOLIO_MANAGEMENT_ADMIN";

        public const string FUNCTION_PORTFOLIO_MANAGER = "FUNCTION_PORTFOLIO_MANAGER";

        public const string FUNCTION_PORTFOLIO_MANAGEMENT = "FUNCTION_PORTFOLIO_MANAGEMENT";

        public const string FUNCTION_ALERTS = "FUNCTION_ALERTS";

        public const string FUNCTION_ALERTS_EMAIL = "FUNCTION_ALERTS_EMAIL";

        public const string FUNCTION_ALERTS_PUSH = "FUNCTION_ALERTS_PUSH";

        public const string FUNCTION_ALERTS_PLACE_ORDER = "FUNCTION_ALERTS_PLACE_ORDER";

        public const string FUNCTION_CONSENSUS_ALGORITHM = "FUNCTION_CONSENSUS_ALGORITHM";

        public const string FUNCTION_HIGH_LOW_ALGORITHM = "FUNCTION_HIGH_LOW_ALGORITHM";

        public const string FUNCTION_GAINERS_LOSERS_ALGORITHM = "FUNCTION_GAINERS_LOSERS_ALGORITHM";

        public const string FUNCTION_HEATMAP = "FUNCTION_HEATMAP";

        public const string FUNCTION_IPO = "FUNCTION_IPO";

        public const string FUNCTION_DIVIDENDS = "FUNCTION_DIVIDENDS";

        public const string FUNCTION_RISK_CALCULATOR = "FUNCTION_RISK_CALCULATOR";

        public const string FUNCTION_NOTIFICATIONS = "FUNCTION_NOTIFICATIONS";

        /// <summary>
        /// Every name in this group and in the ROWS group below starts with VALUE_. IsColumnAllowed
        /// therefore allows each one only when the rule has a non-empty value, not through the
        /// per-user check.
        /// </summary>
        public const string VALUE_THROTLING_PANEL_LIMIT_WATCHLIST_COUNT = "VALUE_THROTLING_PANEL_LIMIT_WATCHLIST_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_SAVEDORDERS_COUNT = "VALUE_THROTLING_PANEL_LIMIT_SAVEDORDERS_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_PORTFOLIO_COUNT = "VALUE_THROTLING_PANEL_LIMIT_PORTFOLIO_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_CHART_COUNT = "VALUE_THROTLING_PANEL_LIMIT_CHART_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_FXCELL_COUNT = "VALUE_THROTLING_PANEL_LIMIT_FXCELL_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_MARKETDEPTH_COUNT = "VALUE_THROTLING_PANEL_LIMIT_MARKETDEPTH_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_MATRIX_COUNT = "VALUE_THROTLING_PANEL_LIMIT_MATRIX_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_SUPER_DOM = "VALUE_THROTLING_PANEL_LIMIT_SUPER_DOM";
        public const string VALUE_THROTLING_PANEL_LIMIT_SCALPER_COUNT = "VALUE_THROTLING_PANEL_LIMIT_SCALPER_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_TIMEANDSALES_COUNT = "VALUE_THROTLING_PANEL_LIMIT_TIMEANDSALES_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_OPTIONMASTER_COUNT = "VALUE_THROTLING_PANEL_LIMIT_OPTIONMASTER_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_GRID_COUNT = "VALUE_THROTLING_PANEL_LIMIT_GRID_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_TRADINGSYSTEMLIST_COUNT = "VALUE_THROTLING_PANEL_LIMIT_TRADINGSYSTEMLIST_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_AGGRESSOR_BALANCE_COUNT = "VALUE_THROTLING_PANEL_LIMIT_AGGRESSOR_BALANCE_COUNT";
        public const string VALUE_THROTLING_PANEL_LIMIT_ACCOUNT_PERFORMANCE_COUNT = "VALUE_THROTLING_PANEL_LIMIT_ACCOUNT_PERFORMANCE_COUNT";

        public const string VALUE_THROTLING_PANEL_LIMIT_WATCHLIST_ROWS = "VALUE_THROTLING_PANEL_LIMIT_WATCHLIST_ROWS";
        public const string VALUE_THROTLING_PANEL_LIMIT_SAVEDORDERS_ROWS = "VALUE_THROTLING_PANEL_LIMIT_SAVEDORDERS_ROWS";
        public const string VALUE_THROTLING_PANEL_LIMIT_PORTFOLIO_ROWS = "VALUE_THROTLING_PANEL_LIMIT_PORTFOLIO_ROWS";

        /// <summary>
        /// This text starts with neither FUNCTION_ nor VALUE_, so IsColumnAllowed handles it as a
        /// permission rule.
        /// </summary>
        public const string HASH_FUNCTION = "HASH_FUNCTION";

        public const string FUNCTION_USERSADMIN = "FUNCTION_USERSADMIN";

        public const string FUNCTION_POSITIONSADMIN = "FUNCTION_POSITIONSADMIN";

        public const string FUNCTION_LOCKED_BY_BROKER = "FUNCTION_LOCKED_BY_BROKER";

        public const string FUNCTION_ROUTESADMIN = "FUNCTION_ROUTESADMIN";

        public const string FUNCTION_FUNDING = "FUNCTION_FUNDING";
        public const string FUNCTION_PHONEDEALER = "FUNCTION_PHONEDEALER";

        public const string FUNCTION_MASTER = "FUNCTION_MASTER";
        public const string FUNCTION_SLAVE = "FUNCTION_SLAVE";

        public const string FUNCTION_CLOSE_POSITIONS_DISABLE = "FUNCTION_CLOSE_POSITIONS_DISABLE";

        public const string SELF_TRADING = "SELF_TRADING";

        public const string FUNCTION_REPORT = "FUNCTION_REPORT";
        public const string FUNCTION_REPORTADMIN = "FUNCTION_REPORTADMIN";

        public const string FUNCTION_MULTI_CONNECTION = "FUNCTION_MULTI_CONNECTION";

        public const string FUNCTION_NEWS_SEARCH = "FUNCTION_NEWS_SEARCH";
        public const string TERMINAL_WEB = "TERMINAL_WEB";
        public const string TERMINAL_HTML = "TERMINAL_HTML";

        public const string FUNCTION_TRADING = "FUNCTION_TRADING";

        public const string FUNCTION_PARTIAL_CLOSE = "FUNCTION_PARTIAL_CLOSE";
        public const string FUNCTION_MUTUAL_CLOSE = "FUNCTION_MUTUAL_CLOSE";

        public const string FUNCTION_SLTP = "FUNCTION_SLTP";

        public const string FUNCTION_TRAILING_STOP = "FUNCTION_TRAILING_STOP";

        public const string FUNCTION_BINDEDORDERS = "FUNCTION_BINDEDORDERS";

        public const string FUNCTION_TRADES = "FUNCTION_TRADES";

        /// <summary>
        /// The helpers here test only for the VALUE_ prefix, so ALLOW_ names, here and below, take
        /// the same permission path as FUNCTION_ names.
        /// </summary>
        public const string ALLOW_CHANGE_PASSWORD = "ALLOW_CHANGE_PASSWORD";
        public const string FUNCTION_MODIFY_ORDERTYPE = "FUNCTION_MODIFY_ORDERTYPE";
        public const string FUNCTION_MODIFY_AMOUNT = "FUNCTION_MODIFY_AMOUNT";
        public const string FUNCTION_MODIFY_PRICE = "FUNCTION_MODIFY_PRICE";
        public const string FUNCTION_MODIFY_TIF = "FUNCTION_MODIFY_TIF";

        /// <summary>
        /// Both texts drop the FUNCTION_ prefix: they are VISIBILITY_INSTRUMENT_TYPE and
        /// VISIBILITY_ROUTE.
        /// </summary>
        public const string FUNCTION_VISIBILITY_INSTRUMENT_TYPE = "VISIBILITY_INSTRUMENT_TYPE";

        public const string FUNCTION_VISIBILITY_ROUTE = "VISIBILITY_ROUTE";

        public const string FUNCTION_MAM = "FUNCTION_MAM";

        public const string FUNCTION_DO_NOT_MARGIN = "FUNCTION_DO_NOT_MARGIN";

        public const string FUNCTION_BASE_CURRENCY = "FUNCTION_BASE_CURRENCY";

        public const string ALLOW_USE_CERT = "ALLOW_USE_CERT";

        public const string ALLOW_CORRECT_SL_TRAILING_STOP = "ALLOW_CORRECT_SL_TRAILING_STOP";

        public const string FUNCTION_USE_ONE_ROUTE = "FUNCTION_USE_ONE_ROUTE";
        public const string FUNCTION_ADVANCED_OCO_MODE = "FUNCTION_ADVANCED_OCO_MODE";

        public const string FUNCTION_FIFO_POSITIONS = "FUNCTION_FIFO_POSITIONS";

        public const string FUNCTION_TRAILING_SLTP_INOFFSET = "FUNCTION_TRAILING_SLTP_INOFFSET";

        /// <summary>
        /// MAX_PRECISION_ON_SERVER, AVAILABLE_TRADE_HISTORY_PERIODS, MAX_GTD_DURATION and
        /// DOUBLE_FORMAT lack the VALUE_ prefix. CheckRule would apply its flag test to them and
        /// IsColumnAllowed its permission check, while getRuleStringValueStatic returns their
        /// stored text unchanged.
        /// </summary>
        public const string MAX_PRECISION_ON_SERVER = "MAX_PRECISION_ON_SERVER";

        public const string AVAILABLE_TRADE_HISTORY_PERIODS = "AVAILABLE_TRADE_HISTORY_PERIODS";

        /// <summary>
        /// The text is SET_SLTP_IN_OFFSET, without the FUNCTION_ prefix of the identifier.
        /// </summary>
        public const string FUNCTION_SET_SLTP_IN_OFFSET = "SET_SLTP_IN_OFFSET";

        public const string FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER = "FUNCTION_DONT_USE_ROUTE_SETTING_FOR_CLOSE_TS_ORDER";

        public const string MAX_GTD_DURATION = "MAX_GTD_DURATION";

        public const string FUNCTION_UPDATE_TRAILING_STOP_ON_NEWQUOTE = "FUNCTION_UPDATE_TRAILING_STOP_ON_NEWQUOTE";

        public const string FUNCTION_HIDE_TRADING_BUTTONS_IN_MDTOP = "FUNCTION_HIDE_TRADING_BUTTONS_IN_MDTOP";

        public const string FUNCTION_INSTRUMENT_LOOKUP_INSTRUMENT_TYPE_SEARCH_MODE = "FUNCTION_INSTRUMENT_LOOKUP_INSTRUMENT_TYPE_SEARCH_MODE";
        public const string FUNCTION_INSTRUMENT_LOOKUP_EXCHANGE_SEARCH_MODE = "FUNCTION_INSTRUMENT_LOOKUP_EXCHANGE_SEARCH_MODE";
        public const string FUNCTION_NEED_COPY_LEVEL2ITEMS_IN_SCALPER = "FUNCTION_NEED_COPY_LEVEL2ITEMS_IN_SCALPER";
        public const string FUNCTION_DISABLE_BINDORDER_MODIFY = "FUNCTION_DISABLE_BINDORDER_MODIFY";
        public const string FUNCTION_NON_FIXED_LIST = "FUNCTION_NON_FIXED_LIST";
        public const string FUNCTION_IGNORE_TRADE_SESSION_TIME = "FUNCTION_IGNORE_TRADE_SESSION_TIME";
        public const string FUNCTION_DISABLE_STATIC_MD_CONTROLS = "FUNCTION_DISABLE_STATIC_MD_CONTROLS";
        public const string FUNCTION_DISABLE_SL_TP_FOR_POSITION = "FUNCTION_DISABLE_SL_TP_FOR_POSITION";
        public const string FUNCTION_PL_IN_QUOTE_CURRENCY = "FUNCTION_PL_IN_QUOTE_CURRENCY";
        public const string FUNCTION_DEFAULT_LOOKUP_DELAY_MS = "FUNCTION_DEFAULT_LOOKUP_DELAY_MS";
        public const string FUNCTION_SHOW_TIME_FOR_GTD = "FUNCTION_SHOW_TIME_FOR_GTD";
        public const string FUNCTION_DIRECT_OPTIONS_SELECTING = "FUNCTION_DIRECT_OPTIONS_SELECTING";
        public const string FUNCTION_DISABLE_ORDER_TYPE_MODIFY_TEST_ON_PAPER = "FUNCTION_DISABLE_ORDER_TYPE_MODIFY_TEST_ON_PAPER";
        public const string FUNCTION_LIMIT_OPTIONS_SERIES = "FUNCTION_LIMIT_OPTIONS_SERIES";
        public const string FUNCTION_OPTIONS_SUBSCRIBING_DELAY = "FUNCTION_OPTIONS_SUBSCRIBING_DELAY";
        public const string ALLOW_PLUGINS = "ALLOW_PLUGINS";
        public const string FUNCTION_OPTIONS_GET_UNDERLIER_MODE = "FUNCTION_OPTIONS_GET_UNDERLIER_MODE";
        public const string FUNCTION_ALWAYS_ALLOW_EXTENDED_SESSIONS = "FUNCTION_ALWAYS_ALLOW_EXTENDED_SESSIONS";
        public const string FUNCTION_SL_TP_IS_ORDER_PARAM = "FUNCTION_SL_TP_IS_ORDER_PARAM";
        public const string FUNCTION_FORCE_SLTP_MODE = "FUNCTION_FORCE_SLTP_MODE";
        public const string FUNCTION_USE_SETTLEMENT_PRICE_INSTEAD_CLOSE = "FUNCTION_USE_SETTLEMENT_PRICE_INSTEAD_CLOSE";
        public const string FUNCTION_ALLOW_UPDATE_LEVEL2_EACH_TIME = "FUNCTION_ALLOW_UPDATE_LEVEL2_EACH_TIME";
        public const string FUNCTION_USE_INSTRUMENT_DELAY = "FUNCTION_USE_INSTRUMENT_DELAY";
        /// <summary>
        /// The text drops the FUNCTION_ prefix and reads ALLOW_ALGO_ORDERS_WITH_CONFIRM.
        /// </summary>
        public const string FUNCTION_ALLOW_ALGO_ORDERS_WITH_CONFIRM = "ALLOW_ALGO_ORDERS_WITH_CONFIRM";
        public const string FUNCTION_ALLOW_ALL_PERIODS = "FUNCTION_ALLOW_ALL_PERIODS";
        public const string FUNCTION_ALLOW_PARTIAL_LOADING_STRIKES_PRICES = "FUNCTION_ALLOW_PARTIAL_LOADING_STRIKES_PRICES";
        public const string FUNCTION_ALLOW_RENCO_NON_TICK_HISTORY = "FUNCTION_ALLOW_RENCO_NON_TICK_HISTORY";
        /// <summary>
        /// This text uses a hyphen, USE_ONE-TIME_PASSWORD, where the identifier has an underscore,
        /// and this name and the next both lack the FUNCTION_ prefix. Because keys must match
        /// exactly, the hyphen has to stay.
        /// </summary>
        public const string FUNCTION_USE_ONE_TIME_PASSWORD = "USE_ONE-TIME_PASSWORD";
        public const string FUNCTION_TRADING_UNLOCK_RESPONSE = "TRADING_UNLOCK_RESPONSE";
        public const string FUNCTION_MODIFY_ORDER_FORBIDDEN = "FUNCTION_MODIFY_ORDER_FORBIDDEN";

        public const string FUNCTION_LOAD_INSTRUMENT_CONTRACTS_FROM_SERVER = "FUNCTION_LOAD_INSTRUMENT_CONTRACTS_FROM_SERVER";

        public const string DOUBLE_FORMAT = "DOUBLE_FORMAT";
        /// <summary>
        /// The value continues on the next line but is one ordinary string literal.
        /// </summary>
        public const string FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY =
		    "FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY";

        /// <summary>
        /// VALUE_DAILY_PROFIT_TARGET, VALUE_INSTRUMENT_TYPE_LIMIT, VALUE_POWER_OF_ATTORNEY and
        /// VALUE_ON_BEHALF_OF_USERS take the value path in IsColumnAllowed.
        /// FUNCTION_POWER_OF_ATTORNEY beside them takes the permission path, so the two
        /// power-of-attorney names are checked in different ways.
        /// </summary>
        public const string VALUE_DAILY_PROFIT_TARGET = "VALUE_DAILY_PROFIT_TARGET";
        public const string VALUE_INSTRUMENT_TYPE_LIMIT = "VALUE_INSTRUMENT_TYPE_LIMIT";
        public const string VALUE_POWER_OF_ATTORNEY = "VALUE_POWER_OF_ATTORNEY";
        public const string FUNCTION_POWER_OF_ATTORNEY = "FUNCTION_POWER_OF_ATTORNEY";
        public const string FUNCTION_DEALER_ADMIN = "FUNCTION_DEALER_ADMIN";
        public const string VALUE_ON_BEHALF_OF_USERS = "VALUE_ON_BEHALF_OF_USERS";
        public const string FUNCTION_AUTOMATIC_TICK_DATA_LOADING = "FUNCTION_AUTOMATIC_TICK_DATA_LOADING";
        public const string FUNCTION_TRADING_OUT_OF_SESSION = "FUNCTION_TRADING_OUT_OF_SESSION";
        public const string FUNCTION_CHART_ORDER_FLOW_SURFACE = "FUNCTION_CHART_ORDER_FLOW_SURFACE";
        public const string FUNCTION_CAN_TRADE_FOR = "FUNCTION_CAN_TRADE_FOR";
        public const string FUNCTION_POSITION_SIZING = "FUNCTION_POSITION_SIZING";
        /// <summary>
        /// This name has no VALUE_ prefix, so IsColumnAllowed runs the permission check on it
        /// rather than testing whether it has a value.
        /// </summary>
        public const string AVAILABLE_NUMBER_OF_SNAPSHOT_REQUESTS = "AVAILABLE_NUMBER_OF_SNAPSHOT_REQUESTS";

        public const string FUNCTION_PRODUCTS = "FUNCTION_PRODUCTS";

        /// <summary>
        /// This name and VALUE_RISK_ID take the value path in IsColumnAllowed;
        /// FUNCTION_TRAILING_STOP_BY_PRICE between them takes the permission path.
        /// </summary>
        public const string VALUE_MARKET_DATA_SUBSCRIBER_STATUS = "VALUE_MARKET_DATA_SUBSCRIBER_STATUS";

        public const string VALUE_RISK_ID = "VALUE_RISK_ID";
        public const string FUNCTION_TRAILING_STOP_BY_PRICE = "FUNCTION_TRAILING_STOP_BY_PRICE";

        public const string FUNCTION_TRADING_MODE_MODIFICATION = "FUNCTION_TRADING_MODE_MODIFICATION";

        /// <summary>
        /// BRANDING_VISIBLE_INSTRUMENT_LOGO, VALIDATE_MAX_LOT_CLOSE_ORDER and PROTECTIVE_ORDERS
        /// start with neither prefix, so IsColumnAllowed sends them to the per-user permission
        /// check like every FUNCTION_ name.
        /// </summary>
        public const string BRANDING_VISIBLE_INSTRUMENT_LOGO = "BRANDING_VISIBLE_INSTRUMENT_LOGO";

        public const string VALIDATE_MAX_LOT_CLOSE_ORDER = "VALIDATE_MAX_LOT_CLOSE_ORDER";

        public const string PROTECTIVE_ORDERS = "PROTECTIVE_ORDERS";
        public const string FUNCTION_USER_ALLOW_CUSTOM_SLTP_TRIGGER_PRICE = "FUNCTION_USER_ALLOW_CUSTOM_SLTP_TRIGGER_PRICE";
    }
}
