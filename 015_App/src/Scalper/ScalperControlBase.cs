/*
 * A Windows Forms control base that paints a scalper price ladder through a registered off-screen
 * buffer and passes input, theme, localisation and property changes to a renderer list filled by
 * subclasses. State flows through ScalperParam and three flags: quotes, resizes, wheel scrolls and
 * settings raise IsNeedCalculateInterestLevel, the main form's background tick turns it into a
 * level rebuild plus IsRedrawNeeded, and that becomes NeedsRedraw on the buffer. The buffer's
 * paint callback draws renderers under a lock on the ladder's levels, while OnPaint only copies
 * the buffer bitmap to the screen. Most renderer loops catch exceptions per renderer so one
 * failure does not stop the rest. Mouse down and click ask renderers in reverse order, the others
 * in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
#pragma warning disable CS1591, CS0162, CS1573, CS8019, CS0105, CS8981, IDE0060, RS0016, RS0017, CS0108, CS0114, CS8600 
namespace Scalper
{
	/// <summary>
	/// Базовый класс для скальпера
	/// </summary>
	internal abstract partial class ScalperControlBase : Control, IThemeable, ILocalizable, Resources.IPropertyProvider, IQuoteListener, IDisposable
	{
		/// <summary>
		/// Рабочий инструмент
		/// </summary>
		public virtual IInstrument Instrument
		{
			// The order matters: drop the old instrument's quotes, refresh the CopyLevel2Items
			// permission, switch instrument, discard queued scroll prices of the old one,
			// subscribe to the new one, then reload. Without a ladder nothing happens.
			set
			{
				if (ScalperParam == null) return;
				UnsubscribeQuotesFrom(ScalperParam.Instrument);
				ScalperParam.CopyLevel2Items = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_NEED_COPY_LEVEL2ITEMS_IN_SCALPER", (com.TalnoNor.Trading.cache.Account)null);
				ScalperParam.Instrument = value;
				Scalper2.QueueHelper.Clear<double>(ScalperParam.PriceQueue);
				SubscribeQuotesTo(ScalperParam.Instrument);
				ResetScalper();
			}
		}
		internal Scalper2.ScalperLadder ScalperParam { get; set; }
		/// <summary>
		/// Клиентский счет
		/// </summary>
		public virtual com.TalnoNor.Trading.cache.Account Account
		{
			get
			{
				return ScalperParam?.Account;
			}
			set
			{
				if (ScalperParam != null) ScalperParam.Account = value;
			}
		}
		public bool ShowOrders
		{
			// Without a ladder orders count as hidden.
			get => ScalperParam?.ShowOrders ?? false;
			set
			{
				if (ScalperParam == null) return;
				ScalperParam.ShowOrders = value;
				// The ladder is rebuilt on the next background tick rather than at once.
				IsNeedCalculateInterestLevel = true;
			}
		}
		public bool HoverEnabled
		{
			get { return ScalperParam?.IsEnabled ?? false; }
			set
			{
				// Setting the current value returns early, so the cursor is only refreshed on a
				// real change.
				if (ScalperParam == null || ScalperParam.IsEnabled == value) return;
				ScalperParam.IsEnabled = value;
				UpdateCursor();
			}
		}
		public AutocenterType SelectedItem
		{
			get
			{
				return ScalperParam.Autocenter;
			}
			set
			{
				ScalperParam.Autocenter = value;
			}
		}
		public bool IsActive
		{
			get
			{
				return ScalperParam.IsActive;
			}
			set
			{
				ScalperParam.IsActive = value;
			}
		}
		/// <summary>
		/// Задержка перед срабатыванием авто-центрирования
		/// </summary>
		protected virtual int AutoScrollDelay => 30;

		/// <summary>
		/// Список рендереров
		/// </summary>
		protected List<ScalperRenderers.RendererBase> Renderers = new List<ScalperRenderers.RendererBase>();
		/// <summary>
		/// Supplies the price font whose height plus 8 becomes the ladder's TopOffset, and its own
		/// properties.
		/// </summary>
		internal Scalper2.ScalperGeneralSettings ColumnsRenderer= new Scalper2.ScalperGeneralSettings();
		/// <summary>
		/// Ширина графического буфера
		/// </summary>
		private int GraphicsWidth;
		/// <summary>
		/// Высота графического буфера
		/// </summary>
		private int GraphicsHeight;
		/// <summary>
		/// Фоновая кисть скальпера
		/// </summary>
		private Color ScalperBackColor = Color.White;
		private Core2.ChartPanelHost GraphicsBuffer;
		/// <summary>
		/// Положение курсора мыши
		/// </summary>
		private Point CursorLocation = Point.Empty;
		protected Resources.VisualTradingController VisualTradingController;
		/// <summary>
		/// Gates auto-centring: mouse movement sets it to IsActive and FlagPendingUpdate to true,
		/// and each background tick reads then clears it, so scroll steps are queued only on a tick
		/// after such an event.
		/// </summary>
		private bool IsMouseOn = true;
		/// <summary>
		/// Raised by quotes, resizes, wheel scrolls and settings; the background tick clears it and
		/// rebuilds the levels.
		/// </summary>
		private bool IsNeedCalculateInterestLevel;
		/// <summary>
		/// Set by mouse movement and by the tick's rebuild; the tick turns it into NeedsRedraw on
		/// the buffer.
		/// </summary>
		private bool IsRedrawNeeded = false;
		protected ScalperControlBase(Resources.VisualTradingController visualTradingController) : base()
		{
			// With AllPaintingInWmPaint and double buffering the background is not erased
			// separately; Selectable lets OnMouseClick take focus.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, true);
			DoubleBuffered = true;
			// Получаем буфер для рисования
			this.GraphicsBuffer = new Core2.ChartPanelHost(this);
			// The buffer calls back to draw into its bitmap and to refresh the control from any
			// thread.
			GraphicsBuffer.PaintCallback = new Core2.PaintHandler(DrawingInternalDelegate);
			GraphicsBuffer.RefreshCallback = new RefreshHandler(RefreshSafe);
			// The buffer is registered so that it can be repainted through PaintCallback when it is
			// marked dirty; Dispose unregisters it.
			Core2.ChartPanelHost.Register(GraphicsBuffer);
			this.ScalperParam = new Scalper2.ScalperLadder();
			VisualTradingController = visualTradingController;
			InitRenderers();
			// The control subscribes to the main form's background tick here, and Dispose
			// unsubscribes, so that Dispose must run to release the control.
			Screens.MainForm.Instance.BackgrTick += new RefreshHandler(InstanceOnTimer1BackgrEvent);
		}
		/// <summary>
		/// Инициализирует рендереры, используемые элементом управления скальпером
		/// </summary>
		protected virtual void InitRenderers()
		{
		}

		/// <summary>
		/// Вычисляет положение таблицы рендереров согласно текущим размерам
		/// </summary>
		protected virtual void LayoutRenderers()
		{
		}

		public virtual void ThemeChanged()
		{
			// The theme resets the background colour, the column fonts and from them the ladder's
			// top offset.
			ScalperBackColor = AppContext2.Instance.ThemeColors.Colors.ScalperControlBackGroundColor;
			ColumnsRenderer.ThemeChanged();
			if (ScalperParam != null)
				ScalperParam.TopOffset = ColumnsRenderer.PriceFont.Height + 8;
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				try
				{
					renderer.ThemeChanged();
				}
				catch (Exception)
				{
				}
			}
		}

		public virtual void Localize()
		{
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				try
				{
					renderer.Localize();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Помечает графический буфер как требующий перерисовки
		/// </summary>
		public void MarkDirty()
		{
			if (GraphicsBuffer != null)
				GraphicsBuffer.NeedsRedraw = true;
		}

		/// <summary>
		/// Перерисовывает контрол в основном потоке
		/// </summary>
		public void RefreshSafe()
		{
			// Calls from other threads are queued to the UI thread without waiting.
			if (InvokeRequired)
			{
				// BeginInvoke, чтобы минимизировать блокировки основного потока
				BeginInvoke(new RefreshHandler(RefreshSafe));
				return;
			}
			Refresh();
		}

		/// <summary>
		/// Метод, с которым слинкован графический буфер, обертка для вызова Draw
		/// </summary>
		private void DrawingInternalDelegate(Graphics gr)
		{
			Draw(gr);
		}

		/// <summary>
		/// Отрисовывает скальпер в графическом буфере
		/// </summary>
		public virtual void Draw(Graphics gr)
		{
			// Drawing holds the lock on the ladder's levels, so any code locking the same object
			// cannot change them mid-draw.
			lock (ScalperParam.Levels)
			{
				// Очищаем графический буфер
				gr.Clear(ScalperBackColor);
				foreach (ScalperRenderers.RendererBase renderer in Renderers)
				{
					try
					{
						renderer.Draw(gr);
					}
					catch (Exception)
					{
					}
				}
			}

			// Each paint takes one queued price as the current price, rebuilds the levels and
			// marks the buffer dirty again, so N queued prices play out over N further paints as a
			// smooth scroll.
			if (ScalperParam.PriceQueue.Count > 0)
			{
				double value = 0;
				ScalperParam.PriceQueue.TryDequeue(out value);
				ScalperParam.CurrentPrice = value;
				InterestLevelCalculation();
				GraphicsBuffer.NeedsRedraw = true;
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics gr = e.Graphics;
			// Painting only copies the buffer bitmap onto the window through a temporary memory
			// device context, which is deleted and the window context released afterwards.
			IntPtr hDC = gr.GetHdc();
			IntPtr hDCMemory = Core2.ChartHostRegistry.CreateCompatibleDC(hDC);
			Assets.NativeGdi.SelectObject(hDCMemory, GraphicsBuffer.BitmapHandle);
			Core2.ChartHostRegistry.BitBlt(hDC, 0, 0, GraphicsWidth, GraphicsHeight, hDCMemory, 0, 0, Core2.ChartHostRegistry.TernaryRasterOperations.SRCCOPY);
			Core2.ChartHostRegistry.DeleteDC(hDCMemory);
			gr.ReleaseHdc(hDC);
		}

		/// <summary>
		/// Обрабатывает событие изменения размера контрола
		/// </summary>
		/// <param name="e">Параметры события</param>
		protected override void OnResize(EventArgs e)
		{
			try
			{
				GraphicsWidth = this.Width;
				GraphicsHeight = this.Height;
				// A zero width or height, as when minimised, leaves the buffer at its old size.
				if (GraphicsWidth > 0 && GraphicsHeight > 0)
				{
					GraphicsBuffer.SetSize(GraphicsWidth, GraphicsHeight);
					GraphicsBuffer.NeedsRedraw = true;
				}
				base.OnResize(e);
				LayoutRenderers();
				IsNeedCalculateInterestLevel = true;
			}
			catch (Exception)
			{
			}
		}

		// Определяем, используются ли сейчас Shift, Ctrl, Alt
		internal void OnModifierKeyChanged(Keys key, bool isKeyDown)
		{
			// Обрабатываем модификаторные клавиши в каждом рендерере
			bool handled = false;
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				try
				{
					// Every renderer sees the key; any one reporting it handled triggers a redraw.
					handled |= renderer.OnModifierKeyPressed(key, isKeyDown);
				}
				catch (Exception)
				{
				}
			}
			if (handled)
				MarkDirty();
			UpdateCursor();
		}

		protected virtual void UpdateCursor()
		{
			// The first renderer offering a cursor wins, and the cursor is only assigned when it
			// differs.
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				Cursor cursor = renderer.GetCursor(CursorLocation);
				if (cursor != null)
				{
					if (Cursor == cursor)
						return;
					Cursor = cursor;
					return;
				}
			}
			Cursor = Cursors.Default;
		}

		protected override void Dispose(bool disposing)
		{
			// The quote subscription and the timer handler are released with the graphics buffer.
			if (disposing)
			{
				// The quote subscription and timer handler are only released on an explicit
				// dispose.
				UnsubscribeQuotesFrom(ScalperParam.Instrument);
				Screens.MainForm.Instance.BackgrTick -= new RefreshHandler(InstanceOnTimer1BackgrEvent);
			}
			// The buffer is unregistered and disposed in both dispose paths.
			Core2.ChartPanelHost.Unregister(GraphicsBuffer);
			GraphicsBuffer?.Dispose();
			base.Dispose(disposing);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			bool drawingNeeded = false;
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				try
				{
					drawingNeeded |= renderer.ProcessMouseWheel(e);
					// Stops at the first renderer that asks for a redraw; a wheel scroll schedules
					// a level rebuild instead of an immediate redraw.
					if (drawingNeeded) break;
				}
				catch (Exception)
				{
				}
			}

			if (drawingNeeded)
				IsNeedCalculateInterestLevel = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Заносим координаты курсора
			CursorLocation = e.Location;
			// Moving the mouse over an active scalper allows auto-centring on the next tick.
			IsMouseOn = IsActive;
			base.OnMouseMove(e);
			ProcessMouseMove(e);
			UpdateCursor();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			ProcessMouseDown(e);
			UpdateCursor();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			bool drawingNeeded = false;
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				try
				{
					drawingNeeded |= renderer.ProcessMouseUp(e);
					if (drawingNeeded) break;
				}
				catch (Exception)
				{
				}
			}

			if (drawingNeeded)
				MarkDirty();
			UpdateCursor();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (!Focused)
				Focus();
			bool drawingNeeded = false;
			// A reversed copy gives the renderers added last the first chance at the click,
			// stopping at the first that asks for a redraw.
			List<ScalperRenderers.RendererBase> reversedRenderers = new List<ScalperRenderers.RendererBase>(Renderers);
			reversedRenderers.Reverse();
			foreach (ScalperRenderers.RendererBase renderer in reversedRenderers)
			{
				try
				{
					drawingNeeded |= renderer.ProcessMouseClick(e);
					if (drawingNeeded) break;
				}
				catch (Exception)
				{
				}
			}

			if (drawingNeeded)
				MarkDirty();
			UpdateCursor();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			ProcessMouseLeave(e);
			UpdateCursor();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			// Losing focus releases any cursor clipping.
			Cursor.Clip = Rectangle.Empty;
			base.OnLostFocus(e);
		}

		protected virtual void ProcessMouseMove(MouseEventArgs e)
		{
			bool drawingNeeded = false;
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				try
				{
					drawingNeeded |= renderer.ProcessMouseMove(e);
					if (drawingNeeded) break;
				}
				catch (Exception)
				{
				}
			}
			// Movement redraws are deferred to the background tick instead of marking the buffer
			// dirty now.
			if (drawingNeeded)
				IsRedrawNeeded = true;
		}

		protected virtual void ProcessMouseDown(MouseEventArgs e)
		{
			bool drawingNeeded = false;
			List<ScalperRenderers.RendererBase> reversedRenderers = new List<ScalperRenderers.RendererBase>(Renderers);
			reversedRenderers.Reverse();
			foreach (ScalperRenderers.RendererBase renderer in reversedRenderers)
			{
				try
				{
					drawingNeeded |= renderer.ProcessMouseDown(e);
					if (drawingNeeded) break;
				}
				catch (Exception)
				{
				}
			}

			if (drawingNeeded)
				MarkDirty();
		}

		protected virtual void ProcessMouseLeave(EventArgs e)
		{
			bool drawingNeeded = false;
			// Every renderer gets the leave event; none can stop the others.
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
			{
				try
				{
					drawingNeeded |= renderer.ProcessMouseLeave(e);
				}
				catch (Exception)
				{
				}
			}

			if (drawingNeeded)
				MarkDirty();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Becoming visible while active allows auto-centring on the next tick.
			if (Visible && IsActive)
				FlagPendingUpdate();
		}

		private void UnsubscribeQuotesFrom(IInstrument instrument)
		{
			if (instrument != null)
			{
				instrument.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Scalper, TradeHistory.SubscriptionSource.Default);
			}
		}

		private void SubscribeQuotesTo(IInstrument instrument)
		{
			if (instrument != null)
			{
				instrument.SubscribeListener(this, TradeHistory.SubscriptionFlags.Scalper, TradeHistory.SubscriptionSource.Default, true);
			}
		}
		public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
		{
			// The first-level quote reloads the ladder while it still waits for quotes; all three
			// quote kinds schedule a rebuild, other messages are ignored.
			if (message is com.TalnoNor.Trading.message.Quote1Message)
			{
				if (ScalperParam.IsWaitingForQuotes)
				{
					ResetScalper();
				}

				IsNeedCalculateInterestLevel = true;
			}
			else if (message is com.TalnoNor.Trading.message.Quote2Message)
			{
				IsNeedCalculateInterestLevel = true;
			}
			else if (message is com.TalnoNor.Trading.message.Quote3Message)
			{
				IsNeedCalculateInterestLevel = true;
			}
		}

		/// <summary>
		/// Параметры контрола
		/// </summary>
		public virtual ArrayList Properties
		{
			get
			{
				// Properties are gathered in this order: columns, ladder, renderers, then the
				// background colour.
				ArrayList r = new ArrayList();
				if (ColumnsRenderer != null)
					r.AddRange(ColumnsRenderer.Properties);
				if (ScalperParam != null)
					r.AddRange(ScalperParam.Properties);
				// Собираем свойства из всех рендереров
				foreach (ScalperRenderers.RendererBase renderer in Renderers)
					r.AddRange(renderer.Properties);
				// Добавляем цвет фона
				PropertyItem sp;
				sp = new PropertyItem("property.Scalper.Control.BackColor", ScalperBackColor.ToArgb(), 2, "property.colors_param");
				sp.SortIndex = 8;
				sp.GroupName = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.TableColors");
				r.Add(sp);
				return r;
			}
		}

		/// <summary>
		/// Задать список параметров
		/// </summary>
		/// <param name="properties"></param>
		public virtual void callBack(System.Collections.ArrayList properties)
		{
			if (ColumnsRenderer != null)
				ColumnsRenderer.callBack(properties);
			if (ScalperParam != null)
			{
				ScalperParam.callBack(properties);
				// The offset is recomputed after ColumnsRenderer has applied its settings, so a
				// new price font takes effect.
				ScalperParam.TopOffset = ColumnsRenderer.PriceFont.Height + 8;
			}

			// Устанавливаем параметры в каждом рендерере
			foreach (ScalperRenderers.RendererBase renderer in Renderers)
				renderer.callBack(properties);
			// Устанавливаем цвет фона
			PropertyItem sp = PropertyItem.Find(properties, "property.Scalper.Control.BackColor");
			// The background colour changes only when the item exists and holds an int.
			if (sp != null && (sp.Value is int))
				ScalperBackColor = Color.FromArgb((int)sp.Value);
			LayoutRenderers();
			MarkDirty();
			IsNeedCalculateInterestLevel = true;
		}

		/// <summary>
		/// Вызывается тиканьем Таймера1 по событию от ядра
		/// </summary>
		protected virtual void InstanceOnTimer1BackgrEvent()
		{
			if (ScalperParam == null) return;
			// Scroll steps are queued only in auto-centre mode, after a mouse or visibility event,
			// and when the queue is empty, so steps never pile up while a scroll is still playing
			// out.
			if (ScalperParam.ScrollState == Scalper2.AutoScrollMode.AutoCenter && IsMouseOn && ScalperParam.PriceQueue.Count == 0)
				ScalperParam.EnqueueScrollSteps();
			IsMouseOn = false;
			if (IsNeedCalculateInterestLevel)
			{
				IsNeedCalculateInterestLevel = false;
				InterestLevelCalculation();
				IsRedrawNeeded = true;
			}

			// Обрабатываем плавные прокрутки
			if (ScalperParam.ScrollState == Scalper2.AutoScrollMode.Down)
			{
				// Smooth scrolling moves one step per tick.
				ScalperParam.ScrollDown(1);
			}
			else if (ScalperParam.ScrollState == Scalper2.AutoScrollMode.Up)
			{
				ScalperParam.ScrollUp(1);
			}

			if (IsRedrawNeeded)
			{
				GraphicsBuffer.NeedsRedraw = true;
				IsRedrawNeeded = false;
			}
		}
		public void ResetScalper()
		{
			// The window's thread (a new symbol) and a quote's thread (the first quote while waiting) both
			// reload the ladder: one at a time, or a reload that found no quote yet writes its top price of 0
			// over the other's and the ladder, no longer waiting, stays laid out around 0.
			lock (reloadLock)
			{
				ScalperParam?.ReloadMarketData();
				// The flag is cleared because the levels are rebuilt right here.
				IsNeedCalculateInterestLevel = false;
				InterestLevelCalculation();
			}
		}

		private readonly object reloadLock = new object();

		private void InterestLevelCalculation()
		{
			try
			{
				// Rebuild errors are swallowed so a tick or paint continues.
				ScalperParam?.RebuildLevels();
			}
			catch
			{
			}
		}

		public void FlagPendingUpdate()
		{
			IsMouseOn = true;
		}
	}
}
