using System.Collections.Generic;
using Charting3;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The settings of the chart's main series (AdvancedChartControl.ScaleSettings, handed to the
    /// series, the main renderer and the volume studies): the price scale and its converters, the
    /// volume shown, the cluster and market profile options. The cluster study options come from
    /// the study of the chart's current time frame (a ClusterAnalysis).
    /// </summary>
    public partial class CashItemSettings
    {
        /// <summary>
        /// How a profile marks its point of control.
        /// </summary>
        public enum PointOfControlType
        {
            None = 0,
            Marker = 1,
            Line = 2,
        }

        /// <summary>
        /// How a profile shows its value area.
        /// </summary>
        public enum ValueAreaType
        {
            None = 0,
            Vertical = 1,
            Horizontal = 2,
            ToNextProfile = 3,
        }

        /// <summary>
        /// How the letters of a profile are coloured: one colour, by the sign of the bar's delta or
        /// direction (for the profile, each level or each letter), or by volume. The volume, delta
        /// and bid/ask colouring of plain bars follows.
        /// </summary>
        public enum ProfileColoringType
        {
            Single = 0,
            DeltaProfile = 1,
            DeltaPrice = 2,
            DeltaBars = 3,
            UpdownProfile = 4,
            UpdownBars = 5,
            VolumePrice = 6,
            VolumeBars = 7,
            Volume = 8,
            Delta = 9,
            BidAsk = 10,

            BarDelta = DeltaProfile,
            LevelDelta = DeltaPrice,
            CellDelta = DeltaBars,
            BarDirection = UpdownProfile,
            CellDirection = UpdownBars,
            LevelVolume = VolumePrice,
            CellVolume = VolumeBars,
        }

        public CashItemSettings()
        {
            LogScale = new LogConverter();
            InverseLogScale = new InverseLogConverter();
            RelativeScale = new PercentConverter();
            ValuePercent = 70;
            ShowLetters = true;
        }

        public CashItemSettings(ChartSettings model)
            : this()
        {
            Model = model;
        }

        /// <summary>
        /// The chart model the settings belong to; its current time frame carries the cluster
        /// study.
        /// </summary>
        public ChartSettings Model { get; set; }

        /// <summary>
        /// A copy for another series (the preview, a cloned series): the converters are copied,
        /// so a new reference price does not move this series' scale.
        /// </summary>
        public CashItemSettings Clone()
        {
            CashItemSettings copy = (CashItemSettings)MemberwiseClone();
            copy.LogScale = new LogConverter { Reference = LogScale.Reference, LogBase = LogScale.LogBase };
            copy.InverseLogScale = new InverseLogConverter { Reference = InverseLogScale.Reference, LogBase = InverseLogScale.LogBase };
            copy.RelativeScale = new PercentConverter { Reference = RelativeScale.Reference };
            return copy;
        }

        /// <summary>The chart is drawn in its compact mode (the embedded chart panels set it; off unless set): its window layout shows no zoom buttons and no extended scroll bar.</summary>
        public bool CompactMode { get; set; }

        #region price scale

        public DataMode ScaleType { get; set; }

        public DataMode SeriesDataType { get; set; }
        public RelativeCalcType RelativeCalculation { get; set; }

        /// <summary>
        /// The logarithmic, inverse logarithmic and percent scales, relative to the reference
        /// price (RelativeCalculation).
        /// </summary>
        public LogConverter LogScale { get; set; }
        public PercentConverter RelativeScale { get; set; }
        /// <summary>The converters of the multiplied and the divided display (ChartSettings.Mode): their Reference is the factor, 1 unless set.</summary>
        public MultiplyConverter MultiplyConverter { get; set; } = new MultiplyConverter();
        public DivideConverter DivideConverter { get; set; } = new DivideConverter();
        public DataMode diffLinesSelected => ScaleType == DataMode.Relative ? DataMode.percent : DataMode.absolute;
        public InverseLogConverter InverseLogScale { get; set; }
        /// <summary>
        /// The converter of the current scale type (null for the plain price scale).
        /// </summary>
        public ValueConverter ActiveConverter
        {
            get
            {
                switch (ScaleType)
                {
                    case DataMode.Logarithmic: return LogScale;
                    case DataMode.InverseLogarithmic: return InverseLogScale;
                    case DataMode.Relative: return RelativeScale;
                    default: return null;
                }
            }
        }
        public CashItemSettings Converters => this;
        /// <summary>
        /// The scale's presentation as the indicator plates read it: its mode, and the converters of
        /// the percent and points presentations (relative and logarithmic).
        /// </summary>
        public CashItemSettings Prefs => this;
        public CashItemSettings Scaling => this;

        /// <summary>
        /// The chart's performance mode (fewer buttons and labels on the trading lines): off unless
        /// the chart switches it on.
        /// </summary>
        public PerformanceMode Performance { get; } = new PerformanceMode();

        public sealed class PerformanceMode
        {
            public bool Enabled { get; set; }
        }

        #endregion

        #region volume

        public VolumeMode VolumeMode { get; set; }
        public VolumeMode RawVolumeColoringMode { get; set; }
        public bool UseTicksData { get; set; }
        public bool DrawTicks { get; set; }
        public bool EnableVolHistDrawer { get; set; }
        public double CustomVolumeAmount { get; set; }
        public double CustomBuyAmount { get; set; }
        public double CustomSellAmount { get; set; }
        public double CustomTotalAmount { get; set; }
        public PriceType VolumePriceType { get; set; }
        public bool ItemBarVolumeLoadingLimited { get; set; }
        public static bool VolumeDotsWhenVolumeLoadingLimited { get; set; }
        public int ArchiveInterval { get; set; }
        /// <summary>The chart shows clusters: the bars are built with their clusters from their trades.</summary>
        public bool IsProfileLoadMode => VolumeOptions != null;
        public IInstrument Instrument { get; set; }
        public bool ShowColoring { get; set; }
        /// <summary>The chart shows clusters or a market profile: the instrument's trades load for it.</summary>
        public bool ShowProfile => IsProfileLoadMode || Model?.CurrentSelection?.Mode is ProfileAnalysis;
        public bool ShowWeekSeparators { get; set; }

        /// <summary>
        /// The right-button ruler measures on this chart (the ruler draws only while it is set; on
        /// unless turned off). fag is its hashed name.
        /// </summary>
        public bool RulerEnabled { get; set; } = true;
        /// <summary>The overlays' scales are tied to this series' scale (handed to the overlays' windows; off unless set).</summary>
        public bool InterdependentAxisMode { get; set; }
        /// <summary>
        /// The back tester sets it around its series of instrument / time frame / range changes so
        /// the chart takes them as one; held with the settings (the chart reloads on the changes
        /// themselves).
        /// </summary>
        public bool SuspendRefresh { get; set; }

        /// <summary>
        /// Bars without data are shown (the chart model's setting).
        /// </summary>
        public bool ShouldRecalc => Model != null && Model.ShowEmptyBars;
        public bool AllLargeVolumePriceLevel { get; set; }
        public bool GetCellData { get; set; }
        protected internal static bool isOptionEnabled;

        #endregion

        #region clusters

        /// <summary>
        /// The cluster study of the current time frame: its main volume mode, the extra modes and
        /// the imbalance filters. Null when the chart shows no clusters.
        /// </summary>
        public ClusterAnalysis VolumeOptions => Model?.CurrentSelection?.Mode as ClusterAnalysis;
        /// <summary>The instrument's tick (point size) in price, 0 without an instrument.</summary>
        public double TickSize => Instrument != null ? Instrument.PointSize : 0d;
        /// <summary>The Renko box in price: the brick size (ticks) of the chart's Renko time frame times the tick; 0 for other charts.</summary>
        public double BoxSize => (Model?.CurrentSelection?.Mode is Charting3.RenkoSettings renko) ? renko.BrickSize * TickSize : 0d;
        public PriceStepMode StepMode { get; set; }
        public double CustomStep { get; set; }
        public bool ShowValueFilter { get; set; }
        public ComparingSymbols FilterOperator { get; set; }
        public double FilterValue { get; set; }
        public bool ShowOnlySimilarDelta { get; set; }
        public double ClusterRowPriceHeight { get; set; }

        #endregion

        #region market profile

        public PointOfControlType PointOfControl { get; set; }
        public ValueAreaType ValueArea { get; set; }
        public int ValuePercent { get; set; }
        public ProfileColoringType ColoringType { get; set; }
        public bool ShowLetters { get; set; }
        public bool ShowSingles { get; set; }
        public double ProfileRowPriceHeight { get; set; }
        public bool UseGapsInProfileMode { get; set; }
        public bool ShowSummaryVolumeInProfile { get; set; }
        public ComparingSymbols SumProfileCaptionComparingSymbol { get; set; }
        public double SumProfileCaptionValue { get; set; }
        public bool GradientVerticalVolumesWithoutZeroCross { get; set; }
        public ProfilePipSizeModes ProfilePipSizeMode { get; set; }
        public double CustomPipSize { get; set; }
        public double LastCalculatedProfilePipSize { get; set; }

        #endregion
    }
}
