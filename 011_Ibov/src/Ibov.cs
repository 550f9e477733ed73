using System.Drawing;
using System;
using Runtime.Script;
using TradeApi.Indicators;
using TradeApi;



namespace Ibov
{
    /// <summary>
    /// Shows the index on-line, fair future, selic and rolling points levels
    /// </summary>
    public class Ibov : IndicatorBuilder
    {
        private BovespaIndicator.BovespaIndicatorDataCache _bovespaIndicatorDataCache;
        private DateTime? _dueDate;
        private double? _selic;
        private double? _rollingPoints;
        private int? _updatePeriodHours;
        /// <summary>
        /// These strings are the keys for the thresholds, used both in the constructor and in
        /// UpdateData, so each must stay identical in both places.
        /// </summary>
        private const string IBOV_ONLINE = "IBOV on-line";
        private const string SYNOLIO_WINFUT = "Synolio WINFUT";
        private const string PELA_SELIC = "Pela selic";
        private const string BY_THE_ROLLING_POINTS = "By the rolling points";

        #region input properties
        /// <summary>
        /// Due date
        /// </summary>
        [InputParameter(InputType.Date, "Due date", 0)]
        [DateTimeItem(isPortable: true)]
        public DateTime DueDate
        {
            // Before Init the cache is null, so this reports the value kept for Init, or
            // DateTime.MinValue, rather than throwing.
            get { return _bovespaIndicatorDataCache?.DueDate ?? _dueDate ?? DateTime.MinValue; }
            set
            {
                // Until Init creates the cache, assigned values are kept and applied to it in Init.
                _dueDate = value;
                if (_bovespaIndicatorDataCache != null)
                    _bovespaIndicatorDataCache.DueDate = value;
            }
        }
        /// <summary>
        /// Selic
        /// </summary>
        [InputParameter(InputType.DoubleNumber, "Selic", 1)]
        [SimpleNumeric(min: 0.01, max: 100.00, decimals: 2, increment: 0.01)]
        public double Selic
        {
            // Before Init this reports the value kept for Init, or 0.
            get { return _bovespaIndicatorDataCache?.Selic ?? _selic ?? 0; }
            set
            {
                _selic = value;
                if (_bovespaIndicatorDataCache != null)
                    _bovespaIndicatorDataCache.Selic = value;
            }
        }

        /// <summary>
        /// Rolling points
        /// </summary>
        [InputParameter(InputType.DoubleNumber, "Rolling points", 2)]
        [SimpleNumeric(min: 0.00, max: 99999, decimals: 0, increment: 1)]
        public double RollingPoints
        {
            // Before Init this reports the value kept for Init, or 0.
            get { return _bovespaIndicatorDataCache?.RollingPoints ?? _rollingPoints ?? 0; }
            set
            {
                _rollingPoints = value;
                if (_bovespaIndicatorDataCache != null)
                    _bovespaIndicatorDataCache.RollingPoints = value;
            }
        }

        /// <summary>
        /// Update period
        /// </summary>
        [InputParameter(InputType.Combobox, "Update period", 3)]
        [ComboboxItem("1 Hour", 1)]
        [ComboboxItem("3 Hours", 3)]
        [ComboboxItem("6 Hours", 6)]
        [ComboboxItem("12 Hours", 12)]
        [ComboboxItem("24 Hours", 24)]
        public int UpdatePeriodHours
        {
            // Before Init this reports the value kept for Init, or 0, which is not one of the
            // combobox values.
            get { return _bovespaIndicatorDataCache?.UpdatePeriodHours ?? _updatePeriodHours ?? 0; }
            set
            {
                _updatePeriodHours = value;
                if (_bovespaIndicatorDataCache != null)
                    _bovespaIndicatorDataCache.UpdatePeriodHours = value;
            }
        }

        #endregion

        /// <summary>
        /// Default constructor to provide basic settings
        /// </summary>
        public Ibov()
        {
            Credentials.Author = "";
            Credentials.Company = "";
            Credentials.Copyrights = "";
            Credentials.DateOfCreation = new DateTime(2023, 1, 16);
            Credentials.ExpirationDate = DateTime.MinValue;
            Credentials.Version = "";
            Credentials.Password = "YOUR_PASSWORD_HASH";
            Credentials.ProjectName = "Ibov";

            Thresholds.Set(IBOV_ONLINE);
            Thresholds[IBOV_ONLINE].Color = Color.Green;
            Thresholds[IBOV_ONLINE].Visible = false;

            // Of the four levels, only this one is left visible by default; the others are hidden
            // until the user turns them on.
            Thresholds.Set(SYNOLIO_WINFUT);
            Thresholds[SYNOLIO_WINFUT].Color = Color.Yellow;

            Thresholds.Set(PELA_SELIC);
            Thresholds[PELA_SELIC].Color = Color.Green;
            Thresholds[PELA_SELIC].Visible = false;

            Thresholds.Set(BY_THE_ROLLING_POINTS);
            Thresholds[BY_THE_ROLLING_POINTS].Color = Color.White;
            Thresholds[BY_THE_ROLLING_POINTS].Visible = false;

            // This line is set up and hidden; the visible output comes from the four thresholds.
            Lines.Set("EmptyLine");
            Lines["EmptyLine"].Visible = false;
            SeparateWindow = false;
        }

        /// <summary>
        /// Initialization logic
        /// Called once before any <see cref="IndicatorBuilder.Update(TickStatus)" /> call
        /// </summary>
        public override void Init()
        {
            // UpdateData is passed to the cache, so the cache can push new levels itself as well
            // as through Update.
            _bovespaIndicatorDataCache = new BovespaIndicator.BovespaIndicatorDataCache(UpdateData);
            if (_dueDate.HasValue)
                _bovespaIndicatorDataCache.DueDate = _dueDate.Value;
            if (_selic.HasValue)
                _bovespaIndicatorDataCache.Selic = _selic.Value;
            if (_rollingPoints.HasValue)
                _bovespaIndicatorDataCache.RollingPoints = _rollingPoints.Value;
            if (_updatePeriodHours.HasValue)
                _bovespaIndicatorDataCache.UpdatePeriodHours = _updatePeriodHours.Value;
        }

        /// <summary>
        /// Indicator calculation logic
        /// </summary>
        /// <param name="args">
        /// Describes current indicator update event
        /// </param>
        public override void Update(TickStatus args)
        {
            // Levels are written only once the cache reports data loaded, so thresholds are never
            // set from an empty cache.
            if (_bovespaIndicatorDataCache.IsDataLoaded)
            {
                UpdateData();
            }
        }
        /// <summary>
        /// All four levels are read from the cache together, so the thresholds reflect the same
        /// cache state.
        /// </summary>
        private void UpdateData()
        {
            Thresholds[IBOV_ONLINE].Level = _bovespaIndicatorDataCache.GetIbovOnline;
            Thresholds[SYNOLIO_WINFUT].Level = _bovespaIndicatorDataCache.GetSynolioWinfut;
            Thresholds[PELA_SELIC].Level = _bovespaIndicatorDataCache.GetPelaSelic;
            Thresholds[BY_THE_ROLLING_POINTS].Level = _bovespaIndicatorDataCache.GetByTheRollingPoints;
        }
        /// <summary>
        /// Will be called before instance disposed
        /// Allows to perform clean up operations if necessary
        /// </summary>
        public override void Complete()
        {
            // The cache is completed before base.Complete, while this instance is still active.
            // This assumes Init has run, since the cache is created there.
            _bovespaIndicatorDataCache.Complete();
            base.Complete();
        }
    }
}
