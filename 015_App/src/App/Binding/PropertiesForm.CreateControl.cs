/*
 * Builds the editor control for a single ConnectionField, choosing what to build from its numeric
 * TypeCode. Each case creates a control, loads prop.Value into it, applies limits and options
 * taken from MinValue, MaxValue, DecimalPlaces, Items and ArgAsObject, and subscribes one of the
 * form's static change handlers. Some cases first convert the stored value into the form the
 * control shows, such as tick counts, ARGB integers, comma-separated keys or instrument
 * descriptions. After the switch, a shared tail names the control, stores a BindingRelation in its
 * Tag, applies anchoring, colour and tooltip, and then runs follow-up steps for account editors,
 * type 203 menus and instrument pickers that resolved nothing. Codes with no case produce a label
 * that shows the code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using __n0ead150e3e23c56e268780c2;
using __n3008c09e64ffbb286ccb09ac;
using __n87f25a92f642ed04df4e8b0e;
using __n8c5b6dd995a3d339545ee70d;
using __nace610bb5dc23c8bbc321a66;
using __nb985e63faa0fe00bef309a82;
using __ne232d7667f2d64a2a71181af;
using Actions;
using App.ConnectionSetup;
using App.Grid;
using App.Trading.Ui;
using bj;
using ChartStyles;
using ControlLayout;
using Forms2;
using GridCellEditors;
using OrderFormatting;
using Timing;
using ColorEditor = OrderEntry2.ColorButton;
using OqEditor = AccountSelection.FontSelector;
using DateTimeFormatKind = Charting.PropertyKindB;
using TimeFrameInfo = Charting3.TimeFrameInfo;
using AtgoValue = Charting.ColorPair;
using DecimalValue = Charting.PriceOffset;
using ListEntry = Charting.NamedFlag;
using ToggleHost = App.Actions.ToggleHost;
using DoubleValue = BrokerModels.DoubleValue;
using ButtonAction = Charting.ButtonItem;
using LoginTestEditor = OrderEntry.ConnectionTester;
using LoginTestOptions = OrderEntry.TestConnectionHandler;
using DateRangeValue = Charting.DateRange;
using CheckedItemsValue = Charting.BoolValueOptions;
using InstrumentPicker = AccountLookup.AdvancedSymbolLookup;
using MultiSelectBox = AccountLookup.AccountLookup2;
using InstrumentSelectorMode = AccountLookup.InstrumentSelectorMode;
using InstrumentsChangedHandler = AccountLookup.InstrumentsChangedHandler;
using IInstrumentCache = Charting.IInstrumentProvider;
using ActionSettings = ChartStyles.LineStyle;
using OrderParamTable = Instruments2.OrderParameters;
using GridModel = App.Binding.ISettingsTableModel;
using AccountValue = Screens.AccountListValue;
using DatePickerKind = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType;

namespace App.Binding
{
	using QuickTable = QuickTableControls.QuickTable;
	using UpdateRelationHandler = AdvancedControls.RefreshHandler;
	using Localization = global::Localization.Localizer;
	public partial class PropertiesForm : AdvancedForm
	{
		/// <summary>
		/// Returns a new, unparented control for prop. The properties list, updateRelationFunc and
		/// valueChangedFunc are not used to build the control. They are only packed, together with
		/// prop and prop.DependentNames, into BindingRelation objects stored in Tag properties.
		/// </summary>
		public static Control CreateControl(ConnectionField prop, ArrayList properties, UpdateRelationHandler updateRelationFunc, Action<ConnectionField> valueChangedFunc)
		{
			// obj and array start as the raw value and item list. Several combo-box cases replace
			// them with display forms before they reach the control, so later code must read obj
			// rather than prop.Value when it wants the shown selection.
			Control control = null;
			object obj = prop.Value;
			object[] array = prop.Items;
			// Set only by the two instrument-picker cases, when no instrument could be resolved.
			// It triggers a HandleInstrumentsChanged call after the shared tail has run.
			bool flag = false;
			switch (prop.TypeCode)
			{
			case 3:
				control = new AdvancedTextBox();
				// A null value becomes an empty box rather than the text "null". Any other value
				// is shown through its ToString.
				control.Text = ((obj != null) ? obj.ToString() : string.Empty);
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				// The watermark key is the property name plus ".watermark". The translated text is
				// used only when Localization.IsHidden returns true for that key.
				if (Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				else if (!string.IsNullOrEmpty(prop.Name) && Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				// MaxLength is only assigned when MaxValue differs from exactly 999999999.0. For
				// example, MaxValue 32 limits the box to 32 characters, while 999999999.0 leaves
				// the box's own limit unchanged.
				if (prop.MaxValue != 999999999.0)
				{
					((AdvancedTextBox)control).MaxLength = (int)prop.MaxValue;
				}
				((AdvancedTextBox)control).TextChanged += new EventHandler(HandleTextValidating);
				break;
			// Password entry. It differs from type 3 in the masking character, in skipping the
			// box's Text when the value is null, and in never setting MaxLength.
			case 50:
				control = new AdvancedTextBox();
				((AdvancedTextBox)control).PasswordChar = '●';
				if (obj != null)
				{
					control.Text = obj.ToString();
				}
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				if (Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				else if (!string.IsNullOrEmpty(prop.Name) && Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				((AdvancedTextBox)control).TextChanged += new EventHandler(HandleTextValidating);
				break;
			case 200:
			{
				// The panel wraps a numeric box. Limits, tooltip and the change handler are
				// applied to the inner NumericBox, which is the control that raises ValueChanged.
				AccountLookup.NumericButtonPanel numericHost = new AccountLookup.NumericButtonPanel();
				control = numericHost;
				numericHost.NumericBox.Minimum = (decimal)prop.MinValue;
				numericHost.NumericBox.Maximum = (decimal)prop.MaxValue;
				numericHost.NumericBox.DecimalPlaces = prop.DecimalPlaces;
				numericHost.NumericBox.Increment = (decimal)prop.Increment;
				numericHost.NumericBox.AllowMinus = prop.AllowMinus;
				ToolTipService.Instance().SetToolTip(numericHost.NumericBox, prop.Tooltip, false, false);
				// When the first option is a Func<decimal>, it is stored as the panel's
				// ValueProvider. Any other first option is ignored.
				if (prop.ArgAsObject != null && prop.ArgAsObject.Length != 0)
				{
					object obj2 = prop.ArgAsObject[0];
					Func<decimal> func = obj2 as Func<decimal>;
					if (func != null)
					{
						numericHost.ValueProvider = func;
					}
				}
				// A value that Convert.ToDecimal cannot handle is logged and swallowed. The
				// control is still returned, keeping whatever value the box had.
				try
				{
					AdvancedNumeric.SetNumericValue(numericHost.NumericBox, Convert.ToDecimal(prop.Value));
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
				}
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				numericHost.NumericBox.ValueChanged += new EventHandler(HandleNumericValueChanged);
				break;
			}
			case 1:
			case 190:
			case 203:
			case 223:
			{
				// The four type codes share one numeric setup. The branches below only decide
				// which host control wraps the AdvancedNumeric. Type 190 uses a preset editor when
				// it has options, 223 uses a toggle host, 203 uses a menu when it has options, and
				// every other case uses a plain wrapper.
				AdvancedNumeric number = null;
				if (prop.TypeCode == 190 && prop.ArgAsObject != null && prop.ArgAsObject.Length != 0)
				{
					NumericEditor numericEditor = new NumericEditor();
					number = numericEditor.Numeric;
					// Every option is converted to a decimal preset. For example, options {1, 5,
					// 10} give PresetCount 3 and presets 1, 5 and 10, in that order.
					numericEditor.PresetCount = prop.ArgAsObject.Length;
					foreach (object obj3 in prop.ArgAsObject)
					{
						numericEditor.AddPreset(Convert.ToDecimal(obj3));
					}
					control = numericEditor;
				}
				else if (prop.TypeCode == 223)
				{
					ToggleHost toggleHost = new ToggleHost();
					number = new AdvancedNumeric();
					// The inner numeric gets its own BindingRelation because it, and not the outer
					// host, raises ValueChanged. The shared tail only sets the Tag of the host.
					number.Tag = new BindingRelation(prop, properties, updateRelationFunc, valueChangedFunc, prop.DependentNames);
					toggleHost.NumericHost = new NumericWrapper(number);
					// The toggle writes straight into the property's value object. That object
					// must be a DoubleValue for SetFreeUnitState to be reached.
					toggleHost.ToggleButton.CheckedChanged += delegate(object sender, EventArgs e)
					{
						(prop.Value as DoubleValue).SetFreeUnitState((sender as AdvancedButton).Checked);
					};
					control = toggleHost;
				}
				else if (prop.TypeCode == 203 && prop.ArgAsObject != null && prop.ArgAsObject.Length != 0)
				{
					MenuControl menuControl = new MenuControl();
					control = menuControl;
					number = menuControl.GetNumeric();
					// As with the toggle host, the numeric inside the menu carries its own binding
					// data, because it raises ValueChanged while the tail tags the MenuControl.
					number.Tag = new BindingRelation(prop, properties, updateRelationFunc, valueChangedFunc, prop.DependentNames);
					menuControl.AddMenuItemClickHandler(new EventHandler(HandleMenuItemClick));
					menuControl.SetAutoExpand(true);
					menuControl.GetMenuButton().DontDrawAutoExpandArrow = true;
				}
				else
				{
					number = new AdvancedNumeric();
					control = new NumericWrapper(number);
					// TradingNumeric is switched on only when there is exactly one option and it
					// is the boolean true. For example, options {true, "msg", step} have three
					// entries and leave TradingNumeric off.
					if (prop.ArgAsObject != null && prop.ArgAsObject.Length == 1 && prop.ArgAsObject[0] is bool && (bool)prop.ArgAsObject[0])
					{
						number.TradingNumeric = true;
					}
					// A string in second position becomes the numeric's custom error text.
					if (prop.ArgAsObject != null && prop.ArgAsObject.Length > 1 && prop.ArgAsObject[1] is string)
					{
						number.SetCustomError((string)prop.ArgAsObject[1]);
					}
					if (prop.ArgAsObject != null && prop.ArgAsObject.Length > 1)
					{
						// Only the last option is checked for an InstrumentStep. Its instrument
						// and step are turned into numeric intervals and applied to the numeric.
						InstrumentStep instrumentStep = prop.ArgAsObject[prop.ArgAsObject.Length - 1] as InstrumentStep;
						if (instrumentStep != null)
						{
							UiHelper.ApplyNumericIntervals(number, UiHelper.BuildNumericIntervals(instrumentStep.Instrument, instrumentStep.Step));
						}
					}
				}
				// These limits run after the branch-specific setup, so they override whatever
				// limits the host controls may have set on their numeric.
				number.Minimum = (decimal)prop.MinValue;
				number.Maximum = (decimal)prop.MaxValue;
				number.Increment = (decimal)prop.Increment;
				number.AllowMinus = prop.AllowMinus;
				number.Name = prop.Name;
				// Type 203 keeps the numeric's own decimal places instead of taking
				// prop.DecimalPlaces.
				if (prop.TypeCode != 203)
				{
					number.DecimalPlaces = prop.DecimalPlaces;
				}
				// RoundTo and Coefficient are applied only when positive. Zero or a negative value
				// leaves the numeric's defaults in place.
				if (prop.RoundTo > 0.0)
				{
					number.RoundToValue = (decimal)prop.RoundTo;
				}
				if (prop.Coefficient > 0.0)
				{
					number.Coefficient = (decimal)prop.Coefficient;
				}
				ApplyProperty(prop, control);
				control.Font = ThemeManager.GetInstance().GetFonts().GetControlFont();
				// The handler is attached last. Any value change made during the setup above,
				// including inside ApplyProperty, is therefore not delivered to
				// HandleNumericValueChanged.
				number.ValueChanged += new EventHandler(HandleNumericValueChanged);
				break;
			}
			case 210:
			{
				// A price-style numeric whose limits come from the DecimalValue stored in
				// prop.Value. The cast fails if the value has any other type.
				AdvancedNumeric advancedNumeric = new AdvancedNumeric
				{
					Name = prop.Name
				};
				control = new NumericWrapper(advancedNumeric);
				advancedNumeric.TradingNumeric = true;
				DecimalValue decimalValue = (DecimalValue)prop.Value;
				// The tick value serves as minimum, increment and default rounding. For example, a
				// tick of 0.25 gives a minimum of 0.25, steps of 0.25 and rounding to 0.25. A
				// positive RoundTo of 0.5 then overrides only the rounding. The maximum is fixed
				// at 100,000,000.
				advancedNumeric.Minimum = decimalValue.TickValue;
				advancedNumeric.Maximum = new decimal(100000000);
				advancedNumeric.DecimalPlaces = decimalValue.DecimalPlaces;
				advancedNumeric.Increment = decimalValue.TickValue;
				advancedNumeric.AllowMinus = prop.AllowMinus;
				advancedNumeric.RoundToValue = decimalValue.TickValue;
				if (prop.RoundTo > 0.0)
				{
					advancedNumeric.RoundToValue = (decimal)prop.RoundTo;
				}
				if (prop.Coefficient > 0.0)
				{
					advancedNumeric.Coefficient = (decimal)prop.Coefficient;
				}
				ApplyProperty(prop, control);
				advancedNumeric.ValueChanged += new EventHandler(HandleNumericValueChanged);
				break;
			}
			case 182:
				// The slider's current values come from prop.Value as an object array. A value of
				// any other type gives the slider null.
				control = new RangeSlider(prop.Name)
				{
					Minimum = prop.MinValue,
					Maximum = prop.MaxValue,
					DecimalPlaces = prop.DecimalPlaces,
					Increment = prop.Increment,
					Values = (prop.Value as object[])
				};
				((RangeSlider)control).ValueChanged += new EventHandler(HandleBanValueChanged);
				break;
			case 0:
			{
				// Integer editor: decimal places are forced to 0 and the value is set through
				// Convert.ToInt32.
				AdvancedNumeric advancedNumeric2 = new AdvancedNumeric
				{
					Name = prop.Name
				};
				control = new NumericWrapper(advancedNumeric2);
				advancedNumeric2.Minimum = (decimal)prop.MinValue;
				advancedNumeric2.Maximum = (decimal)prop.MaxValue;
				advancedNumeric2.DecimalPlaces = 0;
				advancedNumeric2.Increment = (decimal)prop.Increment;
				advancedNumeric2.AllowMinus = prop.AllowMinus;
				// Increments below one are raised to one. For example, a configured increment of
				// 0.25 becomes 1, so each step changes the integer by 1.
				if (advancedNumeric2.Increment < decimal.One)
				{
					advancedNumeric2.Increment = decimal.One;
				}
				if (prop.ArgAsObject != null)
				{
					// The first EvenOddMode found among the options is applied, and the loop stops
					// there, so any later modes are ignored.
					foreach (object obj4 in prop.ArgAsObject)
					{
						if (obj4 is EvenOddMode)
						{
							advancedNumeric2.EvenOddMode = (EvenOddMode)obj4;
							break;
						}
					}
				}
				advancedNumeric2.Font = control.Font = ThemeManager.GetInstance().GetFonts().GetControlFont();
				AdvancedNumeric.SetNumericValue(advancedNumeric2, Convert.ToInt32(prop.Value));
				advancedNumeric2.ValueChanged += new EventHandler(HandleNumericValueChanged);
				break;
			}
			case 65:
				// Read-only text with a fixed height of 60 and no change handler. The value must
				// be a string, or null.
				control = new AdvancedLabel();
				control.Text = (string)prop.Value;
				control.Height = 60;
				((AdvancedLabel)control).CustomForeColor = ThemeManager.GetInstance().ActiveTheme.Colors.LabelCustomForeColor;
				break;
			case 2:
				control = new ColorEditor();
				((ColorEditor)control).SelectedColor = Color.FromArgb((int)prop.Value);
				((ColorEditor)control).ColorChanged += new EventHandler(HandleColorChanged);
				break;
			case 4:
			case 53:
				control = new AdvancedCheckBox();
				((CheckBox)control).Checked = (bool)prop.Value;
				((CheckBox)control).AutoSize = true;
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				((CheckBox)control).CheckedChanged += new EventHandler(HandleCheckBoxChanged);
				break;
			case 5:
			case 7:
			case 8:
				// One picker class serves three codes. The constructor flag is false only for type
				// 7. Type 8 uses the plain time format with its drop-down button hidden. Types 5
				// and 7 use a custom format string taken from Utils.GetDateTimeFormat.
				control = new AdvancedDateTimePicker(prop.TypeCode != 7);
				if (prop.TypeCode == 8)
				{
					((AdvancedDateTimePicker)control).Format = DateTimePickerFormat.Time;
					((AdvancedDateTimePicker)control).ButtonDropDown.Visible = false;
				}
				else
				{
					((AdvancedDateTimePicker)control).Format = DateTimePickerFormat.Custom;
					if (prop.TypeCode == 7)
					{
						((AdvancedDateTimePicker)control).CustomFormat = Utils.GetDateTimeFormat(DateTimeFormatKind.Time);
					}
					else if (prop.TypeCode == 5)
					{
						((AdvancedDateTimePicker)control).CustomFormat = Utils.GetDateTimeFormat(DateTimeFormatKind.Date);
						// For type 5, the options are positional. Index 0 can set the picker type,
						// which calls ThemeChanged. Index 1 can replace the format kind. Index 2
						// can set CorrectMinMax. Each position is checked only for its own type.
						if (prop.ArgAsObject != null && prop.ArgAsObject[0] != null && (prop.ArgAsObject[0] is DateTimePickerType || prop.ArgAsObject[0] is DatePickerKind))
						{
							((AdvancedDateTimePicker)control).DateTimePickerType = (DateTimePickerType)prop.ArgAsObject[0];
							((AdvancedDateTimePicker)control).ThemeChanged();
						}
						if (prop.ArgAsObject != null && prop.ArgAsObject.Length >= 2 && prop.ArgAsObject[1] is DateTimeFormatKind)
						{
							((AdvancedDateTimePicker)control).CustomFormat = Utils.GetDateTimeFormat((DateTimeFormatKind)prop.ArgAsObject[1]);
						}
						if (prop.ArgAsObject != null && prop.ArgAsObject.Length >= 3 && prop.ArgAsObject[2] is bool)
						{
							((AdvancedDateTimePicker)control).CorrectMinMax = (bool)prop.ArgAsObject[2];
						}
					}
				}
				// A from-to picker reads a Tuple of two DateTimes and switches to the time format
				// kind. If the value is not such a tuple, the picker keeps its defaults.
				if (((AdvancedDateTimePicker)control).DateTimePickerType == DateTimePickerType.DateFromTo)
				{
					Tuple<DateTime, DateTime> tuple = prop.Value as Tuple<DateTime, DateTime>;
					if (tuple != null)
					{
						((AdvancedDateTimePicker)control).Value = tuple.Item1;
						((AdvancedDateTimePicker)control).ToValue = tuple.Item2;
						((AdvancedDateTimePicker)control).CustomFormat = Utils.GetDateTimeFormat(DateTimeFormatKind.Time);
					}
				}
				else
				{
					((AdvancedDateTimePicker)control).Value = global::Charting.AppContext.Instance.GetSettings().ToLocalTime(new DateTime((long)((double)prop.Value)), global::Charting.UserSession.Current.DCache);
				}
				control.Font = ThemeManager.GetInstance().GetFonts().GetControlFont();
				((AdvancedDateTimePicker)control).ValueChanged += new EventHandler(HandleDateRangeChanged);
				break;
			case 6:
			case 11:
			case 12:
			case 14:
			case 27:
			case 58:
			case 77:
			case 127:
			{
				// Shared combo-box setup. The type-specific blocks below only replace array (the
				// items) and obj (the selection). After them, the items are added, the selection
				// is made and the handler is attached, in that order.
				control = new AdvancedComboBox();
				if (prop.IsEditable)
				{
					((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDown;
					((AdvancedComboBox)control).AutoComplete = true;
				}
				else
				{
					((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
				}
				if (prop.TypeCode == 58)
				{
					// Period names replace Items. The selected value is turned from an int into
					// its name, so obj must hold a boxed int for this type.
					array = ValueConverter.GetPeriodNames();
					List<string> list = new List<string>();
					for (int i = 0; i < array.Length; i++)
					{
						list.Add((string)array[i]);
					}
					// Each name removed here is the translated text of its key. It is dropped only
					// when Localization.IsHidden returns true for that key, and List.Remove does
					// nothing if the name is not in the list.
					if (Localization.IsHidden("chart.tic.second.name"))
					{
						list.Remove(global::Charting.Localization2.Translate("chart.tic.second.name"));
					}
					if (Localization.IsHidden("chart.tic.range.name"))
					{
						list.Remove(global::Charting.Localization2.Translate("chart.tic.range.name"));
					}
					array = list.ToArray();
					obj = ValueConverter.GetPeriodName((int)obj);
				}
				if (prop.TypeCode == 77)
				{
					// Interval types work like periods: they use the full interval name list, and
					// the int value becomes its name.
					array = ValueConverter.GetIntervalNames();
					obj = ValueConverter.GetIntervalName((int)obj);
				}
				if (prop.TypeCode == 14)
				{
					// Type 14 always shows the five anchor mode names (ChartToolLabels.AnchorModes) keyed "0" to "4". The
					// value selects by the same string key.
					array = new string[5];
					for (int j = 0; j < 5; j++)
					{
						array[j] = (string)global::Charting.ChartToolLabels.AnchorModes[j.ToString() ?? ""];
					}
					Hashtable entries = global::Charting.ChartToolLabels.AnchorModes;
					int num2 = (int)prop.Value;
					obj = entries[num2.ToString() ?? ""];
				}
				if (prop.TypeCode == 127)
				{
					// Each item is wrapped in an ItemValueHolder. The holder whose item's ToString
					// equals prop.Value's ToString becomes the selection. If several items match,
					// the last one wins, and if none match, obj keeps the raw value.
					object[] array3 = new object[array.Length];
					for (int k = 0; k < array.Length; k++)
					{
						ItemValueHolder itemValueHolder = new ItemValueHolder(array[k]);
						if (array[k].ToString() == prop.Value.ToString())
						{
							obj = itemValueHolder;
						}
						array3[k] = itemValueHolder;
					}
					array = array3;
				}
				if (prop.TypeCode == 11)
				{
					// Rebuilding ChartStyleSettings replaces a static field on UiHelper that other
					// code can read. The combo items are the style indices, one for each dash
					// style, and each row is painted by NativeGdi.DrawStyleItem.
					UiHelper.ChartStyleSettings = UiHelper.CreateChartStyleSettings(prop.Items != null);
					array = new object[UiHelper.ChartStyleSettings.DashStyles.Length];
					((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
					for (int l = 0; l < UiHelper.ChartStyleSettings.DashStyles.Length; l++)
					{
						array[l] = UiHelper.ChartStyleSettings.Indices[l];
					}
					((AdvancedComboBox)control).DrawItem += new DrawItemEventHandler(NativeGdi.DrawStyleItem);
				}
				if (prop.TypeCode == 12)
				{
					array = new object[10];
					((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
					// Items are the integers 1 to 10. Item m goes to slot m - 1, so 1 is at index
					// 0 and 10 at index 9. DrawComboItem paints each row.
					for (int m = 1; m < 11; m++)
					{
						array[m - 1] = m;
					}
					((AdvancedComboBox)control).DrawItem += new DrawItemEventHandler(DrawComboItem);
				}
				if (prop.TypeCode == 6)
				{
					// ComboBoxFiller loads this type from prop.Value. Clearing obj keeps the
					// append step below from adding the value as an extra item. Any Items from
					// prop.Items are still added after the fill.
					ComboBoxFiller.Fill(control as AdvancedComboBox, prop.Value);
					obj = null;
				}
				if (array != null)
				{
					((AdvancedComboBox)control).Items.AddRange(array);
				}
				// If the selection object is not in the list, the raw prop.Value is appended
				// before SelectedItem is assigned. For types whose obj was not converted, this
				// adds the current value as a selectable item.
				if (obj != null && !((AdvancedComboBox)control).Items.Contains(obj))
				{
					((AdvancedComboBox)control).Items.Add(prop.Value);
				}
				((AdvancedComboBox)control).SelectedItem = obj;
				((AdvancedComboBox)control).SelectedValueChanged += new EventHandler(HandleComboValueConverted);
				control.Margin = new Padding(3, 2, 3, 2);
				control.Font = ThemeManager.GetInstance().GetFonts().GetControlFont();
				break;
			}
			case 187:
				// The control is built from the value cast to ActionSettings and from the field
				// itself. No further options are applied here.
				control = new ChartControls.AdvancedVerticalScrollbar((ActionSettings)obj, prop);
				((ChartControls.AdvancedVerticalScrollbar)control).ValueChanged += new EventHandler(HandleAtggChanged);
				break;
			case 193:
				control = new AijlEditor(prop);
				((AijlEditor)control).KeyPrefix = prop.Name + "." + ((control as AijlEditor).KeyPrefix);
				((AijlEditor)control).ValueChanged += new EventHandler(HandleAijlChanged);
				break;
			case 185:
				// Unlike the type 6 group, the items come from ArgAsObject and not from Items.
				// Selection goes through UiHelper.SelectComboItem, and changes go to
				// HandleComboSelectionChanged.
				control = new AdvancedComboBox();
				if (prop.IsEditable)
				{
					((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDown;
				}
				else
				{
					((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
				}
				if (prop.ArgAsObject != null)
				{
					((AdvancedComboBox)control).Items.AddRange(prop.ArgAsObject);
				}
				UiHelper.SelectComboItem((AdvancedComboBox)control, obj);
				((AdvancedComboBox)control).SelectedValueChanged += new EventHandler(HandleComboSelectionChanged);
				control.Margin = new Padding(3, 2, 3, 2);
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				break;
			case 188:
			case 225:
				// The options are the choices, and the value is the selected index, which must be
				// a boxed int.
				control = new ChartControls.RadioButtonSelector(prop.ArgAsObject, (int)obj);
				((ChartControls.RadioButtonSelector)control).SelectionChanged += new EventHandler(HandleAtgvChanged);
				break;
			case 128:
				control = new ChartControls.PeriodSelector();
				((ChartControls.PeriodSelector)control).SetVariants(array);
				((ChartControls.PeriodSelector)control).SelectedVariants = prop.Value.ToString();
				((ChartControls.PeriodSelector)control).VariantsChanged += new EventHandler(HandleObjectValueChanged);
				break;
			case 60:
				control = new ColorTextBox();
				((ColorTextBox)control).OnText = global::Charting.Localization2.Translate((string)prop.Items[0]);
				((ColorTextBox)control).OffText = global::Charting.Localization2.Translate((string)prop.Items[1]);
				((ColorTextBox)control).Checked = (bool)prop.Value;
				((ColorTextBox)control).CheckedChanged += new EventHandler(HandleOpValueChanged);
				control.Margin = new Padding(0, 3, 3, 3);
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				break;
			case 17:
			case 56:
			case 170:
			{
				FileBrowser fileBrowser = null;
				// Type 56 also passes the property name to the browser. Types 17 and 170 use the
				// two-argument constructor. All three start from the value's text, the file folder
				// and prop.SelectorType.
				if (prop.TypeCode == 56)
				{
					fileBrowser = new FileBrowser(prop.Name, prop.Value.ToString(), prop.SelectorType);
				}
				else
				{
					fileBrowser = new FileBrowser(prop.Value.ToString(), prop.SelectorType);
				}
				fileBrowser.InitialFolder = prop.FileFolder;
				if (prop.Value != null)
				{
					fileBrowser.Path = prop.Value.ToString();
				}
				if (prop.TypeCode == 17)
				{
					// Filters for type 17 depend on FileType. Sounds get a wav filter. Zip gets a
					// zip filter and an optional default file name from the first option. Any
					// other FileType, and all of type 170, keep the browser's default filter.
					if (prop.FileType == FileTypesClassifier.ftSounds)
					{
						fileBrowser.Filter = "Wav files (*.wav)|*.wav";
					}
					else if (prop.FileType == FileTypesClassifier.ftZip)
					{
						fileBrowser.Filter = "Zip files (*.zip)|*.zip";
						if (prop.ArgAsObject != null && prop.ArgAsObject.Length != 0)
						{
							fileBrowser.DefaultFileName = prop.ArgAsObject[0].ToString();
						}
					}
				}
				if (prop.TypeCode == 56)
				{
					fileBrowser.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.bmp, *png) | *.jpg; *.jpeg; *.jpe; *.bmp; *.png";
				}
				fileBrowser.PathChanged += new EventHandler(HandleOtValueChanged);
				fileBrowser.Margin = new Padding(0, 0, 3, 3);
				fileBrowser.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				control = fileBrowser;
				break;
			}
			case 183:
				control = new ChartControls.PairColorSelector();
				((ChartControls.PairColorSelector)control).Value = (AtgoValue)prop.Value;
				((ChartControls.PairColorSelector)control).Hint = prop.Tooltip;
				((ChartControls.PairColorSelector)control).ColorsChanged += new EventHandler(HandleAtgoChanged);
				break;
			case 186:
				control = new AiczEditor(prop);
				((AiczEditor)control).ValueChanged += new EventHandler(HandleAiczChanged);
				break;
			case 191:
				control = new ChartControls.ScalperTradingModeControl(prop);
				((ChartControls.ScalperTradingModeControl)control).Changed += new EventHandler(HandleStateValueChanged);
				break;
			case 26:
				if (prop.Items != null)
				{
					control = new OqEditor(true);
				}
				else
				{
					control = new OqEditor(false);
				}
				((OqEditor)control).SelectedFont = (Font)prop.Value;
				((OqEditor)control).FontValueChanged += new EventHandler(HandleOqValueChanged);
				break;
			case 61:
			{
				CellInfoTextBox cellInfoTextBox = new CellInfoTextBox();
				control = cellInfoTextBox;
				control.Text = prop.Value.ToString();
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				cellInfoTextBox.TextChanged += new EventHandler(HandleEditTextChanged);
				break;
			}
			case 55:
			{
				// The value is an InstrumentDescription that is resolved through the session's
				// instrument cache. A null value, or a description the cache does not find, leaves
				// instrument null and sets flag.
				control = new InstrumentPicker(null, InstrumentSelectorMode.Settings);
				IInstrument instrument = null;
				if (prop.Value != null)
				{
					InstrumentDescription description = prop.Value as InstrumentDescription;
					instrument = ((IInstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(description);
				}
				flag = instrument == null;
				((InstrumentPicker)control).SelectInstrumentInternalAsync(instrument, false);
				((InstrumentPicker)control).InstrumentsChanged += new InstrumentsChangedHandler(HandleInstrumentsChanged);
				break;
			}
			case 155:
			{
				InstrumentPicker instrumentPicker = new InstrumentPicker(null, InstrumentSelectorMode.Settings)
				{
					IsListModeEnabled = true
				};
				// List mode starts with no selection. Only descriptions that resolve to
				// instruments are added. For example, three descriptions of which one is unknown
				// give two instruments and leave flag false, while an empty or missing list sets
				// flag.
				instrumentPicker.SelectInstrumentInternalAsync(null, false);
				List<IInstrument> instruments = new List<IInstrument>();
				List<InstrumentDescription> descriptions = prop.Value as List<InstrumentDescription>;
				if (descriptions != null)
				{
					foreach (InstrumentDescription description in descriptions)
					{
						IInstrument instrument = ((IInstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(description);
						if (instrument != null)
						{
							instruments.Add(instrument);
						}
					}
					if (instruments.Count > 0)
					{
						instrumentPicker.SetInstruments(instruments);
					}
				}
				flag = instruments.Count == 0;
				instrumentPicker.InstrumentsChanged += new InstrumentsChangedHandler(HandleInstrumentsChanged);
				control = instrumentPicker;
				break;
			}
			case 57:
			{
				// The account list comes from the account cache's filtered accounts. The stored
				// value is an account id string, and it is only looked up when it is not empty, so
				// an empty value shows the list with no preselected account.
				MultiSelectBox multiSelectBox = new MultiSelectBox
				{
					UseAllItem = prop.AllowAll,
					AllowEmptySelection = prop.AllowNone
				};
				Account account = null;
				string accountId = prop.Value as string;
				TradeHistory.DataCache2 cache = global::Charting.UserSession.Current.DCache; // (the session's data cache, as :374 reads it)
				if (!string.IsNullOrEmpty(accountId))
				{
					account = cache.AccountCache.FindAccount(prop.Value.ToString());
				}
				multiSelectBox.AddItems(cache.AccountCache.GetFilteredAccounts(true, true, false), false, account);
				multiSelectBox.StandardSelectedItemsChanged += new EventHandler(HandleSelectionChanged);
				control = multiSelectBox;
				break;
			}
			case 206:
			{
				ValueControl valueControl = new ValueControl();
				valueControl.AllowAll = prop.AllowAll;
				valueControl.AllowNone = prop.AllowNone;
				valueControl.ToolTipText = prop.Tooltip;
				Account account = null;
				// The value is used through the `as` cast without a null check, so it must be an
				// AccountValue. The account list is filled only when the id resolves to an
				// account.
				AccountValue accountValue = prop.Value as AccountValue;
				if (!string.IsNullOrEmpty(accountValue.AccountId))
				{
					account = global::Charting.UserSession.Current.GetAccounts().FindAccount(accountValue.AccountId);
				}
				valueControl.SetAccount(account, accountValue.SelectedValue);
				if (account != null)
				{
					valueControl.Accounts = account.ToList();
				}
				valueControl.ValueChanged += new Action<ValueControl>(HandleValueControlChanged);
				control = valueControl;
				break;
			}
			case 189:
				// A date editor built from prop.DateOptions. Its Schedule is the value as a
				// DateSchedule, or null for any other type.
				control = new DateHost(prop.DateOptions);
				((DateHost)control).Schedule = (prop.Value as DateSchedule);
				((DateHost)control).ValueChanged += new EventHandler(HandleBooleanEditorChanged);
				break;
			case 171:
				// Multiline variant of the text box (120 high). Edits are routed to
				// ValidateEmailText instead of HandleTextValidating, and MaxLength is never set.
				control = new AdvancedTextBox();
				control.Text = ((obj != null) ? obj.ToString() : string.Empty);
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				if (Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				else if (!string.IsNullOrEmpty(prop.Name) && Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				((AdvancedTextBox)control).Multiline = true;
				((AdvancedTextBox)control).Height = 120;
				((AdvancedTextBox)control).TextChanged += new EventHandler(ValidateEmailText);
				break;
			case 172:
				// The button text is a fixed translation. The description is produced from the
				// value when it is an OrderParamTable, and from null otherwise.
				control = new ActionButtonEditor();
				((ActionButtonEditor)control).Button.Text = global::Charting.Localization2.Translate("property.actions.neworder");
				((ActionButtonEditor)control).SetDescription(ParamTableFormatter.DescribeParams(obj as OrderParamTable));
				control.Margin = new Padding(3, 2, 3, 1);
				((ActionButtonEditor)control).Button.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				((ActionButtonEditor)control).ActionClicked += new EventHandler(HandleNewOrderClicked);
				break;
			case 20:
				// Another multiline text box (120 high). It differs from type 171 only in
				// reporting edits through HandleTextChanged.
				control = new AdvancedTextBox();
				control.Text = ((obj != null) ? obj.ToString() : string.Empty);
				control.Font = ThemeManager.GetInstance().GetFonts().GetTextFont();
				if (Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				else if (!string.IsNullOrEmpty(prop.Name) && Localization.IsHidden(prop.Name + ".watermark"))
				{
					((AdvancedTextBox)control).WatermarkText = global::Charting.Localization2.Translate(prop.Name + ".watermark");
				}
				((AdvancedTextBox)control).TextChanged += new EventHandler(HandleTextChanged);
				((AdvancedTextBox)control).Multiline = true;
				((AdvancedTextBox)control).Height = 120;
				break;
			case 21:
			{
				// A read-only check list. The table is bound to an empty GridCell row model and
				// locked against sorting, reordering, resizing, dropping, multi-select and
				// editing. Column 1 is a fixed 32-pixel check column, and column 2 holds
				// left-aligned text.
				control = new QuickTable();
				QuickTable quickTable = control as QuickTable;
				quickTable.BindTable(new GridCell(null), null);
				quickTable.AllowSorting = false;
				quickTable.AllowColumnReorder = false;
				quickTable.AllowColumnResize = false; // (the table's column resizing)
				quickTable.AllowDrop = false;
				quickTable.ShowGridLines = false;
				quickTable.ShowToolTips = false;
				quickTable.FullRowSelect = true;
				quickTable.ToggleMode = GridToggle.Option1;
				quickTable.HeaderVisible = true;
				quickTable.AllowMultiSelect = false;
				quickTable.ShowRowHeaders = false;
				quickTable.AllowEdit = false;
				quickTable.columns[1].IsCheckBox = true;
				quickTable.columns[1].IsFixedWidth = true;
				quickTable.columns[1].Width = 32;
				quickTable.columns[2].Alignment = AccountSelection.ColumnAlignment.Left; // (the table's own alignment kinds)
				quickTable.ShowFocus = false;
				quickTable.AutoSizeColumns = true;
				quickTable.AutoSizeColumns = true; // (the columns fill the table: GridAlignment.Fill)
				// (The table's edit handler shape, AfterEditHandler, is also its RowCheckChanged event's.)
				quickTable.AfterEditItem += new QuickTable.AfterEditHandler(HandleCellValueChanged);
				quickTable.ColumnChanged += new QuickTable.ColumnChangedHandler(HandleColumnChanged);
				quickTable.AlternateRowBackColor = ThemeManager.GetInstance().ActiveTheme.Colors.TableAlternativeBackgroundColor;
				quickTable.Height = 170;
				quickTable.Name = "quickTable";
				quickTable.FillEmptySpace = true;
				// Rows are created only when the options form a ComboItem array. An item whose
				// text Localization.IsHidden reports as hidden gets no row.
				object options = prop.ArgAsObject;
				if (options is Utils.ComboItem[])
				{
					Utils.ComboItem[] comboItems = (Utils.ComboItem[])options;
					for (int n = 0; n < comboItems.Length; n++)
					{
						if (!Localization.IsHidden(comboItems[n].Text))
						{
							GridCell.AddRow(quickTable, comboItems[n].Text, comboItems[n].value, false);
						}
					}
				}
				string[] selected = null;
				if (obj != null)
				{
					// The value is a comma-separated list of row values, and empty parts are
					// dropped. For example, "a,,b" yields "a" and "b". Each key checks the first
					// row whose value text matches it, and keys that match no row are ignored.
					selected = obj.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				}
				if (selected != null)
				{
					for (int s = 0; s < selected.Length; s++)
					{
						for (int r = 0; r < quickTable.Rows.Count; r++)
						{
							GridCell cell = (GridCell)quickTable.Rows[r].Item;
							if (cell.Value != null && cell.Value.ToString() == selected[s])
							{
								cell.Checked = true;
								// UpdateCell refreshes the row display after its Checked flag
								// changes.
								quickTable.Rows[r].UpdateCell(quickTable.Rows[r].Cells);
								break;
							}
						}
					}
				}
				quickTable.AutoFitColumn(quickTable.columns[1]);
				break;
			}
			case 180:
			{
				control = new BoolEditor();
				((BoolEditor)control).Minimum = (int)prop.MinValue;
				((BoolEditor)control).Maximum = (int)prop.MaxValue;
				((BoolEditor)control).ValueChanged += new EventHandler(HandleBoolEditorChanged);
				((BoolEditor)control).Value = (int)prop.Value;
				// Whatever the editor ends up holding after the assignment is written back to
				// prop.Value when it differs, so the property matches what the editor shows.
				int value = ((BoolEditor)control).Value;
				if ((int)prop.Value != value)
				{
					prop.Value = value;
				}
				break;
			}
			case 181:
				control = new OptionalEditor();
				((OptionalEditor)control).ValueChanged += new EventHandler(HandleOptionalValueChanged);
				// Only string values are loaded. Any other value leaves the editor at its default.
				if (prop.Value is string)
				{
					((OptionalEditor)control).Value = (string)prop.Value;
				}
				break;
			case 201:
			{
				LoginTestOptions loginTestOptions = null;
				// The first option, when it is a LoginTestOptions, configures the tester.
				// Otherwise the tester is built with null.
				if (prop.ArgAsObject != null && prop.ArgAsObject[0] != null && prop.ArgAsObject[0] is LoginTestOptions)
				{
					loginTestOptions = (prop.ArgAsObject[0] as LoginTestOptions);
				}
				control = new LoginTestEditor(loginTestOptions);
				if (obj != null)
				{
					((LoginTestEditor)control).ConnectionStringBox.Text = obj.ToString();
				}
				((LoginTestEditor)control).ConnectionStringBox.TextChanged += new EventHandler(HandleTextValidating);
				((LoginTestEditor)control).ConnectionStringBox.Tag = new BindingRelation(prop, properties, updateRelationFunc, valueChangedFunc, prop.DependentNames);
				((LoginTestEditor)control).TestButton.Text = global::Charting.Localization2.Translate("screen.LoginScreen.Settings.TestButton");
				((LoginTestEditor)control).TestButton.Style = AdvancedButtonStyle.Standard;
				break;
			}
			case 202:
				control = new AdvancedButton();
				// The button's text and click handler come straight from the ButtonAction value.
				// There is no change handler, because the button edits nothing.
				if (obj != null && prop.Value is ButtonAction)
				{
					ButtonAction buttonAction = (ButtonAction)prop.Value;
					control.Text = buttonAction.text;
					control.Click += buttonAction.clickHandler;
				}
				break;
			case 211:
			{
				// The grid works on the value as a GridModel (null for any other type). It reports
				// activation, reordering and cell edits through three separate handlers.
				GridControl gridControl = new GridControl(prop.Value as GridModel);
				gridControl.ItemActivated += new Action<object, ITableItem>(HandleItemActivated);
				gridControl.ItemIndexChanged += new Action<object, ITableItem, int>(HandleItemIndexChanged);
				gridControl.ItemValueEdited += new QuickTable.AfterEditHandler(HandleItemValueEdited);
				control = gridControl;
				break;
			}
			case 212:
			{
				ItemEditor itemEditor = null;
				// A ValueRange<TimeSpan> value seeds the editor. Any other value gives the editor
				// its defaults.
				if (prop.Value is ValueRange<TimeSpan>)
				{
					itemEditor = new ItemEditor((ValueRange<TimeSpan>)prop.Value);
				}
				else
				{
					itemEditor = new ItemEditor();
				}
				itemEditor.ValueChanged += new EventHandler<TimingEventArgs>(HandleItemEditorChanged);
				control = itemEditor;
				break;
			}
			case 216:
			{
				Tuple<bool, ValueRange<TimeSpan>> rangeValue = prop.Value as Tuple<bool, ValueRange<TimeSpan>>;
				RangeEditor rangeEditor;
				if (rangeValue != null)
				{
					rangeEditor = new RangeEditor(rangeValue.Item1, rangeValue.Item2);
				}
				else
				{
					// If the value is not a Tuple<bool, ValueRange<TimeSpan>>, the editor starts
					// disabled with a range of zero to 864,000,000,000 ticks, which is 24 hours.
					rangeEditor = new RangeEditor(false, new ValueRange<TimeSpan>(TimeSpan.Zero, TimeSpan.FromTicks(864000000000L)));
				}
				rangeEditor.Text = prop.Name;
				// ValueChanged is combined manually, so it is a delegate field and not an event.
				// Combining keeps any handler already on it.
				rangeEditor.ValueChanged = (EventHandler)Delegate.Combine(rangeEditor.ValueChanged, new EventHandler(HandleRangeChanged));
				control = rangeEditor;
				break;
			}
			case 213:
			{
				DateRangeEditor dateRangeEditor = new DateRangeEditor();
				// A direct cast: the value must be a DateRangeValue, whose start, end and kind are
				// copied into the editor.
				DateRangeValue dateRangeValue = (DateRangeValue)prop.Value;
				dateRangeEditor.Start = dateRangeValue.StartDate;
				dateRangeEditor.End = dateRangeValue.EndDate;
				dateRangeEditor.Kind = dateRangeValue.Kind;
				dateRangeEditor.ValueChanged += new EventHandler<DateRangeEditor.ValueChangedArgs>(HandleValueEditorChanged);
				control = dateRangeEditor;
				break;
			}
			case 214:
			{
				MultiSelectList multiSelectList = new MultiSelectList();
				multiSelectList.SelectionChanged = (Action<MultiSelectList, List<ListEntry>>)Delegate.Combine(multiSelectList.SelectionChanged, new Action<MultiSelectList, List<ListEntry>>(HandleListChanged));
				// The items come from the first option when it is enumerable. Elements that are
				// not ListEntry are skipped. With no usable options, the list is set to empty.
				IEnumerable enumerable = (prop.ArgAsObject != null && prop.ArgAsObject.Length != 0) ? (prop.ArgAsObject[0] as IEnumerable) : null;
				List<ListEntry> list = new List<ListEntry>();
				if (enumerable != null)
				{
					foreach (object obj7 in enumerable)
					{
						if (obj7 != null && obj7 is ListEntry)
						{
							list.Add((ListEntry)obj7);
						}
					}
				}
				multiSelectList.SetItems(list);
				control = multiSelectList;
				break;
			}
			case 175:
			{
				// The time frame is a direct cast of the value. A boolean first option switches
				// custom time frames on or off.
				ImageEditor imageEditor = new ImageEditor
				{
					TimeFrame = (TimeFrameInfo)prop.Value
				};
				if (prop.ArgAsObject != null && prop.ArgAsObject.Length != 0)
				{
					object obj6 = prop.ArgAsObject[0];
					if (obj6 is bool)
					{
						bool flag2 = (bool)obj6;
						imageEditor.AllowCustom = flag2;
					}
				}
				imageEditor.TimeFrameChanged += new Action<Control, TimeFrameInfo>(HandleTimeFrameChanged);
				control = imageEditor;
				break;
			}
			case 176:
			{
				// A toggle-style button whose click opens the back-testing dialog. Its images come
				// from the active theme.
				AdvancedButton advancedButton = new AdvancedButton
				{
					Style = AdvancedButtonStyle.Blue,
					ImageAlign = ContentAlignment.MiddleCenter,
					Image = ThemeManager.GetInstance().ActiveTheme.GetBitmap("j_velnonix.additinal_instrument_list_default.png", false),
					ImageCheked = ThemeManager.GetInstance().ActiveTheme.GetBitmap("j_velnonix.additinal_instrument_list_checked.png", false),
					AutoCheckOnClick = true,
					Tag = prop.Value
				};
				advancedButton.Click += new EventHandler(OpenBackTestingDialog);
				control = advancedButton;
				break;
			}
			case 218:
			{
				// The constructor takes minimum, maximum and value as ints, which are truncated
				// from the field's values, and both steps are set to 1.
				OptionControl optionControl = new OptionControl((int)prop.MinValue, (int)prop.MaxValue, (int)prop.Value)
				{
					SmallStep = 1u,
					LargeStep = 1u
				};
				optionControl.ValueChanged += new EventHandler(HandleOptionChanged);
				control = optionControl;
				break;
			}
			case 220:
			{
				CheckedItemsEditor checkedItemsEditor = new CheckedItemsEditor(null, null, null);
				checkedItemsEditor.Height = 25;
				checkedItemsEditor.BackColor = Color.Gray;
				// When the value is a CheckedItemsValue, its items, checked items and names are
				// loaded. A non-empty allItemsChecked text becomes the caption. UpdateText runs
				// after all of this so the displayed text reflects the loaded state.
				CheckedItemsValue checkedItemsValue = prop.Value as CheckedItemsValue;
				if (checkedItemsValue != null)
				{
					checkedItemsEditor.AllItems = checkedItemsValue.GetItems();
					checkedItemsEditor.CheckedItems = checkedItemsValue.CheckedItems;
					checkedItemsEditor.ItemNames = checkedItemsValue.ItemNames;
					if (!string.IsNullOrEmpty(checkedItemsValue.allItemsChecked))
					{
						checkedItemsEditor.Caption = checkedItemsValue.allItemsChecked;
					}
				}
				checkedItemsEditor.CheckedText = "Items Cheked";
				checkedItemsEditor.NoneText = "None";
				checkedItemsEditor.ItemsChanged += new EventHandler(HandleItemsUpdated);
				checkedItemsEditor.UpdateText();
				control = checkedItemsEditor;
				break;
			}
			case 222:
			{
				AdvancedComboBox timeZoneCombo = new AdvancedComboBox();
				// Each system time zone becomes a ComboItem pairing its display name with the
				// TimeZoneInfo. The stored value is then selected through
				// UiHelper.SelectComboItem.
				foreach (TimeZoneInfo timeZone in TimeZoneInfo.GetSystemTimeZones())
				{
					timeZoneCombo.Items.Add(new Utils.ComboItem(Utils.GetTimeZoneDisplayName(timeZone, null), timeZone));
				}
				UiHelper.SelectComboItem(timeZoneCombo, prop.Value);
				timeZoneCombo.SelectedValueChanged += new EventHandler(HandleComboValueConverted);
				control = timeZoneCombo;
				break;
			}
			case 224:
			{
				// A labelled text display that shows the property name as its label. The value
				// must be a string, and no change handler is attached.
				LabeledTextHost labeledTextHost = new LabeledTextHost
				{
					Font = ThemeManager.GetInstance().GetFonts().GetControlFont(),
					Text = prop.Name
				};
				labeledTextHost.SetValue((string)prop.Value);
				control = labeledTextHost;
				break;
			}
			default:
				// Unmatched codes still return a control. It shows "Unknown type+" followed by the
				// code, so the property is visible but cannot be edited.
				control = new AdvancedLabel();
				((AdvancedLabel)control).Text = "Unknown type+" + prop.TypeCode.ToString();
				break;
			}
			if (string.IsNullOrEmpty(control.Name))
			{
				control.Name = prop.Name;
			}
			// Every control returned, including the fallback label, carries a BindingRelation
			// built from the same five arguments. Inner controls tagged earlier keep their own
			// Tag, because only the outer control is assigned here.
			control.Tag = new BindingRelation(prop, properties, updateRelationFunc, valueChangedFunc, prop.DependentNames);
			// Anchoring on all four sides makes the control stretch with the space its container
			// gives it.
			control.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			control.ForeColor = ThemeManager.GetInstance().ActiveTheme.Colors.LabelForeColor;
			ToolTipService.Instance().SetToolTip(control, prop.Tooltip, false, false);
			control.Name = prop.Name;
			// For any control that is an AccountEditor<Account>, HandleSelectionChanged runs once
			// with the control as sender. This happens now that the Tag is set. Any exception it
			// throws is swallowed, so building the control never fails at this step.
			AccountEditor<Account> accountEditor = control as AccountEditor<Account>;
			if (accountEditor != null)
			{
				try
				{
					HandleSelectionChanged(accountEditor, EventArgs.Empty);
				}
				catch
				{
				}
			}
			if (prop.TypeCode == 203)
			{
				// Each option is expected to be a two-element object array of a string key and a
				// value. Entries that fail the casts, or that repeat a key, are skipped by the
				// empty catch. For example, {"a", 1}, {"a", 2} keeps only "a" → 1.
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				foreach (object obj8 in prop.ArgAsObject)
				{
					try
					{
						dictionary.Add((string)((object[])obj8)[0], ((object[])obj8)[1]);
					}
					catch
					{
					}
				}
				// The preselected menu key comes from the first element of a two-element value
				// array. Any other value leaves no menu item preselected.
				string text = null;
				if (prop.Value != null && prop.Value is object[])
				{
					object[] array4 = (object[])prop.Value;
					if (array4.Length == 2)
					{
						text = array4[0].ToString();
					}
				}
				((MenuControl)control).SetMenuItems(dictionary, text);
			}
			// This runs after the Tag and the name are assigned, so the instrument handler
			// receives a fully set up control for pickers that resolved nothing.
			if (flag)
			{
				HandleInstrumentsChanged(control);
			}
			return control;
		}
	}
}
