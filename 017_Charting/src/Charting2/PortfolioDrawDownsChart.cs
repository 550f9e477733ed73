/*
 * Shows a strategy drawdown curve as bars on a locked, non-scrolling chart with percent-formatted
 * values. The constructor hides the panels and adds the custom renderers: the max drawdown
 * renderer, the info window, and a level line ahead of the last price indicator. SetBalanceSeries
 * turns each DrawdownPoint into a bar, publishes the lowest value as the max drawdown and the last
 * value as the level, and sizes bars to fill the width. The context menu is a tree of items whose
 * Tag strings are both localization keys and command ids. Localize, SubscribeOnEvents and
 * UpdateAllChecks walk that tree recursively, and clicks reach ExecuteCommand through OnItemClick.
 * Properties gathers this chart's settings with those of its parts, and callBack passes edits back
 * to the base and the level renderer.
 */
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using static com.TalnoNor.Trading.util.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TooltipTypes;
using CashItem = Charting2.StatisticsSeries;
using NoDataState = PortfolioCharts.NoDataState;
using ThemedContextMenuStrip = ChartTools.ChartActionToolStrip;
using ChartItemCommandKind = Charting.ChartPropertyKey;
using BarItem = Charting3.BaseInterval;

namespace Charting2
{
	/// <summary>
	/// График просадок стратегии
	/// </summary>
	[DisplayComponent("PortfolioDrawDownsChart")]
	public partial class PortfolioDrawDownsChart : AdvancedChartControl
	{
        /// <summary>
        /// Запрос на перезагрузку данных графика
        /// </summary>
        public event Action ReloadDataRequested;

        /// <summary>
        /// Запрос на открытие менеджера индикаторов
        /// </summary>
        public event Action ShowSettingsRequested;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="app">Приложение</param>
        public PortfolioDrawDownsChart(Charting.AppContext app) :
			base(null, app)
		{
			// The three strings are translation keys for the level renderer's property group,
			// style and color entries.
			levelRenderer = new LevelIndicatorRenderer("panel.PortfolioManagement.DrawDownsPanel.LastRenderer.SeparatorGroup",
				"panel.PortfolioManagement.DrawDownsPanel.LastRenderer.Style",
				"panel.PortfolioManagement.DrawDownsPanel.LastRenderer.Color");
			// Locks the view; scrolling and dragging are turned off separately below.
			ViewOptions.IsLocked = true;
			eiy.dhv = AdvancedChartDrawingType.DotLine;
			ChartWindow.RightOffset = 8;
			PercentScale.ShowTitle = false;
			TimeScale.ShowSessions = false;
			// Scroll and tool panels are both disabled and hidden, leaving the chart as display
			// only.
			ScrollPanel.IsEnabled = ScrollPanel.Visible = false;
			ToolPanel.IsEnabled = ToolPanel.Visible = false;
			InfoRenderer.SetEnabled(false);
			// Starts with an empty series built with the same arguments SetBalanceSeries uses, so
			// the chart has a series before the first data arrives.
			ApplyCashItem(new CashItem(null, 1440, 4, null, true), false, null, false, true);

			// The time-to-next-bar indicator is hidden only if the base set one up; a missing one
			// is ignored.
			TimeToNextBarIndicator timeIndicator = ChartWindow.FindRendererOfType<TimeToNextBarIndicator>();
			if (timeIndicator != null)
			{
				timeIndicator.Visible = false;
			}

			maxDrawdownRenderer = new MaxDrawdownRenderer();
			ChartWindow.Renderers.Add(maxDrawdownRenderer);

			// Placed at index 0, ahead of every renderer in the list so far; the same instance
			// backs the info window menu items and properties.
			ChartWindow.Renderers.Insert(0, infoWindow = new DrawdownInfoWindow(ChartWindow));

			// Expects a LastPriceIndicator in the list; the level renderer is inserted just before
			// it.
			int lastPriceIndex = ChartWindow.Renderers.IndexOf(ChartWindow.FindRendererOfType<LastPriceIndicator>());
			ChartWindow.Renderers.Insert(lastPriceIndex, levelRenderer);

			// The watermark is kept for the localized header in Localize and for its entries in
			// Properties; its display is switched off here.
			watermark = ChartWindow.FindRendererOfType<ChartWatermark>();
            watermark.ShowWatermark = false;

			// Price scale steps are at least 0.01, and both the scale and the crosshair show
			// values through the same percent formatter.
			ChartWindow.PriceScale.MinStep = 0.01d;
			ChartWindow.PriceScale.formatter = AssetReturnsRenderer.FormatPercent;
            CrossHair.ValueFormatter = AssetReturnsRenderer.FormatPercent;

			TimeScale.AllowScroll = false;
			PercentScale.AllowDrag = false;

			// CreateMenu has to run before Localize so the new menu items exist when their texts
			// are translated.
			CreateMenu();
			ThemeChanged();
			Localize();
        }

        /// <summary>
        /// Обновить данные графика
        /// </summary>
        /// <param name="balanceSeries">Данные графика</param>
        public void SetBalanceSeries(List<DrawdownPoint> balanceSeries)
        {
            List<BarItem> longDateTimeSeries = new List<BarItem>();

            // previousvalue stays null only for the first point, which then uses its own value in
            // the slot after the ticks.
            double? previousvalue = null;

            // NaN until the first point, so an empty input leaves the max drawdown as NaN.
            double minValue = double.NaN;

            foreach (DrawdownPoint item in balanceSeries)
            {
                double currentValue = item.Value;
                // Each bar holds the time in ticks, then the previous point's value, then the
                // current value three times, then NaN. Values -1, -3, -2 give [t0, -1, -1, -1, -1,
                // NaN], [t1, -1, -3, -3, -3, NaN] and [t2, -3, -2, -2, -2, NaN].
                longDateTimeSeries.Add(new IntervalBarItem(new[] { item.Time.Ticks, previousvalue == null ? currentValue : previousvalue.Value, currentValue, currentValue, currentValue, double.NaN }, CurrentCashItem.GetTimeInterval(), 0));
                previousvalue = currentValue;

                // Running minimum of all values; for -1, -3, -2 it ends at -3.
                minValue = !double.IsNaN(minValue) ? Math.Min(minValue, currentValue) : currentValue;
            }

            // A fresh series is built on every call and replaces the current one through
            // ApplyCashItem, so earlier bars are not kept.
            CashItem newSeries = new CashItem(null, 1440, 4, null, true);
            newSeries.Reload(longDateTimeSeries, 0);

            ApplyCashItem(newSeries, false, null, false, true);

            maxDrawdownRenderer.MaxDrawdown = minValue;

            // Integer division spreads the points over the drawing width: 600 px and 120 points
            // give 5, and 601 px gives 5 too. Max(..., 1) keeps an empty list from dividing by
            // zero.
            ChartWindow.BarWidth = ChartWindow.ClientRectangle.Width / Math.Max(balanceSeries.Count, 1);

            // The level line follows the last point's value; an empty list sets it to null.
            levelRenderer.Level = balanceSeries.LastOrDefault()?.Value;
            // Recalculates the range for the new bars before the redraw is requested.
            CalculateMinMax();
            MarkChartDirty();
        }

        /// <summary>
        /// Метод локализации данных
        /// </summary>
        public override void Localize()
        {
            ListHolder.Reload();
            base.Localize();
            // Menu texts are re-translated on every Localize call, so a language change reaches
            // the context menu too.
            Localize(ContextMenuOverride?.Items);

            if (watermark != null)
            {
                // The watermark shows the translated panel header in upper case.
                watermark.SymbolText = Localization2.Translate("panel.PortfolioManagement.DrawDownsPanel.Header").ToUpper();
            }
        }

        /// <summary>
        /// Метод локализации данных
        /// </summary>
        /// <param name="itemCollection">Коллекция элементов</param>
        private void Localize(ToolStripItemCollection itemCollection)
        {
            // Walks the menu tree depth first. Any ToolStripMenuItem with a string Tag gets its
            // text from that key, submenu parents included, and items of other types are skipped.
            if (itemCollection != null)
            {
                foreach (var item in itemCollection.OfType<ToolStripMenuItem>())
                {
                    string id = item.Tag as string;
                    if (id != null)
                    {
                        item.Text = Localization2.Translate(id);
                    }

                    if (item.HasDropDownItems)
                    {
                        Localize(item.DropDownItems);
                    }
                }
            }
        }

        /// <summary>
        /// The bars fill the drawing width (SetBalanceSeries), also when the chart got its series while it
        /// had none (its tab hidden) and is shown or resized afterwards.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Count > 0 avoids dividing by zero. Width > 0 keeps the current bar width while the
            // control has no width, such as when its tab is hidden.
            if (CurrentSeries != null && CurrentSeries.Count > 0 && ChartWindow.ClientRectangle.Width > 0)
                ChartWindow.BarWidth = ChartWindow.ClientRectangle.Width / CurrentSeries.Count;
        }

        /// <summary>
        /// Метод очистки данных
        /// </summary>
        /// <param name="disposing">Состояние очистки</param>
        protected override void Dispose(bool disposing)
        {
            // The info window is disposed and the menu click handlers are detached whatever the
            // disposing value, before the base runs its own cleanup.
            infoWindow?.Dispose();
            SubscribeOnEvents(ContextMenuOverride?.Items, false);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Показать информационное окно об отсутствии данных
        /// </summary>
        /// <param name="gr">Графика</param>
        protected override void DrawNoData(Graphics gr)
        {
            // Draws with the state last passed to SetNoDataState.
            ListHolder.DrawDepthNoData(gr, this, noDataState);
        }

        /// <summary>
        /// Установить состояние об отсутствии данных
        /// </summary>
        /// <param name="noDataState">Состояние об отсутствии данных</param>
        public void SetNoDataState(NoDataState noDataState)
        {
            // Only stores the state; the next DrawNoData call picks it up, and no redraw is
            // requested here.
            this.noDataState = noDataState;
        }

        /// <summary>
        /// Создать меню
        /// </summary>
        private void CreateMenu()
        {
            // The menu is drawn by the shared themed renderer.
            ContextMenuOverride = new ThemedContextMenuStrip
            {
                Renderer = App.Runtime.ThemedMenuRenderer.Instance
            };
            // Check marks are recalculated each time the menu opens rather than whenever a setting
            // changes.
            ContextMenuOverride.Opening += OnMenuOpening;

            // Отображать
            ToolStripMenuItem displayItem = new ToolStripMenuItem
            {
                Tag = "chart.head.charttype"
            };
            ToolStripMenuItem lineItem = new ToolStripMenuItem
            {
                Tag = "chart.tool.line"
            };
            ToolStripMenuItem dotItem = new ToolStripMenuItem
            {
                Tag = "chart.tool.dot"
            };
            ToolStripMenuItem dotLineItem = new ToolStripMenuItem
            {
                Tag = "chart.tool.dotline"
            };
            ToolStripMenuItem forestItem = new ToolStripMenuItem
            {
                Tag = "chart.tool.forest"
            };
            ToolStripMenuItem solidItem = new ToolStripMenuItem
            {
                Tag = "chart.tool.solid"
            };

            // The five chart style items share the submenu in the same order as styleVariants in
            // Properties.
            displayItem.DropDownItems.Add(lineItem);
            displayItem.DropDownItems.Add(dotItem);
            displayItem.DropDownItems.Add(dotLineItem);
            displayItem.DropDownItems.Add(forestItem);
            displayItem.DropDownItems.Add(solidItem);
            ContextMenuOverride.Items.Add(displayItem);

            // Окно информации
            ToolStripMenuItem infoWindowItem = new ToolStripMenuItem
            {
                Tag = "chart.infowindow.infoWindow"
            };
            ToolStripMenuItem infoWindowAttachedToCursor = new ToolStripMenuItem
            {
                Tag = "chart.infoWindow.displayVariants.AttachedToCursor"
            };
            ToolStripMenuItem infoWindowSeparateWindow = new ToolStripMenuItem
            {
                Tag = "chart.infoWindow.displayVariants.SeparateWindow"
            };
            ToolStripMenuItem infoWindowHidden = new ToolStripMenuItem
            {
                Tag = "chart.infoWindow.displayVariants.Hidden"
            };

            // The three info window variants act as a radio group through UpdateAllChecks.
            infoWindowItem.DropDownItems.Add(infoWindowAttachedToCursor);
            infoWindowItem.DropDownItems.Add(infoWindowSeparateWindow);
            infoWindowItem.DropDownItems.Add(infoWindowHidden);
            ContextMenuOverride.Items.Add(infoWindowItem);

            // Вид
            ToolStripMenuItem viewItem = new ToolStripMenuItem
            {
                Tag = "chart.view"
            };
            ToolStripMenuItem crosshair = new ToolStripMenuItem
            {
                Tag = "chart.mainlayer.crosshair"
            };
            ToolStripMenuItem timeGridItem = new ToolStripMenuItem
            {
                Tag = "chart.mainlayer.gridTime"
            };
            ToolStripMenuItem percentGridItem = new ToolStripMenuItem
            {
                Tag = "chart.mainlayer.gridPercent"
            };

            // Crosshair and the two grid items are on/off toggles whose check marks mirror the
            // current state.
            viewItem.DropDownItems.Add(crosshair);
            viewItem.DropDownItems.Add(timeGridItem);
            viewItem.DropDownItems.Add(percentGridItem);
            ContextMenuOverride.Items.Add(viewItem);

            // Обновить
            ToolStripMenuItem refreshItem = new ToolStripMenuItem
            {
                Tag = "chart.refresh"
            };
            // Refresh and layer manager are top-level leaves that only raise events for the owner
            // to handle.
            ContextMenuOverride.Items.Add(refreshItem);

            // Менеджер индикаторов.
            ToolStripMenuItem indicatorsManager = new ToolStripMenuItem
            {
                Tag = "chart.layerManager"
            };
            ContextMenuOverride.Items.Add(indicatorsManager);

            // Subscription runs once the whole tree is built, so the recursion reaches every leaf.
            SubscribeOnEvents(ContextMenuOverride.Items, true);
        }

        /// <summary>
        /// Метод подписки на обработчики событий
        /// </summary>
        /// <param name="items">Коллекция элементов</param>
        /// <param name="isSubscribe">Определяет необходимость подписки</param>
        private void SubscribeOnEvents(ToolStripItemCollection items, bool isSubscribe)
        {
            // Only leaf items with a non-null Tag get the handler; items with drop-downs never do.
            // Calling this twice with true would attach OnItemClick twice, so each click would run
            // its command twice and the toggles would cancel out. Removing with false is harmless
            // for items that were never subscribed.
            if (items != null)
            {
                foreach (var item in items.OfType<ToolStripMenuItem>())
                {
                    if (item.HasDropDownItems)
                    {
                        SubscribeOnEvents(item.DropDownItems, isSubscribe);
                    }
                    else
                    {
                        if (item.Tag != null)
                        {
                            if (isSubscribe)
                            {
                                item.Click += OnItemClick;
                            }
                            else
                            {
                                item.Click -= OnItemClick;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Событие щелчка по элементу меню
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void OnItemClick(object sender, EventArgs e)
        {
            // The Tag string is the command id, the same key used for the item's text.
            var item = sender as ToolStripMenuItem;

            if (item != null)
            {
                var id = item.Tag as string;

                if (id != null)
                {
                    ExecuteCommand(id);
                }
            }
        }

        /// <summary>
        /// Событие открытия контекстного меню
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only leaf items are updated, and no item is added or removed here.
            UpdateAllChecks(ContextMenuOverride.Items);
        }

        /// <summary>
        /// Метод обновления всех элементов
        /// </summary>
        /// <param name="itemCollection">Коллекция элементов</param>
        private void UpdateAllChecks(ToolStripItemCollection itemCollection)
        {
            if (itemCollection != null)
            {
                foreach (var item in itemCollection.OfType<ToolStripMenuItem>())
                {
                    if (item.HasDropDownItems)
                    {
                        UpdateAllChecks(item.DropDownItems);
                    }
                    else
                    {
                        string id = item.Tag as string;
                        if (id != null)
                        {
                            switch (id)
                            {
                                case "chart.infoWindow.displayVariants.AttachedToCursor":
                                    // The three variant items compare against
                                    // infoWindow.displayVariants, so at most one of them is
                                    // checked.
                                    item.Checked = infoWindow.displayVariants == DataBoxWindow.DisplayVariant.AttachedToCursor;
                                    break;
                                case "chart.infoWindow.displayVariants.SeparateWindow":
                                    item.Checked = infoWindow.displayVariants == DataBoxWindow.DisplayVariant.SeparateWindow;
                                    break;
                                case "chart.infoWindow.displayVariants.Hidden":
                                    item.Checked = infoWindow.displayVariants == DataBoxWindow.DisplayVariant.Hidden;
                                    break;
                                // Toggle items simply mirror the current flags.
                                case "chart.mainlayer.crosshair":
                                    item.Checked = CrossHair.Enabled;
                                    break;
                                case "chart.mainlayer.gridTime":
                                    item.Checked = TimeScale.GridVisible;
                                    break;
                                case "chart.mainlayer.gridPercent":
                                    item.Checked = PercentScale.GridVisible;
                                    break;
                                // Style items compare against ChartStyle, so at most one style is
                                // checked. The ids in this switch must match the Tags in
                                // CreateMenu and the cases in ExecuteCommand.
                                case "chart.tool.line":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Line;
                                    break;
                                case "chart.tool.dot":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Dot;
                                    break;
                                case "chart.tool.dotline":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.DotLine;
                                    break;
                                case "chart.tool.forest":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Forest;
                                    break;
                                case "chart.tool.solid":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Solid;
                                    break;
                                // Refresh and layer manager have no check state and fall through
                                // here.
                                default:
                                    break;
                            } // switch (id)
                        } // if (id != null)
                    } // else if (item.HasDropDownItems)
                } // foreach (var item in itemCollection.OfType<ToolStripMenuItem>())
            } // if (itemCollection != null)
        } // UpdateAllChecks(ToolStripItemCollection itemCollection)

        /// <summary>
        /// Выполнить команду
        /// </summary>
        /// <param name="id">Идентификатор</param>
        private void ExecuteCommand(string id)
        {
            // Unknown ids do nothing.
            switch (id)
            {
                case "chart.infoWindow.displayVariants.AttachedToCursor":
                    infoWindow.displayVariants = DataBoxWindow.DisplayVariant.AttachedToCursor;
                    break;
                case "chart.infoWindow.displayVariants.SeparateWindow":
                    infoWindow.displayVariants = DataBoxWindow.DisplayVariant.SeparateWindow;
                    break;
                case "chart.infoWindow.displayVariants.Hidden":
                    infoWindow.displayVariants = DataBoxWindow.DisplayVariant.Hidden;
                    break;
                case "chart.mainlayer.crosshair":
                    // Crosshair is flipped through TrackCursorInvert rather than by setting
                    // CrossHair.Enabled directly.
                    TrackCursorInvert();
                    break;
                case "chart.mainlayer.gridTime":
                    // The two grid commands invert the current visibility, so each click toggles.
                    TimeScale.GridVisible = !TimeScale.GridVisible;
                    break;
                case "chart.mainlayer.gridPercent":
                    PercentScale.GridVisible = !PercentScale.GridVisible;
                    break;
                case "chart.refresh":
                    // Does nothing when no handler is attached to the event.
                    ReloadDataRequested?.Invoke();
                    break;
                case "chart.layerManager":
                    ShowSettingsRequested?.Invoke();
                    break;
                case "chart.tool.line":
                    // Style changes go through CommandExecutor as a DrawingType property command
                    // rather than by assigning ChartStyle directly.
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Line);
                    break;
                case "chart.tool.dot":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Dot);
                    break;
                case "chart.tool.dotline":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.DotLine);
                    break;
                case "chart.tool.forest":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Forest);
                    break;
                case "chart.tool.solid":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Solid);
                    break;
            } // switch (id)
        } // ExecuteCommand(string id)

        /// <summary>
        /// Список свойств
        /// </summary>
        public override System.Collections.ArrayList Properties
		{
			get
			{
				// A new list is built on each read, so edits to a returned list do not persist
				// between reads.
				var p = new System.Collections.ArrayList();
                PropertyItem prop;
				string sep;

                // ID comes first and is marked hidden.
                prop = new PropertyItem("ID", ChartID, 3, "property.hidden");
                p.Add(prop);

                // Стиль данных
                prop = new PropertyItem("property.gr_type", (int)ChartStyle, 185, @"property.Data Style");
                var styleVariants = new AdvancedChartDrawingType[]
                {
                    AdvancedChartDrawingType.Line,
                    AdvancedChartDrawingType.Dot,
                    AdvancedChartDrawingType.DotLine,
                    AdvancedChartDrawingType.Forest,
                    AdvancedChartDrawingType.Solid
                };

                // Each combo caption comes from "chart.tool." plus the lowercased enum name:
                // DotLine gives "chart.tool.dotline", the same key as the menu item's Tag. The
                // combo value is the enum's integer.
                prop.ArgAsObject = new object[styleVariants.Length];
                for (int i = 0; i < styleVariants.Length; i++)
                {
                    prop.ArgAsObject[i] = new ComboItem(Localization2.Translate("chart.tool." + styleVariants[i].ToString().ToLower()),
                        (int)styleVariants[i]);
                }

                prop.Flags = 0;
                prop.SelectedIndex = 0;
                // Доp. свойства
                prop.DependentNames.AddRange(new[] {
                    "property.bodyColor",
                    "property.borderColor",
                    "property.wickColor",
                    "property.Doji",
                    "property.barsHiLowColor",
                    "property.solidPriceColor",
                    "property.HistogramLineColor"
                });
                prop.EditorKind = PropertyEditorKind.ComboBox;
                p.Add(prop);

                p.AddRange(StyleSettings.Properties);

                // The group string is passed as ParentGroup for the background color entry.
                sep = @"#-1#" + Localization2.Translate("property.SeparatorGroup.WindowColors");
                prop = new PropertyItem("property.Backgr", ChartBackgroundColor.ToArgb(), 2, "property.appearance");
                prop.ParentGroup = sep;
                prop.Flags = 0;
                p.Add(prop);
                p.AddRange(CrossHair.Properties);


				sep = @"#1#" + Localization2.Translate("property.SeparatorGroup.Zoom");

                // Convert.ToInt32 turns AutoScale true into 1 and false into 0, matching the Auto
                // and Manual combo values.
                prop = new PropertyItem("autoYScale", Convert.ToInt32(ChartWindow.AutoScale), 188, "property.Price Scale");
				prop.ArgAsObject = new object[]
				{
					new ComboItem(Localization2.Translate("property.autoYScale.Auto"), 1),
					new ComboItem(Localization2.Translate("property.autoYScale.Manual"), 0)
				};
				prop.ParentGroup = sep;
				prop.Flags = 0;
				p.Add(prop);

                var list = PercentScale.Properties;
                // The percent scale reuses the GridPrice entry, so its caption is renamed when the
                // entry is found; otherwise the list is added unchanged.
                var prop2 = PropertyItem.Find(list, "GridPrice");
                if (prop2 != null)
                {
                    prop2.Caption = Localization2.Translate("property.GridPercent");
                }
                p.AddRange(list);

                // The remaining parts' properties are appended in this order, which sets their
                // order in the list.
                p.AddRange(levelRenderer.Properties);
                p.AddRange(TimeScale.Properties);
                p.AddRange(infoWindow.Properties);
                p.AddRange(watermark.Properties);
                return p;
			}
		}

		/// <summary>
		/// Callback события изменения свойств
		/// </summary>
		/// <param name="v"></param>
		public override void callBack(System.Collections.ArrayList v)
		{
			base.callBack(v);
			// The level renderer gets the same list after the base has processed it, so its own
			// entries are applied too.
			levelRenderer.callBack(v);
		}

        #region Fields

        /// <summary>
        /// Created in the constructor and disposed in Dispose; menu commands and check marks read
        /// and set its displayVariants.
        /// </summary>
        protected internal DrawdownInfoWindow infoWindow;

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// Also receives property edits through callBack, and its Level follows the last drawdown
        /// value.
        /// </summary>
        protected internal LevelIndicatorRenderer levelRenderer;
        /// <summary>
        /// MaxDrawdown is set to the lowest value of each series passed to SetBalanceSeries.
        /// </summary>
        protected internal MaxDrawdownRenderer maxDrawdownRenderer;

        #endregion
    }
}
