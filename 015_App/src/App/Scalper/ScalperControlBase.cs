/*
 * Hosts a price ladder as a Windows Forms control whose look and input handling are delegated to
 * an ordered list of renderers. Quote messages, wheel scrolling and setting changes only set
 * needsUpdate, and the main form's background timer later rebuilds the ladder. The same tick also
 * drives hover scrolling and autocentering and turns needsRedraw into a canvas redraw request.
 * Drawing runs under the ladder's SyncRoot lock, and most mouse events stop at the first renderer
 * that reports them handled. Exceptions from renderer calls are mostly caught and ignored, so one
 * failing renderer does not stop the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Scalper.Rendering;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Localization;
using NativeDrawing;
using NetTrader;
using OrderEntry2;
using Scalper;

namespace App.Scalper
{
	internal abstract partial class ScalperControlBase : Control, IPropertyHolder, ILocalizableItem, IThemeable, IQuoteListener, IDisposable
	{
		public virtual Calendar.Instrument2 Instruement
		{
			set
			{
				if (ladder == null)
				{
					return;
				}
				// The old instrument is unsubscribed before the new one is set. Pending scroll
				// steps are cleared because they hold prices of the old instrument, then the new
				// instrument is subscribed and the levels are rebuilt at once.
				UnsubscribeQuotes(ladder.Instrument);
				ladder.CopyLevel2Items = AppContext2.AppContext.CurrentUser().Connection.GetPropertyBool("FUNCTION_NEED_COPY_LEVEL2ITEMS_IN_SCALPER", null);
				ladder.Instrument = value;
				QueueHelper.Clear(ladder.ScrollQueue);
				SubscribeQuotes(ladder.Instrument);
				RecalculateLevels();
			}
		}

		public virtual Account Account
		{
			get
			{
				return ladder?.Account;
			}
			set
			{
				if (ladder != null)
				{
					ladder.Account = value;
				}
			}
		}

		public bool ShowVolume
		{
			get
			{
				return ladder?.ShowVolume ?? false;
			}
			set
			{
				if (ladder == null)
				{
					return;
				}
				ladder.ShowVolume = value;
				needsUpdate = true;
			}
		}

		public bool IsDragging
		{
			get
			{
				return ladder?.IsTradingAllowed ?? false;
			}
			set
			{
				// The cursor is updated only when the trading flag actually changes.
				if (ladder == null || ladder.IsTradingAllowed == value)
				{
					return;
				}
				ladder.IsTradingAllowed = value;
				UpdateCursor();
			}
		}

		public AutocenterMode ToolSettings
		{
			get
			{
				return ladder.ToolSettings;
			}
			set
			{
				ladder.ToolSettings = value;
			}
		}

		public bool ShowDepth
		{
			get
			{
				return ladder.ShowDepth;
			}
			set
			{
				ladder.ShowDepth = value;
			}
		}

		protected virtual int AutoScrollDelay
		{
			get
			{
				return 30;
			}
		}

		/// <summary>
		/// Paint goes through a native double-buffer canvas: renderers draw into its bitmap and
		/// OnPaint copies that bitmap to the screen. The control subscribes to the main form's
		/// background timer here and unsubscribes when disposed.
		/// </summary>
		protected ScalperControlBase(VisualTradingController visualTradingController)
		{
			renderers = new List<ScalperRendererBase>();
			settings = new ScalperSettings();
			backColor = Color.White;
			// Starting true means the first timer tick in autocenter mode queues the scroll steps
			// that centre the ladder.
			centerRequested = true;
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, true);
			DoubleBuffered = true;
			canvas = new DoubleBufferGDIControlCanvas(this);
			canvas.DrawHandler = DrawCanvas;
			canvas.RefreshHandler = Redraw;
			TerminalNativeGDI.RegisterCanvas(canvas);
			ladder = new ScalperLadder();
			tradingController = visualTradingController;
			// InitRenderers is virtual and runs inside this base constructor, so a derived
			// override runs before the derived constructor body. It can still rely on ladder,
			// canvas and the controller, which are set above it.
			InitRenderers();
			MainForm.Instance.BackgroundTimerElapsed += InstanceOnTimer1BackgrEvent;
		}

		protected virtual void InitRenderers()
		{
		}

		protected virtual void LayoutRenderers()
		{
		}

		public virtual void ThemeChanged()
		{
			backColor = ThemeManager.Current2().ThemePalette.ScalperControlBackGroundColor;
			settings.ThemeChanged();
			if (ladder != null)
			{
				// Row height is the row font height plus 8, so a 13-pixel font gives 21-pixel
				// rows.
				ladder.RowHeight = settings.RowFont.Height + 8;
			}
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					traidingRenderer.ThemeChanged();
				}
				catch (Exception)
				{
				}
			}
		}

		public virtual void Localize()
		{
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					traidingRenderer.Localize();
				}
				catch (Exception)
				{
				}
			}
		}

		public void MarkNeedsRender()
		{
			if (canvas != null)
			{
				canvas.NeedsRedraw = true;
			}
		}

		public void Redraw()
		{
			if (InvokeRequired)
			{
				// Off the UI thread, the refresh is re-posted to the UI thread with BeginInvoke,
				// which does not wait.
				BeginInvoke(new ActionCallback(Redraw));
			}
			else
			{
				Refresh();
			}
		}

		private void DrawCanvas(Graphics gr)
		{
			Draw(gr);
		}

		public virtual void Draw(Graphics gr)
		{
			// Renderers draw under the ladder lock, so a rebuild holding the same lock cannot
			// change rows mid-frame.
			lock (ladder.SyncRoot)
			{
				gr.Clear(backColor);
				foreach (ScalperRendererBase traidingRenderer in renderers)
				{
					try
					{
						traidingRenderer.Draw(gr);
					}
					catch (Exception)
					{
					}
				}
			}

			// Only one queued scroll step is applied per drawn frame, followed by another redraw
			// request. A queue of five centre prices is therefore played over five frames.
			if (ladder.ScrollQueue.Count > 0)
			{
				double item;
				ladder.ScrollQueue.TryDequeue(out item);
				ladder.CenterPrice = item;
				TryRebuildLadder();
				canvas.NeedsRedraw = true;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			// The finished canvas bitmap is copied to the screen at the last size seen in
			// OnResize. The temporary device context is deleted and the HDC released on every
			// paint.
			IntPtr hdc = graphics.GetHdc();
			IntPtr compatibleDC = TerminalNativeGDI.CreateCompatibleDC(hdc);
			ArgbBitmap.SelectInto(compatibleDC, canvas.Bitmap);
			TerminalNativeGDI.BitBlt(hdc, 0, 0, canvasWidth, canvasHeight, compatibleDC, 0, 0, TerminalNativeGDI.TernaryRasterOperations.SRCCOPY);
			TerminalNativeGDI.DeleteDC(compatibleDC);
			graphics.ReleaseHdc(hdc);
		}

		protected override void OnResize(EventArgs e)
		{
			try
			{
				canvasWidth = Width;
				canvasHeight = Height;
				// A zero width or height, for example while minimised, leaves the canvas at its
				// old size.
				if (canvasWidth > 0 && canvasHeight > 0)
				{
					canvas.Resize(canvasWidth, canvasHeight);
					canvas.NeedsRedraw = true;
				}
				base.OnResize(e);
				LayoutRenderers();
				needsUpdate = true;
			}
			catch (Exception)
			{
			}
		}

		internal void ProcessModifierKey(Keys key, bool isKeyDown)
		{
			bool flag = false;
			// Every renderer sees the key, and a redraw is requested if any of them reports a
			// change.
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					flag |= traidingRenderer.OnModifierKeyPressed(key, isKeyDown);
				}
				catch (Exception)
				{
				}
			}
			if (flag)
			{
				MarkNeedsRender();
			}
			UpdateCursor();
		}

		protected virtual void UpdateCursor()
		{
			// The first renderer that returns a cursor wins, and the cursor is assigned only when
			// it differs. With none, the default cursor is used.
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				Cursor cursor = traidingRenderer.GetCursor(mouseLocation);
				if (cursor != null)
				{
					if (Cursor != cursor)
					{
						Cursor = cursor;
					}
					return;
				}
			}

			Cursor = Cursors.Default;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Quote and timer unsubscription run only on explicit disposal, while the canvas
				// is unregistered and disposed in both cases.
				UnsubscribeQuotes(ladder.Instrument);
				MainForm.Instance.BackgroundTimerElapsed -= InstanceOnTimer1BackgrEvent;
			}
			TerminalNativeGDI.UnregisterCanvas(canvas);
			canvas?.Dispose();
			base.Dispose(disposing);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			bool flag = false;
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					flag |= traidingRenderer.ProcessMouseWheel(e);
					if (flag)
					{
						break;
					}
				}
				catch (Exception)
				{
				}
			}

			if (flag)
			{
				// A handled wheel event asks for a ladder rebuild on the next timer tick rather
				// than an immediate redraw.
				needsUpdate = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			mouseLocation = e.Location;
			// Moving the mouse requests autocentering on the next tick only while depth is shown.
			centerRequested = ShowDepth;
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
			bool flag = false;
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					flag |= traidingRenderer.ProcessMouseUp(e);
					if (flag)
					{
						break;
					}
				}
				catch (Exception)
				{
				}
			}

			if (flag)
			{
				MarkNeedsRender();
			}
			UpdateCursor();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (!Focused)
			{
				Focus();
			}
			bool flag = false;
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					flag |= traidingRenderer.ProcessMouseClick(e);
					if (flag)
					{
						break;
					}
				}
				catch (Exception)
				{
				}
			}

			if (flag)
			{
				MarkNeedsRender();
			}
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
			// This releases any confinement of the mouse pointer when the control loses focus.
			Cursor.Clip = Rectangle.Empty;
			base.OnLostFocus(e);
		}

		protected virtual void ProcessMouseMove(MouseEventArgs e)
		{
			bool flag = false;
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					flag |= traidingRenderer.ProcessMouseMove(e);
					if (flag)
					{
						break;
					}
				}
				catch (Exception)
				{
				}
			}

			if (flag)
			{
				// Mouse-move changes are flushed to the canvas by the next timer tick, unlike
				// clicks and presses, which mark the canvas at once.
				needsRedraw = true;
			}
		}

		protected virtual void ProcessMouseDown(MouseEventArgs e)
		{
			bool flag = false;
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					flag |= traidingRenderer.ProcessMouseDown(e);
					if (flag)
					{
						break;
					}
				}
				catch (Exception)
				{
				}
			}

			if (flag)
			{
				MarkNeedsRender();
			}
		}

		protected virtual void ProcessMouseLeave(EventArgs e)
		{
			bool flag = false;
			// Every renderer is told the mouse left, without stopping at the first one that
			// handles it.
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				try
				{
					flag |= traidingRenderer.ProcessMouseLeave(e);
				}
				catch (Exception)
				{
				}
			}

			if (flag)
			{
				MarkNeedsRender();
			}
		}

		private void UnsubscribeQuotes(Calendar.Instrument2 instrument)
		{
			instrument?.UnsubscribeListener(this, QuoteEvent.ScalperQuotes);
		}

		private void SubscribeQuotes(Calendar.Instrument2 instrument)
		{
			instrument?.SubscribeListener(this, QuoteEvent.ScalperQuotes);
		}

		public void newQuote(QuoteMessage message)
		{
			if (message is Quote1Message)
			{
				// The first level-one quote arriving on an empty ladder rebuilds the levels at
				// once. All three quote kinds otherwise just mark the ladder for a rebuild, and
				// other message types are ignored.
				if (ladder.HasNoQuotes)
				{
					RecalculateLevels();
				}
				needsUpdate = true;
			}
			else if (message is Quote2Message)
			{
				needsUpdate = true;
			}
			else if (message is Quote3Message)
			{
				needsUpdate = true;
			}
		}

		public virtual ArrayList Properties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				if (settings != null)
				{
					arrayList.AddRange((ICollection)settings.Properties);
				}
				if (ladder != null)
				{
					arrayList.AddRange((ICollection)ladder.Properties);
				}
				foreach (ScalperRendererBase traidingRenderer in renderers)
				{
					arrayList.AddRange((ICollection)traidingRenderer.Properties);
				}

				// The control's own background colour is added as a colour property after all
				// settings, ladder and renderer properties. It has sort index 8 and a separator
				// group prefixed with "#1#".
				DynProperty dynProperty = new DynProperty("property.Scalper.Control.BackColor", backColor.ToArgb(), 2, "property.colors_param");
				dynProperty.SortIndex = 8;
				dynProperty.SeparatorGroup = "#1#" + Localizer.GetLocalized("property.SeparatorGroup.TableColors");
				arrayList.Add(dynProperty);
				return arrayList;
			}
		}

		public virtual void callBack(ArrayList properties)
		{
			if (settings != null)
			{
				settings.callBack(properties);
			}
			if (ladder != null)
			{
				ladder.callBack(properties);
				// Row height is recomputed after the settings are applied, since the row font may
				// have changed.
				ladder.RowHeight = settings.RowFont.Height + 8;
			}
			foreach (ScalperRendererBase traidingRenderer in renderers)
			{
				traidingRenderer.callBack(properties);
			}

			DynProperty propertyByName = DynProperty.FindProperty(properties, "property.Scalper.Control.BackColor");
			// The background colour is taken only when the property holds an int ARGB value.
			if (propertyByName != null && propertyByName.Value is int)
			{
				backColor = Color.FromArgb((int)propertyByName.Value);
			}
			LayoutRenderers();
			MarkNeedsRender();
			needsUpdate = true;
		}

		protected virtual void InstanceOnTimer1BackgrEvent()
		{
			if (ladder == null)
			{
				return;
			}
			// Scroll steps are queued only in autocenter mode, when centring was requested and no
			// earlier steps are still pending. The request is cleared on every tick either way.
			if (ladder.HoverState == HoverMode.Autocenter && centerRequested && ladder.ScrollQueue.Count <= 0)
			{
				ladder.EnqueueScrollSteps();
			}
			centerRequested = false;
			if (needsUpdate)
			{
				needsUpdate = false;
				TryRebuildLadder();
				needsRedraw = true;
			}
			// Hover scrolling moves one row per tick for as long as the pointer stays in a scroll
			// zone.
			if (ladder.HoverState == HoverMode.ScrollDown)
			{
				ladder.ScrollDown(1);
			}
			else if (ladder.HoverState == HoverMode.ScrollUp)
			{
				ladder.ScrollUp(1);
			}
			if (needsRedraw)
			{
				canvas.NeedsRedraw = true;
				needsRedraw = false;
			}
		}

		public void RecalculateLevels()
		{
			ladder?.UpdateFromQuotes();
			// needsUpdate is cleared because the ladder is rebuilt right here, so the next tick
			// does not rebuild it again.
			needsUpdate = false;
			TryRebuildLadder();
		}

		private void TryRebuildLadder()
		{
			try
			{
				// Rebuild exceptions are caught and ignored, so a failed rebuild leaves the
				// previous rows in place.
				ladder?.RebuildLadder();
			}
			catch
			{
			}
		}

		public void ForceRefresh()
		{
			// This only takes effect on the next timer tick, and only while the hover state is
			// autocenter.
			centerRequested = true;
		}
	}
}
