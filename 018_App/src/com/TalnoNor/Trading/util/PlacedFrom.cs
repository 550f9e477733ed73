/*
 * Enumerates origin codes with explicit values grouped by prefix into ranges. SERVER is -1, and
 * unprefixed names mostly sit below 50. WEB_ members run from 50 to 64, with WEB_OTHER at 100.
 * MOB_ members mostly run from 70 to 90. Alert, auto-invest and web-mobile codes sit in higher
 * blocks up to CLIENT_API_WEBHOOK at 183.
 */
using System;
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum PlacedFrom
    {
        /// <summary>
        /// Every value is explicit and many numbers are skipped, such as 5, 10 and 23. The integer,
        /// not the order of declaration, fixes each member, so changing a number changes which
        /// member that integer casts to.
        /// </summary>
        SERVER = -1,
        OTHER = 0,
        TABLE_ALERT = 1,
        CUSTOM_COLUMN_BTN_SCRIPT = 2,
        SDK = 3,
        OE = 4,
        MARKETDEPTH = 6,
        MATRIX = 7,
        CHART_OE = 8,
        CHART_VISUAL = 9,
        POSITIONS_PANEL_HOT_BTN = 11,
        POSITIONS_PANEL_DB_CLICK = 12,
        ORDERS_PANEL_HOT_BTN = 13,
        ORDERS_PANEL_DB_CLICK = 14,
        OPTION_MASTER = 15,
        SAVED_ORDERS = 16,
        SCALPER = 17,
        HOT_BUTTON = 18,
        CHART_VISUAL_DB_CLICK = 19,
        TRADINGSYSTEMLIST = 20,
        MATRIX_OE = 21,
        MAM_OE = 22,
        LADDER_VIEW = 24,
        LADDER_VIEW_OE = 25,
        TRADING_IDEA_CARD = 26,
        PORTFOLIO_MANAGER = 27,
        POSITIONS_PANEL_CONTEXT_MENU = 28,
        ORDERS_PANEL_CONTEXT_MENU = 29,
        CHART_VISUAL_CONTEXT_MENU = 30,
        WEB_CHART_OE = 50,
        WEB_CHART_VISUAL = 51,
        WEB_CHART_VISUAL_DB_CLICK = 52,
        WEB_MARKETDEPTH = 53,
        WEB_OE = 54,
        WEB_OPTION_MASTER = 56,
        WEB_ORDERS_PANEL_HOT_BTN = 57,
        WEB_ORDERS_PANEL_DB_CLICK = 58,
        WEB_POSITIONS_PANEL_HOT_BTN = 59,
        WEB_POSITIONS_PANEL_DB_CLICK = 60,
        WEB_PORTFOLIO_MANAGER = 61,
        WEB_CHART_VISUAL_CONTEXT_MENU = 62,
        WEB_ORDERS_PANEL_CONTEXT_MENU = 63,
        WEB_POSITIONS_PANEL_CONTEXT_MENU = 64,
        MOB_CHART_OE = 70,
        MOB_WL_OE = 71,
        MOB_MARKETDEPTH = 72,
        MOB_ORDERS_HOT_BTN = 73,
        MOB_POSITIONS_HOT_BTN = 74,
        MOB_TAB_CHART_VISUAL_HOT_BTN = 75,
        MOB_CANCEL_ALL_ORDERS = 76,
        MOB_CLOSE_ALL_POSITIONS = 77,
        MOB_OTHER = 78,
        MOB_PORTFOLIO_MANAGER = 79,
        MOB_CHART_VISUAL_TRADING = 80,
        MOB_TRADING_IDEAS = 81,
        /// <summary>
        /// MOB_INV_ members take 82 to 90, inside the MOB_ block.
        /// </summary>
        MOB_INV_CHART_OE = 82,
        MOB_INV_WATCHLIST_OPTION_OE = 83,
        MOB_INV_ASSETS_SELL_ASSETS = 84,
        MOB_INV_POSITIONS_INCREASE = 85,
        MOB_INV_CANCEL_ORDERS = 86,
        MOB_INV_CLOSE_POSITIONS = 87,
        MOB_INV_TRADING_IDEAS = 88,
        MOB_INV_OTHER = 89,
        MOB_INV_OE = 90,
        CLOSE_ALL_ORDERS = 97,
        CLOSE_ALL_POSITIONS = 98,
        WEB_OTHER = 100,
        SERVER_OTHER = 101,
        REST = 102,
        ALERTS_DESKTOP = 105,
        ALERTS_WEB = 106,
        ALERTS_MAC = 107,
        ALERTS_ANDROID = 108,
        ALERTS_IOS = 109,
        MOB_OPTIONS_PANEL = 110,
        /// <summary>
        /// AUTO_INVEST_ members fill 122 to 128, with REST_API_AUTO_INVEST next at 129.
        /// </summary>
        AUTO_INVEST_MOB_ANDROID = 122,
        AUTO_INVEST_MOB_IOS = 123,
        AUTO_INVEST_MOB_WEB = 124,
        AUTO_INVEST_DESKTOP = 125,
        AUTO_INVEST_WEB = 126,
        AUTO_INVEST_MOB_INV_ANDROID = 127,
        AUTO_INVEST_MOB_INV_IOS = 128,
        REST_API_AUTO_INVEST = 129,
        /// <summary>
        /// WEB_MOB_ members form their own block from 151 to 161, apart from both the WEB_ and MOB_
        /// ranges.
        /// </summary>
        WEB_MOB_CHART_OE = 151,
        WEB_MOB_WL_OE = 152,
        WEB_MOB_MARKETDEPTH = 153,
        WEB_MOB_ORDERS_HOT_BTN = 154,
        WEB_MOB_POSITIONS_HOT_BTN = 155,
        WEB_MOB_CANCEL_ORDER = 156,
        WEB_MOB_CLOSE_POSITION = 157,
        WEB_MOB_OTHER = 158,
        WEB_MOB_CHART_VISUAL_TRADING = 159,
        WEB_MOB_TRADING_IDEAS = 160,
        WEB_MOB_ALERTS = 161,
        /// <summary>
        /// A cast from int accepts any value, so a number in a gap, such as 150, yields an unnamed
        /// PlacedFrom rather than an error.
        /// </summary>
        CLIENT_API_WEBHOOK = 183
    }
}
