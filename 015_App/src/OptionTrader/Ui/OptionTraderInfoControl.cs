/*
 * Shows a three-section info strip for an option trading session: current account margins, margins
 * after the analyzed paper positions are added, and summed portfolio greeks. Paper-position and
 * position events recompute the greeks at once, and any change not caused by a quote also marks
 * the margins dirty. The shared UI ticker then recomputes the margins on its next tick, or after
 * 30 seconds even when nothing changed. OnResize lays out twelve label/value cells in six column
 * pairs and two rows, and OnPaint draws them. ThemeChanged must run before the first paint so the
 * brushes and pens exist, and ApplyLocalizedText fills the header and label text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace OptionTrader.Ui
{
	/// <summary>
	/// Every cell gets its label from ApplyLocalizedText, its bounds from OnResize and its value
	/// from the update methods. All three only store state, and OnPaint reads it.
	/// </summary>
	public class OptionTraderInfoControl : UserControl, ILocalizable
	{
		private InfoCell currentAvailableMarginCell = new InfoCell();

		private InfoCell currentInitReqCell = new InfoCell();

		private InfoCell currentFreeMarginCell = new InfoCell();

		private InfoCell currentMaintReqCell = new InfoCell();

		private InfoCell analyzedAvailableMarginCell = new InfoCell();

		private InfoCell analyzedInitReqCell = new InfoCell();

		private InfoCell analyzedFreeMarginCell = new InfoCell();

		private InfoCell analyzedMaintReqCell = new InfoCell();

		private InfoCell deltaCell = new InfoCell();

		private InfoCell gammaCell = new InfoCell();

		private InfoCell vegaCell = new InfoCell();

		private InfoCell thetaCell = new InfoCell();

		private OptionTraderSession optionTrader;

		private PositionAggregator aggregator;

		private Rectangle currentHeaderBounds;

		private Rectangle analyzedHeaderBounds;

		private Rectangle greeksHeaderBounds;

		private string currentHeader;

		private string analyzedHeader;

		private string greeksHeader;

		private Pen headerLinePen;

		private Pen separatorPen;

		private Brush headerBrush;

		private Brush labelBrush;

		private Brush valueBrush;

		/// <summary>
		/// Starts at construction time, so unless something marks the control dirty, the first
		/// timed margin recalculation comes about 30 seconds after creation.
		/// </summary>
		private DateTime lastRecalculation = DateTime.Now;

		/// <summary>
		/// Set by MarkDirty and by non-quote greek updates, and cleared at the start of
		/// RecalculateMargins. A burst of events therefore leads to one margin recalculation on the
		/// next tick.
		/// </summary>
		private bool recalculationPending;

		/// <summary>
		/// InitializeComponent never assigns this, so Dispose checks it for null.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// The session and its PaperPositions cache are dereferenced here without null checks, so
		/// both must exist. Dispose removes exactly the ten handlers and the ticker subscription
		/// added here.
		/// </summary>
		public OptionTraderInfoControl(OptionTraderSession optionTrader)
		{
			InitializeComponent();
			base.DoubleBuffered = true;
			this.optionTrader = optionTrader;
			optionTrader.PaperPositions.AddPaperAdded(OnPaperChanged);
			optionTrader.PaperPositions.AddPaperQuoteChanged(OnPaperChanged);
			optionTrader.PaperPositions.AddPaperRemoved(OnPaperChanged);
			optionTrader.PaperPositions.AddRepopulated(UpdateGreeks);
			optionTrader.PaperPositions.AddOrderChanged(OnPositionChanged);
			optionTrader.PaperPositions.AddPositionAdded(OnPositionChanged);
			optionTrader.PaperPositions.AddPositionRemoved(OnPositionChanged);
			optionTrader.PaperPositions.AddPositionChanged(OnPositionChanged);
			optionTrader.PaperPositions.AddPositionUpdated(OnPositionChanged);
			optionTrader.PaperPositions.AddPositionClosed(OnPositionChanged);
			UiTicker.Instance.Tick += OnTimerTick;
		}

		/// <summary>
		/// Runs on every UI ticker tick. Margins are recalculated only when marked dirty or when
		/// more than 30 seconds have passed since the last run. The timestamp is reset before the
		/// work starts, so a failing recalculation is still throttled.
		/// </summary>
		private void OnTimerTick()
		{
			if (recalculationPending || (DateTime.Now - lastRecalculation).TotalSeconds > 30.0)
			{
				lastRecalculation = DateTime.Now;
				RecalculateMargins();
			}
		}

		/// <summary>
		/// Computes free margin directly from the account, for example 5000 - (1200 + 300) = 3500.
		/// It repaints only when the control is visible and at least one of the two formatted
		/// strings differs from the one shown. It writes the same two current cells that
		/// RecalculateMargins later overwrites with Utils.FormatAccountValue.
		/// </summary>
		public void RefreshMarginValues()
		{
			Account account = optionTrader.GetAccount();
			AssetBalance assetBalance = account?.assetBalanceDefault;
			if (assetBalance != null)
			{
				double availableMargin = account.assetBalanceDefault.AvailableMargin;
				double num = account.BalancePlusAllRisks - (assetBalance.MaintanceMargin + assetBalance.BlockedForOrders);
				string text = "";
				string text2 = "";
				text = account.assetBalanceDefault.formatTruncatePrice(availableMargin);
				text2 = account.assetBalanceDefault.formatTruncatePrice(num);
				if (Visible && (text != currentAvailableMarginCell.Value || text2 != currentFreeMarginCell.Value))
				{
					currentAvailableMarginCell.Value = text;
					currentFreeMarginCell.Value = text2;
					Refresh();
				}
			}
		}

		private void OnPositionChanged(PositionSource sender, BaseOrderPosition baseOrderPosition)
		{
			UpdateGreeks(byQuote: false);
		}

		/// <summary>
		/// The handlers are removed before base.Dispose. Nulling optionTrader makes a second
		/// Dispose call skip that block through the null-conditional access.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			UiTicker.Instance.Tick -= OnTimerTick;
			PaperPositionCache obj = optionTrader?.PaperPositions;
			if (obj != null)
			{
				obj.RemovePaperAdded(OnPaperChanged);
				obj.RemovePaperQuoteChanged(OnPaperChanged);
				obj.RemovePaperRemoved(OnPaperChanged);
				obj.RemoveRepopulated(UpdateGreeks);
				obj.RemoveOrderChanged(OnPositionChanged);
				obj.RemovePositionAdded(OnPositionChanged);
				obj.RemovePositionRemoved(OnPositionChanged);
				obj.RemovePositionChanged(OnPositionChanged);
				obj.RemovePositionUpdated(OnPositionChanged);
				obj.RemovePositionClosed(OnPositionChanged);
				optionTrader = null;
			}
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Used for paper events that carry no quote flag, so they always count as structural
		/// changes and mark the margins dirty.
		/// </summary>
		private void OnPaperChanged(PaperPosition paper)
		{
			UpdateGreeks(byQuote: false);
		}

		/// <summary>
		/// Passes the flag on, so a quote-driven change refreshes only the greeks and leaves the
		/// margins to the 30-second timer.
		/// </summary>
		private void OnPaperChanged(PaperPosition paper, bool byQuote)
		{
			UpdateGreeks(byQuote);
		}

		/// <summary>
		/// The early returns leave every cell as it was. A missing aggregator or account, or any
		/// exception, sets only the four analyzed cells to "---", and the current cells keep their
		/// last values.
		/// </summary>
		private void RecalculateMargins()
		{
			try
			{
				recalculationPending = false;
				if (optionTrader.PaperPositions == null)
				{
					return;
				}
				if (optionTrader.GetPositions() == null)
				{
					return;
				}
				List<PaperPosition> list2 = optionTrader.PaperPositions.GetPaperPositions();
				Account account = optionTrader.GetAccount();
				// Built from the whole paper-position list on each run and kept in the field.
				// Nothing else in this class reads it.
				aggregator = PositionAggregator.Create(list2.ToArray(), 1);
				if (aggregator == null || account == null || account.assetBalanceDefault == null)
				{
					analyzedAvailableMarginCell.Value = (analyzedInitReqCell.Value = (analyzedFreeMarginCell.Value = (analyzedMaintReqCell.Value = "---")));
					Invalidate();
					return;
				}
				currentAvailableMarginCell.Value = Utils.FormatAccountValue(ValueKind.AvailableMargin, account, account.assetBalanceDefault, null);
				currentFreeMarginCell.Value = Utils.FormatAccountValue(ValueKind.FreeMargin, account, account.assetBalanceDefault, null);
				currentInitReqCell.Value = Utils.FormatAccountValue(ValueKind.InitMargin, account, account.assetBalanceDefault, null);
				currentMaintReqCell.Value = Utils.FormatAccountValue(ValueKind.MaintMargin, account, account.assetBalanceDefault, null);
				double num = Utils.GetAccountValue(ValueKind.AvailableMargin, account, account.assetBalanceDefault, null);
				double num2 = Utils.GetAccountValue(ValueKind.FreeMargin, account, account.assetBalanceDefault, null);
				double num3 = num - aggregator.GetTotalMargin().InitialMargin + aggregator.GetBaseMargin().InitialMargin;
				double num4 = num2 - aggregator.GetTotalMargin().MaintenanceMargin + aggregator.GetBaseMargin().MaintenanceMargin;
				analyzedAvailableMarginCell.Value = account.assetBalanceDefault.formatTruncatePrice(num3);
				analyzedFreeMarginCell.Value = account.assetBalanceDefault.formatTruncatePrice(num4);
				analyzedInitReqCell.Value = account.assetBalanceDefault.formatTruncatePrice(aggregator.GetTotalMargin().InitialMargin);
				analyzedMaintReqCell.Value = account.assetBalanceDefault.formatTruncatePrice(aggregator.GetTotalMargin().MaintenanceMargin);
				Invalidate();
			}
			catch (Exception)
			{
				analyzedAvailableMarginCell.Value = (analyzedInitReqCell.Value = (analyzedFreeMarginCell.Value = (analyzedMaintReqCell.Value = "---")));
				Invalidate();
			}
		}

		/// <summary>
		/// Defers the work to the next ticker tick instead of recalculating at once.
		/// </summary>
		public void MarkDirty()
		{
			recalculationPending = true;
		}

		/// <summary>
		/// Parameterless form, subscribed to the Repopulated event.
		/// </summary>
		private void UpdateGreeks()
		{
			UpdateGreeks(byQuote: false);
		}

		private void UpdateGreeks(bool byQuote)
		{
			try
			{
				// While hidden, nothing is summed and the pending flag is not set, so the greeks
				// stay stale until the next event after the control becomes visible.
				if (!Visible)
				{
					return;
				}
				// Only quote changes skip this. Any other change alters positions and so the
				// margins too.
				if (!byQuote)
				{
					recalculationPending = true;
				}
				decimal num = default(decimal);
				decimal num2 = default(decimal);
				decimal num3 = default(decimal);
				decimal num4 = default(decimal);
				List<PaperPosition> list = optionTrader.PaperPositions.GetPaperPositions();
				for (int i = 0; i < list.Count; i++)
				{
					// Counts a position only when it is marked for analysis and has an instrument.
					// Options also need a nonzero quantity, and non-options count at any quantity.
					if (list[i].Analyze && list[i].GetInstrument() != null && (!list[i].GetInstrument().isOptionSymbol() || (list[i].GetInstrument().isOptionSymbol() && list[i].Quantity != 0.0)))
					{
						// The double-to-decimal casts throw on NaN, infinity or out-of-range
						// values. The catch below then logs the error and leaves the four greek
						// cells unchanged.
						num += (decimal)list[i].Delta;
						num2 += (decimal)list[i].Gamma;
						num3 += (decimal)list[i].Vega;
						num4 += (decimal)list[i].Theta;
					}
				}
				// Math.Round on decimal uses banker's rounding by default. The format drops
				// trailing zeros, so a rounded 1.50 shows as "1.5" and zero shows as "0".
				deltaCell.Value = Math.Round(num, Utils.GetDecimals((double)num, 2, 4)).ToString("0.#########");
				gammaCell.Value = Math.Round(num2, Utils.GetDecimals((double)num2, 2, 4)).ToString("0.#########");
				vegaCell.Value = Math.Round(num3, Utils.GetDecimals((double)num3, 2, 4)).ToString("0.#########");
				thetaCell.Value = Math.Round(num4, Utils.GetDecimals((double)num4, 2, 4)).ToString("0.#########");
				Invalidate();
			}
			catch (Exception ex)
			{
				Utils.LogError("OptionTraderInfoControl", "OptionTraderInfoControl::paperPositionCache_OnPaperPositionsRepopulate::" + ex.Message);
			}
		}

		/// <summary>
		/// The header brushes and the pens come from ThemeChanged, and FillRectangle throws on a
		/// null brush, so the theme must be applied before the first paint.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.FillRectangle(headerBrush, currentHeaderBounds);
			e.Graphics.FillRectangle(headerBrush, analyzedHeaderBounds);
			e.Graphics.FillRectangle(headerBrush, greeksHeaderBounds);
			// Text is drawn 8 pixels right of the laid-out bounds. The cells are shifted for
			// drawing and shifted back at the end, so the stored layout stays as OnResize computed
			// it.
			int num = 8;
			ShiftCells(num);
			StringFormat right = TextFormats.Right;
			StringFormat center = TextFormats.Center;
			e.Graphics.DrawString(currentHeader, Font, labelBrush, currentHeaderBounds, center);
			e.Graphics.DrawString(analyzedHeader, Font, labelBrush, analyzedHeaderBounds, center);
			e.Graphics.DrawString(greeksHeader, Font, labelBrush, greeksHeaderBounds, center);
			// When this localization key is hidden, both available-margin cells are left blank.
			// Their slots stay reserved in the layout.
			if (!Resources.Localization.IsHidden("panel.accounts.AvailableMargin"))
			{
				e.Graphics.DrawString(currentAvailableMarginCell.Label, Font, labelBrush, currentAvailableMarginCell.LabelBounds, right);
				e.Graphics.DrawString(currentAvailableMarginCell.Value, Font, valueBrush, currentAvailableMarginCell.ValueBounds, right);
			}
			e.Graphics.DrawString(currentInitReqCell.Label, Font, labelBrush, currentInitReqCell.LabelBounds, right);
			e.Graphics.DrawString(currentInitReqCell.Value, Font, valueBrush, currentInitReqCell.ValueBounds, right);
			e.Graphics.DrawString(currentFreeMarginCell.Label, Font, labelBrush, currentFreeMarginCell.LabelBounds, right);
			e.Graphics.DrawString(currentFreeMarginCell.Value, Font, valueBrush, currentFreeMarginCell.ValueBounds, right);
			e.Graphics.DrawString(currentMaintReqCell.Label, Font, labelBrush, currentMaintReqCell.LabelBounds, right);
			e.Graphics.DrawString(currentMaintReqCell.Value, Font, valueBrush, currentMaintReqCell.ValueBounds, right);
			if (!Resources.Localization.IsHidden("panel.accounts.AvailableMargin"))
			{
				e.Graphics.DrawString(analyzedAvailableMarginCell.Label, Font, labelBrush, analyzedAvailableMarginCell.LabelBounds, right);
				e.Graphics.DrawString(analyzedAvailableMarginCell.Value, Font, valueBrush, analyzedAvailableMarginCell.ValueBounds, right);
			}
			e.Graphics.DrawString(analyzedInitReqCell.Label, Font, labelBrush, analyzedInitReqCell.LabelBounds, right);
			e.Graphics.DrawString(analyzedInitReqCell.Value, Font, valueBrush, analyzedInitReqCell.ValueBounds, right);
			e.Graphics.DrawString(analyzedFreeMarginCell.Label, Font, labelBrush, analyzedFreeMarginCell.LabelBounds, right);
			e.Graphics.DrawString(analyzedFreeMarginCell.Value, Font, valueBrush, analyzedFreeMarginCell.ValueBounds, right);
			e.Graphics.DrawString(analyzedMaintReqCell.Label, Font, labelBrush, analyzedMaintReqCell.LabelBounds, right);
			e.Graphics.DrawString(analyzedMaintReqCell.Value, Font, valueBrush, analyzedMaintReqCell.ValueBounds, right);
			e.Graphics.DrawString(deltaCell.Label, Font, labelBrush, deltaCell.LabelBounds, right);
			e.Graphics.DrawString(deltaCell.Value, Font, valueBrush, deltaCell.ValueBounds, right);
			e.Graphics.DrawString(gammaCell.Label, Font, labelBrush, gammaCell.LabelBounds, right);
			e.Graphics.DrawString(gammaCell.Value, Font, valueBrush, gammaCell.ValueBounds, right);
			e.Graphics.DrawString(vegaCell.Label, Font, labelBrush, vegaCell.LabelBounds, right);
			e.Graphics.DrawString(vegaCell.Value, Font, valueBrush, vegaCell.ValueBounds, right);
			e.Graphics.DrawString(thetaCell.Label, Font, labelBrush, thetaCell.LabelBounds, right);
			e.Graphics.DrawString(thetaCell.Value, Font, valueBrush, thetaCell.ValueBounds, right);
			ShiftCells(-num);
			// The line at y=25 runs under the 25-pixel header band. The two vertical separators
			// start just below it at the left and right edges of the analyzed section.
			e.Graphics.DrawLine(headerLinePen, 0, 25, base.Right, 25);
			e.Graphics.DrawLine(separatorPen, analyzedHeaderBounds.Left, 26, analyzedHeaderBounds.Left, base.Bottom);
			e.Graphics.DrawLine(separatorPen, analyzedHeaderBounds.Right, 26, analyzedHeaderBounds.Right, base.Bottom);
		}

		private void ShiftCells(int offset)
		{
			ShiftPair(ref currentAvailableMarginCell, ref currentFreeMarginCell, offset);
			ShiftPair(ref currentInitReqCell, ref currentMaintReqCell, offset);
			ShiftPair(ref analyzedAvailableMarginCell, ref analyzedFreeMarginCell, offset);
			ShiftPair(ref analyzedInitReqCell, ref analyzedMaintReqCell, offset);
			ShiftPair(ref deltaCell, ref vegaCell, offset);
			ShiftPair(ref gammaCell, ref thetaCell, offset);
		}

		/// <summary>
		/// Adds the offset to the bottom cell's X and copies the result to the top cell. This moves
		/// both by the offset only because PlaceCell gives the two cells of a pair the same column
		/// and so the same X.
		/// </summary>
		private static void ShiftPair(ref InfoCell top, ref InfoCell bottom, int offset)
		{
			top.LabelBounds.X = (bottom.LabelBounds.X = bottom.LabelBounds.X + offset);
			top.ValueBounds.X = (bottom.ValueBounds.X = bottom.ValueBounds.X + offset);
		}

		/// <summary>
		/// At the default 584x50 size, each section is 194 pixels wide and each cell half-column
		/// 48.67, and each row is (50 - 25) / 2 = 12 pixels high. The greeks header starts at
		/// (int)389.33 - 1 = 388, so it meets the analyzed header, which ends at 194 + 194 = 388.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			float num = (float)Width / 3f;
			float num2 = (float)Width / 12f;
			int num3 = (Height - 25) / 2;
			currentHeaderBounds = new Rectangle(0, 0, (int)num, 25);
			analyzedHeaderBounds = new Rectangle((int)num, 0, (int)num, 25);
			greeksHeaderBounds = new Rectangle((int)(2f * num) - 1, 0, (int)num, 25);
			PlaceCell(ref currentAvailableMarginCell, 0, num2, 25, num3);
			PlaceCell(ref currentFreeMarginCell, 0, num2, 25 + num3, num3);
			PlaceCell(ref currentInitReqCell, 1, num2, 25, num3);
			PlaceCell(ref currentMaintReqCell, 1, num2, 25 + num3, num3);
			PlaceCell(ref analyzedAvailableMarginCell, 2, num2, 25, num3);
			PlaceCell(ref analyzedFreeMarginCell, 2, num2, 25 + num3, num3);
			PlaceCell(ref analyzedInitReqCell, 3, num2, 25, num3);
			PlaceCell(ref analyzedMaintReqCell, 3, num2, 25 + num3, num3);
			PlaceCell(ref deltaCell, 4, num2, 25, num3);
			PlaceCell(ref vegaCell, 4, num2, 25 + num3, num3);
			PlaceCell(ref gammaCell, 5, num2, 25, num3);
			PlaceCell(ref thetaCell, 5, num2, 25 + num3, num3);
			// Posts the repaint to the message loop through the owner control instead of
			// repainting inside the resize handler.
			ComboHelper.Owner.BeginInvoke(new Resources.VoidHandler(Refresh));
		}

		/// <summary>
		/// Column n gets half-columns 2n and 2n+1, so six columns fill the twelfth-width slots. For
		/// example, column 2 at width 48.67 puts the label at x=194 and the value at x=243.
		/// </summary>
		private static void PlaceCell(ref InfoCell cell, int column, float columnWidth, int y, int height)
		{
			cell.LabelBounds = new Rectangle((int)(columnWidth * (float)(2 * column)), y, (int)columnWidth, height);
			cell.ValueBounds = new Rectangle((int)(columnWidth * (float)(2 * column + 1)), y, (int)columnWidth, height);
		}

		/// <summary>
		/// The two available-margin cells per section use different keys. The panel.accounts key is
		/// the one OnPaint checks for hiding, and the OptionsInfo key labels the free-margin cells.
		/// </summary>
		internal void ApplyLocalizedText()
		{
			Font = AppContext2.GetInstance().GetFontManager().GetDefaultFont();
			currentHeader = Resources.Localization.Get("OptionsInfo.Current portfolio");
			analyzedHeader = Resources.Localization.Get("OptionsInfo.Portfolio + analyzed paper positions");
			greeksHeader = Resources.Localization.Get("OptionsInfo.Portfolio greeks");
			currentAvailableMarginCell.Label = Resources.Localization.Get("panel.accounts.AvailableMargin");
			currentInitReqCell.Label = Resources.Localization.Get("panel.positions.InitReq");
			currentFreeMarginCell.Label = Resources.Localization.Get("OptionsInfo.AvailableMargin");
			currentMaintReqCell.Label = Resources.Localization.Get("panel.positions.MaintReq");
			analyzedAvailableMarginCell.Label = Resources.Localization.Get("panel.accounts.AvailableMargin");
			analyzedInitReqCell.Label = Resources.Localization.Get("panel.positions.InitReq");
			analyzedFreeMarginCell.Label = Resources.Localization.Get("OptionsInfo.AvailableMargin");
			analyzedMaintReqCell.Label = Resources.Localization.Get("panel.positions.MaintReq");
			deltaCell.Label = Resources.Localization.Get("OptionsInfo.Delta");
			gammaCell.Label = Resources.Localization.Get("OptionsInfo.Gamma");
			vegaCell.Label = Resources.Localization.Get("OptionsInfo.Vega");
			thetaCell.Label = Resources.Localization.Get("OptionsInfo.Theta");
		}

		/// <summary>
		/// The pens and brushes come from Resources.GdiCache, and Dispose does not release them.
		/// </summary>
		public void ThemeChanged()
		{
			ThemeColors colors = AppContext2.GetInstance().ThemeManager.Colors;
			BackColor = colors.OptionMaster_InfoPanel_BackgroundColor;
			headerLinePen = Resources.GdiCache.GetPen(colors.AppWindow_BackgroundColor);
			separatorPen = Resources.GdiCache.GetPen(colors.ContentBackGroundColor);
			headerBrush = Resources.GdiCache.GetBrush(colors.ContentBackGroundColor);
			labelBrush = Resources.GdiCache.GetBrush(colors.TableVerticalNameForegroundColor);
			valueBrush = Resources.GdiCache.GetBrush(colors.TableVerticalValueForegroundColor);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			Name = "OptionTraderInfoControl";
			base.Size = new Size(584, 50);
			ResumeLayout(false);
		}
	}
}
