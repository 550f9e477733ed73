using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
    /// <summary>
    /// The names the order entries, tables and panels call the quantity rules by. Quantities here
    /// are in lots, as in the rules above.
    /// </summary>
    public static partial class LotLimits
    {
        /// <summary>The smallest order in lots (= GetMinOrderLots).</summary>
        public static double GetMinLot(GAIB symbol, Account account, ProductType productType) { return GetMinOrderLots(symbol, account, productType); }
        public static double GetMinAmount(GAIB symbol, Account account, ProductType productType) { return GetMinOrderLots(symbol, account, productType); }
        public static double GetLotMin(GAIB symbol, Account account, ProductType productType) { return GetMinOrderLots(symbol, account, productType); }
        public static double GetMinQuantity(GAIB symbol, Account account, ProductType productType) { return GetMinOrderLots(symbol, account, productType); }
        public static double GetMinimalQuantity(GAIB symbol, Account account, ProductType productType) { return GetMinOrderLots(symbol, account, productType); }

        /// <summary>The largest order in lots (= GetMaxOrderLots; int.MaxValue when nothing caps it).</summary>
        public static double GetMaxLot(GAIB symbol, Account account, ProductType productType) { return GetMaxOrderLots(symbol, account, productType); }
        public static double GetMaxAmount(GAIB symbol, Account account, ProductType productType) { return GetMaxOrderLots(symbol, account, productType); }
        public static double GetLotMax(GAIB symbol, Account account, ProductType productType) { return GetMaxOrderLots(symbol, account, productType); }
        public static double GetMaxOrderQty(GAIB symbol, Account account, ProductType productType) { return GetMaxOrderLots(symbol, account, productType); }

        /// <summary>The decimals a quantity is shown with (= GetRoundedLotAmount).</summary>
        public static int GetQuantityDigits(GAIB ins, bool showLots, ProductType productType, Account account) { return GetRoundedLotAmount(ins, showLots, productType, account); }
        public static int GetQuantityDecimals(GAIB ins, bool showLots, ProductType productType, Account account) { return GetRoundedLotAmount(ins, showLots, productType, account); }
        public static int GetQuantityPrecision(GAIB ins, bool showLots, ProductType productType, Account account) { return GetRoundedLotAmount(ins, showLots, productType, account); }

        /// <summary>The lot step (= GetLotStepDouble / GetLotStep).</summary>
        public static double GetQuantityStep(GAIB ins, ProductType productType, Account account) { return GetLotStepDouble(ins, productType, account); }
        public static decimal GetQuantityStep(Account account, GAIB instrument, ProductType productType) { return GetLotStep(account, instrument, productType); }
        public static decimal GetQuantityIncrement(Account account, GAIB instrument, ProductType productType) { return GetLotStep(account, instrument, productType); }

        /// <summary>A quantity as shown (= FormatVolume).</summary>
        public static string FormatQuantity(GAIB instr, double volume, bool showLots, ProductType productType) { return FormatVolume(instr, volume, showLots, productType); }
        public static string FormatAmount(GAIB instr, double volume, bool showLots, ProductType productType) { return FormatVolume(instr, volume, showLots, productType); }

        /// <summary>
        /// The large step of a quantity box (its page step). No larger step is kept apart from the lot step, so it
        /// is the lot step (GetLotStep: the account's risk plan, else the instrument's).
        /// </summary>
        public static decimal GetLargeQuantityStep(GAIB instr, ProductType productType, Account account) { return GetLotStep(account, instr, productType); }

        /// <summary>The position strip's quantity text: the given text for an unset (NaN) quantity, else FormatVolume.</summary>
        public static string manipulateQty(GAIB instr, double qty, bool showLots, string unsetText) { return double.IsNaN(qty) ? unsetText : FormatVolume(instr, qty, showLots); }
        public static string __ne993a624a5a629bd167f922b(GAIB instr, double volume, bool showLots, ProductType productType) { return FormatVolume(instr, volume, showLots, productType); }

        /// <summary>The step check of a quantity or cash amount (= ValidateQuantity) and its message for quantities.</summary>
        public static string CheckQuantityStep(decimal minChange, double quantity, bool isQtyInCash) { return ValidateQuantity(minChange, quantity, isQtyInCash); }
        public static string GetQuantityStepErrorText() { return WrongAmountMultiplicity; }
    }
}
