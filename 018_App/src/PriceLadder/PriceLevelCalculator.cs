using System.Drawing;

namespace PriceLadder
{
    /// <summary>
    /// Методы для расчетов ценовых уровней.
    /// </summary>
    public class PriceLevelCalculator
    {
        /// <summary>
        /// Цена верхней строки чарта.
        /// </summary>
        private double topPrice;

        /// <summary>
        /// Размер тика.
        /// </summary>
        public double TickSize;

        /// <summary>
        /// Инструмент.
        /// </summary>
        private IInstrument ins;

        /// <summary>
        /// Размер ячейки для тика в пикселях.
        /// </summary>
        public int PixelsPerTick;

        /// <summary>
        /// Цена верхней строки чарта.
        /// </summary>
        public double BasePrice { get => topPrice; set => topPrice = value; }

        /// <summary>
        /// Инструмент.
        /// </summary>
        public IInstrument Instrument { get => ins; set => ins = value; }


        /// <summary>
        /// Получение шага цены для следующего уровня.
        /// </summary>
        public double NextPrice(double price, Instruments2.PriceDirection moveType = Instruments2.PriceDirection.None)
        {
            // Only CachedInstrument instruments have a variable tick; all others use
            // the fixed TickSize.
            var instrument = Instrument as Trading.Orders.CachedInstrument;
            if (instrument == null) return TickSize;
            var currentPrice = instrument.RoundPriceToNearestPointSize(price);
            var izCoeff = instrument.FindTick((double)currentPrice);
            // At the upper border of a tick band, the step up is taken from the next band's point
            // size.
            if (moveType == Instruments2.PriceDirection.Up && izCoeff.RightBorder == (double)currentPrice) izCoeff = instrument.GetNextTick(izCoeff);
            // At the lower border, the step down uses the previous band's point size.
            if (moveType == Instruments2.PriceDirection.Down && izCoeff.LeftBorder == (double)currentPrice) izCoeff = instrument.GetPreviousTick(izCoeff);
            return izCoeff.PointSize;
        }

        /// <summary>
        /// Получение цены нижней строки для заданной высоты.
        /// </summary>
        public double PriceAtHeight(int height, double bid, double ask)
        {
            // The bottom price lies ticks - 1 below BasePrice, plus the ticks hidden in the
            // spread, because the top row itself counts as the first tick.
            return (double)Instrument.CalculatePrice(BasePrice, -(decimal)(TicksForHeight(height) + CountLockedTicks(height, bid, ask)) + 1m);
        }

        /// <summary>
        /// Количество тиков, вмещающихся по высоте в размер чарта.
        /// </summary>
        public int TicksForHeight(int height)
        {
            // This rounds up, so a partial row counts as one: a height of 101 at 10 pixels per
            // tick gives 11.
            return (int)System.Math.Ceiling((double)height / PixelsPerTick);
        }

        /// <summary>
        /// Количество тиков внутри спреда.
        /// </summary>
        private long CountLockedTicks(int height, double currentBid, double currentAsk)
        {
            return CountLockedTicks(BasePrice, height, currentBid, currentAsk);
        }

        /// <summary>
        /// Количество тиков внутри спреда.
        /// </summary>
        public long CountLockedTicks(double currentTop, int height, double currentBid, double currentAsk)
        {
            // Spread ticks are only skipped when the spread can be seen in the window.
            if (!IsInRange(currentTop, height, currentBid, currentAsk))
                return 0;
            // This counts the levels strictly between bid and ask: a 3 tick spread hides 2 levels.
            return ((long)Instrument.CaclulateTicks(currentAsk, -((decimal)currentAsk - (decimal)currentBid)) - 1);
        }

        /// <summary>
        /// Количество тиков внутри спреда для цены не выше бида.
        /// </summary>
        public long CountLockedTicks(int height, double bid, double ask, double price)
        {
            var result = CountLockedTicks(height, bid, ask);
            // Only prices at or below the bid are moved by the hidden spread; prices above it keep
            // their rows.
            if (result <= 0 || price > bid)
                return 0;
            return result;
        }

        /// <summary>
        /// Отображается ли спред на чарте?
        /// </summary>
        public bool IsInRange(double currentTop, int height, double currentBid, double currentAsk)
        {
            // With limits turned off, the spread is never counted as visible, so no ticks are
            // skipped anywhere.
            if (!UseBidAskLimits)
                return false;
            // A NaN bid or ask means there is no quote, and then no collapse is applied.
            if (double.IsNaN(currentBid))
                return false;
            if (double.IsNaN(currentAsk))
                return false;
            var topPrice = currentTop;
            var bottomPrice = (double)Instrument.CalculatePrice(currentTop, -TicksForHeight(height));
            // The spread is visible if either side is inside the window, or if it spans the whole
            // window.
            return (currentAsk >= bottomPrice && currentAsk <= topPrice || currentBid >= bottomPrice && currentBid <= topPrice ||
            currentAsk > topPrice && currentBid < bottomPrice);
        }

        /// <summary>
        /// Учитывать ли спред при расчетах.
        /// </summary>
        public bool UseBidAskLimits = true;

        /// <summary>
        /// Возвращает цену по координате.
        /// </summary>
        public double PriceAtPixel(int y, int topYPixel, int height, double bid, double ask)
        {
            // Integer division snaps y to the row above; the negative count means lower pixels
            // give lower prices.
            var count = -((y - topYPixel) / PixelsPerTick);
            var spreedLength = CountLockedTicks(height, bid, ask);
            // Rows below the bid's pixel are shifted down by the ticks hidden inside the spread.
            if (spreedLength > 0 && PixelForPrice(bid, topYPixel, height, bid, ask) < y)
                count -= (int)spreedLength;
            if (Instrument != null)
                return (double)Instrument.CalculatePrice(BasePrice, count);
            // Without an instrument the result is 0, and callers cannot tell it apart from a real
            // price.
            return 0;
        }

        /// <summary>
        /// Возвращает рассчитанную координату по цене строки.
        /// </summary>
        public int PixelForPrice(double tickValue, int topYPixel, int height, double bid, double ask)
        {
            var dif = Instrument.CaclulateTicks(BasePrice, (decimal)tickValue - (decimal)BasePrice);
            // Levels hidden inside the spread are subtracted, so prices under the bid move up by
            // that many rows.
            dif -= CountLockedTicks(height, bid, ask, tickValue);
            // The sign makes prices above BasePrice give pixels above topYPixel.
            return (int)System.Math.Round(topYPixel + dif * PixelsPerTick * System.Math.Sign(BasePrice - tickValue), 0);
        }

        /// <summary>
        /// Установить BasePrice.
        /// </summary>
        public void Recenter(Rectangle rect, decimal centerPrice)
        {
            // A zero tick size or a zero centre price leaves BasePrice unchanged.
            if (TickSize == 0 || centerPrice == decimal.Zero) return;
            BasePrice = GetCenteredPrice(rect, (double)centerPrice);
        }

        /// <summary>
        /// Расчет верхней цены.
        /// </summary>
        public double GetCenteredPrice(Rectangle rect, double center)
        {
            if (PixelsPerTick == 0) return BasePrice;
            var price = Instrument.RoundPriceToNearestPointSize(center);
            // Half the height in ticks, for example 400 / 2 / 10 = 20 steps above the centre.
            var count = rect.Height / 2 / PixelsPerTick;
            for (int i = 0; i < count; i++)
            {
                // Stepping one tick at a time follows the variable tick bands instead of
                // multiplying a single tick size.
                price += (decimal)NextPrice((double)price, Instruments2.PriceDirection.Up);
            }
            return (double)price;
        }

        /// <summary>
        /// Расчитать цену с учетом округления.
        /// </summary>
        public double RoundPrice(double price)
        {
            if (TickSize == 0)
                return price;
            return (double)Instrument.RoundPriceToNearestPointSize(price);
        }

        /// <summary>
        /// Расчет цены с пропуском уровней, попавших в спред.
        /// </summary>
        public double GetTargetPrice(double basePrice, decimal numberOfTicks, double currentBid, double currentAsk, int height)
        {
            var price = (double)Instrument.CalculatePrice(basePrice, numberOfTicks);
            // A target that falls strictly inside the spread is moved past it in the direction of
            // travel.
            if (UseBidAskLimits && price > currentBid && price < currentAsk)
            {
                var ticksCount = CountLockedTicks(price, height, currentBid, currentAsk);
                // A zero step is treated as moving down.
                var sign = numberOfTicks == 0 ? -1 : System.Math.Sign(numberOfTicks);
                return (double)Instrument.CalculatePrice(basePrice, numberOfTicks + sign * ticksCount);
            }
            return price;
        }
    }
}
