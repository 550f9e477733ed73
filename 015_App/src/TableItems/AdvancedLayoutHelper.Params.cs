using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ChartStyles;

namespace TableItems
{
	/// <summary>
	/// The parameter editors of the order panels: one row a visible parameter of the order type (its caption and an
	/// editor fitting its value - a check box for a switch, a number box for a number, a list for a parameter with
	/// variants, a text box otherwise), each editor tagged with its parameter (AutoRowLayout). An edit writes the
	/// value back to the parameter and tells the panel (onChanged); a parameter others depend on rebuilds the list.
	/// </summary>
	public static partial class AdvancedLayoutHelper
	{
		private const string CaptionPrefix = "paramCaption:";

		public static void UpdateValueListControl(AdvancedControls.AdvancedScrollablePanel panel, ArrayList properties, Action rebuild, Action<PropertyItem> onChanged,
			bool readOnly, bool fitWidth, bool compact, int width, OrderEntry.AdvancedPanelSettings settings, int leftMargin, int rowGap)
		{
			if (panel == null)
				return;
			Control.ControlCollection controls = panel.GetControls();
			for (int i = controls.Count - 1; i >= 0; i--)
			{
				// Only the editors and captions built here go (a host's own controls in the panel stay).
				if (controls[i].Tag is AutoRowLayout || (controls[i].Tag is string && controls[i].Name.StartsWith(CaptionPrefix)))
				{
					Control old = controls[i];
					controls.RemoveAt(i);
					old.Dispose();
				}
			}
			if (properties == null)
				return;

			bool showLabels = settings == null || settings.ShowLabels;
			int rowHeight = settings != null && settings.ControlHeight > 0 ? settings.ControlHeight : (settings != null && settings.RowHeight > 0 ? settings.RowHeight : 21);
			int labelWidth = settings != null && settings.LeftControlWidth > 0 ? settings.LeftControlWidth : 100;
			int panelWidth = width > 0 ? width : panel.ClientSize.Width;
			int editorWidth = settings != null && settings.RightControlWidth > 0 ? settings.RightControlWidth : Math.Max(40, panelWidth - leftMargin - (showLabels ? labelWidth : 0));
			int y = 0;
			foreach (object item in properties)
			{
				PropertyItem property = item as PropertyItem;
				// The rows the order entry makes room for (OrderTypeBase.CountVisibleProperties): a
				// parameter moved to the hidden group or disabled gets none.
				if (property == null || property.IsHidden || property.Group == "property.hidden" || !property.EnabledWhenTrue)
					continue;
				int x = leftMargin;
				if (showLabels)
				{
					var label = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel
					{
						Text = property.GetDisplayName(),
						Tag = property.Name,
						Name = CaptionPrefix + property.Name,
						Bounds = new Rectangle(x, y, labelWidth, rowHeight),
						TextAlign = ContentAlignment.MiddleLeft
					};
					controls.Add(label);
					x += labelWidth;
				}
				Control editor = CreateEditor(property, readOnly, rebuild, onChanged);
				editor.Tag = new AutoRowLayout(property);
				editor.Bounds = new Rectangle(x, y, editorWidth, rowHeight);
				controls.Add(editor);
				y += rowHeight + rowGap;
			}
		}

		/// <summary>Runs the panel's fill with its layout suspended, so it is drawn once when the fill is done.</summary>
		public static void FreezeRefreshList(Control panel, Action fill)
		{
			if (panel == null)
			{
				fill?.Invoke();
				return;
			}
			panel.SuspendLayout();
			try
			{
				fill?.Invoke();
			}
			finally
			{
				panel.ResumeLayout(true);
			}
		}

		/// <summary>Shows the parameter's value in its editor (nothing without an editor).</summary>
		public static void SetMainControlValue(PropertyItem property, Control editor)
		{
			if (property == null || editor == null)
				return;
			object value = property.Value;
			if (editor is CheckBox check)
			{
				check.Checked = value is bool b && b;
			}
			else if (editor is NumericUpDown numeric)
			{
				decimal number;
				if (TryGetNumber(value, out number))
					numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, number));
			}
			else if (editor is ComboBox combo)
			{
				combo.SelectedItem = value;
				if (combo.SelectedItem == null && value != null)
					combo.Text = value.ToString();
			}
			else
			{
				editor.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
			}
		}

		private static Control CreateEditor(PropertyItem property, bool readOnly, Action rebuild, Action<PropertyItem> onChanged)
		{
			object value = property.Value;
			Action changed = () =>
			{
				onChanged?.Invoke(property);
				if (property.DependentNames != null && property.DependentNames.Count > 0)
					rebuild?.Invoke();
			};
			decimal number;
			Control editor;
			if (value is bool flag)
			{
				var check = new CheckBox { Checked = flag };
				check.CheckedChanged += (s, e) => { property.Value = check.Checked; changed(); };
				editor = check;
			}
			// A number's Items are its editor's options (a price's), not choices: it keeps its number box.
			else if ((property.Variants != null && property.Variants.Length > 0) || (property.Items != null && property.Items.Length > 0 && !TryGetNumber(value, out number)))
			{
				var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
				if (property.Items != null && property.Items.Length > 0)
					combo.Items.AddRange(property.Items);
				else
					combo.Items.AddRange(property.Variants);
				combo.SelectedItem = value;
				combo.SelectedIndexChanged += (s, e) => { property.Value = combo.SelectedItem; changed(); };
				editor = combo;
			}
			else if (TryGetNumber(value, out number))
			{
				var numeric = new NumericUpDown
				{
					DecimalPlaces = Math.Max(0, Math.Min(10, property.DecimalPlaces)),
					Minimum = property.MinValue < property.MaxValue ? ToDecimal(property.MinValue) : decimal.MinValue,
					Maximum = property.MinValue < property.MaxValue ? ToDecimal(property.MaxValue) : decimal.MaxValue,
					Increment = property.Increment > 0 ? ToDecimal(property.Increment) : 1m
				};
				numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, number));
				Type valueType = value.GetType();
				numeric.ValueChanged += (s, e) => { property.Value = Convert.ChangeType(numeric.Value, valueType, CultureInfo.InvariantCulture); changed(); };
				editor = numeric;
			}
			else
			{
				var text = new TextBox { Text = Convert.ToString(value, CultureInfo.CurrentCulture) };
				text.Validated += (s, e) => { property.Value = text.Text; changed(); };
				editor = text;
			}
			editor.Enabled = !readOnly && !property.IsReadOnly;
			editor.Name = property.Name;
			return editor;
		}

		private static bool TryGetNumber(object value, out decimal number)
		{
			number = 0m;
			if (value is double || value is float || value is int || value is long || value is decimal || value is short)
			{
				try
				{
					number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
					return true;
				}
				catch (OverflowException)
				{
					return false;
				}
			}
			return false;
		}

		private static decimal ToDecimal(double value)
		{
			if (double.IsNaN(value) || value >= (double)decimal.MaxValue)
				return decimal.MaxValue;
			if (value <= (double)decimal.MinValue)
				return decimal.MinValue;
			return (decimal)value;
		}
	}
}
