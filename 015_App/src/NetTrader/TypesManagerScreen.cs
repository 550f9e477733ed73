/*
 * Runs a single-instance dialog for editing instrument-type definitions. A panel lists the
 * definitions, and selecting exactly one of them loads its stop-loss and take-profit offsets,
 * price increment, quantity coefficient and lot levels into the editors on the right. Each
 * editor's change handler writes the new value directly into that selected definition object.
 * ShowScreen loads the definitions from user settings after the form is shown. Ok writes the
 * panel's Definitions back to settings, and Cancel only closes. OnClosed unhooks every handler and
 * clears the static instance, so the next ShowScreen builds a fresh window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using SymbolCache;
using LorbeVik.Cache.Instruments;
using TypeDefinitions;

namespace NetTrader
{
    /// <summary>
    /// Окно настройки параметров типов инструментов.
    /// </summary>
    [ControlName("TypesManagerScreen")]
    public partial class TypesManagerScreen : AdvancedForm, ILocalizable, IThemeable
    {
        /// <summary>
        /// Lets ShowScreen reuse an open window instead of creating a second one; OnClosed sets it
        /// back to null.
        /// </summary>
        static TypesManagerScreen instance;

        /// <summary>
        /// Created and added in the constructor after InitializeComponent, not by the designer
        /// code.
        /// </summary>
        private AccountLookup.InstrumentsDefinitionPanel definitionsPanel;

        /// <summary>
        /// Set by definitionsPanel_SelectionChanged on a single selection. The numeric handlers
        /// write into it and do nothing while it is still null, that is, before the first
        /// selection.
        /// </summary>
        private LevelSource currentDefinition;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TypesManagerScreen"/>.
        /// </summary>
        private TypesManagerScreen()
        {
            // InitializeComponent must run first so that every designer control exists before it
            // is configured below.
            InitializeComponent();

            definitionsPanel = new AccountLookup.InstrumentsDefinitionPanel();
            Controls.Add(definitionsPanel);

            definitionsPanel.Location = new Point(6, 5);

            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            // Replaces the designer range of 0..100 with 1..decimal.MaxValue for all four editors.
            // ShowDefinition later lowers the stop-loss and take-profit minimum to 0.1 for FU
            // types in pips mode.
            numSLOffset.Minimum = numTPOffset.Minimum = numUsrQuantityCoef.Minimum = numPriceIncr.Minimum = 1.0m;
            numSLOffset.Maximum = numTPOffset.Maximum = numUsrQuantityCoef.Maximum = numPriceIncr.Maximum = decimal.MaxValue;

            // Builds the columns from a template row around a blank Level. The table is then
            // locked down with no sorting, resizing, reordering, selection or filtering. Column 1,
            // the lots column edited through SetupRow, is centred.
            qtableDefLots.InitializeColumns(new LevelGridItem(new Level()), null);
            qtableDefLots.AllowSorting = false;
            qtableDefLots.AllowColumnResize = false;
            qtableDefLots.AllowColumnReorder = false;
            qtableDefLots.ShowContextMenu = false;
            qtableDefLots.AllowRowSelection = false;
            qtableDefLots.AllowFiltering = false;
            qtableDefLots.ShowGridLines = false;
            // Routes finished cell edits into the Level objects behind the rows.
            qtableDefLots.AfterEdit += GridViewCellValueChanged;
            qtableDefLots.AutoFitColumns = true;
            qtableDefLots.tableColumns[1].Alignment = DataGridViewContentAlignment.MiddleCenter;

            // Fills the panel's instrument and type lists before any panel or editor handlers are
            // attached.
            LoadInstruments();

            definitionsPanel.SelectionChanged += definitionsPanel_SelectionChanged;

            numSLOffset.ValueChanged += numSLOffsetValueChanged;
            numTPOffset.ValueChanged += numTPOffsetValueChanged;
            numPriceIncr.ValueChanged += numPriceIncrValueChanged;
            numUsrQuantityCoef.ValueChanged += numUsrQuantityCoefValueChanged;

            btnOk.Click += btnOkClick;
            btnCancel.Click += btnCancelClick;

            // The editors stay disabled until exactly one definition is selected.
            SetEditEnabled(false);

            // The stop-loss and take-profit rows are visible only when the profile enables
            // FUNCTION_SLTP. ArrangeControls checks the same flag so that the remaining rows move
            // up to close the gap.
            labSLDefOffset.Visible = labTPDefOffset.Visible = numSLOffset.Visible = numTPOffset.Visible =
                AppContext2.AppContext.CurrentUser().Profile.IsFunctionEnabled("FUNCTION_SLTP", (Account)null);

            ArrangeControls();

            // OnClosed removes this handler with a new delegate built the same way, so the same
            // method must be named in both places.
            AppContext2.ThemeManager.Current2().AddThemeChangedHandler(new AppContext2.ThemeChangedHandler(ThemeChanged));
            Localize();
            // Called once here so the current palette applies at once rather than only after the
            // next theme change.
            ThemeChanged();
        }

        private void LoadInstruments()
        {
            // Collects the cached symbols, including hidden ones, and skips IL instruments. A CFD
            // instrument adds CD to the type set instead of its own type, and the HashSet keeps
            // each type only once. Custom instruments are appended, and CP is added only when at
            // least one custom instrument exists.
            var instruments = new List<Calendar.Instrument2>();
            var instrumentTypeList = new HashSet<InstrumentTypeEnum>();
            foreach (var instrument in ((Localization.IDataSettings)AppContext2.AppContext.CurrentUser().Profile.DCache.Instruments).GetSymbols(ObserveMethod.ConsiderHidden))
            {
                if (instrument.InstrType == InstrumentTypeEnum.IL)
                    continue;
                instruments.Add(instrument);
                instrumentTypeList.Add(instrument.CFD ? InstrumentTypeEnum.CD : instrument.InstrType);
            }
            if (AppContext2.AppContext.CurrentUser().Profile.GetCustomInstrumentsManager().GetInstruments().Count > 0)
            {
                instrumentTypeList.Add(InstrumentTypeEnum.CP);
                foreach (var instrument in AppContext2.AppContext.CurrentUser().Profile.GetCustomInstrumentsManager().GetInstruments())
                {
                    instruments.Add(instrument);
                }
            }

            definitionsPanel.Instruments = instruments;
            definitionsPanel.InstrumentTypes = instrumentTypeList;
        }

        /// <summary>
        /// Показывает окно менеджера типов и при необходимости добавляет в него инструмент.
        /// </summary>
        /// <param name="instrumentToAdd">Инструмент для добавления или <c>null</c>.</param>
        public static void ShowScreen(Calendar.Instrument2 instrumentToAdd = null)
        {
            // When the window is already open it is only activated. The definitions are not
            // reloaded, so an instrument passed in is added to the panel's current state.
            if (instance != null)
            {
                instance.Activate();
            }
            else
            {
                instance = new TypesManagerScreen();
                instance.Show();

                // Definitions are read from settings only when a new window is created, after
                // Show.
                instance.definitionsPanel.Definitions = AppContext2.AppContext.CurrentUser().GetSettings().GetInstrumentsDefinitions().GetItems();
            }

            if (instrumentToAdd != null)
            {
                // Runs for both a new and an existing window.
                instance.definitionsPanel.AddInstrument(instrumentToAdd);
            }
        }

        /// <summary>
        /// Отписывается от событий элементов управления и освобождает экземпляр окна.
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnClosed(EventArgs e)
        {
            AppContext2.ThemeManager.Current2().RemoveThemeChangedHandler(new AppContext2.ThemeChangedHandler(ThemeChanged));

            if (definitionsPanel != null)
            {
                definitionsPanel.SelectionChanged -= definitionsPanel_SelectionChanged;
                definitionsPanel.Release();
            }

            if (numSLOffset != null)
            {
                numSLOffset.ValueChanged -= numSLOffsetValueChanged;
            }
            if (numTPOffset != null)
            {
                numTPOffset.ValueChanged -= numTPOffsetValueChanged;
            }
            if (numPriceIncr != null)
            {
                numPriceIncr.ValueChanged -= numPriceIncrValueChanged;
            }
            if (numUsrQuantityCoef != null)
            {
                numUsrQuantityCoef.ValueChanged -= numUsrQuantityCoefValueChanged;
            }
            if (qtableDefLots != null)
            {
                qtableDefLots.AfterEdit -= GridViewCellValueChanged;
            }
            if (btnOk != null)
            {
                btnOk.Click -= btnOkClick;
            }
            if (btnCancel != null)
            {
                btnCancel.Click -= btnCancelClick;
            }
            // Disposes the window and drops the static reference so the next ShowScreen constructs
            // a new window.
            if (instance != null && !instance.IsDisposed)
            {
                instance.Dispose();
            }
            instance = null;
            base.OnClosed(e);
        }

        private void ShowDefinition()
        {
            // Rows are cleared first so that a null selection leaves an empty table.
            qtableDefLots.ClearRows();

            if (currentDefinition == null)
            {
                return;
            }

            // For FU types in pips mode the editors show the stored offset divided by 10 with one
            // decimal place, and the handlers multiply by 10 on write. For example, a stored 25
            // shows as 2.5, and entering 3.0 stores 30.
            if (currentDefinition.InstrumentType == InstrumentTypeEnum.FU && Utils.OffsetMode == OffsetModeView.PiPs)
            {
                numSLOffset.Minimum = numTPOffset.Minimum = 0.1m;
                numSLOffset.Increment = numTPOffset.Increment = 0.1m;
                numSLOffset.DecimalPlaces = numTPOffset.DecimalPlaces = 1;

                AdvancedNumeric.SetNumericValue(numSLOffset.NumericControl, currentDefinition.GetStopLossOffset() / 10);
                AdvancedNumeric.SetNumericValue(numTPOffset.NumericControl, currentDefinition.GetTakeProfitOffset() / 10);
            }
            else
            {
                // Handlers are detached while Minimum and Increment change. This stops a
                // ValueChanged raised by the new bounds from writing into currentDefinition, which
                // already holds the newly selected definition.
                numSLOffset.ValueChanged -= numSLOffsetValueChanged;
                numTPOffset.ValueChanged -= numTPOffsetValueChanged;
                numSLOffset.Minimum
                    = numTPOffset.Minimum
                    = numSLOffset.Increment
                    = numTPOffset.Increment = 1;
                numSLOffset.ValueChanged += numSLOffsetValueChanged;
                numTPOffset.ValueChanged += numTPOffsetValueChanged;

                numSLOffset.DecimalPlaces
                    = numTPOffset.DecimalPlaces = 0;

                AdvancedNumeric.SetNumericValue(numSLOffset.NumericControl, currentDefinition.GetStopLossOffset());
                AdvancedNumeric.SetNumericValue(numTPOffset.NumericControl, currentDefinition.GetTakeProfitOffset());
            }

            // Both values are shown as stored. Their handlers truncate the editor value to int on
            // write.
            AdvancedNumeric.SetNumericValue(numPriceIncr.NumericControl, (decimal)currentDefinition.GetPriceIncrement());
            AdvancedNumeric.SetNumericValue(numUsrQuantityCoef.NumericControl, (decimal)currentDefinition.GetQuantityCoefficient());

            // Adds one row per Level, and SetupRow gives each row its editable cell formats.
            foreach (Level type in currentDefinition.GetLevels())
            {
                QuickTables.TreeRow newRow = qtableDefLots.AddItem(new LevelGridItem(type));
                SetupRow(newRow);
            }
        }

        private void SetEditEnabled(bool enabled)
        {
            // Disabling also empties the table. Enabling does not fill it; ShowDefinition does
            // that.
            if (!enabled)
            {
                qtableDefLots.ClearRows();
            }

            // Only the four numeric editors are toggled, not the lots table.
            numPriceIncr.Enabled
                = numSLOffset.Enabled
                    = numTPOffset.Enabled
                        = numUsrQuantityCoef.Enabled
                            = enabled;
        }

        /// <summary>
        /// Устанавливает позиции компонентов в соответствии с видимостью.
        /// </summary>
        private void ArrangeControls()
        {
            // Despite their names, both constants are X coordinates: labels sit at x=222 and
            // editors at x=453. Rows start at y=12 and step by 33, with each editor placed 3
            // pixels above its label. With SL/TP enabled the rows fall at 12, 45, 78, 111 and 144,
            // so the lots label is at 144 and the table at 141. Without SL/TP, the quantity row is
            // at 12, price at 45 and lots at 78.
            const int columnX = 222;
            const int columnY = 453;
            int itemOffset = 12;
            const int itemStep = 33;

            if (AppContext2.AppContext.CurrentUser().Profile.IsFunctionEnabled("FUNCTION_SLTP", (Account)null))
            {
                labSLDefOffset.Location = new Point(columnX, itemOffset);
                numSLOffset.Location = new Point(columnY, itemOffset - 3);
                itemOffset += itemStep;

                labTPDefOffset.Location = new Point(columnX, itemOffset);
                numTPOffset.Location = new Point(columnY, itemOffset - 3);
                itemOffset += itemStep;
            }

            labUsrQuantityCoef.Location = new Point(columnX, itemOffset);
            numUsrQuantityCoef.Location = new Point(columnY, itemOffset - 3);
            itemOffset += itemStep;

            labPriceIncr.Location = new Point(columnX, itemOffset);
            numPriceIncr.Location = new Point(columnY, itemOffset - 3);
            itemOffset += itemStep;

            labDefLots.Location = new Point(columnX, itemOffset);
            qtableDefLots.Location = new Point(columnY, itemOffset - 3);
        }

        /// <summary>
        /// Устанавливает форматы ячеек строки таблицы лотов.
        /// </summary>
        /// <param name="row">Строка таблицы лотов.</param>
        private void SetupRow(QuickTables.TreeRow row)
        {
            // The row's Level supplies the limits for the lots cell.
            Level hwmInstrumentsDefinitionTypeItem = (row.Item as LevelGridItem).Definition;

            var format = new QuickTables.CellFormat();
            format.CellType = 4;
            // Column 0 is editable, and its edited value reaches GridViewCellValueChanged as a
            // bool.
            row.Cells[0].Format = format;
            row.Cells[0].ReadOnly = false;

            format = new QuickTables.CellFormat();
            format.CellType = 1;
            // The minimum equals the lot step, so a lot step of 0.01 gives a minimum of 0.01 and
            // increments of 0.01. The maximum comes from the Level's maximum lots, and typed input
            // is capped at 9999999.
            format.Step = format.MinValue = Convert.ToDecimal(hwmInstrumentsDefinitionTypeItem.GetLotStep());
            format.MaxValue = hwmInstrumentsDefinitionTypeItem.GetMaxLots();
            format.MaxInputValue = 9999999.0m;
            row.Cells[1].Format = format;
            row.Cells[1].ReadOnly = false;
        }

        /// <summary>
        /// Обрабатывает событие нажатия на кнопку закрытия окна.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Данные события.</param>
        private void btnCancelClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Сохраняет настройки типов и закрывает окно.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Данные события.</param>
        private void btnOkClick(object sender, EventArgs e)
        {
            // Saves the panel's Definitions, which already carry every in-place edit. Close then
            // triggers the OnClosed cleanup.
            AppContext2.AppContext.CurrentUser().GetSettings().GetInstrumentsDefinitions().SetItems(definitionsPanel.Definitions);
            Close();
        }

        /// <summary>
        /// Обрабатывает изменение значения ячейки в таблице лотов.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="item">Измененный элемент.</param>
        /// <param name="index">Индекс столбца.</param>
        /// <param name="value">Новое значение.</param>
        /// <param name="comboIndex">Индекс в выпадающем списке.</param>
        private void GridViewCellValueChanged(object sender, GridItem item, int index, object value,
            int comboIndex)
        {
            // The index is the column. Column 0 sets the enabled flag from a bool, and column 1
            // sets lots from a double. Any other column changes nothing, but the row is still
            // refreshed.
            var mltMarksItem = (LevelGridItem)item;

            switch (index)
            {
                case 0:
                    mltMarksItem.Definition.SetEnabled((bool)value);
                    break;
                case 1:
                    mltMarksItem.Definition.SetLots((double)value);
                    break;
            }

            // Redraws the edited row, looked up by ItemId, so its cells show the Level's values
            // after the setter.
            qtableDefLots.GetRow(item.ItemId).RefreshAllCells(item);
        }

        /// <summary>
        /// Обрабатывает событие изменения значения счетчика <see cref="numPriceIncr"/>.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void numPriceIncrValueChanged(object sender, EventArgs e)
        {
            // This guard covers changes raised before any definition is selected, including those
            // during construction.
            if (currentDefinition == null)
            {
                return;
            }

            // The cast truncates, so 2.7 is stored as 2; the editor minimum of 1 keeps the result
            // at 1 or more.
            currentDefinition.SetPriceIncrement((int)numPriceIncr.Value);
        }

        /// <summary>
        /// Обрабатывает событие изменения значения счетчика <see cref="numSLOffset"/>.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void numSLOffsetValueChanged(object sender, EventArgs e)
        {
            if (currentDefinition == null)
            {
                return;
            }

            // This is the inverse of ShowDefinition's divide-by-10: in FU pips mode an entered 2.5
            // is stored as 25.
            currentDefinition.SetStopLossOffset(currentDefinition.InstrumentType == InstrumentTypeEnum.FU && Utils.OffsetMode == OffsetModeView.PiPs
                ? numSLOffset.Value*10
                : numSLOffset.Value);
        }

        /// <summary>
        /// Обрабатывает событие изменения значения счетчика <see cref="numTPOffset"/>.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void numTPOffsetValueChanged(object sender, EventArgs e)
        {
            if (currentDefinition == null)
            {
                return;
            }

            // Uses the same FU pips scaling as the stop-loss handler, so an entered 1.5 is stored
            // as 15.
            currentDefinition.SetTakeProfitOffset(currentDefinition.InstrumentType == InstrumentTypeEnum.FU && Utils.OffsetMode == OffsetModeView.PiPs
                ? numTPOffset.Value*10
                : numTPOffset.Value);
        }

        /// <summary>
        /// Обрабатывает событие изменения значения счетчика <see cref="numUsrQuantityCoef"/>.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void numUsrQuantityCoefValueChanged(object sender, EventArgs e)
        {
            if (currentDefinition == null)
            {
                return;
            }

            // The cast truncates, so 3.9 is stored as 3.
            currentDefinition.SetQuantityCoefficient((int)numUsrQuantityCoef.Value);
        }

        /// <summary>
        /// Обрабатывает событие выбора определения типа в панели.
        /// </summary>
        /// <param name="insDefItem">Выбранное определение типа.</param>
        private void definitionsPanel_SelectionChanged(LevelSource insDefItem)
        {
            // No selection or a multi-selection disables editing and empties the table, while
            // currentDefinition keeps its previous value.
            if (insDefItem == null || definitionsPanel.SelectedCount > 1)
            {
                SetEditEnabled(false);

                return;
            }

            SetEditEnabled(true);

            // Must be set before ShowDefinition, which reads it. Any handler fired while the
            // values load then writes into this definition.
            currentDefinition = insDefItem;
            ShowDefinition();
        }

        /// <summary>
        /// Применяет цвета текущей темы.
        /// </summary>
        public void ThemeChanged()
        {
            // Applies the palette background here and passes the theme change on to the panel,
            // which themes itself.
            BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            definitionsPanel.ThemeChanged();
        }

        /// <summary>
        /// Локализует контент внутри окна.
        /// </summary>
        public void Localize()
        {
            // Replaces the designer placeholder texts such as "advancedLabel1" and "Ok ?" with
            // translated strings.
            Text = Localization.Localizer.Translate("TypesManagerScreen.Types Manager");
            labDefLots.Text = Localization.Localizer.Translate("TypesManagerScreen.DefaultLotsSetup");
            labSLDefOffset.Text = Localization.Localizer.Translate("TypesManagerScreen.NumericLabel.SL default offset, ticks");
            labTPDefOffset.Text = Localization.Localizer.Translate("TypesManagerScreen.NumericLabel.TP default offset, ticks");
            labUsrQuantityCoef.Text = Localization.Localizer.Translate("TypesManagerScreen.NumericLabel.User quantity coefficient");
            labPriceIncr.Text = Localization.Localizer.Translate("TypesManagerScreen.NumericLabel.Price increment (arrow), ticks");
            btnOk.Text = Localization.Localizer.Translate("general.messageBox.ok");
            btnCancel.Text = Localization.Localizer.Translate("general.messageBox.cancel");
        }
    }
}
