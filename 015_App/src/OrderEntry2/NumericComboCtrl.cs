/*
 * Combines a numeric entry box with a drop-down button whose menu offers preset amounts, with the
 * button kept as a 25-pixel column to the right of the box. When an instrument is set, the menu
 * lists the instrument's selected default lots, then amounts recorded per instrument id, then an
 * optional Edit item that opens the types manager. With no instrument, the menu comes from a
 * history queue per instrument type, topped up with steps from a minimum by lot size. Choosing an
 * item writes its tagged amount into the numeric box. A change to the alert settings rebuilds the
 * menu from the stored instrument, minimum and lot size, and theme changes reload the border pens
 * shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading;
using LorbeVik.Cache.Instruments;
using Core2;
using Controls2;
using Instruments2;
using InstrumentData;
using Resources;
using Screens;

namespace OrderEntry2
{
	using InstrumentDefaults = global::InstrumentDefaults.InstrumentTypeDefaults;

	public partial class NumericComboCtrl : UserControl, IThemeable
	{
		/// <summary>
		/// Read only by CollectDefaultLots; when true, the instrument's default lots are left out
		/// of the menu.
		/// </summary>
		public bool UseCustomLots
		{
			get
			{
				return airz;
			}
			set
			{
				airz = value;
			}
		}

		public Font TextFont
		{
			get
			{
				return ((Control)aiso).Font;
			}
			set
			{
			}
		}

		public string ControlName
		{
			set
			{
				((Control)aiso).Name = value;
			}
		}

		public Color AccentColor
		{
			get
			{
				return aisa;
			}
			set
			{
				if (aisa != value)
				{
					aisa = value;
					((Control)aiso).Refresh();
				}
			}
		}

		public Color CustomForeColor
		{
			get
			{
				return aiso.CustomForeColor;
			}
			set
			{
				aiso.CustomForeColor = value;
			}
		}

		public int RecentValueCount
		{
			get
			{
				return aisg;
			}
			set
			{
				aisg = value;
			}
		}

		public int DecimalPlaces
		{
			get
			{
				return aiso.DecimalPlaces;
			}
			set
			{
				aiso.DecimalPlaces = value;
			}
		}

		public decimal Increment
		{
			get
			{
				return aiso.Increment;
			}
			set
			{
				aiso.Increment = value;
			}
		}

		public decimal Minimum
		{
			get
			{
				return aiso.Minimum;
			}
			set
			{
				aiso.Minimum = value;
			}
		}

		public decimal Maximum
		{
			get
			{
				return aiso.Maximum;
			}
			set
			{
				aiso.Maximum = value;
			}
		}

		public decimal RoundToValue
		{
			get
			{
				return aiso.RoundToValue;
			}
			set
			{
				aiso.RoundToValue = value;
			}
		}

		/// <summary>
		/// Out-of-range values are clamped rather than rejected, e.g. with Maximum 100, setting 150
		/// stores 100.
		/// </summary>
		public decimal NumericValue
		{
			get
			{
				return ((NumericUpDown)aiso).Value;
			}
			set
			{
				if (value > aiso.Maximum)
				{
					((NumericUpDown)aiso).Value = aiso.Maximum;
				}
				else if (value < aiso.Minimum)
				{
					((NumericUpDown)aiso).Value = aiso.Minimum;
				}
				else
				{
					((NumericUpDown)aiso).Value = value;
				}
			}
		}

		public AdvancedNumeric GetNumericControl()
		{
			return aiso;
		}

		public event EventHandler ValueChanged;

		public decimal AltIncrement
		{
			get
			{
				return aiso.AltInc;
			}
			set
			{
				aiso.AltInc = value;
			}
		}

		public decimal CtrlIncrement
		{
			get
			{
				return aiso.CtrlInc;
			}
			set
			{
				aiso.CtrlInc = value;
			}
		}

		/// <summary>
		/// Serializes each history queue as a pipe-joined string keyed "AmountValues_" plus the
		/// instrument type, e.g. a queue holding 1, 2 and 5 becomes "1|2|5"; on any exception the
		/// items built so far are returned after logging.
		/// </summary>
		public ArrayList HiddenAmountProperties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				try
				{
					foreach (InstrumentTypeEnum key in aisb.Keys)
					{
						if (aisb.ContainsKey(key))
						{
							decimal[] array = aisb[key].ToArray();
							string text = "";
							for (int i = 0; i < array.Length; i++)
							{
								text = text + array[i].ToString() + "|";
							}
							text = text.TrimEnd('|');
							arrayList.Add(new PropertyItem("AmountValues_" + key.ToString(), text, 3, "property.hidden"));
						}
					}
					return arrayList;
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
					return arrayList;
				}
			}
		}

		/// <summary>
		/// True only when the flag is set and the localizer does not hide the
		/// "NumericComboCtrl.Edit" key, so either one can suppress the Edit menu item.
		/// </summary>
		public bool ShowEditMenu
		{
			get
			{
				if (aish)
				{
					return !Localizer.IsHidden("NumericComboCtrl.Edit");
				}
				return false;
			}
			set
			{
				aish = value;
			}
		}

		/// <summary>
		/// These pens are static, so they are shared by every instance and replaced together by
		/// LoadBrushes on a theme change.
		/// </summary>
		protected static Pen DisabledBorderPen
		{
			get
			{
				return aisi;
			}
			private set
			{
				aisi = value;
			}
		}

		protected static Pen ErrorBorderPen
		{
			get
			{
				return aisj;
			}
			private set
			{
				aisj = value;
			}
		}

		protected static Pen HoverBorderPen
		{
			get
			{
				return aisk;
			}
			private set
			{
				aisk = value;
			}
		}

		protected static Pen DefaultBorderPen
		{
			get
			{
				return aisl;
			}
			private set
			{
				aisl = value;
			}
		}

		protected static Pen FocusedBorderPen
		{
			get
			{
				return aism;
			}
			private set
			{
				aism = value;
			}
		}

		public NumericComboCtrl()
		{
			aisa = Color.Empty;
			aisb = new Dictionary<InstrumentTypeEnum, Queue<decimal>>();
			aisg = 5;
			aish = true;
			InitializeComponent();
			TextFont = AppContext2.Instance.GetFonts().GetControlFont();
			DoubleBuffered = true;
			((NumericUpDown)aiso).ValueChanged += OnNumericValueChanged;
			aiso.StateChanged += Numeric_StateChanged;
			// The button is narrowed to the same 25 pixels that UpdateControls reserves on the
			// right edge.
			aisq.AutoExpandOnClick = true;
			aisq.ShowSubItems = true;
			aisq.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			((Control)aisq).Width = 25;
			((Control)aisq).MouseEnter += Numeric_StateChanged;
			((Control)aisq).MouseLeave += Numeric_StateChanged;
			aisb = new Dictionary<InstrumentTypeEnum, Queue<decimal>>();
			aisb[InstrumentTypeEnum.UNKNOWN] = new Queue<decimal>();
			aisc = new Dictionary<string, RecentValueList<decimal>>();
			// With no instrument, a minimum of 1 and a lot size of 1, the default RecentValueCount
			// of 5 gives a starting menu of 1 to 5.
			SetInstrument(null, decimal.One, decimal.One);
			if (!AdvancedForm.myDesignMode)
			{
				// This subscription is removed in Dispose; it is skipped in design mode, where the
				// application session is not used.
				AppContext.Instance.GetSession().AlertSettings.SettingsChanged += OnInstrumentDefaultsRefreshed;
			}
			ThemeChanged();
		}

		protected virtual void Numeric_StateChanged(object sender, EventArgs e)
		{
			UpdateButtonBorder(aisq);
		}

		/// <summary>
		/// States are checked in priority order: a pressed button uses the hover pen, then a
		/// disabled box, error text, focus and hover decide, and the default pen is used otherwise.
		/// </summary>
		protected void UpdateButtonBorder(AdvancedButton button)
		{
			if (button.MainButtonState == AdvancedButtonState.Pressed)
			{
				button.CustomBorderPen = HoverBorderPen;
			}
			else if (!((Control)aiso).Enabled)
			{
				button.CustomBorderPen = DisabledBorderPen;
			}
			else if (!string.IsNullOrEmpty(aiso.ErrorText))
			{
				button.CustomBorderPen = ErrorBorderPen;
			}
			else if (aiso.IsFocused)
			{
				button.CustomBorderPen = FocusedBorderPen;
			}
			else if (aiso.IsHovered)
			{
				button.CustomBorderPen = HoverBorderPen;
			}
			else
			{
				button.CustomBorderPen = DefaultBorderPen;
			}
			((Control)button).Refresh();
		}

		static NumericComboCtrl()
		{
			LoadBrushes();
			// Registers LoadBrushes with the theme manager so the shared pens follow later theme
			// switches.
			ThemeManager.Instance.AddThemeChangedHandler(new Action(LoadBrushes), true);
		}

		private void OnInstrumentDefaultsRefreshed()
		{
			// Replays the last arguments, though aise and aisf are only refreshed by calls with a
			// null instrument.
			SetInstrument(aisd, aise, aisf);
		}

		private void OnNumericValueChanged(object sender, EventArgs e)
		{
			if (this.ValueChanged != null)
			{
				this.ValueChanged(sender, e);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateControls();
			((Control)this).Refresh();
		}

		protected virtual void UpdateControls()
		{
			// Worked example: at a width of 202, the button moves to x = 177 and both the numeric
			// box and its wrapper become 177 pixels wide.
			int num = ((Control)this).Width - 25;
			((Control)aisq).Left = num;
			((Control)aisp).Size = new Size(num, ((Control)aisp).Height);
			((Control)aiso).Size = new Size(num, ((Control)aiso).Height);
		}

		/// <summary>
		/// Amounts are stored in lots: when quantities are not shown in lots, the value is divided
		/// by the instrument's lot size, and BuildDropDownItems multiplies it back for display.
		/// </summary>
		public void RecordTradedAmount(decimal val)
		{
			try
			{
				if (aisd == null)
				{
					return;
				}
				string instrumentId = aisd.InstrumentId;
				if (string.IsNullOrEmpty(instrumentId))
				{
					return;
				}
				if (!aisc.ContainsKey(instrumentId))
				{
					// Each instrument id gets its own recent-value list, created with the argument
					// 3.
					aisc[instrumentId] = new RecentValueList<decimal>(3);
				}
				if (!AppContext.Instance.GetSettings().IsQuantityInLots)
				{
					val /= (decimal)aisd.LotSize;
				}
				// The menu is rebuilt only when Push reports true.
				if (aisc[instrumentId].Push(val))
				{
					SetInstrument(aisd, aise, aisf);
				}
			}
			catch (Exception arg)
			{
				Utils.LogException(arg);
			}
		}

		/// <summary>
		/// A non-null instrument only rebuilds the menu from instrument defaults and returns,
		/// leaving min and lotSize unused; the rest builds the fallback menu from the UNKNOWN
		/// type's queue.
		/// </summary>
		public void SetInstrument(Trading.Orders.IInstrument instr, decimal min, decimal lotSize)
		{
			try
			{
				aisd = instr;
				if (aisd != null)
				{
					BuildDropDownItems();
					return;
				}
				InstrumentTypeEnum key = InstrumentTypeEnum.UNKNOWN;
				if (aisd != null)
				{
					key = aisd.InstrType;
				}
				if (!aisb.ContainsKey(key))
				{
					aisb[key] = new Queue<decimal>();
				}
				Queue<decimal> queue = aisb[key];
				decimal[] array = queue.ToArray();
				// When the lot size jumps by more than 100 from the previous one, the queue is
				// cleared if it is empty or if its oldest entry fails the ratio tests against the
				// new lot size, using a 0.1 threshold.
				if (Math.Abs(aisf - lotSize) > new decimal(100))
				{
					if (array.Length == 0 || (!(lotSize < array[0]) || !(lotSize / array[0] > new decimal(1, 0, 0, isNegative: false, 1))) && (!(lotSize > array[0]) || !(array[0] / lotSize > new decimal(1, 0, 0, isNegative: false, 1))))
					{
						queue.Clear();
					}
				}
				aise = min;
				aisf = lotSize;
				// Handlers are detached before the items are cleared so the discarded items no
				// longer refer to this control.
				for (int i = 0; i < aisq.DropDownItems.Count; i++)
				{
					aisq.DropDownItems[i].Click -= OnAmountItemClick;
				}
				aisq.ClearDropDownItems();
				List<decimal> list = new List<decimal>();
				decimal[] array2 = queue.ToArray();
				// Walks the queue from its newest end, taking at most RecentValueCount entries.
				for (int num = array2.Length - 1; num >= 0; num--)
				{
					if (list.Count < aisg)
					{
						list.Add(array2[num]);
					}
				}
				if (list.Count < aisg)
				{
					// Tops the list up with min + lotSize × j for j from 0 to twice the count,
					// skipping duplicates, e.g. with min 1, lot size 10 and a count of 5 this adds
					// 1, 11, 21, 31 and 41.
					for (int j = 0; j <= 2 * aisg; j++)
					{
						decimal num2 = aise + lotSize * (decimal)j;
						if (list.Count < aisg && !list.Contains(num2))
						{
							list.Add(num2);
						}
					}
				}
				list.Sort();
				for (int k = 0; k < list.Count; k++)
				{
					ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
					toolStripMenuItem.Click += OnAmountItemClick;
					ToolStripMenuItem toolStripMenuItem2 = toolStripMenuItem;
					decimal num2 = list[k];
					toolStripMenuItem2.Text = num2.ToString("N" + aiso.DecimalPlaces);
					toolStripMenuItem.Tag = list[k];
					aisq.DropDownItems.Add(toolStripMenuItem);
				}
			}
			catch (Exception)
			{
			}
		}

		public void CloseDropDown()
		{
			aisq.ActionHideDropDown();
		}

		/// <summary>
		/// The menu order is selected default lots, a separator, recorded amounts, a separator, and
		/// Edit; if the instrument has no defaults the menu is left empty.
		/// </summary>
		public void BuildDropDownItems()
		{
			try
			{
				if (aisd == null)
				{
					return;
				}
				for (int i = 0; i < aisq.DropDownItems.Count; i++)
				{
					// Treats the last item as the Edit item, matching the layout this method
					// builds when the Edit item is shown.
					if (i == aisq.DropDownItems.Count - 1)
					{
						aisq.DropDownItems[i].Click -= OnEditItemClick;
					}
					else
					{
						aisq.DropDownItems[i].Click -= OnAmountItemClick;
					}
				}
				aisq.ClearDropDownItems();
				InstrumentDefaults instrumentDefaults = AppContext.Instance.GetSession().AlertSettings.GetInstrumentSettings(aisd);
				if (instrumentDefaults == null)
				{
					return;
				}
				List<double> list = new List<double>();
				HashSet<double> lotValues = new HashSet<double>();
				CollectDefaultLots(instrumentDefaults, list, lotValues);
				List<string> list2 = new List<string>();
				decimal num = (decimal)Math.Pow(10.0, DecimalPlaces);
				foreach (double item in list)
				{
					double num2 = item;
					if (!AppContext.Instance.GetSettings().IsQuantityInLots && aisd != null)
					{
						num2 *= aisd.LotSize;
					}
					// Truncates rather than rounds to DecimalPlaces, e.g. with 2 places 1.239
					// becomes 1.23; a lot that truncates to zero is left out of the menu.
					double tag = (double)(Math.Truncate((decimal)num2 * num) / num);
					string str = Utils.FormatAmount(num2, aisd);
					// Duplicates are detected on the formatted text, so two lots that format alike
					// appear only once.
					if (!list2.Contains(str) && tag != 0.0)
					{
						ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(str)
						{
							Tag = tag
						};
						toolStripMenuItem.Click += OnAmountItemClick;
						aisq.DropDownItems.Add(toolStripMenuItem);
						list2.Add(str);
					}
				}
				if (aisc.TryGetValue(aisd.InstrumentId, out var value) && value.Count > 0)
				{
					if (aisq.DropDownItems.Count > 0)
					{
						aisq.DropDownItems.Add(new ToolStripSeparator());
					}
					int num3 = aisq.DropDownItems.Count;
					foreach (decimal item2 in value)
					{
						decimal tag = item2;
						if (!AppContext.Instance.GetSettings().IsQuantityInLots && aisd != null)
						{
							tag *= (decimal)aisd.LotSize;
						}
						ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(tag.ToString("N" + DecimalPlaces))
						{
							Tag = tag
						};
						toolStripMenuItem.Click += OnAmountItemClick;
						// Every recorded item is inserted at the same index, so each one lands
						// before the ones added earlier, which reverses the list's enumeration
						// order.
						aisq.DropDownItems.Insert(num3, toolStripMenuItem);
					}
				}
				if (ShowEditMenu)
				{
					if (aisq.DropDownItems.Count > 0)
					{
						aisq.DropDownItems.Add(new ToolStripSeparator());
					}
					if (aisd != null)
					{
						ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem(Charting.Localization2.Translate("NumericComboCtrl.Edit"));
						toolStripMenuItem2.Click += OnEditItemClick;
						aisq.DropDownItems.Add(toolStripMenuItem2);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Adds only the lots marked Selected, skipping repeats through the set, and sorts the list
		/// ascending; nothing is added when custom lots are in use.
		/// </summary>
		private void CollectDefaultLots(InstrumentDefaults instrumentDefaults, List<double> sortedLots, HashSet<double> lotValues)
		{
			if (UseCustomLots)
			{
				return;
			}
			// The lots checked in the types manager are the defaults the menu offers.
			foreach (global::InstrumentDefaults.DefaultLot item in instrumentDefaults.DefaultLots)
			{
				if (item.Selected && !lotValues.Contains(item.Lots))
				{
					lotValues.Add(item.Lots);
					sortedLots.Add(item.Lots);
				}
			}
			sortedLots.Sort();
		}

		private void OnEditItemClick(object sender, EventArgs e)
		{
			TypesManagerScreen.OpenScreen(aisd);
		}

		private void OnAmountItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
			if (toolStripMenuItem.Tag != null)
			{
				// Falls back to 0.0 when the tag is neither a double, as set for default lots, nor
				// a decimal, as set for recorded and fallback amounts.
				decimal val = new decimal(0, 0, 0, isNegative: false, 1);
				if (toolStripMenuItem.Tag is double)
				{
					val = (decimal)(double)toolStripMenuItem.Tag;
				}
				else if (toolStripMenuItem.Tag is decimal)
				{
					val = (decimal)toolStripMenuItem.Tag;
				}
				aiso.ForceSetValue(val);
			}
		}

		/// <summary>
		/// Applies theme colours and images to the button, using the checked bitmap for both the
		/// hover and pressed states.
		/// </summary>
		public virtual void ThemeChanged()
		{
			aiso.ThemeChanged();
			ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
			AdvancedControls.ButtonStyleMap obj = AdvancedControls.ButtonStyleMap.FromStyle(AdvancedButtonStyle.NumericButton);
			obj.SetBackgroundColor(colors.Button_NumericButton_BackgroundDefaultColor, colors.Button_NumericComboCtrl_BackgroundHoverColor, colors.Button_NumericButton_BackgroundPressedColor, colors.Button_NumericButton_BackgroundDisabledColor);
			Bitmap defaultState = AppContext2.Instance.ThemeColors.GetBitmap("components.select.numericbutton_standard_default.png");
			Bitmap disabled = AppContext2.Instance.ThemeColors.GetBitmap("components.select.numericbutton_standard_disabled.png");
			Bitmap mouseHover = AppContext2.Instance.ThemeColors.GetBitmap("components.select.numericbutton_standard_checked.png");
			obj.SetDefaultImages(defaultState, mouseHover, mouseHover, disabled);
			aisq.ApplyStyles(obj);
		}

		public static void LoadBrushes()
		{
			DisabledBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderDisabledPen;
			FocusedBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderActivePen;
			ErrorBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderErrorPen;
			HoverBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderHoverPen;
			DefaultBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderPen;
		}

		/// <summary>
		/// The settings handler is removed whether or not disposing is true, and each link in the
		/// session chain is null-checked first.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && aisn != null)
			{
				aisn.Dispose();
			}
			if (AppContext.Instance != null && AppContext.Instance.GetSession() != null && AppContext.Instance.GetSession().AlertSettings != null)
			{
				AppContext.Instance.GetSession().AlertSettings.SettingsChanged -= OnInstrumentDefaultsRefreshed;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets up the 25-by-25 button, the numeric box with alt and ctrl increments of 1, and the
		/// wrapper that hosts the numeric box inside this control.
		/// </summary>
		private void InitializeComponent()
		{
			aisq = new AdvancedButton();
			aiso = new AdvancedNumeric();
			((System.ComponentModel.ISupportInitialize)aisq).BeginInit();
			((System.ComponentModel.ISupportInitialize)aiso).BeginInit();
			((Control)this).SuspendLayout();
			((Control)aisq).AccessibleRole = AccessibleRole.PushButton;
			aisq.Checked = false;
			aisq.DialogResult = DialogResult.None;
			aisq.Image = null;
			((Label)aisq).ImageAlign = ContentAlignment.MiddleCenter;
			((Control)aisq).Location = new Point(123, 0);
			((Control)aisq).Name = "NumericComboCtrl_Button";
			((Control)aisq).Size = new Size(25, 25);
			((Control)aisq).TabIndex = 3;
			aisq.Style = AdvancedButtonStyle.NumericButton;
			aiso.AltInc = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			aiso.CtrlInc = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			((Control)aiso).Location = new Point(0, 0);
			((Control)aiso).Name = "numeric";
			((Control)aiso).Size = new Size(120, 25);
			((Control)aiso).TabIndex = 1;
			base.AutoScaleMode = AutoScaleMode.None;
			((Control)this).Controls.Add((Control)aisq);
			aisp = new AdvancedControls.NumericControl(aiso);
			((Control)this).Controls.Add((Control)aisp);
			base.Margin = new Padding(0);
			((Control)this).Name = "NumericComboCtrl";
			((Control)this).Size = new Size(202, 25);
			((System.ComponentModel.ISupportInitialize)aisq).EndInit();
			((System.ComponentModel.ISupportInitialize)aiso).EndInit();
			((Control)this).ResumeLayout(false);
		}
	}
}
