/*
 * Combines a numeric input box with a square side button that can drop down a list of value
 * presets. Choosing a preset copies its range, precision, step and rounding into the box and
 * resets the value to the new minimum. The box sits inside a NumericControl wrapper, and
 * UpdateLayout places the button at the right edge on every resize. Focus changes, validity
 * changes and Enabled changes all funnel into VisualState, which paints the shared border pens
 * onto both parts. Presets are NumericPreset objects kept in each menu item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;
using App.Shared;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
	[ComponentName("AdvancedNumericWithButton")]
	public class AdvancedNumericWithButton : UserControl, IStateImageProvider, global::Drawing.IThemeListener, IIdentifiedItem
	{
		/// <summary>
		/// These border pens are static, so every instance shares them. Any instance's ThemeChanged
		/// replaces them for all instances, and VisualState reads them.
		/// </summary>
		static Pen redPen;
		static Pen bluePen;
		static Pen grayPen;

		readonly String guid;
		/// <summary>
		/// Width reserved for the button by UpdateLayout. The button itself is sized to the control
		/// height in the constructor.
		/// </summary>
		const int ButtonWidth = 25;
		/// <summary>
		/// When set, ReadOnly disables the box. VisualState then re-enables the box only while this
		/// control is enabled and the button is checked.
		/// </summary>
		bool readOnly;

		/// <summary>
		/// Public field read by UpdateLayout. Assigning it directly skips the button visibility
		/// change and the relayout that ButtonVisible performs.
		/// </summary>
		public bool ButtonShown = true;
		bool dropDownEnabled;
		/// <summary>
		/// Holds the last state written by VisualState. The focus handlers compare against it so
		/// that an Error border is not replaced by Focus or Normal.
		/// </summary>
		ButtonVariant visualState;

		private System.ComponentModel.IContainer components;
		private AdvancedNumeric numeric;
		private NumericControl numericControl;
		private AdvancedButton button;

		/* Properties */
		public AdvancedButton DropDownButton { get { return button; } }
		public string Guid { get { return guid; } }
		public AdvancedNumeric NumericBox { get { return numeric; } }
		public Boolean ReadOnly // Редактирование заблокировано
		{
			get { return this.readOnly; }
			set { this.readOnly = value; NumericBox.Enabled = !value; }
		}
		public int DecimalPlaces { get { return numeric.DecimalPlaces; } set { numeric.DecimalPlaces = value; } }
		public decimal Increment { get { return numeric.Increment; } set { numeric.Increment = value; } }
		public decimal CtrlIncrement { get { return numeric.CtrlInc; } set { numeric.CtrlInc = value; } }
		public decimal AltIncrement { get { return numeric.AltInc; } set { numeric.AltInc = value; } }
		public decimal Minimum { get { return numeric.Minimum; } set { numeric.Minimum = value; } }
		public decimal Maximum { get { return numeric.Maximum; } set { numeric.Maximum = value; } }
		public decimal RoundToValue { get { return numeric.RoundToValue; } set { numeric.RoundToValue = value; } }
		/// <summary>
		/// Clamps rather than rejects out-of-range input. With Minimum 0 and Maximum 100, assigning
		/// 150 stores 100 and assigning -5 stores 0.
		/// </summary>
		public decimal Value
		{
			get { return numeric.Value; }
			set
			{
				if (value > numeric.Maximum)
				{
					numeric.Value = numeric.Maximum;
				}
				else if (value < numeric.Minimum)
				{
					numeric.Value = numeric.Minimum;
				}
				else
				{
					numeric.Value = value;
				}
			}
		}

		public event EventHandler NumericGotFocus;
		public event EventHandler NumericLostFocus;
		public AdvancedNumericWithButton()
		{
			// The session id backs the Guid property.
			guid = SessionIdProvider.CreateSessionGuid();
			InitializeComponent();

			this.Font = ThemeManager.Instance.ThemeState.DefaultFont;

			numeric.Font = ThemeManager.Instance.ThemeState.DefaultFont;
			numeric.GotFocus += new EventHandler(HandleNumericGotFocus);
			numeric.LostFocus += new EventHandler(HandleNumericLostFocus);

			// Giving both the minimum and maximum size the wrapper's height locks this control's
			// height, while a width of 0 leaves the width unconstrained.
			MinimumSize = MaximumSize = new Size(0, numericControl.Height);

			button.Style = AdvancedButtonStyle.NumericButton;
			button.MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle;
			// The button becomes a square whose side equals the wrapper height.
			button.Size = button.MinimumSize = button.MaximumSize = new Size(numericControl.Height, numericControl.Height);

			this.EnabledChanged += new EventHandler(HandleEnabledChanged);
			NumericBox.StateChanged += new EventHandler(HandleNumericStateChanged);

			// Loads the pens and the button image at construction. VisualState dereferences the
			// pens, so they must exist before any border is set.
			ThemeChanged();
		}

		private void HandleEnabledChanged(Object sender, EventArgs e)
		{
			VisualState = this.Enabled ? ButtonVariant.Normal : ButtonVariant.Disable;
		}

		/// <summary>
		/// Re-raises StateChanged from this control with null args, then picks the border. Disable
		/// applies when this control is disabled; Focus or Normal applies when the box reports a
		/// correct value, depending on its focus; otherwise Error applies.
		/// </summary>
		private void HandleNumericStateChanged(object sender, EventArgs e)
		{
			if (StateChanged != null) StateChanged(this, null);

			if (!this.Enabled)
				VisualState = ButtonVariant.Disable;
			else if (NumericBox.CorrectValue)
				VisualState = NumericBox.Focused ? ButtonVariant.Focus : ButtonVariant.Normal;
			else
				VisualState = ButtonVariant.Error;
		}

		/// <summary>
		/// Forwards the box's focus loss as this control's event. An Error border survives losing
		/// focus, while any other state reverts to Normal.
		/// </summary>
		private void HandleNumericLostFocus(object sender, EventArgs e)
		{
			if (NumericLostFocus != null) NumericLostFocus(this, EventArgs.Empty);

			if (VisualState != ButtonVariant.Error)
				VisualState = ButtonVariant.Normal;
		}

		/// <summary>
		/// Forwards the box's focus gain as this control's event. An Error border is kept; any
		/// other state becomes Focus.
		/// </summary>
		private void HandleNumericGotFocus(object sender, EventArgs e)
		{
			if (NumericGotFocus != null) NumericGotFocus(this, EventArgs.Empty);

			if (VisualState != ButtonVariant.Error)
				VisualState = ButtonVariant.Focus;
		}

		public bool ButtonVisible
		{
			get { return ButtonShown; }
			set
			{
				ButtonShown = value;
				button.Visible = ButtonShown;
				UpdateLayout();
			}
		}

		public override string Text
		{
			get { return numeric.Text; }
			set { numeric.Text = value; }
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateLayout();
		}

		/// <summary>
		/// Leaves a one-pixel overlap between box and button. With Width 200, the wrapper becomes
		/// 176 wide and the button starts at x 175. With the button hidden, the wrapper takes the
		/// full width.
		/// </summary>
		protected void UpdateLayout()
		{
			if (ButtonShown)
			{
				if (numeric != null) numericControl.Width = this.Width - ButtonWidth + 1;
				if (button != null) button.Left = this.Width - ButtonWidth;
			}
			else
			{
				numericControl.Width = this.Width;
			}
		}
		public event EventHandler StateChanged;

		public Image GetCurrentImage()
		{
			return numeric.GetCurrentImage();
		}

		/// <summary>
		/// Turning the drop-down off also discards the current items and unhooks their handlers, so
		/// re-enabling it needs a new LoadDropDownValues call to have any items.
		/// </summary>
		public Boolean DropDownEnabled // Отключает/подключает выпадающие значения при редактировании.
		{
			get { return this.dropDownEnabled; }
			set
			{
				dropDownEnabled = value;
				if (!dropDownEnabled) ReleaseDropDownItems();
				if (dropDownEnabled)
				{
					button.AutoExpandOnClick = true;
					button.ShowSubItems = true;
				}
				else
				{
					button.AutoExpandOnClick = false;
					button.ShowSubItems = false;
				}
			}
		}

		public event EventHandler DropDownItemClick;

		/// <summary>
		/// Функция формирования выпадающего списка
		/// </summary>
		public void LoadDropDownValues(Dictionary<string, object> allItems, string selectedItemText = "")
		{
			ReleaseDropDownItems();
			ToolStripMenuItem selected = null;
			foreach (KeyValuePair<String, Object> entry in allItems)
			{
				ToolStripMenuItem item = new ToolStripMenuItem();
				item.Click += new EventHandler(HandleDropDownItemClick);
				item.Text = entry.Key;
				item.Tag = entry.Value;
				button.DropDownItems.Add(item);
				if (selectedItemText == item.Text) selected = item;
			}
			if ((button.DropDownItems != null) && (button.DropDownItems.Count > 0))
				HandleDropDownItemClick(selected ?? button.DropDownItems[0], null);

			UpdateButtonImage();
			UpdateDropDownTexts();
		}

		/// <summary>
		/// Makes the clicked item the only checked one and shows its preset image. If the Tag is a
		/// NumericPreset, the preset is applied to the box. DropDownItemClick is raised whether or
		/// not the Tag is a preset.
		/// </summary>
		private void HandleDropDownItemClick(Object sender, EventArgs e)
		{
			if ((sender is ToolStripMenuItem))
			{
				if ((button.DropDownItems != null) && (button.DropDownItems.Count > 0))
				{
					foreach (ToolStripMenuItem i in button.DropDownItems) i.Checked = false;
				}

				var tsItem = sender as ToolStripMenuItem;
				tsItem.Checked = true;

				UpdateButtonImage();

				if (tsItem.Tag is NumericPreset)
				{
					NumericPreset preset = (tsItem.Tag as NumericPreset);
					// Minimum is written before Maximum, and the value is set last, once the new
					// range is in place.
					numeric.Minimum = preset.Minimum;
					numeric.Maximum = preset.Maximum;
					numeric.DecimalPlaces = preset.DecimalPlaces;
					numeric.Increment = preset.Increment;
					numeric.RoundToValue = preset.RoundToValue;
					// The value is reset to the new minimum, so switching presets discards the
					// previous number. The preset's Owner then points back at this control.
					numeric.Value = numeric.Minimum;
					preset.Owner = this;
				}

				if (DropDownItemClick != null) DropDownItemClick(sender, e);
			}
		}
		/// <summary>
		/// Fetches the checked preset's image from the active theme, and a preset with no ImageName
		/// clears the image. When no preset item is checked, the image is left as it was and the
		/// button is only refreshed.
		/// </summary>
		private void UpdateButtonImage()
		{
			if ((button.DropDownItems != null) && (button.DropDownItems.Count > 0))
			{
				foreach (ToolStripMenuItem i in button.DropDownItems)
				{
					if ((i.Checked) && (i.Tag is NumericPreset))
					{
						var preset = (NumericPreset)i.Tag;
						var image = !String.IsNullOrEmpty(preset.ImageName) ? ThemeManager.Instance.ActiveTheme.GetBitmap(preset.ImageName, false) : null;
						button.Image = image;
						button.ImageAlign = ContentAlignment.MiddleCenter;
					}
				}
			}
			button.Refresh();
		}

		/// <summary>
		/// Очищает выпадающий список, нужен для очистки при повторном вызове
		/// </summary>
		private void ReleaseDropDownItems()
		{
			if ((button.DropDownItems != null) && (button.DropDownItems.Count > 0))
			{
				foreach (ToolStripMenuItem f in button.DropDownItems) f.Click -= new EventHandler(HandleDropDownItemClick);
			}
			button.ClearDropDownItems();
		}

		/// <summary>
		/// Reloads the shared pens from the active theme, passes the change on to the wrapper, and
		/// refetches the button image, because bitmaps come from the active theme.
		/// </summary>
		public void ThemeChanged()
		{
			redPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderErrorPen;
			bluePen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderActivePen;
			grayPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderPen;
			numericControl.ThemeChanged();
			UpdateButtonImage();
		}

		/// <summary>
		/// Функция обновляет тексты в выпадающем списке в соответствии с текущим языком
		/// </summary>
		public void UpdateDropDownTexts()
		{
			if ((button.DropDownItems != null) && (button.DropDownItems.Count > 0))
			{
				foreach (ToolStripMenuItem item in button.DropDownItems)
				{
					if (item.Tag is NumericPreset)
					{
						var preset = (NumericPreset)item.Tag;
						if (preset.ResourceGetter != null) item.Text = preset.ResourceGetter(preset.LocalizedName);
					}
				}
			}
		}

		/// <summary>
		/// Disable gives the button a gray border and clears the box border color. Normal, Focus
		/// and Error apply the gray, blue and red pens to both parts. In read-only mode, the box
		/// border is gray while the box is editable and cleared otherwise. The new state is stored
		/// after both parts are refreshed.
		/// </summary>
		public ButtonVariant VisualState
		{
			get { return this.visualState; }
			set
			{
				switch (value)
				{
					case ButtonVariant.Disable:
						DropDownButton.CustomBorderPen = grayPen;
						NumericBox.BorderColor = Color.Empty;
						break;
					case ButtonVariant.Normal:
						DropDownButton.CustomBorderPen = grayPen;
						NumericBox.BorderColor = grayPen.Color;
						break;
					case ButtonVariant.Focus:
						DropDownButton.CustomBorderPen = bluePen;
						NumericBox.BorderColor = bluePen.Color;
						break;
					case ButtonVariant.Error:
						DropDownButton.CustomBorderPen = redPen;
						NumericBox.BorderColor = redPen.Color;
						break;
				}

				if (ReadOnly)
				{
					if (!this.Enabled) // Если контрол отключен, то отключаем и заполнение
					{
						NumericBox.Enabled = false;
					}
					else
					{
						NumericBox.Enabled = DropDownButton.Checked;
					}
					NumericBox.BorderColor = NumericBox.Enabled ? grayPen.Color : Color.Empty;
				}

				DropDownButton.Refresh();
				NumericBox.Refresh();
				visualState = value;
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			// Unhooks item click handlers only on explicit disposal, not from the finalizer.
			if (disposing) ReleaseDropDownItems();
			if ((disposing) && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the box and button and wraps the box in a NumericControl. The Ctrl and Alt
		/// increments start at 1. The constructor's height lock and UpdateLayout then override the
		/// sizes given here.
		/// </summary>
		private void InitializeComponent()
		{
			this.numeric = new AdvancedNumeric();
			this.button = new AdvancedButton();
			((System.ComponentModel.ISupportInitialize)(this.numeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.button)).BeginInit();
			this.SuspendLayout();
			this.numeric.AltInc = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numeric.CtrlInc = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numeric.Font = ThemeManager.Instance.ThemeState.DefaultFont;
			this.numeric.Location = new System.Drawing.Point(0, 0);
			this.numeric.Name = "advancedNumeric1";
			this.numeric.Size = new System.Drawing.Size(175, 25);
			this.numeric.TabIndex = 0;
			this.button.Checked = false;
			this.button.Cursor = System.Windows.Forms.Cursors.Hand;
			this.button.DialogResult = System.Windows.Forms.DialogResult.None;
			this.button.Image = null;
			this.button.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.button.Location = new System.Drawing.Point(175, 0);
			this.button.Name = "advancedButton1";
			this.button.Size = new System.Drawing.Size(25, 25);
			this.button.TabIndex = 1;
			this.button.Style = AdvancedButtonStyle.Standard;
			this.numericControl = new NumericControl(this.numeric);
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.button);
			this.Controls.Add(this.numericControl);
			this.Name = "AdvancedNumericWithButton";
			this.Size = new System.Drawing.Size(142, 25);
			((System.ComponentModel.ISupportInitialize)(this.numeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.button)).EndInit();
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// Нужен для формирования объекта, хранимого в Item.Tag
	/// </summary>
	public class NumericPreset
	{
		/// <summary>
		/// Description and LocalizedName are fixed at construction. LocalizedName is the key that
		/// UpdateDropDownTexts passes to ResourceGetter.
		/// </summary>
		private String description;
		private String localizedName;
		/// <summary>
		/// Holds the id passed to the constructor. The control keeps the preset itself in the menu
		/// item's Tag, not this value.
		/// </summary>
		private object tag;

		public string Description
		{
			get { return this.description; }
		}
		public string LocalizedName
		{
			get { return this.localizedName; }
		}
		public object Tag
		{
			get { return this.tag; }
			set { this.tag = value; }
		}

		/// <summary>
		/// Minimum through RoundToValue are copied into the numeric box when this preset is
		/// selected.
		/// </summary>
		public decimal Minimum;		// Минимальное значение
		public decimal Maximum;		// Максимальное значение
		public int DecimalPlaces;			// Количество знаков после запятой для выбранного значения
		public decimal Increment;		// Инкремент при нажатии на стрелочку
		public decimal RoundToValue;		// Шаг заполнения значения
		public string ImageName;		// Имя картинки кнопки
		public string HelpText;
		public string Category;
		public string GroupName;
		public string Comment;
		public string Unit;
		public Func<string, string> ResourceGetter;	// Локализатор текста бирки кнопки
		/// <summary>
		/// Set by the control each time this preset is selected.
		/// </summary>
		public AdvancedNumericWithButton Owner;					// Контрол кнопки
		public NumericPreset(Object id, string description, string localize, decimal minimum, decimal maximum, int decimalPlaces, decimal increment, decimal roundToValue, string btnImage, Func<string, string> getResource)
		{
			this.description = description;
			localizedName = localize;
			Minimum = minimum;
			Maximum = maximum;
			DecimalPlaces = decimalPlaces;
			Increment = increment;
			RoundToValue = roundToValue;
			ImageName = btnImage;
			ResourceGetter = getResource;
			tag = id;
		}

		override public String ToString()
		{
			// Appends the description to the default type-name text.
			return base.ToString() + " Description: " + Description;
		}
	}
}
