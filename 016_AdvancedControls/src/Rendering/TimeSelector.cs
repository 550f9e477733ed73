/*
 * Lets the user pick an hour and a minute with two sliders, and copies that time of day into a
 * bound date-time picker. The constructor builds the child controls, subscribes ApplyTheme to
 * theme changes and fills the digit labels. Each slider change reaches ChangeTextOfLabels through
 * SliderValueChanged, so the large two-digit labels follow the sliders, and the mouse wheel over a
 * label nudges its slider by one. BindPicker loads the sliders from the picker's start or end
 * value. WriteToPicker later writes the slider time back into that same value and keeps its date
 * and seconds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;
using App.Runtime;
using App.Shared;

namespace Rendering
{
    /// <summary>
    /// Контрол выбора времени.
    /// </summary>
    public class TimeSelector : UserControl, IIdentifiedItem
    {
        #region Поля

        /// <summary>
        /// Guid контрола.
        /// </summary>
        private string guid;

        /// <summary>
        /// DateTimePicker для контролирования.
        /// </summary>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedDateTimePicker picker;

        /// <summary>
        /// Максимальное значение часов.
        /// </summary>
        private const int MaxHours = 23;

        /// <summary>
        /// Максимальное значение минут.
        /// </summary>
        private const int MaxMinutes = 59;

        /// <summary>
        /// Компонентный контейнер.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Основная панель контрола с минутами и часами.
        /// </summary>
        private AdvancedPanel mainPanel;

        /// <summary>
        /// Панель с лэйблами часов и минут.
        /// </summary>
        private AdvancedPanel timePanel;

        /// <summary>
        /// Лэйбл с текстом часов.
        /// </summary>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel hoursLabel;

        /// <summary>
        /// Лэйбл с минутами.
        /// </summary>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel minutesLabel;

        /// <summary>
        /// Лэйбл с двоеточием между часами и минутами.
        /// </summary>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel colonLabel;

        /// <summary>
        /// Лэйбл "Часы".
        /// </summary>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel hoursCaptionLabel;

        /// <summary>
        /// Лэйбл "Минуты".
        /// </summary>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel minutesCaptionLabel;

        /// <summary>
        /// Ползунок с минутами.
        /// </summary>
        private NumericSpinner minutesSlider;

        /// <summary>
        /// Ползунок с часами.
        /// </summary>
        private NumericSpinner hoursSlider;
        #endregion

        #region Свойства

        #region Реализация IIdentifiedItem

        /// <summary>
        /// Идентификатор контрола.
        /// </summary>
        public string Guid
        {
            get
            {
                return guid;
            }
            // The setter is private, so the identifier is assigned once in the constructor and
            // cannot change from outside.
            private set
            {
                guid = value;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Создает экземпляр класса TimeSelector.
        /// </summary>
        public TimeSelector()
        {
            // Each instance gets its own session identifier, exposed through Guid for
            // IIdentifiedItem.
            Guid = SessionIdProvider.CreateSessionGuid();

            // Must run first: ApplyTheme and ChangeTextOfLabels below dereference the panels,
            // labels and sliders that only this call creates, and they would throw
            // NullReferenceException if the order were swapped.
            InitializeStorage();

            // Registers ApplyTheme so later theme switches restyle the control; Dispose removes
            // the same method with RemoveThemeHandler, so the two calls must stay paired.
            ThemeManager.Instance.AddThemeHandler(ApplyTheme);

            // Styles the control with the theme active now, then fills the digit labels from the
            // sliders' initial values; the captions are set separately by ApplyCaptions.
            ApplyTheme();
            ChangeTextOfLabels();
        }

        #region Event handlers
        /// <summary>
        /// Меняет цвет фона лэйбла на цвет при получении им фокуса.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Аргументы события.</param>
        private void LabelGotFocus(object sender, EventArgs e)
        {
            // The as cast lets any sender that is not an AdvancedLabel fall through with no
            // effect. Only hoursLabel and minutesLabel are subscribed, and they get the focused
            // background, which LabelLostFocus swaps back to the default one.
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel label = sender as com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;
            if (label != null)
            {
                label.BackColor = ThemeManager.Instance.ActiveTheme.Colors.TimePicker_Score_BackgroundFocused_Color;
            }
        }

        /// <summary>
        /// Меняет цвет фона лэйбла на цвет при потере им фокуса.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Аргументы события.</param>
        private void LabelLostFocus(object sender, EventArgs e)
        {
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel label = sender as com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;
            if (label != null)
            {
                label.BackColor = ThemeManager.Instance.ActiveTheme.Colors.TimePicker_Score_BackgroundDefault_Color;
            }
        }

        /// <summary>
        /// Обрабатывает событие скрола колесика для часов и минут.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Аргументы события.</param>
        private void LabelMouseWheel(object sender, MouseEventArgs e)
        {
            // Only the sign of Delta counts, so each wheel event changes the value by exactly one
            // whatever its size: a positive Delta such as 120 adds one, and a negative one
            // subtracts one. Senders other than the two digit labels are ignored.
            if (sender == hoursLabel)
            {
                hoursSlider.Val += e.Delta > 0 ? 1 : -1;
            }
            else if (sender == minutesLabel)
            {
                minutesSlider.Val += e.Delta > 0 ? 1 : -1;
            }
        }

        /// <summary>
        /// Обновляет текст лэйблов при изменении ползунков.
        /// </summary>
        /// <param name="val">Новое значение.</param>
        private void SliderValueChanged(double val)
        {
            // The new value is not used; both labels are rebuilt from the sliders, so one handler
            // serves hours and minutes alike.
            ChangeTextOfLabels();
        }
        #endregion

        /// <summary>
        /// Меняет текст лэйблов с часами и минутами при изменении ползунков или при скроле колеса мышки.
        /// </summary>
        private void ChangeTextOfLabels()
        {
            // The cast truncates the slider's double value and D2 pads it to two digits, so 7
            // becomes "07" and 23 stays "23".
            hoursLabel.Text = ((int)hoursSlider.Val).ToString("D2");
            minutesLabel.Text = ((int)minutesSlider.Val).ToString("D2");
        }

        #region Инициализация и оформление
        /// <summary>
        /// Применяет к контролу оформление текущей темы.
        /// </summary>
        public void ApplyTheme()
        {
            // One theme color is set on all four borders of the main panel; InitializeStorage is
            // what makes those borders visible.
            mainPanel.BottomBorder.OuterColor = mainPanel.LeftBorder.OuterColor = mainPanel.RightBorder.OuterColor = mainPanel.TopBorder.OuterColor = ThemeManager.Instance.ActiveTheme.Colors.TimePicker_Border_Color;

            colonLabel.Font = ThemeManager.Instance.ThemeState.NumberLargeBoldFont;
            hoursLabel.Font = minutesLabel.Font = ThemeManager.Instance.ThemeState.HugeBoldSizeFont;
            hoursCaptionLabel.Font = minutesCaptionLabel.Font = ThemeManager.Instance.ThemeState.LargeBoldSizeFont;

            hoursSlider.Font = minutesSlider.Font = ThemeManager.Instance.ThemeState.GeneralSizeFont;

            // Default digit background, the same color that LabelLostFocus restores after a label
            // loses focus.
            hoursLabel.BackColor = minutesLabel.BackColor = ThemeManager.Instance.ActiveTheme.Colors.TimePicker_Score_BackgroundDefault_Color;

            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel _lb = hoursCaptionLabel, _lc = minutesCaptionLabel;
            // One chained assignment gives both captions and both digit labels the same text
            // color.
            _lb.ForeColor = _lc.ForeColor = hoursLabel.ForeColor = minutesLabel.ForeColor = ThemeManager.Instance.ActiveTheme.Colors.TimePicker_Text_Color;
            hoursSlider.SliderBrush = minutesSlider.SliderBrush = ThemeManager.Instance.ActiveTheme.Brushes.TimePickerSliderFilledBrush;
            hoursSlider.MarginBrush = minutesSlider.MarginBrush = ThemeManager.Instance.ActiveTheme.Brushes.TimePickerSliderDefaultBrush;
        }

        /// <summary>
        /// Метод локализации.
        /// </summary>
        public void ApplyCaptions()
        {
            // Caption texts come from the theme manager's text lookup by key. The constructor does
            // not call this method, so the captions get their text only when it is called.
            hoursCaptionLabel.Text = ThemeManager.Instance.LookupText("components.timePicker.hours");
            minutesCaptionLabel.Text = ThemeManager.Instance.LookupText("components.timePicker.minutes");
        }
        #endregion

        /// <summary>
        /// Меняет значение DateTime из ползунков и записывает его в датапикер.
        /// </summary>
        /// <param name="isFrom">Флаг принадлежности контрола с левой либо с правой стороны.</param>
        internal void WriteToPicker(bool isFrom)
        {
            // Until BindPicker has been called there is no picker to write to, and the method
            // returns without doing anything.
            if (picker == null)
            {
                return;
            }

            // isFrom must match the flag passed to BindPicker, so that the value read and written
            // here is the one the sliders were loaded from.
            DateTime prev = isFrom ? picker.Value : picker.ToValue;
            // Year, month, day and seconds come from the current value, hours and minutes come
            // from the sliders, and milliseconds become zero. For example, a current value at
            // 14:05:37 with the sliders at 9 and 30 gives 09:30:37 on the same day. The DateTime
            // constructor throws ArgumentOutOfRangeException if a slider value falls outside 0 to
            // 23 or 0 to 59.
            DateTime dt = new DateTime(prev.Year, prev.Month, prev.Day, (int)hoursSlider.Val, (int)minutesSlider.Val, prev.Second);

            if (isFrom)
            {
                picker.Value = dt;
            }
            else
            {
                picker.ToValue = dt;
            }
        }

        /// <summary>
        /// Метод, который инициализирует данные для контрола.
        /// </summary>
        /// <param name="dateTimePicker">Датапикер с данными времени.</param>
        /// <param name="isFrom">Флаг принадлежности контрола с левой либо с правой стороны.</param>
        internal void BindPicker(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedDateTimePicker dateTimePicker, bool isFrom)
        {
            // Kept so that WriteToPicker writes back into this same picker.
            picker = dateTimePicker;
            DateTime date = isFrom ? dateTimePicker.Value : dateTimePicker.ToValue;

            // Only hours and minutes are loaded. Seconds stay in the picker, and WriteToPicker
            // reuses them.
            hoursSlider.Val = date.TimeOfDay.Hours;
            minutesSlider.Val = date.TimeOfDay.Minutes;
        }

        #region Методы класса UserControl
        /// <summary>
        /// Очищает ресурсы
        /// </summary>
        /// <param name="disposing">
        /// True, если управляемый ресурс должен быть удален
        /// иначе false
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true, undoing the subscription made in the
            // constructor.
            ThemeManager.Instance.RemoveThemeHandler(ApplyTheme);

            // The component container is disposed only on the disposing path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Инициализация хранилища.
        /// </summary>
        private void InitializeStorage()
        {
            // Layout is suspended while the children are created and positioned.
            // ResumeLayout(false) at the end resumes it without forcing an immediate layout pass.
            this.SuspendLayout();
            components = new System.ComponentModel.Container();
            //
            // TimeSelector
            //
            mainPanel = new AdvancedPanel();
            // Fills the whole 191 by 214 control sized at the end of this method; every other
            // child is placed inside this panel.
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.BottomBorder.Visible = mainPanel.LeftBorder.Visible = mainPanel.RightBorder.Visible = mainPanel.TopBorder.Visible = true;
            this.Controls.Add(mainPanel);

            timePanel = new AdvancedPanel();
            // The 111-pixel panel holds hours at x 0 to 25, the colon at 25 to 45 and minutes at
            // 45 to 70, so the three labels use its left 70 pixels.
            timePanel.Size = new System.Drawing.Size(111, 25);
            timePanel.Location = new System.Drawing.Point(61, 25);
            mainPanel.Controls.Add(timePanel);

            hoursLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            hoursLabel.Size = new System.Drawing.Size(25, 25);
            hoursLabel.Location = new System.Drawing.Point(0, 0);
            hoursLabel.DrawThemedBorder = true;
            hoursLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // Both digit labels share the focus and wheel handlers, which tell the labels apart by
            // sender.
            hoursLabel.GotFocus += LabelGotFocus;
            hoursLabel.LostFocus += LabelLostFocus;
            hoursLabel.MouseWheel += LabelMouseWheel;

            timePanel.Controls.Add(hoursLabel);

            minutesLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            minutesLabel.Size = new System.Drawing.Size(25, 25);
            minutesLabel.Location = new System.Drawing.Point(45, 0);
            minutesLabel.DrawThemedBorder = true;
            minutesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            minutesLabel.GotFocus += LabelGotFocus;
            minutesLabel.LostFocus += LabelLostFocus;
            minutesLabel.MouseWheel += LabelMouseWheel;

            timePanel.Controls.Add(minutesLabel);

            colonLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            colonLabel.Size = new System.Drawing.Size(20, 25);
            colonLabel.Location = new System.Drawing.Point(25, 0);
            colonLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // The colon text is fixed here and does not go through the localized text lookup.
            colonLabel.Text = ":";
            timePanel.Controls.Add(colonLabel);

            // Each caption sits just above its slider: the hours caption at y 74 over the hours
            // slider at y 95, and the minutes caption at y 145 over the minutes slider at y 167.
            hoursCaptionLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            hoursCaptionLabel.Size = new System.Drawing.Size(100, 14);
            hoursCaptionLabel.Location = new System.Drawing.Point(10, 74);
            hoursCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            mainPanel.Controls.Add(hoursCaptionLabel);

            minutesCaptionLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            minutesCaptionLabel.Size = new System.Drawing.Size(100, 14);
            minutesCaptionLabel.Location = new System.Drawing.Point(10, 145);
            minutesCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            mainPanel.Controls.Add(minutesCaptionLabel);

            minutesSlider = new NumericSpinner();
            minutesSlider.Size = new System.Drawing.Size(184, 35);
            minutesSlider.Padding = new System.Windows.Forms.Padding(7, 2, 7, 2);
            minutesSlider.Location = new System.Drawing.Point(3, 167);
            minutesSlider.Precision = 3;
            minutesSlider.EditWidth = 4;
            minutesSlider.Min = 0;
            // Min 0 and MaxMinutes give the 0 to 59 range that WriteToPicker passes on as minutes.
            minutesSlider.Max = MaxMinutes;
            minutesSlider.Step = 1;
            minutesSlider.Float = ResizeMode.Int;
            minutesSlider.SliderWidth = 8;
            // Both sliders feed the same handler, which redraws both labels.
            minutesSlider.ValueChanged += SliderValueChanged;

            mainPanel.Controls.Add(minutesSlider);

            hoursSlider = new NumericSpinner();
            hoursSlider.Size = new System.Drawing.Size(184, 35);
            hoursSlider.Padding = new System.Windows.Forms.Padding(7, 2, 7, 2);
            hoursSlider.Location = new System.Drawing.Point(3, 95);
            hoursSlider.Precision = 3;
            hoursSlider.EditWidth = 8;
            hoursSlider.Min = 0;
            // 0 to MaxHours gives the 0 to 23 hour range that the DateTime constructor in
            // WriteToPicker accepts.
            hoursSlider.Max = MaxHours;
            hoursSlider.Step = 1;
            hoursSlider.Float = ResizeMode.Int;
            hoursSlider.SliderWidth = 8;
            hoursSlider.ValueChanged += SliderValueChanged;

            mainPanel.Controls.Add(hoursSlider);
            //
            // TimeSelector
            //
            this.Size = new System.Drawing.Size(191, 214);
            this.ResumeLayout(false);
        }
    }
}
