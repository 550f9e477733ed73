/*
 * Draws a collapsible statistics panel for a running strategy in the bottom-left corner of a chart
 * window and handles the mouse on it. RefreshStatisticValues reads figures from the strategy, its
 * account and its report into a fixed set of labelled rows. Draw measures those rows to size the
 * panel and stores the panel, header, pin, close and marker rectangles that ProcessMouseMove,
 * ProcessMouseClick and GetTooltip later hit-test, so hit tests always use the last painted
 * layout. The panel collapses to a small triangle through the close button or through
 * AdvanceCollapseTimer once it has sat idle, unpinned and unhovered. ThemeChanged supplies the
 * images and brushes and Localize supplies the fonts and texts that Draw uses.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Charting
{
    public partial class StatisticsRenderer : ChartIndicatorBase
	{
		/// <summary>
		/// Assigning a different strategy while the panel is collapsed reopens it and restarts the
		/// idle countdown; assigning the same strategy changes nothing visible.
		/// </summary>
		public Strategies.RunningStrategy Strategy
		{
			get
			{
				return this.strategy;
			}
			set
			{
				bool changed = this.strategy != value;
				this.strategy = value;
				if (changed && this.IsCollapsed)
				{
					this.idleTicks = 0;
					this.IsCollapsed = false;
				}
			}
		}

		/// <summary>
		/// Only an actual change of state requests a chart redraw; setting the current value again
		/// does not.
		/// </summary>
		private bool IsCollapsed
		{
			get
			{
				return this.isCollapsed;
			}
			set
			{
				bool changed = this.isCollapsed != value;
				this.isCollapsed = value;
				if (changed)
				{
					this.chart.Renderer.NeedRedraw = true;
				}
			}
		}

		/// <summary>
		/// The rectangle sizes are starting values, because Draw repositions every rectangle and
		/// recomputes the panel and header widths on each paint. Fonts and localized texts are set
		/// by Localize, not here; ThemeChanged is called so that images and brushes exist from the
		/// start.
		/// </summary>
		public StatisticsRenderer(AdvancedChartControl chart)
		{
			this.collapsedRect = new Rectangle(0, 0, 35, 30);
			this.statisticsRect = new Rectangle(0, 0, 200, 175);
			this.headerRect = new Rectangle(0, 0, 200, 25);
			this.pinRect = new Rectangle(0, 0, 25, 25);
			this.closeRect = new Rectangle(0, 0, 25, 25);
			this.headerText = string.Empty;
			this.collapsedTooltip = string.Empty;
			this.pinTooltip = string.Empty;
			this.unpinTooltip = string.Empty;
			this.chart = chart;
			// Draw joins the descriptions and the values in the order Values enumerates this
			// dictionary, so the two columns line up row for row.
			this.rows = new Dictionary<StatisticsRenderer.StatisticType, StatisticsRenderer.StatisticRow>
			{
				{
					StatisticsRenderer.StatisticType.StartTime,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.StartTime")
				},
				{
					StatisticsRenderer.StatisticType.WorkTime,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.WorkTime")
				},
				{
					StatisticsRenderer.StatisticType.Balance,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.Balance")
				},
				{
					StatisticsRenderer.StatisticType.allOrders,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.allOrders")
				},
				{
					StatisticsRenderer.StatisticType.AcceptedOrders,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.AcceptedOrders")
				},
				{
					StatisticsRenderer.StatisticType.RejectedOrders,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.RejectedOrders")
				},
				{
					StatisticsRenderer.StatisticType.trades,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.trades")
				},
				{
					StatisticsRenderer.StatisticType.CanceledOrders,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.CanceledOrders")
				},
				{
					StatisticsRenderer.StatisticType.OpenLongPos,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.OpenLongPos")
				},
				{
					StatisticsRenderer.StatisticType.OpenShortPos,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.OpenShortPos")
				},
				{
					StatisticsRenderer.StatisticType.openPL,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.openPL")
				},
				{
					StatisticsRenderer.StatisticType.closedPL,
					new StatisticsRenderer.StatisticRow("panel.AutoTradingItem.closedPL")
				}
			};
			// The typographic format is cloned so this instance holds its own StringFormat object.
			this.stringFormat = (StringFormat.GenericTypographic.Clone() as StringFormat);
			this.ThemeChanged();
		}

		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (!this.Visible)
			{
				return;
			}
			// The caller's smoothing mode is saved here and restored after either branch.
			System.Drawing.Drawing2D.SmoothingMode smoothingMode = gr.SmoothingMode;
			gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			if (this.IsCollapsed)
			{
				// The marker sits 5 px in from the chart area's left edge with its bottom 30 px
				// above the area's bottom; the triangle's apex is at the bottom middle, so it
				// points down.
				this.collapsedRect.Location = new Point(window.ChartArea.X + 5, window.ChartArea.Bottom - this.collapsedRect.Height - 30);
				Point[] points = new Point[]
				{
					this.collapsedRect.Location,
					new Point(this.collapsedRect.Right, this.collapsedRect.Y),
					new Point(this.collapsedRect.X + this.collapsedRect.Width / 2, this.collapsedRect.Bottom)
				};
				gr.FillPolygon(this.backgroundBrush, points);
				gr.DrawString("S", this.headerFont, this.headerBrush, (float)(this.collapsedRect.X + 12), (float)this.collapsedRect.Top + 1f);
			}
			else
			{
				// The expanded body's bottom edge meets the chart area's bottom, and the header
				// sits directly above it with a 1 px gap.
				this.statisticsRect.Location = new Point(window.ChartArea.X, window.ChartArea.Bottom - this.statisticsRect.Height);
				this.headerRect.Location = new Point(this.statisticsRect.X, this.statisticsRect.Y - this.headerRect.Height - 1);
				string descriptions = string.Join(Environment.NewLine, from item in this.rows.Values
				select item.Description);
				string values = string.Join(Environment.NewLine, from item in this.rows.Values
				select item.Value);
				// Each column is measured from its joined multi-line text, so it is as wide as its
				// widest line plus 5 px.
				int descriptionsWidth = gr.MeasureString(descriptions, this.textFont).ToSize().Width + 5;
				int valuesWidth = gr.MeasureString(values, this.textFont).ToSize().Width + 5;
				// Header and body share one width, for example 120 px of descriptions and 60 px of
				// values give 188 px. The close button is then placed at the header's right end
				// with the pin button just left of it.
				this.headerRect.Width = (this.statisticsRect.Width = descriptionsWidth + valuesWidth + 3);
				this.closeRect.Location = new Point(this.headerRect.Right - this.closeRect.Width, this.headerRect.Y);
				this.pinRect.Location = new Point(this.closeRect.X - this.pinRect.Width, this.closeRect.Y);
				Rectangle headerTextRect = this.headerRect;
				headerTextRect.Inflate(-4, 0);
				gr.FillRectangle(this.backgroundBrush, this.headerRect);
				gr.DrawString(this.headerText, this.headerFont, this.headerBrush, headerTextRect, this.stringFormat);
				// The image shows what a click will do: the unpin image while pinned, the pin
				// image otherwise.
				Image pinStateImage = this.isPinned ? this.unpinImage : this.pinImage;
				if (this.isCloseHovered)
				{
					gr.FillRectangle(this.closeHoverBrush, this.closeRect);
				}
				// The hover fill is painted before the icon so the icon stays on top of it.
				gr.DrawImageUnscaledAndClipped(this.closeImage, AppHost.AppContext2.MiddleInRectangle(this.closeRect, this.closeImage.Size));
				if (this.isPinHovered)
				{
					gr.FillRectangle(this.pinHoverBrush, this.pinRect);
				}
				gr.DrawImageUnscaledAndClipped(pinStateImage, AppHost.AppContext2.MiddleInRectangle(this.pinRect, pinStateImage.Size));
				gr.FillRectangle(this.backgroundBrush, this.statisticsRect);
				Rectangle contentRect = this.statisticsRect;
				// Content is inset 4 px on every side, and the values column starts 5 px past the
				// descriptions column.
				contentRect.Inflate(-4, -4);
				gr.DrawString(descriptions, this.textFont, this.descriptionBrush, new Rectangle(contentRect.X, contentRect.Y, descriptionsWidth, contentRect.Height), this.stringFormat);
				gr.DrawString(values, this.textFont, this.valueBrush, new Rectangle(contentRect.X + descriptionsWidth + 5, contentRect.Y, valuesWidth, contentRect.Height), this.stringFormat);
			}
			gr.SmoothingMode = smoothingMode;
		}

		/// <summary>
		/// Pauses while hovered, pinned or collapsed. From an idle count of 0, twenty calls raise
		/// it to 20 and the twenty-first collapses the panel. Collapsing leaves the count at 20;
		/// ResetHover and a strategy change set it back to 0.
		/// </summary>
		public void AdvanceCollapseTimer()
		{
			if (this.isHovered || this.IsCollapsed || this.isPinned)
			{
				return;
			}
			if (this.idleTicks == 20)
			{
				this.IsCollapsed = true;
				return;
			}
			this.idleTicks++;
		}

		/// <summary>
		/// Returns true when the pointer is over the expanded body or header, or over the collapsed
		/// marker, telling the chart this element handles the move. The pin and close hover flags
		/// are updated only while over the header.
		/// </summary>
		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			if (!this.IsCollapsed)
			{
				if (this.statisticsRect.Contains(e.Location))
				{
					this.isHovered = true;
					return true;
				}
				if (this.headerRect.Contains(e.Location))
				{
					this.isHovered = true;
					this.isPinHovered = this.pinRect.Contains(e.Location);
					this.isCloseHovered = this.closeRect.Contains(e.Location);
					return true;
				}
				// Leaving both areas clears the hover flags and, through ResetHover, restarts the
				// idle countdown.
				this.ResetHover();
				return false;
			}
			else
			{
				return this.collapsedRect.Contains(e.Location);
			}
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			base.ProcessMouseLeave(e);
			// While collapsed, the hover flags are left as they are.
			if (!this.IsCollapsed)
			{
				this.ResetHover();
			}
		}

		/// <summary>
		/// Only a change out of the hovered state resets the count, so repeated calls while not
		/// hovered leave the countdown running.
		/// </summary>
		private void ResetHover()
		{
			if (this.isHovered)
			{
				this.idleTicks = 0;
				this.isHovered = (this.isPinHovered = (this.isCloseHovered = false));
			}
		}

		public override bool ProcessMouseClick(ChartHitMouseEventArgs e)
		{
			// Expanding by click also marks the panel hovered, which keeps the countdown paused
			// until the pointer leaves.
			if (this.IsCollapsed && this.collapsedRect.Contains(e.Location))
			{
				this.isHovered = true;
				this.IsCollapsed = false;
				return true;
			}
			// The pin and close rectangles keep their last drawn positions while collapsed, so
			// these checks apply only while the panel is expanded.
			if (!this.IsCollapsed && this.pinRect.Contains(e.Location))
			{
				// While pinned, AdvanceCollapseTimer never collapses the panel; the close button
				// still does.
				this.isPinned = !this.isPinned;
				return true;
			}
			if (!this.IsCollapsed && this.closeRect.Contains(e.Location))
			{
				this.IsCollapsed = true;
				// All hover flags are cleared so the panel does not show stale highlights or keep
				// the countdown paused when it reopens.
				this.isHovered = (this.isPinHovered = (this.isCloseHovered = false));
				return true;
			}
			// Clicks inside the shown panel or its header are consumed so they do not reach the chart.
			return (!this.IsCollapsed && (this.statisticsRect.Contains(e.Location) || this.headerRect.Contains(e.Location))) || base.ProcessMouseClick(e);
		}

		/// <summary>
		/// Collapsed: a tooltip only over the marker. Expanded: a tooltip only over the pin button,
		/// whose text follows the pin state. Everywhere else the base class decides.
		/// </summary>
		internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
		{
			if (this.IsCollapsed)
			{
				if (this.collapsedRect.Contains(e.Location))
				{
					return new ChartTooltip(this.collapsedTooltip, TooltipTypes.TooltipAlignment.Default, this.collapsedRect);
				}
			}
			else if (this.pinRect.Contains(e.Location))
			{
				return new ChartTooltip(this.isPinned ? this.unpinTooltip : this.pinTooltip, TooltipTypes.TooltipAlignment.Default, this.pinRect);
			}
			return base.GetTooltip(e);
		}

		/// <summary>
		/// Rebuilds the row values. Without a strategy every row becomes empty. Positions are
		/// queried only on some calls; on the others positionsCounted stays false and the trades,
		/// long and short rows keep their previous text. Any exception is passed to
		/// Utils.GenerateException, and rows written before it keep their new values.
		/// </summary>
		public void RefreshStatisticValues()
		{
			try
			{
				if (this.rows == null)
				{
					return;
				}
				string startTime = "";
				string workTime = "";
				string balance = "";
				string allOrders = "";
				string acceptedOrders = "";
				string trades = "";
				string rejectedOrders = "";
				string canceledOrders = "";
				string openLongPositions = "";
				string openShortPositions = "";
				string closedPL = "";
				string openPL = "";
				bool positionsCounted = false;
				if (this.Strategy != null)
				{
					Account account = this.Strategy.Account;
					if (account != null)
					{
						// The balance is refreshed on every call that has an account.
						balance = account.formatTruncatePrice(account.CurrentBalance);
						// Trace: the counter at 0 passes, is set to 0, positions are counted, and
						// it then becomes 1; at 1 and 2 it is skipped; at 3 it passes and is reset
						// again. The position count therefore runs on every third call with an
						// account.
						if (this.refreshCounter % 3 == 0)
						{
							this.refreshCounter = 0;
							// Without a data cache the list is null, so positionsCounted stays
							// false and the position-based rows keep their old values.
							List<PositionItem> positions = (((DataCacheBusinessObject)account).DataCache != null) ? ((DataCacheBusinessObject)account).DataCache.GetPositionCache().GetPositions(this.Strategy) : null;
							if (positions != null)
							{
								int shortCount = 0;
								int longCount = 0;
								for (int index = 0; index < positions.Count; index++)
								{
									// A side value of 10000 counts as long; any other value counts
									// as short.
									if (positions[index].GetSide() == 10000)
									{
										longCount++;
									}
									else
									{
										shortCount++;
									}
								}
								openLongPositions = longCount.ToString();
								openShortPositions = shortCount.ToString();
								if (this.Strategy.Report.NumberOfTrades != null)
								{
									// Trades are the report's total times two plus the open
									// position count, for example 5 and 3 give 13.
									trades = ((this.Strategy.Report.NumberOfTrades[StatisticRowType.Total] * 2 + (long)positions.Count).ToString() ?? "");
								}
								positionsCounted = true;
							}
						}
						this.refreshCounter++;
					}
					object value = this.Strategy.GetOpenPL();
					// Open P/L goes through the account's price formatting only when it is a
					// double; anything else uses ToString.
					if (account != null && value is double)
					{
						openPL = account.formatTruncatePrice((double)value);
					}
					else
					{
						openPL = value.ToString();
					}
					// A missing GrossProfit yields 0.0, which is still a double and is therefore
					// still formatted through the account when one exists.
					value = ((this.Strategy.Report.GrossProfit != null) ? this.Strategy.Report.GrossProfit.Total : 0.0);
					if (account != null && value is double)
					{
						closedPL = account.formatTruncatePrice((double)value);
					}
					else
					{
						closedPL = value.ToString();
					}
					value = this.Strategy.GetAllOrdersCount();
					allOrders = value.ToString();
					// DateTime.MinValue has year 1, so this check leaves start and work time empty
					// until the strategy has a later start time.
					if (this.Strategy.GetStartTime().Year > 1)
					{
						startTime = AppHost.AppContext.CurrentContext().TimeSettings.ToLocalTime(this.Strategy.GetStartTime(), null).ToString();
						value = this.Strategy.GetWorkTime();
						workTime = this.Strategy.GetWorkTimeText();
					}
					value = this.Strategy.GetAcceptedOrdersCount();
					// Accepted and rejected counts are followed by Utils.FormatPercent of the
					// all-orders count and that count.
					acceptedOrders = value.ToString() + Utils.FormatPercent((double)this.Strategy.GetAllOrdersCount(), (double)this.Strategy.GetAcceptedOrdersCount());
					value = this.Strategy.GetRejectedOrdersCount();
					rejectedOrders = value.ToString() + Utils.FormatPercent((double)this.Strategy.GetAllOrdersCount(), (double)this.Strategy.GetRejectedOrdersCount());
					value = this.Strategy.GetCanceledOrdersCount();
					canceledOrders = value.ToString();
				}
				else
				{
					positionsCounted = true;
				}
				this.rows[StatisticsRenderer.StatisticType.StartTime].Value = startTime;
				this.rows[StatisticsRenderer.StatisticType.WorkTime].Value = workTime;
				this.rows[StatisticsRenderer.StatisticType.Balance].Value = balance;
				this.rows[StatisticsRenderer.StatisticType.allOrders].Value = allOrders;
				this.rows[StatisticsRenderer.StatisticType.AcceptedOrders].Value = acceptedOrders;
				this.rows[StatisticsRenderer.StatisticType.RejectedOrders].Value = rejectedOrders;
				if (positionsCounted)
				{
					this.rows[StatisticsRenderer.StatisticType.trades].Value = trades;
				}
				this.rows[StatisticsRenderer.StatisticType.CanceledOrders].Value = canceledOrders;
				if (positionsCounted)
				{
					this.rows[StatisticsRenderer.StatisticType.OpenLongPos].Value = openLongPositions;
					this.rows[StatisticsRenderer.StatisticType.OpenShortPos].Value = openShortPositions;
				}
				this.rows[StatisticsRenderer.StatisticType.openPL].Value = openPL;
				this.rows[StatisticsRenderer.StatisticType.closedPL].Value = closedPL;
				// Only the expanded panel shows values, so no redraw is requested while collapsed.
				if (!this.IsCollapsed)
				{
					this.chart.Renderer.NeedRedraw = true;
				}
			}
			catch (Exception exception)
			{
				Utils.GenerateException(exception);
			}
		}

		/// <summary>
		/// Images and brushes come from the current application theme. The brushes come from
		/// ChartStyles.BrushCache, and this class's Dispose does not dispose them.
		/// </summary>
		public override void ThemeChanged()
		{
			Theme theme = AppHost.AppContext2.Instance().AppTheme;
			this.pinImage = theme.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.pin.png", AppHost.BitmapVariant.t24x24);
			this.unpinImage = theme.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.unpin.png", AppHost.BitmapVariant.t24x24);
			this.closeImage = theme.GetBitmap("h_chart.advanced_chart.chart_strategy_manager_statistics_renderer.close.png", AppHost.BitmapVariant.t24x24);
			ThemeColors colors = theme.Colors;
			this.backgroundBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_SM_StatisticsRenderer_BackgroundColor);
			this.pinHoverBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_SM_StatisticsRenderer_PinUnpinBackgroundHoverColor);
			this.closeHoverBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_SM_StatisticsRenderer_CloseBackgroundHoverColor);
			this.descriptionBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_SM_StatisticsRenderer_DescriptionForeColor);
			this.valueBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_SM_StatisticsRenderer_ValueForeColor);
			this.headerBrush = ChartStyles.BrushCache.GetBrush(colors.Chart_SM_StatisticsRenderer_HeaderForeColor);
		}

		/// <summary>
		/// Besides fonts and texts, each row re-reads its description and its IsMissing flag under
		/// the current language.
		/// </summary>
		public override void Localize()
		{
			this.textFont = AppHost.AppContext2.Instance().Fonts().TextFont();
			this.headerFont = AppHost.AppContext2.Instance().Fonts().HeaderFont();
			foreach (StatisticsRenderer.StatisticRow current in this.rows.Values)
			{
				current.Refresh();
			}
			this.headerText = ChartStyles.Localizer.Text("UserControl.TSLControl.Statistics");
			this.collapsedTooltip = ChartStyles.Localizer.Text("StrategyManager.StatisticsRenderer.Statistics.Tooltip");
			this.pinTooltip = ChartStyles.Localizer.Text("StrategyManager.StatisticsRenderer.Pin.Tooltip");
			this.unpinTooltip = ChartStyles.Localizer.Text("StrategyManager.StatisticsRenderer.Unpin.Tooltip");
		}

		/// <summary>
		/// Releases only the strategy reference before the base cleanup.
		/// </summary>
		public override void Dispose()
		{
			this.strategy = null;
			base.Dispose();
		}

		private partial class StatisticRow
		{
			/// <summary>
			/// The description is filled at once from the key, while Value stays empty until
			/// RefreshStatisticValues writes it.
			/// </summary>
			public StatisticRow(string localiztionKey)
			{
				this.IsMissing = false;
				this.localizationKey = localiztionKey;
				this.Description = string.Empty;
				this.Value = string.Empty;
				this.Refresh();
			}

			public void Refresh()
			{
				// IsMissing is true when the localizer has no text for the key; Description is
				// still set to whatever Text returns for it.
				this.IsMissing = !ChartStyles.Localizer.ContainsText(this.localizationKey);
				this.Description = ChartStyles.Localizer.Text(this.localizationKey);
			}

        #region Fields

        public string Description { get; set; }
        public bool IsMissing { get; set; }
        protected internal string localizationKey;
        public string Value { get; set; }

        #endregion
    }

        #region Fields

        protected internal SolidBrush backgroundBrush;
        protected internal AdvancedChartControl chart;
        protected internal SolidBrush closeHoverBrush;
        /// <summary>
        /// The pin, close, header, body and marker rectangles are positioned by Draw, and the mouse
        /// handlers test against those last painted positions.
        /// </summary>
        protected internal Rectangle closeRect;
        protected internal Rectangle collapsedRect;
        protected internal string collapsedTooltip;
        protected internal SolidBrush descriptionBrush;
        protected internal SolidBrush headerBrush;
        protected internal Font headerFont;
        protected internal Rectangle headerRect;
        protected internal string headerText;
        /// <summary>
        /// Calls to AdvanceCollapseTimer since the last reset; the panel collapses on the call
        /// after it reaches 20.
        /// </summary>
        protected internal int idleTicks;
        protected internal bool isCloseHovered;
        protected internal bool isCollapsed;
        protected internal bool isHovered;
        protected internal bool isPinHovered;
        protected internal bool isPinned;
        protected internal SolidBrush pinHoverBrush;
        protected internal Bitmap pinImage;
        protected internal Rectangle pinRect;
        protected internal string pinTooltip;
        /// <summary>
        /// Cycles so that only every third refresh with an account queries positions.
        /// </summary>
        protected internal int refreshCounter;
        private Dictionary<StatisticsRenderer.StatisticType, StatisticsRenderer.StatisticRow> rows;
        protected internal Rectangle statisticsRect;
        protected internal StringFormat stringFormat;
        protected internal Font textFont;
        protected internal Bitmap unpinImage;
        protected internal string unpinTooltip;
        protected internal SolidBrush valueBrush;

        #endregion

        #region Fields the code above uses

        protected internal Bitmap closeImage;

        #endregion
    }
}
