/*
 * Decides whether an option position may be exercised: the general check from bdz.wcr runs first,
 * and the in-the-money test runs only when that check passes. The in-the-money test compares the
 * underlying's last price with the strike. The constructor reads the option, account and
 * underlying from the position and, when the option qualifies, registers as a quote listener on
 * the underlying, and Dispose removes that listener.
 */
using System;
using com.TalnoNor.Trading;
using cv;
using gz;
using com.TalnoNor.Trading.cache;
using am;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.message;

namespace EQMB
{
    internal class ItmOptionExerciser : cgy, IDisposable
    {
        private readonly cul option;
        private readonly cul underlying;
        private readonly Account account;
        private readonly cxi optionPosition;
        private bool disposed;

        /// <summary>
        /// The fields must be assigned before Subscribe runs, because IsUnderlyingTracked reads
        /// both option and underlying.
        /// </summary>
        public ItmOptionExerciser(cxi position)
        {
            optionPosition = position;
            option = position.angk;
            account = position.bato;
            underlying = option.ForwardBaseInstrument;

            Subscribe();
        }

        public beb EgMB()
        {
            // A result whose wex is false is returned unchanged, so its own reason reaches the
            // caller and the strike test is skipped.
            var r = bdz.wcr(optionPosition, false, false, false);
            if (!r.wex)
            {
                return r;
            }

            return CheckItmExercise();
        }

        private beb CheckItmExercise()
        {
            // An option without AllowExerciseForItmOption gets beb.wgu() with no price test at
            // all.
            if (!option.AllowExerciseForItmOption)
            {
                return beb.wgu();
            }

            bool allowExercise = IsInTheMoney();
            return CreateExerciseResult(allowExercise);
        }

        private bool IsInTheMoney()
        {
            if (!IsUnderlyingTracked())
            {
                return false;
            }

            double underlyingLast = underlying.Level1.getLastPrice(account, true);
            if (double.IsNaN(underlyingLast))
            {
                return false;
            }

            double strikePrice = option.StrikePrice;
            // Comparisons are strict: with a strike of 100, a call needs a last above 100 and a
            // put needs one below 100. A last of exactly 100 gives false for both, as does any
            // PutCall value that is neither.
            if (option.PutCall == PutCall.Call)
            {
                return underlyingLast > strikePrice;
            }

            return option.PutCall == PutCall.Put && underlyingLast < strikePrice;
        }

        private beb CreateExerciseResult(bool allowExercise)
        {
            if (allowExercise)
            {
                return beb.wgu();
            }

            return beb.wgt(IsAllowedResponceReason.OnlyInTheMoneyOptionsCanExercised);
        }

        public void newQuote(QuoteMessage message)
        {
        }

        private void Subscribe()
        {
            if (!IsUnderlyingTracked())
            {
                return;
            }

            underlying.SubscribeListener(this, bdd.DEEP_REFRESH, bdf.Quotes);
        }

        private void Unsubscribe()
        {
            if (!IsUnderlyingTracked())
            {
                return;
            }

            underlying.UnsubscribeListener(this, bdd.DEEP_REFRESH, bdf.Quotes);
        }

        /// <summary>
        /// Subscribe and Unsubscribe share this test, so the listener is removed only if the
        /// condition still holds when Dispose runs.
        /// </summary>
        private bool IsUnderlyingTracked()
        {
            return option.InstrType == InstrumentTypeEnum.OPTIONS && underlying != null &&
                   option.AllowExerciseForItmOption;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Unsubscribe();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
