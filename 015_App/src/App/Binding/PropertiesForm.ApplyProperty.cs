/*
 * Copies a stored property value into the control that edits it, choosing the conversion by the
 * property's field type. Numeric kinds first unwrap containers, editors and wrappers down to an
 * AdvancedNumeric and then set its value. Menu, date, combo and toggle kinds each cast the control
 * to their own editor type. All branches except the toggle one log and swallow any cast or
 * conversion failure, so a bad property leaves its control as it was.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Linq;
using System.Windows.Forms;
using DecimalValue = Charting.PriceOffset;

namespace App.Binding
{
	public partial class PropertiesForm : AdvancedForm
	{
		/// <summary>
		/// Returns without doing anything when either argument is null or the field type has no
		/// case below.
		/// </summary>
		public static void ApplyProperty(AppPaths.ConnectionField prop, Control control)
		{
			if (prop == null || control == null)
			{
				return;
			}
			BrokerModels.DoubleValue doubleValue;
			switch (prop.TypeCode)
			{
			case AppPaths.FieldType.Numeric:
			case AppPaths.FieldType.PlainNumeric:
				try
				{
					// Unwrapping the container first lets the next step find an editor or wrapper
					// held inside it.
					if (control is App.Trading.Ui.NumericContainer)
					{
						control = ((App.Trading.Ui.NumericContainer)control).InnerControl;
					}
					// A control that is neither an editor nor a wrapper is cast directly, and an
					// unrelated control throws here and is logged.
					AdvancedNumeric advancedNumeric = control is App.Trading.Ui.NumericEditor ? ((App.Trading.Ui.NumericEditor)control).Numeric : (control is Forms2.NumericWrapper ? ((Forms2.NumericWrapper)control).InnerNumeric : (AdvancedNumeric)control);
					AdvancedNumeric.SetNumericValue(advancedNumeric, Convert.ToDouble(prop.Value));
					if (prop.TypeCode == AppPaths.FieldType.Numeric && prop.ArgAsObject != null)
					{
						// The first argument can switch trading mode on but never off, because it
						// is applied only while the mode is still off.
						if (prop.ArgAsObject.Length != 0 && !advancedNumeric.TradingNumeric && prop.ArgAsObject[0] is bool)
						{
							advancedNumeric.TradingNumeric = (bool)prop.ArgAsObject[0];
						}
						// A second argument that is a string becomes the control's custom error
						// text.
						if (prop.ArgAsObject.Length != 0 && prop.ArgAsObject.Length > 1 && prop.ArgAsObject[1] is string)
						{
							advancedNumeric.SetCustomError(prop.ArgAsObject[1] as string);
						}
					}
					break;
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
					break;
				}
			case AppPaths.FieldType.DecimalNumeric:
				try
				{
					AdvancedNumeric.SetNumericValue(((Forms2.NumericWrapper)control).InnerNumeric, ((DecimalValue)prop.Value).GetPriceOffset());
				}
				catch (Exception ex2)
				{
					Utils.LogException(ex2);
				}
				break;
			case AppPaths.FieldType.MenuNumeric:
			{
				try
				{
					object[] array = prop.Value as object[];
					if (array != null && array.Length > 1)
					{
						Forms2.MenuControl menuControl = control as Forms2.MenuControl;
						// Every item whose tag value equals the second array element is clicked,
						// and then the first element, when it is a double, sets the numeric.
						foreach (ToolStripMenuItem item in menuControl.GetMenuButton().DropDownItems.Cast<ToolStripMenuItem>())
						{
							Forms2.MenuTag tag = item.Tag as Forms2.MenuTag;
							if (tag != null && tag.GetValue().Equals(array[1]))
							{
								item.PerformClick();
							}
						}
						if (array[0] is double)
						{
							AdvancedNumeric.SetNumericValue(menuControl.GetNumeric(), Convert.ToDecimal(array[0]));
						}
					}
				}
				catch (Exception ex3)
				{
					Utils.LogException(ex3);
				}
				break;
			}
			case AppPaths.FieldType.DateTime:
				try
				{
					AdvancedDateTimePicker obj = (AdvancedDateTimePicker)control;
					// The stored double is truncated to a tick count, and the resulting time is
					// shown converted to local time.
					DateTime dateTime = new DateTime((long)(double)prop.Value);
					var timeService = global::Charting.AppContext.Instance.GetSettings();
					obj.Value = timeService.ToLocalTime(dateTime, global::Charting.UserSession.Current.DCache);
				}
				catch (Exception ex4)
				{
					Utils.LogException(ex4);
				}
				break;
			case AppPaths.FieldType.ComboIndex:
				try
				{
					AdvancedComboBox advancedComboBox = control as AdvancedComboBox;
					// When the helper reports that the stored index could not be selected, the
					// combo falls back to its first item.
					if (advancedComboBox != null && !ControlLayout.UiHelper.SelectComboItem(advancedComboBox, (int)prop.Value))
					{
						advancedComboBox.SelectedIndex = 0;
					}
				}
				catch (Exception ex5)
				{
					Utils.LogException(ex5);
				}
				break;
			default:
				return;
			// This branch has no try/catch, so a wrong control or value type throws to the caller,
			// and trading mode is always forced on before the value is set.
			case AppPaths.FieldType.ToggleNumeric:
			{
				Actions.ToggleHost toggleHost = control as Actions.ToggleHost;
				AdvancedNumeric headingUpDnCounter = (((Actions.ToggleHost)control).NumericHost as Forms2.NumericWrapper).InnerNumeric;
				doubleValue = prop.Value as BrokerModels.DoubleValue;
				headingUpDnCounter.TradingNumeric = true;
				AdvancedNumeric.SetNumericValue(headingUpDnCounter, doubleValue.GetValue());
				toggleHost.ToggleButton.Text = doubleValue.GetText();
				toggleHost.ToggleButton.Tooltip = doubleValue.GetTooltip();
				break;
			}
			}
		}
	}
}
