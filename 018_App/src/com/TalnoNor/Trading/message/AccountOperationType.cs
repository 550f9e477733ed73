/*
 * Declares the account operation kinds with explicit values, each tagged with a
 * LocalizedDescription key that matches the member name. The values are not contiguous: 0, 11, 20,
 * 35 to 39, 49 to 87, 89 and 99 have no member, so casting an int in one of those gaps gives an
 * unnamed value that ToString prints as a number.
 */
using Charting;
using System.Reflection;

namespace com.TalnoNor.Trading.message
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AccountOperationType
    {
        /// <summary>
        /// Trading starts at 1, so default(AccountOperationType) is an unnamed 0, not Trading.
        /// </summary>
        [LocalizedDescription("Trading")]
        Trading = 1,
        [LocalizedDescription("Deposit")]
        Deposit = 2,
        [LocalizedDescription("Withdraw")]
        Withdraw = 3,
        [LocalizedDescription("Brokerage")]
        Brokerage = 4,
        /// <summary>
        /// swap, interest, dividends, addliquidityrebate, removeliquidityrebate and withdrawalfee
        /// are lower-case, and the key string beside each is spelled the same way; the key is a
        /// separate literal, so renaming a member leaves its key unchanged.
        /// </summary>
        [LocalizedDescription("swap")]
        swap = 5,
        [LocalizedDescription("MinFeeAdjEquity")]
        MinFeeAdjEquity = 6,
        [LocalizedDescription("Blocking")]
        Blocking = 7,
        [LocalizedDescription("Unblocking")]
        Unblocking = 8,
        [LocalizedDescription("ManufacturedDividends")]
        ManufacturedDividends = 9,
        [LocalizedDescription("interest")]
        interest = 10,
        /// <summary>
        /// Adjustment is 12 because 11 is skipped.
        /// </summary>
        [LocalizedDescription("Adjustment")]
        Adjustment = 12,
        [LocalizedDescription("dividends")]
        dividends = 13,
        [LocalizedDescription("StockOperation")]
        StockOperation = 14,
        [LocalizedDescription("AccruedInterest")]
        AccruedInterest = 15,
        [LocalizedDescription("Subscribe")]
        Subscribe = 16,
        /// <summary>
        /// Transfer is 17, the same number that ChartPeriodKind.ACCOUNT_VTRANS holds.
        /// </summary>
        [LocalizedDescription("Transfer")]
        Transfer = 17,
        [LocalizedDescription("Spread")]
        Spread = 18,
        [LocalizedDescription("Credit")]
        Credit = 19,
        /// <summary>
        /// Premium is 21 because 20 has no member.
        /// </summary>
        [LocalizedDescription("Premium")]
        Premium = 21,
        [LocalizedDescription("DeliveredForward")]
        DeliveredForward = 22,
        [LocalizedDescription("PAMMTransfer")]
        PAMMTransfer = 23,
        [LocalizedDescription("DWT")]
        DWT = 24,
        [LocalizedDescription("ValueAddedTax")]
        ValueAddedTax = 25,
        [LocalizedDescription("Exchange")]
        Exchange = 26,
        [LocalizedDescription("SecuritiesTransferTax")]
        SecuritiesTransferTax = 27,
        [LocalizedDescription("SettlementFee")]
        SettlementFee = 28,
        [LocalizedDescription("InvestorProtectionLevy")]
        InvestorProtectionLevy = 29,
        [LocalizedDescription("Delivery")]
        Delivery = 30,
        [LocalizedDescription("addliquidityrebate")]
        addliquidityrebate = 31,
        [LocalizedDescription("removeliquidityrebate")]
        removeliquidityrebate = 32,
        [LocalizedDescription("withdrawalfee")]
        withdrawalfee = 33,
        [LocalizedDescription("Markup")]
        Markup = 34,
        /// <summary>
        /// ClearingVmTransfer jumps to 40, leaving 35 to 39 unused.
        /// </summary>
        [LocalizedDescription("ClearingVmTransfer")]
        ClearingVmTransfer = 40,
        [LocalizedDescription("Level1DataCharging")]
        Level1DataCharging = 41,
        [LocalizedDescription("Level2DataCharging")]
        Level2DataCharging = 42,
        [LocalizedDescription("Level3DataCharging")]
        Level3DataCharging = 43,
        [LocalizedDescription("DelayedDataCharging")]
        DelayedDataCharging = 44,
        [LocalizedDescription("NewsCharging")]
        NewsCharging = 45,
        [LocalizedDescription("MamPerformanceFee")]
        MamPerformanceFee = 46,
        [LocalizedDescription("MamManagementFee")]
        MamManagementFee = 47,
        [LocalizedDescription("Collateral")]
        Collateral = 48,
        /// <summary>
        /// InterestOnCash is 88 and the next member is 90, so 49 to 87 and 89 stay unnamed.
        /// </summary>
        [LocalizedDescription("InterestOnCash")]
        InterestOnCash = 88,
        [LocalizedDescription("InterestOnMarginAvailable")]
        InterestOnMarginAvailable = 90,
        [LocalizedDescription("InterestOnMarginAvailableAndUnsettledCash")]
        InterestOnMarginAvailableAndUnsettledCash = 91,
        [LocalizedDescription("InterestOnAvailableFunds")]
        InterestOnAvailableFunds = 92,
        [LocalizedDescription("IntererstOnAvailableFundsAndUnsettledCash")]
        IntererstOnAvailableFundsAndUnsettledCash = 93,
        [LocalizedDescription("OpenOptionPremium")]
        OpenOptionPremium = 94,
        [LocalizedDescription("CloseOptionPremium")]
        CloseOptionPremium = 95,
        [LocalizedDescription("TransferFee")]
        TransferFee = 96,
        [LocalizedDescription("FixedFee")]
        FixedFee = 97,
        [LocalizedDescription("Custodial")]
        Custodial = 98,
        /// <summary>
        /// BalanceCredit jumps to 100 past an unused 99; the last value, DividendsTax, is 103.
        /// </summary>
        [LocalizedDescription("BalanceCredit")]
        BalanceCredit = 100,
        [LocalizedDescription("BalanceDebit")]
        BalanceDebit = 101,
        [LocalizedDescription("AccruedDividends")]
        AccruedDividends = 102,
        [LocalizedDescription("DividendsTax")]
        DividendsTax = 103
    }
}
