/*
 * Holds the support types for script-driven chart indicators and a host that lets scripts reach
 * platform functions. IndicatorCallKey reduces an indicator call to hash values. TwoLineSeries,
 * BarColorMap and ChartGraphics keep values, colors and drawing markers keyed by bar offset.
 * MainPriceIndicator and ValueIndicator write one value into the last slot of their single line on
 * each quote. The callback handlers wrap a delegate so that only the first order result reaches
 * it. VendorScriptProxy finds script calls by the hash of the function name, switches data and
 * quote caches when VendorName is set, and routes script messages according to the sender's mode.
 */
namespace Indicators {
	/// <summary>
	/// Records an indicator call as hashes of its name and arguments, plus either an instrument
	/// hash and period or a source array. This way calls can be compared without holding the
	/// argument objects. Dispose drops only the indicator and array references.
	/// </summary>
	public class IndicatorCallKey : System.IDisposable {
		public IScriptItem Indicator;
		public int InstrumentHash;
		public int NameHash;
		public int Period;
		public Runtime.Script.IArray Array;
		public int[] ArgumentHashes;
		public IndicatorCallKey( IScriptItem ind, LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription, string name, int period, int offset, object[] args ) {
			Indicator = ind;
			// A null instrument hashes to -1, the same marker used below for null arguments.
			InstrumentHash = ( instrumentDescription != null ) ? instrumentDescription.GetHashCode() : -1;
			NameHash = name.GetHashCode();
			Period = period;
			// The hash array has args.Length + offset slots, and slot i reads args[i]. With offset
			// 0 and args {14, null}, the hashes are {14, -1}, because a boxed int hashes to its
			// own value.
			int num = args.Length + offset;
			ArgumentHashes = new int[num];
			for ( int i = 0; i < num; i++ ) {
				ArgumentHashes[i] = ( ( args[i] != null ) ? args[i].GetHashCode() : -1 );
			}
		}
		/// <summary>
		/// Array-based variant: it keeps the source array instead of an instrument and period, so
		/// InstrumentHash and Period stay at their default 0.
		/// </summary>
		public IndicatorCallKey( IScriptItem ind, Runtime.Script.IArray array, string name, int offset, object[] args ) {
			Indicator = ind;
			NameHash = name.GetHashCode();
			Array = array;
			int num = args.Length + offset;
			ArgumentHashes = new int[num];
			for ( int i = 0; i < num; i++ ) {
				ArgumentHashes[i] = ( ( args[i] != null ) ? args[i].GetHashCode() : -1 );
			}
		}
		/// <summary>
		/// Only the object references are cleared; the hash fields keep their values.
		/// </summary>
		public void Dispose() {
			Indicator = null;
			Array = null;
		}
	}
	/// <summary>
	/// Two vectors created with the same initial size and filled in lockstep by AddValue. The
	/// colors, gradient method and weight are stored next to them and exposed through plain
	/// properties.
	/// </summary>
	public class TwoLineSeries : TradeHistory.IVectorCollection {
		public const int StyleNone = 0;
		public const int StyleSingle = 1;
		public const int StyleDouble = 2;
		private int firstLineColor;
		private int secondLineColor;
		private int gradientMethod;
		private double weight;
		private TradeHistory.VectorBase[] lines;
		public int FirstLineColor {
			get {
				return firstLineColor;
			}
			set {
				firstLineColor = value;
			}
		}
		public int SecondLineColor {
			get {
				return secondLineColor;
			}
			set {
				secondLineColor = value;
			}
		}
		public int GradientMethod {
			get {
				return gradientMethod;
			}
			set {
				gradientMethod = value;
			}
		}
		public double Weight {
			get {
				return weight;
			}
			set {
				weight = value;
			}
		}
		/// <summary>
		/// The same value goes to both vectors, so after each call both lines have grown by one
		/// element.
		/// </summary>
		public void AddValue( double value ) {
			lines[0].Add( value );
			lines[1].Add( value );
		}
		/// <summary>
		/// The getter reads only the first vector's Offset. The setter writes the value to both
		/// vectors, which keeps the two lines aligned.
		/// </summary>
		public int Capacity {
			get {
				return lines[0].Offset;
			}
			set {
				lines[0].Offset = ( lines[1].Offset = value );
			}
		}
		/// <summary>
		/// This lock object is handed out through AccessSync so that callers can coordinate access.
		/// No member of this class takes the lock itself.
		/// </summary>
		private object accessSync = new object();
		public TwoLineSeries( int count, int firstLineColor, int secondLineColor, int gradientMethod ) {
			this.firstLineColor = firstLineColor;
			this.secondLineColor = secondLineColor;
			this.gradientMethod = gradientMethod;
			// There are always exactly two vectors, so Length is 2 and the only valid indexes are
			// 0 and 1.
			lines = new TradeHistory.VectorBase[2];
			lines[0] = new TradeHistory.VectorBase( count );
			lines[1] = new TradeHistory.VectorBase( count );
		}
		/// <summary>
		/// An index outside 0..1 throws IndexOutOfRangeException from the underlying array.
		/// </summary>
		public TradeHistory.IDoubleVector this[int index] {
			get {
				return lines[index];
			}
			set {
			}
		}
		public int Length {
			get {
				return lines.Length;
			}
		}
		public object AccessSync {
			get {
				return accessSync;
			}
		}
	}
	/// <summary>
	/// A sparse map from bar offset to color, plus a counter that callers advance with Increment.
	/// The counter is separate from the number of colors stored.
	/// </summary>
	public class BarColorMap {
		private int count;
		public void Increment() {
			this.count++;
		}
		/// <summary>
		/// Reset empties the colors and zeroes the counter. ClearColors below empties the colors
		/// but leaves the counter unchanged.
		/// </summary>
		public void Reset() {
			this.colors.Clear();
			this.count = 0;
		}
		/// <summary>
		/// Assigning through the dictionary indexer overwrites any color already stored for the
		/// offset instead of throwing on a duplicate.
		/// </summary>
		public void SetColor( int offset, System.Drawing.Color color ) {
			this.colors[offset] = color;
		}
		/// <summary>
		/// Returns false when the offset had no color, and leaves the map unchanged in that case.
		/// </summary>
		public bool RemoveColor( int offset ) {
			return this.colors.Remove( offset );
		}
		public void ClearColors() {
			this.colors.Clear();
		}
		public int Count {
			get {
				return this.count;
			}
		}
		/// <summary>
		/// IndexerName makes the indexer appear as a property named Colors to languages that see
		/// indexers by name. Offsets without a stored color read as Color.Empty rather than
		/// throwing.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName( "Colors" )]
		public System.Drawing.Color this[int index] {
			get {
				System.Drawing.Color result;
				if ( !this.colors.TryGetValue( index, out result ) ) {
					return System.Drawing.Color.Empty;
				}
				return result;
			}
		}
		private System.Collections.Generic.Dictionary<int, System.Drawing.Color> colors = new System.Collections.Generic.Dictionary<int, System.Drawing.Color>();
	}
	/// <summary>
	/// Stores drawing elements per bar offset in six dictionaries. Each offset holds at most one
	/// bar color pair, but any number of figures, paths, images, texts and lines, kept in the order
	/// they were added. Version is a counter that callers advance with IncrementVersion. Reset
	/// zeroes it and empties every store, while ClearAll empties the stores and keeps the version.
	/// </summary>
	public class ChartGraphics {
		private int version;
		public void IncrementVersion() {
			this.version++;
		}
		public int Version {
			get {
				return this.version;
			}
		}
		/// <summary>
		/// True as soon as any of the six dictionaries holds at least one offset key.
		/// </summary>
		public bool HasElements {
			get {
				return this.bars.Count > 0 || this.figures.Count > 0 || this.paths.Count > 0 || this.images.Count > 0 || this.texts.Count > 0 || this.lines.Count > 0;
			}
		}
		public void Reset() {
			this.version = 0;
			this.ClearAll();
		}
		internal void ClearAll() {
			this.bars.Clear();
			this.figures.Clear();
			this.paths.Clear();
			this.images.Clear();
			this.texts.Clear();
			this.lines.Clear();
		}
		/// <summary>
		/// Removes every element kind at each offset from fromOffset to toOffset inclusive. For
		/// example, (3, 5) clears offsets 3, 4 and 5. When fromOffset is greater than toOffset,
		/// nothing is removed. Cost grows with the width of the range, not with the number of
		/// stored offsets.
		/// </summary>
		public void RemoveRange( int fromOffset, int toOffset ) {
			for ( int i = fromOffset; i <= toOffset; i++ ) {
				this.bars.Remove( i );
				this.figures.Remove( i );
				this.paths.Remove( i );
				this.images.Remove( i );
				this.texts.Remove( i );
				this.lines.Remove( i );
			}
		}
		/// <summary>
		/// A bar at an offset replaces any earlier bar there, unlike the list-based kinds below,
		/// which accumulate.
		/// </summary>
		public void AddBar( System.Drawing.Color barColor, System.Drawing.Color wickColor, int offset ) {
			this.bars[offset] = new BarColorPair {
				BarColor = barColor,
				WickColor = wickColor
			};
		}
		public void AddFigure( RuntimeStage primitiveFigure, System.Drawing.Color figureColor, double value, int offset ) {
			System.Collections.Generic.List<PrimitiveFigureMarker> list;
			// The list is created on the first use of an offset, then the marker is appended.
			// Repeated calls at the same offset therefore stack markers in call order.
			if ( !this.figures.TryGetValue( offset, out list ) ) {
				this.figures[offset] = ( list = new System.Collections.Generic.List<PrimitiveFigureMarker>() );
			}
			list.Add( new PrimitiveFigureMarker {
				Figure = primitiveFigure,
				FigureColor = figureColor,
				Value = value
			} );
		}
		public void AddPath( System.Drawing.Drawing2D.GraphicsPath graphicsPath, System.Drawing.Color graphicsPathColor, double value, int offset ) {
			System.Collections.Generic.List<PathMarker> list;
			if ( !this.paths.TryGetValue( offset, out list ) ) {
				this.paths[offset] = ( list = new System.Collections.Generic.List<PathMarker>() );
			}
			list.Add( new PathMarker {
				Path = graphicsPath,
				PathColor = graphicsPathColor,
				Value = value
			} );
		}
		public void AddImage( System.Drawing.Image image, double value, int offset ) {
			System.Collections.Generic.List<ImageMarker> list;
			if ( !this.images.TryGetValue( offset, out list ) ) {
				this.images[offset] = ( list = new System.Collections.Generic.List<ImageMarker>() );
			}
			list.Add( new ImageMarker {
				Image = image,
				Value = value
			} );
		}
		public void AddText( string text, System.Drawing.Font font, System.Drawing.Color foreColor, System.Drawing.Color backColor, double value, int offset ) {
			System.Collections.Generic.List<TextMarker> list;
			if ( !this.texts.TryGetValue( offset, out list ) ) {
				this.texts[offset] = ( list = new System.Collections.Generic.List<TextMarker>() );
			}
			list.Add( new TextMarker {
				Text = text,
				Font = font,
				ForeColor = foreColor,
				BackColor = backColor,
				Value = value
			} );
		}
		public void AddLine( System.Drawing.Color lineColor, double value, int offset ) {
			System.Collections.Generic.List<LineMarker> list;
			if ( !this.lines.TryGetValue( offset, out list ) ) {
				this.lines[offset] = ( list = new System.Collections.Generic.List<LineMarker>() );
			}
			list.Add( new LineMarker {
				LineColor = lineColor,
				Value = value
			} );
		}
		/// <summary>
		/// BarColorPair is a class, so an offset with no bar returns null.
		/// </summary>
		public BarColorPair GetBar( int offset ) {
			BarColorPair result;
			this.bars.TryGetValue( offset, out result );
			return result;
		}
		/// <summary>
		/// Returns the stored list itself, so changes made by the caller change what is kept here.
		/// Returns null when the offset has no figures; the other getters below behave the same
		/// way.
		/// </summary>
		public System.Collections.Generic.List<PrimitiveFigureMarker> GetFigures( int offset ) {
			System.Collections.Generic.List<PrimitiveFigureMarker> result;
			this.figures.TryGetValue( offset, out result );
			return result;
		}
		public System.Collections.Generic.List<PathMarker> GetPaths( int offset ) {
			System.Collections.Generic.List<PathMarker> result;
			this.paths.TryGetValue( offset, out result );
			return result;
		}
		public System.Collections.Generic.List<ImageMarker> GetImages( int offset ) {
			System.Collections.Generic.List<ImageMarker> result;
			this.images.TryGetValue( offset, out result );
			return result;
		}
		public System.Collections.Generic.List<TextMarker> GetTexts( int offset ) {
			System.Collections.Generic.List<TextMarker> result;
			this.texts.TryGetValue( offset, out result );
			return result;
		}
		public System.Collections.Generic.List<LineMarker> GetLines( int offset ) {
			System.Collections.Generic.List<LineMarker> result;
			this.lines.TryGetValue( offset, out result );
			return result;
		}
		private System.Collections.Generic.Dictionary<int, BarColorPair> bars = new System.Collections.Generic.Dictionary<int, BarColorPair>();
		private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<PrimitiveFigureMarker>> figures = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<PrimitiveFigureMarker>>();
		private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<PathMarker>> paths = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<PathMarker>>();
		private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ImageMarker>> images = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ImageMarker>>();
		private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<TextMarker>> texts = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<TextMarker>>();
		private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LineMarker>> lines = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LineMarker>>();
	}
	public class BarColorPair {
		public System.Drawing.Color BarColor;
		public System.Drawing.Color WickColor;
	}
	/// <summary>
	/// Holds a figure kind, color and value. GetSymbol maps the kind to a one-character glyph for
	/// drawing as text, and kinds without a case get the literal "Empty".
	/// </summary>
	public class PrimitiveFigureMarker {
		private const string SymbolDown = "▼";
		private const string SymbolUp = "▲";
		private const string SymbolDiamond = "◆";
		private const string SymbolBar = "▬";
		private const string SymbolCircle = "⬤";
		private const string SymbolEmpty = "Empty";
		public RuntimeStage Figure;
		public System.Drawing.Color FigureColor;
		public double Value;
		public string GetSymbol() {
			switch ( this.Figure ) {
			case RuntimeStage.Line:
				return "▬";
			case RuntimeStage.Circle:
				return "⬤";
			case RuntimeStage.Diamond:
				return "◆";
			case RuntimeStage.UpArrow:
				return "▲";
			case RuntimeStage.DownArrow:
				return "▼";
			default:
				return "Empty";
			}
		}
	}
	public class PathMarker {
		public System.Drawing.Drawing2D.GraphicsPath Path;
		public System.Drawing.Color PathColor;
		public double Value;
	}
	public class ImageMarker {
		public System.Drawing.Image Image;
		public double Value;
	}
	public class TextMarker {
		public string Text;
		public System.Drawing.Font Font;
		public System.Drawing.Color ForeColor;
		public System.Drawing.Color BackColor;
		public double Value;
	}
	public class LineMarker {
		public System.Drawing.Color LineColor;
		public double Value;
	}
	/// <summary>
	/// Single-line indicator that, on each quote, copies the last value of the linked collection's
	/// series at index 2 into its own last slot.
	/// </summary>
	public class MainPriceIndicator : ScriptIndicator {
		public MainPriceIndicator() {
			base.LinesCount = 1;
		}
		public override string[] LineNames {
			get {
				return new string[] {
					"Price"
				};
			}
		}
		/// <summary>
		/// The line count is pinned at 1: the getter returns 1, and the setter writes 1 to the base
		/// whatever value it receives.
		/// </summary>
		public override int LinesCount {
			get {
				return 1;
			}
			set {
				base.LinesCount = 1;
			}
		}
		/// <summary>
		/// Only "Update" is reported as invokable.
		/// </summary>
		public override bool IsInvokatible( string funcName ) {
			return funcName == "Update";
		}
		/// <summary>
		/// Does nothing when there is no linked collection or its series at index 2 is empty.
		/// Otherwise, for a 100-element series, element 99 is written to Data[0] at its last index.
		/// Data[0] must hold at least one element, since index Length - 1 is written.
		/// </summary>
		public override void OnQuote( Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false ) {
			TradeHistory.IVectorCollection linkedIndicator = this.LinkedIndicator;
			if ( linkedIndicator != null ) {
				int priceSeriesLength = linkedIndicator[2].Length;
				if ( priceSeriesLength > 0 ) {
					int dataLength = this.Data[0].Length;
					this.Data[0][dataLength - 1] = linkedIndicator[2][priceSeriesLength - 1];
				}
			}
		}
		/// <summary>
		/// The name is fixed, and assignments to it are ignored.
		/// </summary>
		public override string Name {
			get {
				return "$$MainPriceIndicator$$";
			}
			set {
			}
		}
		public override void callBack( System.Collections.ArrayList properties ) {
		}
		/// <summary>
		/// A new empty list is returned on every read, so this indicator exposes no editable
		/// properties. callBack accepts property lists and ignores them.
		/// </summary>
		public override System.Collections.ArrayList Properties {
			get {
				return new System.Collections.ArrayList();
			}
		}
	}
	/// <summary>
	/// Single-line indicator that writes a constant value into the last slot of its line on each
	/// quote.
	/// </summary>
	public class ValueIndicator : ScriptIndicator {
		private double value;
		public ValueIndicator() {
			base.LinesCount = 1;
			this.value = 0.0;
		}
		/// <summary>
		/// Chains to the parameterless constructor first, so the line count is set before the given
		/// value replaces 0.0.
		/// </summary>
		public ValueIndicator( double value ) : this() {
			this.value = value;
		}
		public override string[] LineNames {
			get {
				return new string[] {
					"Value"
				};
			}
		}
		public override int LinesCount {
			get {
				return 1;
			}
			set {
				base.LinesCount = 1;
			}
		}
		public double Value {
			get {
				return this.value;
			}
			// Setting Value calls Refresh(false), which pushes the new constant out at once.
			// callBack writes the field directly and does not refresh.
			set {
				this.value = value;
				this.Refresh( false );
			}
		}
		public override bool IsInvokatible( string funcName ) {
			return funcName == "Update";
		}
		/// <summary>
		/// Data[0] must be non-empty, because index Length - 1 is written.
		/// </summary>
		public override void OnQuote( Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false ) {
			int dataLength = this.Data[0].Length;
			this.Data[0][dataLength - 1] = this.value;
		}
		public override string Name {
			get {
				return "$$ValueIndicator$$";
			}
			set {
			}
		}
		/// <summary>
		/// Looks the value up under the key "Value " with its trailing space, which must match the
		/// name used in Properties. The cast throws if the stored value is not a boxed double.
		/// </summary>
		public override void callBack( System.Collections.ArrayList properties ) {
			this.value = (double)Charting.DynProperty.GetValue( properties, "Value " );
		}
		public override System.Collections.ArrayList Properties {
			get {
				System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
				// The name here is the key that callBack reads back, so the two must change
				// together.
				Charting.DynProperty property = new Charting.DynProperty( "Value ", this.value, 1, "property.appearance" );
				arrayList.Add( property );
				return arrayList;
			}
		}
	}
	/// <summary>
	/// Chart host that stands in when no real chart is available. Queries return empty colors,
	/// zeros, null, false or new empty collections, except WindowIsVisible, which returns true.
	/// Setters and drawing commands do nothing.
	/// </summary>
	internal class NullChartStub : Charting.IChartHost {
		private Charting.ChartPaintHandler paintChart;
		public bool AllowSynchronizedDrawings {
			get {
				return false;
			}
		}
		public System.Drawing.Color BackgroundColor {
			get {
				return System.Drawing.Color.Empty;
			}
			set {
			}
		}
		public System.Drawing.Color ForegroundColor {
			get {
				return System.Drawing.Color.Empty;
			}
			set {
			}
		}
		public int BarsWidth {
			get {
				return 0;
			}
		}
		public System.Drawing.Color BullishBarColor {
			get {
				return System.Drawing.Color.Empty;
			}
			set {
			}
		}
		public System.Drawing.Color BearishBarColor {
			get {
				return System.Drawing.Color.Empty;
			}
			set {
			}
		}
		public long ChartID {
			get {
				return 0L;
			}
		}
		public int DataExtenderAmount {
			get {
				return 0;
			}
		}
		public bool Disposed {
			get {
				return false;
			}
		}
		public bool GridHorizontalLineVisible {
			get {
				return false;
			}
			set {
			}
		}
		public bool GridVerticalLineVisible {
			get {
				return false;
			}
			set {
			}
		}
		public System.Collections.ArrayList Indicators {
			get {
				return new System.Collections.ArrayList();
			}
		}
		public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentName {
			get {
				return null;
			}
		}
		public int Period {
			get {
				return 0;
			}
			set {
			}
		}
		public LorbeVik.Cache.Instruments.InstrumentDescription Symbol {
			get {
				return null;
			}
		}
		public int VisibleBarsCount {
			get {
				return 0;
			}
		}
		public int VisibleBarsOffset {
			get {
				return 0;
			}
		}
		public int ChartHistoryType {
			get {
				return 0;
			}
		}
		public System.Collections.ArrayList Windows {
			get {
				return new System.Collections.ArrayList();
			}
		}
		/// <summary>
		/// Handlers are combined in a lock-free loop. If another thread replaced the delegate
		/// between the read and CompareExchange, the loop retries with the newer value, so
		/// concurrent subscriptions are not lost. The remove accessor and the static events of
		/// VendorScriptProxy follow the same pattern.
		/// </summary>
		public event Charting.ChartPaintHandler OnPaintChart {
			add {
				Charting.ChartPaintHandler current = this.paintChart;
				Charting.ChartPaintHandler previous;
				do {
					previous = current;
					Charting.ChartPaintHandler combined = ( Charting.ChartPaintHandler ) System.Delegate.Combine( previous, value );
					current = System.Threading.Interlocked.CompareExchange<Charting.ChartPaintHandler>( ref this.paintChart, combined, previous );
				} while ( current != previous );
			}
			remove {
				Charting.ChartPaintHandler current = this.paintChart;
				Charting.ChartPaintHandler previous;
				do {
					previous = current;
					Charting.ChartPaintHandler combined = ( Charting.ChartPaintHandler ) System.Delegate.Remove( previous, value );
					current = System.Threading.Interlocked.CompareExchange<Charting.ChartPaintHandler>( ref this.paintChart, combined, previous );
				} while ( current != previous );
			}
		}
		public void addIndicator( IndicatorBase newIndicator ) {
		}
		public void addIndicator( ScriptIndicator newIndicator ) {
		}
		public int BarsToRight() {
			return 0;
		}
		public double[] GetAbsolutelyCoord( double x, double y, int wn ) {
			return null;
		}
		public com.TalnoNor.Trading.cache.Account getAccount() {
			return null;
		}
		public int GetBarIndex( int displayIndex ) {
			return 0;
		}
		public System.Drawing.PointF GetChartPoint( System.DateTime time, double price, int windowNumber, bool allowIntrabar ) {
			return System.Drawing.PointF.Empty;
		}
		public void GetGridHorizontalLineSettings( Runtime.Script.Charts.LineSettings priceLine ) {
		}
		public void GetGridVerticalLineSettings( Runtime.Script.Charts.LineSettings timeLine ) {
		}
		public System.Drawing.Point PointToClient( System.Drawing.Point p ) {
			return System.Drawing.Point.Empty;
		}
		public System.Drawing.Point PointToScreen( System.Drawing.Point p ) {
			return System.Drawing.Point.Empty;
		}
		public void SetGridHorizontalLineSettings( Runtime.Script.Charts.LineSettings priceLine ) {
		}
		public void SetGridVerticalLineSettings( Runtime.Script.Charts.LineSettings timeLine ) {
		}
		public int WindowBarsPerChart() {
			return 0;
		}
		public int WindowBarsTotal() {
			return 0;
		}
		public int WindowFind( ScriptIndicator sender, string name ) {
			return 0;
		}
		public int[] WindowsFind( string name ) {
			return new int[0];
		}
		public int WindowFirstVisibleBar() {
			return 0;
		}
		/// <summary>
		/// Every window index is reported as visible, whereas the other window queries report zero
		/// or empty.
		/// </summary>
		public bool WindowIsVisible( int index ) {
			return true;
		}
		public double WindowPriceMax( int index ) {
			return 0.0;
		}
		public double WindowPriceMin( int index ) {
			return 0.0;
		}
		public void WindowRedraw() {
		}
		public int WindowsTotal() {
			return 0;
		}
	}
	/// <summary>
	/// Script indicator with a public Counter field and no additional properties. Its
	/// OnInvokeException override has an empty body, so exceptions passed to it go no further from
	/// here.
	/// </summary>
	public class TableIndicator2 : ScriptIndicator {
		public int Counter;
		protected override System.Collections.ArrayList AdditionalProperties {
			get {
				return new System.Collections.ArrayList();
			}
		}
		protected override void OnInvokeException( System.Exception ex ) {
		}
	}
	/// <summary>
	/// Wraps an Action&lt;string&gt; so that only the first order result delivers its Message.
	/// Later calls return at once.
	/// </summary>
	internal class OnceCallbackHandler {
		private System.Action<string> callback;
		private bool handled;
		internal OnceCallbackHandler( System.Action<string> callback ) {
			this.callback = callback;
		}
		internal virtual void Handle( Connections.OrderResult parameter ) {
			if ( this.handled ) {
				return;
			}
			// The flag is set before the callback runs, so a callback that throws, or that calls
			// back in, still counts as handled. Exceptions from the callback are swallowed.
			this.handled = true;
			try {
				if ( this.callback != null ) {
					this.callback( parameter.Message );
				}
			}
			catch {
			}
		}
		/// <summary>
		/// Each call builds a new handler, so the once-only state belongs to the returned delegate
		/// and not to the callback.
		/// </summary>
		internal static Connections.ResultCallback Create( System.Action<string> callback ) {
			return new Connections.ResultCallback( new OnceCallbackHandler( callback ).Handle );
		}
	}
	internal class NormalizedCallbackHandler : OnceCallbackHandler {
		internal NormalizedCallbackHandler( System.Action<string> callback ) : base( callback ) {
		}
		/// <summary>
		/// Replaces the message with the order id extracted from it, and turns an empty result into
		/// "-1" before delivery. The rewrite happens on every call, because the handled check is in
		/// the base method.
		/// </summary>
		internal override void Handle( Connections.OrderResult parameter ) {
			parameter.Message = OrderExecutor.ExtractOrderId( parameter.Message );
			if ( parameter.Message == "" ) {
				parameter.Message = "-1";
			}
			base.Handle( parameter );
		}
		internal static Connections.ResultCallback Create2( System.Action<string> callback ) {
			return new Connections.ResultCallback( new NormalizedCallbackHandler( callback ).Handle );
		}
	}
	/// <summary>
	/// Same once-only pattern as OnceCallbackHandler. Here the response text is turned into a bool
	/// by OrderExecutor.TryProcessResponse against the strategy, and that bool is passed on.
	/// </summary>
	internal class BoolCallbackHandler {
		private System.Action<bool> callback;
		private OrderExecutor executor;
		private CustomColumnFactory strategy;
		private bool handled;
		internal BoolCallbackHandler( OrderExecutor executor, CustomColumnFactory strat, System.Action<bool> callback ) {
			this.executor = executor;
			this.callback = callback;
			this.strategy = strat;
		}
		internal void Handle( Connections.OrderResult parameter ) {
			if ( this.handled ) {
				return;
			}
			// With a null callback the handler is marked handled and returns without parsing the
			// response. Parse or callback exceptions are swallowed.
			this.handled = true;
			if ( this.callback == null ) {
				return;
			}
			try {
				bool arg = OrderExecutor.TryProcessResponse( parameter.Message, this.strategy );
				this.callback( arg );
			}
			catch {
			}
		}
		internal static Connections.ResultCallback Create( OrderExecutor executor, CustomColumnFactory strat, System.Action<bool> callback ) {
			return new Connections.ResultCallback( new BoolCallbackHandler( executor, strat, callback ).Handle );
		}
	}
	/// <summary>
	/// Script host that dispatches script calls, property reads and property writes to platform
	/// functions bound at construction. Data and quote caches follow the selected vendor. The
	/// static events receive the messages routed by RouteMessage and RouteStrategyMessage.
	/// </summary>
	public class VendorScriptProxy : System.MarshalByRefObject, Scripting2.IScriptHost, Scripting2.IScriptPropertyAccess, System.IDisposable {
		public delegate void NotificationHandler( string name, string message );
		private TradeHistory.TradeApplication app;
		private TradeHistory.TradingDataManager dataManager;
		private string vendorName;
		private TradeHistory.DataCache2 dataCache;
		private TradeHistory.QuoteCache quoteCache;
		private ScriptIndicator currentSender;
		private CustomColumnFactory currentStrategy;
		private TradeHistory.ClientSettings settings;
		/// <summary>
		/// Keyed by string.GetHashCode of the function name. InvokeFunction matches on the hash
		/// alone and never compares the names themselves.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, cr.ScriptFunction> functions;
		/// <summary>
		/// These statics are shared by all instances. The XML documents are filled by the first
		/// construction, and emptyArgs is reassigned by every constructor.
		/// </summary>
		private static object[] emptyArgs;
		private static System.Xml.XmlDocument functionsXml;
		private static System.Xml.XmlDocument dataareaXml;
		private static ScriptPrintHandler globalMessage;
		private static VendorScriptProxy.NotificationHandler notification;
		private static ScriptPrintHandler strategyMessage;
		private System.Collections.Hashtable propertyCache;
		private System.Collections.Hashtable valueCache;
		public static System.Action<CustomColumnFactory> StrategyCallback;
		private com.TalnoNor.Trading.cache.Account account;
		private System.Collections.Generic.Dictionary<int, int> counters;
		public TradeHistory.TradeApplication App {
			get {
				return this.app;
			}
		}
		internal TradeHistory.TradingDataManager DataSource {
			get {
				return this.dataManager;
			}
			set {
				this.dataManager = value;
			}
		}
		/// <summary>
		/// The setter needs a non-null dataManager. A cache is replaced only when the lookup
		/// returns one, so an unknown vendor keeps the previous caches. The quote cache is looked
		/// up by the data cache's route name when a data cache exists, and by the vendor name
		/// otherwise. Aliases are cleared on every assignment.
		/// </summary>
		internal string VendorName {
			get {
				return this.vendorName;
			}
			set {
				this.vendorName = value;
				TradeHistory.DataCache2 cache = this.dataManager.GetDataCache( this.vendorName );
				if ( cache != null ) {
					this.dataCache = cache;
				}
				string routeName = ( this.dataCache != null ) ? this.dataCache.RouteName : this.vendorName;
				TradeHistory.QuoteCache quotes = this.dataManager.GetQuoteCache( routeName );
				if ( quotes != null ) {
					this.quoteCache = quotes;
				}
				this.vendorAliases.Clear();
			}
		}
		/// <summary>
		/// Returns null until a data cache is known.
		/// </summary>
		internal OrderExecutor Executor {
			get {
				if ( this.dataCache == null ) {
					return null;
				}
				return this.dataCache.ConnectionManager;
			}
		}
		/// <summary>
		/// currentStrategy becomes the sender when the sender is a CustomColumnFactory, and null
		/// otherwise.
		/// </summary>
		internal void SetSender( ScriptIndicator sender ) {
			this.currentSender = sender;
			this.currentStrategy = ( sender as CustomColumnFactory );
		}
		/// <summary>
		/// Starting at -1 makes the first UpdateProfitIfChanged call recompute profit, unless the
		/// summed count happens to be -1.
		/// </summary>
		private int lastMessageCount = -1;
		private System.Collections.Generic.Dictionary<string, string> vendorAliases = new System.Collections.Generic.Dictionary<string, string>();
		/// <summary>
		/// The first construction creates the bindings and fills the static XML documents through
		/// ref. Later instances only refresh the bindings against themselves, while functionsXml
		/// stays non-null.
		/// </summary>
		public VendorScriptProxy() {
			if ( VendorScriptProxy.functionsXml == null ) {
				this.functions = Bytecode.PlatformFunctionAttribute.CreateBindings( this, ref VendorScriptProxy.functionsXml, ref VendorScriptProxy.dataareaXml );
			} else {
				this.functions = Bytecode.PlatformFunctionAttribute.RefreshBindings( this );
			}
			// When TradeApplication.Instance is null, settings and dataManager stay null. The
			// VendorName setter then cannot be used.
			this.app = TradeHistory.TradeApplication.Instance;
			if ( this.app != null ) {
				this.settings = this.app.Session;
				this.dataManager = this.app.TradeManager;
			}
			this.propertyCache = new System.Collections.Hashtable();
			this.valueCache = new System.Collections.Hashtable();
			this.counters = new System.Collections.Generic.Dictionary<int, int>();
			VendorScriptProxy.emptyArgs = new object[] {
				0,
				0,
				0,
				0
			};
		}
		/// <summary>
		/// Replaces the singleton application with the given one, which must be non-null. The
		/// manager's default data and active quote caches are selected.
		/// </summary>
		public VendorScriptProxy( TradeHistory.TradeApplication app ) : this() {
			this.app = app;
			this.dataManager = app.TradeManager;
			this.dataCache = this.dataManager.DCache;
			this.quoteCache = this.dataManager.ActiveCache;
		}
		/// <summary>
		/// Construction order is parameterless, then application, then the VendorName setter, which
		/// can swap in the vendor's own caches.
		/// </summary>
		public VendorScriptProxy( TradeHistory.TradeApplication app, string vendorName ) : this( app ) {
			this.VendorName = vendorName;
		}
		/// <summary>
		/// Returning null gives this remoting object an unlimited lease, so it is not collected on
		/// lease expiry.
		/// </summary>
		public override object InitializeLifetimeService() {
			return null;
		}
		/// <summary>
		/// Returns null when no function is bound to the hash of methodName. With a current sender,
		/// the call is bracketed by Begin and End profile calls under the same name.
		/// </summary>
		private object InvokeFunction( string methodName, object[] args ) {
			cr.ScriptFunction function;
			if ( this.functions.TryGetValue( methodName.GetHashCode(), out function ) ) {
				if ( this.currentSender != null ) {
					this.currentSender.BeginFunctionProfile( methodName );
					object result = function.Invoke( args );
					this.currentSender.EndFunctionProfile( methodName );
					return result;
				}
				return function.Invoke( args );
			}
			return null;
		}
		/// <summary>
		/// A property read becomes a call to "get_" + key; for example, key Balance calls
		/// get_Balance. The shared four-zero argument array is passed.
		/// </summary>
		public object GetProperty( ProjectModel.ErrorReporter sender, string key ) {
			return this.InvokeFunction( "get_" + key, VendorScriptProxy.emptyArgs );
		}
		/// <summary>
		/// A property write becomes a call to "set_" + key with the value as its only argument.
		/// </summary>
		public void SetProperty( ProjectModel.ErrorReporter sender, string key, object value ) {
			this.InvokeFunction( "set_" + key, new object[] {
				value
			} );
		}
		public object Invoke( ProjectModel.ErrorReporter sender, string orderName, object[] args ) {
			return this.InvokeFunction( orderName, args );
		}
		public System.Xml.XmlDocument FunctionsXML {
			get {
				return VendorScriptProxy.functionsXml;
			}
		}
		public System.Xml.XmlDocument DataareaXML {
			get {
				return VendorScriptProxy.dataareaXml;
			}
		}
		/// <summary>
		/// Switches to the given vendor for one read. The finally block restores the previous
		/// vendor even if the read throws. Each switch reruns the cache lookups and clears the
		/// aliases.
		/// </summary>
		public object GetPropertyForVendor( string vendorName, ProjectModel.ErrorReporter sender, string key ) {
			string previousVendor = this.VendorName;
			this.VendorName = vendorName;
			try {
				return this.GetProperty( sender, key );
			}
			finally {
				this.VendorName = previousVendor;
			}
		}
		public void SetPropertyForVendor( string vendorName, ProjectModel.ErrorReporter sender, string key, object value ) {
			string previousVendor = this.VendorName;
			this.VendorName = vendorName;
			this.SetProperty( sender, key, value );
			this.VendorName = previousVendor;
		}
		public object InvokeForVendor( string vendorName, ProjectModel.ErrorReporter sender, string orderName, object[] args ) {
			string previousVendor = this.VendorName;
			this.VendorName = vendorName;
			object result = this.Invoke( sender, orderName, args );
			this.VendorName = previousVendor;
			return result;
		}
		public static event ScriptPrintHandler GlobalMessage {
			add {
				ScriptPrintHandler current = VendorScriptProxy.globalMessage;
				ScriptPrintHandler previous;
				ScriptPrintHandler combined;
				do {
					previous = current;
					combined = ( ScriptPrintHandler ) System.Delegate.Combine( previous, value );
					current = System.Threading.Interlocked.CompareExchange<ScriptPrintHandler>( ref VendorScriptProxy.globalMessage, combined, previous );
				}
				while ( current != previous );
			}
			remove {
				ScriptPrintHandler current = VendorScriptProxy.globalMessage;
				ScriptPrintHandler previous;
				ScriptPrintHandler combined;
				do {
					previous = current;
					combined = ( ScriptPrintHandler ) System.Delegate.Remove( previous, value );
					current = System.Threading.Interlocked.CompareExchange<ScriptPrintHandler>( ref VendorScriptProxy.globalMessage, combined, previous );
				}
				while ( current != previous );
			}
		}
		public static event VendorScriptProxy.NotificationHandler Notification {
			add {
				VendorScriptProxy.NotificationHandler current = VendorScriptProxy.notification;
				VendorScriptProxy.NotificationHandler previous;
				VendorScriptProxy.NotificationHandler combined;
				do {
					previous = current;
					combined = ( VendorScriptProxy.NotificationHandler ) System.Delegate.Combine( previous, value );
					current = System.Threading.Interlocked.CompareExchange<VendorScriptProxy.NotificationHandler>( ref VendorScriptProxy.notification, combined, previous );
				}
				while ( current != previous );
			}
			remove {
				VendorScriptProxy.NotificationHandler current = VendorScriptProxy.notification;
				VendorScriptProxy.NotificationHandler previous;
				VendorScriptProxy.NotificationHandler combined;
				do {
					previous = current;
					combined = ( VendorScriptProxy.NotificationHandler ) System.Delegate.Remove( previous, value );
					current = System.Threading.Interlocked.CompareExchange<VendorScriptProxy.NotificationHandler>( ref VendorScriptProxy.notification, combined, previous );
				}
				while ( current != previous );
			}
		}
		/// <summary>
		/// Null senders are ignored. In Live mode, a strategy prints the message and logs it as an
		/// alert unless Utils.IsScaled; a sender without a strategy gets a system message under its
		/// quoted name. In Debug mode, GlobalMessage is raised for strategies only when they are
		/// non-standard and enabled, and always when there is no strategy. Notification is raised
		/// for live or enabled senders in any mode.
		/// </summary>
		public static void RouteMessage( TradeHistory.TradeApplication app, ScriptIndicator sender, string message, CustomColumnFactory strat ) {
			if ( sender == null ) {
				return;
			}
			if ( sender.CurrentMode == ProjectModel.WatchKind.Live ) {
				if ( strat != null ) {
					strat.PrintMessage( message, true );
					if ( !com.TalnoNor.Trading.util.Utils.IsScaled ) {
						com.TalnoNor.Trading.util.Utils.Log( strat.Name, message, OrderTypes.QuoteField2.Alert, Trading.Orders.QuoteField.None, true );
					}
				} else if ( app != null && app.TradeManager != null ) {
					app.TradeManager.SendSystemMessage( null, "\"" + sender.Name + "\"", message );
				}
			} else if ( sender.CurrentMode == ProjectModel.WatchKind.Debug ) {
				if ( strat != null ) {
					strat.PrintMessage( message, true );
					if ( VendorScriptProxy.globalMessage != null && !strat.IsStandardFile && sender.IsEnabled ) {
						VendorScriptProxy.globalMessage( app, sender, message );
					}
				} else if ( VendorScriptProxy.globalMessage != null ) {
					VendorScriptProxy.globalMessage( app, sender, message );
				}
			}
			if ( sender.CurrentMode == ProjectModel.WatchKind.Live || sender.IsEnabled ) {
				if ( VendorScriptProxy.notification != null ) {
					VendorScriptProxy.notification( sender.Name, message );
				}
			}
		}
		public static event ScriptPrintHandler StrategyMessage {
			add {
				ScriptPrintHandler current = VendorScriptProxy.strategyMessage;
				ScriptPrintHandler previous;
				ScriptPrintHandler combined;
				do {
					previous = current;
					combined = ( ScriptPrintHandler ) System.Delegate.Combine( previous, value );
					current = System.Threading.Interlocked.CompareExchange<ScriptPrintHandler>( ref VendorScriptProxy.strategyMessage, combined, previous );
				}
				while ( current != previous );
			}
			remove {
				ScriptPrintHandler current = VendorScriptProxy.strategyMessage;
				ScriptPrintHandler previous;
				ScriptPrintHandler combined;
				do {
					previous = current;
					combined = ( ScriptPrintHandler ) System.Delegate.Remove( previous, value );
					current = System.Threading.Interlocked.CompareExchange<ScriptPrintHandler>( ref VendorScriptProxy.strategyMessage, combined, previous );
				}
				while ( current != previous );
			}
		}
		/// <summary>
		/// Like RouteMessage, but prints with the second flag false, logs as Print and raises
		/// StrategyMessage, never Notification. A live sender without a strategy is only logged. In
		/// Debug mode, a non-standard strategy raises the event when the sender is enabled or has
		/// Priority 0.
		/// </summary>
		public static void RouteStrategyMessage( TradeHistory.TradeApplication app, ScriptIndicator sender, string message, CustomColumnFactory strat ) {
			if ( sender == null ) {
				return;
			}
			if ( sender.CurrentMode == ProjectModel.WatchKind.Live ) {
				string name = sender.Name;
				if ( strat == null ) {
					com.TalnoNor.Trading.util.Utils.Log( name, message, OrderTypes.QuoteField2.Print );
					return;
				}
				strat.PrintMessage( message, false );
				if ( !com.TalnoNor.Trading.util.Utils.IsScaled ) {
					com.TalnoNor.Trading.util.Utils.Log( name, message, OrderTypes.QuoteField2.Print, Trading.Orders.QuoteField.None, true );
					return;
				}
			} else if ( sender.CurrentMode == ProjectModel.WatchKind.Debug ) {
				if ( strat != null ) {
					strat.PrintMessage( message, false );
					if ( VendorScriptProxy.strategyMessage != null && !strat.IsStandardFile && ( sender.IsEnabled || sender.Priority == 0 ) ) {
						VendorScriptProxy.strategyMessage( app, sender, message );
					}
				} else if ( VendorScriptProxy.strategyMessage != null ) {
					VendorScriptProxy.strategyMessage( app, sender, message );
				}
			}
		}
		/// <summary>
		/// Clears the property, value and counter caches but keeps the function bindings.
		/// </summary>
		internal void ResetCaches() {
			this.propertyCache.Clear();
			this.valueCache.Clear();
			this.counters.Clear();
		}
		private void UpdateProfitIfChanged() {
			// The sum of processed quotes and trade messages serves as a change marker. For
			// example, 120 + 3 = 123 recomputes profit once, and later calls skip until the sum
			// changes. This requires currentStrategy and dataCache, and OpenOrdersCache must be a
			// PositionOrderCache, or the cast throws.
			int num = this.currentStrategy.QuotesProcessed + this.currentStrategy.TradeMessages.Count;
			if ( num == this.lastMessageCount ) {
				return;
			}
			( ( TradeHistory.PositionOrderCache ) this.dataCache.OpenOrdersCache ).UpdateDefaultAccountProfit();
			this.lastMessageCount = num;
		}
		/// <summary>
		/// Resolution order is the cached account, then the current strategy's account (not
		/// cached), then a lookup by login. An empty login takes the first filtered account,
		/// otherwise the user's account is used. A null result is not cached, so the lookup repeats
		/// on the next call.
		/// </summary>
		private com.TalnoNor.Trading.cache.Account GetAccount() {
			if ( this.account != null ) {
				return this.account;
			}
			if ( this.currentStrategy != null ) {
				return this.currentStrategy.account;
			}
			string userName = this.dataCache.LoginInfo.Login;
			if ( string.IsNullOrEmpty( userName ) ) {
				System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> list = this.dataCache.AccountCache.GetFilteredAccounts(true, true, false);
				if ( list.Count > 0 ) {
					this.account = list[0];
				}
			} else {
				com.TalnoNor.Trading.cache.User user = this.dataCache.AccountCache.FindUser( userName );
				if ( user != null ) {
					this.account = user.Account;
				}
			}
			return this.account;
		}
		/// <summary>
		/// Exact, case-sensitive match against a fixed set of codes; lower-case or padded input
		/// returns false.
		/// </summary>
		private bool IsKnownCurrency( string currency ) {
			return currency == "AUD" || currency == "CAD" || currency == "CHF" || currency == "DKK" || currency == "EUR" || currency == "GBP" || currency == "JPY" || currency == "HKD" || currency == "MXN" || currency == "NOK" || currency == "NZD" || currency == "RUR" || currency == "SEK" || currency == "SGD" || currency == "TRY" || currency == "USD" || currency == "ZAR" || currency == "PLN" || currency == "XAG" || currency == "XAU";
		}
		/// <summary>
		/// Clears the caches and function bindings and drops all references, after which
		/// InvokeFunction returns null for every name. The static XML documents and event
		/// subscribers are left as they are.
		/// </summary>
		public void Dispose() {
			this.ResetCaches();
			this.functions.Clear();
			this.account = null;
			this.currentSender = null;
			this.currentStrategy = null;
			this.dataCache = null;
			this.quoteCache = null;
			this.app = null;
			this.dataManager = null;
		}
	}
}
