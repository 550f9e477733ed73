/*
 * Displays position information in a control whose pixels come from an off-screen bitmap. The
 * constructor builds a PositionInfoPanel, wraps this control in a registered ChartPanelHost and
 * gives the host SynchronizerRefresh and DrawGraphics as callbacks, with DrawGraphics handing the
 * drawing to the panel. Mouse, size, theme and language changes update the panel and set the
 * host's NeedsRedraw flag. OnPaint then blits the host bitmap at the size UpdateSize last stored.
 * The Account, DisplayMode and settings members pass straight through to the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Core2;

using Instruments2;
using Resources;

using Interop;

using Controls2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;

using PositionInfoControl = com.TalnoNor.Trading.controls.element.PositionInfoControl;
using TooltipsManager = TooltipTypes.ToolTipR;
// The back buffer's copy: GDI+ where GDI is absent.
using GdiNative = Assets.NativeGdi;
namespace PositionInfo
{
	public partial class FooterPanel : Control, ILocalized, IPropertyProvider, IThemeable
	{
		/// <summary>
		/// Holds the bitmap that OnPaint copies from. Setting its NeedsRedraw flag is how every
		/// input, theme and size change here asks for a new frame. It is set to null in Dispose.
		/// </summary>
		private ChartPanelHost synchronizer;
		/// <summary>
		/// Client size cached by UpdateSize. Both values stay 0 until the first resize, so OnPaint
		/// copies nothing before then.
		/// </summary>
		private int width;
		private int height;
		private PositionInfoPanel talnoNor_Markets_Form;
		/// <summary>
		/// Static, so every FooterPanel shares one hover cursor; ThemeChanged assigns it.
		/// </summary>
		private static Cursor _handCursor;

		public FooterPanel(SessionSettings sessionSettings = null)
		{
			this.DoubleBuffered = true;
			this.talnoNor_Markets_Form = new PositionInfoPanel(sessionSettings);
			this.synchronizer = new ChartPanelHost(this);
			this.synchronizer.RefreshCallback = new RefreshHandler(this.SynchronizerRefresh);
			this.synchronizer.PaintCallback = new PaintHandler(this.DrawGraphics);
			ChartPanelHost.Register(this.synchronizer);
		}

		/// <summary>
		/// Posts Refresh to the control's thread with BeginInvoke. The Created check matters
		/// because BeginInvoke throws when no window handle exists yet.
		/// </summary>
		private void SynchronizerRefresh()
		{
			if (!this.Created)
			{
				return;
			}
			this.BeginInvoke(new RefreshHandler(this.Refresh));
		}

		public void DrawGraphics(Graphics gr)
		{
			this.talnoNor_Markets_Form.Paint(gr);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			try
			{
				Graphics c = e.Graphics;
				// A memory DC is created, the host bitmap is selected into it and width by height
				// pixels are copied with SRCCOPY at the origin. The memory DC is then deleted and
				// the screen HDC released. Any exception is swallowed, and that frame stays
				// unpainted.
				IntPtr hdc = c.GetHdc();
				IntPtr compatibleHDC = ChartHostRegistry.CreateCompatibleDC(hdc);
				GdiNative.SelectObject(compatibleHDC, this.synchronizer.BitmapHandle);
				ChartHostRegistry.BitBlt(hdc, 0, 0, this.width, this.height, compatibleHDC, 0, 0, ChartHostRegistry.TernaryRasterOperations.SRCCOPY);
				ChartHostRegistry.DeleteDC(compatibleHDC);
				c.ReleaseHdc(hdc);
			}
			catch
			{
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// A right click installs a fresh, empty ContextMenuStrip and returns before
				// base.OnMouseDown. A left click passes the event to ToggleTicksCurrency and then
				// falls through to base.
				if (this.talnoNor_Markets_Form != null)
				{
					this.ContextMenuStrip = new ContextMenuStrip();
					return;
				}
			}
			else if (e.Button == MouseButtons.Left && this.talnoNor_Markets_Form != null)
			{
				this.talnoNor_Markets_Form.ToggleTicksCurrency(e);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			PositionInfoControl.PositionInfoTypeEnum positionInfoTypeEnum = this.talnoNor_Markets_Form.HitTestItem(e);
			if (positionInfoTypeEnum != PositionInfoControl.PositionInfoTypeEnum.None)
			{
				this.Cursor = FooterPanel._handCursor;
				// The tooltip key is built from the hit item's enum name, so an item named Foo
				// looks up PositionInfo.FooToolTip.
				TooltipsManager.Instance().SetToolTip(this, Charting.Localization2.Translate("PositionInfo." + positionInfoTypeEnum.ToString() + "ToolTip"), true, false);
			}
			else
			{
				this.ClearHover();
			}
			this.synchronizer.NeedsRedraw = true;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			this.ClearHover();
			this.talnoNor_Markets_Form.ResetHover(e);
			this.synchronizer.NeedsRedraw = true;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.UpdateSize();
			this.talnoNor_Markets_Form.RenderArea = base.ClientRectangle;
		}



		public void UpdateSize()
		{
			this.width = base.Width;
			this.height = base.Height;
			// The size is stored even when zero, but the buffer is resized only for a positive
			// area. With a height of 0, OnPaint blits nothing while the buffer keeps its last
			// size.
			if (this.width <= 0 || this.height <= 0)
			{
				return;
			}
			this.synchronizer.SetSize(this.width, this.height);
			this.synchronizer.NeedsRedraw = true;
		}

		public void ThemeChanged()
		{
			this.synchronizer.ThemeChanged();
			this.talnoNor_Markets_Form.ThemeChanged();
			FooterPanel._handCursor = AppContext2.Instance.ThemeColors.GetCursor(AppContext2.Instance.ThemeColors.Chart_BilletHoverCursor);
			this.synchronizer.NeedsRedraw = true;
		}

		public void RequestRedraw()
		{
			this.synchronizer.NeedsRedraw = true;
		}

		public void ResetState()
		{
            if (this.talnoNor_Markets_Form != null)
            {
				this.talnoNor_Markets_Form.RefreshSettings();
            }
		}

		public Account Account
		{
			get
			{
				return this.talnoNor_Markets_Form.Account;
			}
			set
			{
				this.talnoNor_Markets_Form.Account = value;
			}
		}

		public Trading.Orders.IInstrument DisplayMode
		{
			get
			{
				return this.talnoNor_Markets_Form.CurrentPosition;
			}
			set
			{
				this.talnoNor_Markets_Form.CurrentPosition = value;
			}
		}

		public ArrayList Properties
		{
			get
			{
				if (this.talnoNor_Markets_Form == null)
				{
					return null;
				}
				return this.talnoNor_Markets_Form.Properties;
			}
		}

		public void callBack(ArrayList properties)
		{
			this.talnoNor_Markets_Form?.callBack(properties);
		}

		public void Localize()
		{
            if (this.talnoNor_Markets_Form != null)
            {
				this.talnoNor_Markets_Form.Localize();
			}
			this.synchronizer.NeedsRedraw = true;
		}

		private void ClearHover()
		{
			this.Cursor = null;
			TooltipsManager.Instance().RemoveTooltip(this);
			TooltipsManager.Instance().ClearPending();
		}

		protected override void Dispose(bool disposing)
		{
			// The host is unregistered and disposed once. Clearing the field makes a later Dispose
			// call skip this block, and exceptions are swallowed.
			base.Dispose(disposing);
			try
			{
				if (this.synchronizer != null)
				{
					ChartPanelHost.Unregister(this.synchronizer);
					this.synchronizer.Dispose();
					this.synchronizer = null;
				}
			}
			catch
			{
			}
		}

		public Dictionary<string, PositionInfoControl.FormattedPositionText> GetFormattedPositionTexts()
		{
			return this.talnoNor_Markets_Form.GetFormattedTexts();
		}
	}
}
