using com.TalnoNor.Trading.AdvancedChartNamespace;
using System;
using System.Drawing;
using LorbeVik.Cache.Instruments;
using SeriesPanel = Charting.CoordinateConverter;
// The overlay's scale is a price scale of its own instrument; its series settings are the chart's
// series settings (CashItemSettings) made from the chart's model.
using DataSourceKind = Charting.WindowType;
using DataSourceMode = Charting.WindowType;
using CashSettings = Charting.CashItemSettings;

/// <summary>
/// Типовой класс инструмента на графике (самого графика) с его свойствами
/// </summary>
namespace Charting
{
    public partial class InstrumentChartController : IDisposable, App.Alerts.IQuoteListener
    {
        /// <summary>The chart the overlay is drawn on.</summary>
        public AdvancedChartControl Chart => chart;
        /// <summary>The renderer that draws the overlay's series.</summary>
        public AdvancedChartRenderer Renderer => drawing;
        /// <summary>The indicators renderer's names: the overlay's series renderer, its window, its price label
        /// switch and colour, and the price it follows.</summary>
        public AdvancedChartRenderer Series => drawing;
        public SubWindow Container => seriesHost;
        public IInstrument Symbol => instrumentCache;
        public bool IsHovered { get; set; }

        /// <summary>
        /// Turning the controller on requests an autoscale; setting the same value, or turning it
        /// off, does nothing.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return active;
            }
            set
            {
                if ( value != active )
                {
                    active = value;
                    if ( active )
                        seriesHost.RequestAutoscale();
                }
            }
        }

        public InstrumentDescription Instrument
        {
            get
            {
                return instrumentDescription;
            }
            set
            {
                // The old subscription is removed first so the listener never stays attached to
                // the previous instrument's history.
                UnsubscribeFromHistory(); //проверяем наличие подписки

                //подписываемся на новый инструмент
                instrumentCache = UserSession.Current.GetInstrumentCache().FindInstrument(value);

                // If no cache entry is found, value itself is kept, so the description may still
                // be non-null while instrumentCache is null and nothing is subscribed.
                instrumentDescription = instrumentCache?.InstrumentDescription ?? value; //низя присвоить нулл, т.к. в некоторых местах не проверяются объекты инструментов. Например в C.O.
                // Both fhn and fhm are reset to 0 for the new instrument.
                seriesHost.fhn = seriesHost.fhm = 0;
                SubscribeToHistory();
            }
        }

        //подписка на обновления сделок и цен.
        public void SubscribeToHistory()
        {
            if ( instrumentCache != null )
            {
                // A DefaultChartHistoryType of 4 selects session history, anything else regular
                // history; UnsubscribeFromHistory must choose the same type or the listener is not
                // removed.
                instrumentCache.SubscribeListener( this, instrumentCache.DefaultChartHistoryType == 4 ? AppHost.HistoryType.Session :
                    AppHost.HistoryType.Regular, AppHost.HistoryFlags.None, true );
            }
        }

        /// <summary>
        /// Отображаемый тип инструмента
        /// </summary>
        public AdvancedChartDrawingType DrawingType
        {
            get
            {
                return drawing.dhv;
            }
            set
            {
                drawing.dhv = value;
            }
        }

        /// <summary>
        /// Does nothing when no cache entry was found.
        /// </summary>
        public void UnsubscribeFromHistory()
        {
            //проверяем наличие подписки
            if ( instrumentCache != null )
            {
                instrumentCache.UnsubscribeListener( this, instrumentCache.DefaultChartHistoryType == 4 ? AppHost.HistoryType.Session :
                    AppHost.HistoryType.Regular, AppHost.HistoryFlags.None );
            }
        }

        /// <summary>
        /// цвет инструмента
        /// </summary>
        public Color LineColor
        {
            get
            {
                return drawing.dhx.Color;
            }
            set
            {
                // The line pen is always rebuilt with width 2; the fill brush uses the same color.
                drawing.dhx?.Dispose();
                drawing.dhx = new Pen( value, 2 );
                fillBrush?.Dispose();
                fillBrush = new SolidBrush( value );
            }
        }

        public SolidBrush FillBrush
        {
            get
            {
                return fillBrush;
            }
        }

        public Brush LineBrush
        {
            get
            {
                return drawing.dhx.Brush;
            }
        }

        /// <summary>
        /// Starts active and enabled with scale 1; the renderer, price scale and sub-window are
        /// linked to each other before the theme is applied.
        /// </summary>
        public InstrumentChartController( AdvancedChartControl chart )
        {
            active = true;
            enabled = true;
            scale = 1;

            this.chart = chart;

            drawing = new AdvancedChartRenderer( this.chart );

            dataSource = new PriceScaleRenderer2( chart, chart.PriceScaleSettings, DataSourceKind.Instrument, null );
            dataSource.doe = DataSourceMode.Overlay;

            seriesHost = new SubWindow( null, null, dataSource );
            seriesHost.fkb = this;
            seriesHost.fie = new SeriesPanel( seriesHost, chart.eiy.Series as ChartSeries2 );
            seriesHost.Renderers.Add( drawing );

            dataSource.parentWindow = seriesHost;

            settingsProxy = new CashSettings( chart.eil );

            ApplyTheme();
        }

        /// <summary>
        /// Setting Instrument to null unsubscribes from history; chart is cleared first, so the
        /// setter must not rely on it.
        /// </summary>
        public void Dispose()
        {
            chart = null;
            Instrument = null;
        }

        /// <summary>
        /// Quote messages are ignored here.
        /// </summary>
        public void newQuote( com.TalnoNor.Trading.message.QuoteMessage message )
        {
        }

        public void ApplyTheme()
        {
            drawing.ThemeChanged();
        }

        #region Fields

        protected internal bool active;
        protected internal AdvancedChartControl chart;
        protected internal PriceScaleRenderer2 dataSource;
        protected internal AdvancedChartRenderer drawing;
        protected internal bool enabled;
        protected internal SolidBrush fillBrush;
        public int HistoryType { get; set; }
        protected internal InstrumentDescription instrumentDescription;
        public bool IsVisible { get; set; }
        protected internal int scale;
        protected internal SubWindow seriesHost;
        public CashItemSettings Settings { get { return settingsProxy; } set { settingsProxy = value; } }
        public bool ShowMarker { get; set; }
        /// <summary>The overlay's own window (its sub-window, where its series and price scale live).</summary>
        public SubWindow Window => seriesHost;

        #endregion

        #region Fields the code above uses

        public Trading.Orders.IInstrument instrumentCache;
        /// <summary>The overlay's series settings (scale mode and converters), made from the chart's model.</summary>
        protected internal CashItemSettings settingsProxy;

        #endregion
    }

    public partial class DateRangeSettings : ChartStyles.ChildTool
    {
        public Color Color
        {
            get
            {
                return color;
            }
            // The pen is recolored in place while the brush is replaced.
            set
            {
                color = value;
                brush = new SolidBrush( color );
                pen.Color = color;
            }
        }

        /// <summary>
        /// Default tool keeps its range and has an empty name prefix.
        /// </summary>
        public DateRangeSettings()
        {
            color = Color.DarkOliveGreen;
            pen = new Pen( color );
            brush = new SolidBrush( color );
            dateRangeSticks = new System.Collections.Generic.List<DateRangeStick>();
            namePrefix = string.Empty;
            keepRange = true;
        }

        /// <summary>
        /// Named instances start with keepRange false until a saved KeepRange value is restored.
        /// </summary>
        public DateRangeSettings( string propertyGroup, string namePrefix )
            : this()
        {
            this.propertyGroup = propertyGroup;
            this.namePrefix = namePrefix;
            keepRange = false;
        }

        /// <summary>
        /// Отдает диапазон дат, если они выставлены корректно
        /// </summary>
        /// <returns>true если диапазон выставлен, false в противном случае</returns>
        public bool TryGetRange( out double from, out double to )
        {
            // Both outputs are 0 on failure; a range needs exactly two sticks, returned in
            // ascending order regardless of which was placed first, e.g. sticks 5 and 2 give from
            // 2, to 5.
            from = to = 0;
            if ( dateRangeSticks == null || dateRangeSticks.Count != 2 )
                return false;

            from = Math.Min( dateRangeSticks[ 0 ].Data, dateRangeSticks[ 1 ].Data );
            to = Math.Max( dateRangeSticks[ 0 ].Data, dateRangeSticks[ 1 ].Data );

            return true;
        }

        public System.Collections.ArrayList Properties
        {
            get
            {
                // KeepRange is saved under the property group; each stick is serialized as
                // dateRangeStick_0, _1 and so on into the hidden group.
                System.Collections.ArrayList properties = new System.Collections.ArrayList();
                ChartStyles.PropertyItem prop = new ChartStyles.PropertyItem( namePrefix + ".KeepRange", keepRange,
                    4, propertyGroup );
                properties.Add( prop );
                for ( int i = 0; i < dateRangeSticks.Count; i++ )
                {
                    prop = new ChartStyles.PropertyItem( namePrefix + ".dateRangeStick_" + i, ( SettingsSerializer.Serialize( dateRangeSticks[i] ) ), 3, "property.hidden" );
                    properties.Add( prop );
                }
                return properties;
            }
        }

        public void callBack( System.Collections.ArrayList properties )
        {
            // KeepRange is changed only when the stored value is a bool.
            ChartStyles.PropertyItem prop = ChartStyles.PropertyItem.Find( properties, namePrefix + ".KeepRange" );
            if ( prop != null && prop.Value is bool )
                keepRange = (bool)prop.Value;

            // On first load up to two sticks are read and appended; later loads only replace
            // existing sticks by index and never add or remove any.
            bool firstLoad = dateRangeSticks.Count == 0;//первая загрузка
            for ( int i = 0; i < ( firstLoad == true ? 2 : dateRangeSticks.Count ); i++ )
            {
                prop = ChartStyles.PropertyItem.Find( properties, namePrefix + ".dateRangeStick_" + i );
                if ( prop != null )
                {
                    DateRangeStick value = SettingsSerializer.Deserialize<DateRangeStick>( prop.Value.ToString() );
                    // Missing or undeserializable entries are skipped, so a first load may leave
                    // fewer than two sticks and TryGetRange then fails.
                    if ( value != null )
                    {
                        if ( firstLoad )
                            dateRangeSticks.Add( value );
                        else
                            dateRangeSticks[ i ] = value;
                    }
                }
            }
        }

        #region Fields

        protected internal SolidBrush brush;
        protected internal Color color;
        protected internal System.Collections.Generic.List<DateRangeStick> dateRangeSticks;
        protected internal bool fff;
        /// <summary>The range's sticks (start and end).</summary>
        public System.Collections.Generic.List<DateRangeStick> Sticks { get => dateRangeSticks; set => dateRangeSticks = value; }
        /// <summary>The range is set: both its sticks stand at a time (a range not set yet gets the default one).</summary>
        public bool IsDefault => dateRangeSticks.Count == 2 && dateRangeSticks[0].Data != 0 && dateRangeSticks[1].Data != 0;
        protected internal bool keepRange;
        protected internal string namePrefix;
        /// <summary>The range is kept when the chart changes (its KeepRange setting), and the prefix of its settings' names.</summary>
        public bool KeepRange => keepRange;
        public string PropertyPrefix => namePrefix;
        protected internal Pen pen;
        protected internal string propertyGroup;

        #endregion
    }
}
