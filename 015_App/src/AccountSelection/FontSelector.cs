/*
 * Lets the user choose a font family, size and bold flag, and exposes the result as SelectedFont.
 * The installed families are read once into a static list shared by every instance, optionally
 * after a General entry that stands for no font. The setter pushes a font into the controls while
 * the settingFont flag mutes Selection_Changed. Each user change instead rebuilds the font in that
 * handler. Both paths raise ValueChanged, which FontValueChanged subscribes to atomically.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Resources;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;

using ITheme = Resources.IThemeable;
namespace AccountSelection
{
	[Controls2.ScreenName("FontSelector")]
	public partial class FontSelector : UserControl, ITheme, CellBase
	{
		#region vars

		static ArrayListCustom fonts;

		public string Guid
		{
			get { return guid; }
		}

		private Font font;
		private bool settingFont;
		public Font SelectedFont
		{
			set
			{
				settingFont = true;
				if (value != null)
				{
					SetControlsEnabled(true);
					Bindings2.ComboBoxHelper.SelectValue(fontComboBox, value.FontFamily.Name);
					boldButton.Checked = (value.Bold) ? true : false;
					// The size box shows the size rounded with Math.Round's default to-even rule,
					// e.g. 10.6 shows 11 and 10.5 shows 10. The stored font keeps its exact size.
					AdvancedNumeric.SetNumericValue(fontSizeNumeric, (decimal)System.Math.Round((double)value.Size));
				}
				else
				{
					Bindings2.ComboBoxHelper.SelectValue(fontComboBox, null);
					SetControlsEnabled(false);
				}

				// Setting the combo, bold and size above fires Selection_Changed, which is ignored
				// while settingFont is set. Assigning last keeps the exact object that was passed in.
				settingFont = false;
				font = value;
				if (ValueChanged != null)
					ValueChanged(this, null);
			}
			get { return font; }
		}

		#endregion

		static FontSelector()
		{
			InstalledFontCollection installedFontCollection = new InstalledFontCollection();
			fonts = new ArrayListCustom();
			foreach (FontFamily fnt in installedFontCollection.Families)
			{
				if (fnt != null)
				{
					fonts.Add(new ComboItem(fnt.Name, new FontView(fnt)));
				}
			}
		}
		
		public FontSelector(bool UseGeneral = false)
		{
			guid = GuidFactory.NewGuid();
			InitializeComponent();
			//initialize "General" in the combo box properly
			if (UseGeneral)
				this.fontComboBox.Items.Add(new ComboItem("General", null));

			// Installed families follow the optional General item, whose null value
			// Selection_Changed treats as no font.
			this.fontComboBox.Items.AddRange(fonts);
			
		}

		void Selection_Changed(object sender, EventArgs e)
		{
			if (settingFont)
				return;
			// Any exception from building the font or from ValueChanged handlers is swallowed. A
			// failed Font constructor leaves font at its previous value and skips ValueChanged.
			try
			{
				// With nothing selected, the font is left unchanged, but ValueChanged still fires
				// below.
				if ((ComboItem)(fontComboBox.SelectedItem) != null)
				{
					if (((ComboItem)(fontComboBox.SelectedItem)).value == null)
					{ //combo box was initialized to null (shows general in name via ToString()
						font = null; //by default general value should be null
						SetControlsEnabled(false);
					}
					else
					{
						SetControlsEnabled(true);
						// The rebuilt font is only Bold or Regular and keeps the current font's
						// unit, or pixels when there is none.
						font = new Font(((FontView)((ComboItem)(fontComboBox.SelectedItem)).value).Family, (float)fontSizeNumeric.Value,
							(boldButton.Checked) ? FontStyle.Bold : FontStyle.Regular, (font != null) ? font.Unit : GraphicsUnit.Pixel);
					}
				}
				if (ValueChanged != null)
					ValueChanged(this, null);
			}
			catch
			{ }
		}
		void SetControlsEnabled(bool enabled)
		{
			boldButton.Enabled = enabled;
			fontSizeNumeric.Enabled = enabled;
		}

		#region ITheme & ILocalize

		public void ThemeChanged()
		{
			// Theming is forwarded only to the NumericControl that wraps the size box.
			fontSizeInput.ThemeChanged();
		}

		#endregion



		public event EventHandler FontValueChanged
		{
			add
			{
				var comparand = this.ValueChanged;
				for (var oldComparand = comparand; ; oldComparand = comparand)
				{
					// Retries until the combined delegate is stored without another thread
					// changing the field in between.
					var target = (EventHandler)Delegate.Combine(oldComparand, value);
					if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ValueChanged, target, oldComparand) == (object)oldComparand)
						break;
					comparand = this.ValueChanged;
				}
			}
			remove
			{
				var comparand = this.ValueChanged;
				for (var oldComparand = comparand; ; oldComparand = comparand)
				{
					var source = (EventHandler)Delegate.Remove(oldComparand, value);
					if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ValueChanged, source, oldComparand) == (object)oldComparand)
						break;
					comparand = this.ValueChanged;
				}
			}
		}

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontSelector));
			this.fontComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
			this.fontSizeNumeric = new AdvancedNumeric();
			this.boldButton = new AdvancedButton();

			this.Controls.Add(this.boldButton);
			this.Controls.Add(this.fontSizeNumeric);
			this.Controls.Add(this.fontComboBox);
			this.SuspendLayout();

			this.fontComboBox.Size = new System.Drawing.Size(98, 25);
			this.fontComboBox.Location = new System.Drawing.Point(0, 0);
			this.fontComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			this.fontComboBox.AutoComplete = true;
			this.fontComboBox.SelectedValueChanged += new System.EventHandler(this.Selection_Changed);

			this.fontSizeNumeric.Size = new System.Drawing.Size(47, 21);
			this.fontSizeNumeric.Location = new System.Drawing.Point(102, 0);
			this.fontSizeNumeric.ValueChanged += new System.EventHandler(this.Selection_Changed);
			this.fontSizeNumeric.Increment = 1;
			this.fontSizeNumeric.Maximum = 32;
			this.fontSizeNumeric.Value = 11;
			this.fontSizeNumeric.Minimum = 6;

			this.boldButton.Size = new System.Drawing.Size(47, 25);
			this.boldButton.Location = new System.Drawing.Point(153, 0);
			this.boldButton.Text = "B";
			this.boldButton.Style = AdvancedButtonStyle.GroupButton;
			this.boldButton.AutoCheckOnClick = true;
			this.boldButton.CheckedChanged += new System.EventHandler(this.Selection_Changed);

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			fontSizeInput = new AdvancedControls.NumericControl(this.fontSizeNumeric);
			this.Name = "FontSelector";
			this.Controls.Add(this.boldButton);
			this.Controls.Add(this.fontSizeInput);
			this.Controls.Add(this.fontComboBox);
			this.Size = new System.Drawing.Size(200, 25);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
