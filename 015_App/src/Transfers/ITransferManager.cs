using com.TalnoNor.Trading.cache;

namespace Transfers
{
    /// <summary>
    /// Moves money between two accounts (the transfer screen's Execute). The answer is the server's text: it contains
    /// "accepted" when the transfer went through; empty when no answer came.
    /// </summary>
    public interface ITransferManager
    {
        /// <summary>
        /// Sends the transfer of <paramref name="amount"/> in <paramref name="asset"/> from one account to the other and
        /// returns the server's answer. The transfer screen hands the amount over negated (the money leaving
        /// <paramref name="from"/>).
        /// </summary>
        string PerformTransfer(Account from, Account to, double amount, Asset asset);
    }
}
