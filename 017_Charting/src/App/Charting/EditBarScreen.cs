/*
 * A dialog for editing one bar of a chart series: open, high, low and close, or only bid and ask
 * on a tick chart. The constructor finds or creates the EditedBar stored in series.ForecastBars
 * under the bar's index, fills a new one from the bar store, sets precision from the current
 * instrument and calls LoadBarValues. LoadBarValues snapshots the values and scans left and right
 * for the nearest non-empty bars. Each numeric's ValueChanged handler writes straight into the
 * shared EditedBar and redraws, so edits preview live, and the source combo copies the snapshot or
 * a neighbour into the fields.
 */
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Drawing;
using System.Windows.Forms;
// The program's localizer (texts and icons by key).
using AppResources = Localization.Localizer;
// A bar's edit: the series keeps it by the bar's source index (ExtraDataSeries.editedDates), values
// in the order open, high, low, close, as the series draws an edited bar.
using EditedBar = Charting3.BaseInterval;

namespace App.Charting {
	
	public partial class EditBarScreen : AdvancedForm {
		
		/// <summary>
		/// Key of the edited bar in series.ForecastBars, and the point the neighbour scans start
		/// from when nearestIndex equals it.
		/// </summary>
		private int barIndex;

		/// <summary>
		/// Snapshot taken in LoadBarValues: two entries (bid, ask) for tick data, otherwise four in
		/// open, high, low, close order. Cancel and the None choice read it back.
		/// </summary>
		private double[] originalValues;

		/// <summary>
		/// Values of the nearest earlier non-empty bar, in the same layout as originalValues; null
		/// if the backward scan found none.
		/// </summary>
		private double[] previousValues;

		/// <summary>
		/// Values of the nearest later non-empty bar; null if the forward scan reached the end of
		/// the store without one.
		/// </summary>
		private double[] nextValues;

		/// <summary>
		/// Set when the series' period is 0; it picks the two-value or four-value layout in every
		/// method.
		/// </summary>
		private bool isTickData;

		/// <summary>
		/// False until LoadBarValues has filled the numerics; the ValueChanged handlers ignore
		/// changes while it is false.
		/// </summary>
		private bool valuesLoaded;

		/// <summary>
		/// These four hold editedBar's slots as they stood once the constructor had filled them.
		/// </summary>
		private double initialOpen;

		private double initialHigh;

		private double initialLow;

		private double initialClose;

		/// <summary>
		/// Opens the editor on the bar at index (the bar's index in the series' bar store),
		/// registering an EditedBar for it in the series' edited bars (editedDates) if none exists
		/// yet. Because the dialog edits that stored instance in place, the chart previews every
		/// change and cancel has to write the old values back.
		/// </summary>
		internal EditBarScreen(AdvancedChartControl chart, ExtraDataSeries series, int index, double leftTime, double rightTime) : base() {
			this.InitializeComponent();
			this.separatorPanel.TopBorder.InnerColor = App.Runtime.ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
			this.separatorPanel.TopBorder.SetTopColor(App.Runtime.ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
			chartControl = chart;
			this.series = series;
			// Runs before the tick branch, so the Bid/Ask label texts set there override the
			// translated ones.
			this.ApplyTranslations();
			// A tick chart (period 0) is treated as tick data: only the bid (openNumeric) and ask
			// (closeNumeric) fields stay visible, and the lower controls and the form move up by
			// 85 pixels to close the gap.
			if (series.CashItem.Period == 0) {
				this.highLabel.Text = "";
				this.closeLabel.Text = global::Charting.Localization2.Translate("chart.screen.editBar.Ask");
				this.openLabel.Text = global::Charting.Localization2.Translate("chart.screen.editBar.Bid");
				this.lowLabel.Text = "";
				this.maxNumeric.Visible = false;
				this.minNumeric.Visible = false;
				isTickData = true;
				// Ask takes the high row, so bid and ask sit directly one under the other.
				this.closeLabel.Location = this.highLabel.Location;
				this.closeNumeric.Location = this.maxNumeric.Location;
				int offset = 85;
				this.separatorPanel.Top -= offset;
				this.sourceLabel.Top -= offset;
				this.sourceCombo.Top -= offset;
				this.okButton.Top -= offset;
				this.cancelButton.Top -= offset;
				base.Height -= offset;
			}
			int nearestIndex = index;
			// An existing edit is reused as is, so reopening the dialog keeps earlier changes
			// instead of refilling from the bar store.
			bool isEdited = series.ForecastBars.ContainsKey(index);
			if (isEdited) {
				editedBar = series.ForecastBars[index];
			} else {
				// For index 0 or below, the bar gets its time bounds from leftTime and rightTime.
				// nearestIndex becomes the position ChartHost.IndexOf finds for leftTime over the
				// whole store (0 to Count - 1), and the neighbour scans start from there.
				bool hasInterval = index > 0;
				if (hasInterval) {
					editedBar = new EditedBar(series.CashItem.GetInterval(index));
				} else {
					editedBar = new EditedBar {
						LeftTicks = (long)leftTime,
						RightTicks = (long)rightTime
					};
					nearestIndex = Charting3.ChartHost.IndexOf(series.CashItem.b, (long)leftTime, 0, series.CashItem.Count - 1, false);
				}
				bool useTickLayout = isTickData;
				if (useTickLayout) {
					// Tick layout: column 1 (bid) goes to slot 0 and column 2 (ask) to both slots
					// 1 and 3, so high and close carry the ask.
					editedBar.Values[0] = series.CashItem[index, 1];
					editedBar.Values[1] = (editedBar.Values[3] = series.CashItem[index, 2]);
				} else {
					// Column mapping 1 to open, 3 to high, 4 to low, 2 to close; the neighbour
					// scans use the same mapping. A row with columns 1 to 4 = 10, 12, 13, 9 gives
					// Values 10, 13, 9, 12.
					editedBar.Values[0] = series.CashItem[index, 1];
					editedBar.Values[1] = series.CashItem[index, 3];
					editedBar.Values[2] = series.CashItem[index, 4];
					editedBar.Values[3] = series.CashItem[index, 2];
				}
				// Stored under the bar's index so the chart draws this edit; the dialog keeps the
				// same reference and edits it in place.
				series.ForecastBars[index] = editedBar;
			}
			barIndex = index;
			this.infoLabel.Text = "";
			// leftTime is read as DateTime ticks and converted to local time through the app
			// settings and the session cache.
			this.dateTimeLabel.Text = ((global::Charting.Localization2.Translate("chart.screen.editBar.DateTime") + " ") + global::Charting.AppContext.Instance.GetSettings().ToLocalTime(new DateTime(((long)leftTime)), UserSession.Current.DCache).ToString());
			this.Icon = AppResources.GetIcon("resources.Panels.misc.editBar.ico");
			// Without an instrument the fields show 4 decimals and step by new decimal(1, 0, 0,
			// false, 4), which is 0.0001. Otherwise they use the instrument's precision and
			// MinDelta.
			int precision = 0;
			decimal increment = ((decimal)0);
			bool noInstrument = chart.CurrentInstrument == null;
			if (noInstrument) {
				precision = 4;
				increment = new decimal(1, 0, 0, false, 4);
			} else {
				precision = chart.CurrentInstrument.getPrecision();
				increment = ((decimal)(chart.CurrentInstrument.MinDelta));
			}
			initialOpen = editedBar.Values[0];
			initialHigh = editedBar.Values[1];
			initialLow = editedBar.Values[2];
			initialClose = editedBar.Values[3];
			// All four numerics get the range 0 to 1,000,000, replacing the designer's
			// 1,000,000,000 maximum, and share one step and one number of decimal places.
			this.maxNumeric.Minimum = decimal.Zero;
			this.maxNumeric.Maximum = new decimal(1000000);
			this.maxNumeric.Increment = increment;
			this.maxNumeric.DecimalPlaces = precision;
			this.openNumeric.Minimum = decimal.Zero;
			this.openNumeric.Maximum = new decimal(1000000);
			this.openNumeric.Increment = increment;
			this.openNumeric.DecimalPlaces = precision;
			this.closeNumeric.Minimum = decimal.Zero;
			this.closeNumeric.Maximum = new decimal(1000000);
			this.closeNumeric.Increment = increment;
			this.closeNumeric.DecimalPlaces = precision;
			this.minNumeric.Minimum = decimal.Zero;
			this.minNumeric.Maximum = new decimal(1000000);
			this.minNumeric.Increment = increment;
			this.minNumeric.DecimalPlaces = precision;
			// Index 0 is None. If this raises SelectedIndexChanged, originalValues is still null,
			// so the handler only requests a redraw.
			this.sourceCombo.SelectedIndex = 0;
			// Called last because it needs editedBar, barIndex and isTickData already set.
			this.LoadBarValues(nearestIndex);
		}

		private void ApplyTranslations() {
			this.Text = global::Charting.Localization2.Translate("chart.screen.editBar(s)");
			this.highLabel.Text = global::Charting.Localization2.Translate("chart.screen.editBar.maximum");
			this.closeLabel.Text = global::Charting.Localization2.Translate("chart.screen.editBar.close");
			this.openLabel.Text = global::Charting.Localization2.Translate("chart.screen.editBar.open");
			this.lowLabel.Text = global::Charting.Localization2.Translate("chart.screen.editBar.minimum");
			this.sourceLabel.Text = global::Charting.Localization2.Translate("chart.screen.editBar.sourceForBar");
			this.okButton.Text = global::Charting.Localization2.Translate("chart.screen.editBar.okButton");
			this.cancelButton.Text = global::Charting.Localization2.Translate("chart.screen.editBar.cancelButton");
			this.sourceCombo.Items.Clear();
			this.sourceCombo.Items.Add(global::Charting.Localization2.Translate("chart.screen.editBar.None"));
			this.sourceCombo.Items.Add(global::Charting.Localization2.Translate("chart.screen.editBar.PreviuosNonEmptyBar"));
			this.sourceCombo.Items.Add(global::Charting.Localization2.Translate("chart.screen.editBar.NextNonEmptyBar"));
		}

		private void LoadBarValues(int nearestIndex) {
			bool tickData = isTickData;
			if (tickData) {
				originalValues = new double[] {
					editedBar.Values[0],
					editedBar.Values[1]
				};
			} else {
				originalValues = new double[] {
					editedBar.Values[0],
					editedBar.Values[1],
					editedBar.Values[2],
					editedBar.Values[3]
				};
			}
			try {
				// Start of the backward scan. With barIndex 50 on a known bar, it starts at 49.
				// With index 0 and IndexOf returning 120, it starts at 120 itself, since that bar
				// is not the edited one.
				int i = ((nearestIndex != barIndex) ? nearestIndex : (barIndex - 1));
				// Stops before index 0, so bar 0 is never used as a previous source.
				while(i > 0){
					bool isEdited = series.ForecastBars.ContainsKey(i);
					if (isEdited) {
						// An open of 0 marks an empty bar. Such an edited bar is passed over, and
						// its raw row at that index is not checked either.
						bool isEmpty = series.ForecastBars[i].Values[0] == 0.0;
						if (!isEmpty) {
							bool tickPrevious = isTickData;
							if (tickPrevious) {
								previousValues = new double[] {
									series.ForecastBars[i].Values[0],
									series.ForecastBars[i].Values[1]
								};
							} else {
								previousValues = new double[] {
									series.ForecastBars[i].Values[0],
									series.ForecastBars[i].Values[1],
									series.ForecastBars[i].Values[2],
									series.ForecastBars[i].Values[3]
								};
							}
							break;
						} else {
							i--;
							continue;
						}
					}
					// An unedited row counts as non-empty when column 1 is nonzero.
					bool hasPrice = series.CashItem[i, 1] != 0.0;
					if (hasPrice) {
						bool tickPreviousRaw = isTickData;
						if (tickPreviousRaw) {
							previousValues = new double[] {
								series.CashItem[i, 1],
								series.CashItem[i, 2]
							};
						} else {
							previousValues = new double[] {
								series.CashItem[i, 1],
								series.CashItem[i, 3],
								series.CashItem[i, 4],
								series.CashItem[i, 2]
							};
						}
						break;
					}
					i--;
				}
			} catch {
			}
			try {
				// Start of the forward scan, from the bar after nearestIndex or after barIndex; it
				// runs to the last row of the store.
				int k = ((nearestIndex != barIndex) ? (nearestIndex + 1) : (barIndex + 1));
				while(k < series.CashItem.Count){
					// An edited entry with a nonzero open wins. If the index is unedited, or
					// edited with open 0, the raw row at that index is checked next.
					bool isEditedNonEmpty = series.ForecastBars.ContainsKey(k) && series.ForecastBars[k].Values[0] != 0.0;
					if (isEditedNonEmpty) {
						bool tickNext = isTickData;
						if (tickNext) {
							nextValues = new double[] {
								series.ForecastBars[k].Values[0],
								series.ForecastBars[k].Values[1]
							};
						} else {
							nextValues = new double[] {
								series.ForecastBars[k].Values[0],
								series.ForecastBars[k].Values[1],
								series.ForecastBars[k].Values[2],
								series.ForecastBars[k].Values[3]
							};
						}
						break;
					}
					bool hasNextPrice = series.CashItem[k, 1] != 0.0;
					if (hasNextPrice) {
						bool tickNextRaw = isTickData;
						if (tickNextRaw) {
							nextValues = new double[] {
								series.CashItem[k, 1],
								series.CashItem[k, 2]
							};
						} else {
							nextValues = new double[] {
								series.CashItem[k, 1],
								series.CashItem[k, 3],
								series.CashItem[k, 4],
								series.CashItem[k, 2]
							};
						}
						break;
					}
					k++;
				}
			} catch {
			}
			// While the flag is false, any ValueChanged raised by these loads neither writes back
			// into editedBar nor redraws.
			valuesLoaded = false;
			AdvancedNumeric.SetNumericValue(this.openNumeric, (decimal)editedBar.Values[0]);
			AdvancedNumeric.SetNumericValue(this.maxNumeric, (decimal)editedBar.Values[1]);
			AdvancedNumeric.SetNumericValue(this.minNumeric, (decimal)editedBar.Values[2]);
			AdvancedNumeric.SetNumericValue(this.closeNumeric, (decimal)editedBar.Values[3]);
			valuesLoaded = true;
		}

		/// <summary>
		/// Each field handler writes its value into its own slot of the shared editedBar (open 0,
		/// high 1, low 2, close 3) and redraws.
		/// </summary>
		private void maxNumeric_ValueChanged(object sender, EventArgs e) {
			bool loading = !valuesLoaded;
			if (!loading) {
				editedBar.Values[1] = (double)this.maxNumeric.Value;
				this.UpdateChart();
			}
		}

		private void openNumeric_ValueChanged(object sender, EventArgs e) {
			bool loading = !valuesLoaded;
			if (!loading) {
				editedBar.Values[0] = (double)this.openNumeric.Value;
				this.UpdateChart();
			}
		}

		private void closeNumeric_ValueChanged(object sender, EventArgs e) {
			bool loading = !valuesLoaded;
			if (!loading) {
				bool fullBar = !isTickData;
				if (fullBar) {
					editedBar.Values[3] = (double)this.closeNumeric.Value;
				} else {
					// In tick mode the ask is written to slots 1 and 3, keeping the layout the
					// constructor used.
					editedBar.Values[3] = (editedBar.Values[1] = (double)this.closeNumeric.Value);
				}
				this.UpdateChart();
			}
		}

		private void minNumeric_ValueChanged(object sender, EventArgs e) {
			bool loading = !valuesLoaded;
			if (!loading) {
				editedBar.Values[2] = (double)this.minNumeric.Value;
				this.UpdateChart();
			}
		}

		/// <summary>
		/// A redraw is enough because the chart reads this same EditedBar from series.ForecastBars.
		/// </summary>
		private void UpdateChart() {
			this.chartControl.RequestRedraw();
		}

		private void okButton_Click(object sender, EventArgs e) {
			string text = "";
			// Tick data has no high or low to check, so OK goes straight through.
			bool checkRanges = !isTickData;
			if (checkRanges) {
				// Every value is rounded to minNumeric's decimal places, which all four fields
				// share. With 4 places, a low of 1.23451 rounds to 1.2345 and equals a high of
				// 1.2345, so no warning is raised.
				decimal low = Math.Round(this.minNumeric.Value, this.minNumeric.DecimalPlaces), high = Math.Round(this.maxNumeric.Value, this.minNumeric.DecimalPlaces);
				bool lowAboveHigh = low > high;
				if (lowAboveHigh) {
					// Each broken rule adds one translated line; the combined text is shown as
					// details in the confirmation.
					text = text + (global::Charting.Localization2.Translate("screen.editbar.maxMoreMin") + "\n");
				}
				decimal open = Math.Round(this.openNumeric.Value, this.minNumeric.DecimalPlaces), lowForOpen = Math.Round(this.minNumeric.Value, this.minNumeric.DecimalPlaces);
				bool openBelowLow = open < lowForOpen;
				if (openBelowLow) {
					text = text + (global::Charting.Localization2.Translate("screen.editbar.openLessMin") + "\n");
				}
				decimal openForHigh = Math.Round(this.openNumeric.Value, this.minNumeric.DecimalPlaces), highForOpen = Math.Round(this.maxNumeric.Value, this.minNumeric.DecimalPlaces);
				bool openAboveHigh = openForHigh > highForOpen;
				if (openAboveHigh) {
					text = text + (global::Charting.Localization2.Translate("screen.editbar.openMoreMax") + "\n");
				}
				decimal close = Math.Round(this.closeNumeric.Value, this.minNumeric.DecimalPlaces), lowForClose = Math.Round(this.minNumeric.Value, this.minNumeric.DecimalPlaces);
				bool closeBelowLow = close < lowForClose;
				if (closeBelowLow) {
					text = text + (global::Charting.Localization2.Translate("screen.editbar.closeLessMin") + "\n");
				}
				decimal closeForHigh = Math.Round(this.closeNumeric.Value, this.minNumeric.DecimalPlaces), highForClose = Math.Round(this.maxNumeric.Value, this.minNumeric.DecimalPlaces);
				bool closeAboveHigh = closeForHigh > highForClose;
				if (closeAboveHigh) {
					text = text + (global::Charting.Localization2.Translate("screen.editbar.closeMoreMax") + "\n");
				}
			}
			bool hasWarnings = !string.IsNullOrEmpty(text);
			if (hasWarnings) {
				bool dontAskAgain = false;
				// Only an explicit No keeps the dialog open with the edits still applied; any
				// other result goes on to OK.
				bool confirmed = Dialogs.MessageBoxes.ShowMessage(global::Charting.Localization2.Translate("screen.editbar.areYouShure"), this.Text, Dialogs.PromptButtons.YesNo, ref dontAskAgain, null, null, null, text.Trim(), false, "") != Dialogs.PromptResult.No;
				bool cancelled = !confirmed;
				if (cancelled) {
					return;
				}
			}
			// The values are already in editedBar, so setting the result is all that is left; a
			// modal form closes when DialogResult is set.
			base.DialogResult = DialogResult.OK;
		}

		private void cancelButton_Click(object sender, EventArgs e) {
			// A tick snapshot holds two values, so the ask is written back to both slots 1 and 3.
			bool tickData = isTickData;
			if (tickData) {
				// Writes the snapshot back into the shared EditedBar, since the previews already
				// changed it in place. The entry added to series.editedDates stays in the
				// dictionary.
				editedBar.Values[0] = originalValues[0];
				editedBar.Values[3] = (editedBar.Values[1] = originalValues[1]);
			} else {
				editedBar.Values[0] = originalValues[0];
				editedBar.Values[1] = originalValues[1];
				editedBar.Values[2] = originalValues[2];
				editedBar.Values[3] = originalValues[3];
			}
			base.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Combo indexes 0, 1 and 2 are None, previous and next, in the order ApplyTranslations
		/// adds them.
		/// </summary>
		private void sourceCombo_SelectedIndexChanged(object sender, EventArgs e) {
			// Index 0 (None) reloads the fields from the snapshot taken when the dialog opened.
			bool keepCurrent = this.sourceCombo.SelectedIndex == 0;
			if (keepCurrent) {
				// Null only before LoadBarValues has run, as when the constructor selects index 0.
				bool hasOriginal = originalValues != null;
				if (hasOriginal) {
					this.openNumeric.Value = (decimal)originalValues[0];
					if (isTickData) {
						this.closeNumeric.Value = (decimal)originalValues[1];
					} else {
						this.maxNumeric.Value = (decimal)originalValues[1];
						this.minNumeric.Value = (decimal)originalValues[2];
						this.closeNumeric.Value = (decimal)originalValues[3];
					}
				}
			}
			bool usePrevious = this.sourceCombo.SelectedIndex == 1;
			if (usePrevious) {
				// If the backward scan found no bar, choosing Previous leaves the fields
				// unchanged.
				bool hasPrevious = previousValues != null;
				if (hasPrevious) {
					// Assigning Value fires the ValueChanged handlers, so each field is stored
					// into editedBar and redrawn one by one. For tick data only the bid and ask
					// slots are read.
					this.openNumeric.Value = (decimal)previousValues[0];
					if (isTickData) {
						this.closeNumeric.Value = (decimal)previousValues[1];
					} else {
						this.maxNumeric.Value = (decimal)previousValues[1];
						this.minNumeric.Value = (decimal)previousValues[2];
						this.closeNumeric.Value = (decimal)previousValues[3];
					}
				}
			}
			// The next bar's values come from the forward scan; if it found none, the fields stay
			// as they are.
			bool useNext = this.sourceCombo.SelectedIndex == 2;
			if (useNext) {
				bool hasNext = nextValues != null;
				if (hasNext) {
					this.openNumeric.Value = (decimal)nextValues[0];
					if (isTickData) {
						this.closeNumeric.Value = (decimal)nextValues[1];
					} else {
						this.maxNumeric.Value = (decimal)nextValues[1];
						this.minNumeric.Value = (decimal)nextValues[2];
						this.closeNumeric.Value = (decimal)nextValues[3];
					}
				}
			}
			// Redraws even when no field was assigned, for example when a neighbour was missing.
			this.UpdateChart();
		}

        #region Fields

        /// <summary>
        /// Chart that UpdateChart redraws; its current instrument also sets the fields' precision.
        /// </summary>
        protected internal AdvancedChartControl chartControl;
        /// <summary>
        /// Separator above the source section, themed in the constructor and moved up with the tick
        /// layout.
        /// </summary>
        protected internal AdvancedControls.AdvancedPanel separatorPanel;
        /// <summary>The chart's main series (its bar store and edited bars).</summary>
        private ExtraDataSeries series;
        /// <summary>The edit of the bar being edited (stored in the series' edited bars).</summary>
        private EditedBar editedBar;

        #endregion
    }
}
