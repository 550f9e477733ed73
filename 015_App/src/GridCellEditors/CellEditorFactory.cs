/*
 * Holds one grid column's editing settings and builds the WinForms control that edits a cell with
 * them. The control is chosen by EditorKind. CreateEditor stores this object in the control's Tag,
 * and every event handler reads it back from the sender's Tag to reach OwningGrid. Handlers end
 * the edit through OwningGrid.EndEdit: true commits, false cancels. The caller reads the result
 * with GetEditorValue and then calls DetachEditor, which clears Tag, unhooks the handlers and
 * disposes the control. So the value must be read before detaching.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Actions;
using App.Grid;
using App.Trading.Ui;
using AppPaths;
using ControlLayout;
using Forms2;
using com.TalnoNor.Trading.cache;
using Utils = com.TalnoNor.Trading.util.Utils;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TimeFrameInfo = Charting3.TimeFrameInfo;
using DateTimeFormatKind = Charting.PropertyKindB;
using ResourceHelper = Localization.Localizer;
using InstrumentPicker = AccountLookup.AdvancedSymbolLookup;
using MultiSelectBox = AccountLookup.AccountLookup2;
using IInstrumentCache = Charting.IInstrumentProvider;

namespace GridCellEditors
{
	public partial class CellEditorFactory
	{
		public const int Unset = -1;
		public const int Default = 0;
		public const int Enabled = 1;

		public Image ImageNormal;
		public Image ImageHover;
		public Image ImagePressed;
		public Image ImageDisabled;
		/// <summary>
		/// Fields below are set by the column owner before CreateEditor runs; only some kinds read
		/// each of them.
		/// </summary>
		public bool ShowBorder = true;
		/// <summary>
		/// Read only by kind 57, where it sets whether sub-accounts are displayed.
		/// </summary>
		public bool AllowPartial = true;
		/// <summary>
		/// Shared by two kinds: it sets AllowNavigationKeys for kind 29 and whether inactive
		/// accounts are listed for kind 57.
		/// </summary>
		public bool IncludeInactive = true;
		/// <summary>
		/// Raised only while OnSelectionCommitted or OnTimeFrameSelected is inside EndEdit(true),
		/// and lowered right after.
		/// </summary>
		public bool SuppressEdit;
		public bool AllowNull;
		public bool HasChanges;
		/// <summary>
		/// The default 3 gives a text box, or a combo box when ComboItems is non-empty.
		/// </summary>
		public int EditorKind = 3;
		public int DefaultIndex = -1;
		public List<string> ItemLabels;
		public List<object> ItemValues;
		public decimal MinimumValue;
		/// <summary>
		/// The default maximum is 10,000,000, used by kinds 0 and 1.
		/// </summary>
		public decimal MaximumValue = new decimal(10000000);
		public decimal Increment = decimal.One;
		public int DecimalPlaces;
		public IEditableCell OwningGrid;
		public string TextFormat;

		/// <summary>
		/// Returns the key of the first region in HitRegions enumeration order that contains p. If
		/// regions overlap, that order decides the result. Returns -1 when HitRegions is null or no
		/// region contains p.
		/// </summary>
		public int GetRegionAt(Point p)
		{
			if (this.HitRegions == null)
			{
				return -1;
			}
			foreach (int key in this.HitRegions.Keys)
			{
				if (this.HitRegions[key].Contains(p))
				{
					return key;
				}
			}
			return -1;
		}
		public bool IsLive = true;

		public Dictionary<int, Rectangle> HitRegions;
		/// <summary>
		/// Builds the editor for info.EditorKind. It returns null for an unknown kind, and for kind
		/// 57 when fewer than two accounts exist. A null result gets no Tag and no handlers.
		/// </summary>
		public static Control CreateEditor(CellEditorFactory info, ITableItem item)
		{
			Control control = null;
			switch (info.EditorKind)
			{
				case 2:
				{
					ColorEditor colorEditor = new ColorEditor();
					colorEditor.ShowAlpha = false;
					// The cell value may be a Color or an int ARGB value. Any other value leaves
					// the editor's default color.
					if (info.Cell.Value is Color)
					{
						colorEditor.SelectedColor = (Color)info.Cell.Value;
					}
					else if (info.Cell.Value is int)
					{
						colorEditor.SelectedColor = Color.FromArgb((int)info.Cell.Value);
					}
					colorEditor.DisplayFormat = info.TextFormat;
					control = colorEditor;
					break;
				}
				case 3:
					// DropDown style keeps free typing possible. An item is preselected only when
					// the cell text exactly matches it.
					if (info.ComboItems != null && info.ComboItems.Count > 0)
					{
						control = new AdvancedComboBox();
						if (info.ComboItems != null)
						{
							((AdvancedComboBox)control).Items.AddRange(info.ComboItems.ToArray());
						}
						((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDown;
						((AdvancedComboBox)control).FocusCuesEnabled = false;
						((AdvancedComboBox)control).AutoComplete = true;
						if (info.ComboItems != null && ((AdvancedComboBox)control).Items.Contains(info.Cell.Text))
						{
							((AdvancedComboBox)control).SelectedItem = info.Cell.Text;
						}
						control.KeyDown += new KeyEventHandler(OnEditorKeyDown);
						((AdvancedComboBox)control).SelectedIndexChanged += new EventHandler(OnSelectionCommitted);
						break;
					}
					// With no combo items, a borderless text box is used, and all of its text is
					// selected so typing replaces it.
					control = new AdvancedTextBox();
					((AdvancedTextBox)control).BorderStyle = BorderStyle.None;
					control.KeyDown += new KeyEventHandler(OnEditorKeyDown);
					if (!string.IsNullOrEmpty(info.Cell.Text))
					{
						control.Text = info.Cell.Text;
						((AdvancedTextBox)control).Select(0, info.Cell.Text.Length);
					}
					break;
				case 29:
					control = new HotkeyTextBox();
					((HotkeyTextBox)control).AllowNavigationKeys = info.IncludeInactive;
					((HotkeyTextBox)control).BorderStyle = BorderStyle.None;
					// Keeps the box at least 21 pixels high.
					control.MinimumSize = new Size(0, 21);
					((HotkeyTextBox)control).EditCompleted += new EventHandler(OnEditCompleted);
					((HotkeyTextBox)control).EditCanceled += new EventHandler(OnEditCanceled);
					if (!string.IsNullOrEmpty(info.Cell.Text))
					{
						control.Text = info.Cell.Text;
						((HotkeyTextBox)control).Select(0, info.Cell.Text.Length);
					}
					break;
				case 5:
				case 7:
				case 8:
				{
					// The constructor flag is false only for kind 7 (date). Kind 8 (time only)
					// hides the drop-down button; 5 shows date and time.
					control = new AdvancedDateTimePicker(info.EditorKind != 7);
					var picker = (AdvancedDateTimePicker)control;

					picker.Format = DateTimePickerFormat.Custom;

					switch (info.EditorKind)
					{
						case 8:
							picker.ButtonDropDown.Visible = false;
							picker.CustomFormat = Utils.GetDateTimeFormat(DateTimeFormatKind.Time);
							break;

						case 7:
							picker.ButtonDropDown.Visible = true;
							picker.CustomFormat = Utils.GetDateTimeFormat(DateTimeFormatKind.Date);
							break;

						default:
							picker.ButtonDropDown.Visible = true;
							picker.CustomFormat = Utils.GetDateTimeFormat(DateTimeFormatKind.DateTime);
							break;
					}

					try
					{
						// If the value is null or can't be parsed, the exception is swallowed and
						// the picker keeps its initial value.
						picker.Value = DateTime.Parse(info.Cell.Value.ToString());
					}
					catch { }

					control.KeyDown += new KeyEventHandler(OnEditorKeyDown);
					break;
				}
				case 27:
				{
					control = new AdvancedComboBox();
					ArrayListCustom items = ((AdvancedComboBox)control).Items;
					object[] array;
					if (info.ItemValues == null)
					{
						// The list holds ItemValues when set, otherwise ItemLabels, and selection
						// follows the same choice.
						array = info.ItemLabels.ToArray();
					}
					else
					{
						array = info.ItemValues.ToArray();
					}
					items.AddRange(array);
					((AdvancedComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
					((AdvancedComboBox)control).FocusCuesEnabled = false;
					control.KeyDown += new KeyEventHandler(OnEditorKeyDown);
					if (info.ItemValues != null)
					{
						// ValueSelector, when set, takes the value from the row item instead of
						// the cell.
						object selectedValue = (info.ValueSelector != null) ? info.ValueSelector(item) : info.Cell.Value;
						UiHelper.SelectComboItem((AdvancedComboBox)control, selectedValue);
					}
					else if (((AdvancedComboBox)control).Items.Contains(info.Cell.Text))
					{
						((AdvancedComboBox)control).SelectedItem = info.Cell.Text;
					}
					((AdvancedComboBox)control).SelectedIndexChanged += new EventHandler(OnSelectionCommitted);
					((AdvancedComboBox)control).OnSameItemSelected += new EventHandler(OnSelectionCommitted);
					break;
				}
				case 55:
				{
					InstrumentSelector selector;
					// Reuses a shared selector when given. Otherwise it builds one over the
					// session's instrument cache, and IsLive sets AutoSelectDefault.
					if (info.SharedSource == null)
					{
						selector = new InstrumentSelector(global::Charting.UserSession.Current.GetInstrumentCache());
						selector.AutoSelectDefault = info.IsLive;
					}
					else
					{
						selector = info.SharedSource;
					}
					control = new InstrumentPicker(selector, null, InstrumentPickerOptions.ShowName | InstrumentPickerOptions.Embedded)
					{
						MaximumSize = Size.Empty
					};
					((InstrumentPicker)control).ShowCurrentComboInstrument(info.InstrumentTypes);
					((InstrumentPicker)control).UpdateText(info.Cell.Value as LorbeVik.Cache.Instruments.InstrumentDescription);
					((InstrumentPicker)control).KeyInputSubmited += new ObjectEventHandler(OnInstrumentSubmitted);
					((InstrumentPicker)control).Escaped += new ObjectEventHandler(OnInstrumentEscaped);
					((InstrumentPicker)control).Cancelled += new ObjectEventHandler(OnInstrumentCanceled);
					break;
				}
				case 57:
				{
					List<Account> accounts = global::Charting.UserSession.Current.GetAccounts().GetGeneral(info.IncludeInactive, true, false);
					// With fewer than two accounts, no editor is made; null goes back to the
					// caller.
					if (accounts.Count < 2)
						return null;

					control = new MultiSelectBox()
					{
						MaximumSize = Size.Empty
					};
					((MultiSelectBox)control).OneItemMode = false;
					((MultiSelectBox)control).AllowEmptySelection = false;
					((MultiSelectBox)control).DisplaySubAccounts = info.AllowPartial;
					((MultiSelectBox)control).SetItems(accounts, true, global::Charting.UserSession.Current.GetAccounts().ParseSelection(info.Cell.Text));
					HookAccountsApplied((MultiSelectBox)control); // the box's applied selection (Action<List<Account>>) ends the edit
					break;
				}
				case 175:
					control = new ImageEditor();
					// A cell that holds no TimeFrameInfo starts from new TimeFrameInfo(1).
					if (info.Cell.Value is TimeFrameInfo)
					{
						((ImageEditor)control).TimeFrame = (TimeFrameInfo)info.Cell.Value;
					}
					else
					{
						((ImageEditor)control).TimeFrame = new TimeFrameInfo(1);
					}
					((ImageEditor)control).TimeFrameChanged += OnTimeFrameSelected;
					break;
				case 1:
					control = new NumericWrapper();
					((NumericWrapper)control).InnerNumeric.KeyDown += new KeyEventHandler(OnEditorKeyDown);
					((NumericWrapper)control).SetMinimum(info.MinimumValue);
					((NumericWrapper)control).SetMaximum(info.MaximumValue);
					((NumericWrapper)control).SetIncrement(info.Increment);
					((NumericWrapper)control).SetDecimalPlaces(info.DecimalPlaces);

					// The increment is then overwritten with 10^-DecimalPlaces, so info.Increment
					// only holds if this fails. For example, DecimalPlaces 2 gives a step of 0.01.
					UiHelper.ApplyNumericIntervals(((NumericWrapper)control).InnerNumeric, info.NumericIntervals);
					try
					{
						((NumericWrapper)control).SetIncrement((decimal)Math.Pow(10, -(double)info.DecimalPlaces));
					}
					catch
					{ }
					object value = info.Cell.Value;
					// Only a double value that is not NaN is loaded; anything else leaves the
					// control's initial value.
					if (value is double)
					{
						double num2 = (double)value;
						if (!double.IsNaN(num2))
						{
							AdvancedNumeric.SetNumericValue(((NumericWrapper)control).InnerNumeric, (decimal)num2);
						}
					}
					((NumericWrapper)control).InnerNumeric.Select(0, 10);
					break;
				case 0:
					control = new AdvancedNumeric();
					control.KeyDown += new KeyEventHandler(OnEditorKeyDown);
					((AdvancedNumeric)control).Minimum = info.MinimumValue;
					((AdvancedNumeric)control).Maximum = info.MaximumValue;
					((AdvancedNumeric)control).Increment = info.Increment;
					((AdvancedNumeric)control).DecimalPlaces = info.DecimalPlaces;

					// Only an int cell value is loaded here.
					if (info.Cell.Value is int)
					{
						AdvancedNumeric.SetNumericValue((AdvancedNumeric)control, (int)info.Cell.Value);
					}
					((AdvancedNumeric)control).Select(0, 10);
					break;
				case 51:
					control = new EmptyEditor();
					break;
				default:
					return null;
			}
			// Tag is what every handler and GetEditorValue read; the editor is useless without it.
			control.Tag = info;

			if (control is AccountEditor<Account>)
			{
				control.LostFocus += new EventHandler(OnEditorLostFocus);
			}
			else if (control is NumericWrapper)
			{
				((NumericWrapper)control).InnerNumeric.LostFocus += new EventHandler(OnEditorLostFocus);
				((NumericWrapper)control).InnerNumeric.Tag = info;
			}
			else
			{
				control.LostFocus += new EventHandler(OnEditorLostFocus);
			}
			return control;
		}
		private static void OnInstrumentSubmitted(object sender)
		{
			// Commits only if the grid is still editing.
			CellEditorFactory info = (CellEditorFactory)((Control)sender).Tag;
			if (info.OwningGrid.IsEditing)
			{
				info.OwningGrid.EndEdit(true);
			}
		}
		private static void OnAccountsApplied(object sender, bool apply)
		{
			CellEditorFactory info = (CellEditorFactory)((Control)sender).Tag;
			if (!info.OwningGrid.IsEditing)
			{
				return;
			}
			info.OwningGrid.EndEdit(true);
		}
		private static void OnInstrumentEscaped(object sender)
		{
		}
		private static void OnInstrumentCanceled(object sender)
		{
			((CellEditorFactory)((Control)sender).Tag).OwningGrid.EndEdit(false);
		}
		private static void OnEditCanceled(object sender, EventArgs e)
		{
			((CellEditorFactory)((Control)sender).Tag).OwningGrid.EndEdit(false);
		}
		private static void OnEditCompleted(object sender, EventArgs e)
		{
			((CellEditorFactory)((Control)sender).Tag).OwningGrid.EndEdit(true);
		}
		/// <summary>
		/// Commits right away when an item is picked; with kind 27 this includes picking the
		/// already selected item again.
		/// </summary>
		private static void OnSelectionCommitted(object sender, EventArgs e)
		{
			CellEditorFactory info = (CellEditorFactory)((Control)sender).Tag;
			info.SuppressEdit = true;
			info.OwningGrid.EndEdit(true);
			info.SuppressEdit = false;
		}
		private static void OnTimeFrameSelected(Control sender, TimeFrameInfo obj)
		{
			CellEditorFactory info = (CellEditorFactory)sender.Tag;
			// The chosen period is written into the cell before the commit.
			info.Cell.Value = obj.Period;
			info.SuppressEdit = true;
			info.OwningGrid.EndEdit(true);
			info.SuppressEdit = false;
		}
		/// <summary>
		/// Must run once per editor created by CreateEditor; Tag must still hold the settings
		/// object, and is set to null here. Handlers are removed by kind before the control is
		/// disposed.
		/// </summary>
		public static void DetachEditor(Control editingControl)
		{
			CellEditorFactory info = (CellEditorFactory)editingControl.Tag;
			editingControl.Tag = null;
			switch (info.EditorKind)
			{
				case 3:
					editingControl.KeyDown -= OnEditorKeyDown;
					break;
				case 29:
					((HotkeyTextBox)editingControl).EditCompleted -= OnEditCompleted;
					((HotkeyTextBox)editingControl).EditCanceled -= OnEditCanceled;
					break;
				case 5:
				case 7:
					editingControl.KeyDown -= OnEditorKeyDown;
					break;
				case 27:
					editingControl.KeyDown -= OnEditorKeyDown;
					((AdvancedComboBox)editingControl).SelectedIndexChanged -= OnSelectionCommitted;
					((AdvancedComboBox)editingControl).OnSameItemSelected -= OnSelectionCommitted;
					break;
				case 55:
					((InstrumentPicker)editingControl).Escaped -= OnInstrumentEscaped;
					((InstrumentPicker)editingControl).Cancelled -= OnInstrumentCanceled;
					((InstrumentPicker)editingControl).KeyInputSubmited -= OnInstrumentSubmitted;
					break;
				case 57:
					UnhookAccountsApplied((MultiSelectBox)editingControl);
					break;
				case 175:
					editingControl.KeyDown -= OnEditorKeyDown;
					((ImageEditor)editingControl).TimeFrameChanged -= OnTimeFrameSelected;
					break;
				// The inner numeric's Tag is cleared too, matching what CreateEditor set on it.
				case 1:
					((NumericWrapper)editingControl).InnerNumeric.Tag = null;
					((NumericWrapper)editingControl).InnerNumeric.KeyDown -= OnEditorKeyDown;
					break;
				case 0:
					editingControl.KeyDown -= OnEditorKeyDown;
					break;
			}
			if (editingControl is AccountEditor<Account>)
			{
				editingControl.LostFocus -= OnEditorLostFocus;
			}
			else if (editingControl is NumericWrapper)
			{
				((NumericWrapper)editingControl).InnerNumeric.LostFocus -= OnEditorLostFocus;
			}
			else
			{
				editingControl.LostFocus -= OnEditorLostFocus;
			}
			editingControl.Dispose();
		}
		/// <summary>
		/// Reads the value by kind; comboIndex is always -1 here.
		/// </summary>
		public static object GetEditorValue(Control editingControl, out int comboIndex)
		{
			CellEditorFactory info = (CellEditorFactory)editingControl.Tag;
			comboIndex = -1;
			switch (info.EditorKind)
			{
				case 3:
					// Kind 3 returns the text whether the editor is a text box or a combo box.
					return editingControl.Text;
				case 29:
					return ((HotkeyTextBox)editingControl).Text;
				case 1:
					// Typed text not yet applied is applied first; failures are ignored and the
					// current value is read.
					try
					{
						((NumericWrapper)editingControl).ApplyManual();
					}
					catch
					{ }
					return (double)((NumericWrapper)editingControl).GetValue();
				case 0:
					// The decimal value is cast to int, dropping any fractional part.
					return (int)((AdvancedNumeric)editingControl).Value;
				case 27:
				{
					// ComboItem entries are unwrapped to their value; other items come back as
					// they are.
					object selectedItem = ((AdvancedComboBox)editingControl).SelectedItem;
					if (selectedItem is Utils.ComboItem)
					{
						selectedItem = ((Utils.ComboItem)selectedItem).value;
					}
					return selectedItem;
				}
				case 5:
				case 7:
				case 8:
					return ((AdvancedDateTimePicker)editingControl).Value;
				case 175:
					return ((ImageEditor)editingControl).TimeFrame;
				case 55:
					// Returns null when no instrument is selected.
					return (editingControl as InstrumentPicker)?.SelectedInstrument?.InstrumentDescription;
				case 57:
					return ((MultiSelectBox)editingControl).SelectedItems;
				case 2:
					// Returns an int ARGB, which CreateEditor reads back on the next edit.
					return ((ColorEditor)editingControl).SelectedColor.ToArgb();
				default:
					return null;
			}
		}
		private static void OnEditorLostFocus(object sender, EventArgs e)
		{
			CellEditorFactory info = (CellEditorFactory)((Control)sender).Tag;
			// Kinds 175 and 2 never commit on focus loss. Date pickers 5 and 7 skip the commit
			// while their drop-down button has focus, so opening the calendar does not end the
			// edit.
			if (info.EditorKind == 175 || info.EditorKind == 2 || ((info.EditorKind == 7 || info.EditorKind == 5) && ((AdvancedDateTimePicker)sender).ButtonDropDown.Focused))
			{
				return;
			}
			info.OwningGrid.EndEdit(true);
		}
		private static void OnEditorKeyDown(object sender, KeyEventArgs e)
		{
			// Escape cancels and Return commits; no other key ends the edit.
			if (e.KeyCode == Keys.Escape)
			{
				((CellEditorFactory)((Control)sender).Tag).OwningGrid.EndEdit(false);
			}
			if (e.KeyCode == Keys.Return)
			{
				((CellEditorFactory)((Control)sender).Tag).OwningGrid.EndEdit(true);
			}
		}
		public InstrumentSelector SharedSource;
		public List<string> ComboItems;
		/// <summary>
		/// Loaded once, when the type is first used.
		/// </summary>
		public static Image DeleteBlendImage = ResourceHelper.GetImage("resources.main.action_deleteBlend.gif");

		public CellEditorFactory()
		{
			// Every instrument type is allowed by default; kind 55 passes this set to the picker.
			InstrumentTypes = InstrumentTypeFlags.All;
		}
	}
}
