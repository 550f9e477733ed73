/*
 * Edits a line's color, dash style and width through a color button and two drop-down lists,
 * optionally with a check box that turns the line on or off. The constructor builds the child
 * controls and fills the lists. It then assigns Style, whose setter runs ApplySettings to hide
 * parts, select the current values and pick a PenEditorLayout. UpdateLayout then places the
 * children by that layout and the Offset column. The handlers write each user change straight into
 * the shared LineStyle object and raise ValueChanged, so the code that passed that object in sees
 * edits in place.
 */
using OrderEntry2;
using Core2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ChartControls
{
    [Controls2.ScreenNameAttribute("AdvancedVerticalScrollbar")]
    /// <summary>
    /// Контрол для настройки цвета, стиля и толщины линии.
    /// </summary>
    public class AdvancedVerticalScrollbar : UserControl, Resources.IThemeable,
        CellBase
    {
        /*==============================================
         * ПРИВАТНЫЕ ПЕРЕМЕННЫЕ
         ==============================================*/
        /// <summary>
        /// Идентификатор контрола.
        /// </summary>
        private string guid;

        /// <summary>
        /// Контрол для показа текущего цвета в случае, если нужно показывать цвет контрола.
        /// </summary>
        private ColorButton colorButton;

        /// <summary>
        /// Выбор стиля.
        /// </summary>
        public AdvancedComboBox StyleComboBox;

        /// <summary>
        /// Толщина стиля.
        /// </summary>
        public AdvancedComboBox WidthComboBox;

        /// <summary>
        /// Added only when the style asks for a check box; its state drives LineStyle.visible and
        /// enables or disables the other editors.
        /// </summary>
        private AdvancedCheckBox checkBox;

        /// <summary>
        /// Carries the same caption as the check box and is hidden when the check box is shown, so
        /// the caption is drawn once.
        /// </summary>
        private AdvancedLabel label;

        /// <summary>
        /// Chosen by ApplySettings from which editors are visible and read by UpdateLayout; if no
        /// rule in ApplySettings matches, it keeps its previous value, which at first is the enum
        /// default.
        /// </summary>
        private PenEditorLayout layout;

        /// <summary>
        /// Ссылка на класс, где хранится информация о свойстве.
        /// </summary>
        private ChartStyles.LineStyle settings;

        private int?
            offset; // Переменная запоминает позицию контрола, относительно которой позиционируется остальное.

        private IContainer components;


        /// <summary>
        /// Identifier created once in the constructor by GuidFactory and never changed afterwards.
        /// </summary>
        public string Guid => guid;

        /*==============================================
         * СВОЙСТВА
         ==============================================*/

        /// <summary>
        /// Класс для хранения значения этого контрола.
        /// </summary>
        public ChartStyles.LineStyle Style
        {
            get => settings;
            set
            {
                // The handlers edit this object in place, so it is stored before ApplySettings
                // reads from it.
                settings = value;
                ApplySettings();
            }
        }

        /// <summary>
        /// Ширина левой колонки.
        /// </summary>
        public int? Offset
        {
            get => offset;
            set
            {
                offset = value;
                // Only positions are recomputed; the layout kind stays as ApplySettings last chose
                // it.
                UpdateLayout();
            }
        }

        /*==============================================
         * КОНСТРУКТОРЫ
         ==============================================*/

        /// <summary>
        /// Конструктор.
        /// </summary>
        public AdvancedVerticalScrollbar(ChartStyles.LineStyle colorStyleWidth,
            AppPaths.ConnectionField prop)
        {
            // Children are created before any Visible checks below, so those checks see controls
            // that nothing has hidden yet and their branches run for a new instance.
            colorButton = new ColorButton();

            StyleComboBox = new AdvancedComboBox();

            WidthComboBox = new AdvancedComboBox();

            checkBox = new AdvancedCheckBox();
            label = new AdvancedLabel();
            guid = GuidFactory.NewGuid();
            InitializeComponent();
            // The caption prefers the localized name and otherwise translates the raw property
            // name; the label copies it.
            if (!string.IsNullOrEmpty(prop.LocalizedName))
                checkBox.Text = prop.LocalizedName;
            else
                checkBox.Text =
                    Charting.Localization2.Translate(prop.Name);
            label.Text = checkBox.Text;
            label.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.AutoSize = false;
            checkBox.AutoSize = false;
            Margin = Padding.Empty;


            // Attached before Style is assigned, so when ApplySettings sets Checked from
            // settings.visible and the value changes, this handler already runs.
            checkBox.CheckedChanged += CheckBoxCheckedChanged;

            if (StyleComboBox.Visible)
            {
                // Stores the settings for this StyleKind in a shared static slot on UiHelper,
                // replacing what any earlier instance left there. One list item is then taken from
                // Indices for each entry of Names.
                ControlLayout.UiHelper.ChartStyleSettings = ControlLayout.UiHelper.CreateChartStyleSettings(colorStyleWidth.StyleKind);
                object[] sizes = new object[ControlLayout.UiHelper.ChartStyleSettings.Names.Length];
                StyleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                StyleComboBox.MinDropDownWidth = 148;
                for (int counter = 0; counter < ControlLayout.UiHelper.ChartStyleSettings.Names.Length; counter++)
                    sizes[counter] = ControlLayout.UiHelper.ChartStyleSettings.Indices[counter];
                // Style items are owner-drawn by the shared style painter.
                StyleComboBox.DrawItem += App.Binding.NativeGdi.DrawStyleItem;
                // Attached before Style is assigned below, so the selection made by ApplySettings
                // runs the handler and writes the selected entry into dashStyle.
                StyleComboBox.SelectedIndexChanged += ComboBoxSelectedIndexChanged;
                StyleComboBox.Items.AddRange(sizes);
            }

            if (WidthComboBox.Visible)
            {
                // A null item list or a single DefaultValuesMarker gives widths 1 to 10; otherwise
                // the items are cast to int, sorted and de-duplicated, e.g. {3, 1, 3} becomes [1,
                // 3]. Items that are not boxed ints make Cast throw.
                List<int> listSizes =
                    prop.Items == null ||
                    prop.Items.Length == 1 &&
                    prop.Items[0] is
                        Resources.DefaultValuesMarker
                        ? (from n in Enumerable.Range(1, 10) select n).ToList()
                        : (from n in prop.Items.Cast<int>()
                            orderby n
                            select n).Distinct().ToList();

                WidthComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                WidthComboBox.MinDropDownWidth = 120;
                WidthComboBox.DrawItem += App.Binding.PropertiesForm.DrawComboItem;
                WidthComboBox.Items.AddRange(listSizes);
                // Assigned only here, after both lists are filled, so ApplySettings can find the
                // current values among their items; the width selection is then repeated with the
                // same fallback to the first entry.
                Style = colorStyleWidth;
                int val = listSizes?.IndexOf(colorStyleWidth.width) ?? -1;
                WidthComboBox.SelectedIndex = val < 0 ? 0 : val;
                // Attached after the initial selection, so that selection neither writes width nor
                // raises ValueChanged.
                WidthComboBox.SelectedIndexChanged += ComboBoxSelectedIndexChanged;
            }

            if (colorButton.Visible)
            {
                colorButton.ColorChanged += ColorButtonColorChanged;
            }

            // Positions are set before the children are added; a height of 30 fits one row of the
            // 20 to 21 pixel editors.
            Dock = DockStyle.Fill;
            UpdateLayout();
            Height = 30;

            Controls.Add(colorButton);
            Controls.Add(WidthComboBox);
            Controls.Add(StyleComboBox);
            Controls.Add(label);

            // The direct handler call syncs Style.visible and the enabled state even when setting
            // Checked in ApplySettings left it unchanged and so raised no event.
            if (colorStyleWidth.ShowCheckBox)
            {
                Controls.Add(checkBox);
                CheckBoxCheckedChanged(this, EventArgs.Empty);
                label.Visible = false;
            }
        }

        /// <summary>
        /// Выполняет включение или выключение контрола.
        /// </summary>
        private void SetControlsEnabled(bool visible)
        {
            // The check box and label are not touched, so the user can switch the editors back on.
            colorButton.Enabled = visible;
            StyleComboBox.Enabled = visible;
            WidthComboBox.Enabled = visible;
        }

        /// <summary>
        /// Настраивает отображение контрола.
        /// </summary>
        private void UpdateLayout()
        {
            // Column one starts 12 px in, and column two starts at Offset, or at 228 px when
            // Offset is null. For StyleWidthColor with the default, the style list is at x=228 and
            // 92 wide, the width list at 324 and 47 wide, and the color button at 375. An Offset
            // of 200 moves all three 28 px left.
            int column1Width = 12;
            int column2Width = Offset ?? 228;
            switch (layout)
            {
                case PenEditorLayout.StyleOnly:
                    label.Location = new Point(column1Width, 0);
                    label.Size = new Size(200, 21);
                    StyleComboBox.Location = new Point(column2Width, 0);
                    StyleComboBox.Size = new Size(98, 20);
                    break;
                case PenEditorLayout.StyleWidthColor:
                    checkBox.Location = new Point(-2, 0);
                    checkBox.Size = new Size(200, 21);
                    label.Location = new Point(column1Width, 0);
                    label.Size = new Size(200, 21);
                    StyleComboBox.Location = new Point(column2Width, 0);
                    StyleComboBox.Size = new Size(92, 20);
                    WidthComboBox.Location = new Point(column2Width + 96, 0);
                    WidthComboBox.Size = new Size(47, 20);
                    colorButton.Location = new Point(column2Width + 147, 0);
                    break;
                case PenEditorLayout.StyleColor:
                {
                    label.Location = new Point(column1Width, 0);
                    label.Size = new Size(200, 21);
                    // The color button keeps its own size; the list starts 56 px after its left
                    // edge.
                    colorButton.Location = new Point(column2Width, 0);
                    StyleComboBox.Location = new Point(column2Width + 56, 0);
                    StyleComboBox.Size = new Size(144, 20);
                }
                    break;
                case PenEditorLayout.WidthColor:
                {
                    label.Location = new Point(column1Width, 0);
                    label.Size = new Size(200, 21);
                    colorButton.Location = new Point(column2Width, 0);
                    WidthComboBox.Location = new Point(column2Width + 56, 0);
                    WidthComboBox.Size = new Size(144, 20);
                }
                    break;
                case PenEditorLayout.StyleWidth:
                    label.Location = new Point(column1Width, 0);
                    label.Size = new Size(200, 21);
                    StyleComboBox.Location = new Point(column2Width, 0);
                    StyleComboBox.Size = new Size(98, 20);
                    WidthComboBox.Location = new Point(column2Width + 102, 0);
                    WidthComboBox.Size = new Size(98, 20);
                    break;
                case PenEditorLayout.CheckStyleWidthColor:
                    checkBox.Location = new Point(column1Width, 0);
                    checkBox.Size = new Size(200, 21);
                    StyleComboBox.Location = new Point(column2Width, 0);
                    StyleComboBox.Size = new Size(92, 20);
                    WidthComboBox.Location = new Point(column2Width + 96, 0);
                    WidthComboBox.Size = new Size(47, 20);
                    colorButton.Location = new Point(column2Width + 147, 0);
                    break;
                case PenEditorLayout.CheckStyleColor:
                {
                    checkBox.Location = new Point(column1Width, 0);
                    checkBox.Size = new Size(200, 21);
                    colorButton.Location = new Point(column2Width, 0);
                    StyleComboBox.Location = new Point(column2Width + 49, 0);
                    StyleComboBox.Size = new Size(151, 20);
                }
                    break;
                case PenEditorLayout.CheckWidthColor:
                {
                    checkBox.Location = new Point(column1Width, 0);
                    checkBox.Size = new Size(200, 21);
                    colorButton.Location = new Point(column2Width, 0);
                    WidthComboBox.Location = new Point(column2Width + 56, 0);
                    WidthComboBox.Size = new Size(144, 20);
                }
                    break;
                case PenEditorLayout.CheckStyleWidth:
                    checkBox.Location = new Point(column1Width, 0);
                    checkBox.Size = new Size(200, 21);
                    StyleComboBox.Location = new Point(column2Width, 0);
                    StyleComboBox.Size = new Size(98, 20);
                    WidthComboBox.Location = new Point(column2Width + 102, 0);
                    WidthComboBox.Size = new Size(98, 20);
                    break;
            }
        }

        /// <summary>
        /// Настраивает значения контрола.
        /// </summary>
        private void ApplySettings()
        {
            // Hiding only goes one way: a false flag does not make a hidden part visible again, so
            // a later Style with fewer hidden parts still leaves them hidden.
            if (settings.HideColor)
            {
                colorButton.Visible = false;
            }
            else
            {
                colorButton.SelectedColor = settings.lineColor;
            }

            if (settings.HideStyle)
            {
                StyleComboBox.Visible = false;
            }
            else if (settings.dashStyle == 1)
                StyleComboBox.SelectedIndex = StyleComboBox.Items.IndexOf(3);
            else
                StyleComboBox.SelectedIndex = StyleComboBox.Items.IndexOf(settings.dashStyle);

            if (settings.HideWidth)
                WidthComboBox.Visible = false;
            else
            {
                // Unlike the style list, an unknown width falls back to the first entry.
                int widthIndex = WidthComboBox.Items.IndexOf(settings.width);
                WidthComboBox.SelectedIndex = widthIndex < 0 ? 0 : widthIndex;
            }
            // Checked is set only when the check box is in use, so an unused check box keeps its
            // default state.
            if (settings.ShowCheckBox)
            {
                checkBox.Checked = settings.visible;
            }
            if (settings.ShowCheckBox)
            {
                if (StyleComboBox.Visible && WidthComboBox.Visible && colorButton.Visible)
                    layout = PenEditorLayout.CheckStyleWidthColor;
                else if (StyleComboBox.Visible && WidthComboBox.Visible)
                    layout = PenEditorLayout.CheckStyleWidth;
                else if (StyleComboBox.Visible && colorButton.Visible)
                    layout = PenEditorLayout.CheckStyleColor;
                else if (WidthComboBox.Visible && colorButton.Visible)
                    layout = PenEditorLayout.CheckWidthColor;
                else if (colorButton.Visible)
                    layout = PenEditorLayout.CheckStyleWidthColor;
            }
            else
            {
                if (StyleComboBox.Visible && WidthComboBox.Visible && colorButton.Visible)
                    layout = PenEditorLayout.StyleWidthColor;
                else if (StyleComboBox.Visible && WidthComboBox.Visible)
                    layout = PenEditorLayout.StyleWidth;
                else if (StyleComboBox.Visible && colorButton.Visible)
                    layout = PenEditorLayout.StyleColor;
                else if (WidthComboBox.Visible && colorButton.Visible)
                    layout = PenEditorLayout.WidthColor;
                else if (StyleComboBox.Visible && !colorButton.Visible && !WidthComboBox.Visible)
                    layout = PenEditorLayout.StyleOnly;
            }
        }

        /// <summary>
        /// Вызывает событие об изменении значения поля.
        /// </summary>
        private void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Обработчик события CheckedChanged флажка.
        /// </summary>
        private void CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // The shared LineStyle is updated before anyone is notified; ValueChanged is raised
            // only while the check box reports itself visible.
            Style.visible = checkBox.Checked;
            SetControlsEnabled(checkBox.Checked);
            if (checkBox.Visible)
            {
                OnValueChanged();
            }
        }

        /// <summary>
        /// Обработчик события изменения цвета.
        /// </summary>
        private void ColorButtonColorChanged(object sender, EventArgs e)
        {
            // The new color goes straight into the shared LineStyle before listeners are told.
            Style.lineColor = colorButton.SelectedColor;
            OnValueChanged();
        }

        /// <summary>
        /// Обработчик события SelectedIndexChanged выпадающих списков.
        /// </summary>
        private void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item is mapped through ToolStyles: if its text equals one of the
            // table's string values, the matching key parsed as an integer replaces it. Otherwise
            // the item must already be a boxed int for the cast below. SelectedItem must not be
            // null, because ToString is called on it.
            object a = ((AdvancedComboBox)sender).SelectedItem;
            foreach (DictionaryEntry x in
                Charting.ChartToolLabels.ToolStyles)
            {
                if ((string)x.Value == a.ToString())
                {
                    a = int.Parse((string)x.Key);
                    break;
                }
            }

            // The sender picks the target field: the width list writes width, and any other sender
            // writes dashStyle.
            if ((AdvancedComboBox)sender == WidthComboBox)
                Style.width = (int)a;
            else
                Style.dashStyle = (int)a;
            OnValueChanged();
        }

        /// <summary>
        /// Событие, которое срабатывает при изменении значения.
        /// </summary>
        public event EventHandler ValueChanged;

        /*==============================================
         * ОБРАБОТЧИКИ СОБЫТИЙ
         ==============================================*/
        /// <summary>
        /// Выполняет обновление интерфейса контрола.
        /// </summary>
        public void ThemeChanged()
        {
            // The color button is re-themed explicitly before the whole control repaints.
            colorButton.ThemeChanged();
            Refresh();
        }

        /// <summary>
        /// Освобождает все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; controls added to Controls are
            // disposed by the base class.
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализирует компоненты контрола.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.None;
        }
    }
}
