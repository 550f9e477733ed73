/*
 * Most of these static handlers copy a changed editor control's value into the field it is bound
 * to. A handler first checks the sender's type and that its Tag holds a BindingRelation, and
 * returns silently if either check fails. It then writes the control's value into
 * relation.Field.Value, converting it where the field's TypeCode selects a conversion, and calls
 * RaiseRelation. RaiseRelation notifies the relation's ValueChanged callback and, when the field
 * has dependent names and a target, applies those dependencies and may call Committed. The
 * checked-item table handlers build a comma-separated id string, the numeric handler can find its
 * relation on a parent container, and DrawComboItem owner-draws line-width combo items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System.Collections;
using System.Drawing;
using System.Text.RegularExpressions;
using LorbeVik.Cache.Instruments;
using App.ConnectionSetup;
using App.Grid;
using App.Trading.Ui;
using AppPaths;
using Actions;
using BrokerModels;
using ChartStyles;
using DebugVisualization;
using Editors;
using Forms2;
using GridCellEditors;
using Timing;
using TimeFrames;
using ColorEditor = OrderEntry2.ColorButton;
using OqEditor = AccountSelection.FontSelector;
using TimeFrameInfo = Charting3.TimeFrameInfo;
using DecimalValue = Charting.PriceOffset;
using ListEntry = Charting.NamedFlag;
using CheckedItemsData = Charting.BoolValueOptions;
using InstrumentPicker = AccountLookup.AdvancedSymbolLookup;
using MultiSelectBox = AccountLookup.AccountLookup2;
using InstrumentSelectorMode = AccountLookup.InstrumentSelectorMode;
using InstrumentsChangedHandler = AccountLookup.InstrumentsChangedHandler;
using IInstrumentCache = Charting.IInstrumentProvider;
using ColorEditor2 = OrderEntry2.ColorButton;
using DrawItemHelper = AdvancedControls.CustomDrawEventArgs;

namespace App.Binding
{
    using GridRow = QuickTableControls.TableRow;
    using QuickTable = QuickTableControls.QuickTable;
    public partial class PropertiesForm : AdvancedForm
    {
        #region Events

        #region Controls

        /// <summary>
        /// Wraps the whole list in a one-element object array and assigns it to Field.Values rather
        /// than Field.Value, so the field receives the list as its single entry.
        /// </summary>
        private static void HandleListChanged(object sender, List<ListEntry> list)
        {
            MultiSelectList control = sender as MultiSelectList;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            relation.Field.Values = new object[] { list };
            RaiseRelation(relation);
        }

        /// <summary>
        /// Reads DateRange from the control itself; the event arguments are not used.
        /// </summary>
        private static void HandleValueEditorChanged(object sender, DateRangeEditor.ValueChangedArgs e)
        {
            DateRangeEditor control = sender as DateRangeEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.DateRange;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Stores the editor's EditedItem; the TimingEventArgs carry nothing that is read here.
        /// </summary>
        private static void HandleItemEditorChanged(object sender, TimingEventArgs e)
        {
            ItemEditor control = sender as ItemEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.EditedItem;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Packs the enabled flag and the TimeSpan range into one Tuple, so a single field value
        /// says both whether the range applies and what its bounds are, for example (true,
        /// 09:00–17:00).
        /// </summary>
        private static void HandleRangeChanged(object sender, EventArgs e)
        {
            RangeEditor control = sender as RangeEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = new Tuple<bool, ValueRange<TimeSpan>>(control.IsEnabled, control.Range);
            RaiseRelation(relation);

        }

        /// <summary>
        /// Takes the Control directly rather than an object sender, and uses an as-cast, so a Tag
        /// that is not a BindingRelation is skipped without error.
        /// </summary>
        private static void HandleTimeFrameChanged(Control sender, TimeFrameInfo tfInfo)
        {
            if (sender == null)
            {
                return;
            }

            var relation = sender.Tag as BindingRelation;

            if (relation != null)
            {
                relation.Field.Value = tfInfo;
                RaiseRelation(relation);
            }
        }


        /// <summary>
        /// Edits a list of back-testing items in a modal dialog seeded with an array copy of the
        /// current list, and replaces the field value only when the dialog returns OK. Unlike the
        /// other handlers, it does not call RaiseRelation after assigning.
        /// </summary>
        private static void OpenBackTestingDialog(object sender, EventArgs e)
        {
            var sb = sender as AdvancedButton;
            if (sb == null)
            {
                return;
            }

            var relation = sb.Tag as BindingRelation;

            if (relation != null)
            {
                var oldValues = relation.Field.Value as List<ScripItemBackTestingData>;
                if (oldValues != null)
                {
                    using (var f = new ScriptDataEditForm(oldValues.ToArray()))
                    {
                        // Bounds are in the parent's client coordinates, so converting through the
                        // parent gives the button's screen rectangle. The dialog's top-left is
                        // placed at the button's bottom-left, and Manual start position is what
                        // makes Location take effect.
                        var btnRect = sb.Parent.RectangleToScreen(sb.Bounds);
                        f.StartPosition = FormStartPosition.Manual;
                        f.Location = new Point(btnRect.Left, btnRect.Bottom);
                        f.TopMost = true;
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            relation.Field.Value = f.ResultItems;
                        }
                    }
                }

                // Resets the button's checked state once the relation is known, whether the dialog
                // ran, was cancelled, or the field did not hold a list.
                sb.Checked = false;
            }


        }


        /// <summary>
        /// Reacts to a menu item carrying a MenuTag by rerunning HandleNumericValueChanged with the
        /// owner's numeric control as sender. For TypeCode 203, that handler also reads the checked
        /// drop-down item, so the menu choice is stored together with the current number.
        /// </summary>
        private static void HandleMenuItemClick(object sender, EventArgs e)
        {

            if (!(sender is ToolStripMenuItem))
                return;

            // Any exception from the tag owner or the numeric handler is discarded, so a failing
            // menu click leaves the field as it was.
            try
            {
                var item = (sender as ToolStripMenuItem);
                if (item.Tag is MenuTag)
                {
                    HandleNumericValueChanged(((MenuTag)item.Tag).Owner.GetNumeric(), null);
                }

            }
            catch
            { }


        }


        /// <summary>
        /// Despite the handler's name, the sender is a DateHost, and its Value is what is stored.
        /// </summary>
        private static void HandleBooleanEditorChanged(object sender, EventArgs e)
        {
            DateHost control = sender as DateHost;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.Value;
            RaiseRelation(relation);
        }


        /// <summary>
        /// Field.Value is written only while the text box has a parent, but RaiseRelation runs in
        /// both cases; a detached box therefore notifies listeners with the field's previous value.
        /// </summary>
        private static void HandleTextChanged(object sender, EventArgs e)
        {
            AdvancedTextBox control = sender as AdvancedTextBox;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            if (control.Parent != null)
                ((BindingRelation)control.Tag).Field.Value = control.Text;
            RaiseRelation((BindingRelation)control.Tag);

        }

        /// <summary>
        /// Column index 1 is the check column: the cell's Checked flag is set from the edited
        /// value, which must be a bool, and its row is redrawn. The checked-id string is then
        /// rebuilt for edits in any column.
        /// </summary>
        private static void HandleCellValueChanged(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            QuickTable quickTable = (QuickTable)sender;
            if (sender == null || !(quickTable.Tag is BindingRelation))
            {
                return;
            }

            if (index == 1)
            {
                var cell = (GridCell)(object)item;
                cell.Checked = (bool)value;
                cell.Row.RefreshColumns(item);
            }

            UpdateCheckedItems(quickTable);
            quickTable.RefreshColumn(quickTable.columns[1]);
        }

        /// <summary>
        /// Any column change rebuilds the checked-id string; which column changed is not used.
        /// </summary>
        private static void HandleColumnChanged(object sender, int columnIndex)
        {
            if (sender != null && sender is QuickTable)
            {
                UpdateCheckedItems((QuickTable)sender);
            }
        }

        /// <summary>
        /// Joins the Value of every checked row with commas and drops the trailing comma. For
        /// example, checked rows with values 3 and 7 give "3,7," and then "3,7"; with nothing
        /// checked the field becomes an empty string. The table's Tag must be a BindingRelation,
        /// because it is cast directly.
        /// </summary>
        private static void UpdateCheckedItems(QuickTable quickTable)
        {
            string checkedIds = string.Empty;
            foreach (GridRow row in quickTable.Rows)
            {
                var cell = (GridCell)(object)row.Item;
                if (cell.Checked)
                {
                    checkedIds = string.Concat(checkedIds, cell.Value.ToString(), ",");
                }
            }

            checkedIds = checkedIds.TrimEnd(',');
            quickTable.RefreshColumn(quickTable.columns[1]);

            // The relation is taken by direct cast here; HandleColumnChanged reaches this point
            // without checking the Tag.
            var relation = (BindingRelation)quickTable.Tag;
            relation.Field.Value = checkedIds;
            RaiseRelation(relation);
        }

        /// <summary>
        /// The grid handlers only forward a notification and copy no value into the field. The
        /// as-cast turns a non-relation Tag into null, which RaiseRelation ignores.
        /// </summary>
        private static void HandleItemActivated(object sender, ITableItem item)
        {
            GridControl control = sender as GridControl;
            if (control == null || control.Tag == null)
            {
                return;
            }

            RaiseRelation(control.Tag as BindingRelation);
        }

        /// <summary>
        /// Selection index changes are treated the same as activation: only a notification is
        /// raised.
        /// </summary>
        private static void HandleItemIndexChanged(object sender, ITableItem item, int index)
        {
            GridControl control = sender as GridControl;
            if (control == null || control.Tag == null)
            {
                return;
            }

            RaiseRelation(control.Tag as BindingRelation);
        }

        /// <summary>
        /// The edited cell value is not copied into the field here; only RaiseRelation runs.
        /// </summary>
        private static void HandleItemValueEdited(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            GridControl control = sender as GridControl;
            if (control == null || control.Tag == null)
            {
                return;
            }

            RaiseRelation(control.Tag as BindingRelation);
        }

        /// <summary>
        /// Stores the multi-select box's SelectedItems collection as the field value.
        /// </summary>
        private static void HandleSelectionChanged(object obj, EventArgs e)
        {
            MultiSelectBox control = obj as MultiSelectBox;
            if (control == null)
            {
                return;
            }

            var relation = control.Tag as BindingRelation;
            if (relation == null)
            {
                return;
            }

            relation.Field.Value = control.SelectedItems;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Receives the ValueControl itself instead of an object sender, and stores its Value.
        /// </summary>
        private static void HandleValueControlChanged(ValueControl control)
        {
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.Value;
            RaiseRelation(relation);
        }

        /// <summary>
        /// The stored value has a different type depending on the picker's mode: a list of
        /// instrument descriptions in list mode, or a single description otherwise.
        /// </summary>
        private static void HandleInstrumentsChanged(object sender)
        {
            InstrumentPicker control = sender as InstrumentPicker;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;

            if (control.IsListModeEnabled)
            {
                // Projects every listed instrument to its InstrumentDescription, and ToList fixes
                // the result at the moment of the change.
                var ids = control.Instruments.Select(instruments => instruments.InstrumentDescription).ToList();

                relation.Field.Value = ids;
            }
            else
            {
                // With nothing selected, DefaultInstrumentDescription is stored instead of null.
                relation.Field.Value = control.SelectedInstrument != null ? control.SelectedInstrument.InstrumentDescription : InstrumentDescription.DefaultInstrumentDescription;
            }
            RaiseRelation(relation);
        }

        /// <summary>
        /// Stores the option control's SelectedOption as the field value.
        /// </summary>
        private static void HandleOptionChanged(object sender, EventArgs e)
        {
            OptionControl control = sender as OptionControl;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.SelectedOption;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Updates the existing CheckedItemsData object in place through SetItems instead of
        /// replacing Field.Value. If the field holds any other type, nothing is changed and no
        /// notification is raised.
        /// </summary>
        private static void HandleItemsUpdated(object sender, EventArgs e)
        {
            CheckedItemsEditor ebc = sender as CheckedItemsEditor;
            if (ebc != null)
            {
                BindingRelation relation = ebc.Tag as BindingRelation;

                if (relation != null)
                {
                    CheckedItemsData checkedItemsData = relation.Field.Value as CheckedItemsData;
                    if (checkedItemsData != null)
                    {
                        checkedItemsData.SetItems(ebc.CheckedItems);
                        RaiseRelation(relation);
                    }
                }
            }
        }


        /// <summary>
        /// Owner-draws combo items whose entries are boxed Int32 line widths. Each item is a
        /// horizontal line drawn with a pen of that width. The edit area shows only the line, while
        /// dropdown rows also show a right-hand "Npx" label.
        /// </summary>
        public static void DrawComboItem(object sender, DrawItemEventArgs e)
        {
            // The edit-area flag comes from casting the event args to the custom draw type, and
            // this cast happens before the index and sender checks.
            bool isAmount = ((DrawItemHelper)(object)e).IsEditArea;

            if (e.Index == -1 || !(sender is AdvancedComboBox))
                return;
            if (sender is AdvancedComboBox)
            {
                ((AdvancedComboBox)sender).DrawSelectItemBackground(e);
            }
            else
            {
                e.DrawFocusRectangle();

            }

            Rectangle rec = e.Bounds;
            // The pen uses the theme's content color, or its disabled-foreground color when the
            // combo box is disabled.
            Pen pen = new Pen(ThemeManager.GetCurrent().ActiveTheme.Colors.ContentColor);
            if (!((AdvancedComboBox)sender).Enabled)
                pen.Color = ThemeManager.GetCurrent().ActiveTheme.Colors.AdvancedCombobox_ForegroundDisabledColor;
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.LineAlignment = StringAlignment.Center;

            AdvancedComboBox combobox = sender as AdvancedComboBox;
            // Unboxing requires each item to be an Int32, so the item value becomes the pen's
            // width in pixels.
            pen.Width = (Int32)((AdvancedComboBox)sender).Items[e.Index];

            if (isAmount)
            {
                // In the edit area the line spans the whole item width plus four pixels, and
                // drawing stops there.
                e.Graphics.DrawLine(pen, rec.X + 3, rec.Y + rec.Height / 2, rec.X + rec.Width + 4, rec.Y + rec.Height / 2);
                return;
            }
            else
            {
                // The label column's width is measured from the last item's text plus "px". For
                // example, if that text measures 20 and rec.Width is 120, the line ends at x 90
                // and the label box starts at x 95.
                int width = (int)e.Graphics.MeasureString(combobox.Items[combobox.Items.Count - 1].ToString() + "px", ThemeManager.GetCurrent().GetFonts().GetDefaultFont()).Width;

                e.Graphics.DrawLine(pen, rec.X + 5, rec.Y + rec.Height / 2, rec.Width - width - 10, rec.Y + rec.Height / 2);
                e.Graphics.DrawString(((AdvancedComboBox)sender).Items[e.Index].ToString() + "px", ThemeManager.GetCurrent().GetFonts().GetDefaultFont(), new SolidBrush(e.ForeColor), new Rectangle(rec.Width - width - 5, rec.Y, rec.Width, rec.Height), stringFormat);
            }

        }

        /// <summary>
        /// Colors the text box by whether any part of its text looks like an email address. Parts
        /// are split on comma, semicolon and newline, and the field receives the full text, not
        /// just the matching parts.
        /// </summary>
        private static void ValidateEmailText(object sender, EventArgs e)
        {

            try
            {
                // Any exception, including a sender that is not an AdvancedTextBox, is caught
                // below and logged.
                AdvancedTextBox control = sender as AdvancedTextBox;
                if (!(control.Tag is BindingRelation))
                {
                    return;
                }
                var relation = (BindingRelation)control.Tag;

                const string MatchEmailPattern =
                @"[.\-_a-z0-9]+@([a-z0-9]+\.)+[a-z]{2,6}";

                string src = ((AdvancedTextBox)sender).Text;
                // Empty text restores the theme background and returns before the field is written
                // or any notification is raised.
                if (string.IsNullOrEmpty(src))
                {
                    control.BackColor = ThemeManager.GetCurrent().ActiveTheme.Colors.TextBox_BackGround_Color;
                    return;
                }
                bool hasAddress = false;
                foreach (var splittedItem in src.Split(new[] { ',', ';', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (Regex.Match(splittedItem, MatchEmailPattern, RegexOptions.IgnoreCase)
                        .Success)
                    {
                        hasAddress = true;

                    }
                }

                if (hasAddress)
                {
                    control.BackColor = Color.FromArgb(80, 150, 80);
                }
                else
                {
                    control.BackColor = Color.FromArgb(235, 80, 80);
                }

                relation.Field.Value = control.Text;
                RaiseRelation(relation);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Stores the cell text box's Text as the field value.
        /// </summary>
        private static void HandleEditTextChanged(object sender, EventArgs e)
        {
            CellInfoTextBox control = sender as CellInfoTextBox;

            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }


            ((BindingRelation)control.Tag).Field.Value = control.Text;
            RaiseRelation(((BindingRelation)control.Tag));

        }

        /// <summary>
        /// The field validates the text against the control first. Text that fails leaves the field
        /// value unchanged and raises nothing.
        /// </summary>
        private static void HandleTextValidating(object sender, EventArgs e)
        {
            AdvancedTextBox control = sender as AdvancedTextBox;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Validate(control.Text, control);

            if (!relation.Field.IsValid)
                return;


            relation.Field.Value = control.Text;
            RaiseRelation(relation);

        }

        /// <summary>
        /// Stores the slider's SliderRange as the field value.
        /// </summary>
        private static void HandleBanValueChanged(object sender, EventArgs e)
        {
            RangeSlider control = sender as RangeSlider;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.SliderRange;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Looks for the relation in order: the numeric control's own Tag, then its parent's Tag
        /// when the parent is one of the three numeric containers, then a MenuControl parent's Tag.
        /// It then converts the number according to the field's TypeCode.
        /// </summary>
        private static void HandleNumericValueChanged(object sender, EventArgs e)
        {
            AdvancedNumeric control = null;
            BindingRelation relation = null;

            if (sender is AdvancedNumeric)
            {
                control = sender as AdvancedNumeric;
                relation = control.Tag as BindingRelation;

                if (relation == null)
                {
                    if (control.Parent is NumericEditor ||
                        control.Parent is AccountLookup.NumericButtonPanel ||
                        control.Parent is NumericWrapper)
                    {
                        relation = control.Parent.Tag as BindingRelation;
                    }

                }

                if (relation == null && control.Parent is MenuControl)
                {

                    relation = control.Parent.Tag as BindingRelation;

                }
            }



            // Reaching this point with no relation, or with a sender that is not an
            // AdvancedNumeric, ends the handler without notification.
            if (control == null || relation == null)
            {
                return;
            }

            var field = relation.Field;

            if (field.TypeCode == 0)
            {
                // Type code 0 stores an int, and the cast drops any fraction, so 4.9 is stored as
                // 4.
                field.Value = (int)control.Value;
            }
            else if (field.TypeCode == 1 || field.TypeCode == 190)
            {
                // Type codes 1 and 190 store the number as a double, as code 200 does below.
                field.Value = (Double)control.Value;
            }

            else if (field.TypeCode == 210)
            {

                ((DecimalValue)field.Value).SetFromPrice(Convert.ToDecimal(control.Value));

            }
            else if (field.TypeCode == 203)
            {
                // Here the numeric control sits two levels below the MenuControl. The first
                // checked drop-down item's MenuTag supplies the second element, so with 12.5
                // entered and a checked item whose tag yields X, the field becomes {12.5, X}.
                MenuControl progressiveToolStripMenuItem = (control.Parent.Parent as MenuControl);
                object closingType = null;

                if (progressiveToolStripMenuItem != null)
                {
                    foreach (ToolStripMenuItem item in progressiveToolStripMenuItem.GetMenuButton().DropDownItems)
                    {
                        if (item.Checked)
                        {
                            try
                            {
                                var closingTypeInfo = (MenuTag)(item.Tag);
                                if (closingTypeInfo != null)
                                    closingType = closingTypeInfo.GetValue();

                                // The loop stops at the first checked item, even when the tag is
                                // null or the cast throws; closingType then stays null.
                                break;
                            }
                            catch
                            {
                                break;
                            }
                        }
                    }
                }

                field.Value = new object[] { (Double)control.Value, closingType };
            }

            else if (field.TypeCode == 200)
            {
                field.Value = (Double)control.Value;
            }
            else if (field.TypeCode == 223)
            {
                (field.Value as DoubleValue).SetValue((Double)control.Value);

            }


            // Notification runs for every type code, including those that matched no branch and
            // left the field unchanged.
            RaiseRelation(relation);


        }


        /// <summary>
        /// Only type code 180 copies the editor's value, but the relation is raised for every code.
        /// </summary>
        private static void HandleBoolEditorChanged(object sender, EventArgs e)
        {
            BoolEditor control = sender as BoolEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            if (relation.Field.TypeCode == 180)
            {
                relation.Field.Value = control.Value;
            }
            RaiseRelation(relation);
        }

        /// <summary>
        /// For type code 181, a null OptionalValue keeps the previous field value, and the relation
        /// is raised in any case.
        /// </summary>
        private static void HandleOptionalValueChanged(object sender, EventArgs e)
        {
            OptionalEditor control = sender as OptionalEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            var relation = (BindingRelation)control.Tag;
            if (relation.Field.TypeCode == 181)
            {
                if (control.OptionalValue != null)
                    relation.Field.Value = control.OptionalValue;
            }
            RaiseRelation(relation);
        }



        /// <summary>
        /// A range picker stores a (from, to) Tuple of DateTimes. Other pickers store the converted
        /// time's ticks as a double, so the field's value type depends on DateTimePickerType.
        /// </summary>
        private static void HandleDateRangeChanged(object sender, EventArgs e)
        {
            AdvancedDateTimePicker control = sender as AdvancedDateTimePicker;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            if (control.DateTimePickerType == DateTimePickerType.DateTimeRange)
            {
                ((BindingRelation)control.Tag).Field.Value = new Tuple<DateTime, DateTime>(control.Value, control.ToValue);
            }
            else
            {
                ((BindingRelation)control.Tag).Field.Value = (Double)AppContext.Instance.GetSettings().ToServerTime(control.Value, global::Charting.UserSession.Current.DCache /* the session's cache; the picker's time back to UTC, the reverse of PropertiesForm.ApplyProperty's ConvertTime */, false).Ticks;
            }

            RaiseRelation(((BindingRelation)control.Tag));
        }

        /// <summary>
        /// Stores the color text box's Checked flag, a bool, as the field value.
        /// </summary>
        private static void HandleOpValueChanged(object sender, EventArgs e)
        {
            ColorTextBox control = sender as ColorTextBox;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.Checked;
            RaiseRelation(relation);
        }

        /// <summary>
        /// A null SelectedVariants ends the handler without writing the field or raising the
        /// relation.
        /// </summary>
        private static void HandleObjectValueChanged(object sender, EventArgs e)
        {
            ChartControls.PeriodSelector control = sender as ChartControls.PeriodSelector;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            object value = control.SelectedVariants;
            if (value == null)
            {
                return;
            }
            relation.Field.Value = value;
            RaiseRelation(relation);
        }

        /// <summary>
        /// The selected value is stored as is, including null.
        /// </summary>
        private static void HandleAtgvChanged(object sender, EventArgs e)
        {
            ChartControls.RadioButtonSelector control = sender as ChartControls.RadioButtonSelector;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            object value = control.SelectedValue;
            relation.Field.Value = value;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Each item must be a Utils.ComboItem, because the cast below is direct; the field
        /// receives its value member. No selection means no update.
        /// </summary>
        private static void HandleComboSelectionChanged(object sender, EventArgs e)
        {
            AdvancedComboBox control = sender as AdvancedComboBox;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;

            var item = control.SelectedItem;
            if (item == null)
                return;

            relation.Field.Value = ((Utils.ComboItem)item).value;
            RaiseRelation(relation);

        }

        /// <summary>
        /// Turns the selected combo entry into the field's value type according to TypeCode;
        /// unmatched codes store the selected item unchanged.
        /// </summary>
        private static void HandleComboValueConverted(object sender, EventArgs e)
        {
            AdvancedComboBox control = sender as AdvancedComboBox;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;

            var selected = control.SelectedItem;
            if (selected == null)
                return;

            if (relation.Field.TypeCode == 58)
            {

                // Codes 58 and 77 parse the item's text into a time frame and a quote time frame
                // respectively.
                selected = ValueConverter.ToTimeFrame(selected.ToString());
            }
            else if (relation.Field.TypeCode == 77)
            {
                selected = ValueConverter.ToQuoteTimeFrame(selected.ToString());
            }
            else if (relation.Field.TypeCode == 127)
            {
                selected = ((ItemValueHolder)selected).Value;
            }
            else if (relation.Field.TypeCode == 14)
            {
                // Code 14 reverse-looks-up the item's text among the anchor mode labels and stores
                // the parsed key. For example, a label whose key is "2" stores the int 2; if no
                // label matches, the item itself is stored.
                foreach (DictionaryEntry item in global::Charting.ChartToolLabels.AnchorModes)
                {
                    if ((string)item.Value == selected.ToString())
                    {
                        selected = int.Parse((string)item.Key);
                        break;
                    }

                }
            }
            else if (relation.Field.TypeCode == 222)
            {
                // Code 222 unwraps a ComboItem and leaves any other item type as it is.
                var item = selected as Utils.ComboItem;
                selected = item != null ? (object)item.value : selected;
            }

            relation.Field.Value = selected;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Writes the checked state and raises the relation. It then reads the field back, because
        /// listeners or dependencies may have changed it.
        /// </summary>
        private static void HandleCheckBoxChanged(object sender, EventArgs e)
        {
            AdvancedCheckBox control = sender as AdvancedCheckBox;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }

            ((BindingRelation)control.Tag).Field.Value = control.Checked;
            RaiseRelation((BindingRelation)control.Tag);
            ///Justify State As Relation State
            var relationstate = ((BindingRelation)control.Tag).Field.Value;
            if (relationstate is bool)
            {
                bool relstate = (bool)relationstate;
                // The box is reset only when the field still holds a bool that differs from the
                // box, so a refused toggle is visibly reversed.
                if (relstate != control.Checked)
                {
                    control.Checked = relstate;
                }
            }

        }

        /// <summary>
        /// ColorEditor and ColorEditor2 both alias OrderEntry2.ColorButton. This handler stores the
        /// Color itself, while HandleColorChanged stores its ARGB int, so the handler chosen
        /// decides the field's value type.
        /// </summary>
        private static void HandleAtcjChanged(object sender, EventArgs e)
        {
            ColorEditor2 control = sender as ColorEditor2;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.SelectedColor;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Stores the file browser's Path as the field value.
        /// </summary>
        private static void HandleOtValueChanged(object sender, EventArgs e)
        {
            FileBrowser control = sender as FileBrowser;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.Path;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Stores the selected color as its 32-bit ARGB integer.
        /// </summary>
        private static void HandleColorChanged(object sender, EventArgs e)
        {
            ColorEditor control = sender as ColorEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.SelectedColor.ToArgb();
            RaiseRelation(relation);
        }

        /// <summary>
        /// Stores the pair color selector's Value as the field value.
        /// </summary>
        private static void HandleAtgoChanged(object sender, EventArgs e)
        {
            ChartControls.PairColorSelector control = sender as ChartControls.PairColorSelector;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.Value;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Stores the Value of the control's PropertyItem rather than a property of the control
        /// itself.
        /// </summary>
        private static void HandleStateValueChanged(object sender, EventArgs e)
        {
            ChartControls.ScalperTradingModeControl control = sender as ChartControls.ScalperTradingModeControl;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.PropertyItem.Value;
            RaiseRelation(relation);
        }

        /// <summary>
        /// The value comes from calling GetEditedValue on the editor at the moment of the event.
        /// </summary>
        private static void HandleAiczChanged(object sender, EventArgs e)
        {
            AiczEditor control = sender as AiczEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.GetEditedValue();
            RaiseRelation(relation);
        }

        /// <summary>
        /// OqEditor aliases AccountSelection.FontSelector, and its SelectedFont becomes the field
        /// value.
        /// </summary>
        private static void HandleOqValueChanged(object sender, EventArgs e)
        {
            OqEditor control = sender as OqEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.SelectedFont;
            RaiseRelation(relation);
        }

        /// <summary>
        /// The scrollbar's Style is what is stored.
        /// </summary>
        private static void HandleAtggChanged(object sender, EventArgs e)
        {
            ChartControls.AdvancedVerticalScrollbar control = sender as ChartControls.AdvancedVerticalScrollbar;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.Style;
            RaiseRelation(relation);
        }

        /// <summary>
        /// Stores the editor's EditorValue as the field value.
        /// </summary>
        private static void HandleAijlChanged(object sender, EventArgs e)
        {
            AijlEditor control = sender as AijlEditor;
            if (control == null || !(control.Tag is BindingRelation))
            {
                return;
            }
            var relation = (BindingRelation)control.Tag;
            relation.Field.Value = control.EditorValue;
            RaiseRelation(relation);
        }

        #endregion
        /// <summary>
        /// Refresh and reload requests are handled the same way: both call OnPropertyChanged with
        /// null.
        /// </summary>
        private void HandleRefreshRequested(object sender, EventArgs e)
        {
            OnPropertyChanged(null);
        }
        private void HandleReloadRequested(object sender, EventArgs e)
        {
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Called by every value handler after the field is written, and tolerates a null relation.
        /// ValueChanged runs first and always receives the field, even when the relation has no
        /// target.
        /// </summary>
        public static void RaiseRelation(BindingRelation relation)
        {
            if (relation == null)
                return;

            if (relation.ValueChanged != null)
            {
                relation.ValueChanged.Invoke(relation.Field);
            }

            if (relation.Target == null)
                return;
            // Dependencies run only when the field names dependents. Committed runs only if
            // ApplyDependencies returns true, so a field with two dependents, a target and a
            // successful apply triggers Committed once.
            if (relation.Field.DependentNames.Count > 0 && relation.Target != null && ConnectionField.ApplyDependencies(relation.Target, relation.Field, null) && (relation.Committed != null))
            {
                relation.Committed();
            }
        }

        #endregion

        /// <summary>
        /// Base OnShown runs first. Startup.OnFormShown follows with any exception discarded, so a
        /// failure there does not stop the form from being shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                Startup.OnFormShown();
            }
            catch { }
        }
    }
}
