/*
 * Decides whether an option position may be exercised, adding an in-the-money test on top of the
 * general ExerciseChecker.wkx check. Exercise returns the general result as it is unless that
 * result's wnk flag is set; only then does it compare the underlying's last price with the strike.
 * The constructor subscribes to quotes of the forward base instrument and Dispose unsubscribes,
 * both only when isInTheMoneyPossible holds. newQuote does nothing with the quotes it receives.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using hv;
using System;
using LorbeVik.Cache.Instruments;
using ap;
using Trading.Orders;

namespace OptionExercise
{
    class ItmOptionExerciser : IQuoteListener, IDisposable
    {
        private bool _disposed;
        private readonly GAIB DerivativeInstrument;
        private readonly GAIB ForwardBaseInstrument;
        private readonly Account positionAccount;
        private readonly OpenPosition basePosition;

        public ItmOptionExerciser(OpenPosition position)
        {
            basePosition = position;
            DerivativeInstrument = position.aoxo;
            positionAccount = position.baxr;
            // Assigned before the subscription call below, which reads it.
            ForwardBaseInstrument = DerivativeInstrument.ForwardBaseInstrument;
            SubscribeToForwardBaseInstrumentPriceUpdates();
        }
        public ExerciseResult Exercise()
        {
            ExerciseResult canExerciseResponse = ExerciseChecker.wkx(basePosition, default(ExerciseOptions), true);
            if (!canExerciseResponse.wnk)
            {
                return canExerciseResponse;
            }
            return checkCanExerciseInTheMoneyOptions();
        }

        private ExerciseResult checkCanExerciseInTheMoneyOptions()
        {
            // When the instrument does not allow exercise for in-the-money options, the price test
            // is skipped and the same wpl() result as a passing test is returned.
            if (!DerivativeInstrument.AllowExerciseForItmOption)
            {
                return ExerciseResult.wpl();
            }
            bool allowExercise = isInTheMoneyOption();
            return responceForAllowExercise(allowExercise);
        }

        private bool isInTheMoneyOption()
        {
            if (!isInTheMoneyPossible())
            {
                return false;
            }
            double lastPriceUnderlying = ForwardBaseInstrument.Level1.getLastPrice(positionAccount, true);
            // A NaN last price allows no comparison, so the option counts as not in the money and
            // the wpk result follows.
            if (double.IsNaN(lastPriceUnderlying))
            {
                return false;
            }
            double strikePrice = DerivativeInstrument.StrikePrice;
            // Example with strike 100 and last price 105: PutCall 0 gives true. PutCall 1 gives
            // false, which leads to the OnlyInTheMoneyOptionsCanExercised reason, and any other
            // PutCall value also gives false.
            if (DerivativeInstrument.PutCall == 0)
            {
                return lastPriceUnderlying > strikePrice;
            }
            else if (DerivativeInstrument.PutCall == 1)
            {
                return lastPriceUnderlying < strikePrice;
            }
            return false;
        }

        private ExerciseResult responceForAllowExercise(bool allowExercise)
        {
            if (allowExercise)
            {
                return ExerciseResult.wpl();
            }
            return ExerciseResult.wpk(IsAllowedResponceReason.OnlyInTheMoneyOptionsCanExercised);
        }
        
        public void newQuote(QuoteMessage message)
        {
            
        }
       
        private void SubscribeToForwardBaseInstrumentPriceUpdates()
        {
            if (!isInTheMoneyPossible())
            {
                return;
            }
            ForwardBaseInstrument.SubscribeListener(this, InstrumentEvent.QUOTE, SubscriptionMode.GET_QUOTE, true);
        }
        private void UnsubscribeFromForwardBaseInstrumentPriceUpdates()
        {
            if (!isInTheMoneyPossible())
            {
                return;
            }
            ForwardBaseInstrument.UnsubscribeListener(this, InstrumentEvent.QUOTE, SubscriptionMode.GET_QUOTE);
        }
        private bool isInTheMoneyPossible()
        {
            // A null ForwardBaseInstrument makes this false, which keeps isInTheMoneyOption and
            // both subscription methods from touching it.
            return DerivativeInstrument.InstrType == InstrumentTypeEnum.OPTIONS &&
                ForwardBaseInstrument != null && DerivativeInstrument.AllowExerciseForItmOption;
        }
        protected virtual void Dispose(bool disposing)
        {
            // The flag means repeated Dispose calls unsubscribe at most once.
            if (!_disposed)
            {
                if (disposing)
                {
                    UnsubscribeFromForwardBaseInstrumentPriceUpdates();
                }
                _disposed = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
