/*
 * Groups loaded heatmap items by sector into sector maps, lays the visible sectors out in a
 * rectangle and colors tiles by interpolating within color intervals. LoadFilter should run before
 * LayoutTiles and HitTest; it resets earlier state, feeds the items to the interval collection and
 * rebuilds the sector maps. When the interval collection raises Changed, tile visibility is
 * recomputed and a redraw flag is set. ConsumeChanges reads and clears that flag while refreshing
 * items and intervals, so a caller can poll it to decide whether to redraw. HitTest turns a point
 * on a sector or industry header into new groups for drilling down.
 */
using Geometry;
using Heatmap;
using Layout2;
using Heatmap2;
using ColorIntervals;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Heatmap3
{
	#region HydraMapArea

	/// <summary>
	/// Determines layout and drawing of indusry map rectangles
	/// </summary>
	internal class HeatmapController : IDisposable
	{
		/// <summary>
		/// Sector maps built by LoadFilter, one per distinct Sector value; emptied by Reset.
		/// </summary>
		private readonly List<SectorMap> _labelMaps = new List<SectorMap>();
		private readonly ColorIntervalCollection _intervalManager;
		/// <summary>
		/// Copy of the loaded items; null before LoadFilter and after Reset, which GetCounts and
		/// ConsumeChanges check.
		/// </summary>
		private List<HeatmapItem> _dataList;
		private readonly Heatmap2.HeatmapSettings _mapHydraSettings;
		private bool _isDisposed;
		/// <summary>
		/// Layout kind of the loaded group, handed to each sector map after layout.
		/// </summary>
		private LayoutModeC _mapAreaType;

		private bool _isLayoutPerformed;

		public List<SectorMap> Sectors
		{
			// Returns a copy, so a caller iterating it is unaffected when Reset or LoadFilter
			// changes the list.
			get { return new List<SectorMap>(_labelMaps); }
		}

		/// <summary>
		/// Set when interval visibility changes; read and cleared by ConsumeChanges.
		/// </summary>
		public bool NeedsRedraw
		{
			get { return _isLayoutPerformed; }
			private set { _isLayoutPerformed = value; }
		}

		#region cstor

		public HeatmapController(ColorIntervalCollection intervalManager, Heatmap2.HeatmapSettings settings)
		{
			_mapHydraSettings = settings;
			_intervalManager = intervalManager;
			// The handler is removed in Dispose; until then the interval collection holds a
			// reference to this controller.
			_intervalManager.Changed += OnIntervalsCollectionChanged;
		}

		#endregion cstor

		#region Interval visibility

		/// <summary>
		/// When every interval is selected, all tiles are shown; otherwise all are hidden first and
		/// only tiles whose value lies in a selected interval are shown again. Example: with
		/// intervals [-5,0] and [0,5] and only the second selected, a tile at 2 becomes visible and
		/// one at -3 stays hidden.
		/// </summary>
		private void OnIntervalsCollectionChanged()
		{
			var selectedIntervals = _intervalManager.GetSelectedIntervals();

			if (selectedIntervals.Count == _intervalManager.Count)
			{
				SetAllVisibilityOn(true);
				NeedsRedraw = true;
				return;
			}

			SetAllVisibilityOn(false);

			var targetList = new List<SectorMap>(_labelMaps);

			foreach (SectorMap sectorMap in targetList)
			{
				SetVisibilityInSectorMap(sectorMap, selectedIntervals);
			}

			NeedsRedraw = true;
		}

		private void SetVisibilityInSectorMap(SectorMap sectorMap, List<ColorInterval> selectedIntervals)
		{
			foreach (IndustryMap industryMap in sectorMap.Items)
			{
				SetVisibilityInIndustryMap(industryMap, selectedIntervals);
			}
		}

		/// <summary>
		/// Tiles with a NaN rounded change stay hidden, since they match no interval. Both borders
		/// are inclusive, so a value on a shared border matches either neighbouring interval.
		/// </summary>
		private void SetVisibilityInIndustryMap(IndustryMap industryMap, List<ColorInterval> selectedIntervals)
		{
			foreach (StockTile equityRectangle in industryMap.Items)
			{
				var label = equityRectangle.HeatmapData;
				var changePerWeight = label.RoundedChangePercent;

				if (double.IsNaN(changePerWeight))
				{
					continue;
				}

				foreach (ColorInterval interval in selectedIntervals)
				{
					if (changePerWeight >= interval.LeftBorder && changePerWeight <= interval.RightBorder)
					{
						equityRectangle.IsVisible = true;
						break;
					}
				}
			}
		}

		private void SetAllVisibilityOn(bool visible)
		{
			var targetList = new List<SectorMap>(_labelMaps);

			foreach (SectorMap sectorMap in targetList)
			{
				SetVisibilityInSectorMap(sectorMap, visible);
			}
		}

		private void SetVisibilityInSectorMap(SectorMap sectorMap, bool visible)
		{
			foreach (IndustryMap industryMap in sectorMap.Items)
			{
				SetVisibilityInIndustryMap(industryMap, visible);
			}
		}

		private void SetVisibilityInIndustryMap(IndustryMap industryMap, bool visible)
		{
			foreach (StockTile equityRectangle in industryMap.Items)
			{
				equityRectangle.IsVisible = visible;
			}
		}

		#endregion Interval visibility

		#region methods

		/// <summary>
		/// Loads data for groups
		/// </summary>
		/// <param name="filterContainer">Must not be null</param>
		public void LoadFilter(HeatmapGroup filterContainer)
		{
			// Clears earlier maps, data and intervals so groups from a previous load don't mix in.
			Reset();

			_dataList = new List<HeatmapItem>(filterContainer.Items);
			_mapAreaType = filterContainer.Kind;

			// Intervals are derived from the new items before the sector maps are built.
			_intervalManager.SetIntervals(_dataList);

			var groups = _dataList.GroupBy(x => x.Sector);

			foreach (var group in groups)
			{
				_labelMaps.Add(new SectorMap(this, group.Key, group.ToList()));
			}
		}

		/// <summary>
		/// Performs layout
		/// </summary>
		/// <param name="rect">Area to lay the sectors out in</param>
		public void LayoutTiles(Rectangle rect)
		{
			var sectorLayout = new TreeMapLayout();

			// Hidden sectors are left out, so they get no share of the rectangle.
			var processedSectors = _labelMaps.Where(y => y.IsVisible == true).ToList();

			sectorLayout.Layout(processedSectors, rect);

			// The layout kind is applied only after the layout has set bounds, and only to the
			// sectors that were laid out.
			processedSectors.ForEach(x => x.ApplyHeatmapFilter(_mapAreaType));
		}

		/// <summary>
		/// Gets color basing on data
		/// </summary>
		/// <param name="changePerWeight">Data</param>
		/// <returns>Interpolated color. Values outside all intervals are clamped to the nearest border; the neutral color is returned if there are no intervals or the interval is empty</returns>
		public Color GetChangeColor(double changePerWeight)
		{
			// With no intervals there is nothing to interpolate, so the midpoint of the settings'
			// min and max colors is used.
			if (_intervalManager.Count == 0)
			{
				return GetNeutralColor();
			}

			var changePerWeight2 = changePerWeight;

			if (double.IsNaN(changePerWeight))
			{
				// NaN is colored as a zero change.
				changePerWeight2 = 0;
			}

			ColorInterval mainInterval = null;

			// The first interval containing the value wins, borders inclusive.
			foreach (ColorInterval interval in _intervalManager)
			{
				if (changePerWeight2 >= interval.LeftBorder && changePerWeight2 <= interval.RightBorder)
				{
					mainInterval = interval;
					break;
				}
			}

			var changePerWeight3 = changePerWeight2;

			//
			// if change per weight value is not found in any interval
			if (mainInterval == null)
			{
				// Clamping takes index 0 as the lowest range and the last index as the highest.
				var minRangeMin = _intervalManager[0].LeftBorder;
				var maxRangeMax = _intervalManager[_intervalManager.Count - 1].RightBorder;

				//
				// the smallest change per weight value is found 
				if (changePerWeight2 <= minRangeMin)
				{
					mainInterval = _intervalManager[0];
					changePerWeight3 = minRangeMin;
				}
				else //
				     // the biggest change per weight value is found 
				{
					mainInterval = _intervalManager[_intervalManager.Count - 1];
					changePerWeight3 = maxRangeMax;
				}
			}

			var divisor = mainInterval.RightBorder - mainInterval.LeftBorder;

			// A zero-width interval would divide by zero, so it gets the neutral color.
			if (divisor == 0)
			{
				return GetNeutralColor();
			}

			// Example: interval [0,4] running from (0,0,0) to (200,100,0) and value 1 give
			// multiplier 0.25 and color (50,25,0); the int casts truncate each channel. A value of
			// 9 above every interval is clamped to 4, giving the right color.
			double multiplier = (changePerWeight3 - mainInterval.LeftBorder)/divisor;

			var colorFrom = mainInterval.LeftColor;
			var colorTo = mainInterval.RightColor;

			var r = colorTo.R - colorFrom.R;
			var g = colorTo.G - colorFrom.G;
			var b = colorTo.B - colorFrom.B;

			var nextRed = colorFrom.R + (int) (multiplier*r);
			var nextGreen = colorFrom.G + (int) (multiplier*g);
			var nextBlue = colorFrom.B + (int) (multiplier*b);

			return Color.FromArgb(nextRed, nextGreen, nextBlue);
		}

		private Color GetNeutralColor()
		{
			var start = _mapHydraSettings.MinColor;
			var end = _mapHydraSettings.MaxColor;

			// Integer division truncates each channel average, e.g. 255 and 0 give 127.
			return Color.FromArgb((start.R + end.R)/2, (start.G + end.G)/2, (start.B + end.B)/2);
		}

		public void Reset()
		{
			// Maps are always cleared; data and intervals are cleared only if data was loaded, so
			// a second call stops after clearing the maps.
			_labelMaps.Clear();

			if (_dataList == null)
			{
				return;
			}

			_dataList.Clear();
			_dataList = null;
			_intervalManager.Clear();
		}

		/// <summary>
		/// Reads and clears the redraw flag, then asks every item to refresh and the intervals to
		/// update; returns true if the flag was set or anything reports a change. The |= keeps
		/// every item refreshing instead of stopping at the first change.
		/// </summary>
		public bool ConsumeChanges()
		{
			var result = NeedsRedraw;
			NeedsRedraw = false;

			var metaDataIsChanged = false;

			if (_dataList != null)
			{
				foreach (HeatmapItem data in _dataList)
				{
					metaDataIsChanged |= data.Refresh();
				}

				metaDataIsChanged |= _intervalManager.UpdateIntervals(_dataList);
			}

			return metaDataIsChanged || result;
		}

		public ValueTuple<int, int> GetCounts()
		{
			// First value sums ItemCount over the sector maps, second counts the loaded items;
			// both are zero before loading.
			var sectorMapsCount = Sectors.Sum(x => x.ItemCount);
			var pairsCount = _dataList == null ? 0 : _dataList.Count;

			return new ValueTuple<int, int>(sectorMapsCount, pairsCount);
		}

		/// <summary>
		/// Sectors are checked in order, each sector header before its industry headers. A sector
		/// header hit returns an Industries group for that sector and null; an industry header hit
		/// returns the sector group plus an Instrument group for that industry; a miss returns two
		/// nulls.
		/// </summary>
		public ValueTuple<HeatmapGroup, HeatmapGroup> HitTest(Point point)
		{
			foreach (SectorMap sectorMap in Sectors)
			{
				var sectorRect = sectorMap.HeaderBounds;

				if (sectorRect.Contains((PointF) point))
				{
					var marketDataList = _dataList.Where(hmd => hmd.Sector == sectorMap.SectorName).ToList();

					var container = new HeatmapGroup(LayoutModeC.Industries, marketDataList)
					{
						Title = sectorMap.SectorName
					};

					return new ValueTuple<HeatmapGroup, HeatmapGroup>(container, null);
				}

				var industryMap = sectorMap.Items.FirstOrDefault(x => x.HeaderBounds.Contains((PointF) point));

				if (industryMap != null)
				{
					var secondMarketDataList=
						_dataList.Where(
							hmd => hmd.Sector == sectorMap.SectorName && hmd.Industry == industryMap.IndustryName).ToList();

					var second = new HeatmapGroup(LayoutModeC.Instrument, secondMarketDataList);

					second.Title = industryMap.IndustryName;

					var firstMarketDataList =
						_dataList.Where(
							hmd => hmd.Sector == sectorMap.SectorName).ToList();

					var first = new HeatmapGroup(LayoutModeC.Industries, firstMarketDataList);
					first.Title = sectorMap.SectorName;

					return new ValueTuple<HeatmapGroup, HeatmapGroup>(first, second);
				}
			}

			return new ValueTuple<HeatmapGroup, HeatmapGroup>(null, null);
		}

		#region IDisposable

		protected virtual void Dispose(bool disposing)
		{
			// Only the first call acts; Reset and unsubscribing run only on the disposing path.
			if (!_isDisposed)
			{
				if (disposing)
				{
					Reset();
					_intervalManager.Changed -= OnIntervalsCollectionChanged;
				}

				_isDisposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable

		#endregion methods
	}

	#endregion HydraMapArea
}
