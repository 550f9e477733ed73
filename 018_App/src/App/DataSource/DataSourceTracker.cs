/*
 * Tracks one instrument, decides whether its data-source information may be shown, listens for its
 * quotes and builds DataSourceInfo from its DataSourceCalculator. ApplyInstrument swaps the
 * instrument, recomputes the permission flag and DataSourceAllowedState, and subscribes only when
 * the view is not collapsed. Subscribe and Unsubscribe gate the listener registration on that same
 * state. Each quote arrives through newQuote, which clears the stored _data and raises OnNewQuote
 * so the consumer can call GetInfo again. A localized custom text, read once for all instances,
 * stops subscription entirely.
 */
using com.TalnoNor.Trading.message;
using App.Alerts;
using Charting;
using TradeHistory;
using OrderTypes;
using LorbeVik.Cache.Models;

namespace App.DataSource
{
    sealed class DataSourceTracker : DataSourceBase, System.IDisposable, IQuoteListener
    {
        public IInstrument Instrument
        {
            get
            {
                return _instrument;
            }
        }

        /// <summary>
        /// Можно ли отображать кнопку 
        /// </summary>
        public bool IsAllowDataSource
        {
            get
            {
                return _isAllowDataSource;
            }

            private set
            {
                _isAllowDataSource = value;
            }
        }

        /// <summary>
        /// Можно ли отображать кнопку 
        /// </summary>
        public DataTelroNexte DataSourceAllowedState
        {
            get
            {
                return _dataSourceAllowedState;
            }

            private set
            {
                _dataSourceAllowedState = value;
            }
        }

        /// <summary>
        /// Задано ввручную: В случае если заполнен - подавать информацию что и всё
        /// </summary>
        public string CustomText
        {
            get
            {
                return _customText;
            }
        }

        public bool IsDelayedDataSource
        {
            // Gives false rather than null when the instrument or its calculator is missing,
            // because of the == true comparison.
            get { return _instrument?.DataSourceCalculator?.HasDayBars() == true; }
        }

        public event System.Action OnNewQuote;

        /// <summary>
        /// Runs once for the type: _customText stays null unless the localization has the key, and
        /// every tracker then shares that value.
        /// </summary>
        static DataSourceTracker()
        {
            if (Localization2.HasKey("controls.DataSource.CustomText"))
            {
                _customText = Localization2.Translate("controls.DataSource.CustomText");
            }
        }

        public DataSourceTracker()
        {
        }

        /// <summary>
        /// Применить инструмент к информации об источнике данных
        /// </summary>
        /// <param name="inst">New instrument</param>
        public bool ApplyInstrument(IInstrument inst, bool collapsed)
        {
            // Тот же инструмент - выходим из проверки
            if (inst == _instrument)
                return true;

            // Отписываемся
            Unsubscribe();

            // Unsubscribe has already run against the previous instrument; assigning before it
            // would leave the old listener registered.
            _instrument = inst;

            // Получаем разрешение на показ
            IsAllowDataSource = _instrument?.DataCache?.TradeRiskCache?.SourceCalculators(_instrument) == true;

            // Получаем состояние 
            DataSourceAllowedState = computeDataSourceAllowedState();

            // When collapsed the method always returns true without subscribing; when expanded,
            // false means the state is NoRow or Invisible and nothing was subscribed, e.g. a null
            // inst gives Invisible and returns false after the old instrument was unsubscribed.
            if (DataSourceAllowedState != DataTelroNexte.Allowed && !collapsed) return false;

            //Если пользователь ранее был в свернутом окне, то нужно сделать подписку.
            if (!collapsed) Subscribe();

            return true; 
        }

        public void Subscribe()
        {
            // Returns silently on any of four guards (no instrument, no permission, custom text
            // set, state not Allowed); only when all pass is this tracker registered as a quote
            // listener with the ISINSOURCE flag.
            var instrument = Instrument;
            if (instrument == null)
                return;

            // Показывать или не показывать по разрешениям?
            if (!IsAllowDataSource)
                return;
            
            if (!string.IsNullOrEmpty(CustomText))
                return;

            if (DataSourceAllowedState != DataTelroNexte.Allowed) return;

            instrument.SubscribeListener(this, SubscriptionFlags.ISINSOURCE, SubscriptionSource.NEW);
        }

        public void Unsubscribe()
        {
            // Checks only the instrument and the custom text, not the permission or the state, so
            // it also runs for instruments that were never subscribed.
            var instrument = Instrument;
            if (instrument == null)
                return;

            if (!string.IsNullOrEmpty(CustomText))
                return;
            
            instrument.UnsubscribeListener(this, SubscriptionFlags.ISINSOURCE, SubscriptionSource.NEW);
        }

        public DataSourceInfo GetInfo()
        {
            // Returns _data when it holds a value; newQuote resets it to null so the next call
            // builds a fresh object.
            if (_data != null)
                return _data;

            var info = Instrument?.DataSourceCalculator;
            if (info == null)
                return DataSourceInfo.CreateNotAvailable();

            // Each call creates a new instance from the calculator's current texts.
            return new DataSourceInfo
            {
                DataSourceType = info.LastPriceText(),
                DataSourceName = info.LastSizeText(),
                DataTelroNextus = info.QuoteStateText(),
                DataSourceSource = info.BidText(),
                DataSourceFrequency = info.BidSizeText(),
                DataSourceDelay = info.BidStateText(),
                DataSourceProvider = info.AskText(),
                DataSourceCurrency = info.AskSizeText(),
                DataSourceExchange = info.AskStateText()
            };
        }

        /// <summary>
        /// Listener callback for the subscription made in Subscribe; the message itself is not
        /// read.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            //Сначала сбрасываем данные, чтобы они получали заново
            _data = null;
            OnNewQuote?.Invoke();
        }

        /// <summary>
        /// Dispose only unsubscribes; the instrument reference is kept.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
        }

        #region [ private ]
        private static readonly string _customText; //Кастомный текст
        private IInstrument _instrument; //Инструмент
        private bool _isAllowDataSource; //Можно ли отображать кнопку 
        private DataTelroNexte _dataSourceAllowedState;  //Состояние кнопки
        private DataSourceInfo _data;

        /// <summary>
        /// Проверяет миллион условий и определяет [нужно ли и как отображать данные] от [провайдера]
        /// </summary>
        /// <returns></returns>
        private DataTelroNexte computeDataSourceAllowedState()
        {
            // Checked in order, first match wins: no instrument or an empty data source gives
            // Invisible, a source that links to itself with no supported routes gives NoRow, and
            // everything else is Allowed.
            if (_instrument == null)
                return DataTelroNexte.Invisible;
            if (_instrument.InstrumentDescription.IsDataSourceEmpty())
                return DataTelroNexte.Invisible;
            if (_instrument.InstrumentDescription.IsDataSourceLinkHimself()
                && _instrument.RoutesSupported.Count == 0)
                return DataTelroNexte.NoRow;
            return DataTelroNexte.Allowed;
        }
        #endregion
    }
}
