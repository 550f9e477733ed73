using System;
using com.TalnoNor.Trading.cache;

namespace ChartServices
{
    /// <summary>
    /// Проверка подтверждения телефона счета.
    /// </summary>
    public class PhoneVerifier
    {
        /// <summary>
        /// Делегат проверки телефона.
        /// </summary>
        private static Func<Account, bool> phoneVerification;

        /// <summary>
        /// Подтвержден ли телефон для счета.
        /// </summary>
        public static bool IsPhoneVerified(Account acc)
        {
            // An account counts as unverified until a handler is set.
            if (phoneVerification == null) return false;
            return phoneVerification(acc);
        }

        /// <summary>
        /// Установить делегат проверки телефона.
        /// </summary>
        public static void SetPhoneVerificationHandler(Func<Account, bool> phoneVerificationDelegate)
        {
            // Each call replaces the previous handler, and passing null turns all accounts back to
            // unverified.
            phoneVerification = phoneVerificationDelegate;
        }
    }
}
