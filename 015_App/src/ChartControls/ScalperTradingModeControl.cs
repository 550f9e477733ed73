/*
 * A user control for editing a list of ScalperTradingModel objects taken from a PropertyItem's
 * Value, with one tab per model. Selecting a tab makes that model current. The control first
 * writes the numeric fields back into the previous model, then loads the new model's values into
 * the combo boxes and numeric fields with the updating flag raised. User edits go straight into
 * the current model and raise Changed only when a field really differs. ArrangeControls chooses
 * which fields show, and where, from the model's name and trading type. The limit offset is stored
 * as ticks and shown as a price through offsetLimitPrice.
 */
namespace ChartControls {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;

	using com.TalnoNor.Trading.controls.AdvancedStyle;
	using com.TalnoNor.Trading.util;

	/// <summary>
	/// The screen name matches this.Name and the "ScalperTradingModeCtrl." prefix of the
	/// localization keys read in UpdateTexts.
	/// </summary>
	[Controls2.ScreenNameAttribute("ScalperTradingModeCtrl")]
	public class ScalperTradingModeControl : UserControl, Resources.IThemeable, CellBase {

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Created once in the constructor and exposed read-only through Guid.
		/// </summary>
		private string guid;
		/// <summary>
		/// Converts between the model's integer LimitOffset in ticks and the price shown in
		/// offsetNumeric. UpdateControls, ArrangeControls and both the buy/sell and offset handlers
		/// use this one instance.
		/// </summary>
		private Charting.PriceOffset offsetLimitPrice;
		private PropertyItem propertyItem;
		/// <summary>
		/// The same list object as prop.Value, so edits to its items change the models the
		/// PropertyItem holds.
		/// </summary>
		private List<ScalperTradingModel> models;
		private ScalperTradingModel currentModel;
		/// <summary>
		/// True only while the CurrentModel setter loads a model into the controls, so the numeric
		/// handlers do not write the loaded values back or raise Changed.
		/// </summary>
		private bool updating;

		public string Guid { get { return guid; } }

		public event EventHandler Changed;

		/// <summary>
		/// Raised after any handler changes a model field.
		/// </summary>
		private void OnChanged() {
			if(Changed != null) {
				Changed(this, EventArgs.Empty);
			}
		}

		public PropertyItem PropertyItem {
			get { return propertyItem; }
			// Assigning refreshes the controls from CurrentModel only; the tabs and models list
			// are built once, in InitControls.
			set {
				propertyItem = value;
				UpdateControls();
			}
		}

		private ScalperTradingModel CurrentModel {
			get { return currentModel; }
			set {
				// Commits before switching so that values still in the numeric fields go into the
				// old model; committing after the assignment would copy them into the newly
				// selected model.
				if((object)currentModel != null) {
					CommitValues();
				}
				currentModel = value;
				updating = true;
				UpdateControls();
				updating = false;
			}
		}
		/// <summary>
		/// Reuses the ValueChanged handlers, which ignore their null arguments and write only
		/// values that differ from the model.
		/// </summary>
		private void CommitValues() {
			volumeNumeric_ValueChanged(null, null);
			offsetNumeric_ValueChanged(null, null);
		}

		public ScalperTradingModeControl(PropertyItem prop) {
			guid = GuidFactory.NewGuid();
			// InitControls configures controls that InitializeComponent creates, so the order
			// matters; PropertyItem then loads the selected model again.
			InitializeComponent();
			InitControls(prop);
			PropertyItem = prop;

			ThemeChanged();
			UpdateTexts();
		}
		
		private void InitControls(PropertyItem prop) {

			// With no instrument in prop.Args, the offset uses step 1, zero decimals and
			// PriceOffset(1, 1, Step). Otherwise the point size and step come from the
			// instrument.
			var minPriceStep = (decimal)1;
			var pointSize = 0;
			
			offsetLimitPrice = new Charting.PriceOffset(1, 1, OffsetModeView.Step);
			// Only the first element of the ArgAsObject array is checked for an instrument.
			if(prop.ArgAsObject is object[] && prop.ArgAsObject.Length > 0 && prop.ArgAsObject[0] is Trading.Orders.IInstrument) {
				Trading.Orders.IInstrument symbol = prop.ArgAsObject[0] as Trading.Orders.IInstrument;
				Utils.GetPrecisionAndIncrement(symbol, out pointSize, out minPriceStep, true);
				offsetLimitPrice = new Charting.PriceOffset(1, symbol.PointSize, Utils.OffsetMode);
			}

			// The offset is entered as a price within ±10000, stepped and rounded to the
			// instrument's precision.
			offsetNumeric.SetMinimum(-10000m);
			offsetNumeric.SetMaximum(10000m);
			offsetNumeric.SetIncrement(minPriceStep);
			offsetNumeric.SetDecimalPlaces(pointSize);

			// Volume is a whole number from 0 to 10000.
			volumeNumeric.SetMinimum(0m);
			volumeNumeric.SetMaximum(10000);
			volumeNumeric.SetIncrement(1);
			volumeNumeric.SetDecimalPlaces(0);

			// The tab set is fixed to the models list: the add and action buttons are hidden and,
			// below, no tab may be closed.
			modeTabs.addButton.Visible = false;
			modeTabs.actionButton.Visible = false;
			modeTabs.DrawBottomLine = true;
			// Subscribed before tab 0 is selected, because the combo set-up below reads
			// CurrentModel, which is assigned only through modeTabs_SelectedTabChanged.
			modeTabs.SelectedTabChanged += modeTabs_SelectedTabChanged;
			if(prop != null && prop.Value is List<ScalperTradingModel>) {
				models = prop.Value as List<ScalperTradingModel>;
				modeTabs.TabItems.Clear();
				foreach(ScalperTradingModel t in models) {
					// The caption uses the "property." + Name key when the localizer has it, and
					// otherwise translates the raw name.
					var tabItem = new AdvancedTabItem(Localization.Localizer.HasKey("property." + t.Name) ? Charting.Localization2.Translate("property." + t.Name) : Charting.Localization2.Translate(t.Name));
					// The Tag carries the model back to modeTabs_SelectedTabChanged.
					tabItem.Tag = t;
					tabItem.AllowActionButton = false;
					tabItem.AllowClose = false;

					modeTabs.TabItems.Add(tabItem);
				}
				if(models.Count > 0) {
					modeTabs.SelectedTabIndex = 0;
				}

			}
			modeComboBox.Items.Clear();
			modeComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.Market"), ScalperTradingModelType.Market));
			modeComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.Limit"), ScalperTradingModelType.Limit));
			modeComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.PutOverVolume"), ScalperTradingModelType.PutOverVolume));
			// The initial selection is made before the handler is attached, so it is not reported
			// as an edit.
			Bindings2.ComboBoxHelper.SelectValue(modeComboBox, CurrentModel.ScalperTradingModelType);
			modeComboBox.SelectedIndexChanged += modeComboBox_SelectedIndexChanged;

			cbLevelOffsetLimit.Items.Clear();
			cbLevelOffsetLimit.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.Ask"), ScalperLevelOffsetLimitType.Ask));
			cbLevelOffsetLimit.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.Bid"), ScalperLevelOffsetLimitType.Bid));
			cbLevelOffsetLimit.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.Last"), ScalperLevelOffsetLimitType.Last));
			Bindings2.ComboBoxHelper.SelectValue(cbLevelOffsetLimit, CurrentModel.ScalperLevelOffsetLimitType);
			cbLevelOffsetLimit.SelectedIndexChanged += cbLevelOffsetLimit_SelectedIndexChanged;

			cbVolumeOffsetLimit.Items.Clear();
			// Shares the Ask/Bid/Last items; this combo has no handler and is disabled at design
			// time, so it only displays the model's value.
			cbVolumeOffsetLimit.Items.AddRange(cbLevelOffsetLimit.Items);
			Bindings2.ComboBoxHelper.SelectValue(cbVolumeOffsetLimit, CurrentModel.ScalperVolumeOffsetLimitType);

			cbVolumeBuySell.Items.Clear();
			cbVolumeBuySell.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.Buy"), ScalperOrderType.Buy));
			cbVolumeBuySell.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate("enum.ScalperTradingModelType.Sell"), ScalperOrderType.Sell));
			cbVolumeBuySell.SelectedIndexChanged += cbVolumeBuySell_SelectedIndexChanged;
			// Both numeric fields share one spot; ArrangeControls repositions them and visibility
			// decides which one is seen.
			offsetNumeric.Location = volumeNumeric.Location;
		}
		private void UpdateControls() {
			if(CurrentModel != null) {
				Bindings2.ComboBoxHelper.SelectValue(modeComboBox, CurrentModel.ScalperTradingModelType);
				Bindings2.ComboBoxHelper.SelectValue(cbLevelOffsetLimit, CurrentModel.ScalperLevelOffsetLimitType);
				Bindings2.ComboBoxHelper.SelectValue(cbVolumeOffsetLimit, CurrentModel.ScalperVolumeOffsetLimitType);
				// Ticks must be set before GetPriceOffset converts them into the displayed price.
				offsetLimitPrice.Ticks = CurrentModel.LimitOffset;
				offsetNumeric.SetValue(offsetLimitPrice.GetPriceOffset());
				// Volume is a double on the model and a decimal in the control.
				volumeNumeric.SetValue((decimal)CurrentModel.Volume);

				ArrangeControls();
				UpdateTexts();
			}
		}
		private void ArrangeControls() {
			// Two rows, at y 7 and 37, each with a label column at x 225 and a field column at x
			// 318.
			int levelX = 225, volumeX = 318, firstY = 7, secondY = 37;

			// For these two models in Limit mode, the order-type row goes on top and the offset
			// row below; otherwise the offset row is on top and the order type is hidden in the
			// second row.
			if(CurrentModel.Name == "DecreasePositionTradingModel" || CurrentModel.Name == "IncreasePositionTradingModel") {
				if(CurrentModel.ScalperTradingModelType == ScalperTradingModelType.Limit) {
					cbVolumeBuySell.Visible = true;
					orderTypeLabel.Visible = true;

					orderTypeLabel.Location = new Point(levelX, firstY);
					cbVolumeBuySell.Location = new Point(volumeX, firstY);
					offsetLabel.Location = new Point(levelX, secondY);
					offsetNumeric.Location = new Point(volumeX, secondY);

					// Every call on this path resets the order type to Buy without raising
					// Changed, then reloads the level and offset from the model.
					CurrentModel.ScalperOrderType = ScalperOrderType.Buy;
					Bindings2.ComboBoxHelper.SelectValue(cbVolumeBuySell, CurrentModel.ScalperOrderType);
					Bindings2.ComboBoxHelper.SelectValue(cbLevelOffsetLimit, CurrentModel.ScalperLevelOffsetLimitType);
					offsetLimitPrice.Ticks = CurrentModel.LimitOffset;
					offsetNumeric.SetValue(offsetLimitPrice.GetPriceOffset());
				} else {
					cbVolumeBuySell.Visible = false;
					orderTypeLabel.Visible = false;
					orderTypeLabel.Location = new Point(levelX, secondY);
					cbVolumeBuySell.Location = new Point(volumeX, secondY);
					offsetLabel.Location = new Point(levelX, firstY);
					offsetNumeric.Location = new Point(volumeX, firstY);
				}
			} else {
				cbVolumeBuySell.Visible = false;
				orderTypeLabel.Visible = false;
				offsetLabel.Location = new Point(levelX, firstY);
				offsetNumeric.Location = new Point(volumeX, firstY);
				orderTypeLabel.Location = new Point(levelX, secondY);
				cbVolumeBuySell.Location = new Point(volumeX, secondY);
			}
			
			// Visibility follows the combo's selected mode. PutOverVolume shows the disabled level
			// combo and the volume field, Market hides every field after the mode, and Limit shows
			// the level combo and the offset field.
			if(modeComboBox.SelectedItem is Utils.ComboItem) {
				if((ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value == ScalperTradingModelType.PutOverVolume) {
					cbLevelOffsetLimit.Visible = offsetNumeric.Visible = false;
					levelOffsetLimitLabel.Visible = cbVolumeOffsetLimit.Visible = volumeNumeric.Visible = true;
				}
				else if((ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value == ScalperTradingModelType.Market) {
					cbVolumeOffsetLimit.Visible = offsetNumeric.Visible = volumeNumeric.Visible = cbLevelOffsetLimit.Visible = levelOffsetLimitLabel.Visible = false;

				} else if((ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value == ScalperTradingModelType.Limit) {
					levelOffsetLimitLabel.Visible = offsetNumeric.Visible = cbLevelOffsetLimit.Visible = true;
					cbVolumeOffsetLimit.Visible = volumeNumeric.Visible = false;
				}
				UpdateTexts();
			}
		}
		/// <summary>
		/// Paints the control, its tab strip and its panel with the theme's content background.
		/// </summary>
		public void ThemeChanged() {
			modeTabs.BackColor = spanelControls.BackColor = BackColor = AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor;
		}
		private void UpdateTexts() {
			// offsetLabel serves as the volume label in PutOverVolume and as the offset label in
			// Limit, and is blank in Market; with no selection it keeps its previous text.
			if(modeComboBox.SelectedItem is Utils.ComboItem) {
				if((ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value == ScalperTradingModelType.PutOverVolume) {
					offsetLabel.Text = Charting.Localization2.Translate("ScalperTradingModeCtrl.Volume");
				}
				if((ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value == ScalperTradingModelType.Market) {
					offsetLabel.Text = string.Empty;
				}
				if((ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value == ScalperTradingModelType.Limit) {
					offsetLabel.Text = Charting.Localization2.Translate("ScalperTradingModeCtrl.Offset");
				}
			}
			labelMode.Text = Charting.Localization2.Translate("ScalperTradingModeCtrl.labelMode");
			levelOffsetLimitLabel.Text = Charting.Localization2.Translate("ScalperTradingModeCtrl.labelOffsetLimit");
			orderTypeLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.typePanel");
		}
		private void modeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if(modeComboBox.SelectedItem is Utils.ComboItem && CurrentModel != null) {
				if(CurrentModel.ScalperTradingModelType != (ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value) {
					CurrentModel.ScalperTradingModelType = (ScalperTradingModelType)((Utils.ComboItem)modeComboBox.SelectedItem).value;
					OnChanged();
				}
				// Rearranges even when the value did not change, because the set of visible fields
				// depends on the mode.
				ArrangeControls();
			}
		}
		private void cbLevelOffsetLimit_SelectedIndexChanged(object sender, EventArgs e) {
			if(cbLevelOffsetLimit.SelectedItem is Utils.ComboItem && CurrentModel != null) {
				if(CurrentModel.ScalperLevelOffsetLimitType != (ScalperLevelOffsetLimitType)((Utils.ComboItem)cbLevelOffsetLimit.SelectedItem).value) {
					CurrentModel.ScalperLevelOffsetLimitType = (ScalperLevelOffsetLimitType)((Utils.ComboItem)cbLevelOffsetLimit.SelectedItem).value;
					OnChanged();
				}
			}
		}
		private void cbVolumeBuySell_SelectedIndexChanged(object sender, EventArgs e) {
			// The buy/sell choice is stored only for the two position models in Limit mode; on a
			// change, the level combo and the offset are reloaded from the model.
			if(CurrentModel.Name == "DecreasePositionTradingModel" || CurrentModel.Name == "IncreasePositionTradingModel") {
				if(CurrentModel.ScalperTradingModelType != ScalperTradingModelType.Limit)
					return;
				if(cbVolumeBuySell.SelectedItem is Utils.ComboItem && CurrentModel != null) {
					if(CurrentModel.ScalperOrderType != (ScalperOrderType)((Utils.ComboItem)cbVolumeBuySell.SelectedItem).value) {
						CurrentModel.ScalperOrderType = (ScalperOrderType)((Utils.ComboItem)cbVolumeBuySell.SelectedItem).value;
						OnChanged();
						Bindings2.ComboBoxHelper.SelectValue(cbLevelOffsetLimit, CurrentModel.ScalperLevelOffsetLimitType);
						offsetLimitPrice.Ticks = CurrentModel.LimitOffset;
						offsetNumeric.SetValue(offsetLimitPrice.GetPriceOffset());
					}
				}
			}
		}
		private void modeTabs_SelectedTabChanged(AdvancedControls.TabItemPair ev) {
			// The event argument is unused; the model comes from the selected tab's Tag, and the
			// setter commits the old model first.
			if(models != null && modeTabs.SelectedTabItem != null && modeTabs.SelectedTabItem.Tag is ScalperTradingModel) {
				CurrentModel = modeTabs.SelectedTabItem.Tag as ScalperTradingModel;
			}
		}
		private void volumeNumeric_ValueChanged(object sender, EventArgs e) {
			// Compares the values as doubles, so an unchanged value raises no Changed.
			if(!updating && CurrentModel != null && CurrentModel.Volume != (double)volumeNumeric.GetValue()) {
				CurrentModel.Volume = (double)volumeNumeric.GetValue();
				OnChanged();
			}
		}
		private void offsetNumeric_ValueChanged(object sender, EventArgs e) {
			try {
				// Converts the displayed price to ticks before the updating check, so
				// offsetLimitPrice follows the field even during a load.
				offsetLimitPrice.SetFromPrice(offsetNumeric.GetValue());
				if(!updating && CurrentModel != null && CurrentModel.LimitOffset != (int)offsetLimitPrice.Ticks) {
					CurrentModel.LimitOffset = Convert.ToInt32(offsetLimitPrice.Ticks);
					OnChanged();
				}
			} catch(Exception) { }
		}
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Design-time layout, with many positions replaced later by InitControls and
		/// ArrangeControls; both ValueChanged handlers are attached here by combining them with the
		/// controls' existing handlers.
		/// </summary>
		private void InitializeComponent() {
			this.modeTabs = new AdvancedTabStrip();
			this.spanelControls = new AdvancedPanel();
			this.modeComboBox = new AdvancedComboBox();
			this.cbVolumeBuySell = new AdvancedComboBox();
			this.cbLevelOffsetLimit = new AdvancedComboBox();
			this.cbVolumeOffsetLimit = new AdvancedComboBox();
			this.orderTypeLabel = new AdvancedLabel();
			this.offsetLabel = new AdvancedLabel();
			this.volumeNumeric = new AdvancedControls.NumericControl();
			this.offsetNumeric = new AdvancedControls.NumericControl();
			this.labelMode = new AdvancedLabel();
			this.levelOffsetLimitLabel = new AdvancedLabel();
			this.spanelControls.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.volumeNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetNumeric)).BeginInit();
			this.SuspendLayout();
			// 
			// modeTabs
			// 
			this.modeTabs.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.modeTabs.Dock = System.Windows.Forms.DockStyle.Top;
			this.modeTabs.LeftPadding = 3;
			this.modeTabs.OffsetBetweenTabs = 1;
			this.modeTabs.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
			this.modeTabs.Location = new System.Drawing.Point(0, 0);
			this.modeTabs.Name = "advancedTabStrip1";
			this.modeTabs.SelectedTabIndex = -1;
			this.modeTabs.SelectedTabItem = null;
			this.modeTabs.ShowTooltips = false;
			this.modeTabs.Size = new System.Drawing.Size(523, 25);
			this.modeTabs.TabIndex = 0;
			this.modeTabs.WidthStyle = AdvancedTabWidthStyle.Auto;
			this.modeTabs.AdvancedTabStripStyle = AdvancedTabStripStyle.Flat;
			this.modeTabs.Text = "advancedTabStrip1";
			// 
			// spanelControls
			// 
			this.spanelControls.BackColor = System.Drawing.SystemColors.ControlDark;
			this.spanelControls.Controls.Add(this.offsetNumeric);
			this.spanelControls.Controls.Add(this.volumeNumeric);
			this.spanelControls.Controls.Add(this.orderTypeLabel);
			this.spanelControls.Controls.Add(this.offsetLabel);
			this.spanelControls.Controls.Add(this.modeComboBox);
			this.spanelControls.Controls.Add(this.labelMode);
			this.spanelControls.Controls.Add(this.cbLevelOffsetLimit);
			this.spanelControls.Controls.Add(this.cbVolumeOffsetLimit);
			this.spanelControls.Controls.Add(this.cbVolumeBuySell);
			this.spanelControls.Controls.Add(this.levelOffsetLimitLabel);
			this.spanelControls.Dock = System.Windows.Forms.DockStyle.Fill;
			this.spanelControls.Location = new System.Drawing.Point(0, 23);
			this.spanelControls.Name = "advancedPanel1";
			this.spanelControls.Size = new System.Drawing.Size(523, 127);
			this.spanelControls.TabIndex = 1;
			// 
			// modeComboBox
			// 
			this.modeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.modeComboBox.DroppedDown = false;
			this.modeComboBox.Location = new System.Drawing.Point(110, 7);
			this.modeComboBox.MaxDisplayedItems = 10;
			this.modeComboBox.MaxDropDownWidth = 400;
			this.modeComboBox.MinDropDownWidth = 20;
			this.modeComboBox.Name = "modeComboBox";
			this.modeComboBox.SelectedIndex = -1;
			this.modeComboBox.SelectedItem = null;
			this.modeComboBox.Size = new System.Drawing.Size(102, 25);
			this.modeComboBox.TabIndex = 0;
			this.modeComboBox.UseVisualStyleBackColor = true;
			// 
			// labelMode
			// 
			this.labelMode.CustomBackColor = System.Drawing.Color.Empty;
			this.labelMode.CustomForeColor = System.Drawing.Color.Empty;
			this.labelMode.CustomShadowColor = System.Drawing.Color.Empty;
			this.labelMode.Location = new System.Drawing.Point(16, 7);
			this.labelMode.Name = "labelMode";
			this.labelMode.ShowToolTip = false;
			this.labelMode.Size = new System.Drawing.Size(98, 21);
			this.labelMode.TabIndex = 1;
			this.labelMode.Text = "Operation strategy";
			this.labelMode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelMode.TextAlignment = System.Drawing.StringAlignment.Near;
			this.labelMode.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// levelOffsetLimitLabel
			// 
			this.levelOffsetLimitLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.levelOffsetLimitLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.levelOffsetLimitLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.levelOffsetLimitLabel.Location = new System.Drawing.Point(16, 37);
			this.levelOffsetLimitLabel.Name = "labelOffsetLimit";
			this.levelOffsetLimitLabel.ShowToolTip = false;
			this.levelOffsetLimitLabel.Size = new System.Drawing.Size(98, 21);
			this.levelOffsetLimitLabel.TabIndex = 1;
			this.levelOffsetLimitLabel.Text = "Offset from";
			this.levelOffsetLimitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.levelOffsetLimitLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.levelOffsetLimitLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// cbLevelOffsetLimit
			// 
			this.cbLevelOffsetLimit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLevelOffsetLimit.DroppedDown = false;
			this.cbLevelOffsetLimit.Location = new System.Drawing.Point(110, 37);
			this.cbLevelOffsetLimit.MaxDisplayedItems = 10;
			this.cbLevelOffsetLimit.MaxDropDownWidth = 400;
			this.cbLevelOffsetLimit.MinDropDownWidth = 20;
			this.cbLevelOffsetLimit.Name = "cbLevelOffsetLimit";
			this.cbLevelOffsetLimit.SelectedIndex = -1;
			this.cbLevelOffsetLimit.SelectedItem = null;
			this.cbLevelOffsetLimit.Size = new System.Drawing.Size(102, 25);
			this.cbLevelOffsetLimit.TabIndex = 0;
			this.cbLevelOffsetLimit.UseVisualStyleBackColor = true;
			// 
			// cbVolumeOffsetLimit
			// 
			this.cbVolumeOffsetLimit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVolumeOffsetLimit.DroppedDown = false;
			this.cbVolumeOffsetLimit.Location = new System.Drawing.Point(110, 37);
			this.cbVolumeOffsetLimit.MaxDisplayedItems = 10;
			this.cbVolumeOffsetLimit.MaxDropDownWidth = 400;
			this.cbVolumeOffsetLimit.MinDropDownWidth = 20;
			this.cbVolumeOffsetLimit.Name = "cbVolumeOffsetLimit";
			this.cbVolumeOffsetLimit.SelectedIndex = -1;
			this.cbVolumeOffsetLimit.SelectedItem = null;
			this.cbVolumeOffsetLimit.Size = new System.Drawing.Size(102, 25);
			this.cbVolumeOffsetLimit.TabIndex = 5;
			this.cbVolumeOffsetLimit.UseVisualStyleBackColor = true;
			this.cbVolumeOffsetLimit.Enabled = false;
			// 
			// orderTypeLabel
			// 
			this.orderTypeLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.orderTypeLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.orderTypeLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.orderTypeLabel.Location = new System.Drawing.Point(206, 7);
			this.orderTypeLabel.Name = "advancedLabelOrderType";
			this.orderTypeLabel.ShowToolTip = false;
			this.orderTypeLabel.Size = new System.Drawing.Size(85, 21);
			this.orderTypeLabel.TabIndex = 1;
			this.orderTypeLabel.Text = "Order type";
			this.orderTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.orderTypeLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.orderTypeLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// cbVolumeBuySell
			// 
			this.cbVolumeBuySell.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVolumeBuySell.DroppedDown = false;
			this.cbVolumeBuySell.Location = new System.Drawing.Point(303, 7);
			this.cbVolumeBuySell.MaxDisplayedItems = 10;
			this.cbVolumeBuySell.MaxDropDownWidth = 400;
			this.cbVolumeBuySell.MinDropDownWidth = 20;
			this.cbVolumeBuySell.Name = "cbVolumeBuySell";
			this.cbVolumeBuySell.SelectedIndex = -1;
			this.cbVolumeBuySell.SelectedItem = null;
			this.cbVolumeBuySell.Size = new System.Drawing.Size(102, 25);
			this.cbVolumeBuySell.TabIndex = 6;
			this.cbVolumeBuySell.UseVisualStyleBackColor = true;
			// 
			// offsetLabel
			// 
			this.offsetLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.offsetLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.offsetLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.offsetLabel.Location = new System.Drawing.Point(206, 7);
			this.offsetLabel.Name = "advancedLabel1";
			this.offsetLabel.ShowToolTip = false;
			this.offsetLabel.Size = new System.Drawing.Size(95, 21);
			this.offsetLabel.TabIndex = 1;
			this.offsetLabel.Text = "advancedLabel1";
			this.offsetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.offsetLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.offsetLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// volumeNumeric
			// 
			this.volumeNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
			this.volumeNumeric.SetAllowWheel(true);
			this.volumeNumeric.SetIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
			this.volumeNumeric.CustomBorderColor = System.Drawing.Color.Empty;
			this.volumeNumeric.Location = new System.Drawing.Point(318, 7);
			this.volumeNumeric.Name = "volumeNumeric";
			this.volumeNumeric.Size = new System.Drawing.Size(102, 25);
			this.volumeNumeric.MaximumSize = new System.Drawing.Size(102, 25);
			this.volumeNumeric.TabIndex = 2;
			this.volumeNumeric.SetValueChanged((EventHandler)Delegate.Combine(this.volumeNumeric.GetValueChanged(), new EventHandler(this.volumeNumeric_ValueChanged)));
			// 
			// offsetNumeric
			// 
			this.offsetNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
			this.offsetNumeric.SetAllowWheel(true);
			this.offsetNumeric.SetIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
			this.offsetNumeric.CustomBorderColor = System.Drawing.Color.Empty;
			this.offsetNumeric.Location = new System.Drawing.Point(422, 29);
			this.offsetNumeric.Name = "offsetNumeric";
			this.offsetNumeric.Size = new System.Drawing.Size(102, 25);
			this.offsetNumeric.MaximumSize = new System.Drawing.Size(102, 25);
			this.offsetNumeric.TabIndex = 4;
			this.offsetNumeric.SetValueChanged((EventHandler)Delegate.Combine(this.offsetNumeric.GetValueChanged(), new EventHandler(this.offsetNumeric_ValueChanged)));
			// 
			// ScalperTradingModeControl
			// 
			this.Controls.Add(this.spanelControls);
			this.Controls.Add(this.modeTabs);
			this.Name = "ScalperTradingModeCtrl";
			this.Size = new System.Drawing.Size(523, 100);
			this.Padding = new System.Windows.Forms.Padding(1);
			this.spanelControls.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.volumeNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetNumeric)).EndInit();
			this.ResumeLayout(false);
		}

		private AdvancedTabStrip modeTabs;
		private AdvancedPanel spanelControls;
		private AdvancedComboBox modeComboBox;
		private AdvancedComboBox cbVolumeBuySell;
		private AdvancedComboBox cbLevelOffsetLimit;
		/// <summary>
		/// Display-only, because no SelectedIndexChanged handler is attached to it.
		/// </summary>
		private AdvancedComboBox cbVolumeOffsetLimit;
		private AdvancedLabel orderTypeLabel;
		private AdvancedLabel offsetLabel;
		private AdvancedControls.NumericControl volumeNumeric;
		private AdvancedControls.NumericControl offsetNumeric;
		private AdvancedLabel labelMode;
		private AdvancedLabel levelOffsetLimitLabel;

	}
}
