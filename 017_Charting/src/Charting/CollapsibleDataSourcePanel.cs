using System;
using System.Drawing;
using System.Windows.Forms;
using DataSources;
using Instruments;
using TooltipTypes;
using AppHost;
using AllowedState = App.Trading.MultiInstruments.DataTelroNexte;
using InstrumentDefinition = global::Trading.Orders.IInstrument;


namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
    /// <summary>
    /// Кнопка пользовательского источника данных
    /// </summary>
    class CollapsibleDataSourcePanel : IInstrumentView
    {
        private bool isCollapsed;
        private bool isArrowHovered;
        private string headerText;
        private Image collapsedArrow;
        private Image collapsedArrowHover;
        private Image expandedArrow;
        private Image expandedArrowHover;
        private Image expandedArrowDisabled;
        private Brush hoveredBrush;
        private Brush disabledBrush;
        private Brush backgroundBrush;
        private Rectangle expandedArrowBounds;
        private Rectangle collapsedBounds;
        private Rectangle expandedBounds;
        private Rectangle tooltipRectangle;

        /// <summary>
        /// Получение состояния, открыт или закрыт источник данных
        /// </summary>
        public bool IsCollapsed
        {
            get { return isCollapsed; }
            private set { isCollapsed = value; }
        }

        /// <summary>
        /// Получение или установка состояния наведения курсора на кнопку (collapse/expanse)
        /// </summary>
        public bool IsArrowHovered
        {
            get { return isArrowHovered; }
            set { isArrowHovered = value; }
        }

        /// <summary>
        /// События на необходимое обновление графического интерфейса
        /// </summary>
        public event Action NeedUpdate;

        /// <summary>
        /// Конструктор кнопки пользовательского источника данных
        /// </summary>
        public CollapsibleDataSourcePanel(Control parentControl) : base(parentControl)
        {
            // The panel starts collapsed. The next line keeps it collapsed unless custom text is
            // already present.
            isCollapsed = true;
            IsCollapsed = string.IsNullOrEmpty(CustomText);
        }

        /// <summary>
        /// Применяет значение пользовательского источника данных
        /// </summary>
        /// <param name="inst">Определение инструмента</param>
        /// <returns>Применён ли инструмент пользовательскому источнику данных</returns>
        public bool TryApplyInstrument(InstrumentDefinition inst)
        {
            // Обновление внутреннего инструмента
            // Если произошла ошибка, то закрывается пользовательский источник данных
            if (!ApplyInstrument(inst, IsCollapsed))
            {
                // If the instrument cannot be applied, the panel is forced through the toggle
                // without the hover check. When it is expanded, this collapses it and
                // unsubscribes.
                if (!IsCollapsed)
                    TryCollapse();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Вычисление координат отображения информации кнопки пользовательского источника данных
        /// </summary>
        /// <param name="expanededRectangle">Прямоугольник для отображения информации данных</param>
        /// <param name="collapsedRectangle">Прямоугольник для отображения информации кнопки</param>
        public void SetRectangles(Rectangle expanededRectangle, Rectangle collapsedRectangle)
        {
            // The quote area starts 16 px below the top of the expanded rectangle, leaving room
            // for the header row with its text and arrow.
            int textOffsetY = 16;
            // Адаптируется заднний фон
            SetBounds(new Rectangle(
                expanededRectangle.X,
                expanededRectangle.Y + textOffsetY,
                expanededRectangle.Width,
                expanededRectangle.Height - textOffsetY
            ));

            // Координаты иконки открытия/закрытия пользовательского источника данных
            expandedArrowBounds = new Rectangle(
                expanededRectangle.X + expanededRectangle.Width - 16 - 4,
                expanededRectangle.Y + 4,
                16,
                16);

            // прямоугольники для рисования
            collapsedBounds = collapsedRectangle;
            // Both rectangles are kept, so drawing and hit-tests can switch between them on
            // IsCollapsed.
            expandedBounds = expanededRectangle;

            // координаты кнопки отложенных данных
            iconBounds = new Rectangle(
                expanededRectangle.X + 4,
                expanededRectangle.Y + 4,
                16, 16);
        }

        /// <summary>
        /// Отрисовка графического элемента для пользовательского источника данных
        /// </summary>
        /// <param name="gr">Граф контекст</param>
        public override void Draw(Graphics gr)
        {
            // Nothing is drawn, not even the background, while the source is not allowed.
            if (!IsAllowDataSource)
                return;

            // Отрисовка заднего фона
            gr.FillRectangle(backgroundBrush, IsCollapsed ? collapsedBounds : expandedBounds);
            if (!IsCollapsed)
            {
                // The base draws the quotes and icon first, then the header and arrow are drawn on
                // top.
                base.Draw(gr);
                DrawExpanded(gr);
                return;
            }
            // Если пользовательский источник данныx закрыт
            DrawCollapsed(gr);
        }

        /// <summary>
        /// Отрисовка открытого пользовательского источника данных
        /// </summary>
        /// <param name="gr">Граф контекст</param>
        private void DrawExpanded(Graphics gr)
        {
            // Текст сворачивания
            gr.DrawString(headerText, Font, textBrush, Bounds.X + 8, expandedBounds.Y + 5);
            // Изображение сворачивания
            gr.DrawImage(GetCollapseSourceRect(), expandedArrowBounds);
        }

        /// <summary>
        /// Отрисовка закрытого пользовательского источника данных
        /// </summary>
        /// <param name="gr">Граф контекст</param>
        private void DrawCollapsed(Graphics gr)
        {
            // Текст разворачивания
            Brush brush = disabledBrush;
            // The header uses the disabled brush in every state except Allowed, and hover
            // colouring is shown only when allowed.
            if (DataSourceAllowedState == AllowedState.Allowed)
                brush = IsArrowHovered ? hoveredBrush : textBrush;
            gr.DrawString(headerText, Font, brush, collapsedBounds.X + 4, collapsedBounds.Y + 5);
            // Изображение разворачивания
            gr.DrawImage(GetCollapseSourceRect(), new Rectangle(
                collapsedBounds.X + collapsedBounds.Width - 16 - 4,
                collapsedBounds.Y + 4,
                16,
                16));
        }

        /// <summary>
        /// Перевод графического элемента
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            headerText = Localization2.Translate("controls.DataSource.Text");
        }

        /// <summary>
        /// Обработка смены цветовой темы
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var theme = ThemeManager.Instance.ActiveTheme;
            // All images are cloned, so this panel owns them and disposes them in Dispose.
            collapsedArrow?.Dispose();
            collapsedArrowHover?.Dispose();
            expandedArrow?.Dispose();
            expandedArrowHover?.Dispose();
            expandedArrowDisabled?.Dispose();
            collapsedArrow = (Image)theme.GetBitmap("components.DataSource.16x16_arow_collapse_default.png", false).Clone();
            collapsedArrowHover = (Image)theme.GetBitmap("components.DataSource.16x16_arow_collapse_hover.png", false).Clone();
            expandedArrow = (Image)theme.GetBitmap("components.DataSource.16x16_arow_expand_default.png", false).Clone();
            expandedArrowHover = (Image)theme.GetBitmap("components.DataSource.16x16_arow_expand_hover.png", false).Clone();
            expandedArrowDisabled = (Image)theme.GetBitmap("components.DataSource.16x16_arow_expand_disabled.png", false).Clone();

            // New brushes are created on each theme change. The previous ones are disposed
            // here.
            hoveredBrush?.Dispose();
            disabledBrush?.Dispose();
            backgroundBrush?.Dispose();
            hoveredBrush = new SolidBrush(theme.Colors.DataSourceHoveredTextColor);
            disabledBrush = new SolidBrush(theme.Colors.DataSourceDisabledTextColor);
            backgroundBrush = new SolidBrush(theme.Colors.DataSourceBackGroundColor);
        }

        /// <summary>
        /// Диструктор, освобождает ресурсы
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            collapsedArrow.Dispose();
            collapsedArrowHover.Dispose();
            expandedArrow.Dispose();
            expandedArrowHover.Dispose();
            expandedArrowDisabled.Dispose();
            hoveredBrush.Dispose();
            disabledBrush.Dispose();
            backgroundBrush.Dispose();
        }

        /// <summary>
        /// Получение проекции изображения, нужного при отрисовке информации о данных
        /// </summary>
        /// <returns></returns>
        private Image GetCollapseSourceRect()
        {
            // When the panel is collapsed, the expand arrow is shown, and when it is expanded, the
            // collapse arrow is shown.
            return IsCollapsed ? GetExpandSourceRect() : GetCollapsableSourceIndent();
        }

        /// <summary>
        /// Получение проекции изображения, нужного при отрисовке информации о данных(когда закрыт источник данных)
        /// </summary>
        /// <returns></returns>
        private Image GetExpandSourceRect()
        {
            if (DataSourceAllowedState != AllowedState.Allowed)
                return expandedArrowDisabled;

            return IsArrowHovered ? expandedArrowHover : expandedArrow;
        }

        /// <summary>
        /// Получение проекции изображения, нужного при отрисовке информации о данных(когда открыт источник данных)
        /// </summary>
        /// <returns></returns>
        private Image GetCollapsableSourceIndent()
        {
            return IsArrowHovered ? collapsedArrowHover : collapsedArrow;
        }

        /// <summary>
        /// Обработчик перемещения мыши
        /// </summary>
        /// <param name="x">Координата x</param>
        /// <param name="y">Координата y</param>
        public override void MouseMove(int x, int y)
        {
            // The base call updates the delayed-data icon hover and its tooltip before the arrow
            // hover is computed.
            base.MouseMove(x, y);
            if (!IsAllowDataSource)
                return;
            // NeedUpdate is only raised when the arrow hover actually flips, which avoids a
            // repaint on every mouse move.
            bool hoverCol = IsArrowHovered;
            // Если отображается состояние информации
            if (!IsCollapsed)
                IsArrowHovered = expandedArrowBounds.Contains(x, y);
            // Если отображается состояние кнопки
            else
                IsArrowHovered = collapsedBounds.Contains(x, y);
            // Если был сгенерирован нужный эвент
            if (hoverCol != IsArrowHovered)
                NeedUpdate?.Invoke();
        }

        /// <summary>Whether the point lies in the box as it is drawn now (collapsed or expanded).</summary>
        public bool Contains(int x, int y)
        {
            return (IsCollapsed ? collapsedBounds : expandedBounds).Contains(x, y);
        }

        /// <summary>
        /// Установка состояния наведения для пользовательского источника данных в false
        /// </summary>
        public void ResetHover()
        {
            IsArrowHovered = false;
            NeedUpdate?.Invoke();
        }

        /// <summary>
        /// Закрыть/открыть источник данных
        /// </summary>
        /// <param name="useValidation">Производить ли проверку IsArrowHovered</param>
        /// <returns>Удалось ли открыть/закрыть</returns>
        public bool TryToggle(bool useValidation = true)
        {
            // Если данные закрыты
            if (IsCollapsed)
            {
                // Открытие отменяется, если пользовательский источник данных запрещен
                if (DataSourceAllowedState != AllowedState.Allowed)
                    return false;
                if (!IsAllowDataSource)
                    return false;
            }

            // With validation, the toggle only happens when the cursor is over the arrow area.
            if (useValidation)
            {
                // Если не произошло нажатия на панель, то закрытие отменяется
                if (!IsArrowHovered)
                    return false;
            }

            IsCollapsed = !IsCollapsed;
            // The subscription follows the visible state, so quotes are received only while the
            // panel is expanded.
            if (IsCollapsed)
                quoteSource.Unsubscribe();
            else
                quoteSource.Subscribe();
            return true;
        }

        /// <summary>
        /// Закрыть/открыть источник данных только без проверки на IsArrowHovered
        /// </summary>
        /// <returns>Удалось ли открыть/закрыть источник данных</returns>
        public bool TryCollapse()
        {
            return TryToggle(false);
        }

        /// <summary>
        /// Находится ли курсор над пользовательским источником данных
        /// </summary>
        /// <param name="x">Координата x</param>
        /// <param name="y">Координата y</param>
        /// <returns>Находится ли курсор над пользовательским источником данных</returns>
        public bool HitTestArrow(int x, int y)
        {
            if (!IsAllowDataSource)
                return false;
            if (!IsCollapsed)
                return expandedBounds.Contains(x, y);
            return collapsedBounds.Contains(x, y);
        }

        /// <summary>
        /// Отображение tooltip для кнопки
        /// </summary>
        public override void UpdateTooltip()
        {
            // The base handles the delayed-data icon tooltip. Both can set the shared tooltip in
            // the same call, and this one runs last.
            base.UpdateTooltip();

            Rectangle tooltipTargetRect;
            // Если не hover, hover не убирается
            if (!IsArrowHovered)
                tooltipTargetRect = Rectangle.Empty;
            // Есть hover, убирается
            else
                tooltipTargetRect = IsCollapsed ? collapsedBounds : expandedArrowBounds;

            // Если тот же tooltip, то ничего не изменяется
            if (tooltipRectangle == tooltipTargetRect)
                return;
            
            // Получение текста tooltip
            string stringTooltip = GetAllowedStateText(IsCollapsed);
            
            tooltipRectangle = tooltipTargetRect;

            // Если tooltipTargetRect не Rectangle.Empty
            if (tooltipTargetRect != Rectangle.Empty)
            {
                // Если появляется hover
                ToolTipR.Instance().SetPlacementString(parentControl,
                    stringTooltip,
                    TooltipAlignment.Mouse, parentControl.RectangleToScreen(tooltipTargetRect), false, false);
                return;
            }
            // Если уходит hover
            ToolTipR.Instance().SetToolTip(parentControl, string.Empty, true, false);
        }

        /// <summary>
        /// Получение размера прямоугольника с надписью при открытом пользовательском источнике данных
        /// </summary>
        /// <returns>Размер прямоугольника с надписью при открытом пользовательском источнике данных</returns>
        internal Size GetExpandedSize()
        {
            // Font is set by Localize or the owner's font; a size asked before that (the quote
            // panel's constructor) is measured with the default font, as Windows measures a null
            // font with the device's own, where Mono's MeasureText throws.
            var titleSize = System.Windows.Forms.TextRenderer.MeasureText(Localization2.Translate("controls.DataSource.Text"), Font ?? Control.DefaultFont);
            // The expanded size is four title widths plus 20 px by four title rows, each padded by
            // 9 px. For example, a 60x15 title gives 260x96.
            return new Size(titleSize.Width * 4 + 20, (titleSize.Height + 9) * 4);
        }

        /// <summary>
        /// рассчитывает размер закрытого прямоугольника с надписью
        /// </summary>
        /// <returns></returns>
        internal Size GetCollapsedSize()
        {
            var titleSize = System.Windows.Forms.TextRenderer.MeasureText(Localization2.Translate("controls.DataSource.Text"), Font ?? Control.DefaultFont);
            // The collapsed size is one title plus 20 px horizontal padding and 9 px vertical
            // padding. For example, a 60x15 title gives 80x24.
            return new Size(titleSize.Width + 20, titleSize.Height + 9);
        }
    }
}
