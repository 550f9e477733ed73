using com.TalnoNor.Trading.utils;
using System.Reflection;

namespace LorbeVik.Cache.Instruments
{
    /// <summary>
    /// An unassigned field of this type holds 0, which is GENERAL, not UNKNOWN.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum InstrumentTypeEnum
    {
        INS_HISTORY = -99,
        // The symbol lookup's own entries, never sent to the server: the "all types" key of the type
        // filter and counts (Null), and the type of the lookup's "All" entry of non-fixed instruments.
        Null = -2,
        NON_FIXED = -3,
        // The lookup's group of instruments flagged CFD (IsCfd; the server's CFD types arrive as their base
        // type plus the flag), and the bundle kind its type filter sends with it: local keys, never stored.
        CFD = -4,
        Bundle = -5,
        // The instrument-type carousel's groups with no kind of their own here (metals, energy, combinations of
        // instruments): local keys like the ones above, never sent or stored.
        Metal = -6,
        Energy = -7,
        Combination = -8,
        // The order entry's event contracts: no kind of their own here, a local key like the ones above.
        EVENT = -9,
        // The order book's commodity futures (they show no time in force): no kind of their own here, a local key.
        COMMODITY_FUTURES = -10,
        // The basket's futures on bills (shown with the futures' expiry): a local key like the ones above.
        FUTURE_BILL = -11,
        // The instrument panels' and lookups' other kinds (unknown, other, the virtual equity / CFD / index-future
        // kinds, ETF kinds, index currencies, warrants, FX or deposit, single-stock future boxes, hardware):
        // no instrument type code of this server for them, local keys like the ones above.
        UNKNOWN_TYPE = -12,
        Other = -13,
        VT_Equity = -14,
        VT_EquityCFD = -15,
        VT_FuturesCFD = -16,
        VT_CommodityCFD = -17,
        VT_IndexFuture = -18,
        EtfPic = -19,
        FundsETF = -20,
        IndexCurrency = -21,
        Warrant = -22,
        FXorDEPO = -23,
        SingleStockFutureBox = -24,
        HARDWARE = -25,
        // The order table's warrants (= Warrant) and the watchlist's tradable-instrument descriptions: a local key.
        WARRANT = Warrant,
        TRADABLEINSTRUMENT = -26,
        // The modify panel's deals: a local key.
        DEAL = -27,
        // The time-frame editor's market lists (an instrument standing for a list of instruments: only the kinds valid for
        // many instruments are offered): a local key.
        MARKET_LIST = -28,
        UNKNOWN = -1,
        GENERAL = 0,
        FOREX = 1,
        EQUITIES = 2,
        FUTURES = 3,
        OPTIONS = 4,
        CFD_INDEX = 5,
        FORWARD = 6,
        CFD_FUTURES = 7,
        INDICES = 8,
        PORTFOLIO = 9,
        CRYPTO_CCY = 10,
        SPREADBET = 11,
        BOND = 12,
        ETF = 13,
        TBILL = 14,
        SPOT = 15,
        CORPORATE = 16,
        FIXED_INCOME = 17,
        FUND = 18,
        // The carousel's, the symbol lookup's and the chart's names of the forex and spread-bet kinds.
        Currency = FOREX,
        Spread = SPREADBET,
    }
}
