/*
 * Builds a Windows Forms control for choosing an order spread: a combo picks the spread type
 * (none, plan or manual), and a numeric field with a split-button menu sets the manual value and
 * its measure (ticks, basis points or price). The chosen measure lives in spreadMeasure, and
 * ApplyMeasureSettings reconfigures the numeric's step, bounds, precision, default, image and
 * tooltip for it. GetSpread turns the combo and numeric into a ManualSpread. Properties and
 * SetProperties save and restore the combo index, the value and the measure. UpdateControls lays
 * out one or two rows and raises UpdateRequested, and CompactSpreadControl overrides it with
 * wider, taller rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Instruments2;
using Controls2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using __n4d80dd8dc7a3ceea6b23e7e1;
using Core2;
using Bindings2;
using PriceCalculator = Pricing.PriceCalculator;


namespace OrderEntry2
{

	public partial class SpreadControl : UserControl, IPasswordEntry, ITerminalAwareControl
	{
		/// <summary>
		/// The setter only stores the instrument, so ApplyMeasureSettings must be called afterwards
		/// for the tick step to follow the instrument's offset mode.
		/// </summary>
		public Instrument Instrument
		{
			get { return instrument; }
			set { instrument = value; }
		}

		/// <summary>
		/// Raised at the end of each UpdateControls layout pass, so a host can re-layout around the
		/// new height.
		/// </summary>
		public event Action UpdateRequested;

		public SpreadControl()
		{
			// Keys are the localized menu captions, so two measures sharing a translation would
			// make Add throw.
			Dictionary<string, object> spreadTypeMap = new Dictionary<string, object>();
			spreadTypeMap.Add(Localizer.GetString("controls.SpreadControl.SpreadMeasure.Ticks"), ManualSpread.SpreadMeasure.Ticks);
			spreadTypeMap.Add(Localizer.GetString("controls.SpreadControl.SpreadMeasure.BasisPoints"), ManualSpread.SpreadMeasure.BasisPoints);
			spreadTypeMap.Add(Localizer.GetString("controls.SpreadControl.SpreadMeasure.Price"), ManualSpread.SpreadMeasure.Price);
			spreadLabel = new AdvancedLabel();
			spreadLabel.ShowToolTip = false;
			spreadValueLabel = new AdvancedLabel();
			spreadValueLabel.ShowToolTip = false;
			spreadCombo = new AdvancedComboBox();
			spreadCombo.SelectedIndexChanged += new EventHandler(_cbSpreadMeasure_SelectedIndexChanged);
			spreadNumeric = new AdvancedNumericGroup();
			spreadNumeric.GetDropDownSplitButton().DontDrawAutoExpandArrow = true;
			spreadNumeric.SetMenuButtonVisible(true);
			spreadNumeric.CreateSplitButtonMenu(spreadTypeMap, "");
			spreadNumeric.AddSplitButtonMenuItemClickHandler(new EventHandler(spreadMeasurement_Click));
			this.Controls.Add(spreadLabel);
			this.Controls.Add(spreadValueLabel);
			this.Controls.Add(spreadCombo);
			this.Controls.Add(spreadNumeric);
			// Localize fills the combo before UpdateControls runs, because UpdateControls casts
			// the selected item and needs one to exist.
			Localize();
			UpdateControls();
			ApplyMeasureSettings();
			ThemeChanged();
		}

		public ManualSpread GetSpread()
		{
			// In currency offset mode, ticks are entered in tenths, so the value is scaled back to
			// whole units; for example, an entry of 2.5 becomes 25.
			bool isCurrencyTicks = Instrument != null && PriceCalculator.GetOffsetMode(Instrument) == OffsetModeView.Currency && spreadMeasure == ManualSpread.SpreadMeasure.Ticks;
			double spreadVal = Convert.ToDouble(spreadNumeric.GetValue());
			if (isCurrencyTicks)
				spreadVal *= 10;
			// Throws if the combo has no selection.
			return new ManualSpread((ManualSpread.SpreadType)(spreadCombo.SelectedItem as Utils.ComboItem).value, spreadMeasure, spreadVal);
		}

		public void ThemeChanged()
		{
			SetSpreadMeasureImage();
			spreadNumeric.GetNumeric().ThemeChanged();
		}

		public void Localize()
		{
			this.spreadLabel.Text = Localizer.GetString("controls.SpreadControl.Spread");
			this.spreadValueLabel.Text = Localizer.GetString("controls.SpreadControl.SpreadValue");
			SetToolTips();
			// Only items tagged with a SpreadMeasure are retitled, using the same resource key
			// prefix as the constructor map.
			if (spreadNumeric.GetDropDownSplitButton().DropDownItems != null && spreadNumeric.GetDropDownSplitButton().DropDownItems.Count > 0)
			{
				foreach (ToolStripItem item in spreadNumeric.GetDropDownSplitButton().DropDownItems)
				{
					if (item.Tag is ManualSpread.SpreadMeasure)
					{
						item.Text = Localizer.GetString("controls.SpreadControl.SpreadMeasure." + ((ManualSpread.SpreadMeasure)item.Tag).ToString());
					}
				}
			}
			// Rebuilding the combo keeps the previous selection when that type still exists.
			InitSpreadTypeCombo();
		}

		protected override void Dispose(bool disposing)
		{
			// A new delegate can remove the handler because delegates for the same instance method
			// compare equal.
			spreadNumeric.RemoveSplitButtonMenuItemClickHandler(new EventHandler(spreadMeasurement_Click));
			base.Dispose(disposing);
		}

		public void SetProperties(ArrayList properties)
		{
			try
			{
				// Order matters: the measure is restored before the value, because
				// ApplyMeasureSettings resets the numeric to its minimum and would overwrite a
				// value set earlier.
				PropertyItem pi = PropertyItem.GetProperty(properties, "Spread");
				int buyIndex = -1;
				if (pi != null && pi.GetValue() is int && spreadCombo != null)
				{
					buyIndex = (int)pi.GetValue();
					spreadCombo.SelectedIndex = buyIndex;
				}

				pi = PropertyItem.GetProperty(properties, "property.SpreadType");
				if (pi != null && pi.GetValue() is int && spreadNumeric != null)
				{
					int type = (int)pi.GetValue();
					spreadMeasure = (ManualSpread.SpreadMeasure)type;
					ApplyMeasureSettings();
				}

				pi = PropertyItem.GetProperty(properties, "SpreadValue");
				if (pi != null && spreadNumeric != null)
				{
					// Properties stores the value as a boxed double, so it is unboxed as a double
					// first; any other boxed type throws into the catch below.
					decimal buyOffset = (decimal)(double)pi.GetValue();
					spreadNumeric.GetNumeric().Value = buyOffset;
				}

			}
			catch (Exception exc)
			{
				Utils.HandleException(exc, "SpreadControl::Properties");
			}
		}

		public ArrayList Properties
		{
			get
			{
				ArrayList props = new ArrayList();
				try
				{
					// The names match the keys that SetProperties reads back.
					if (spreadCombo != null && spreadCombo.SelectedItem != null)
						props.Add(new PropertyItem("Spread", spreadCombo.SelectedIndex, 0, "property.hidden"));

					if (spreadNumeric != null)
						props.Add(new PropertyItem("SpreadValue", Convert.ToDouble(spreadNumeric.GetValue()), 1, "property.hidden"));

					props.Add(new PropertyItem("property.SpreadType", (int)spreadMeasure, 0, "property.hidden"));
					return props;
				}
				catch (Exception exc)
				{
					Utils.HandleException(exc, "SpreadControl::Properties");
					return props;
				}
			}
		}

		private void _cbSpreadMeasure_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only Manual shows the value row, and UpdateControls then resizes the control to one
			// or two rows.
			if ((ManualSpread.SpreadType)((Utils.ComboItem)spreadCombo.SelectedItem).value == ManualSpread.SpreadType.Manual)
			{
				spreadNumeric.Visible = true;
				spreadValueLabel.Visible = true;
			}
			else
			{
				spreadNumeric.Visible = false;
				spreadValueLabel.Visible = false;
			}
			UpdateControls();
		}

		private void spreadMeasurement_Click(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem)
			{
				ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
				// A menu item without a measure tag falls back to Ticks.
				spreadMeasure = menuItem.Tag is ManualSpread.SpreadMeasure ? (ManualSpread.SpreadMeasure)menuItem.Tag : ManualSpread.SpreadMeasure.Ticks;
				ApplyMeasureSettings();
			}
		}

		private void SetToolTips()
		{
			Controls2.ToolTipManager.Current2().SetToolTip(spreadCombo, Localizer.GetString("controls.SpreadControl.SpreadValue.ToolTip"), false, false);

			SetSpreadMeasureText();
		}

		private void SetSpreadMeasureText()
		{
			Controls2.ToolTipManager.Current2().SetToolTip(spreadNumeric.GetNumeric(), Localizer.GetString("controls.SpreadControl.SpreadMeasure." + spreadMeasure.ToString()), false, false);
			spreadNumeric.GetDropDownSplitButton().Tooltip = Localizer.GetString("controls.SpreadControl.SpreadMeasure." + spreadMeasure.ToString());
		}

		public void ApplyMeasureSettings()
		{
			bool isCurrencyTicks;
			switch (spreadMeasure)
			{
				case ManualSpread.SpreadMeasure.Price:
				case ManualSpread.SpreadMeasure.BasisPoints:
					// Price and basis points share one step. With a DefaultPrecision of 4, the
					// step, minimum and starting value are all 0.0001, shown with four decimals.
					spreadNumeric.SetIncrement((decimal)Math.Pow(10, -InstrumentFormatter.DefaultPrecision));
					spreadNumeric.SetMaximumValue(9999999999.0M);
					spreadNumeric.SetDecimalPlaces(InstrumentFormatter.DefaultPrecision);
					spreadNumeric.SetMinimumValue((decimal)Math.Pow(10, -InstrumentFormatter.DefaultPrecision));
					spreadNumeric.SetValue((decimal)Math.Pow(10, -InstrumentFormatter.DefaultPrecision));
					break;
				default:
					// Currency-mode instruments get tenths of a tick, with a step, minimum and
					// start of 0.1 and one decimal; others use whole ticks starting at 1.
					// GetSpread multiplies the tenths by ten.
					isCurrencyTicks = Instrument != null && PriceCalculator.GetOffsetMode(Instrument) == OffsetModeView.Currency;
					spreadNumeric.SetIncrement(isCurrencyTicks ? 0.1M : Decimal.One);
					spreadNumeric.SetMaximumValue(9999999999.0M);
					spreadNumeric.SetDecimalPlaces(isCurrencyTicks ? 1 : 0);
					spreadNumeric.SetMinimumValue(isCurrencyTicks ? 0.1M : Decimal.One);
					spreadNumeric.SetValue(isCurrencyTicks ? 0.1M : Decimal.One);
					break;
			}
			// Writes the group's decimal value back into the inner numeric after the bounds and
			// precision change.
			AdvancedNumeric.SetNumericValue(spreadNumeric.GetNumeric(), spreadNumeric.GetDecimalValue());
			SetSpreadMeasureImage();
			SetSpreadMeasureText();
		}

		private void InitSpreadTypeCombo()
		{
			// While this flag is set, UpdateControls returns early, so clearing and refilling the
			// items causes no layout pass.
			isRefilling = true;
			ManualSpread.SpreadType oldType;
			if (spreadCombo != null && spreadCombo.SelectedItem != null)
				oldType = (ManualSpread.SpreadType)(spreadCombo.SelectedItem as Utils.ComboItem).value;
			else
				oldType = ManualSpread.SpreadType.None;

			if (spreadCombo != null)
				spreadCombo.Items.Clear();

			if (spreadCombo != null)
				spreadCombo.Items.Add(new Utils.ComboItem(Localizer.GetString("controls.SpreadControl.SpreadType.NoSpread"), ManualSpread.SpreadType.None));
			if (spreadCombo != null)
				spreadCombo.Items.Add(new Utils.ComboItem(Localizer.GetString("controls.SpreadControl.SpreadType.UserSpread"), ManualSpread.SpreadType.Plan));
			if (spreadCombo != null)
				spreadCombo.Items.Add(new Utils.ComboItem(Localizer.GetString("controls.SpreadControl.SpreadValue"), ManualSpread.SpreadType.Manual));
			// If the old type can't be selected, the first item (no spread) is chosen.
			if (spreadCombo != null && !ComboBoxHelper.SelectValue(spreadCombo, oldType))
			{
				if (spreadCombo.Items.Count > 0)
					spreadCombo.SelectedIndex = 0;
			}
			isRefilling = false;
		}

		public virtual void UpdateControls()
		{
			if (isRefilling)
				return;

			int width = 100;
			int width2 = 200;
			int height = 21;
			int charSpace = 10;
			int x1 = 0, y1 = 0;
			int x2 = 100, y2 = 0;

			// Manual needs two rows: each row is 21 plus 10 spacing, so the height is 62 for
			// Manual and 31 otherwise.
			int lineCount = (ManualSpread.SpreadType)(spreadCombo.SelectedItem as Utils.ComboItem).value == ManualSpread.SpreadType.Manual ? 2 : 1;

			// The width is fixed at 300 (100 for the label plus 200 for the field).
			MinimumSize = MaximumSize = new System.Drawing.Size(width + width2, (height + charSpace) * lineCount);
			Height = (height + charSpace) * lineCount;

			spreadLabel.Bounds = new Rectangle(x1, y1, width, height);
			spreadValueLabel.Bounds = new Rectangle(x1, 30, width, height);
			spreadCombo.Bounds = new Rectangle(x2, y2, width2, height);
			spreadNumeric.Bounds = new Rectangle(x2, 30, width2, height);

			RaiseNeedUpdateControls();
		}

		protected void RaiseNeedUpdateControls()
		{
			// The null check skips raising the event when nothing is subscribed.
			if (UpdateRequested != null)
				UpdateRequested();
		}

		private void SetSpreadMeasureImage()
		{
			string img = "";

			// Unknown measures fall through to the ticks image; for example, Ticks loads
			// "components.numeric.spread.ticks.1_toolbar_split_button.png".
			switch (spreadMeasure)
			{
				case ManualSpread.SpreadMeasure.Price:
					img = "price";
					break;

				case ManualSpread.SpreadMeasure.BasisPoints:
					img = "basic_points";
					break;

				case ManualSpread.SpreadMeasure.Ticks:
				default:
					img = "ticks";
					break;
			}

			Image splitImg = AppContext2.Current2().ThemeColors.GetBitmap(string.Format("components.numeric.spread.{0}.1_toolbar_split_button.png", img), false);
			this.spreadNumeric.GetDropDownSplitButton().Image = splitImg;
		}
	}

	/// <summary>
	/// Variant with 165-pixel labels and 25-pixel rows. The second row starts at 33, and the size
	/// limit is 58 for Manual (25 × 2 + 8) and 25 otherwise.
	/// </summary>
	public class CompactSpreadControl : SpreadControl
	{
		public CompactSpreadControl() : base()
		{ }

		public override void UpdateControls()
		{
			if (isRefilling)
				return;

			int width = 165;
			int width2 = 200;
			int height = 25;
			int charSpace = 8;
			int x1 = 0, y1 = 0;
			int x2 = 165, y2 = 0;
			int y3 = 33;

			int height_all = (ManualSpread.SpreadType)(spreadCombo.SelectedItem as Utils.ComboItem).value == ManualSpread.SpreadType.Manual ? height * 2 + charSpace : height;

			MinimumSize = MaximumSize = new System.Drawing.Size(width + width2, height_all);
			Height = height;

			spreadLabel.Bounds = new Rectangle(x1, y1, width, height);
			spreadValueLabel.Bounds = new Rectangle(x1, y3, width, height);
			spreadCombo.Bounds = new Rectangle(x2, y2, width2, height);
			spreadNumeric.Bounds = new Rectangle(x2, y3, width2, height);

			RaiseNeedUpdateControls();
			isRefilling = false;
		}
	}
}
