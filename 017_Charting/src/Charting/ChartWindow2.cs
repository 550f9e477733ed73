/*
 * Lays out one chart window and manages its vertical price range. The drawing area is split into
 * header, content, left and right price scales and docked tool space, and ContentRectangle is
 * recomputed from those widths and offsets on each read. The price range FminFloatY..FmaxFloatY
 * comes from auto-scaling over the renderers or is set directly, with pixel padding, and
 * CalcScales turns it into ScaleY. DrawChildren runs layout first and then draws the price
 * renderers and the collected price labels. Zoom moves StepY through a list of allowed steps
 * chosen by the current price format mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Localization;
using TimeUtils;
using ChartInterfaces;
using Rendering;

namespace Charting
{
	public partial class ChartWindow2 : IDisposable, IDrawable, IWindowRenderer
	{
		/// <summary>
		/// Padding in pixels added at each edge of the range; the padding methods convert it to
		/// data units.
		/// </summary>
		private double _borderOffset = 20;

		/// <summary>
		/// Calculates window header's rectangle
		/// </summary>        
		public void CalculateHeaderRectangles(out Rectangle WindowHeaderRectangle, out Rectangle collapserRectangle)
		{
			// When a left axis is present, the header starts one pixel inside it. For example, a
			// draw area at X 0 with a 50-pixel axis gives left 49, and the width is one pixel
			// wider than the content. Only non-main windows get a 20-pixel collapser at the
			// header's right end.
			if (RenderWindowHeader)
			{
				int left = DrawAreaRectangle.X + ((left_axis_width > 0) ? left_axis_width - 1 : 0);
				int top = DrawAreaRectangle.Y;
				WindowHeaderRectangle = new Rectangle(left, top, ContentRectangle.Width + 1, DEFAULT_WindowHeaderHeight);
				if (!isMainWindow)
				{
					collapserRectangle = new Rectangle(WindowHeaderRectangle.Right - 20, WindowHeaderRectangle.Y, 20, DEFAULT_WindowHeaderHeight);
					return;
				}
				collapserRectangle = Rectangle.Empty;
				return;
			}
			WindowHeaderRectangle = collapserRectangle = Rectangle.Empty;
		}

		public double BarWidth
		{
			get
			{
				// Content width divided by the zoom step; for example, 400 pixels at StepY 4 gives
				// 100.
				return ContentRectangle.Width / StepY;
			}
		}

		/// <summary>
		/// Get scaling rectangle of window. Price scale can't scale outside of this rectangle.
		/// </summary>
		public Rectangle ContentRectangle
		{
			get
			{
		
				// Each side is trimmed in turn by the axis widths, the header, the right price
				// scale and the docked-tool offsets, so changing any of them moves the content
				// area on its next read.
				return new Rectangle(DrawAreaRectangle.X + left_axis_width + toolsOffsetLeft, 
									 DrawAreaRectangle.Y + WindowHeaderHeight + toolsOffsetTop,
					                 DrawAreaRectangle.Width - left_axis_width - PriceScaleWidth - toolsOffsetLeft - toolsOffsetRight,
                                     DrawAreaRectangle.Height - WindowHeaderHeight - bottom_axis_height - toolsOffsetTop - toolsOffsetBottom);
			}
		}

		public IEnumerable<ChartElement> AllRenderers
		{
			get
			{				
				// Union drops entries that appear in both lists and yields general renderers
				// before price renderers, which sets the order for context menus, theming and
				// disposal.
				return GeneralRenderers.Union(PriceRenderers);
			}
		}

		public double ChartScale
		{
			get
			{
				return chartScale;
			}
			set
			{
				chartScale = value;
			}
		}

		/// <summary>
		/// Construct window with render logic
		/// </summary>
		/// <param name="PriceScaleRenderer">For primary priceScale</param>
		/// <param name="ToolsRenderer">For add tools</param>
		/// <param name="leftPriceScaleRenderer">For secondary priceScale</param>
		public ChartWindow2(PriceScaleRenderer2 PriceScaleRenderer, ToolManager ToolsRenderer, PriceScaleRenderer2 leftPriceScaleRenderer)
		{
			// Both bounds start at 0, so ScaleY stays 0 until a range is set. The price width
			// lists get capacity 12, which SetLinearZoomSteps uses as its entry count.
			DEFAULT_WindowHeaderHeight = 22;
			minPreError = 1;
			maxPreError = 1;
			BlockParametrs = new ChartBlockParameters();
			GeneralRenderers = new List<ChartElement>();
			PriceRenderers = new List<ChartElement>();
			chartScale = 100;
			isAutoScaled = true;
			isVisible = true;
			isEnabled = true;
			allTools = new List<ChartElement>();
			currentPriceWidths = new List<int>(12);
			floatPriceWidths = new List<int>(12);
			StepY = 4;

			// Price renderers are drawn in the order they are added: right scale, left scale, then
			// tools. The tool manager also gets a back-reference to this window.
			priceScaleRenderer = PriceScaleRenderer;
			if (PriceScaleRenderer != null)
			{
				PriceRenderers.Add(PriceScaleRenderer);
			}
			this.leftPriceScaleRenderer = leftPriceScaleRenderer;
			if (this.leftPriceScaleRenderer != null)
			{
				PriceRenderers.Add(leftPriceScaleRenderer);
			}
			toolsRenderer = ToolsRenderer;
			if (ToolsRenderer != null)
			{
				ToolsRenderer.window = this;
				PriceRenderers.Add(ToolsRenderer);
			}

			this.left_axis_width = 0;
			this.WindowHeaderHeight = 0;
			this.PriceScaleWidth = 40;
			this.bottom_axis_height = 0;
			this.FminFloatY = 0;
			this.FmaxFloatY = 0;
		}

		private void PrepareLayout(object advParams = null)
		{
			// Scales are computed before OnLayout changes header height and tool offsets, so
			// ScaleY uses the content height from before this layout pass. The layout state is
			// then reset to None.
			CalcScales();
			DrawParams par = advParams as DrawParams;
			if (par != null)
			{
				OnLayout(par.LayoutInfo);
				par.Parameters[DrawParameter.LayoutState] = LayoutState.None;
			}
		}

		public virtual void CalcScales()
		{
			// Equal bounds would divide by zero, so ScaleY becomes 0. Otherwise it is pixels per
			// price unit, for example 300 pixels over a range of 30 gives 10.
			if (FmaxFloatY == FminFloatY)
			{
				ScaleY = 0;
				return;
			}
			ScaleY = ContentRectangle.Height / (FmaxFloatY - FminFloatY);
		}

		public void UpdateAutoScale()
		{
			try
			{
				// A manual window is rescaled only after RequestAutoScale, and that request is
				// used up by this single pass.
				if (!isAutoScaled && !autoScaleRequested)
				{
					return;
				}
				if (autoScaleRequested)
				{
					autoScaleRequested = false;
				}
				double min = double.MaxValue;
				double max = double.MinValue;
				double elementMin, elementMax;
				foreach (ChartElement element in AllRenderers)
				{
					// Only renderers that take part in auto-scaling and report a range are merged.
					// If none do, the sentinels stay untouched and the current range is kept.
					if (element.UseInAutoscale && element.FindMinMax(out elementMin, out elementMax, this))
					{
						if (elementMin < min)
						{
							min = elementMin;
						}
						if (elementMax > max)
						{
							max = elementMax;
						}
					}
				}
				if (min != double.MaxValue || max != double.MinValue)
				{
					// A flat range is widened by the pre-error margins, so with the defaults of 1
					// a value of 50 becomes 49..51.
					if (min == max)
					{
						min -= minPreError;
						max += maxPreError;
					}
					AddHeaderPadding(ref min, ref max);
					AutoMinY = FminFloatY = min;
					AutoMaxY = FmaxFloatY = max;
				}
			}
			catch (Exception ex)
			{
				// A failure is logged and swallowed, leaving the previous range in place.
				com.TalnoNor.Trading.util.Utils.LogException(ex);
			}
		}

		public void AddPixelPadding(ref double min, ref double max)
		{
			if (min != max)
			{
				// Converts the pixel border into data units across the content width, offset = 20
				// * range / width; for example, a width of 400 and a range of 10 gives 0.5 on each
				// side.
				double offset = _borderOffset / (ContentRectangle.Width / Math.Abs(max - min));
				min = min - offset;
				max = max + offset;
			}
		}

		public void AddHeaderPadding(ref double min, ref double max)
		{
			if (min != max)
			{
				int headerOffset = 0;
				bool hasChildren = childRendererHost != null && childRendererHost.Children?.Count > 0;
				bool hasLayoutItems = windowsContainer != null && windowsContainer.AdvancedChart?.Layout?.Items?.Count > 0;
				// Windows with child renderers or layout items, and the main chart window, reserve
				// another 22 pixels for header content.
				if (hasChildren || hasLayoutItems || this is MainChartWindow)
				{
					headerOffset = 22;
				}
				// Pixels become data units over the content height. For example, a main window 300
				// pixels high showing 100..130 pads by 42 * 30 / 300 = 4.2, giving 95.8..134.2.
				double offset = (_borderOffset + headerOffset) / (ContentRectangle.Height / Math.Abs(max - min));
				min = min - offset;
				max = max + offset;
			}
		}

		public void RequestAutoScale()
		{
			// Sets a one-shot flag that makes the next UpdateAutoScale run even for a manually
			// scaled window.
			autoScaleRequested = true;
		}

		public void DrawChildren(Graphics gr, WindowsContainer windowsContainer, object advParams = null)
		{
			PrepareLayout(advParams);
			DrawParams par = advParams as DrawParams;
			for (int i = 0; i < PriceRenderers.Count; i++)
			{
				try
				{
					// In overview mode only price scale renderers are drawn. An exception from one
					// renderer is swallowed so the rest still draw.
					if (!OverviewMode || PriceRenderers[i] is PriceScaleRenderer2)
					{
						PriceRenderers[i].Draw(gr, this, windowsContainer, advParams);
					}
				}
				catch (Exception)
				{
				}
			}
			// Price labels collected while the renderers drew are painted last, so they sit on
			// top.
			DrawAllPointers(gr, par);
		}

		protected virtual void DrawAllPointers(Graphics gr, DrawParams par)
		{
			if (par != null)
			{
				// The labels are sorted before painting, and the list is cleared afterwards so
				// labels from this pass are not painted again.
				par.pointers.Sort(new PriceLabelComparer());
				foreach (PriceLabel pin in par.pointers)
				{
					RectangleHelper.PaintPointerInSide(gr, this, pin.Input, pin.KoefWidth, pin.PolyWidth, pin.PolySpace, pin.BackColor, pin.BorderColor, pin.Font);
				}
				par.pointers.Clear();
			}
		}

		public virtual void OnLayout(PriceScaleLayoutInfo info = null)
		{
			FrameRenderer frend = FirstDataRenderer<FrameRenderer>();

			// The window header is drawn when the first frame renderer has no header of its own,
			// and always for the main chart window. Header height is changed only for non-main
			// windows: 0 for a MainChartWindow and the default 22 otherwise.
			if ((frend != null && !frend.HasFrameHeader) || this is MainChartWindow)
			{
				RenderWindowHeader = true;
				if (!isMainWindow)
				{
					WindowHeaderHeight = (this is MainChartWindow) ? 0 : DEFAULT_WindowHeaderHeight;
				}
			}
			else
			{
				this.WindowHeaderHeight = 0;
				this.RenderWindowHeader = false;
			}

			// Without layout info, the width kept from the last layout that had info is used; it
			// is updated at the end of this method.
			PriceScaleWidth = info == null ? priceScaleWidth : info.PriceScaleWidth;
			if (info != null)
			{
				left_axis_width = info.LeftPriceScaleWidth;
			}
			if (priceScaleRenderer != null)
			{
				// The right price scale sits just right of the content, starts at the header's top
				// and is 16 pixels shorter than the content.
				priceScaleRenderer.Rectangle = new Rectangle(ContentRectangle.Right, ContentRectangle.Y - WindowHeaderHeight, 
					                                         PriceScaleWidth, ContentRectangle.Height - 12 - 4);
			}

			Rectangle curWindowRect = ContentRectangle;
			if (leftPriceScaleRenderer != null && info != null)
			{
				// A main window shows the left scale only when it is visible and not in small-font
				// mode; any other window shows it when either flag is set.
				if (isMainWindow)
				if (!info.LeftPriceScaleSmallFont && info.LeftPriceScaleVisible)
				{
					leftPriceScaleRenderer.Visible = true;
                    leftPriceScaleRenderer.Rectangle = new Rectangle(0, curWindowRect.Y - WindowHeaderHeight, info.LeftPriceScaleWidth, curWindowRect.Height + WindowHeaderHeight);
				}
				else
				{
					leftPriceScaleRenderer.Visible = false;
				}
				else
					if (info.LeftPriceScaleVisible || info.LeftPriceScaleSmallFont)
					{
						leftPriceScaleRenderer.Visible = true;
						leftPriceScaleRenderer.Rectangle = new Rectangle(0, curWindowRect.Y - WindowHeaderHeight, info.LeftPriceScaleWidth, curWindowRect.Height + WindowHeaderHeight);
					}
					else
					{
						leftPriceScaleRenderer.Visible = false;
					}
			}

			if (frend != null && !frend.HasFrameHeader)
			{
				Rectangle windowHeaderRect;
				Rectangle windowHeaderCollapserRect;
				CalculateHeaderRectangles(out windowHeaderRect, out windowHeaderCollapserRect);
				// The frame header spans the window header less the collapser, starting one pixel
				// further left.
				frend.HeaderRectangle = new Rectangle(windowHeaderRect.X - 1, windowHeaderRect.Y, 
					                                  windowHeaderRect.Width - windowHeaderCollapserRect.Width, 
                                                      DEFAULT_WindowHeaderHeight);
			}			
		    // Runs after the header height is settled, because the tool layout is measured from
		    // ContentRectangle.
		    RecalcTools_IfNeeded();

		    if (info != null)
		    {
		        priceScaleWidth = info.PriceScaleWidth;
		    }
		}

        private void RecalcTools_IfNeeded()
        {
            // With no tools the offsets keep their current values.
            if (allTools.Count == 0)
            {
                return;
            }
            // Offsets are zeroed first so ContentRectangle is the full area. Each offset then
            // becomes the gap between that area and the rectangle left after docking the tools.
            toolsOffsetTop = 0;
            toolsOffsetBottom = 0;
            toolsOffsetLeft = 0;
            toolsOffsetRight = 0;
            Rectangle windowRect = ContentRectangle;
            Rectangle toolsRect = DockLayoutManager.ArrangeDockables(windowRect, allTools);
            toolsOffsetTop += toolsRect.Top - windowRect.Top;
            toolsOffsetBottom += windowRect.Bottom - toolsRect.Bottom;
            toolsOffsetLeft += toolsRect.Left - windowRect.Left;
            toolsOffsetRight += windowRect.Right - toolsRect.Right;
        }

		public virtual ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
		{
			ContextMenuStrip cms = null;
			// The first renderer that returns a menu wins, and null is returned when none does.
			foreach (ChartElement ir in AllRenderers)
			{
				cms = ir.GetContextMenu(e, chart);
				if (cms != null)
				{
					return cms;
				}
			}
			return cms;
		}

		public virtual void Dispose()
		{
			// References are dropped before renderers are disposed; the scale renderers are still
			// in PriceRenderers, so they are disposed too.
			BlockParametrs = null;
			windowsContainer = null;
			priceScaleRenderer = null;
			leftPriceScaleRenderer = null;

			foreach (ChartElement r in AllRenderers)
			{
				r.Dispose();
			}

			PriceRenderers.Clear();
			GeneralRenderers.Clear();
			allTools.Clear();
		}

		public virtual void ThemeChanged()
		{
			foreach (ChartElement r in AllRenderers)
			{
				r.ThemeChanged();
			}
		}

		public void LocalizeChildren()
		{
            foreach(ChartElement r in AllRenderers)
            {
                r.Localize();
            }
        }


		public List<T> GetRenderers<T>() where T : ChartElement
		{
			// These lookups match the exact runtime type, so subclasses of T are not returned.
			// Data renderers come from GeneralRenderers and the others from PriceRenderers.
			return PriceRenderers.Where(x => x.GetType() == typeof(T)).Cast<T>().ToList();
		}

	    public T FirstRenderer<T>() where T : ChartElement
	    {
	        return (T)PriceRenderers.FirstOrDefault(x => x.GetType() == typeof(T));
	    }

		public T FirstDataRenderer<T>() where T : ChartElement
		{
			return (T)GeneralRenderers.FirstOrDefault(x => x.GetType() == typeof(T));
		}

		public TypePriceCoef ZoomMode
		{
			get { return tpc; }
		}

		public void SetZoomModeFromSettings(ChartSelection tfi, Font font)
		{
			// Decimal or fractional selections pick those modes. Without one, Float is kept if
			// already active, and Auto is used otherwise.
			TypePriceCoef newtpc = TypePriceCoef.Auto;
			if (tfi != null && tfi.GetKind() == SelectionKind.Decimal)
			{
				newtpc = TypePriceCoef.Decimal;
			}
			else if (tfi != null && tfi.GetKind() == SelectionKind.Fractional)
			{
				newtpc = TypePriceCoef.Fractional;
			}
			else if (tpc == TypePriceCoef.Float)
			{
				newtpc = tpc;
			}
			if (newtpc == TypePriceCoef.Fractional)
			{
				List<int> newWidths = new List<int>();
				int startWidth = 100;
				try
				{
					Graphics gr = DisplayResolution.GetInstance().GetGraphics();
					InstrumentPriceFormat form = (InstrumentPriceFormat)tfi.Format;
					int prec = tfi.GetPrecision();
					int zeros = ChartSelection.GetTickLength(form.PriceFractionDenominator, form.PriceFractionNominator);
					// The label length is the negated precision when there is no tick length,
					// otherwise precision over tick length rounded up; for example, precision 5
					// and tick length 2 give 3 letters.
					int width = (prec < 0 && zeros == 0) ? -prec : (int)Math.Ceiling((double)prec / (double)zeros);
					StringBuilder sb = new StringBuilder();
					for (int x = 0; x < width; x++)
					{
						sb.Append(CashSeries.GetProfileLetter(x));
					}
					sb.Append('>');
					// The letters plus the trailing marker are measured in the given font. If
					// anything fails, the start width stays at 100.
					startWidth = (int)Math.Ceiling(gr.MeasureString(sb.ToString(), font).Width);
				}
				catch
				{

				}

				for (int i = 0; i < FractionWidths.Count; i++)
				{
					// One width for each FractionWidths entry, each 5 pixels wider than the
					// previous, for example 100, 105, up to 155.
					newWidths.Add(startWidth + i * 5);
				}
				currentPriceWidths = newWidths;
			}
			// The step's index is taken before the mode changes and reused in the new list, so the
			// zoom position carries over. For example, Auto at step 8 is index 5, which becomes 95
			// in Decimal. If the step is in neither list, the first step is used.
			int curIndex = ZoomSteps.IndexOf((int)StepY);
			tpc = newtpc;
			if (curIndex == -1)
			{
				curIndex = ZoomSteps.IndexOf((int)StepY);
			}
			if (curIndex == -1)
			{
				curIndex = 0;
			}
			if (curIndex < ZoomSteps.Count)
			{
				curIndex = ZoomSteps[curIndex];
				SetZoomStep(curIndex);
			}

		}

		public void SetLinearZoomSteps(int startZoom, int step)
		{
			floatPriceWidths.Clear();
			tpc = TypePriceCoef.Float;
			int c = startZoom;
			// Fills as many entries as the list's capacity, 12 from the constructor; for example,
			// start 10 with step 5 gives 10 to 65. StepY is not changed here.
			for (int x = 0; x < floatPriceWidths.Capacity; x++)
			{
				floatPriceWidths.Add(c);
				c = c + step;
			}
		}

		//Список индексов ширины бара для различных видов представления цен
		#region Format index lists
		static ChartWindow2()
		{
			// Auto mode uses FractionWidths, and Decimal mode uses DecimalCoefficients.
			FractionWidths = new List<int>(new int[] { 1, 2, 3, 4, 6, 8, 12, 16, 25, 50, 100, 200 });
			DecimalCoefficients = new List<int>(new int[] { 70, 75, 80, 85, 90, 95, 100, 105, 110, 115, 120, 125 });
		}
		#endregion

		/// <summary>
		/// Get prices formats list. 
		/// </summary>
		public List<int> ZoomSteps
		{
			get
			{
				if (tpc == TypePriceCoef.Decimal)
				{
					return DecimalCoefficients;
				}

				if (tpc == TypePriceCoef.Fractional)
				{
					return FractionalPriceWidths;
				}
				if (tpc == TypePriceCoef.Float)
				{
					return floatPriceWidths;
				}

				return FractionWidths;
			}
		}

		public virtual void ZoomIn()
		{
			// A step missing from the list gives index -1, so zooming in jumps to the first step;
			// zooming out from such a step does nothing.
			int curIndex = ZoomSteps.IndexOf((int)StepY);
			curIndex++;
			if (curIndex < ZoomSteps.Count)
			{
				SetZoomStep(ZoomSteps[curIndex]);
			}
		}

		public virtual void ZoomOut()
		{
			int curIndex = ZoomSteps.IndexOf((int)StepY);
			curIndex--;
			if (curIndex >= 0)
			{
				SetZoomStep(ZoomSteps[curIndex]);
			}
		}

		public virtual void ZoomX(double delta)
		{

		}

		public virtual void ZoomY(double delta)
		{

		}

		public virtual void ZoomToCursor(double delta, Point cursor)
		{

		}

		public virtual void ZoomToRectangle(Rectangle rect)
		{

		}

		/// <summary>
		/// List of formats for fractional type
		/// </summary>
		private List<int> FractionalPriceWidths
		{
			get
			{
				return currentPriceWidths;
			}
		}


		/// <summary>
		/// zoom on y axis
		/// </summary>
		/// <param name="newXScale">scale value</param>
		public void SetZoomStep(int newXScale)
		{
			// The request is clamped to the list's ends and then snapped to the nearest entry;
			// ties keep the earlier one. With FractionWidths, 10 becomes 8 and 300 becomes 200.
			if (newXScale > ZoomSteps[ZoomSteps.Count - 1])
			{
				newXScale = ZoomSteps[ZoomSteps.Count - 1];
			}
			if (newXScale < ZoomSteps[0])
			{
				newXScale = ZoomSteps[0];
			}
			if (ZoomSteps.IndexOf(newXScale) == -1)
			{
				int i1 = 0;
				int n1 = Math.Abs(ZoomSteps[0] - newXScale);
				for (int i = 1; i < ZoomSteps.Count; i++)
				{
					if (Math.Abs(ZoomSteps[i] - newXScale) < n1)
					{
						n1 = Math.Abs(ZoomSteps[i] - newXScale);
						i1 = i;
					}
				}
				newXScale = ZoomSteps[i1];
			}
			StepY = newXScale;
		}

		public virtual bool CanZoomIn
		{
			get
			{
				return StepY < ZoomSteps[ZoomSteps.Count - 1];
			}
		}

		public virtual bool CanZoomOut
		{
			get
			{
				return StepY > ZoomSteps[0];
			}
		}

		public void ResetZoom()
		{
			SetZoomStep(ZoomSteps[0]);
		}

		public virtual bool IsContainX(PriceSeries serie, int i)
		{
			// True for i in the half-open band ending at the right border. For example, border 500
			// and BarWidth 100 accept 401 to 500.
			return (tfiRightBorder - BarWidth < i && !(i > tfiRightBorder));
		}

		public virtual void SetMinMaxScale(double newFmaxFloatY, double newFminFloatY, ValueConverter converter = null, bool forceSet = false)
		{
			// A bound of 1e8 or more in magnitude, before or after conversion, makes the call
			// return without changing anything. Note that max comes first in the parameter order.
			if(Math.Abs(newFmaxFloatY) < 1e8 &&
				Math.Abs(newFminFloatY) < 1e8)
			{
				if (converter != null)
				{
					if(Math.Abs(converter.DataToWindow(newFmaxFloatY)) > 1e8 ||
						Math.Abs(converter.DataToWindow(newFminFloatY)) > 1e8)
					{
						return;
					}
				}
				FmaxFloatY = newFmaxFloatY;
				FminFloatY = newFminFloatY;
				CalcScales();
			}			
		}

		public virtual void ResetScales(ChartScaler scaler)
		{
		}

		public virtual bool MoveX(double delta)
		{
			bool changed = false;

			return changed;
		}

		public virtual bool MoveY(double delta)
		{
			bool changed = false;

			return changed;
		}

		Rectangle IWindowRenderer.WindowRectangle
		{
			get 
			{ 
				return ContentRectangle; 
			}
		}

		double IWindowRenderer.HighestPrice
		{
			get 
			{ 
				return FmaxFloatY; 
			}
		}

		double IWindowRenderer.LowestPrice
		{
			get 
			{ 
				return FminFloatY; 
			}
		}

		bool IWindowRenderer.IsMainWindow
		{
			get 
			{ 
				return isMainWindow; 
			}
		}

		/// <summary>
		/// Get window number. from 0 to ...
		/// </summary>
		public int WindowNumber
		{
		    // Position in the container's window list; -1 with no container or when the window is
		    // not in the list.
		    get { return windowsContainer == null ? -1 : windowsContainer.Windows.IndexOf(this); }
		}

        public void ShiftScaleToPrice(double followPrice, ValueConverter converter)
        {
            double value = followPrice;

            double max = FmaxFloatY;
            double min = FminFloatY;
            // The range is moved so its centre lands on the price while its height is kept. For
            // example, 100..120 followed to 115 becomes 105..125, subject to the limits in
            // SetMinMaxScale.
            double cur = (max + min) / 2 - value;
            double newMax = max - cur;
            double newMin = min - cur;
            SetMinMaxScale(newMax, newMin, converter);
        }
	}
}
