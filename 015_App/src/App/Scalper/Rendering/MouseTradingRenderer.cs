/*
 * Draws one side of a scalper ladder's mouse-trading column. Orders, positions and their
 * take-profit, stop-loss and stop-limit markers appear as tools on price rows, and the mouse can
 * place, click and drag them. Data-cache events and reloads flow through AddTool(Order) into three
 * shared maps: price to tool, id to tool, and id to price. Every add and remove goes through the
 * price-level AddTool and RemoveTool, which keep those maps in step. A drag moves the grabbed tool
 * and everything linked to it, on this renderer and on the linked one, into a pending map keyed by
 * price. ProcessMouseUp, CancelDrag or a removal event then puts those pending tools back or drops
 * them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Calendar;
using Localization;
using OrderEntry2;
using Scalper;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element.Scalper.Renderers;
using com.TalnoNor.Trading.util;
using Account = com.TalnoNor.Trading.cache.Account;
using AppContext = AppContext2.AppContext;

namespace App.Scalper.Rendering
{
	/// <summary>
	/// Класс рендера трейдинг мышью
	/// </summary>
	internal partial class MouseTradingRenderer : ResizableBarBase
	{
		/// <summary>
		/// Торговый счет
		/// </summary>
		public Account Account
		{
			// Reads the ladder model's current account on every access, so it always follows the
			// account selected in the model.
			get { return Model.CurrentAccount; }
		}

		/// <summary>
		/// Тип мыши
		/// </summary>
		public MouseTraidingRendererType RendererType
		{
			// Fixed at construction; it decides the side filter in IsOwnSide, the label word in
			// Localize, the colours in ThemeChanged and the direction code sent when an order is
			// placed.
			get { return m_rendererType; }
		}
		/// <summary>
		/// Временно отключен ресайз (в момент менюшки рендера трейдинг мышью)
		/// </summary>
		public override bool ResizeTempDisabled
		{
			// While the visual-trading overlay suppresses its tooltip, resizing is held off, and
			// the mouse handlers below also return early.
			get { return m_toolTipRenderer.m_disableToolTip; }
		}

		/// <summary>
		/// Метод получения компаратора для основной сортировки ордеров
		/// </summary>
		public IComparer<Order> CreatePrimaryComparer()
		{
			// Any sort setting other than these three returns null, so callers must accept a null
			// comparer.
			if (m_settings.m_visualTradingSortSettings == PopType.PriceAscending)
				return new AscendingPriceComparer();
			else if (m_settings.m_visualTradingSortSettings == PopType.PriceDescending)
				return new DescendingPriceComparer();
			else if (m_settings.m_visualTradingSortSettings == PopType.AmountDescending)
				return new DescendingAmountComparer();

			return null;
		}

		/// <summary>
		/// Метод получения компаратора для дополнительной сортировки ордеров
		/// </summary>
		public IComparer<Order> CreateSecondaryComparer()
		{
			// Same mapping as CreatePrimaryComparer but driven by the secondary sort setting;
			// unmatched values return null.
			if (m_settings.m_visualTradingSortSettingsSL == PopType.PriceAscending)
				return new AscendingPriceComparer();
			else if (m_settings.m_visualTradingSortSettingsSL == PopType.PriceDescending)
				return new DescendingPriceComparer();
			else if (m_settings.m_visualTradingSortSettingsSL == PopType.AmountDescending)
				return new DescendingAmountComparer();

			return null;
		}

		/// <summary>
		/// Идентификатор колонки
		/// </summary>
		public override string ColumnId
		{
			// Gives a separate id per side, for example "MouseTrading_Buy" and
			// "MouseTrading_Sell".
			get { return string.Format("MouseTrading_{0}", RendererType); }
		}

		/// <summary>
		/// Режим внесения стоп-поручения
		/// </summary>
		public bool IsStopMode
		{
			// Stop mode holds when the flag is set and stops are allowed, or whenever limits are
			// not allowed; for example, with the flag false and limits refused the result is still
			// true, so a click falls back to a stop.
			get { return m_isTradingRequestAvailable && IsStopAllowed || !IsLimitAllowed; }
			// The setter only stores the request flag; the getter still checks permissions on
			// every read.
			set { m_isTradingRequestAvailable = value; }
		}

		/// <summary>
		/// Доступность внесения лимитного торгового поручения
		/// </summary>
		public bool IsLimitAllowed
		{
			// Each read runs a fresh trading-availability check for this account and instrument
			// with order-type code 10030; the result is not cached.
			get { return OrderService.CheckTradingAvailable(new List<Account> { Account }, Model.Instrument, 10030, Utils.DefaultCheckOptions, -1, -1, -1, false, false, false, true, null, true, false).IsSuccess; }
		}

		/// <summary>
		/// Доступность внесения Стоп торгового поручения
		/// </summary>
		public bool IsStopAllowed
		{
			// Same check as IsLimitAllowed but with code 10073, which is also the order-type code
			// ProcessMouseClick sends in stop mode.
			get { return OrderService.CheckTradingAvailable(new List<Account> { Account }, Model.Instrument, 10073, Utils.DefaultCheckOptions, -1, -1, -1, false, false, false, true, null, true, false).IsSuccess; }
		}

		/// <summary>
		/// Возможен ли запуск трейдинг мышью
		/// </summary>
		public bool CanTrade
		{
			// Each read can run both availability checks, and Draw evaluates this once per visible
			// row.
			get { return Model.IsTradingAllowed && (IsLimitAllowed || IsStopAllowed); }
		}

		/// <summary>
		/// Subscribes to data-cache order, take-profit and stop-loss events and to the model's
		/// price scrolling; Dispose removes these subscriptions.
		/// </summary>
		public MouseTradingRenderer(ScalperSettings settings, ScalperLadder model,
			MouseTraidingRendererType rendType,
			VisualTradingController visualTradingController,
			VisualTradingOverlay toolTipRenderer) : base(settings, model)
		{
			// Price-to-tool map holding the tool shown on each row; it is also the lock object for
			// every add and remove.
			m_volumeScaleToolsPrice = new ConcurrentDictionary<double, VisualToolBase>();
			// Id-to-tool map; derived markers use the order id with a suffix such as "-TP", "-SL",
			// "-SLL" or "-STL".
			m_volumeScaleTools = new ConcurrentDictionary<string, VisualToolBase>();
			// Id-to-price map, used to find a tool's row when only its id is known.
			m_volumeScaleToolsPriceById = new ConcurrentDictionary<string, double>();
			// Holds tools lifted off the column during a drag, keyed by their shifted price, until
			// they are applied or dropped.
			m_pendingToolAdd = new ConcurrentDictionary<double, VisualToolBase>();

			m_rendererType = rendType;
			m_visualTradingController = visualTradingController;
			m_toolTipRenderer = toolTipRenderer;

			// The maps are created before these subscriptions because every handler reads them.
			AppContext.CurrentUser().Session.GetDataCache().AddOrderChanged(OnOrderChanged);
			AppContext.CurrentUser().Session.GetDataCache().AddOrderRemoved(OnOrderRemoved);
			AppContext.CurrentUser().Session.GetDataCache().AdpriviTecdded(OnOrderChanged);
			AppContext.CurrentUser().Session.GetDataCache().AddOrderUpdated(OnOrderChanged);
			AppContext.CurrentUser().Session.GetDataCache().AddOrderCancelled(OnOrderRemoved);
			AppContext.CurrentUser().Session.GetDataCache().AddTakeProfitChanged(OnTakeProfitChanged);
			AppContext.CurrentUser().Session.GetDataCache().AddTakeProfitRemoved(OnTakeProfitRemoved);
			AppContext.CurrentUser().Session.GetDataCache().AddStopLossChanged(OnStopLossChanged);
			AppContext.CurrentUser().Session.GetDataCache().AddStopLossRemoved(OnStopLossRemoved);
			Model.PriceScrolled += OnPriceScrolled;
			// Centers label text both ways inside the label box drawn by DrawStopLabel.
			m_empSF = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
			m_showPathLine = settings.ShowPathLine;
		}

		/// <summary>
		/// Обработка снятия ордера
		/// </summary>
		void OnOrderRemoved(DataCache sender, Order order)
		{
			// Removes every derived marker of the order, then ends any drag involving it, then
			// removes the order's own row.
			VisualToolBase tool;
			double priceById;
			// For an order with id "42" the derived ids are "42-TP", "42-SL", "42-SLL" and
			// "42-STL"; the Format call yields the same shape as the Concat calls.
			string takeProfitId = string.Concat(order.Id, "-TP");
			string stopLossId = string.Concat(order.Id, "-SL");
			string stopLossLimitId = string.Concat(order.Id, "-SLL");
			string stopLimitId = string.Format("{0}-{1}", order.Id, "STL");

			// A marker is removed only if its id has a recorded price; RemoveTool uses that price
			// to find the row.
			if (m_volumeScaleTools.TryGetValue(takeProfitId, out tool) &&
				!string.IsNullOrEmpty(tool.Id) && m_volumeScaleToolsPriceById.TryGetValue(tool.Id, out priceById))
			{
				RemoveTool(priceById, tool);
			}
			if (m_volumeScaleTools.TryGetValue(stopLossId, out tool) &&
				!string.IsNullOrEmpty(tool.Id) && m_volumeScaleToolsPriceById.TryGetValue(tool.Id, out priceById))
			{
				RemoveTool(priceById, tool);
			}
			if (m_volumeScaleTools.TryGetValue(stopLossLimitId, out tool) &&
				!string.IsNullOrEmpty(tool.Id) && m_volumeScaleToolsPriceById.TryGetValue(tool.Id, out priceById))
			{
				RemoveTool(priceById, tool);
			}
			if (m_volumeScaleTools.TryGetValue(stopLimitId, out tool) &&
				!string.IsNullOrEmpty(tool.Id) && m_volumeScaleToolsPriceById.TryGetValue(tool.Id, out priceById))
			{
				RemoveTool(priceById, tool);
			}

			if (pendingMovingTool != null)
			{
				// A drag in progress of this order or any of its derived markers is abandoned, and
				// the pending markers of both sides are thrown away instead of put back.
				if (pendingMovingTool.Id == order.Id
				|| pendingMovingTool.Id == takeProfitId
				|| pendingMovingTool.Id == stopLossId
				|| pendingMovingTool.Id == stopLossLimitId
				|| pendingMovingTool.Id == stopLimitId)
				{
					pendingMovingTool = null;
					m_capturedTool = null;
					// Passing false clears the pending maps of both renderers without re-adding,
					// because the markers they hold belong to the removed order.
					m_linkedRenderer.ApplyPendingTools(false);
					ApplyPendingTools(false);
				}
			}

			// Runs last, so the main row is removed even when no derived marker or drag was found.
			RemoveTool(order);
		}

		/// <summary>
		/// Обработка изменения ордера
		/// </summary>
		void OnOrderChanged(DataCache sender, Order order)
		{
			// Ignores order types outside the visual-trading group unless the order is a position.
			if (!OrderTypeGroups.VisualTradingTypes.Contains(order.GetOrderType()) && !(order is IPosition))
				return;

			// Both renderers get the order; AddTool rejects the side that does not match, so only
			// one of them places a row.
			AddTool(order, null);
			m_linkedRenderer.AddTool(order, null);

			// With trading pools on auto start, an order of the other side keeps its main row in
			// the linked renderer, and its take-profit and stop-loss markers are kept on this
			// renderer.
			if (Utils.IsTradingPoolsAutoStart() && !IsOwnSide(order))
			{
				// An activated-limit order is looked up under its "-STL" id, which is how AddTool
				// stores its second row.
				var toolId = order.IsActivatedLimit ? string.Concat(order.Id, "-STL") : order.Id;
				VisualToolBase tool;
				if (!m_linkedRenderer.m_volumeScaleTools.TryGetValue(toolId, out tool))
					return;

				// For order type 10033 before the limit activates, the markers attach to the first
				// linked tool, which AddTool sets to the row at the order price.
				if (order.GetOrderType() == 10033 && !order.IsActivatedLimit &&
					tool.LinkedTools != null && tool.LinkedTools.Count > 0)
					tool = tool.LinkedTools[0];

				if (!double.IsNaN(order.GetTakeProfitLevel()))
				{
					VisualToolBase tp;
					double priceById;
					if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-TP"), out tp) &&
						!string.IsNullOrEmpty(tp.Id) && m_volumeScaleToolsPriceById.TryGetValue(tp.Id, out priceById))
					{
						// An existing take-profit marker moves only when its recorded price
						// differs from the order's current take-profit price.
						if (priceById != order.GetTakeProfitPrice())
						{
							RemoveTool(priceById, tp);
							AddTool(order.GetTakeProfitPrice(), tp);
						}

						// Keeps the marker in the main tool's linked list exactly once, so a drag
						// of the main row carries it along.
						if (tool.LinkedTools == null || !tool.LinkedTools.Contains(tp))
						{
							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							tool.LinkedTools.Add(tp);
						}
					}
					else
					{
						// No marker yet, so a new take-profit tool is built for the order and
						// placed at its take-profit price.
						var aloTP = new TakeProfitTool(null, order, this);
						AddTool(order.GetTakeProfitPrice(), aloTP);
						if (tool.LinkedTools == null)
							tool.LinkedTools = new List<VisualToolBase>();
						tool.LinkedTools.Add(aloTP);
					}
				}
				else
				{
					// A NaN take-profit level means there is none, so any existing marker is
					// removed and unlinked.
					VisualToolBase tp;
					double priceById;
					if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-TP"), out tp) && !string.IsNullOrEmpty(tp.Id) && m_volumeScaleToolsPriceById.TryGetValue(tp.Id, out priceById))
					{
						RemoveTool(priceById, tp);
						if (tool.LinkedTools != null)
							tool.LinkedTools.Remove(tp);
					}
				}

				// Stop-loss handling mirrors take-profit, with an extra limit marker when the
				// order has a stop-loss limit.
				if (!double.IsNaN(order.GetStopLossActivatePrice()))
				{
					VisualToolBase sl, sll;
					double priceById;
					if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-SL"), out sl) && !string.IsNullOrEmpty(sl.Id) && m_volumeScaleToolsPriceById.TryGetValue(sl.Id, out priceById))
					{
						if (priceById != order.GetStopLossPrice())
						{
							RemoveTool(priceById, sl);
							AddTool(order.GetStopLossPrice(), sl);
						}

						if (tool.LinkedTools == null || !tool.LinkedTools.Contains(sl))
						{
							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							tool.LinkedTools.Add(sl);
						}
					}
					else
					{
						sl = new StopLossOrderRow(null, order, this);
						AddTool(order.GetStopLossPrice(), sl);
						if (tool.LinkedTools == null)
							tool.LinkedTools = new List<VisualToolBase>();
						tool.LinkedTools.Add(sl);
					}

					// The limit marker is linked both to the main tool and to the stop-loss
					// marker, so dragging either one carries it.
					if (order.HasStopLossLimit)
					{
						if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-SLL"), out sll) && !string.IsNullOrEmpty(sll.Id) && m_volumeScaleToolsPriceById.TryGetValue(sll.Id, out priceById))
						{
							if (priceById != order.GetStopLossLimitPrice())
							{
								RemoveTool(priceById, sll);
								AddTool(order.GetStopLossLimitPrice(), sll);
							}

							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							if (!tool.LinkedTools.Contains(sll))
								tool.LinkedTools.Add(sll);

							if (sl.LinkedTools == null)
								sl.LinkedTools = new List<VisualToolBase>();
							if (!sl.LinkedTools.Contains(sll))
								sl.LinkedTools.Add(sll);
						}
						else
						{
							// A new limit marker is the same row type as the stop-loss, marked
							// with IsStopLossLimit.
							sll = new StopLossOrderRow(null, order, this) { IsStopLossLimit = true };
							AddTool(order.GetStopLossLimitPrice(), sll);
							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							tool.LinkedTools.Add(sll);
							if (sl.LinkedTools == null)
								sl.LinkedTools = new List<VisualToolBase>();
							sl.LinkedTools.Add(sll);
						}
					}
					else if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-SLL"), out sll) && !string.IsNullOrEmpty(sll.Id) && m_volumeScaleToolsPriceById.TryGetValue(sll.Id, out priceById))
					{
						RemoveTool(priceById, sll);
						if (tool.LinkedTools != null)
							tool.LinkedTools.Remove(sll);
						if (sl?.LinkedTools != null)
						{
							sl.LinkedTools.Remove(sll);
						}
					}
				}
				else
				{
					// No stop-loss at all: the limit marker is removed before the stop-loss
					// marker, and both are unlinked from the main tool.
					VisualToolBase sl, sll;
					double priceById, sllPrice;
					if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-SL"), out sl) && !string.IsNullOrEmpty(sl.Id) && m_volumeScaleToolsPriceById.TryGetValue(sl.Id, out priceById))
					{
						if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-SLL"), out sll) && !string.IsNullOrEmpty(sll.Id) && m_volumeScaleToolsPriceById.TryGetValue(sll.Id, out sllPrice))
						{
							RemoveTool(sllPrice, sll);
							if (tool.LinkedTools != null)
								tool.LinkedTools.Remove(sll);
							if (sl.LinkedTools != null)
							{
								sl.LinkedTools.Remove(sll);
							}
						}
						RemoveTool(priceById, sl);
						if (tool.LinkedTools != null)
							tool.LinkedTools.Remove(sl);
					}
				}
			}
		}

		/// <summary>
		/// Обработка изменения тейк-профита ордера
		/// </summary>
		void OnTakeProfitChanged(DataCache sender, Order order)
		{
			// Requires the order's main row in the linked renderer; without it the take-profit
			// marker is not rebuilt.
			VisualToolBase tool;
			if (!m_linkedRenderer.m_volumeScaleTools.TryGetValue(order.Id, out tool))
				return;

			VisualToolBase tp;
			double priceById;
			// The old marker is always removed first so that the new one from AddTool does not
			// merge with a stale entry.
			if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-TP"), out tp) && !string.IsNullOrEmpty(tp.Id) && m_volumeScaleToolsPriceById.TryGetValue(tp.Id, out priceById))
			{
				RemoveTool(priceById, tp);
				if (tool.LinkedTools != null)
					tool.LinkedTools.Remove(tp);
			}

			// AddTool returns null when the take-profit order fails the account, instrument or
			// side checks, and then nothing is linked.
			var workedOrder = AddTool(order.GetTakeProfitOrder(), order);
			if (workedOrder != null)
			{
				if (tool.LinkedTools == null)
					tool.LinkedTools = new List<VisualToolBase>();
				tool.LinkedTools.Add(workedOrder);
			}
		}

		/// <summary>
		/// Обработка удаления тейк-профита ордера
		/// </summary>
		void OnTakeProfitRemoved(DataCache sender, Order order)
		{
			// Removes the take-profit order's own row, then cancels a drag of that row by clearing
			// the drag and hover references.
			RemoveTool(order.GetTakeProfitOrder());
			if (pendingMovingTool != null && pendingMovingTool.Id == order.GetTakeProfitOrder().Id)
			{
				pendingMovingTool = null;
				m_capturedTool = null;
			}
		}

		/// <summary>
		/// Обработка изменения стоп-лосса ордера
		/// </summary>
		void OnStopLossChanged(DataCache sender, Order order)
		{
			// Same precondition as OnTakeProfitChanged: the order's main row must be in the linked
			// renderer.
			VisualToolBase tool;
			if (!m_linkedRenderer.m_volumeScaleTools.TryGetValue(order.Id, out tool))
				return;

			VisualToolBase sl;
			double priceById;
			if (m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-SL"), out sl) && !string.IsNullOrEmpty(sl.Id) && m_volumeScaleToolsPriceById.TryGetValue(sl.Id, out priceById))
			{
				RemoveTool(priceById, sl);
				if (tool.LinkedTools != null)
					tool.LinkedTools.Remove(sl);
			}

			// For a position with an activated limit, the limit marker id is built from the
			// stop-loss order's id instead of the position's id.
			string stopLossLimitId = order is IPosition && order.IsActivatedLimit ? string.Concat(order.GetStopLossOrder().Id, "-SLL") : string.Concat(order.Id, "-SLL");
			if (m_volumeScaleTools.TryGetValue(stopLossLimitId, out sl) && !string.IsNullOrEmpty(sl.Id) && m_volumeScaleToolsPriceById.TryGetValue(sl.Id, out priceById))
			{
				RemoveTool(priceById, sl);
				if (tool.LinkedTools != null)
					tool.LinkedTools.Remove(sl);
			}

			// The rebuilt stop-loss and its own linked tools, such as its limit marker, are added
			// to the main tool's links so a drag moves them together.
			var newSl = AddTool(order.GetStopLossOrder(), order);
			if (newSl != null)
			{
				if (tool.LinkedTools == null)
					tool.LinkedTools = new List<VisualToolBase>();
				tool.LinkedTools.Add(newSl);
				if (newSl.LinkedTools != null)
					tool.LinkedTools.AddRange(newSl.LinkedTools);
			}
		}

		/// <summary>
		/// Обработка удаления стоп-лосса ордера
		/// </summary>
		void OnStopLossRemoved(DataCache sender, Order order)
		{
			// Removes the stop-loss order's row and cancels any drag of it.
			RemoveTool(order.GetStopLossOrder());
			if (pendingMovingTool != null && pendingMovingTool.Id == order.GetStopLossOrder().Id)
			{
				pendingMovingTool = null;
				m_capturedTool = null;
			}

			VisualToolBase sll;
			// For positions, the limit marker is removed using the stop-loss order price as a
			// hint; RemoveTool falls back to the marker's recorded price when that row does not
			// match.
			if (order is IPosition && order.HasStopLossLimit && m_volumeScaleTools.TryGetValue(string.Concat(order.GetStopLossOrder().Id, "-SLL"), out sll))
				RemoveTool(order.GetStopLossOrder().Price, sll);
		}

		/// <summary>
		/// Рисование VolumeScalper'a
		/// </summary>
		/// <param name="gr">Область рендеринга</param>
		public override void Draw(Graphics gr)
		{
			// Drawing is clipped to this column, and the clip is reset at the end.
			gr.SetClip(m_columnRect);

			base.Draw(gr);

			Rectangle drawBoundsMain = Rectangle.Empty;
			Rectangle drawBoundsPending = Rectangle.Empty;

			// One shared context in normal mode is passed to every tool drawn in this pass.
			var state = new DrawContext { Mode = DrawMode.Normal };

			VisualToolBase tool;
			for (int i = 0; i < Model.Levels.Count; i++)
			{
				// Draws one rectangle per visible level: placed tools, pending drag tools and the
				// hover outline.
				PriceLevel item = Model.Levels[i];

				int y = Model.GetRowPixel(m_columnRect.Top, i);

				// On the sell side each row starts one pixel further right and is one pixel
				// narrower.
				var moderRectWidthVal = RendererType == MouseTraidingRendererType.Sell ? m_columnRect.X + 1 : m_columnRect.X;
				var restRectWidthVal = RendererType == MouseTraidingRendererType.Sell ? m_columnRect.Width - 1 : m_columnRect.Width;

				Rectangle rect = new Rectangle(moderRectWidthVal, y + 1, restRectWidthVal, Model.RowHeight - 1);

				double price = Model.GetPriceByRow(i);
				if (item.Highlight == CellHighlight.Disabled)
				{
					gr.FillRectangle(m_settings.DisabledRowBrush, rect);
				}

				tool = null;
				// The captured tool is not drawn here; its rectangle is saved and it is drawn
				// after the loop, on top of the rows below it.
				if (m_volumeScaleToolsPrice.TryGetValue(price, out tool))
				{
					if (m_capturedTool == tool)
						drawBoundsMain = rect;
					else
						tool.Draw(gr, rect, state);
				}

				// Pending drag tools are drawn at their shifted prices, so linked markers follow
				// the pointer.
				if (m_pendingToolAdd.TryGetValue(price, out tool))
					tool.Draw(gr, rect, state);

				// The hover outline appears only when trading is allowed, the pointer row matches,
				// no drag is running and the tooltip is not suppressed.
				if (CanTrade && !double.IsNaN(m_tradeThroughHoverPrice) && m_tradeThroughHoverPrice == price 
					&& pendingMovingTool == null && !m_toolTipRenderer.m_disableToolTip)
					drawBoundsPending = rect;
			}

			if (m_capturedTool != null && !drawBoundsMain.IsEmpty)
				m_capturedTool.Draw(gr, drawBoundsMain, state);

			// The dragged tool is drawn only while its position lies strictly between the anchor
			// price and the top price.
			if (pendingMovingTool != null && pendingMovingToolPosition < Model.TopPrice && pendingMovingToolPosition > Model.ComputeAnchorPrice())
			{
				var rect = new Rectangle(m_columnRect.X, Model.GetPixelByPrice(m_columnRect.Top, pendingMovingToolPosition), m_columnRect.Width, Model.RowHeight);
				pendingMovingTool.Draw(gr, rect, state);
			}

			if (!drawBoundsPending.IsEmpty)
				gr.DrawRectangle(m_settings.HoverPen, drawBoundsPending);

			gr.ResetClip();
		}

		/// <summary>
		/// Рисование подписи типа поручения у курсора
		/// </summary> 
		/// <param name="gr">Рендер</param>
		public void DrawStopLabel(Graphics gr)
		{
			// The label appears only while trading is allowed and the pointer is over a price row.
			if (CanTrade && !double.IsNaN(m_tradeThroughHoverPrice))
			{
				//Обработка трейдинг мышью
				Rectangle TIA = Rectangle.Empty;
				Point location = m_tradeThroughHoverPosition;

				string comandName;
				// In stop mode the tester build shows the "Stop Limit" word instead of "Stop".
				if (IsStopMode)
					comandName = Utils.IsTesterMode ? wordPending : wordStop;
				else
					comandName = wordLimit;

				// The box is the text width plus 10 pixels, 16 pixels high and 15 pixels below the
				// pointer; it sits 10 pixels right of the pointer on the sell side and ends at the
				// pointer on the buy side.
				TIA.Width = (int)gr.MeasureString(comandName, m_textFont).Width + 10;
				TIA.Height = 16;
				TIA.Location = new Point(location.X + (RendererType == MouseTraidingRendererType.Sell ? 10 : -TIA.Width), location.Y + 15);
				ThemeManager.DrawAdvancedButton(gr, m_TIABackColor, Pens.Black, TIA, null, AdvancedButtonGroupLocation.None, true, 7);
				gr.DrawString(comandName, m_textFont, Brushes.White, TIA, m_empSF);
			}
		}

		/// <summary>
		/// Получить курсор
		/// </summary>
		/// <returns>Курсор</returns>
		public override Cursor GetCursor(Point location)
		{
			// A cursor from the base, such as for resizing, takes priority over anything chosen
			// here.
			Cursor c = base.GetCursor(location);
			if (c != null)
			{
				return c;
			}

			if (!m_columnRect.Contains(location))
				return base.GetCursor(location);

			// During a drag the cursor shows whether the current position is a valid new price for
			// the dragged tool.
			if (pendingMovingTool != null)
			{
				if (pendingMovingTool.IsValidNewPrice(pendingMovingToolPosition))
					return cursorDragInProgress;
				else
					return Cursors.No;
			}

			if (CanTrade)
			{
				if (m_capturedTool != null)
				{
					// Over the icon of a draggable captured tool the move cursor appears; over its
					// buttons, c is returned, and c is null at this point.
					if (m_capturedTool.AllowDrag && m_capturedTool.IsIconArea(location.X))
						return cursorMove;
					else if (m_capturedTool.IsButtonArea(location.X))
						return c;
				}

				return base.GetCursor(location);
			}
			else if (m_capturedTool != null)
				return m_defaultCursor;

			return base.GetCursor(location);
		}

		/// <summary>
		/// Локализация
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			// Refreshes the side word and the three order-type words used by DrawStopLabel.
			wordCommand = (RendererType == MouseTraidingRendererType.Buy) ? Localizer.GetString("property.Buy") : Localizer.GetString("property.Sell");
			wordStop = Localizer.GetString("property.Stop");
			wordPending = Localizer.GetString("property.Stop Limit");
			wordLimit = Localizer.GetString("property.Limit");
		}

		/// <summary>
		/// Обработка смены выбранной темы
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// Reloads the side colour, both drag cursors, the default cursor, the font and the
			// label brush from the current theme.
			Color = m_rendererType == MouseTraidingRendererType.Buy ? ThemeManager.Current2().ThemePalette.ScalperMouseTradingBuyBackColor : ThemeManager.Current2().ThemePalette.ScalperMouseTradingSellBackColor;
			cursorMove = ImageLoader.LoadCursor("p_visual_trading.cursor-move.png", 0, 0);
			cursorDragInProgress = ImageLoader.LoadCursor("p_visual_trading.cursor-move-active.png", 0, 0);
			m_defaultCursor = ThemeManager.Current2().ThemePalette.GetCursor(ThemeManager.Current2().ThemePalette.Chart_BilletHoverCursor);
			// Only tools placed on the column are told about the theme change; tools held in the
			// pending map are not.
			foreach (VisualToolBase volumeToolsPrice in this.m_volumeScaleToolsPrice.Values)
			{
				volumeToolsPrice.ThemeChanged();
			}
			this.m_textFont = ThemeManager.Current2().ThemePalette.Font_12px_regular;
			this.m_TIABackColor = m_rendererType == MouseTraidingRendererType.Buy ? ThemeManager.Current2().ThemePalette.ChartVisualTrading_buyBackgroundActiveBrush : ThemeManager.Current2().ThemePalette.ChartVisualTrading_sellBackgroundActiveBrush;
		}

		/// <summary>
		/// Очиска коллекции инструментов VisualTrading
		/// </summary>
		public void ReloadOrders()
		{
			// All three maps are cleared first; ApplyPendingTools then puts any held drag tools
			// back and empties the pending map.
			this.m_volumeScaleToolsPrice.Clear();
			this.m_volumeScaleTools.Clear();
			this.m_volumeScaleToolsPriceById.Clear();
			this.ApplyPendingTools(true);
			// Orders are rebuilt with the same type-or-position filter as OnOrderChanged, then
			// positions are added; AddTool drops entries of the other side.
			foreach (Order order in AppContext.CurrentUser().Session.GetDataCache().GetOrders(Model.Instrument, Model.CurrentAccount, null, false))
				if (OrderTypeGroups.VisualTradingTypes.Contains(order.GetOrderType()) || order is IPosition)
					this.AddTool(order, null);

			foreach (Order stopOrder in AppContext.CurrentUser().Session.GetDataCache().GetPositions(Model.Instrument, Model.CurrentAccount))
				this.AddTool(stopOrder, null);
		}

		/// <summary>
		/// Добавить инструменты VisualTrading на график
		/// </summary>
		public void RebuildTools()
		{
			// Attaches take-profit and stop-loss markers to main rows that already exist in the
			// linked renderer, so that renderer must be loaded first; orders missing there are
			// skipped.
			foreach (Order order in AppContext.CurrentUser().Session.GetDataCache().GetOrders(Model.Instrument, Model.CurrentAccount, null, false))
			{
				if (OrderTypeGroups.VisualTradingTypes.Contains(order.GetOrderType()) || order is IPosition)
				{
					VisualToolBase tool;
					if (!m_linkedRenderer.m_volumeScaleTools.TryGetValue(order.Id, out tool))
						continue;

					// As in OnOrderChanged, for order type 10033 the markers attach to the first
					// linked tool.
					if (order.GetOrderType() == 10033 && tool.LinkedTools != null && tool.LinkedTools.Count > 0)
						tool = tool.LinkedTools[0];

					// Without auto-start pools the markers come from the order's own take-profit
					// and stop-loss orders; with auto start, markers are built from the levels,
					// and only for orders of the other side.
					if (!Utils.IsTradingPoolsAutoStart())
					{
						if (order.GetTakeProfitOrder() != null)
						{
							var takeProfit = this.AddTool(order.GetTakeProfitOrder(), order);
							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							tool.LinkedTools.Add(takeProfit);
						}
						if (order.GetStopLossOrder() != null)
						{
							var stopLoss = this.AddTool(order.GetStopLossOrder(), order);
							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							tool.LinkedTools.Add(stopLoss);
						}
					}
					else if (!IsOwnSide(order))
					{
						if (!double.IsNaN(order.GetTakeProfitLevel()))
						{
							var aloTP = new TakeProfitTool(null, order, this);
							this.AddTool(order.GetTakeProfitPrice(), aloTP);
							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							tool.LinkedTools.Add(aloTP);
						}
						if (!double.IsNaN(order.GetStopLossActivatePrice()))
						{
							var aloSl = new StopLossOrderRow(null, order, this);
							this.AddTool(order.GetStopLossPrice(), aloSl);
							if (tool.LinkedTools == null)
								tool.LinkedTools = new List<VisualToolBase>();
							tool.LinkedTools.Add(aloSl);
							// A stop-loss limit marker is linked to the main tool and to the
							// stop-loss marker, as in OnOrderChanged.
							if (!double.IsNaN(order.GetStopLossLimitLevel()))
							{
								var aloSLL = new StopLossOrderRow(null, order, this) { IsStopLossLimit = true };
								this.AddTool(order.GetStopLossLimitPrice(), aloSLL);
								tool.LinkedTools.Add(aloSLL);
								if (aloSl.LinkedTools == null)
									aloSl.LinkedTools = new List<VisualToolBase>();
								aloSl.LinkedTools.Add(aloSLL);
							}
						}
					}
				}
			}

			// Positions get markers from their take-profit and stop-loss orders when their main
			// row exists in the linked renderer.
			foreach (Order stopOrder in AppContext.CurrentUser().Session.GetDataCache().GetPositions(Model.Instrument, Model.CurrentAccount))
			{
				VisualToolBase tool;
				if (m_linkedRenderer.m_volumeScaleTools.TryGetValue(stopOrder.Id, out tool))
				{
					if (stopOrder.GetTakeProfitOrder() != null)
					{
						var takeProfit = this.AddTool(stopOrder.GetTakeProfitOrder(), stopOrder);
						if (tool.LinkedTools == null)
							tool.LinkedTools = new List<VisualToolBase>();
						tool.LinkedTools.Add(takeProfit);
					}

					if (stopOrder.GetStopLossOrder() != null)
					{
						var stopLoss = this.AddTool(stopOrder.GetStopLossOrder(), stopOrder);
						if (tool.LinkedTools == null)
							tool.LinkedTools = new List<VisualToolBase>();
						tool.LinkedTools.Add(stopLoss);
					}
				}
			}
		}

		/// <summary>
		/// Метод добавления объектов VisualTrading
		/// </summary> 
		/// <param name="order">Ордер</param>
		/// <param name="parent">Родительский ордер</param>
		/// <returns>Тул трейдинг мышью</returns>
		VisualToolBase AddTool(Order order, Order parent = null)
		{
			// Orders of another account or instrument are not shown and return null.
			if (Model.CurrentAccount != order.GetAccount())
				return null;

			if (!NumberFormat.IsSameInstrument(Model.Instrument, order.Instrument))
				return null;

			// An order of the other side is not shown here; a position of the other side also has
			// any old row removed, which covers a position that changed direction.
			if (!IsOwnSide(order))
			{
				if (order is IPosition)
					RemoveTool(order);
				return null;
			}

			VisualToolBase multyTapSettedUp = null, secondWorking = null;
			// A tool already known under the order id or its "-STL" id is updated; otherwise new
			// tools are built.
			if (!m_volumeScaleTools.TryGetValue(order.Id, out multyTapSettedUp) &&
				!m_volumeScaleTools.TryGetValue(string.Concat(order.Id, "-STL"), out multyTapSettedUp))
			{
				// For order type 10033 a second row is also built: a stop-loss-limit row once the
				// stop has activated, otherwise a stop-limit row.
				if (order.GetOrderType() == 10033)
				{
					if (order.IsStopActivated())
						secondWorking = new StopLossOrderRow(order, parent, this) { IsStopLossLimit = true };
					else
						secondWorking = new StopLimitOrderRow(null, order, this);
				}

				multyTapSettedUp = VisualToolBase.CreateTool(order, parent, this);
			}
			else
			{
				// An update to the tool being dragged is ignored and returns null, so the drag is
				// not disturbed.
				if (pendingMovingTool != null && pendingMovingTool.Id == multyTapSettedUp.Id)
					return null;

				double priceById;
				if (!string.IsNullOrEmpty(multyTapSettedUp.Id) && m_volumeScaleToolsPriceById.TryGetValue(multyTapSettedUp.Id, out priceById))
				{
					// When the limit has activated but the tool is not yet a stop-limit row, the
					// order's row is removed and its first linked tool becomes the second row.
					if (order.IsActivatedLimit && !(multyTapSettedUp is StopLimitOrderRow))
					{
						RemoveTool(order);
						if (multyTapSettedUp.LinkedTools?.Count > 0)
							secondWorking = multyTapSettedUp.LinkedTools[0];
					}
					else
						RemoveTool(priceById, multyTapSettedUp);

					// Every linked tool with a recorded price is taken off the column; the last
					// one found becomes the second row to place again.
					if (multyTapSettedUp.LinkedTools != null)
						foreach (var item in multyTapSettedUp.LinkedTools)
							if (m_volumeScaleToolsPriceById.TryRemove(item.Id, out priceById))
							{
								RemoveTool(priceById, item);
								secondWorking = item;
							}
				}
				else
				{
					// A priced tool with no recorded price is rebuilt from the order rather than
					// reused.
					if (multyTapSettedUp is PricedTool && order != null)
					{
						multyTapSettedUp = VisualToolBase.CreateTool(order, parent, this);
					}
				}
			}

			// For order type 10033 with a second row, the main tool sits at the rounded stop price
			// and links the second row, which sits at the rounded order price.
			if (order.GetOrderType() == 10033 && secondWorking != null)
			{
				bool activeLimit = order.IsActivatedLimit;
				double validPrice = (double)Model.Instrument.RoundPriceToNearestPointSize(order.GetStopPrice());
				// Once the limit has activated, the main tool is not placed again and only the
				// second row is shown.
				if (!activeLimit)
				{
					AddTool(validPrice, multyTapSettedUp);
					multyTapSettedUp.LinkedTools = new List<VisualToolBase>();
					multyTapSettedUp.LinkedTools.Add(secondWorking);
				}

				if (secondWorking is StopLimitOrderRow volumeTraidingWorking)
					volumeTraidingWorking.SetParentOrder(order);

				validPrice = (double)Model.Instrument.RoundPriceToNearestPointSize(order.Price);
				AddTool(validPrice, secondWorking);
			}
			else if (multyTapSettedUp != null)
			{
				// All other tools sit at the order price rounded to the instrument's point size,
				// so they match the row keys used by Draw.
				double validPrice = (double)Model.Instrument.RoundPriceToNearestPointSize(order.Price);
				AddTool(validPrice, multyTapSettedUp);
			}

			return multyTapSettedUp;
		}

		/// <summary>
		/// Метод добавления объектов VisualTrading
		/// </summary>
		/// <param name="price">Цена установки</param>
		/// <param name="newTool">Тул VisualTrading</param>
		public void AddTool(double price, VisualToolBase newTool)
		{
			// Both the add and the remove lock the price map, so the three maps change together.
			lock (m_volumeScaleToolsPrice)
			{
				if (!string.IsNullOrEmpty(newTool.Id))
				{
					// An id may hold several ids separated by ';'; for example "A;B" maps both "A"
					// and "B" to this price.
					var ids = newTool.Id.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

					bool isMT = newTool is ToolGroup2;

					for (int i = 0; i < ids.Length; i++)
					{
						if (isMT)
						{
							var mt = newTool as ToolGroup2;
							// For a ToolGroup2, each id maps to the sub-tool FindTool returns for
							// it rather than to the group.
							m_volumeScaleTools[ids[i]] = mt.FindTool(ids[i]);
						}
						else
							m_volumeScaleTools[ids[i]] = newTool;

						m_volumeScaleToolsPriceById[ids[i]] = price;
					}
				}

				VisualToolBase tool;
				// An empty row simply takes the new tool.
				if (!m_volumeScaleToolsPrice.TryGetValue(price, out tool))
				{
					m_volumeScaleToolsPrice[price] = newTool;
					return;
				}

				// An occupied row asks its tool to absorb the new one; a non-null result replaces
				// the row and a null result empties it.
				var check = tool.AddTool(newTool);
				if (check != null)
				{
					m_volumeScaleToolsPrice[price] = check;
					return;
				}

				m_volumeScaleToolsPrice.TryRemove(price, out tool);
			}
		}

		/// <summary>
		/// Метод удаления объектов VisualTrading
		/// </summary>
		/// <param name="order">Заявка на удаление</param>
		void RemoveTool(Order order)
		{
			// Only a tool registered under the order's id is removed; its row price is worked out
			// again from the order and disposed of afterwards.
			VisualToolBase volumeScaleToolAdd = null;
			if (m_volumeScaleTools.TryRemove(order.Id, out volumeScaleToolAdd))
			{
				IPosition position = order as IPosition;
				double price = 0;
				if (position != null)
				{
					price = position.GetPositionPrice();
				}
				else
				{
					// Order type 10033 sits at its stop price and other orders at their price, the
					// same choice AddTool makes before activation.
					price = order.GetOrderType() != 10033 ? order.Price : order.GetStopPrice();
				}

				price = (double)Model.Instrument.RoundPriceToNearestPointSize(price);
				RemoveTool(price, volumeScaleToolAdd);
				volumeScaleToolAdd.Dispose();
			}
		}

		/// <summary>
		/// Удаление одного инструмента
		/// </summary>
		/// <param name="price">Цена</param>
		/// <param name="toolToRemvoe">Инструмент</param>
		public bool RemoveTool(double price, VisualToolBase toolToRemvoe)
		{
			lock (m_volumeScaleToolsPrice)
			{
				VisualToolBase volumeScaleTool;
				// The row is found either at the given price, when its tool has the same id, or
				// through the tool's recorded price; when neither works, nothing changes and false
				// is returned.
				if ((m_volumeScaleToolsPrice.TryGetValue(price, out volumeScaleTool) && volumeScaleTool.Id == toolToRemvoe.Id) ||
					(!string.IsNullOrEmpty(toolToRemvoe.Id) && m_volumeScaleToolsPriceById.TryGetValue(toolToRemvoe.Id, out price) && m_volumeScaleToolsPrice.TryGetValue(price, out volumeScaleTool)))
				{
					// The row tool removes the given tool from itself; a non-null result stays on
					// the row, and null empties the row and drops the row tool's id.
					VisualToolBase tool = volumeScaleTool.RemoveTool(toolToRemvoe);
					if (tool != null)
					{
						m_volumeScaleToolsPrice[price] = tool;
					}
					else
					{
						m_volumeScaleToolsPrice.TryRemove(price, out volumeScaleTool);
						m_volumeScaleTools.TryRemove(volumeScaleTool.Id, out _);
					}

					// Every ';'-separated id of the removed tool leaves both id maps, so stale
					// lookups cannot find it.
					var ids = toolToRemvoe.Id.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < ids.Length; i++)
					{
						m_volumeScaleToolsPriceById.TryRemove(ids[i], out price);
						m_volumeScaleTools.TryRemove(ids[i], out _);
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Обработка движения мыши
		/// </summary>
		/// <param name="e">Аргументы мыши</param>
		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			// The base handles the move first and, if it consumes it, nothing here runs.
			if (base.ProcessMouseMove(e))
				return true;

			if (m_toolTipRenderer.m_disableToolTip)
				return false;

			// A zero press price means no button is held; then a captured tool is released once
			// the pointer leaves its row.
			if (m_capturedTool != null && m_currentDragY == 0)
			{
				Rectangle drawBoundsMain = new Rectangle(m_columnRect.X, Model.GetPixelByPrice(m_columnRect.Top, m_dragOriginalPosition), m_columnRect.Width, Model.RowHeight);

				if (!m_capturedTool.StillHover(e.Location, drawBoundsMain))
				{
					m_capturedTool.State = ToolButtonState.None;
					m_capturedTool = null;
				}
			}

			// Leaving the column clears the hover price, which hides the outline and the
			// order-type label.
			if (!m_columnRect.Contains(e.Location))
			{
				m_tradeThroughHoverPrice = double.NaN;
				return false;
			}

			double position = Model.GetPriceByPixel(m_columnRect.Y, e.Y);
			// A drag starts on the first move to a different price after a press, and only when no
			// drag is running.
			if (pendingMovingTool == null && m_currentDragY != 0 && m_currentDragY != position)
			{
				VisualToolBase movingTool = null;
				if (m_capturedTool != null)
				{
					Rectangle previousRect = new Rectangle(m_columnRect.X, Model.GetPixelByPrice(m_columnRect.Top, m_dragOriginalPosition), m_columnRect.Width, Model.RowHeight);
					// The drag point is the vertical center of the pressed row, which GetDragTool
					// uses to pick the part to drag.
					Point dragPoint = new Point(e.X, Model.GetPixelByPrice(m_columnRect.Top, m_currentDragY) + Model.RowHeight / 2);

					movingTool = m_capturedTool.GetDragTool(dragPoint, previousRect);
					if (movingTool.AllowDrag)
					{
						RemoveTool(m_currentDragY, movingTool);
						pendingMovingTool = movingTool;

						// For most tools, linked tools on both renderers are lifted into their
						// pending maps at their current prices.
						if (!(pendingMovingTool is PricedTool outTP) || !outTP.IsStopLimit)
						{
							m_linkedRenderer.CollectDragTools(pendingMovingTool.LinkedTools);
							CollectDragTools(pendingMovingTool.LinkedTools);
						}
						else
						{
							// For a stop-limit priced tool, its first linked tool is recorded at
							// the press price in the linked renderer before collection, so it is
							// lifted at that key; the zero shifts then round the keys and set
							// pending prices.
							m_linkedRenderer.m_volumeScaleToolsPriceById[pendingMovingTool.LinkedTools[0].Id] = m_currentDragY;
							m_linkedRenderer.CollectDragTools(pendingMovingTool.LinkedTools);
							outTP.PendingPrice = m_currentDragY;
							m_linkedRenderer.ShiftPendingPrices(0d);
							ShiftPendingPrices(0d);
						}
						
						pendingMovingToolPosition = m_currentDragY;
					}
				}
				else if (m_volumeScaleToolsPrice.TryGetValue(m_currentDragY, out movingTool) && movingTool.AllowDrag)
				{
					RemoveTool(m_currentDragY, movingTool);
					pendingMovingTool = movingTool;
					m_linkedRenderer.CollectDragTools(pendingMovingTool.LinkedTools);
					CollectDragTools(pendingMovingTool.LinkedTools);
					pendingMovingToolPosition = m_currentDragY;
				}
			}

			if (pendingMovingTool != null)
			{
				bool isValid = pendingMovingTool.IsValidNewPrice(position);

				// Priced tools follow the pointer even at invalid prices, so the tooltip can show
				// the invalid state; other tools stop at the last valid price.
				if (isValid || pendingMovingTool is PricedTool)
				{
					// Every pending tool moves by the same step; for example, from 100.50 to
					// 100.75 all pending keys shift by 0.25.
					double delta = position - pendingMovingToolPosition;
					m_linkedRenderer.ShiftPendingPrices(delta);
					ShiftPendingPrices(delta);
					pendingMovingToolPosition = position;

					if (pendingMovingTool is PricedTool drawLineTraider)
					{
						drawLineTraider.PendingPrice = pendingMovingToolPosition;
						m_toolTipRenderer.mousePosition = e.Location;
						m_toolTipRenderer.isValidNewPrice = isValid;
					}
					// The edge bounds are two rows in from the top and anchor rows; reaching
					// either one sets a scroll direction that OnPriceScrolled then follows.
					int topSixLineY = Model.GetRowByPrice(Model.TopPrice) + 2, bottomSixLineY = Model.GetRowByPrice(Model.ComputeAnchorPrice()) - 2;
					double topSixLinePrice = Model.GetPriceByRow(topSixLineY), bottomSixLinePrice = Model.GetPriceByRow(bottomSixLineY);

					if (pendingMovingToolPosition >= topSixLinePrice)
						Model.DragDirection = HoverMode.Up;
					else if (pendingMovingToolPosition <= bottomSixLinePrice)
						Model.DragDirection = HoverMode.Down;
					else
						Model.DragDirection = HoverMode.None;
				}
				else
				{
					Model.DragDirection = HoverMode.None;
				}
			}
			else
			{
				// With no drag, the pointer price becomes the hover price and edge scrolling is
				// switched off.
				m_tradeThroughHoverPrice = position;
				Model.DragDirection = HoverMode.Off;
				VisualToolBase volumeScaleTool = null;
				// Hovering a row tool with no button held captures it, as Active when trading is
				// allowed and as Hovered otherwise.
				if ((e.Button == MouseButtons.None) && m_volumeScaleToolsPrice.TryGetValue(position, out volumeScaleTool) && m_capturedTool == null)
				{
					m_capturedTool = volumeScaleTool;
					m_dragOriginalPosition = position;
					volumeScaleTool.State = CanTrade ? ToolButtonState.Active : ToolButtonState.Hovered;
				}
			}
			m_tradeThroughHoverPosition = e.Location;
			return true;
		}

		/// <summary>
		/// Обработка прокрутки цен при перетаскивании у края колонки
		/// </summary>
		private void OnPriceScrolled(double price)
		{
			// Uses the last pointer position, since the pointer stays still while the ladder
			// scrolls under it.
			int yPos = Model.GetRowByPixel(m_columnRect.Y, m_tradeThroughHoverPosition.Y);

			if (Model.DragDirection == HoverMode.Up || Model.DragDirection == HoverMode.Down)
			{
				double currentPrice = Model.GetPriceByRow(yPos);
				// The pending set moves to the price now under the pointer only when that price is
				// valid for the dragged tool.
				if (pendingMovingTool != null && pendingMovingTool.IsValidNewPrice(currentPrice))
				{
					double delta = currentPrice - pendingMovingToolPosition;
					m_linkedRenderer.ShiftPendingPrices(delta);
					ShiftPendingPrices(delta);

					pendingMovingToolPosition = currentPrice;
					if (pendingMovingTool is PricedTool drawLineTraider)
					{
						drawLineTraider.PendingPrice = pendingMovingToolPosition;
					}
				}
			}
		}

		/// <summary>
		/// Обработка ухода мыши с области VisualTrading
		/// </summary>
		/// <param name="e">Аргументы мыши</param>
		public override bool ProcessMouseLeave(EventArgs e)
		{
			if (m_capturedTool != null)
			{
				m_capturedTool.State = ToolButtonState.None;
				m_capturedTool = null;
			}

			// A pending drag is cancelled and its tools return to where the drag started.
			CancelDrag();
			m_tradeThroughHoverPrice = double.NaN;
			m_currentDragY = 0;
			pendingMovingTool = null;
			return true;
		}

		/// <summary>
		/// Обработка клики мыши
		/// </summary>
		/// <param name="e">Аргументы мыши</param>
		public override bool ProcessMouseClick(MouseEventArgs e)
		{
			if (!m_columnRect.Contains(e.Location))
				return false;

			if (m_toolTipRenderer.m_disableToolTip)
				return false;

			// A click while the captured tool is Active targets that tool's original row, even if
			// the pointer is over another row.
			double selectedY = (m_capturedTool != null && m_capturedTool.State == ToolButtonState.Active) ? m_dragOriginalPosition : Model.GetPriceByPixel(m_columnRect.Y, e.Y);
			VisualToolBase volumeScaleTool = null;
			if (m_volumeScaleToolsPrice.TryGetValue(selectedY, out volumeScaleTool) && volumeScaleTool.State == ToolButtonState.Active)
			{
				Point transformedPoint = ToColumnPoint(e.Location);
				Rectangle toolRectangle = new Rectangle(0, Model.GetPixelByPrice(m_columnRect.Top, selectedY), m_columnRect.Width, Model.RowHeight);
				// The close button is tested first; if it handles the click, nothing else runs.
				if (volumeScaleTool.ProcessButtonXClick(transformedPoint, m_columnRect.Width, m_visualTradingController))
				{
					return true;
				}
				VisualToolBase volumeScaleTool2 = volumeScaleTool.ProcessAdditionalButtonClick(transformedPoint, toolRectangle, m_visualTradingController);
				if (volumeScaleTool2 != null)
				{
					// A priced tool returned by the extra buttons ends the click; any other result
					// opens the overlay at the tool's row and clears the press.
					if (volumeScaleTool2 is PricedTool)
						return true;

					m_toolTipRenderer?.Show(this, volumeScaleTool2, toolRectangle);
					m_currentDragY = 0;
					return true;
				}
			}

			// A new order is sent only when the click lands on the pressed row, no drag is running
			// and trading is allowed.
			if (CanTrade && selectedY == m_currentDragY && pendingMovingTool == null)
			{
				Hashtable hashtable = new Hashtable();
				// Uses the same order-type codes as IsStopAllowed and IsLimitAllowed, and the
				// direction codes IsOwnSide pairs with Buy and Sell.
				hashtable["lOrdType"] = (IsStopMode ? 10073 : 10030);
				hashtable["lBuySell"] = ((RendererType == MouseTraidingRendererType.Buy) ? 10000 : 10001);
				// A stop order carries the clicked price as its stop price, and a limit order as
				// its price.
				if (IsStopMode)
					hashtable["dStopPrice"] = selectedY;
				else
					hashtable["dPrice"] = selectedY;

				m_visualTradingController?.VisualTrading(null, ChartOperation.SellBuy, new ChartOperationValues
				{
					Parameters = hashtable
				});
			}
			else
			{
				// Any other click moves the capture to the tool on the clicked row, or clears it
				// when the row is empty.
				if (m_capturedTool != null)
				{
					m_capturedTool.State = ToolButtonState.None;
					m_capturedTool = null;
				}

				VisualToolBase newCaptureTool;
				if (m_volumeScaleToolsPrice.TryGetValue(selectedY, out newCaptureTool))
				{
					m_capturedTool = newCaptureTool;
					m_dragOriginalPosition = selectedY;
					newCaptureTool.State = CanTrade ? ToolButtonState.Active : ToolButtonState.Hovered;
				}
			}

			return true;
		}

		/// <summary>
		/// Обработка зажатия кнопки мыши
		/// </summary>
		/// <param name="e">Аргументы мыши</param>
		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (base.ProcessMouseDown(e))
			{
				return true;
			}

			if (!m_columnRect.Contains(e.Location))
				return false;

			if (m_toolTipRenderer.m_disableToolTip)
				return false;

			// Only the left button records a press; returning false lets other handlers see the
			// event too.
			if (e.Button != MouseButtons.Left)
				return false;

			// The press price starts a drag in ProcessMouseMove, is compared in ProcessMouseClick,
			// and is where CancelDrag puts the tool back.
			m_currentDragY = Model.GetPriceByPixel(m_columnRect.Y, e.Y);
			m_currentDragLocation = e.Location;
			return false;
		}

		/// <summary>
		/// Обработка отпускания кнопки мыши
		/// </summary>
		/// <param name="e">Аргументы мыши</param>
		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (base.ProcessMouseUp(e))
			{
				return true;
			}

			if (m_toolTipRenderer.m_disableToolTip)
				return false;

			if (pendingMovingTool != null)
			{
				// A non-stop-limit priced tool released at an invalid price snaps back to the
				// press price, and the pending map is rekeyed by valid prices: the linked
				// renderer's map for a stop-limit row, otherwise this renderer's map.
				if (pendingMovingTool is PricedTool outTP && !outTP.IsStopLimit && !outTP.IsValidNewPrice(pendingMovingToolPosition))
				{
					outTP.PendingPrice = pendingMovingToolPosition = m_currentDragY;

					if (pendingMovingTool is StopLimitOrderRow)
						this.ReindexPendingTools(m_linkedRenderer);
					else
						this.ReindexPendingTools(this);
				}
				m_toolTipRenderer.isValidNewPrice = true;

				double validPrice = pendingMovingToolPosition;
				bool isOutTP = (pendingMovingTool as PricedTool)?.IsStopLimit ?? false;

				// A moved tool, or any stop-limit tool, is finished: the price is rounded and the
				// held tools are applied only when that price is valid, otherwise they are
				// dropped.
				if ((m_currentDragY != 0 && m_currentDragY != validPrice) || isOutTP)
				{
					if (Model.Instrument != null)
						validPrice = Model.Instrument.roundPrice(validPrice);

					if (!isOutTP)
						AddTool(pendingMovingToolPosition, pendingMovingTool);

					bool isValid = pendingMovingTool.IsValidNewPrice(validPrice);
					m_linkedRenderer.ApplyPendingTools(isValid);
					ApplyPendingTools(isValid);

					if (isValid)
						((ButtonedToolBase)pendingMovingTool).ProcessMoveFinish(m_visualTradingController, validPrice);
				}
				else
				{
					// A release on the press price restores the tool and every held tool
					// unchanged.
					AddTool(pendingMovingToolPosition, pendingMovingTool);
					m_linkedRenderer.ApplyPendingTools(true);
					ApplyPendingTools(true);
				}
			}

			// The drag state is cleared in every case, including when no drag was running.
			m_currentDragY = 0;
			m_currentDragLocation = Point.Empty;
			pendingMovingTool = null;
			Model.DragDirection = HoverMode.Off;
			return false;
		}

		/// <summary>
		/// Перестановка ожидающих инструментов по их допустимой цене
		/// </summary>
		/// <param name="mouseTraidingRenderer">Рендер трейдинг мышью</param>
		private void ReindexPendingTools(MouseTradingRenderer mouseTraidingRenderer)
		{
			if (mouseTraidingRenderer == null)
				return;

			// Priced tools are taken out first and added again afterwards, so their new keys
			// cannot clash with keys still being read.
			List<PricedTool> list = new List<PricedTool>();

			foreach (var item in mouseTraidingRenderer.m_pendingToolAdd)
			{
				if (item.Value is PricedTool)
				{
					VisualToolBase tool = null;
					if (mouseTraidingRenderer.m_pendingToolAdd.TryRemove(item.Key, out tool))
						list.Add(tool as PricedTool);
				}
			}

			for (int i = 0; i < list.Count; i++)
			{
				// TryAdd keeps the first tool at a given valid price; another tool with the same
				// valid price is dropped from the map.
				mouseTraidingRenderer.m_pendingToolAdd.TryAdd(list[i].ValidPrice, list[i]);
			}
		}

		/// <summary>
		/// Обработка нажатия модификаторных клавиш
		/// </summary>
		/// <param name="key">Клавиша</param>
		/// <param name="isKeyDown">Нажата ли клавиша</param>
		public override bool OnModifierKeyPressed(Keys key, bool isKeyDown)
		{
			if (isKeyDown && key == Keys.Escape)
			{
				CancelDrag();
			}
			// Returns true for every key, so modifier keys always count as handled here.
			return true;
		}

		/// <summary>
		/// Отмена перетаскивания инструмента трейдинг мышью
		/// </summary>
		void CancelDrag()
		{
			if (pendingMovingTool == null)
				return;

			// A stop-limit priced tool is not put back at the press price, and its held tools are
			// dropped instead of restored.
			bool isOutTP = (pendingMovingTool as PricedTool)?.IsStopLimit ?? false;
			if (!isOutTP)
				AddTool(m_currentDragY, pendingMovingTool);
					
			// The shift moves the pending set back by the drag distance; for example, a press at
			// 100.00 with the tool at 100.50 gives -0.50.
			double delta = (m_currentDragY - pendingMovingToolPosition);

			m_linkedRenderer.ShiftPendingPrices(delta);
			ShiftPendingPrices(delta);

			m_linkedRenderer.ApplyPendingTools(!isOutTP);
			ApplyPendingTools(!isOutTP);

			// A NaN pending price tells a priced tool that no move is in progress.
			if (pendingMovingTool is PricedTool drawLineTraider)
				drawLineTraider.PendingPrice = double.NaN;

			m_currentDragY = 0;
			m_currentDragLocation = Point.Empty;
			pendingMovingTool = null;
			Model.DragDirection = HoverMode.Off;
		}

		public override void Dispose()
		{
			base.Dispose();
			// The handlers are removed before the linked renderer is cleared, because they
			// dereference it.
			AppContext.CurrentUser().Session.GetDataCache().RemoveOrderChanged(OnOrderChanged);
			AppContext.CurrentUser().Session.GetDataCache().RemoveOrderRemoved(OnOrderRemoved);
			AppContext.CurrentUser().Session.GetDataCache().RemoveOrderAdded(OnOrderChanged);
			AppContext.CurrentUser().Session.GetDataCache().RemoveOrderCancelled(OnOrderRemoved);
			AppContext.CurrentUser().Session.GetDataCache().RemoveOrderUpdated(OnOrderChanged);
			AppContext.CurrentUser().Session.GetDataCache().RemoveTakeProfitChanged(OnTakeProfitChanged);
			AppContext.CurrentUser().Session.GetDataCache().RemoveTakeProfitRemoved(OnTakeProfitRemoved);
			AppContext.CurrentUser().Session.GetDataCache().RemoveStopLossChanged(OnStopLossChanged);
			AppContext.CurrentUser().Session.GetDataCache().RemoveStopLossRemoved(OnStopLossRemoved);
			m_linkedRenderer = null;
			Model.PriceScrolled -= OnPriceScrolled;
		}

		/// <summary>
		/// Начать перетаскивание инструмента
		/// </summary>
		/// <param name="toolToStartDrag">Перетаскиваемый инструмент</param>
		public void BeginDrag(VisualToolBase toolToStartDrag)
		{
			// Starts a drag without a mouse press, taking the tool from the row where it was
			// captured.
			RemoveTool(m_dragOriginalPosition, toolToStartDrag);
			pendingMovingTool = toolToStartDrag;
			// The press price is set to the start row, so CancelDrag and ProcessMouseUp treat that
			// row as the drag origin.
			m_currentDragY = m_dragOriginalPosition;
			pendingMovingToolPosition = m_currentDragY;
			m_linkedRenderer.CollectDragTools(pendingMovingTool.LinkedTools);
			CollectDragTools(pendingMovingTool.LinkedTools);
		}

		/// <summary>
		/// Sets the captured tool directly, without changing its state or the recorded original
		/// row.
		/// </summary>
		public void SetHoverTool(VisualToolBase hoverTool)
		{
			m_capturedTool = hoverTool;
		}

		/// <summary>
		/// Перенос связанных инструментов в список перетаскиваемых
		/// </summary>
		/// <param name="toolsToDragWithMain">Связанные инструменты</param>
		public void CollectDragTools(List<VisualToolBase> toolsToDragWithMain)
		{
			// A null list means there is nothing linked to carry.
			if (toolsToDragWithMain == null)
				return;

			foreach (var otherTool in toolsToDragWithMain)
			{
				// Skips a tool whose linked list is this same list, to avoid recursing into it
				// again; other nested links are collected first.
				if (otherTool.LinkedTools != toolsToDragWithMain)
				{
					CollectDragTools(otherTool.LinkedTools);

					// Only tools of this renderer's side are lifted here; the linked renderer
					// lifts its own side from the same list.
					if (otherTool.RendererType == RendererType)
					{
						double toolPrice = 0;
						// A tool without a recorded price is not on the column, so it is left
						// alone.
						if (!string.IsNullOrEmpty(otherTool.Id) && m_volumeScaleToolsPriceById.TryGetValue(otherTool.Id, out toolPrice))
						{
							this.m_pendingToolAdd[toolPrice] = otherTool;
							RemoveTool(toolPrice, otherTool);
						}
					}
				}
			}
		}

		/// <summary>
		/// Возврат перетаскиваемых инструментов на колонку
		/// </summary>
		/// <param name="addPending">Добавлять ли инструменты обратно</param>
		public void ApplyPendingTools(bool addPending = true)
		{
			// With false nothing is put back; the pending map is always emptied.
			if (addPending)
			{
				foreach (var item in m_pendingToolAdd)
				{
					AddTool(item.Key, item.Value);
					// Each priced tool's pending price is reset to the price it is restored at.
					if (item.Value is PricedTool outTP)
						outTP.PendingPrice = item.Key;
				}
			}
			m_pendingToolAdd.Clear();
		}

		/// <summary>
		/// Сдвиг цен перетаскиваемых инструментов
		/// </summary>
		/// <param name="deltaPrice">Смещение цены</param>
		public void ShiftPendingPrices(double deltaPrice)
		{
			ConcurrentDictionary<double, VisualToolBase> concurrentDictionary = new ConcurrentDictionary<double, VisualToolBase>();
			foreach (var item in m_pendingToolAdd)
			{
				// The addition is done in decimal to avoid binary drift; for example, 100.1 + 0.2
				// in double gives 100.30000000000001, while the decimal result is 100.3, which is
				// then rounded to the point size.
				double key = (double)((decimal)item.Key + (decimal)deltaPrice);
				key = (double)Model.Instrument.RoundPriceToNearestPointSize(key);
				concurrentDictionary[key] = item.Value;

				// Only priced tools without a valid price follow the shifted key as their pending
				// price.
				if (item.Value is PricedTool pricedTool && double.IsNaN(pricedTool.ValidPrice))
					pricedTool.PendingPrice = key;
			}
			// The map is replaced, not changed in place, so two tools shifting onto each other's
			// old keys cannot collide midway.
			m_pendingToolAdd = concurrentDictionary;
		}

		/// <summary>
		/// Перевод точки в координаты колонки
		/// </summary>
		/// <param name="point">Точка</param>
		/// <returns>Точка относительно колонки</returns>
		Point ToColumnPoint(Point point)
		{
			// Only the horizontal coordinate becomes relative to the column's left edge.
			return new Point(point.X - m_columnRect.Left, point.Y);
		}

		/// <summary>
		/// Matches direction code 10000 to the Buy renderer and 10001 to the Sell renderer; any
		/// other code matches neither side.
		/// </summary>
		bool IsOwnSide(Order order)
		{
			return order.GetDirection() == 10000 && m_rendererType == MouseTraidingRendererType.Buy ||
				order.GetDirection() == 10001 && m_rendererType == MouseTraidingRendererType.Sell;
		}
	}
}
