namespace OrderTypes
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using com.TalnoNor.Trading.cache;

    /// <summary>
    /// Holds per-account totals as separate dictionaries keyed by account id, each replaced
    /// wholesale by its Load method. The average entry price is derived from these totals on
    /// demand, so all of them should come from the same snapshot.
    /// </summary>
    public class PositionPriceCalculator
    {
        /// <summary>
        /// Очищает все словари с данными по аккаунтам.
        /// </summary>
        public void ClearAll()
        {
            // Empties every per-account map, so each getter returns null until the matching Load
            // call runs again.
            this.totalPositionAmounts.Clear();
            this.totalPositionTicks.Clear();
            this.averagePriceBuy.Clear();
            this.averagePriceSell.Clear();
            this.positionAmountBuy.Clear();
            this.positionAmountSell.Clear();
            this.totalProfitLoss.Clear();
        }

        /// <summary>
        /// Загружает суммарные по всем позициям количества в разрезе аккаунтов.
        /// </summary>
        /// <param name="inputAccountTotalPositionAmountDictionary">Объект, содержащий информацию о суммарных по всем позициям количествах в разрезе аккаунтов.</param>
        public void LoadTotalPositionAmounts(ConcurrentDictionary<string, decimal> inputAccountTotalPositionAmountDictionary)
        {
            // Copies the concurrent input into a new plain dictionary, so later changes to the
            // source are not seen here. The field is swapped by reference rather than filled, so
            // readers see either the old map or the new one.
            this.totalPositionAmounts = Enumerable.ToDictionary(inputAccountTotalPositionAmountDictionary, entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Загружает суммарные по всем позициям ticks в разрезе аккаунтов.
        /// </summary>
        /// <param name="inputaccountTotalPositionTicksDictionary">Объект, содержащий информацию о суммарных по всем позициям ticks в разрезе аккаунтов.</param>
        public void LoadTotalPositionTicks(ConcurrentDictionary<string, decimal> inputaccountTotalPositionTicksDictionary)
        {
            this.totalPositionTicks = Enumerable.ToDictionary(inputaccountTotalPositionTicksDictionary, entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Загружает данные о ценах входа в покупку позиций в разрезе аккаунтов.
        /// </summary>
        /// <param name="inputAccountAveragePositionPriceWithAmountBuyDictionary">Объект, содержащий информацию о средних ценах входа в покупку позиций в разрезе аккаунтов.</param>
        public void LoadAveragePriceBuy(ConcurrentDictionary<string, decimal> inputAccountAveragePositionPriceWithAmountBuyDictionary)
        {
            this.averagePriceBuy = Enumerable.ToDictionary(inputAccountAveragePositionPriceWithAmountBuyDictionary, entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Загружает данные о ценах входа в продажу позиций в разрезе аккаунтов.
        /// </summary>
        /// <param name="inputAccountAveragePositionPriceWithAmountSellDictionary">Объект, содержащий информацию о средних ценах входа в продажу позиций в разрезе аккаунтов.</param>
        public void LoadAveragePriceSell(ConcurrentDictionary<string, decimal> inputAccountAveragePositionPriceWithAmountSellDictionary)
        {
            this.averagePriceSell = Enumerable.ToDictionary(inputAccountAveragePositionPriceWithAmountSellDictionary, entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Загружает суммарный объем покупок по аккаунтам.
        /// </summary>
        /// <param name="inputAccountPositionAmountBuyDictionary">Суммарный объем покупок по аккаунтам.</param>
        public void LoadPositionAmountBuy(ConcurrentDictionary<string, decimal> inputAccountPositionAmountBuyDictionary)
        {
            this.positionAmountBuy = Enumerable.ToDictionary(inputAccountPositionAmountBuyDictionary, entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Загружает суммарный объем продаж по аккаунтам.
        /// </summary>
        /// <param name="inputAccountPositionAmountSellDictionary">Суммарный объем продаж по аккаунтам.</param>
        public void LoadPositionAmountSell(ConcurrentDictionary<string, decimal> inputAccountPositionAmountSellDictionary)
        {
            this.positionAmountSell = Enumerable.ToDictionary(inputAccountPositionAmountSellDictionary, entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Загружает суммарную переоценку по аккаунтам.
        /// </summary>
        /// <param name="inputAccountTotalProfitLossDictionary">Суммарная переоценка по аккаунтам.</param>
        public void LoadTotalProfitLoss(ConcurrentDictionary<string, decimal> inputAccountTotalProfitLossDictionary)
        {
            this.totalProfitLoss = Enumerable.ToDictionary(inputAccountTotalProfitLossDictionary, entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Возвращает значение общей позиции по аккаунту.
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта.</param>
        /// <returns>Значение общей позиции.</returns>
        public decimal? GetTotalPositionAmount(string accountId)
        {
            decimal res;

            // A missing account gives null rather than zero, so callers can tell "no data" from a
            // real zero total.
            if (this.totalPositionAmounts.TryGetValue(accountId, out res))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Возвращает общее значение ticks позиции по аккаунту.
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта.</param>
        /// <returns>Значение ticks позиции.</returns>
        public decimal? GetTotalPositionTicks(string accountId)
        {
            decimal res;

            if (this.totalPositionTicks.TryGetValue(accountId, out res))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Возвращает данные по ценам входов в покупку данного аккаунта.
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта.</param>
        /// <returns>Данные по ценам входов в покупку данного аккаунта.</returns>
        public decimal? GetAveragePriceBuy(string accountId)
        {
            decimal res;

            if (this.averagePriceBuy.TryGetValue(accountId, out res))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Возвращает данные по ценам входов в продажу данного аккаунта.
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта.</param>
        /// <returns>Данные по ценам входов в продажу данного аккаунта.</returns>
        public decimal? GetAveragePriceSell(string accountId)
        {
            decimal res;

            if (this.averagePriceSell.TryGetValue(accountId, out res))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Возвращает данные по суммарному объему покупок аккаунта.
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта.</param>
        /// <returns>Данные по суммарному объему покупок аккаунта.</returns>
        public decimal? GetPositionAmountBuy(string accountId)
        {
            decimal res;

            if (this.positionAmountBuy.TryGetValue(accountId, out res))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Возвращает данные по суммарному объему продаж аккаунта.
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта.</param>
        /// <returns>Данные по суммарному объему продаж аккаунта.</returns>
        public decimal? GetPositionAmountSell(string accountId)
        {
            decimal res;

            if (this.positionAmountSell.TryGetValue(accountId, out res))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Возвращает данные для расчета полной переоценки по аккаунту.
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта.</param>
        /// <returns>Данные для расчета полной переоценки по аккаунту.</returns>
        public decimal? GetTotalProfitLoss(string accountId)
        {
            decimal res;

            if (this.totalProfitLoss.TryGetValue(accountId, out res))
            {
                return res;
            }

            return null;
        }

        /// <summary>
        /// Возвращает цену входа в позицию по аккаунту.
        /// </summary>
        /// <param name="account">Аккаунт.</param>
        /// <returns>Цена входа.</returns>
        public decimal? GetAveragePrice(Account account)
        {
            // Stays null when the position is flat, when the account is unknown, or when the
            // volume on the matching side is zero.
            decimal? singlePositionPrice = null;

            // Despite the name, this keeps the sign of the total position. The sign picks the side
            // below, so taking an absolute value here would make short positions use the buy
            // branch.
            decimal absSinglePositionSize = 0;

            // An account with no total position is treated as flat (zero), and the method then
            // returns null.
            decimal? temp = this.GetTotalPositionAmount(account.AccountId);

            if (temp.HasValue)
            {
                absSinglePositionSize = temp.Value;
            }

            // первый случай - позиция на покупку
            // второй случай - позиция на продажу
            if (absSinglePositionSize > 0)
            {
                // The stored buy value is a price-weighted sum rather than an average, so dividing
                // by the buy volume gives the weighted mean. For example, buys of 10 at 100 and 30
                // at 104 store 4120 and 40, giving 103.
                decimal totalInputPriceWithBuyPositionAmount = 0;

                decimal totalPositionBuyAmount = 0;

                temp = this.GetAveragePriceBuy(account.AccountId);
                if (temp.HasValue)
                {
                    totalInputPriceWithBuyPositionAmount = temp.Value;
                }

                temp = this.GetPositionAmountBuy(account.AccountId);
                if (temp.HasValue)
                {
                    totalPositionBuyAmount = temp.Value;
                }

                // This guard prevents a DivideByZeroException when buy data is missing or zero,
                // and leaves the result null in that case.
                if (totalPositionBuyAmount != 0)
                {
                    singlePositionPrice = totalInputPriceWithBuyPositionAmount / totalPositionBuyAmount;
                }
            }

            // Only a short position reads the sell-side totals. The two branches exclude each
            // other because the size cannot be both above and below zero.
            if (absSinglePositionSize < 0)
            {
                decimal totalInputPriceWithSellPositionAmount = 0;

                decimal totalPositionSellAmount = 0;

                temp = this.GetAveragePriceSell(account.AccountId);
                if (temp.HasValue)
                {
                    totalInputPriceWithSellPositionAmount = temp.Value;
                }

                temp = this.GetPositionAmountSell(account.AccountId);
                if (temp.HasValue)
                {
                    totalPositionSellAmount = temp.Value;
                }

                // Same guard as on the buy side: without sell volume there is no price, and the
                // result is null rather than an exception.
                if (totalPositionSellAmount != 0)
                {
                    singlePositionPrice = totalInputPriceWithSellPositionAmount / totalPositionSellAmount;
                }
            }

            return singlePositionPrice;
        }

        /// <summary>
        /// Словарь, содержащий общие значения позиций по аккаунтам.
        /// </summary>
        private Dictionary<string, decimal> totalPositionAmounts = new Dictionary<string, decimal>();

        /// <summary>
        /// Словарь, содержащий общие ticks позиций по аккаунтам.
        /// </summary>
        private Dictionary<string, decimal> totalPositionTicks = new Dictionary<string, decimal>();

        /// <summary>
        /// Словарь, содержащий средние цены входов в покупку позиций по аккаунтам.
        /// </summary>
        private Dictionary<string, decimal> averagePriceBuy = new Dictionary<string, decimal>();

        /// <summary>
        /// Словарь, содержащий средние цены входов в продажу позиций по аккаунтам.
        /// </summary>
        private Dictionary<string, decimal> averagePriceSell = new Dictionary<string, decimal>();

        /// <summary>
        /// Суммарный объем покупок по аккаунтам.
        /// </summary>
        private Dictionary<string, decimal> positionAmountBuy = new Dictionary<string, decimal>();

        /// <summary>
        /// Суммарный объем продаж по аккаунтам.
        /// </summary>
        private Dictionary<string, decimal> positionAmountSell = new Dictionary<string, decimal>();

        /// <summary>
        /// Суммарная переоценка по аккаунтам.
        /// </summary>
        private Dictionary<string, decimal> totalProfitLoss = new Dictionary<string, decimal>();
    }
}
