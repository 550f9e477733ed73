using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
    /// <summary>
    /// The names the order entries, tables and panels call the quantity rules by. Quantities here
    /// are in lots, as in the rules above.
    /// </summary>
    public static partial class LotLimits
    {





        /// <summary>The position strip's quantity text: the given text for an unset (NaN) quantity, else FormatVolume.</summary>
        public static string manipulateQty(Trading.Orders.IInstrument instr, double qty, bool showLots, string unsetText) { return double.IsNaN(qty) ? unsetText : FormatVolume(instr, qty, showLots); }



        /// <summary>
        /// The order type takes a quantity given as a cash amount, and so may be sent with an on-the-fly
        /// currency exchange: the plain market and limit orders (10031, 10030).
        /// </summary>
        public static bool SupportsCash(int orderTypeId) { return orderTypeId == 10031 || orderTypeId == 10030; }

        /// <summary>The instrument's quantity format: "N" with its amount decimals (the culture writes the separators).</summary>
        public static string GetNumberFormat(Trading.Orders.IInstrument instrument, double value, bool showLots, System.Globalization.CultureInfo culture) { return "N" + GetRoundedLotAmount(instrument, showLots, ProductType.General); }

        /// <summary>A quantity as the balance table writes it: FormatVolume in lots or in units as the session shows quantities (the table's quantities are in that unit); the pending flag and the precision key change nothing here.</summary>
        public static string GetQuantityText(Trading.Orders.IInstrument instrument, double quantity, bool pending, string precisionKey) { return FormatVolume(instrument, quantity, global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots); }

        /// <summary>The per-symbol position limit of the account's plan (int.MaxValue: none, as the details panel reads it).</summary>
        public static int GetMaxPositionQty(Trading.Orders.IInstrument instrument, Account account, ProductType productType) { return RiskPlan.GetMaxPositionQtyPerSymbol(account, instrument, productType) ?? int.MaxValue; }

        /// <summary>The account's margin available for new trades (its MarginAvailable; NaN without an account).</summary>
        public static double GetAvailableMargin(Trading.Orders.IInstrument instrument, Account account, ProductType productType) { return account?.MarginAvailable ?? double.NaN; }

        /// <summary>The quantity multiplier of the instrument's product: 1 (no product multiplies quantities here).</summary>
        public static int GetProductMultiplier(Trading.Orders.IInstrument instrument) { return 1; }
    }
}
