/*
 * Shows portfolio returns as a percent chart. One SetDailyBalances overload turns daily or monthly
 * total returns into bars and applies them as the main series. The instrument-class overload
 * groups per-asset returns by date for the asset returns renderer and the info window. The
 * constructor sets percent formatting, hides unused scales and indicators, inserts its own
 * renderers and builds a context menu whose item tags serve both as localization keys and as
 * command ids. Menu clicks either change chart state directly or raise ReloadData,
 * ReturnsStatisticsVisibleChanged or ShowSettings for the host, while Properties and callBack
 * carry settings, a hidden zoom value included, out to a property editor and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using AppHost;
using App.CumulativeCharts;
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Instruments;
using CashItem = Charting2.StatisticsSeries;
using IntervalBarItem = Charting2.IntervalBarItem;
using NoDataState = PortfolioCharts.NoDataState;
using ThemedContextMenuStrip = ChartTools.ChartActionToolStrip;
using InstrumentComparer = Trading.Orders.CachedInstrument;
using BarItem = Charting3.BaseInterval;
// The return of one asset at a date (what the asset returns renderer draws).
using InstrumentInfo = Charting.AssetReturnPoint;

namespace AdvancedCharts
{
	// The chart's panel context (a namespace of that name stands at the top level, so the alias is made here).
	using TradeLogic = ChartStyles.ChartPanelContext;

	[AdvancedControls.ComponentName("PortfolioReturnsChart")]
	public partial class PortfolioReturnsChart : AdvancedChartControl
	{
		/// <summary>
		/// Draws per-asset returns from returnsByDate; its visibility backs BarStatisticsEnabled
		/// and its change event drives OnAssetStatisticsVisibleChanged.
		/// </summary>
		private AssetReturnsRenderer assetReturnsRenderer;
		/// <summary>
		/// Marks the last period's return; SetDailyBalances sets its LastValue, which is null when
		/// the input list is empty.
		/// </summary>
		private LevelIndicatorRenderer lastValueRenderer;
		/// <summary>
		/// Receives the same per-date asset returns and brushes as the asset renderer; its display
		/// variant is switched from the context menu.
		/// </summary>
		private SeriesInfoWindow infoWindow;
		/// <summary>
		/// Draws the levels passed to SetLevels, formatted as percents.
		/// </summary>
		private PriceLabelRenderer priceLabelRenderer;
		private AllPriceGroup allPriceGroup;
		/// <summary>
		/// Colors are taken from it by an entry's position in the input list, and only the first
		/// time an instrument is seen.
		/// </summary>
		private ColorPalette colorPalette;
		/// <summary>
		/// One brush per instrument, shared by the asset renderer and the info window; kept until
		/// ResetData.
		/// </summary>
		private Dictionary<Trading.Orders.IInstrument, Brush> instrumentBrushes;
		/// <summary>
		/// Per-asset returns grouped by date; grows across SetDailyBalances calls and is emptied
		/// only by ResetData.
		/// </summary>
		private Dictionary<DateTime, List<InstrumentInfo>> returnsByDate;
		/// <summary>
		/// Placeholder for returns whose ids cannot be resolved; built once on first use, so every
		/// unresolved entry maps to the same instance and therefore the same brush.
		/// </summary>
		private Lazy<Trading.Orders.IInstrument> unknownInstrument;
		private NoDataState noDataState;
		/// <summary>
		/// Only stored here; it feeds the Returns menu check and is not applied to any renderer in
		/// this class.
		/// </summary>
		private bool returnsVisible;
		private AggregationType selectedAggregationType;
		/// <summary>
		/// Multiplier for the zoom range; starts at 1 and is later set from the largest number of
		/// assets on one date.
		/// </summary>
		private int zoomLevel;

		/// <summary>
		/// Raised when the Returns menu item is clicked; the chart does not change ReturnsVisible
		/// itself.
		/// </summary>
		public event Action ReturnsStatisticsVisibleChanged;
		/// <summary>
		/// Raised with the aggregation to load, from the Daily, Monthly and Refresh menu items.
		/// </summary>
		public event Action<AggregationType> ReloadData;
		public event Action ShowSettings;
		/// <summary>
		/// Reads and writes the asset renderer's visibility; the chart is marked dirty on every
		/// set, even when the value did not change.
		/// </summary>
		public bool BarStatisticsEnabled
		{
			get
			{
				return this.assetReturnsRenderer.AssetReturnsVisible;
			}
			set
			{
				if (this.assetReturnsRenderer.AssetReturnsVisible != value)
				{
					this.assetReturnsRenderer.AssetReturnsVisible = value;
				}
				this.MarkChartDirty();
			}
		}
		/// <summary>
		/// True once the main window can zoom in no further.
		/// </summary>
		public bool ZoomInBlocked
		{
			get
			{
				return !this.MainWindow.CanZoomIn;
			}
		}
		public bool ReturnsVisible
		{
			get
			{
				return this.returnsVisible;
			}
			set
			{
				this.returnsVisible = value;
			}
		}
		public AggregationType SelectedAggregationType
		{
			get
			{
				return this.selectedAggregationType;
			}
			set
			{
				this.selectedAggregationType = value;
			}
		}
		/// <summary>
		/// Setting it rescales the zoom range to ZoomLevel times 5, then reapplies the zoom step
		/// that was current before the change.
		/// </summary>
		private int ZoomLevel
		{
			get
			{
				return this.zoomLevel;
			}
			set
			{
				this.zoomLevel = value;
				// Index of the current scale in ZoomSteps, read before the range changes; when the
				// scale is not one of the steps, IndexOf gives -1 and the first step is used.
				int num = Math.Max(0, this.MainWindow.ZoomSteps.IndexOf((int)this.MainWindow.XScale));
				// Example: ZoomLevel 4 gives a range from 5 to 20.
				this.MainWindow.SetZoomRange(5, this.ZoomLevel * 5);
				this.MainWindow.SetZoomScale(this.MainWindow.ZoomSteps[num]);
			}
		}
		/// <summary>
		/// Fields are created before anything reads them, the info window and price label group
		/// need MainWindow and MainSeries, renderers are inserted only after their anchor positions
		/// are read, and the menu is built before Localize so its items get their texts.
		/// </summary>
		public PortfolioReturnsChart(TradeLogic context, Charting.AppContext app) : base(context, app)
		{
			this.assetReturnsRenderer = new AssetReturnsRenderer();
			this.lastValueRenderer = new LevelIndicatorRenderer("panel.PortfolioManagement.ReturnsPanel.LastRenderer.SeparatorGroup", "panel.PortfolioManagement.ReturnsPanel.LastRenderer.Style", "panel.PortfolioManagement.ReturnsPanel.LastRenderer.Color");
			this.colorPalette = new ColorPalette();
			this.instrumentBrushes = new Dictionary<Trading.Orders.IInstrument, Brush>();
			this.returnsByDate = new Dictionary<DateTime, List<InstrumentInfo>>();
			this.zoomLevel = 1;
			// Percent mode plus FormatPercent on scale labels, crosshair and price labels make
			// every shown value a percent.
			this.ViewOptions.PercentMode = true;
			this.assetReturnsRenderer.AssetStatisticsVisibleChanged += this.OnAssetStatisticsVisibleChanged;
			this.infoWindow = new SeriesInfoWindow(this.MainWindow);
			this.allPriceGroup = new AllPriceGroup(this.MainSeries);
			this.priceLabelRenderer = new PriceLabelRenderer(this.allPriceGroup, new Func<double, string>(AssetReturnsRenderer.FormatPercent));
			this.MainWindow.PriceScale.MinStep = 0.01;
			this.MainWindow.PriceScale.LabelFormatter = new Func<double, string>(AssetReturnsRenderer.FormatPercent);
			this.CrossHair.PriceFormatter = new Func<double, string>(AssetReturnsRenderer.FormatPercent);
			this.MainSeries.DrawingType = AdvancedChartDrawingType.DotLine;
			this.PriceGrid.ShowLabels = false;
			this.TimeScale.ShowSessionBreaks = false;
			// Overlay and secondary scales are both hidden and barred from showing.
			this.OverlayScale.CanShow = (this.OverlayScale.Visible = false);
			this.SecondaryScale.CanShow = (this.SecondaryScale.Visible = false);
			this.InfoRenderer.SetEnabled(false);
			// An initial series, not loaded with any bars, is applied before any returns arrive.
			this.ApplyCashItem(new CashItem(null, 2011, 4, null, true), false, null, false, true);
			// Both positions are read before either insert, so the second insert uses a position
			// counted against the list as it was before assetReturnsRenderer went in.
			int newIndex = this.MainWindow.Renderers.IndexOf(this.MainIndicator);
			int newIndex2 = this.MainWindow.Renderers.IndexOf(this.MainWindow.FindRendererOfType<LastPriceIndicator>());
			TimeToNextBarIndicator timeToNextBarIndicator = this.MainWindow.FindRendererOfType<TimeToNextBarIndicator>();
			if (timeToNextBarIndicator != null)
			{
				timeToNextBarIndicator.Visible = false;
			}
			// Places the asset returns renderer ahead of the main indicator in the renderer list.
			this.MainWindow.Renderers.Insert(newIndex, this.assetReturnsRenderer);
			this.MainWindow.Renderers.Insert(newIndex2, this.lastValueRenderer);
			// Price labels and the info window go at the end of the list.
			this.MainWindow.Renderers.Add(this.priceLabelRenderer);
			this.MainWindow.Renderers.Add(this.infoWindow);
			this.TimeScale.ShowScrollBar = false;
			this.BuildContextMenu();
			base.ThemeChanged();
			this.Localize();
			// The placeholder needs the current session's cache, so it is made only when an
			// unresolved return first needs it.
			this.unknownInstrument = new Lazy<Trading.Orders.IInstrument>(() => 
			{
				TradeHistory.DataCache2 dCache = UserSession.Current.DCache;
				return new InstrumentComparer(dCache.ReturnQuoteCache(), dCache, new InstrumentMessage());
			});
		}

		/// <summary>
		/// Each item's Tag is both its localization key and the id that ExecuteMenuCommand and
		/// UpdateMenuChecks switch on; no text is set here, Localize fills it.
		/// </summary>
		private void BuildContextMenu()
		{
			this.ContextMenuOverride = new ThemedContextMenuStrip
			{
				Renderer = App.Runtime.ThemedMenuRenderer.Instance
			};
			this.ContextMenuOverride.Opening += OnMenuOpening;
			ToolStripMenuItem toolStripMenuItem;
			ToolStripMenuItem infoWindowItem;
			ToolStripMenuItem toolStripMenuItem2;
			ToolStripMenuItem toolStripMenuItem3;
			ToolStripMenuItem toolStripMenuItem4;
			// Parent items only hold drop-downs; SubscribeMenuItems gives click handlers to leaves
			// alone, so clicking a parent runs no command.
			infoWindowItem = (toolStripMenuItem = new ToolStripMenuItem
            {
                Tag = "chart.infowindow.infoWindow"
            });
			infoWindowItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "chart.infoWindow.displayVariants.AttachedToCursor"
			});
			infoWindowItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "chart.infoWindow.displayVariants.SeparateWindow"
			});
			infoWindowItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "chart.infoWindow.displayVariants.Hidden"
			});
			this.ContextMenuOverride.Items.Add(toolStripMenuItem);
			ToolStripMenuItem aggregationItem;
			aggregationItem = (toolStripMenuItem2 = new ToolStripMenuItem
            {
				Tag = "panel.PortfolioManagement.ReturnsPanel.Selector.AggregationTypes"
			});
			aggregationItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "panel.PortfolioManagement.ReturnsPanel.Selector.Daily"
			});
			aggregationItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "panel.PortfolioManagement.ReturnsPanel.Selector.Monthly"
			});
			this.ContextMenuOverride.Items.Add(toolStripMenuItem2);
			ToolStripMenuItem detailsItem;
			detailsItem = (toolStripMenuItem3 = new ToolStripMenuItem
			{
				Tag = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Details"
			});
			detailsItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns"
			});
			detailsItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets"
			});
			this.ContextMenuOverride.Items.Add(toolStripMenuItem3);
			ToolStripMenuItem viewItem;
			viewItem = (toolStripMenuItem4 = new ToolStripMenuItem
			{
				Tag = "chart.view"
			});
			viewItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "chart.mainlayer.crosshair"
			});
			viewItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "chart.mainlayer.gridTime"
			});
			viewItem.DropDownItems.Add(new ToolStripMenuItem
			{
				Tag = "chart.mainlayer.gridReturns"
			});
			this.ContextMenuOverride.Items.Add(toolStripMenuItem4);
			this.ContextMenuOverride.Items.Add(new ToolStripMenuItem
			{
				Tag = "chart.refresh"
			});
			this.ContextMenuOverride.Items.Add(new ToolStripMenuItem
			{
				Tag = "chart.layerManager"
			});
			// Hooks up every tagged leaf; Dispose runs the same walk with false to unhook them.
			this.SubscribeMenuItems(this.ContextMenuOverride.Items, true);
		}

		/// <summary>
		/// Walks the tree depth first; an item with drop-downs is recursed into and never gets a
		/// handler itself, and leaves without a Tag are skipped.
		/// </summary>
		private void SubscribeMenuItems(ToolStripItemCollection items, bool isSubscribe)
		{
			if (items != null)
			{
				using (IEnumerator<ToolStripMenuItem> enumerator = (from x in items.OfType<ToolStripMenuItem>()
				select x).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ToolStripMenuItem menuItem = enumerator.Current;
						if (menuItem.HasDropDownItems)
						{
							this.SubscribeMenuItems(menuItem.DropDownItems, isSubscribe);
						}
						else if (menuItem.Tag != null)
						{
							if (isSubscribe)
							{
								menuItem.Click += this.OnMenuItemClick;
							}
							else
							{
								menuItem.Click -= this.OnMenuItemClick;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Passes the clicked item's string Tag to ExecuteMenuCommand; a non-string Tag is ignored.
		/// </summary>
		private void OnMenuItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem != null)
			{
				string id = menuItem.Tag as string;
				if (id != null)
				{
					this.ExecuteMenuCommand(id);
				}
			}
		}

		/// <summary>
		/// Checks are refreshed each time the menu opens, so they follow state changed elsewhere,
		/// such as through the property editor.
		/// </summary>
		private void OnMenuOpening(object sender, CancelEventArgs e)
		{
			this.UpdateMenuChecks(this.ContextMenuOverride.Items);
		}

		/// <summary>
		/// Sets each leaf's Checked from current state by its Tag; tags with no match, such as
		/// refresh and layer manager, are left unchanged.
		/// </summary>
		private void UpdateMenuChecks(ToolStripItemCollection itemCollection)
		{
			if (itemCollection != null)
			{
				using (IEnumerator<ToolStripMenuItem> enumerator = (from x in itemCollection.OfType<ToolStripMenuItem>()
				select x).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ToolStripMenuItem menuItem = enumerator.Current;
						if (menuItem.HasDropDownItems)
						{
							this.UpdateMenuChecks(menuItem.DropDownItems);
						}
						else
						{
							string text = menuItem.Tag as string;
							if (text != null)
							{
								string text2 = text;
								if (text2 == "chart.infoWindow.displayVariants.AttachedToCursor")
								{
									menuItem.Checked = (this.infoWindow.displayVariants == DataBoxWindow.DisplayVariant.AttachedToCursor);
                                    continue;
								}
								if (text2 == "chart.infoWindow.displayVariants.SeparateWindow")
								{
									menuItem.Checked = (this.infoWindow.displayVariants == DataBoxWindow.DisplayVariant.SeparateWindow);
                                    continue;
								}
								if (text2 == "chart.infoWindow.displayVariants.Hidden")
								{
									menuItem.Checked = (this.infoWindow.displayVariants == DataBoxWindow.DisplayVariant.Hidden);
                                    continue;
								}
								if (text2 == "panel.PortfolioManagement.ReturnsPanel.Selector.Daily")
								{
									// The checks read SelectedAggregationType, which the Daily and
									// Monthly commands do not set; those commands only raise
									// ReloadData.
									menuItem.Checked = (this.SelectedAggregationType == AggregationType.Daily);
                                    continue;
								}
								if (text2 == "panel.PortfolioManagement.ReturnsPanel.Selector.Monthly")
								{
									menuItem.Checked = (this.SelectedAggregationType == AggregationType.Monthly);
                                    continue;
								}
								if (text2 == "panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns")
								{
									menuItem.Checked = this.ReturnsVisible;
                                    continue;
								}
								if (text2 == "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets")
								{
									menuItem.Checked = this.BarStatisticsEnabled;
                                    continue;
								}
								if (text2 == "chart.mainlayer.crosshair")
								{
									menuItem.Checked = this.CrossHair.Tracking;
                                    continue;
								}
								if (text2 == "chart.mainlayer.gridTime")
								{
									menuItem.Checked = this.TimeScale.GridVisible;
                                    continue;
								}
								if (text2 == "chart.mainlayer.gridReturns")
								{
									menuItem.Checked = this.PriceGrid.GridVisible;
                                    continue;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Info window variants and the grid, crosshair and asset toggles change state at once;
		/// aggregation, returns, refresh and layer manager raise events and do nothing when no
		/// handler is attached.
		/// </summary>
		private void ExecuteMenuCommand(string id)
		{
			string text = id;
			if (text == "chart.infoWindow.displayVariants.AttachedToCursor")
			{
				this.infoWindow.displayVariants = DataBoxWindow.DisplayVariant.AttachedToCursor;
				return;
			}
			if (text == "chart.infoWindow.displayVariants.SeparateWindow")
			{
				this.infoWindow.displayVariants = DataBoxWindow.DisplayVariant.SeparateWindow;
				return;
			}
			if (text == "chart.infoWindow.displayVariants.Hidden")
			{
				this.infoWindow.displayVariants = DataBoxWindow.DisplayVariant.Hidden;
				return;
			}
			if (text == "panel.PortfolioManagement.ReturnsPanel.Selector.Daily")
			{
				Action<AggregationType> action = this.ReloadData;
				if (action == null)
				{
					return;
				}
				action(AggregationType.Daily);
				return;
			}
			else if (text == "panel.PortfolioManagement.ReturnsPanel.Selector.Monthly")
			{
				Action<AggregationType> action2 = this.ReloadData;
				if (action2 == null)
				{
					return;
				}
				action2(AggregationType.Monthly);
				return;
			}
			else if (text == "panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns")
			{
				Action action3 = this.ReturnsStatisticsVisibleChanged;
				if (action3 == null)
				{
					return;
				}
				action3();
				return;
			}
			else
			{
				if (text == "panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets")
				{
					// Toggles through the property, so the chart is marked dirty as well.
					this.BarStatisticsEnabled = !this.BarStatisticsEnabled;
					return;
				}
				if (text == "chart.mainlayer.crosshair")
				{
					this.TrackCursorInvert();
					return;
				}
				if (text == "chart.mainlayer.gridTime")
				{
					this.TimeScale.GridVisible = !this.TimeScale.GridVisible;
					return;
				}
				if (text == "chart.mainlayer.gridReturns")
				{
					this.PriceGrid.GridVisible = !this.PriceGrid.GridVisible;
					return;
				}
				if (!(text == "chart.refresh"))
				{
					if (text == "chart.layerManager")
					{
						Action action4 = this.ShowSettings;
						if (action4 == null)
						{
							return;
						}
						action4();
					}
					return;
				}
				// Refresh reloads the current aggregation: a series with period 1440 reloads as
				// Daily, any other period as Monthly.
				Action<AggregationType> action5 = this.ReloadData;
				if (action5 == null)
				{
					return;
				}
				action5(this.CurrentCashItem.Period == 1440 ? AggregationType.Daily : AggregationType.Monthly);
				return;
			}
		}
		/// <summary>
		/// Builds a fresh list on every get, in editor order: hidden ID, the portfolio return
		/// group, window colors and crosshair, the zoom group, grids, last value, time scale, info
		/// window and asset items, then hidden xScale and zoomValue that callBack can read back.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				PropertyItem item = new PropertyItem("ID", this.ChartID, 3, "property.hidden");
				arrayList.Add(item);
				// Group keys are built from '#', a number, '#' and a translated caption; with 1
				// this gives '#1#' followed by the caption.
				string groupKey = "#" + 1 + "#" + Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.SeparatorGroup.PortfolioReturn");
				PropertyItem propertyItem = new PropertyItem("property.gr_type", (int)this.ChartStyle, 185, "property.Data Style");
				propertyItem.GroupKey = groupKey;
				// Only these five drawing types are offered; each caption is the translation of
				// 'chart.tool.' plus the lower-case enum name, e.g. 'chart.tool.dotline'.
				AdvancedChartDrawingType[] array = new AdvancedChartDrawingType[]
				{
					AdvancedChartDrawingType.Line,
					AdvancedChartDrawingType.Dot,
					AdvancedChartDrawingType.DotLine,
					AdvancedChartDrawingType.Forest,
					AdvancedChartDrawingType.Solid
				};
				propertyItem.ArgAsObject = new object[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					propertyItem.ArgAsObject[i] = new Utils.ComboItem(Localization2.Translate("chart.tool." + array[i].ToString().ToLower()), (int)array[i]);
				}
				propertyItem.ListIndex = 0;
				propertyItem.GrayedIndex = 0;
				propertyItem.allChanged.AddRange(new string[]
				{
					"property.bodyColor",
					"property.borderColor",
					"property.wickColor",
					"property.Doji",
					"property.barsHiLowColor",
					"property.solidPriceColor",
					"property.HistogramLineColor"
				});
				propertyItem.EditorKind = PropertyEditorKind.ComboBox;
				arrayList.Add(propertyItem);
				// Every PropertyItem in this list is moved into the portfolio return group before
				// the list is added.
				ArrayList mainSeriesProperties = this.eiy.Properties;
				(from x in mainSeriesProperties.OfType<PropertyItem>()
				select x).ToList<PropertyItem>().ForEach(delegate(PropertyItem mainPriceProp)
				{
				    mainPriceProp.GroupKey = groupKey;
				});
				arrayList.AddRange(mainSeriesProperties);
				groupKey = "#" + -1 + "#" + Localization2.Translate("property.SeparatorGroup.WindowColors");
				PropertyItem item2 = new PropertyItem("property.Backgr", this.ChartBackgroundColor.ToArgb(), 2, "property.appearance")
				{
					GroupKey = groupKey,
					ListIndex = 0
				};
				arrayList.Add(item2);
				arrayList.AddRange(this.CrossHair.Properties);
				groupKey = "#" + 1 + "#" + Localization2.Translate("property.SeparatorGroup.Zoom");
				// autoYScale names FitMinMax in allChanged, and FitMinMax is enabled only while
				// the window auto-scales.
				PropertyItem propertyItem2 = new PropertyItem("autoYScale", Convert.ToInt32(this.MainWindow.AutoScale), 188, "property.Price Scale")
				{
					allChanged = new List<string>
					{
						"panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.FitMinMax"
					},
					ArgAsObject = new object[]
					{
						new Utils.ComboItem(Localization2.Translate("property.autoYScale.Auto"), 1),
						new Utils.ComboItem(Localization2.Translate("property.autoYScale.Manual"), 0)
					},
					GroupKey = groupKey,
					ListIndex = 0
				};
				arrayList.Add(propertyItem2);
				PropertyItem propertyItem3 = new PropertyItem("panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.FitMinMax", this.assetReturnsRenderer.UseInAutoscale, 4, "property.Price Scale");
				propertyItem3.DefaultValue = Convert.ToInt32(true);
				propertyItem3.Enabled = this.MainWindow.AutoScale;
				propertyItem3.ListIndex = 1;
				propertyItem3.GroupKey = groupKey;
				arrayList.Add(propertyItem3);
				// The grid's GridPrice item keeps its key but is relabeled with the return-grid
				// text.
				ArrayList properties = this.PriceGrid.Properties;
				PropertyItem propertyItem4 = PropertyItem.Find(properties, "GridPrice");
				if (propertyItem4 != null)
				{
					propertyItem4.Description = Localization2.Translate("property.GridReturn");
				}
				arrayList.AddRange(properties);
				ArrayList properties2 = this.allPriceGroup.Properties;
				// Only the visible and style items of the all-price group are taken, each tied by
				// AddCond to the Returns menu key; its other items are left out.
				PropertyItem propertyItem5 = PropertyItem.Find(properties2, "panel.AllPrice.Visible");
				if (propertyItem5 != null)
				{
					propertyItem5.AddCond("panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns");
					arrayList.Add(propertyItem5);
				}
				propertyItem5 = PropertyItem.Find(properties2, "property.panel.AllPrice.Style");
				if (propertyItem5 != null)
				{
					propertyItem5.AddCond("panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns");
					arrayList.Add(propertyItem5);
				}
				arrayList.AddRange(this.lastValueRenderer.Properties);
				arrayList.AddRange(this.TimeScale.Properties);
				arrayList.AddRange(this.infoWindow.Properties);
				arrayList.AddRange(this.assetReturnsRenderer.Properties);
				// Hidden items carry the x scale and zoom level; callBack applies zoomValue back
				// through ZoomLevel.
				PropertyItem item3 = new PropertyItem("xScale", this.MainWindow.XScale, 1, "property.hidden");
				arrayList.Add(item3);
				PropertyItem item4 = new PropertyItem("zoomValue", this.ZoomLevel, 0, "property.hidden");
				arrayList.Add(item4);
				return arrayList;
			}
		}
		/// <summary>
		/// The base, the all-price group and the last value renderer read their own items first;
		/// FitMinMax and zoomValue are then applied only when present with a bool or int value,
		/// other types being ignored.
		/// </summary>
		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			this.allPriceGroup.callBack(v);
			this.lastValueRenderer.callBack(v);
			PropertyItem propertyItem = PropertyItem.Find(v, "panel.PortfolioManagement.ReturnsPanel.InstrumentRenderer.FitMinMax");
			if (propertyItem != null)
			{
				object value = propertyItem.Value;
				if (value is bool)
				{
					bool useInAutoscale = (bool)value;
					this.assetReturnsRenderer.UseInAutoscale = useInAutoscale;
				}
			}
			propertyItem = PropertyItem.Find(v, "zoomValue");
			if (propertyItem != null)
			{
				object value2 = propertyItem.Value;
				if (value2 is int)
				{
					int zoomLevel = (int)value2;
					// Goes through the ZoomLevel setter, so the zoom range is rebuilt.
					this.ZoomLevel = zoomLevel;
				}
			}
		}
		/// <summary>
		/// Bar slot 0 holds the day's ticks, slot 1 the previous day's return (the day's own for
		/// the first bar), slots 2 to 4 the day's return and slot 5 NaN. Example: returns 1.0 then
		/// 2.5 give [t1, 1.0, 1.0, 1.0, 1.0, NaN] and [t2, 1.0, 2.5, 2.5, 2.5, NaN], and LastValue
		/// ends at 2.5.
		/// </summary>
		public void SetDailyBalances(List<ReturnNonFixedAggregatedLineSeries.DayReturn> balanceSeries)
		{
			List<BarItem> list = new List<BarItem>();
			double? num = default(double?);
			foreach (ReturnNonFixedAggregatedLineSeries.DayReturn dayReturn in balanceSeries)
			{
				double totalReturn = dayReturn.totalReturn;
				List<BarItem> list2 = list;
				double[] array = new double[6];
				double[] array2 = array;
				int num2 = 0;
				DateTime day = ((ReturnNonFixedAggregatedLineSeries.PeriodReturn)dayReturn).day;
				array2[num2] = day.Ticks;
				array[1] = (num.HasValue ? num.Value : totalReturn);
				array[2] = totalReturn;
				array[3] = totalReturn;
				array[4] = totalReturn;
				// 0.0 / 0.0 is NaN.
				array[5] = (0.0 / 0.0);
				list2.Add(new IntervalBarItem(array, 1440, 0));
				num = new double?(totalReturn);
			}
			// An empty input still applies an empty series and leaves LastValue null.
			this.ApplyData(list, 1440);
			this.lastValueRenderer.LastValue = num;
		}

		/// <summary>
		/// Same as the daily overload, but bars and series use period 43200, which ApplyData and
		/// UpdateHeaderText treat as monthly.
		/// </summary>
		public void SetDailyBalances(List<ReturnNonFixedAggregatedLineSeries.MonthReturn> balanceSeries)
		{
			List<BarItem> list = new List<BarItem>();
			double? num = default(double?);
			foreach (ReturnNonFixedAggregatedLineSeries.MonthReturn monthReturn in balanceSeries)
			{
				double totalReturn = monthReturn.totalReturn;
				List<BarItem> list2 = list;
				double[] array = new double[6];
				double[] array2 = array;
				int num2 = 0;
				DateTime day = ((ReturnNonFixedAggregatedLineSeries.PeriodReturn)monthReturn).day;
				array2[num2] = day.Ticks;
				array[1] = (num.HasValue ? num.Value : totalReturn);
				array[2] = totalReturn;
				array[3] = totalReturn;
				array[4] = totalReturn;
				array[5] = (0.0 / 0.0);
				list2.Add(new IntervalBarItem(array, 43200, 0));
				num = new double?(totalReturn);
			}
			this.ApplyData(list, 43200);
			this.lastValueRenderer.LastValue = num;
		}

		/// <summary>
		/// Only stores the state DrawNoData draws with; no redraw is requested.
		/// </summary>
		public void SetNoDataState(NoDataState noDataState)
		{
			this.noDataState = noDataState;
		}
		/// <summary>
		/// Resolves each entry's instrument by both ids, then by the tradable id as text, else the
		/// shared placeholder, and files the return under its date; the renderer and info window
		/// then get the whole map. Nothing is cleared here, so repeated calls add to earlier data.
		/// </summary>
		public void SetDailyBalances(List<ReturnNonFixedAggregatedLineSeries.InstrumentClassReturn> balanceSeries)
		{
			List<ReturnNonFixedAggregatedLineSeries.InstrumentClassReturn> list = new List<ReturnNonFixedAggregatedLineSeries.InstrumentClassReturn>();
			for (int i = 0; i < balanceSeries.Count; i++)
			{
				DateTime day = ((ReturnNonFixedAggregatedLineSeries.PeriodReturn)balanceSeries[i]).day;
				double totalReturn = balanceSeries[i].totalReturn;
				long num = balanceSeries[i].iid;
				int num2 = balanceSeries[i].rid;
				Trading.Orders.IInstrument gaib = UserSession.Current.GetInstrumentCache().GetInstrumentByIds(num, num2);
				if (gaib == null)
				{
					gaib = UserSession.Current.GetInstrumentCache().GetInstrumentsByTradableId(num.ToString()).FirstOrDefault<Trading.Orders.IInstrument>();
				}
				if (gaib == null)
				{
					gaib = this.unknownInstrument.Value;
					// Entries that fell back to the placeholder are kept for the error report
					// after the loop.
					list.Add(balanceSeries[i]);
				}
				Brush value;
				// The brush color uses the entry's list position, so an instrument first seen at i
				// = 3 gets palette color 3 and keeps it on later dates.
				if (!this.instrumentBrushes.TryGetValue(gaib, out value))
				{
					this.instrumentBrushes.Add(gaib, new SolidBrush(this.colorPalette.GetColor(i)));
				}
				InstrumentInfo item = new InstrumentInfo(gaib, totalReturn);
				List<InstrumentInfo> list2;
				if (!this.returnsByDate.TryGetValue(day, out list2))
				{
					list2 = new List<InstrumentInfo>();
					this.returnsByDate.Add(day, list2);
				}
				list2.Add(item);
			}
			this.assetReturnsRenderer.SetSeries(this.returnsByDate, this.instrumentBrushes);
			this.infoWindow.SetSeries(this.returnsByDate, this.instrumentBrushes);
			// The zoom level is the largest asset count on any one date, at least 1; the count
			// check avoids Max on an empty sequence, which throws. Example: dates with 3 and 5
			// assets give 5, so the zoom range becomes 5 to 25.
			this.ZoomLevel = ((this.returnsByDate.Values.Count > 0) ? Math.Max(1, this.returnsByDate.Values.Max((List<InstrumentInfo> instruments) => instruments.Count)) : 1);
			this.RenderState.Invalidated = true;
			if (list.Count > 0)
			{
				// One message per distinct tradable id; the route id shown is that of the first
				// unresolved entry with that id.
				using (IEnumerator<ReturnNonFixedAggregatedLineSeries.InstrumentClassReturn> enumerator = (
					from x in list
					group x by x.iid into y
					select y.First<ReturnNonFixedAggregatedLineSeries.InstrumentClassReturn>()).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ReturnNonFixedAggregatedLineSeries.InstrumentClassReturn notFoundInstrumentReturn = enumerator.Current;
						Utils.ShowErrorMessage("PortfolioReturnsError", string.Format("Instrument not found. TradableId: {0} RouteId: {1}", notFoundInstrumentReturn.iid, notFoundInstrumentReturn.rid), ErrorMessageLevel.LowCritical);
					}
				}
			}
		}
		/// <summary>
		/// Loads the bars as a new main series, then applies, scrolls, lays out, auto-scales,
		/// updates the header and redraws in that order, so the header reads the new period.
		/// </summary>
		private void ApplyData(List<BarItem> data, int period)
		{
			// Monthly data shows month and year joined by the culture's separator, e.g. 'MM/yyyy'
			// where it is '/'; other periods get a null format.
			this.TimeScale.DateFormat = ((period == 43200) ? ("MM" + CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator + "yyyy") : null);
			CashItem cashItem = new CashItem(null, period, 4, null, true);
			cashItem.Reload(data, 0);
			this.ApplyCashItem(cashItem, false, null, false, true);
			// As after a history load, the view moves to the newest return.
			this.ScrollToEnd();
			this.LayoutWindowsContainers();
			this.EnsureAutoScale();
			this.UpdateHeaderText();
			this.MarkChartDirty();
		}
		/// <summary>
		/// Clears the main series, the renderer's series, brushes and per-date returns, so colors
		/// on the next load are assigned again by list position.
		/// </summary>
		public void ResetData()
		{
			this.CurrentCashItem.Clear();
			this.assetReturnsRenderer.ClearSeries();
			this.instrumentBrushes.Clear();
			this.returnsByDate.Clear();
			this.RenderState.Invalidated = true;
		}
		/// <summary>
		/// Replaces the levels the price label renderer draws and redraws.
		/// </summary>
		public void SetLevels(List<double> levels)
		{
			this.priceLabelRenderer.Levels = levels;
			this.MarkChartDirty();
		}
		/// <summary>
		/// Only when asset returns become visible while the window can still zoom in does a prompt
		/// appear, and its action jumps to the last zoom step; hiding them, or showing them at the
		/// zoom limit, shows nothing.
		/// </summary>
		private void OnAssetStatisticsVisibleChanged()
		{
			if (this.assetReturnsRenderer.AssetReturnsVisible && this.MainWindow.CanZoomIn)
			{
				this.ScreenManager.ShowScreen(AppScreen.ErrorScreen, new Hashtable
				{
					{
						"message",
						Localization2.Translate("chart.barStatitics.ErrorScreen.message")
					},
					{
						"caption",
						Localization2.Translate("chart.barStatitics.ErrorScreen.caption")
					},
					{
						"yesText",
						Localization2.Translate("chart.barStatitics.ErrorScreen.yesText")
					},
					{
						"noText",
						Localization2.Translate("chart.barStatitics.ErrorScreen.noText")
					},
					{
						"action",
						new Action(delegate()
						{
							// The last entry of ZoomSteps is the step applied when the prompt's
							// action runs.
							this.MainWindow.SetZoomScale(this.MainWindow.ZoomSteps[this.MainWindow.ZoomSteps.Count - 1]);
						})
					}
				});
			}
		}
		/// <summary>
		/// Menu texts are translated before the header text is rebuilt.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			this.LocalizeMenuItems(this.ContextMenuOverride?.Items);
			this.UpdateHeaderText();
		}

		/// <summary>
		/// Unlike SubscribeMenuItems, parent items get their text too before their drop-downs are
		/// walked.
		/// </summary>
		private void LocalizeMenuItems(ToolStripItemCollection itemCollection)
		{
			if (itemCollection != null)
			{
				using (IEnumerator<ToolStripMenuItem> enumerator = (from x in itemCollection.OfType<ToolStripMenuItem>()
				select x).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ToolStripMenuItem menuItem = enumerator.Current;
						string text = menuItem.Tag as string;
						if (text != null)
						{
							menuItem.Text = Localization2.Translate(text);
						}
						if (menuItem.HasDropDownItems)
						{
							this.LocalizeMenuItems(menuItem.DropDownItems);
						}
					}
				}
			}
		}
		/// <summary>
		/// For periods 1440 and 43200 the watermark shows the upper-cased aggregation name and
		/// header; any other period blanks it, and nothing happens without a watermark or a current
		/// series.
		/// </summary>
		private void UpdateHeaderText()
		{
			ChartWatermark watermark = this.MainWindow.FindRendererOfType<ChartWatermark>();
			if (watermark != null && this.CurrentCashItem != null)
			{
				string text = Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.Header").ToUpper();
				switch (this.CurrentCashItem.Period)
				{
				case 1440:
					watermark.SymbolText = Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.Selector.Daily").ToUpper() + " " + text;
					return;
				case 43200:
					watermark.SymbolText = Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.Selector.Monthly").ToUpper() + " " + text;
					return;
				default:
					watermark.SymbolText = string.Empty;
					break;
				}
			}
		}
		/// <summary>
		/// Unhooks the renderer event and every menu click before base disposal; the
		/// null-conditional lets the walk run when no menu exists.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.assetReturnsRenderer != null)
			{
				this.assetReturnsRenderer.AssetStatisticsVisibleChanged -= this.OnAssetStatisticsVisibleChanged;
			}
			this.SubscribeMenuItems(this.ContextMenuOverride?.Items, false);
			base.Dispose(disposing);
		}
		/// <summary>
		/// Draws the no-data view with the state last given to SetNoDataState.
		/// </summary>
		protected override void DrawNoData(Graphics gr)
		{
            Charting2.ListHolder.DrawDepthNoData(gr, this, this.noDataState);
		}
		/// <summary>
		/// Keeps the base layout but fixes the price scale width at 65.
		/// </summary>
		public override LayoutInfo GetAdvancedChartPriceScaleLayoutInfo(Graphics gr)
		{
			LayoutInfo advancedChartPriceScaleLayoutInfo = base.GetAdvancedChartPriceScaleLayoutInfo(gr);
			advancedChartPriceScaleLayoutInfo.PriceScaleWidth = 65;
			return advancedChartPriceScaleLayoutInfo;
		}
		/// <summary>
		/// ApplyAutoScale is called only when AutoScale is off; with auto-scale on, nothing is
		/// called here.
		/// </summary>
		private void EnsureAutoScale()
		{
			if (this.MainWindow != null && !this.MainWindow.AutoScale)
			{
				this.MainWindow.ApplyAutoScale();
			}
		}

        #region Fields

        /// <summary>The main series' settings (the chart's model: its drawing type); the main window is the chart's own.</summary>
        public new ChartSettings MainSeries => this.ChartModel;

        #endregion
    }
}
