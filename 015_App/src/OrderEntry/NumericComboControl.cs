/*
 * A numeric entry box paired with a drop-down button that offers suggested amounts; picking an
 * entry writes its value into the numeric box. SetInstrument fills the drop-down in one of two
 * ways. With an instrument, it lists the active market-data level amounts, then recent amounts for
 * that instrument, then an Edit entry. Without one, it lists the stored history plus amounts
 * stepped by lot size. The constructor subscribes RefreshDropDown to the market data hub so the
 * list is rebuilt from the stored arguments, and Dispose unsubscribes it. Border pens and button
 * images are static, shared by all instances and reloaded on theme change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Localization;
using Calendar;
using AppSettings;
using MarketData;

namespace OrderEntry
{
	/// <summary>
	/// Numeric combo box component
	/// </summary>
	public class NumericComboControl : UserControl, IThemeAware
	{
		private static Image disabledButtonImage;

		private static Image defaultButtonImage;

		private static Pen disabledBorderPen;

		private static Pen errorBorderPen;

		private static Pen hoverBorderPen;

		private static Pen defaultBorderPen;

		private static Pen activeBorderPen;

		private Color accentColor;

		/// <summary>
		/// History queues per instrument type; the shown code only fills the sentinel key -1, which
		/// is used when no instrument is set.
		/// </summary>
		private Dictionary<InstrumentTypeEnum, Queue<decimal>> amountHistory;

		/// <summary>
		/// Recent amounts per instrument id, stored in lots, so they must be multiplied by LotSize
		/// when shown in units.
		/// </summary>
		private Dictionary<string, RecentValues<decimal>> recentAmounts;

		private Instrument2 instrument;

		/// <summary>
		/// The min and lotSize last passed to SetInstrument, kept so RefreshDropDown and AddAmount
		/// can rebuild with the same arguments.
		/// </summary>
		private decimal minAmount;

		private decimal currentLotSize;

		/// <summary>
		/// Limits only the generated list in the no-instrument path; the level-based list is not
		/// capped by it.
		/// </summary>
		private int maxDropDownItems;

		private bool editMenuEnabled;

		private IContainer components;

		private AdvancedNumeric numeric;

		private NumericInput numericInput;

		private AdvancedButton dropDownButton;

		public Font TextFont
		{
			get
			{
				return numeric.Font;
			}
			set
			{
			}
		}

		public Color AccentColor
		{
			get
			{
				return accentColor;
			}
			set
			{
				if (accentColor == value)
				{
					return;
				}
				accentColor = value;
				numeric.Refresh();
			}
		}

		public Color ValueForeColor
		{
			get
			{
				return numeric.CustomForeColor;
			}
			set
			{
				numeric.CustomForeColor = value;
			}
		}

		public int MaxDropDownItems
		{
			get
			{
				return maxDropDownItems;
			}
			set
			{
				maxDropDownItems = value;
			}
		}

		public int DecimalPlaces
		{
			get
			{
				return numeric.DecimalPlaces;
			}
			set
			{
				numeric.DecimalPlaces = value;
			}
		}

		public decimal Increment
		{
			get
			{
				return numeric.Increment;
			}
			set
			{
				numeric.Increment = value;
			}
		}

		public decimal Minimum
		{
			get
			{
				return numeric.Minimum;
			}
			set
			{
				numeric.Minimum = value;
			}
		}

		public decimal Maximum
		{
			get
			{
				return numeric.Maximum;
			}
			set
			{
				numeric.Maximum = value;
			}
		}

		public decimal RoundToValue
		{
			get
			{
				return numeric.RoundToValue;
			}
			set
			{
				numeric.RoundToValue = value;
			}
		}

		public decimal Value
		{
			get
			{
				return numeric.Value;
			}
			// Out-of-range values are clamped, e.g. Maximum 100 and value 150 stores 100.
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

		public string ValueDescription
		{
			get
			{
				return numeric.ValueDescription;
			}
			set
			{
				numeric.ValueDescription = value;
			}
		}

		public bool ThousandsSeparator
		{
			get
			{
				return numeric.ThousandsSeparator;
			}
			set
			{
				numeric.ThousandsSeparator = value;
			}
		}

		public AdvancedNumeric GetNumericControl()
		{
			return numeric;
		}

		public event EventHandler ValueChangeNotified;

		public decimal AltIncrement
		{
			get
			{
				return numeric.AltInc;
			}
			set
			{
				numeric.AltInc = value;
			}
		}

		public decimal CtrlIncrement
		{
			get
			{
				return numeric.CtrlInc;
			}
			set
			{
				numeric.CtrlInc = value;
			}
		}

		/// <summary>
		/// Each history queue becomes one "|"-joined string, e.g. a queue of 1, 2, 5 under type key
		/// K gives "AmountValues_K" = "1|2|5", and an empty queue gives "".
		/// </summary>
		public ArrayList DynamicProperties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				try
				{
					foreach (InstrumentTypeEnum key in amountHistory.Keys)
					{
						if (amountHistory.ContainsKey(key))
						{
							decimal[] array = amountHistory[key].ToArray();
							string text = "";
							for (int i = 0; i < array.Length; i++)
							{
								text = text + array[i].ToString() + "|";
							}
							// Removes the separator left after the last value.
							text = text.TrimEnd(new char[1]
							{
								'|'
							});
							arrayList.Add(new DynProperty("AmountValues_" + key, text, 3, "property.hidden"));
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

		public bool EditMenuEnabled
		{
			get
			{
				// The Edit entry is shown only if it is enabled here and the localizer does not
				// hide its text key.
				return editMenuEnabled && !Localizer.IsHidden("NumericComboCtrl.Edit");
			}
			set
			{
				editMenuEnabled = value;
			}
		}

		public NumericComboControl()
		{
			accentColor = Color.Empty;
			amountHistory = new Dictionary<InstrumentTypeEnum, Queue<decimal>>();
			maxDropDownItems = 5;
			editMenuEnabled = true;
			InitializeComponent();
			TextFont = ThemeManager.Current2().ThemePalette.Font_12px_bold;
			DoubleBuffered = true;
			numeric.ValueChanged += OnNumericValueChanged;
			numeric.StateChanged += OnNumericStateChanged;
			dropDownButton.AutoExpandOnClick = true;
			dropDownButton.ShowSubItems = true;
			dropDownButton.AdvancedButtonStyle = AdvancedButtonStyle.ComboBox;
			dropDownButton.GroupLocation = AdvancedButtonGroupLocation.Right;
			dropDownButton.Width = 25;
			dropDownButton.EnabledChanged += OnButtonEnabledChanged;
			amountHistory = new Dictionary<InstrumentTypeEnum, Queue<decimal>>();
			// Seeds the sentinel queue so the no-instrument path always finds a history.
			amountHistory[unchecked((InstrumentTypeEnum)(-1))] = new Queue<decimal>();
			recentAmounts = new Dictionary<string, RecentValues<decimal>>();
			// Builds the default step list before any instrument is known; with min 1, lot size 1
			// and 5 items this gives 1 to 5.
			SetInstrument(null, 1m, 1m);
			if (!AdvancedForm.myDesignMode)
			{
				AppContext2.AppContext.CurrentUser().GetSession().GetMarketDataHub()
					.Subscribe(new ActionCallback(RefreshDropDown));
			}
			ThemeChanged();
		}

		/// <summary>
		/// Mirrors the numeric's state on the button border in priority order: disabled, error,
		/// focused, hovered, default. The static pens are read at call time, so a theme change
		/// shows on the next state change.
		/// </summary>
		private void OnNumericStateChanged(object sender, EventArgs e)
		{
			if (!numeric.Enabled)
			{
				dropDownButton.CustomBorderPen = disabledBorderPen;
			}
			else if (!string.IsNullOrEmpty(numeric.ErrorText))
			{
				dropDownButton.CustomBorderPen = errorBorderPen;
			}
			else if (numeric.IsFocused)
			{
				dropDownButton.CustomBorderPen = activeBorderPen;
			}
			else if (numeric.IsHovered)
			{
				dropDownButton.CustomBorderPen = hoverBorderPen;
			}
			else
			{
				dropDownButton.CustomBorderPen = defaultBorderPen;
			}
			dropDownButton.Refresh();
		}

		private void OnButtonEnabledChanged(object sender, EventArgs e)
		{
			dropDownButton.Image = (dropDownButton.Enabled ? defaultButtonImage : disabledButtonImage);
		}

		static NumericComboControl()
		{
			// Loads the shared resources once per type, then reloads them on every theme change.
			LoadBitmapsAndPens();
			ThemeManager.Current2().SubscribeTheme(new ThemeChangedHandler(LoadBitmapsAndPens), true);
		}

		private void RefreshDropDown()
		{
			SetInstrument(instrument, minAmount, currentLotSize);
		}

		private void OnNumericValueChanged(object sender, EventArgs e)
		{
			if (ValueChangeNotified != null)
			{
				ValueChangeNotified(sender, e);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The button takes the right 25 px; the numeric is 2 px wider than the rest, so it
			// overlaps the button, e.g. Width 202 gives button Left 177 and numeric width 179.
			dropDownButton.Left = Width - 25;
			numericInput.Width = (numeric.Width = Width - 25 + 2);
			Refresh();
		}

		public void AddAmount(decimal val)
		{
			try
			{
				if (instrument == null)
				{
					return;
				}
				string instrumentId = instrument.InstrumentId;
				if (!string.IsNullOrEmpty(instrumentId))
				{
					if (!recentAmounts.ContainsKey(instrumentId))
					{
						recentAmounts[instrumentId] = new RecentValues<decimal>(3);
					}
					// When amounts are shown in units, the value is converted to lots, e.g. 200000
					// with LotSize 100000 stores 2.
					if (!AppContext2.AppContext.CurrentUser().GetSession().ShowAmountInLots())
					{
						val /= (decimal)instrument.LotSize;
					}
					// The drop-down is rebuilt only when Push reports true.
					bool flag = recentAmounts[instrumentId].Push(val);
					if (flag)
					{
						SetInstrument(instrument, minAmount, currentLotSize);
					}
				}
			}
			catch (Exception val2)
			{
				Utils.LogException(val2);
			}
		}

		public void SetInstrument(Instrument2 instr, decimal min, decimal lotSize)
		{
			try
			{
				instrument = instr;
				if (instrument != null)
				{
					BuildLevelDropDown();
					return;
				}
				InstrumentTypeEnum instrumentType = unchecked((InstrumentTypeEnum)(-1));
				if (!amountHistory.ContainsKey(instrumentType))
				{
					amountHistory[instrumentType] = new Queue<decimal>();
				}
				Queue<decimal> history = amountHistory[instrumentType];
				decimal[] values = history.ToArray();
				// On a lot size change of more than 100, the history is kept only if its oldest
				// entry is within a factor of 10 of the new lot size. For example, oldest 500 with
				// lot size 1000 gives ratio 0.5, so it is kept; oldest 50 gives 0.05, so it is
				// cleared. An empty history is always cleared.
				if (Math.Abs(currentLotSize - lotSize) > 100m)
				{
					if (values.Length == 0 || (!(lotSize < values[0] && lotSize / values[0] > 0.1m) && !(lotSize > values[0] && values[0] / lotSize > 0.1m)))
					{
						history.Clear();
					}
				}
				minAmount = min;
				currentLotSize = lotSize;
				// Handlers are detached from the old items before they are cleared.
				for (int i = 0; i < dropDownButton.DropDownItems.Count; i++)
				{
					dropDownButton.DropDownItems[i].Click -= OnAmountItemClick;
				}
				dropDownButton.ClearDropDownItems();
				List<decimal> amounts = new List<decimal>();
				decimal[] recent = history.ToArray();
				// Walks the queue from its end so the newest entries win the limited slots.
				for (int i = recent.Length - 1; i >= 0; i--)
				{
					if (amounts.Count < maxDropDownItems)
					{
						amounts.Add(recent[i]);
					}
				}
				if (amounts.Count < maxDropDownItems)
				{
					// Fills the remaining slots with min + lotSize * i, skipping duplicates. The 2
					// * max + 1 candidates leave room for skipped duplicates of history values.
					for (int i = 0; i <= 2 * maxDropDownItems; i++)
					{
						decimal amount = minAmount + lotSize * i;
						if (amounts.Count < maxDropDownItems && !amounts.Contains(amount))
						{
							amounts.Add(amount);
						}
					}
				}
				amounts.Sort();
				foreach (decimal amount in amounts)
				{
					ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
					toolStripMenuItem.Click += OnAmountItemClick;
					toolStripMenuItem.Text = amount.ToString("N" + numeric.DecimalPlaces);
					toolStripMenuItem.Tag = amount;
					dropDownButton.DropDownItems.Add(toolStripMenuItem);
				}
			}
			catch (Exception)
			{
			}
		}

		public void HideDropDown()
		{
			dropDownButton.ActionHideDropDown();
		}

		/// <summary>
		/// Builds the instrument list: sorted distinct amounts of active levels, then recent
		/// amounts after a separator, then the Edit entry after a separator.
		/// </summary>
		private void BuildLevelDropDown()
		{
			try
			{
				for (int i = 0; i < dropDownButton.DropDownItems.Count; i++)
				{
					// Edit is always appended last when present, so the last item gets OnEditClick
					// removed; removing a handler that was never attached has no effect.
					if (i == dropDownButton.DropDownItems.Count - 1)
					{
						dropDownButton.DropDownItems[i].Click -= OnEditClick;
					}
					else
					{
						dropDownButton.DropDownItems[i].Click -= OnAmountItemClick;
					}
				}
				dropDownButton.ClearDropDownItems();
				LevelSource levelSource = AppContext2.AppContext.CurrentUser().GetSession().GetMarketDataHub().GetLevelSource(instrument);
				if (levelSource == null)
				{
					// With no level source the drop-down stays empty, with no recent amounts or
					// Edit entry.
					return;
				}
				List<double> list = new List<double>();
				HashSet<double> hashSet = new HashSet<double>();
				foreach (Level level in levelSource.GetLevels())
				{
					if (level.IsActive() && !hashSet.Contains(level.GetAmount()))
					{
						hashSet.Add(level.GetAmount());
						list.Add(level.GetAmount());
					}
				}
				list.Sort();
				List<string> list2 = new List<string>();
				// The scale factor for truncating to DecimalPlaces, e.g. 2 places gives 100, so
				// 1.239 becomes 1.23.
				decimal num = (decimal)Math.Pow(10.0, DecimalPlaces);
				foreach (double item in list)
				{
					double num2 = item;
					if (!AppContext2.AppContext.CurrentUser().GetSession().ShowAmountInLots() && instrument != null)
					{
						// Level amounts are in lots and are converted to units when the session
						// shows units.
						num2 *= instrument.LotSize;
					}
					double num3 = (double)(Math.Truncate((decimal)num2 * num) / num);
					string text = Utils.FormatAmount(num2, instrument);
					// Skips entries whose text repeats or that truncate to zero, e.g. 0.004 at 2
					// places.
					if (!list2.Contains(text) && num3 != 0.0)
					{
						ToolStripMenuItem control = new ToolStripMenuItem(text)
						{
							Tag = num3
						};
						control.Click += OnAmountItemClick;
						dropDownButton.DropDownItems.Add(control);
						list2.Add(text);
					}
				}
				if (recentAmounts.TryGetValue(instrument.InstrumentId, out var value) && value.Count > 0)
				{
					if (dropDownButton.DropDownItems.Count > 0)
					{
						dropDownButton.DropDownItems.Add(new ToolStripSeparator());
					}
					int count = dropDownButton.DropDownItems.Count;
					foreach (object item2 in value)
					{
						decimal num4 = (decimal)item2;
						if (!AppContext2.AppContext.CurrentUser().GetSession().ShowAmountInLots() && instrument != null)
						{
							num4 *= (decimal)instrument.LotSize;
						}
						ToolStripMenuItem control2 = new ToolStripMenuItem(num4.ToString("N" + DecimalPlaces))
						{
							Tag = num4
						};
						control2.Click += OnAmountItemClick;
						// Each recent value is inserted at the same index, so later values in the
						// enumeration appear above earlier ones.
						dropDownButton.DropDownItems.Insert(count, control2);
					}
				}
				if (EditMenuEnabled)
				{
					if (dropDownButton.DropDownItems.Count > 0)
					{
						dropDownButton.DropDownItems.Add(new ToolStripSeparator());
					}
					if (instrument != null)
					{
						ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(Localizer.GetText("NumericComboCtrl.Edit"));
						toolStripMenuItem.Click += OnEditClick;
						dropDownButton.DropDownItems.Add(toolStripMenuItem);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private void OnEditClick(object sender, EventArgs e)
		{
			NetTrader.TerminalShell.ShowInstrumentAmountPopup(instrument);
		}

		/// <summary>
		/// Level items carry a double Tag and the other items carry a decimal Tag. Any other Tag
		/// type falls back to zero.
		/// </summary>
		private void OnAmountItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
			if (toolStripMenuItem.Tag == null)
			{
				return;
			}
			decimal num = new decimal(0, 0, 0, isNegative: false, 1);
			if (toolStripMenuItem.Tag is double)
			{
				num = Convert.ToDecimal((double)toolStripMenuItem.Tag);
			}
			else
			{
				Type type = toolStripMenuItem.Tag.GetType();
				if (type == typeof(decimal))
				{
					num = (decimal)toolStripMenuItem.Tag;
				}
			}
			// The value goes through ForceSetValue, not this control's Value setter, so the clamp
			// there does not apply.
			numeric.ForceSetValue(num);
		}

		public void ThemeChanged()
		{
			numeric.ThemeChanged();
		}

		public static void LoadBitmapsAndPens()
		{
			disabledButtonImage = ThemeManager.Current2().ThemePalette.GetBitmap("components.combobox.combobox_split_button_disable.png", false);
			defaultButtonImage = ThemeManager.Current2().ThemePalette.GetBitmap("components.combobox.combobox_split_button_default.png", false);
			disabledBorderPen = ThemeManager.Current2().ThemePalette.Input_Border_Disabled_ColorPen;
			activeBorderPen = ThemeManager.Current2().ThemePalette.Input_Border_Active_ColorPen;
			errorBorderPen = ThemeManager.Current2().ThemePalette.Input_Border_Error_ColorPen;
			hoverBorderPen = ThemeManager.Current2().ThemePalette.Input_Border_Hover_ColorPen;
			defaultBorderPen = ThemeManager.Current2().ThemePalette.Input_Border_ColorPen;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// Each link of the chain is checked for null before unsubscribing RefreshDropDown.
			if (AppContext2.AppContext.CurrentUser() != null && AppContext2.AppContext.CurrentUser().GetSession() != null && AppContext2.AppContext.CurrentUser().GetSession()
				.GetMarketDataHub() != null)
			{
				AppContext2.AppContext.CurrentUser().GetSession().GetMarketDataHub()
					.Unsubscribe(new ActionCallback(RefreshDropDown));
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The numeric is added to Controls through its NumericInput wrapper, not directly. The
		/// sizes set here are replaced by OnResize.
		/// </summary>
		private void InitializeComponent()
		{
			dropDownButton = new AdvancedButton();
			numeric = new AdvancedNumeric();
			((ISupportInitialize)dropDownButton).BeginInit();
			((ISupportInitialize)numeric).BeginInit();
			SuspendLayout();
			dropDownButton.AccessibleRole = AccessibleRole.PushButton;
			dropDownButton.Checked = false;
			dropDownButton.DialogResult = DialogResult.None;
			dropDownButton.Image = null;
			dropDownButton.ImageAlign = ContentAlignment.MiddleCenter;
			dropDownButton.Location = new Point(123, 0);
			dropDownButton.Name = "NumericComboCtrl_Button";
			dropDownButton.Size = new Size(25, 25);
			dropDownButton.TabIndex = 3;
			dropDownButton.AdvancedButtonStyle = AdvancedButtonStyle.Normal;
			numeric.AltInc = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			numeric.CtrlInc = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			numeric.Location = new Point(0, 0);
			numeric.Name = "numeric";
			numeric.Size = new Size(120, 25);
			numeric.TabIndex = 1;
			numeric.ThousandsSeparator = true;
			numeric.ValueDescription = null;
			AutoScaleMode = AutoScaleMode.None;
			Controls.Add(dropDownButton);
			numericInput = new NumericInput(numeric);
			Controls.Add(numericInput);
			Margin = new Padding(0);
			Name = "NumericComboCtrl";
			Size = new Size(202, 25);
			((ISupportInitialize)dropDownButton).EndInit();
			((ISupportInitialize)numeric).EndInit();
			ResumeLayout(false);
		}
	}
}
