/*
 * Lets the user move a position to another product type and, optionally, change how much of it
 * moves. Setting RiskPosition rebuilds the target list from the product types available for the
 * position's account and instrument, then sets the quantity box's steps, decimals and starting
 * value. The quantity is shown in lots or in units depending on the IsQuantityInLots setting, and
 * AvailableQuantity always converts it back to lots. CheckQuantity checks the entered quantity,
 * and UpdateBorder colours the check box border from the box's enabled, valid and focused state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
// The position the control changes the product of, under the name the quantity code casts it to.
using IRiskPosition = OrderTypes.Position2;

namespace OrderEntry2
{
	public partial class ModifyProductTypeControl : UserControl, Resources.IThemeable, ILocalizable
	{
		public event Action ModifyQuantityCheckedChanged;

		public event Action CorrectValueStateChanged;

		public bool ModifyQuantityChecked
		{
			get
			{
				return modifyQuantityEnabilityControl.CheckBox.Checked;
			}
			set
			{
				modifyQuantityEnabilityControl.CheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Returns the numeric control's CorrectValue flag, so it is false whenever the entered
		/// quantity has an error.
		/// </summary>
		public bool IsNumericEnabled => modifyQuantityNumericControl.CorrectValue;

		public com.TalnoNor.Trading.cache.ProductType TargetProductType => Bindings2.ComboBoxHelper.GetSelectedValue<com.TalnoNor.Trading.cache.ProductType>(targetProductTypeCombobox);

		public double AvailableQuantity
		{
			get
			{
				// The box holds units when the setting is off, so the value is divided by the lot
				// size to give lots. For example, 500 units with a lot size of 100 gives 5. This
				// needs RiskPosition to be set.
				double num = (double)modifyQuantityNumericControl.GetValue();
				if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
				{
					num /= (double)((IRiskPosition)RiskPosition).GetInstrument().LotSize;
				}
				return num;
			}
		}

		public OrderTypes.Position2 RiskPosition
		{
			get
			{
				return riskPosition;
			}
			set
			{
				// The field is assigned first because both calls below read it through the
				// property. With null, both calls leave the limits alone, and the list is cleared
				// only.
				riskPosition = value;
				FillProductTypes();
				UpdateQuantityLimits();
			}
		}

		public ModifyProductTypeControl()
		{
			InitializeComponent();
			modifyQuantityEnabilityControl.LinkedControl = modifyQuantityNumericControl;
			modifyQuantityEnabilityControl.CheckBox.CheckedChanged += OnModifyQuantityCheckBoxCheckedChanged;
			modifyQuantityNumericControl.ShowControlButtons = true;
			// This replaces the Right placement set in InitializeComponent, putting step buttons
			// on both sides.
			modifyQuantityNumericControl.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Both;
			modifyQuantityNumericControl.GotFocus += OnNumericGotFocus;
			modifyQuantityNumericControl.LostFocus += OnNumericLostFocus;
			modifyQuantityNumericControl.CorrectValueStateChanged += OnNumericValueStateChanged;
			// Theme and texts are applied once here. ThemeChanged and Localize must be called
			// again when theme or language change.
			ThemeChanged();
			Localize();
		}

		public void ThemeChanged()
		{
			additionalInfoPanel.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
			additionalInfoPanel.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;
			additionalInfoLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
			additionalInfoPictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
			targetProductTypeCombobox.ThemeChanged();
			modifyQuantityNumericControl.ThemeChanged();
		}

		public void Localize()
		{
			additionalInfoLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.modifyPosition.ModifyQuantity.SlTpInfo");
			// These texts are cached for ValidateQuantity, which shows them as custom errors.
			qtyLessMinValueText = Charting.Localization2.Translate("general.trading.qtyLessMinValue");
			qtyMoreTodayTradedText = Charting.Localization2.Translate("general.trading.qtyMoreTodayTradedValue");
			qtyNoAvailableText = Charting.Localization2.Translate("general.trading.qtyNoAvailableToModify");
			targetProductTypeLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.modifyPosition.TargetProductType");
			modifyQuantityLabel.Text = Charting.Localization2.Translate("screen.modifyOrder.modifyPosition.ModifyQuantity");
			modifyQuantityEnabilityControl.CheckBox.Text = Charting.Localization2.Translate("screen.modifyOrder.modifyPosition.ModifyQuantityButton");
			// Rebuilding the list also resets the selection to the first item whenever a position
			// is set.
			FillProductTypes();
		}

		private void OnNumericValueStateChanged(object sender, EventArgs e)
		{
			UpdateBorder();
			// The border is updated before listeners hear of the change, so they see the final
			// visual state.
			CorrectValueStateChanged?.Invoke();
		}

		private void OnNumericLostFocus(object sender, EventArgs e)
		{
			UpdateBorder();
		}

		private void OnNumericGotFocus(object sender, EventArgs e)
		{
			UpdateBorder();
		}

		private void OnModifyQuantityCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			// Listeners are told first. The border then follows the numeric control's new enabled
			// state.
			ModifyQuantityCheckedChanged?.Invoke();
			UpdateBorder();
		}

		/// <summary>
		/// Clears the list and, when a position is set, adds each available product type except the
		/// position's current one. Each entry shows the formatted type name and stores the type
		/// itself, which TargetProductType reads back. The first entry is then selected.
		/// </summary>
		private void FillProductTypes()
		{
			((global::System.Collections.ArrayList)(object)targetProductTypeCombobox.Items).Clear();
			if (RiskPosition != null)
			{
				System.Collections.Generic.List<com.TalnoNor.Trading.cache.ProductType> availableProductTypes = com.TalnoNor.Trading.cache.RiskPlan.GetAvailableProductTypes(((IRiskPosition)RiskPosition).GetAccount(), ((IRiskPosition)RiskPosition).GetInstrument());
				foreach (com.TalnoNor.Trading.cache.ProductType productType in availableProductTypes)
				{
					if (productType != ((IRiskPosition)RiskPosition).ProductCategory)
					{
						((global::System.Collections.ArrayList)(object)targetProductTypeCombobox.Items).Add(new global::com.TalnoNor.Trading.util.Utils.ComboItem(CachedInstrument.FormatProductType(((IRiskPosition)RiskPosition).GetInstrument(), productType), productType));
					}
				}
				targetProductTypeCombobox.SelectedIndex = 0;
			}
		}

		private void UpdateQuantityLimits()
		{
			if (RiskPosition != null)
			{
				bool flag = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
				IInstrument instrument = ((IRiskPosition)RiskPosition).GetInstrument();
				// Step, Ctrl step and quantity are computed in lots and are multiplied by the lot
				// size only when units are shown.
				int num = Trading.Orders.LotLimits.GetLotSize(instrument);
				decimal num2 = (decimal)Trading.Orders.LotLimits.GetLotStepDouble(instrument, ((IRiskPosition)RiskPosition).ProductCategory, ((IRiskPosition)RiskPosition).GetAccount());
				decimal num3 = Trading.Orders.LotLimits.GetLotStep(((IRiskPosition)RiskPosition).GetAccount(), instrument, ((IRiskPosition)RiskPosition).ProductCategory);
				// The quantity that can be moved is the position quantity minus the locked
				// quantity, where null counts as zero, and it is held at no less than zero. For
				// example, 10 lots with 3 locked and a lot size of 100 gives 7, or 700 units.
				decimal num4 = global::System.Math.Max((decimal)((IRiskPosition)RiskPosition).GetQuantity() - (decimal)RiskPosition.GetLockedQuantity().GetValueOrDefault(), decimal.Zero);
				int num5 = Trading.Orders.LotLimits.GetRoundedLotAmount(instrument, flag, ((IRiskPosition)RiskPosition).ProductCategory, ((IRiskPosition)RiskPosition).GetAccount());
				if (!flag)
				{
					num2 *= (decimal)num;
					num3 *= (decimal)num;
					num4 *= (decimal)num;
				}
				modifyQuantityNumericControl.SetIncrement(num2);
				modifyQuantityNumericControl.CtrlIncrement = num3;
				modifyQuantityNumericControl.SetDecimalPlaces(num5);
				modifyQuantityNumericControl.SetValue(num4);
			}
		}

		/// <summary>
		/// The checks run in a fixed order, and only the first match sets an error: nothing
		/// available, more than available, then less than the minimum. An old error is removed only
		/// when all three pass. The available amount is not clamped here, so a negative value
		/// reports nothing available.
		/// </summary>
		private void ValidateQuantity()
		{
			if (RiskPosition != null)
			{
				int num = Trading.Orders.LotLimits.GetLotSize(((IRiskPosition)RiskPosition).GetInstrument());
				double num2 = Trading.Orders.LotLimits.GetMinOrderLots(((IRiskPosition)RiskPosition).GetInstrument(), ((IRiskPosition)RiskPosition).GetAccount(), ((IRiskPosition)RiskPosition).ProductCategory);
				decimal num3 = (decimal)((IRiskPosition)RiskPosition).GetQuantity() - (decimal)RiskPosition.GetLockedQuantity().GetValueOrDefault();
				if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
				{
					num3 *= (decimal)num;
					num2 *= (double)num;
				}
				if (num3 <= decimal.Zero)
				{
					modifyQuantityNumericControl.InnerNumeric.SetCustomError(qtyNoAvailableText);
				}
				else if (modifyQuantityNumericControl.GetValue() > num3)
				{
					modifyQuantityNumericControl.InnerNumeric.SetCustomError(qtyMoreTodayTradedText);
				}
				else if (modifyQuantityNumericControl.GetValue() < (decimal)num2)
				{
					// The minimum is shown in the displayed unit. For example, 0.5 lots with a lot
					// size of 100 shows 50.
					modifyQuantityNumericControl.InnerNumeric.SetCustomError($"{qtyLessMinValueText} = {num2}");
				}
				else if (!string.IsNullOrEmpty(modifyQuantityNumericControl.InnerNumeric.ErrorText))
				{
					modifyQuantityNumericControl.InnerNumeric.RemoveCustomError();
				}
			}
		}

		/// <summary>
		/// The checks run in order of priority: a disabled box clears the pen, an invalid value
		/// uses the error pen, and focus uses the active pen. Refresh makes the check box repaint
		/// with the new pen at once.
		/// </summary>
		private void UpdateBorder()
		{
			if (!modifyQuantityNumericControl.Enabled)
			{
				modifyQuantityEnabilityControl.CheckBox.CustomBorderPen = null;
			}
			else if (!IsNumericEnabled)
			{
				modifyQuantityEnabilityControl.CheckBox.CustomBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderErrorPen;
			}
			else if (modifyQuantityNumericControl.Focused)
			{
				modifyQuantityEnabilityControl.CheckBox.CustomBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderActivePen;
			}
			else
			{
				modifyQuantityEnabilityControl.CheckBox.CustomBorderPen = null;
			}
			modifyQuantityEnabilityControl.CheckBox.Refresh();
		}

		/// <summary>
		/// Stacks two rows from the top. Each row takes controlHeight plus hSeparator, so 25 and 5
		/// put the second row at 30 and the warning panel at 60. The warning panel is shown only
		/// while quantity change is checked and the position has protection. Its height is at least
		/// 40. The control's own height is set to the total.
		/// </summary>
		internal void LayoutControls(int leftControlX, int leftControlWidth, int rightControlX, int rightControlWidth, int controlHeight, int hSeparator)
		{
			int num = 0;
			targetProductTypeLabel.Bounds = new Rectangle(leftControlX, num, leftControlWidth, controlHeight);
			targetProductTypeCombobox.Bounds = new Rectangle(rightControlX, num, rightControlWidth, controlHeight);
			num += controlHeight + hSeparator;
			modifyQuantityLabel.Bounds = new Rectangle(leftControlX, num, leftControlWidth, controlHeight);
			modifyQuantityEnabilityControl.Bounds = new Rectangle(rightControlX, num, rightControlWidth, controlHeight);
			num += controlHeight + hSeparator;
			if (ModifyQuantityChecked && RiskPosition != null && ((IRiskPosition)RiskPosition).HasProtection)
			{
				additionalInfoPanel.Location = new Point(leftControlX, num);
				additionalInfoPanel.Visible = true;
				additionalInfoPanel.Height = additionalInfoLabel.Height + additionalInfoLabel.Top;
				if (additionalInfoPanel.Height < 40)
				{
					additionalInfoPanel.Height = 40;
				}
				additionalInfoPictureBox.Top = (additionalInfoPanel.Height - 22) / 2;
				num += additionalInfoPanel.Height;
			}
			else
			{
				additionalInfoPanel.Visible = false;
			}
			base.Height = num;
		}

		/// <summary>
		/// Public entry point for ValidateQuantity, which nothing else in this control calls.
		/// </summary>
		public void CheckQuantity()
		{
			ValidateQuantity();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets only the starting sizes and places. LayoutControls later sets the final bounds of
		/// the labels, combo box and check box control.
		/// </summary>
		private void InitializeComponent()
		{
			modifyQuantityEnabilityControl = new AccountLookup.EnabilityControl();
			targetProductTypeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			modifyQuantityLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			targetProductTypeCombobox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
			modifyQuantityNumericControl = new AdvancedControls.NumericControl();
			additionalInfoPanel = new Controls2.ColoredPanel();
			additionalInfoPictureBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
			additionalInfoLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			SuspendLayout();
			modifyQuantityEnabilityControl.LinkedControl = null;
			modifyQuantityEnabilityControl.Location = new Point(173, 27);
			modifyQuantityEnabilityControl.Name = "modifyQuantityEnabilityControl";
			modifyQuantityEnabilityControl.AutoEnable = true;
			modifyQuantityEnabilityControl.Size = new Size(25, 25);
			modifyQuantityEnabilityControl.TabIndex = 0;
			targetProductTypeLabel.AutoSize = true;
			targetProductTypeLabel.CustomBackColor = Color.Empty;
			targetProductTypeLabel.CustomForeColor = Color.Empty;
			targetProductTypeLabel.CustomShadowColor = Color.Empty;
			targetProductTypeLabel.Location = new Point(-3, 0);
			targetProductTypeLabel.Name = "targetProductTypeLabel";
			targetProductTypeLabel.ShowToolTip = false;
			targetProductTypeLabel.Size = new Size(149, 18);
			targetProductTypeLabel.TabIndex = 1;
			targetProductTypeLabel.Text = "targetProductTypeLabel";
			targetProductTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
			targetProductTypeLabel.TextAlignment = StringAlignment.Near;
			targetProductTypeLabel.TextLineAlignment = StringAlignment.Center;
			modifyQuantityLabel.AutoSize = true;
			modifyQuantityLabel.CustomBackColor = Color.Empty;
			modifyQuantityLabel.CustomForeColor = Color.Empty;
			modifyQuantityLabel.CustomShadowColor = Color.Empty;
			modifyQuantityLabel.Location = new Point(3, 27);
			modifyQuantityLabel.Name = "modifyQuantityLabel";
			modifyQuantityLabel.ShowToolTip = false;
			modifyQuantityLabel.Size = new Size(133, 18);
			modifyQuantityLabel.TabIndex = 2;
			modifyQuantityLabel.Text = "modifyQuantityLabel";
			modifyQuantityLabel.TextAlign = ContentAlignment.MiddleLeft;
			modifyQuantityLabel.TextAlignment = StringAlignment.Near;
			modifyQuantityLabel.TextLineAlignment = StringAlignment.Center;
			targetProductTypeCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
			targetProductTypeCombobox.DroppedDown = false;
			targetProductTypeCombobox.Location = new Point(173, -2);
			targetProductTypeCombobox.MaxDisplayedItems = 10;
			targetProductTypeCombobox.MaxDropDownWidth = 400;
			targetProductTypeCombobox.MinDropDownWidth = 20;
			targetProductTypeCombobox.Name = "targetProductTypeCombobox";
			targetProductTypeCombobox.SelectedIndex = -1;
			targetProductTypeCombobox.SelectedItem = null;
			targetProductTypeCombobox.Size = new Size(75, 23);
			targetProductTypeCombobox.TabIndex = 3;
			targetProductTypeCombobox.ToolStripItemGroupIndex = -1;
			targetProductTypeCombobox.ToolStripItemText = "";
			targetProductTypeCombobox.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
			targetProductTypeCombobox.UseVisualStyleBackColor = true;
			modifyQuantityNumericControl.SetIncrement((decimal)1m);
			modifyQuantityNumericControl.CtrlIncrement = (decimal)1m;
			modifyQuantityNumericControl.SetHasErrorTooltip(hasErrorTooltip: false);
			modifyQuantityNumericControl.SetCustomBackColor(Color.Empty);
			modifyQuantityNumericControl.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
			modifyQuantityNumericControl.SetIncrement((decimal)1m);
			modifyQuantityNumericControl.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Right;
			modifyQuantityNumericControl.SetMaximum((decimal)new decimal(-1, -1, -1, isNegative: false, (byte)0));
			modifyQuantityNumericControl.SetMinimum((decimal)new decimal(-1, -1, -1, isNegative: true, (byte)0));
			modifyQuantityNumericControl.Name = "modifyQuantityNumericControl";
			modifyQuantityNumericControl.Size = new Size(120, 30);
			modifyQuantityNumericControl.TabIndex = 3;
			additionalInfoPictureBox.Location = new Point(32, 27);
			additionalInfoPictureBox.Name = "additionalInfoPictureBox";
			additionalInfoPictureBox.Size = new Size(32, 32);
			additionalInfoPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			additionalInfoPictureBox.TabStop = false;
			additionalInfoLabel.AutoSize = true;
			additionalInfoLabel.BackColor = Color.Transparent;
			additionalInfoLabel.CustomBackColor = Color.Empty;
			additionalInfoLabel.CustomForeColor = Color.DarkRed;
			additionalInfoLabel.CustomShadowColor = Color.Empty;
			additionalInfoLabel.Location = new Point(120, 20);
			additionalInfoLabel.MaximumSize = new Size(200, 0);
			additionalInfoLabel.MinimumSize = new Size(200, 0);
			additionalInfoLabel.Name = "additionalInfoLabel";
			additionalInfoLabel.ShowToolTip = false;
			additionalInfoLabel.Size = new Size(200, 42);
			additionalInfoLabel.TextAlign = ContentAlignment.MiddleLeft;
			additionalInfoLabel.TextAlignment = StringAlignment.Near;
			additionalInfoLabel.TextLineAlignment = StringAlignment.Center;
			additionalInfoPanel.Controls.Add(additionalInfoPictureBox);
			additionalInfoPanel.Controls.Add(additionalInfoLabel);
			additionalInfoPanel.Location = new Point(2, 440);
			additionalInfoPanel.Name = "additionalInfoPanel";
			additionalInfoPanel.Size = new Size(330, 88);
			additionalInfoPanel.Visible = false;
			base.AutoScaleMode = AutoScaleMode.None;
			base.Controls.Add(targetProductTypeCombobox);
			base.Controls.Add(modifyQuantityLabel);
			base.Controls.Add(targetProductTypeLabel);
			base.Controls.Add(modifyQuantityEnabilityControl);
			base.Controls.Add(additionalInfoPanel);
			base.Name = "ModifyProductTypeControl";
			base.Size = new Size(263, 107);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
