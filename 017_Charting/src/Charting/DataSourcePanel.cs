using System;
using System.Drawing;
using System.Windows.Forms;
using DataSources;
using com.TalnoNor.Trading;
using Instruments;
using com.TalnoNor.Trading.controls;
using TooltipTypes;
using ChartStyles;
using Common;
using AppHost;
using AllowedState = App.Trading.MultiInstruments.DataTelroNexte;
using InstrumentDefinition = global::Trading.Orders.IInstrument;
using App.Shared;
// The box's quote source is the instrument's data-source watcher, and its info that watcher's.
using QuoteSource = App.Trading.MultiInstruments.InstrumentDataSourceWatcher;
using SourceInfo = App.Trading.MultiInstruments.DataSourceInfo;

namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
    /// <summary>
    /// Отображает информацию об источнике данных
    /// </summary>
    class DataSourcePanel : IDataSourceControl, IDisposable,
        ILocalizable,
        ICommandHandler<DataSourceCommand>,
        IDataSourceView
    {
        private InfoLabels infoLabels = new InfoLabels();
        protected QuoteSource quoteSource = new QuoteSource();
        protected Brush textBrush;
        private Brush labelBrush;
        private StringFormat leftAlignFormat;
        private StringFormat centerFormat;
        private Image delayedIcon;
        protected Rectangle iconBounds;
        private string tooltipText;
        private bool isHovered;
        private bool wasHovered;
        protected Control parentControl;

        /// <summary>
        /// Разрешен ли источник данных
        /// </summary>
        public bool IsAllowDataSource => quoteSource.IsAllowDataSource;

        /// <summary>
        /// Состояние разрешения источника данных
        /// </summary>
        public AllowedState DataSourceAllowedState => quoteSource.DataSourceAllowedState;

        /// <summary>
        /// Отложенный ли источник данных
        /// </summary>
        public bool IsDelayedDataSource => quoteSource.IsDelayedDataSource;

        /// <summary>
        /// Получение инструмента
        /// </summary>
        public InstrumentDefinition Instrument => quoteSource.Instrument;

        /// <summary>
        /// Получение текста
        /// </summary>
        public string CustomText => quoteSource.CustomText;

        /// <summary>
        /// Шрифт графического элемента
        /// </summary>
        public Font Font { get; set; }

        /// <summary>
        /// Настройка кисти для рисования меток
        /// </summary>
        /// <param name="labelBrush">Кисть</param>
        public void SetLabelBrush(Brush labelBrush) => this.labelBrush = labelBrush;

        /// <summary>
        /// Настройка кисти для рисования текста
        /// </summary>
        /// <param name="textBrush">Кисть</param>
        public void SetTextBrush(Brush textBrush) => this.textBrush = textBrush;

        /// <summary>
        /// Прямоугольник, в котором рисуется фон графического элемента
        /// </summary>
        protected Rectangle Bounds { get; private set; }

        /// <summary>
        /// Событие получения новой информации от источника данных
        /// </summary>
        public event Action OnNewQuote;

        /// <summary>
        /// Перевод графического элемента
        /// </summary>
        public LabelStyles Labels { get; set; } = new LabelStyles();

        public DataSourcePanel(Control parentControl)
        {
            this.parentControl = parentControl;
            quoteSource.OnNewQuote += QuoteSource_OnNewQuote;
            leftAlignFormat = new StringFormat
            {
                Alignment = StringAlignment.Far,
                LineAlignment = StringAlignment.Near,
                FormatFlags = StringFormatFlags.NoWrap,
                Trimming = StringTrimming.EllipsisCharacter
            };
            centerFormat = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };
        }

        /// <summary>
        /// Применение нового инструмента
        /// </summary>
        /// <param name="inst">Новый инструмент</param>
        /// <returns>Применен ли инструмент для источника данных</returns>
        public bool ApplyInstrument(InstrumentDefinition inst, bool collapsed)
        {
            return quoteSource.ApplyInstrument(inst, collapsed);
        }

        /// <summary>
        /// Передает свое событие OnNewQuote
        /// </summary>
        private void QuoteSource_OnNewQuote()
        {
            OnNewQuote?.Invoke();
        }

        /// <summary>
        /// Отрисовка графического элемента
        /// </summary>
        /// <param name="gr">Grapchics</param>
        public virtual void Draw(Graphics gr)
        {
            // Если пользовательский текст задан, рисуется только он
            if (!string.IsNullOrEmpty(CustomText))
            {
                // Custom text is drawn 20 px below the top so it stays clear of the 16 px header
                // icons.
                var drawRect = new Rectangle(Bounds.X, Bounds.Y + 20,
                    Bounds.Width, Bounds.Height - 20);
                gr.DrawString(CustomText, Font, labelBrush, drawRect, centerFormat);
                return;
            }

            SourceInfo info = quoteSource.GetInfo();

            // Настройка координат x и y
            var rect = Bounds;
            
            // The quote grid has four columns separated by 8 px margins and a 16 px gap, and four
            // rows below an 8 px top margin. For example, a 248x96 rect gives colWidth 50 and
            // rowWidth 20.
            int colWidth = (rect.Width - 48) / 4;
            int rowWidth = (rect.Height - 16) / 4;
            int labelX0 = rect.X + 8;
            // The bid column is right-aligned two column widths in, leaving the first two columns
            // for the row labels.
            int labelX1 = labelX0 + 2 * colWidth;
            // The last column ends one column plus the 16 px gap after the bid column.
            int labelX2 = labelX1 + colWidth + 16;
            // The ask column is right-aligned to the panel edge minus the 8 px margin.
            int labelX3 = rect.X + rect.Width - 8;
            
            int labelY0 = rect.Y + 8;
            int labelY1 = labelY0 + rowWidth;
            int labelY2 = labelY1 + rowWidth;
            int labelY3 = labelY2 + rowWidth;
            
            // The icon and iconBounds are set in ThemeChanged and SetBounds, so both must run
            // before the first Draw of a delayed source.
            if (quoteSource.IsDelayedDataSource)
                gr.DrawImage(delayedIcon, iconBounds);

            // Отрисовка строк лейблов
            gr.DrawString(infoLabels.GetPriceText(), Font, labelBrush, labelX0, labelY1);
            // Row labels are drawn from their left edge, while values use DrawingTextWith3Label,
            // which right-aligns them to the given x.
            gr.DrawString(infoLabels.GetSizeText(), Font, labelBrush, labelX0, labelY2);
            gr.DrawString(infoLabels.GetVenueText(), Font, labelBrush, labelX0, labelY3);
            
            // Row 0 holds the column headers and rows 1 to 3 the values. The value order is fixed
            // per column and must match the row labels.
            DrawingTextWith3Label(gr, labelBrush, infoLabels.GetBidText(), labelX1, labelY0);
            DrawingTextWith3Label(gr, textBrush, info.DataTelroNextus, labelX1, labelY1);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceLevel, labelX1, labelY2);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceUpdates, labelX1, labelY3);
            
            DrawingTextWith3Label(gr, labelBrush, infoLabels.GetLastText(), labelX2, labelY0);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceName, labelX2, labelY1);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceVendor, labelX2, labelY2);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceDelay, labelX2, labelY3);
            
            DrawingTextWith3Label(gr, labelBrush, infoLabels.GetAskText(), labelX3, labelY0);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceCode, labelX3, labelY1);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceMode, labelX3, labelY2);
            DrawingTextWith3Label(gr, textBrush, info.DataSourceNote, labelX3, labelY3);
        }

        /// <summary>
        /// Отрисовка текста
        /// </summary>
        /// <param name="gr">Grapchics</param>
        /// <param name="brush">Бруш текста</param>
        /// <param name="text">Текст</param>
        /// <param name="x">Координата x</param>
        /// <param name="y">Координата y</param>
        private void DrawingTextWith3Label(Graphics gr, Brush brush, string text, int x, int y)
        {
            // The text is shifted left by its measured width, so x is the right edge of the text.
            int textWidth = gr.MeasureString(text, Font).ToSize().Width;
            // The box is exactly the measured size, so the far alignment and the ellipsis trimming
            // only act when the measure and the draw disagree.
            var drawRect = new RectangleF(new PointF(x - textWidth, y), gr.MeasureString(text, Font));
            gr.DrawString(text, Font, brush, drawRect, leftAlignFormat);
        }

        /// <summary>
        /// Перевод графического элемента
        /// </summary>
        public virtual void Localize()
        {
            // A new Font is created on each call. The one it replaces is not disposed here.
            Font = new Font(AppContext2.GetInstance().FontList.GetAppFont(), FontStyle.Regular);
            infoLabels.SetPriceText(Localization2.Translate("controls.DataSource.DataSourceInfo.Price"));
            infoLabels.SetSizeText(Localization2.Translate("controls.DataSource.DataSourceInfo.Size"));
            infoLabels.SetVenueText(Localization2.Translate("controls.DataSource.DataSourceInfo.Venue"));
            infoLabels.SetLastText(Localization2.Translate("controls.DataSource.DataSourceInfo.Last"));
            infoLabels.SetBidText(Localization2.Translate("controls.DataSource.DataSourceInfo.Bid"));
            infoLabels.SetAskText(Localization2.Translate("controls.DataSource.DataSourceInfo.Ask"));
            // This tooltip text is only shown for delayed sources, in UpdateTooltip.
            tooltipText = Localization2.Translate("controls.DataSource.DelayedData.Tooltip");
            Labels.Localize();
        }

        /// <summary>
        /// Обработка смены цветовой темы
        /// </summary>
        public virtual void ThemeChanged()
        {
            Theme theme = ThemeManager.Instance.ActiveTheme;
            ThemeColors colors = theme.Colors;
            // Цвета
            textBrush = colors.DataSourceValueTextColor.ToBrush();
            labelBrush = colors.DataSourceLabelTextColor.ToBrush();
            // The themed bitmap is cloned, so this panel owns its copy and disposes it in Dispose.
            delayedIcon = (Image) theme.GetBitmap("common_icons.16x16_icon_delayed_data_default.png", false).Clone();
        }

        /// <summary>
        /// Вычисляет и сохраняет координаты отображения информации
        /// Координаты кнопки отложенных данных
        /// </summary>
        /// <param name="drawRect">Прямоугольник</param>
        public void SetBounds(Rectangle drawRect)
        {
            Bounds = drawRect;
            // The icon is a 16x16 square 8 px in from the left and 4 px down. It is also the hit
            // area that MouseMove uses for the tooltip.
            iconBounds = new Rectangle(Bounds.X + 8, Bounds.Y + 4, 16, 16);
        }

        /// <summary>
        /// Получает текст, отображаемый на tooltip кнопки источника данных
        /// </summary>
        /// <returns>Текст, отображаемый на tooltip кнопки источника данных</returns>
        public string GetAllowedStateText(bool collapsed)
        {
            return Labels.GetTooltipDataSourceAllowedText(DataSourceAllowedState, collapsed);
        }

        /// <summary>
        /// Обработчик перемещения мыши
        /// </summary>
        /// <param name="x">Координата x</param>
        /// <param name="y">Координата y</param>
        public virtual void MouseMove(int x, int y)
        {
            // While the source is not allowed, hover state is frozen and no tooltip is updated.
            if (!IsAllowDataSource)
                return;
            isHovered = iconBounds.Contains(x, y);
            UpdateTooltip();
            return;
        }

        /// <summary>
        /// Shows (true) or takes away (false) the delayed-data tooltip as a hover over the icon
        /// would (a click in the cell shows it without moving the mouse over the icon).
        /// </summary>
        public void SetToolTipVisible(bool visible)
        {
            if (!IsAllowDataSource)
                return;
            isHovered = visible;
            UpdateTooltip();
        }

        /// <summary>
        /// Отображение tooltip для кнопки отложенного источника данных
        /// </summary>
        public virtual void UpdateTooltip()
        {
            if (!IsDelayedDataSource)
                return;

            // Hover is compared with the previous call, so the tooltip is only set or cleared when
            // the hover flips, not on every mouse move.
            bool previousHover = wasHovered;
            wasHovered = isHovered;
            // Изменения tooltip не было
            if (previousHover == isHovered)
                return;

            // Если появляется hover
            if (isHovered)
            {
                // The tooltip is anchored to the icon's screen rectangle, so parentControl must be
                // the control the bounds are relative to.
                ToolTipR.Instance().SetPlacementString(parentControl,
                    tooltipText,
                    TooltipAlignment.Mouse, parentControl.RectangleToScreen(iconBounds), false, false);
                return;
            }

            // Если уходит hover
            ToolTipR.Instance().SetToolTip(parentControl, string.Empty, true, false);
        }

        /// <summary>
        /// Диструктор, освобождает ресурсы
        /// </summary>
        public virtual void Dispose()
        {
            // Unsubscribe before disposing the source so that a late quote cannot raise OnNewQuote
            // on a disposed panel.
            quoteSource.OnNewQuote -= QuoteSource_OnNewQuote;

            ((IDisposable)quoteSource).Dispose();
            Font?.Dispose();
            // The brushes and icon are only created by ThemeChanged and
            // SetLabelBrush/SetTextBrush. Disposing them assumes one of these has run.
            textBrush.Dispose();
            labelBrush.Dispose();
            delayedIcon.Dispose();
            // Dispose(true) disposes quoteSource a second time, after the call above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            ((IDisposable)quoteSource).Dispose();
        }
        #region Управление подпиской
        public void Subscribe()
        {
            quoteSource.Subscribe();
        }

        public void Unsubscribe()
        {
            quoteSource.Unsubscribe();
        }
        #endregion
        #region Обработка команд
        public SourceInfo GetInfo()
        {
            return quoteSource.GetInfo();
        }

        public void ProcessCommand(DataSourceCommand command, params object[] parameters)
        {
            switch (command)
            {
                // parameters[0] must be an InfoLabels and parameters[1] a SourceInfo. Both are
                // filled as copies of this panel's current state.
                case DataSourceCommand.GetInfoBufferInfo:
                    (parameters[0] as InfoLabels).GetCopyFrom(infoLabels);
                    (parameters[1] as SourceInfo).GetCopyFrom(quoteSource.GetInfo());
                    break;
            }
        }

        public void ProcessCommand(string command, params object[] parameters)
        {
            // Unknown command names are ignored. Enum.TryParse matches names case-sensitively.
            if (Enum.TryParse(command, out DataSourceCommand converted))
                ProcessCommand(converted, parameters);
        }
        #endregion
    }
}
