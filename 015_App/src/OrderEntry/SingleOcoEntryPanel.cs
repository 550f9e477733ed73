/*
 * A floating strip laid over a chart holds a quantity input, a time-in-force combo, an optional
 * single/OCO toggle pair and a painted settings button. Its visibility follows the chart: cleared
 * data hides it, and an update carrying data restores the PanelVisible setting. MoveTo clamps the
 * position into bounds that GetAllowedBounds derives from the chart's main pane and price-scale
 * margins. ResetPosition re-clamps it on paint (except mid-drag), on visibility changes and when
 * the parent grows smaller. The isUpdatingTif flag keeps the expire-time picker from opening while
 * TIF items are filled by code.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ui2;
using OrderEntry2;
using Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System.Drawing.Drawing2D;
using Calendar;
using WidgetKit;
using CoreTypes;
using Localization;

namespace OrderEntry
{
	public class SingleOcoEntryPanel : UserControl, IThemeChangeAware, ILocalizable
	{
		/// <summary>
		/// Theme resources are static, so every instance shares them; the static constructor keeps
		/// them current through ApplyTheme.
		/// </summary>
		private static Pen gridPen;
		private static Brush backgroundBrush;
		private static Brush pressedBrush;
		private static Image settingsImage;
		/// <summary>
		/// Requested visibility, which is applied only once the chart holds data.
		/// </summary>
		private bool panelVisible;
		private bool isDragging;
		private System.Drawing.Point dragStart;
		/// <summary>
		/// The 10-px strip on the left edge where a mouse press starts a drag; it is rebuilt on
		/// every resize.
		/// </summary>
		private System.Drawing.Rectangle dragHandleRect;
		/// <summary>
		/// The rectangle MoveTo clamps into; ResetPosition refreshes it.
		/// </summary>
		private System.Drawing.Rectangle allowedBounds;
		private NumericComboControl quantityCombo;
		private Panel orderModePanel;
		private AdvancedButton singleButton;
		private AdvancedButton ocoButton;
		private AdvancedComboBox tifCombo;
		private System.Drawing.Rectangle settingsButtonRect;
		private bool settingsHovered;
		/// <summary>
		/// Starts true, so TIF selection events do nothing until PopulateTifOptions has run with a
		/// non-empty list; an empty list returns early and leaves it true.
		/// </summary>
		private bool isUpdatingTif;
		private IAdvancedChart chart;
		private DateTime expireTimeValue;
		private bool ocoEnabled;
		/// <summary>
		/// Set on reparenting so the next MoveTo centres the panel instead of keeping its offset;
		/// cleared once the panel becomes visible.
		/// </summary>
		private bool isFirstPlacement;
		/// <summary>
		/// The parent whose ClientSizeChanged is hooked, kept so the handler can be removed when
		/// the parent changes.
		/// </summary>
		private Control subscribedParent;
		public event EventHandler OcoCheckedChanged;
		public bool PanelVisible
		{
			get
			{
				return panelVisible;
			}
			// The value is always stored, but on an empty chart Visible is left alone until
			// OnChartDataUpdated applies it.
			set
			{
				panelVisible = value;
				if (!chart.IsChartEmpty)
				{
					Visible = value;
				}
			}
		}
		public DateTime ExpireTime
		{
			get
			{
				return expireTimeValue;
			}
			set
			{
				expireTimeValue = value;
			}
		}
		public bool OcoEnabled
		{
			get
			{
				return ocoEnabled;
			}
			// Hiding the mode panel alone is not enough; UpdateLayout also collapses its width so
			// the settings button moves left.
			set
			{
				ocoEnabled = value;
				orderModePanel.Visible = value;
				UpdateLayout();
			}
		}
		/// <summary>
		/// Reports false while OCO is disabled, even if the OCO button is still checked.
		/// </summary>
		public bool IsOcoChecked => OcoEnabled && ocoButton != null && ocoButton.Checked;
		public decimal Quantity => quantityCombo.Value;
		/// <summary>
		/// Assumes the combo has a selected item; the cast fails otherwise.
		/// </summary>
		public int TimeInForce => (int)((Utils.ComboItem)tifCombo.SelectedItem).value;
		public SingleOcoEntryPanel(IAdvancedChart advancedChart)
			: base()
		{
			settingsButtonRect = new System.Drawing.Rectangle(0, 0, 30, 30);
			isUpdatingTif = true;
			DoubleBuffered = true;
			Padding = new Padding(10, 3, 0, 2);
			// Height is fixed at 30 px; UpdateLayout sets the width.
			Size size = (MinimumSize = new Size(0, 30));
			Size = size;
			Dock = DockStyle.None;
			chart = advancedChart;
			chart.AddDataClearedHandler(OnChartDataCleared);
			chart.AddDataUpdatedHandler(OnChartDataUpdated);
			InitializeControls();
			UpdateLayout();
			ThemeChanged();
		}
		private void OnChartDataUpdated(ChartUpdate obj)
		{
			// Chart notifications are marshalled to the UI thread before the control is touched.
			if (base.InvokeRequired)
			{
				Invoke(new Action<ChartUpdate>(OnChartDataUpdated), obj);
			}
			else if (obj != null && obj.Count > 0)
			{
				// Only an update carrying items restores visibility; an empty update changes
				// nothing.
				Visible = panelVisible;
			}
		}
		private void OnChartDataCleared()
		{
			if (base.InvokeRequired)
			{
				Invoke(new Action(OnChartDataCleared));
			}
			else
			{
				Visible = false;
			}
		}
		static SingleOcoEntryPanel()
		{
			// Registered once per type, not per instance.
			ThemeManager.Current2().AddThemeChangedHandler(ApplyTheme);
			ApplyTheme();
		}
		public void PopulateTifOptions(ArrayListCustom items, int defaultTiffType, DateTime defaultDateTime, int? currentTif = null, bool setExpireTime = true)
		{
			isUpdatingTif = true;
			if (items == null || items.Count == 0)
			{
				return;
			}
			ArrayListCustom arrayListCustom = new ArrayListCustom();
			try
			{
				foreach (Utils.ComboItem item in items)
				{
					// Each item is cloned, so the combo does not share item objects with the
					// caller's list.
					Utils.ComboItem item2 = (Utils.ComboItem)item.MemberWizeClone();
					arrayListCustom.Add(item2);
				}
				tifCombo.Items = arrayListCustom;
				int num = defaultTiffType;
				// If the combo still reports a selection after the new items are assigned, that
				// value wins over defaultTiffType; if it is absent from the list, the first item
				// is chosen.
				if (tifCombo.SelectedItem != null)
				{
					num = (int)((Utils.ComboItem)tifCombo.SelectedItem).value;
				}
				if (!ComboHelper.SelectByValue(tifCombo, num) && tifCombo.Items.Count > 0)
				{
					tifCombo.SelectedIndex = 0;
				}
				// The stored expiry is replaced only if it was never set, or if it lies past a
				// futures instrument's last trade date. For example, an expiry after the
				// contract's last trade date gets reset.
				setExpireTime = setExpireTime && (ExpireTime == DateTime.MinValue || (chart.GetInstrument().isFutureSymbol() && chart.GetInstrument().LastTradeDate < ExpireTime));
				// Only when the selected value is 11003 or 11005 does the default date replace the
				// expiry.
				if (setExpireTime && tifCombo.SelectedItem != null && ((int)((Utils.ComboItem)tifCombo.SelectedItem).value == 11003 || (int)((Utils.ComboItem)tifCombo.SelectedItem).value == 11005))
				{
					ExpireTime = defaultDateTime;
				}
			}
			catch (Exception exception)
			{
				Utils.LogException(exception);
			}
			finally
			{
				// Runs even after an exception, so the combo's date text is refreshed and
				// programmatic mode ends.
				NewStyleOrderEntryPanel2.ApplyTifDateText(ExpireTime, tifCombo);
				isUpdatingTif = false;
			}
		}
		private void InitializeControls()
		{
			quantityCombo = new NumericComboControl();
			quantityCombo.Size = new System.Drawing.Size(112, 25);
			quantityCombo.NumericInput.TradingNumeric = true;
			orderModePanel = new Panel();
			orderModePanel.Size = new System.Drawing.Size(86, 25);
			NewStyleOrderEntryPanel.CreateSingleOcoButtons(out singleButton, out ocoButton, OrderModeButton_CheckedChanged);
			((Control)singleButton).Size = new System.Drawing.Size(43, 25);
			((Control)singleButton).MinimumSize = new System.Drawing.Size(0, 25);
			((Control)singleButton).AutoSize = true;
			((Control)singleButton).Dock = DockStyle.Left;
			((Control)ocoButton).Size = new System.Drawing.Size(43, 25);
			((Control)ocoButton).MinimumSize = new System.Drawing.Size(0, 25);
			((Control)ocoButton).AutoSize = true;
			((Control)ocoButton).Dock = DockStyle.Left;
			// Both buttons dock Left, and docking is applied from the back of the z-order forward,
			// so this order places single to the left of OCO.
			orderModePanel.Controls.Add(ocoButton);
			orderModePanel.Controls.Add(singleButton);
			tifCombo = new AdvancedComboBox();
			tifCombo.SelectedIndexChanged += TifCombo_SelectedIndexChanged;
			// Picking the same TIF again also runs the handler, letting the user re-pick the
			// expiry.
			tifCombo.OnSameItemSelected += TifCombo_SelectedIndexChanged;
			((Control)tifCombo).Size = new System.Drawing.Size(110, 23);
			Controls.Add(tifCombo);
			Controls.Add(orderModePanel);
			Controls.Add(quantityCombo);
		}
		private void UpdateLayout()
		{
			if (InvokeRequired)
			{
				Invoke(new Action(UpdateLayout));
				return;
			}
			// Controls go left to right with 10-px gaps. With Padding.Left 10 and OCO off:
			// quantity 10–122, TIF 132–242, mode panel at 242 with width 0, settings at 247, panel
			// width 277.
			int num = 10;
			quantityCombo.Location = new System.Drawing.Point(Padding.Left, Padding.Top);
			((Control)tifCombo).Location = new System.Drawing.Point(quantityCombo.Right + num, Padding.Top);
			// The gap before the mode panel is added only when OCO is shown, so the hidden panel
			// takes no space.
			orderModePanel.Location = new System.Drawing.Point(((Control)tifCombo).Right + (ocoEnabled ? num : 0), Padding.Top);
			orderModePanel.Width = (ocoEnabled ? (((Control)ocoButton).Width + ((Control)singleButton).Width) : 0);
			// The settings square sits half a gap past the last control and defines the panel's
			// right edge.
			settingsButtonRect.Location = new System.Drawing.Point(orderModePanel.Right + num / 2, 0);
			Width = settingsButtonRect.Right;
		}
		private void UpdateRegion()
		{
			// The corner arcs are 7 px across; the Region clips both drawing and mouse hit-testing
			// to the rounded shape.
			int num = 7;
			System.Drawing.Rectangle r = new System.Drawing.Rectangle(ClientRectangle.Location, ClientRectangle.Size);
			using GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.AddArc(r.X, r.Y, num, num, 180f, 90f);
			graphicsPath.AddArc(r.X + r.Width - num, r.Y, num, num, 270f, 90f);
			graphicsPath.AddArc(r.X + r.Width - num, r.Y + r.Height - num, num, num, 0f, 90f);
			graphicsPath.AddArc(r.X, r.Y + r.Height - num, num, num, 90f, 90f);
			graphicsPath.CloseAllFigures();
			Region = new System.Drawing.Region(graphicsPath);
			Invalidate();
		}
		public void BindOrderEntry(Instrument2 instrument, com.TalnoNor.Trading.cache.Account account, SessionSettings sessionSettings)
		{
			ComboHelper.SetupQuantity(quantityCombo, instrument, sessionSettings, account);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				if (!isDragging)
				{
					// Re-clamping on every non-drag paint keeps the panel inside the chart area as
					// the chart resizes.
					ResetPosition(e.Graphics);
				}
				base.OnPaint(e);
				// These two vertical lines inside the 10-px handle draw the drag grip.
				e.Graphics.DrawLine(gridPen, new System.Drawing.Point(3, 3), new System.Drawing.Point(3, 26));
				e.Graphics.DrawLine(gridPen, new System.Drawing.Point(6, 3), new System.Drawing.Point(6, 26));
				e.Graphics.FillRectangle(settingsHovered ? pressedBrush : backgroundBrush, settingsButtonRect);
				if (settingsImage != null)
				{
					e.Graphics.DrawImage(settingsImage, ThemeManager.GetCenteredRectangle(settingsButtonRect, settingsImage.Size));
				}
				if (gridPen == null)
				{
					return;
				}
				// A separator is drawn 5 px past each visible child, halfway across the 10-px gap.
				for (int i = 0; i < Controls.Count; i++)
				{
					if (this.Controls[i].Visible)
					{
						e.Graphics.DrawLine(gridPen, new System.Drawing.Point(this.Controls[i].Right + 5, 0), new System.Drawing.Point(this.Controls[i].Right + 5, Height));
					}
				}
			}
			catch (Exception exception)
			{
				Utils.LogException(exception);
			}
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			settingsHovered = false;
			Cursor = null;
			Invalidate();
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (dragHandleRect.Contains(e.Location))
			{
				orderModePanel.Focus();
				isDragging = true;
				// The grab point inside the control, so MoveTo keeps the cursor's offset during
				// the drag.
				dragStart = e.Location;
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			isDragging = false;
		}
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (settingsButtonRect.Contains(e.Location))
			{
				// The settings button is only painted, so clicks on it are detected by hit-testing
				// its rectangle here.
				chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionKind.ShowOrderEntrySettings, null, true), false);
			}
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Cursor = (dragHandleRect.Contains(e.Location) ? Cursors.SizeAll : null);
			if (isDragging)
			{
				// e.Location is control-relative. At X 100, grabbed at 4, a move to 24 gives 100 -
				// 4 + 24 = 120.
				MoveTo(e.Location);
				Invalidate();
				return;
			}
			bool num = settingsHovered;
			// Repaint only when the hover state flips.
			settingsHovered = settingsButtonRect.Contains(e.Location);
			if (num != settingsHovered)
			{
				Invalidate();
			}
		}
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			isFirstPlacement = true;
			// Keeps the panel above sibling controls such as the chart surface.
			BringToFront();
			if (subscribedParent != null)
			{
				subscribedParent.ClientSizeChanged -= Parent_ClientSizeChanged;
			}
			subscribedParent = base.Parent;
			if (base.Parent != null)
			{
				base.Parent.ClientSizeChanged += Parent_ClientSizeChanged;
			}
		}
		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			// The handle spans the full height, and the rounded region is rebuilt for the new
			// size.
			dragHandleRect = new System.Drawing.Rectangle(System.Drawing.Point.Empty, new System.Drawing.Size(10, Height));
			UpdateRegion();
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			// Passing null makes GetAllowedBounds create its own Graphics.
			ResetPosition(null);
			if (Visible && isFirstPlacement)
			{
				isFirstPlacement = false;
			}
			if (!Visible)
			{
				// An open quantity drop-down is closed when the panel hides.
				quantityCombo.HideDropDown();
			}
			base.OnVisibleChanged(e);
		}
		protected override void Dispose(bool disposing)
		{
			// Removes the parent and chart subscriptions so neither keeps calling into this
			// control after disposal.
			if (base.Parent != null)
			{
				base.Parent.ClientSizeChanged -= Parent_ClientSizeChanged;
			}
			if (chart != null)
			{
				chart.RemoveDataClearedHandler(OnChartDataCleared);
				chart.RemoveDataUpdatedHandler(OnChartDataUpdated);
			}
			base.Dispose(disposing);
		}
		private void ResetPosition(Graphics graphics)
		{
			allowedBounds = GetAllowedBounds(graphics);
			// When the chart-derived bounds are larger than the parent's client area in either
			// direction, the parent's client rectangle is used instead.
			if (base.Parent != null && (allowedBounds.Width > base.Parent.ClientRectangle.Width || allowedBounds.Height > base.Parent.ClientRectangle.Height))
			{
				allowedBounds = base.Parent.ClientRectangle;
			}
			// With dragStart and the target both empty, MoveTo keeps the current location and only
			// clamps it, or centres it on first placement.
			dragStart = System.Drawing.Point.Empty;
			MoveTo(System.Drawing.Point.Empty);
		}
		private void MoveTo(System.Drawing.Point newLocation)
		{
			// Both axes are clamped. With bounds 0–500 and width 373, X -20 becomes 0 and X 200
			// becomes 127. When the bounds are narrower than the panel, its right edge is aligned
			// and the left side overflows.
			int num = Location.X - dragStart.X + newLocation.X;
			int num2 = Location.Y - dragStart.Y + newLocation.Y;
			if (isFirstPlacement)
			{
				// First placement centres horizontally: 500/2 - 373/2 = 250 - 186 = 64. The top
				// offset is 15 px if that still fits.
				num = Math.Max(allowedBounds.Width / 2 - Width / 2, 0);
				num2 = ((Height + 15 <= allowedBounds.Height) ? 15 : 0);
			}
			if (num < allowedBounds.X)
			{
				if (allowedBounds.Width < Width)
				{
					num = allowedBounds.Right - Width;
				}
				else
				{
					num = allowedBounds.X;
				}
			}
			else if (num + Width > allowedBounds.Right)
			{
				num = allowedBounds.Right - Width;
			}
			if (num2 < allowedBounds.Y)
			{
				if (allowedBounds.Height < Height)
				{
					num2 = allowedBounds.Bottom - Height;
				}
				else
				{
					num2 = allowedBounds.Y;
				}
			}
			else if (num2 + Height > allowedBounds.Bottom)
			{
				num2 = allowedBounds.Bottom - Height;
			}
			Location = new Point(num, num2);
		}
		private System.Drawing.Rectangle GetAllowedBounds(Graphics gr)
		{
			System.Drawing.Rectangle empty = System.Drawing.Rectangle.Empty;
			// With a main pane, bounds run from the left price-scale width and the pane top. Width
			// is the smaller of the pane and parent widths, minus both scale widths. Height
			// reaches the first PriceScalePane sub-pane's top, or the chart's client height,
			// capped by the parent. Otherwise the parent's client rectangle is used, or an empty
			// rectangle if there is no parent.
			if (chart?.MainPane != null)
			{
				PriceScalePane priceScalePane = ((ChartPane)chart.MainPane).SubPanes.OfType<PriceScalePane>().FirstOrDefault();
				PriceScaleLayoutInfo layoutInfo;
				if (gr == null)
				{
					using Graphics graphics = CreateGraphics();
					layoutInfo = ((IPriceScaleLayoutProvider)chart).GetAdvancedChartPriceScaleLayoutInfo(graphics);
				}
				else
				{
					layoutInfo = ((IPriceScaleLayoutProvider)chart).GetAdvancedChartPriceScaleLayoutInfo(gr);
				}
				empty.X = layoutInfo.LeftWidth;
				empty.Y = ((ChartPane)chart.MainPane).Bounds.Y;
				empty.Width = Math.Min(((ChartPane)chart.MainPane).Bounds.Width, base.Parent?.ClientRectangle.Width ?? ((ChartPane)chart.MainPane).Bounds.Width) - layoutInfo.LeftWidth - layoutInfo.RightWidth;
				int paneHeight = priceScalePane?.Bounds.Top ?? ((Control)chart).ClientRectangle.Height;
				empty.Height = Math.Min(paneHeight, base.Parent?.ClientRectangle.Height ?? paneHeight);
			}
			else if (base.Parent != null)
			{
				empty = base.Parent.ClientRectangle;
			}
			return empty;
		}
		private void Parent_ClientSizeChanged(object sender, EventArgs e)
		{
			// Re-clamps only when the top-left corner falls outside the parent's new client size;
			// partial overlap is corrected on the next paint.
			if (Location.X > base.Parent.ClientRectangle.Width || Location.Y > base.Parent.ClientRectangle.Height)
			{
				ResetPosition(null);
			}
		}
		private void OrderModeButton_CheckedChanged(object sender, EventArgs e)
		{
			if (this.OcoCheckedChanged != null)
			{
				// Forwards the toggle change with the button as sender.
				this.OcoCheckedChanged(sender, e);
			}
		}
		private void TifCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			System.DateTime expireTime = this.ExpireTime;
			if (!isUpdatingTif)
			{
				// On a user change, the picker may update the expiry through the ref argument, and
				// the result is stored back.
				OrderEntryBase.PickExpireTime(tifCombo, ref expireTime, ((Control)tifCombo).FindForm(), null);
				this.ExpireTime = expireTime;
			}
		}
		private static void ApplyTheme()
		{
			settingsImage = ThemeManager.Current2().ThemePalette.GetBitmap("components.buttons.04_toolbar_settings_button_default.png", false);
			gridPen = ThemeManager.Current2().ThemePalette.TableGridColorPen;
			backgroundBrush = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorBrush;
			pressedBrush = ThemeManager.Current2().ThemePalette.Button_NumericButton_BackgroundPressedBrush;
		}
		public void ThemeChanged()
		{
			if (quantityCombo != null)
			{
				// Only the quantity input has per-instance theme state; shared resources are
				// refreshed by the static handler.
				quantityCombo.ThemeChanged();
			}
		}
		public void Localize()
		{
			if (singleButton != null)
			{
				((Control)singleButton).Text = Localizer.GetString("panel.newOrderEntry.singleOrderRadio");
				singleButton.Tooltip = Localizer.GetString("panel.newOrderEntry.singleOrderRadio.descr");
			}
			if (ocoButton != null)
			{
				ocoButton.Tooltip = Localizer.GetString("panel.newOrderEntry.ocoOrderButton.descr");
			}
			// Button texts change width under AutoSize, so the layout is rebuilt.
			UpdateLayout();
		}
	}
}
