using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;
using App.Runtime;
using App.Shared;
using Drawing;
using MatrixControls;

namespace Rendering
{
    /// <summary>
    /// Контрол панели ячеек матрицы.
    /// </summary>
    [ComponentName("MatrixCellControl")]
    public class MatrixCellControl : UserControl, IThemeListener, IIdentifiedItem
    {
        #region Поля

        /// <summary>
        /// Guid контрола.
        /// </summary>
        private readonly string guid;

        /// <summary>
        /// Набор ячеек.
        /// </summary>
        private MatrixBase matrix;

        /// <summary>
        /// Список значений положений разделительных линий.
        /// </summary>
        private List<int> separatorPositions = new List<int>();

        /// <summary>
        /// Признак, что кнопка мыши нажата в текущей области.
        /// </summary>
        private bool isMousePressed;

        /// <summary>
        /// Точка указателя мыши.
        /// </summary>
        private Point mouseLocation = Point.Empty;

        /// <summary>
        /// Ограничивающий прямоугольник корзины.
        /// </summary>
        private Rectangle basketBounds;

        /// <summary>
        /// Признак режима удаления ячеек.
        /// </summary>
        private bool isDeleteMode;

        /// <summary>
        /// Кнопка "Да".
        /// </summary>
        private Rectangle applyButtonBounds;

        /// <summary>
        /// Кнопка "Нет".
        /// </summary>
        private Rectangle cancelButtonBounds;

        /// <summary>
        /// Текст кнопки "Да".
        /// </summary>
        private string applyText;

        /// <summary>
        /// Текст кнопки "Нет".
        /// </summary>
        private string cancelText;

        /// <summary>
        /// Величина сдвига в пикселах.
        /// </summary>
        private int offset;

        /// <summary>
        /// Изображение ячейки, выделенной для перетаскивания.
        /// </summary>
        private Image selectionImage;

        /// <summary>
        /// Изображение ячейки удаляемой при перетаскивании.
        /// </summary>
        private Image deletionImage;

        /// <summary>
        /// Изображение ячейки, выводимое при отсутствии разрешения на перетаскивание ячейки.
        /// </summary>
        private Image disabledDropImage;

        /// <summary>
        /// Пунктирное перо разделителя.
        /// </summary>
        private Pen dashedSeparatorPen;

        /// <summary>
        /// Кисть для отрисовки фона ячеек.
        /// </summary>
        private Brush cellsBackgroundBrush;

        /// <summary>
        /// Кисть для отрисовки фона кнопки "Да".
        /// </summary>
        private Brush applyBackgroundBrush;

        /// <summary>
        /// Кисть для отрисовки фона кнопки "Да" в активном состоянии.
        /// </summary>
        private Brush applyHoverBrush;

        /// <summary>
        /// Кисть для отрисовки фона кнопки "Да" в состоянии "Нажата".
        /// </summary>
        private Brush applyPressedBrush;

        /// <summary>
        /// Кисть для отрисовки фона кнопки "Да" в состоянии "Отключена".
        /// </summary>
        private Brush applyDisabledBrush;

        /// <summary>
        /// Кисть для текста кнопки "Да".
        /// </summary>
        private Brush applyForeBrush;

        /// <summary>
        /// Кисть для текста кнопки "Да" в состоянии "Отключена".
        /// </summary>
        private Brush applyDisabledForeBrush;

        /// <summary>
        /// Кисть для отрисовки фона кнопки "Нет".
        /// </summary>
        private Brush cancelBackgroundBrush;

        /// <summary>
        /// Кисть для отрисовки фона кнопки "Нет" в активном состоянии.
        /// </summary>
        private Brush cancelHoverBrush;

        /// <summary>
        /// Кисть для отрисовки фона кнопки "Нет" в состоянии "Нажата".
        /// </summary>
        private Brush cancelPressedBrush;

        /// <summary>
        /// Перо для отрисовки границ кнопки "Нет".
        /// </summary>
        private Pen cancelBorderPen;

        /// <summary>
        /// Перо для отрисовки границ кнопки "Нет" в активном состоянии.
        /// </summary>
        private Pen cancelHoverBorderPen;

        /// <summary>
        /// Перо для отрисовки разделителя между строками ячеек.
        /// </summary>
        private Pen separatorPen;

        /// <summary>
        /// Кисть для текста кнопки "Нет".
        /// </summary>
        private Brush cancelForeBrush;

        /// <summary>
        /// Кисть для текста кнопки "Нет" в активном состоянии.
        /// </summary>
        private Brush cancelHoverForeBrush;

        /// <summary>
        /// Кисть для фона корзины в активном состоянии.
        /// </summary>
        private Brush basketHoverBrush;

        /// <summary>
        /// Изображение корзины в стандартном состоянии.
        /// </summary>
        private Image basketImage;

        /// <summary>
        /// Изображение корзины в активном состоянии.
        /// </summary>
        private Image basketHoverImage;

        /// <summary>
        /// Формат строки.
        /// </summary>
        private StringFormat stringFormat;

        /// <summary>
        /// Подсказка для кнопки "Да".
        /// </summary>
        private string applyToolTip;

        /// <summary>
        /// Подсказка для кнопки "Нет".
        /// </summary>
        private string cancelToolTip;

        /// <summary>
        /// Подсказка для разделителя между строками ячеек.
        /// </summary>
        private string separatorToolTip;

        /// <summary>
        /// Подсказка для кнопки "Удалить".
        /// </summary>
        private string removeToolTip;

        /// <summary>
        /// Точка нажатия мыши.
        /// </summary>
        private Point mouseDownLocation = Point.Empty;

        /// <summary>
        /// Столбец ячейки, по которой кликнули мышью.
        /// </summary>
        private int pressedColumn;

        /// <summary>
        /// Строка ячейки, по которой кликнули мышью.
        /// </summary>
        private int pressedRow;

        /// <summary>
        /// Ограничивающий прямоугольник ячейки, по которой кликнули мышью.
        /// </summary>
        private Rectangle pressedCellBounds;

        /// <summary>
        /// Строка разделителя под указателем мыши.
        /// </summary>
        private int separatorRow = -1;

        /// <summary>
        /// Признак доступности кнопки "Да".
        /// </summary>
        private bool isApplyEnabled = true;

        /// <summary>
        /// Столбец ячейки, находящейся под указателем мыши в матрице.
        /// </summary>
        private int hoverColumn;

        /// <summary>
        /// Строка ячейки, находящейся под указателем мыши в матрице.
        /// </summary>
        private int hoverRow;

        /// <summary>
        /// Элемент, находящийся под указателем мыши.
        /// </summary>
        private MenuAlignment hoverState;

        /// <summary>
        /// Компонентный контейнер.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Свойства

        /// <summary>
        /// Набор ячеек панели.
        /// </summary>
        public MatrixBase Matrix
        {
            get
            {
                return matrix;
            }
            set
            {
                if (matrix != value)
                {
                    if (matrix != null)
                    {
                        matrix.CellsHaveBeenUpdatedEvent -= CellsHaveBeenUpdated;
                    }
                    matrix = value;
                    matrix.CellsHaveBeenUpdatedEvent += CellsHaveBeenUpdated;
                }
            }
        }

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
        }

        #endregion

        /// <summary>
        /// Событие, возникающее при нажатии на ячейку панели матриц.
        /// </summary>
        public event Action<MatrixCell> ItemClicked;

        #endregion

        /// <summary>
        /// Создает экземпляр класса MatrixCellControl.
        /// </summary>
        public MatrixCellControl(MatrixBase MatrixCells)
        {
            // The identifier is set once; the field is readonly and the property exposes no
            // setter.
            guid = SessionIdProvider.CreateSessionGuid();

            // The component container must exist before Matrix is assigned and before
            // ThemeChanged, which calls Matrix.Reset.
            InitializeStorage();

            // The setter subscribes to CellsHaveBeenUpdatedEvent; that handler resizes the control
            // and lays out the basket and the two buttons. A null model would throw inside the
            // setter.
            Matrix = MatrixCells;
            DoubleBuffered = true;

            // This second subscription is made directly on the model given to the constructor.
            // Assigning a different Matrix later neither moves nor removes it.
            Matrix.ComponentsHaveBeenUpdatedEvent += Cells_ComponentsHaveBeenUpdated;

            offset = 0;

            // One centred format is shared by both button captions in OnPaint.
            stringFormat = new StringFormat();
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.Alignment = StringAlignment.Center;

            InitializeTexts();

            // ThemeChanged both builds the pens, brushes and images and resets the model, so
            // painting before this call would hit null brushes.
            ThemeChanged();
        }

        /// <summary>
        /// When the model reports a change to its components, this re-evaluates whether the Apply
        /// button is enabled.
        /// </summary>
        private void Cells_ComponentsHaveBeenUpdated()
        {
            CheckCorzinaEnabled();
        }

        private void InitializeTexts()
        {
            cancelText = ThemeManager.Instance.LookupText("screen.TimeFrameEdit.Cancel");
            applyText = ThemeManager.Instance.LookupText("screen.TimeFrameEdit.Apply");

            applyToolTip = ThemeManager.Instance.LookupText("screen.TimeFrameEdit.Apply.ToolTip");
            cancelToolTip = ThemeManager.Instance.LookupText("screen.TimeFrameEdit.Cancel.ToolTip");
            separatorToolTip = ThemeManager.Instance.LookupText("screen.TimeFrameEdit.Separator.ToolTip");
            removeToolTip = ThemeManager.Instance.LookupText("screen.TimeFrameEdit.RemoveButton.ToolTip");
        }

        /// <summary>
        /// Обработчик события отрисовки на канве контрола.
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Because.")]
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);

            // The cell background stops 55 px above the bottom of the clip rectangle.
            int localHeight = e.ClipRectangle.Bottom - 55;
            // The Top and Left values are passed in the x,y argument order, so they are swapped.
            // This only matters when the clip does not start at the origin.
            e.Graphics.FillRectangle(cellsBackgroundBrush, e.ClipRectangle.Top, e.ClipRectangle.Left, e.ClipRectangle.Width, localHeight);

            // hoverRow and hoverColumn are either both -1 or both set, because OnMouseMove and
            // ResetMouseState set them as a pair.
            bool isHovered = hoverRow != -1 && hoverColumn != -1;
            int rowCount = Matrix.Cells.GetLength(0);
            int columnCount = Matrix.Cells.GetLength(1);

            for (int i = 0; i < rowCount; i++)
            {
                int yPosition;
                bool hasPosition = Matrix.TryGetRowYPosition(i, out yPosition);

                // Separator lines are drawn below every row except the last, and only outside edit
                // mode. A row whose Y position can't be found gets no line.
                if (i + 1 < rowCount && !IsEditMode)
                {
                    if (hasPosition)
                    {
                        e.Graphics.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.WindowSeparatorTopPen, 0, yPosition, Width, yPosition);
                        e.Graphics.DrawLine(separatorPen, 0, yPosition + 1, Width, yPosition + 1);
                    }
                }
                for (int j = 0; j < columnCount; j++)
                {
                    MatrixCell cell = Matrix[i, j];
                    if (cell != null)
                    {
                        Rectangle cellBounds = Matrix.GetCellBounds(i, j);
                        if (i == hoverRow && j == hoverColumn)
                        {
                            // In delete mode a hovered inactive cell is drawn unhighlighted, and
                            // the deletion image is overlaid on it further down.
                            if (!isDeleteMode || !Matrix[hoverRow, hoverColumn].IsEmpty)
                            {
                                cell.Draw(e.Graphics, cellBounds, isHovered, isMousePressed, IsEditMode);
                                continue;
                            }
                        }
                        cell.Draw(e.Graphics, cellBounds, false, false, IsEditMode);
                    }
                }
            }
            if (IsEditMode)
            {
                // The bottom panel starts 79 px above the bottom. A two-pixel separator is drawn,
                // then a background 65 px high.
                int panelTop = Height - 79;
                e.Graphics.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.WindowSeparatorTopPen, 0, panelTop, Width, panelTop);
                e.Graphics.DrawLine(separatorPen, 0, panelTop + 1, Width, panelTop + 1);
                e.Graphics.FillRectangle(ThemeManager.Instance.ActiveTheme.Brushes.WindowConfirmAreaBackgroundBrush, 0, panelTop + 2, Width, 65);
                if (isDeleteMode || hoverState == MenuAlignment.Basket)
                {
                    e.Graphics.FillRectangle(basketHoverBrush, basketBounds);
                }
                Image basket = hoverState == MenuAlignment.Basket ? basketHoverImage : basketImage;
                e.Graphics.DrawImageUnscaledAndClipped(basket, ThemeManager.CenterImageRect(basketBounds, basket.Size));
                // The cell being dragged follows the pointer: its original bounds are shifted by
                // the pointer's movement since the press. It is not drawn while the pointer is
                // still over the pressed cell.
                if (!isDeleteMode && pressedCellBounds != Rectangle.Empty)
                {
                    if (hoverColumn != pressedColumn || hoverRow != pressedRow)
                    {
                        Rectangle destRect = new Rectangle(pressedCellBounds.X + (mouseLocation.X - mouseDownLocation.X + offset), pressedCellBounds.Y + (mouseLocation.Y - mouseDownLocation.Y), pressedCellBounds.Width, pressedCellBounds.Height);
                        // The image is picked by where the cell would be dropped: the deletion
                        // image over the basket, the selection image over another cell, and the
                        // disabled image anywhere else.
                        e.Graphics.DrawImageUnscaled(basketBounds.Contains(mouseLocation.X + offset, mouseLocation.Y) ? deletionImage : (hoverRow != -1 ? selectionImage : disabledDropImage), destRect);
                    }
                }
                if (isDeleteMode && isHovered && !Matrix[hoverRow, hoverColumn].IsEmpty)
                {
                    Rectangle hoverBounds = Matrix.GetCellBounds(hoverRow, hoverColumn);
                    e.Graphics.DrawImageUnscaled(deletionImage, hoverBounds.X + offset, hoverBounds.Y);
                }

                // When no cell is inactive, the Apply button is drawn as disabled and hover or
                // press styling is not shown for it.
                Brush applyBackground = isApplyEnabled ? applyBackgroundBrush : applyDisabledBrush;
                Brush applyFore = isApplyEnabled ? applyForeBrush : applyDisabledForeBrush;
                Brush cancelBackground = cancelBackgroundBrush;
                Brush cancelFore = cancelForeBrush;
                Pen cancelBorder = cancelBorderPen;

                if (hoverState == MenuAlignment.ApplyButton && isApplyEnabled)
                {
                    applyBackground = isMousePressed ? applyPressedBrush : applyHoverBrush;
                }
                else if (hoverState == MenuAlignment.CancelButton)
                {
                    cancelBackground = isMousePressed ? cancelPressedBrush : cancelHoverBrush;
                    cancelFore = cancelHoverForeBrush;
                    cancelBorder = cancelHoverBorderPen;
                }

                ThemeManager.DrawButtonFrame(e.Graphics, applyBackground, null, applyButtonBounds, null, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None, true, 7);
                ThemeManager.DrawButtonFrame(e.Graphics, cancelBackground, cancelBorder, cancelButtonBounds, null, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.None, true, 7);
                e.Graphics.DrawString(applyText, ThemeManager.Instance.ThemeState.ButtonFont, applyFore, applyButtonBounds, stringFormat);
                e.Graphics.DrawString(cancelText, ThemeManager.Instance.ThemeState.ButtonFont, cancelFore, cancelButtonBounds, stringFormat);
            }
        }

        /// <summary>
        /// Обрабатывает событие "Ячейки были обновлены".
        /// </summary>
        private void CellsHaveBeenUpdated()
        {
            // Outside edit mode the control is exactly the size of the cells. In edit mode it
            // grows by 16 px in width and 82 px in height to hold the bottom panel.
            int width = Matrix.CellsSize.Width;
            int height = Matrix.CellsSize.Height;
            if (IsEditMode)
            {
                width += 16;
                height += 82;
                // The basket and both buttons sit 66 px above the new bottom edge. For cells
                // 300×200 the control is 316×282: the buttons are at x=98 and x=200, and the row
                // is at y=216, with each button 98 px wide.
                basketBounds = new Rectangle(14, height - 66, 29, 25);
                applyButtonBounds = new Rectangle(width - 218, height - 66, 98, 25);
                cancelButtonBounds = new Rectangle(width - 116, height - 66, 98, 25);
            }
            else
            {
                // Outside edit mode the empty rectangles make all the hit tests in the mouse
                // handlers fail.
                basketBounds = applyButtonBounds = cancelButtonBounds = Rectangle.Empty;
            }
            Size = new Size(width, height);
        }

        /// <summary>
        /// Обрабатывает событие нажатия кнопки мыши над выделенной областью (MouseDown).
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                Point location = e.Location;
                isMousePressed = true;

                // A drag can only start from an inactive cell. Pressing an active cell clears the
                // pressed position, so it can't be moved or swapped.
                if (IsEditMode && Matrix.FindCell(location.X, location.Y, out pressedRow, out pressedColumn))
                {
                    if (!Matrix[pressedRow, pressedColumn].IsEmpty)
                    {
                        mouseDownLocation = location;
                        pressedCellBounds = Matrix.GetCellBounds(pressedRow, pressedColumn);
                    }
                    else
                    {
                        pressedRow = pressedColumn = -1;
                    }
                }
            }
            this.Refresh();
        }

        /// <summary>
        /// Обрабатывает событие отжатия кнопки мыши над выделенной областью (MouseUp).
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Because.")]
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The checks run in priority order: a separator toggle, then the basket, then the
            // buttons, then a cell. Only the first match acts.
            if (separatorRow != -1)
            {
                Matrix.ToggleSeparator(separatorRow);
            }
            else if (basketBounds.Contains(mouseLocation.X + offset, mouseLocation.Y))
            {
                // Dropping a dragged cell on the basket empties that cell. Clicking the basket
                // with nothing dragged toggles delete mode. The Length comparison checks against
                // the total cell count, not the row count.
                if (pressedRow != -1 && Matrix.Cells.Length > pressedRow)
                {
                    Matrix[pressedRow, pressedColumn] = Matrix.CreateEmptyCell();
                    Matrix.UpdateCells();
                }
                else
                {
                    isDeleteMode = !isDeleteMode;
                }
            }
            else if (isApplyEnabled && applyButtonBounds.Contains(mouseLocation.X + offset, mouseLocation.Y))
            {
                // Setting DialogResult on the parent form closes a form shown as a modal dialog.
                // Yes means apply and No means cancel.
                ParentForm.DialogResult = DialogResult.Yes;
            }
            else if (cancelButtonBounds.Contains(mouseLocation.X + offset, mouseLocation.Y))
            {
                ParentForm.DialogResult = DialogResult.No;
            }
            else if (ItemClicked != null)
            {
                // A drag released over a different cell swaps the two cells. Any exception during
                // the swap is swallowed, so the release still resets state.
                if (IsEditMode && pressedRow != -1 && hoverRow != -1 && !isDeleteMode
                    && (pressedColumn != hoverColumn || pressedRow != hoverRow))
                {
                    try
                    {
                        MatrixCell value = Matrix[hoverRow, hoverColumn];
                        Matrix[hoverRow, hoverColumn] = Matrix[pressedRow, pressedColumn];
                        Matrix[pressedRow, pressedColumn] = value;
                        Matrix.UpdateCells();
                    }
                    catch
                    {
                    }
                }
                else if (hoverRow != -1)
                {
                    MatrixCell cell = Matrix[hoverRow, hoverColumn];
                    if (IsEditMode)
                    {
                        if (!isDeleteMode)
                        {
                            ItemClicked.Invoke(cell);
                        }
                        else
                        {
                            Matrix[hoverRow, hoverColumn] = Matrix.CreateEmptyCell();
                            Matrix.UpdateCells();
                        }
                    }
                    else if (!cell.IsEmpty)
                    {
                        ItemClicked.Invoke(cell);
                    }
                }
            }
            // The order is: clear the drag state, recompute whether Apply is enabled from the new
            // cells, then repaint.
            ResetMouseState();
            CheckCorzinaEnabled();
            Refresh();
        }

        /// <summary>
        /// Обновляет доступность кнопки "Да": она доступна, если в матрице есть хотя бы одна неактивная ячейка.
        /// </summary>
        private void CheckCorzinaEnabled()
        {
            // found stops the outer loop as soon as the first inactive cell is seen. An empty
            // matrix leaves Apply disabled. A null cell would throw.
            bool found = false;
            MatrixCell[,] cells = Matrix.Cells;
            int lastRow = cells.GetUpperBound(0);
            int lastColumn = cells.GetUpperBound(1);
            for (int i = cells.GetLowerBound(0); i <= lastRow && !found; i++)
            {
                for (int k = cells.GetLowerBound(1); k <= lastColumn; k++)
                {
                    if (!cells[i, k].IsEmpty)
                    {
                        found = true;
                        break;
                    }
                }
            }
            isApplyEnabled = found;
        }

        /// <summary>
        /// Обрабатывает событие перемещения мыши (MouseMove).
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Because.")]
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            mouseLocation = e.Location;
            // Later checks overwrite hoverState, so the priority rises in order: cell, separator,
            // Apply, Cancel, basket.
            hoverState = MenuAlignment.None;
            if (Matrix.FindCell(mouseLocation.X, mouseLocation.Y, out hoverRow, out hoverColumn))
            {
                hoverState = MenuAlignment.Cell;
            }
            else
            {
                hoverRow = hoverColumn = -1;
            }
            int row = -1;
            if (IsEditMode)
            {
                int yPosition;
                for (int i = 0; i < Matrix.Cells.GetLength(0) - 1; i++)
                {
                    Matrix.TryGetRowYPosition(i, out yPosition);
                    // The separator grip is a narrow strip 6..20 px from the left, within 8 px
                    // vertically of a row boundary. The last boundary checked wins.
                    if (Math.Abs(yPosition - mouseLocation.Y) <= 8 && e.X > 5 && e.X < 21)
                    {
                        row = i;
                    }
                }
            }
            separatorRow = row;
            if (separatorRow != -1)
            {
                hoverState = MenuAlignment.Separator;
            }
            // Button and basket hit tests add offset to X, the same as the drawing and OnMouseUp,
            // so all three agree.
            if (applyButtonBounds.Contains(mouseLocation.X + offset, mouseLocation.Y))
            {
                hoverState = MenuAlignment.ApplyButton;
            }
            if (cancelButtonBounds.Contains(mouseLocation.X + offset, mouseLocation.Y))
            {
                hoverState = MenuAlignment.CancelButton;
            }
            if (basketBounds.Contains(mouseLocation.X + offset, mouseLocation.Y))
            {
                hoverState = MenuAlignment.Basket;
            }
            switch (hoverState)
            {
                case MenuAlignment.Cell:
                    // The tooltip for a cell is the cell's key.
                    ToolTipForm.Instance.ShowTip(this, Matrix[hoverRow, hoverColumn].GetToolTipText(), true, false);
                    break;
                case MenuAlignment.Separator:
                    ToolTipForm.Instance.ShowTip(this, separatorToolTip, true, false);
                    break;
                case MenuAlignment.ApplyButton:
                    ToolTipForm.Instance.ShowTip(this, applyToolTip, true, false);
                    break;
                case MenuAlignment.CancelButton:
                    ToolTipForm.Instance.ShowTip(this, cancelToolTip, true, false);
                    break;
                case MenuAlignment.Basket:
                    ToolTipForm.Instance.ShowTip(this, removeToolTip, true, false);
                    break;
                // When the pointer is over nothing, the tooltip is hidden and this control is
                // unregistered from it.
                default:
                    ToolTipForm.Instance.HideTip();
                    ToolTipForm.Instance.RemoveTip(this);
                    break;
            }
            this.Refresh();
        }

        /// <summary>
        /// Обрабатывает событие ухода мышью из выделенной области (MouseLeave).
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            ResetMouseState();
            ToolTipForm.Instance.RemoveTip(this);
            this.Refresh();
        }

        /// <summary>
        /// Обрабатывает событие попадания мыши в выделенную область (MouseEnter).
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            // Entering the control starts from a clean state, so a press begun outside can't
            // trigger a drag or click.
            ResetMouseState();
        }

        /// <summary>
        /// Метод сбрасывает состояние всех приватных переменных, ассоциированных с событиями мыши.
        /// </summary>
        private void ResetMouseState()
        {
            isMousePressed = false;
            mouseLocation = Point.Empty;
            // Setting these to -1 means no cell, and every handler checks for that before indexing
            // the matrix.
            hoverColumn = hoverRow = pressedColumn = pressedRow = -1;
            pressedCellBounds = Rectangle.Empty;
            mouseDownLocation = Point.Empty;
            separatorRow = -1;
        }

        #region Инициализация и оформление

        /// <summary>
        /// Применяет к контролу оформление текущей темы.
        /// </summary>
        public void ThemeChanged()
        {
            // Pens and brushes are recreated on every theme change, and Reset is called on the
            // model last, after all of them exist.
            selectionImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.timeFrame.Cell_selection.png", false);
            deletionImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.timeFrame.Cell_deletion.png", false);
            disabledDropImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.timeFrame.Cell_disabledDrop.png", false);
            dashedSeparatorPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Window_SeparatorBottomColor);
            dashedSeparatorPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            basketImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.timeFrame.BasketDelete_default.png", false);
            basketHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.timeFrame.BasketDelete_hover.png", false);
            basketHoverBrush = ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Toolbar_BackgroundHoverColor);
            applyBackgroundBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_BackgroundDefaultColor);
            applyHoverBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_BackgroundHoverColor);
            applyPressedBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_BackgroundPressedColor);
            applyDisabledBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_BackgroundDisabledColor);
            applyForeBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_ForegroundDefaultColor);
            applyDisabledForeBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_ForegroundDisabledColor);
            cancelBackgroundBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_CancelButton_BackgroundDefaultColor);
            cancelHoverBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_CancelButton_BackgroundHoverColor);
            cancelPressedBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_CancelButton_BackgroundPressedColor);
            cancelBorderPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Button_CancelButton_BorderDefaultColor);
            cancelHoverBorderPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Button_CancelButton_BorderHoverColor);
            cancelForeBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_CancelButton_ForegroundDefaultColor);
            cancelHoverForeBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_CancelButton_ForegroundHoverColor);
            cellsBackgroundBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.MatrixCellControl_BackgroundColor);
            separatorPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.MatrixCellControl_SeparatorBottomColor);
            Matrix.InitializeGraphics();
        }

        #endregion

        /// <summary>
        /// Признак режима редактирования матрицы: выводятся корзина и кнопки "Да" и "Нет".
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                // The edit flag lives in the model, so everything sharing the model sees the same
                // mode.
                return Matrix.EditMode;
            }
            set
            {
                Matrix.EditMode = value;
            }
        }

        #region Методы класса UserControl

        /// <summary>
        /// Очищает ресурсы.
        /// </summary>
        /// <param name="disposing">
        /// True, если управляемый ресурс должен быть удален
        /// иначе false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
