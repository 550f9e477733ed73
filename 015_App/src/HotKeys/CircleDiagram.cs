/*
 * Draws a pie chart of named values with a title, a legend, leader-line labels and a hover
 * tooltip, or a centred message when there is nothing to draw. The item list is changed through
 * AddItem, AddItems, RemoveItem and ClearItems; the add methods re-sort it, and each change that
 * alters it repaints. OnPaint derives all geometry from the client size on every paint and
 * rebuilds one hit-test path per item. OnMouseMove tests the pointer against those paths to pick
 * the hovered item, which the next paint draws on top with a tooltip. Segment colours come from a
 * palette rebuilt whenever ColorScheme is set.
 */
namespace HotKeys
{
    using System;
    using System.Collections.Generic; 
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using com.TalnoNor.Trading.util;

    /// <summary>
    /// ThemeChanged only stores the two theme colours; the control shows them on its next paint.
    /// </summary>
    public class CircleDiagram : UserControl, IThemeable
    {
        /// <summary>
        /// Заголовок диаграммы
        /// </summary>
        private string chartTitle;
        /// <summary>
        /// Тип цветовой палитры
        /// </summary>
        private int colorScheme;
        /// <summary>
        /// Список данных
        /// </summary>
        private List<ChartItem> items;

        /// <summary>
        /// Области секторов и строк легенды
        /// </summary>
        private Dictionary<ChartItem, GraphicsPath> itemPaths;

        /// <summary>
        /// Цвета секторов
        /// </summary>
        private List<Color> palette;

        /// <summary>
        /// Вынесенный сектор
        /// </summary>
        private ChartItem hoveredItem;

        /// <summary>
        /// Цвет фона
        /// </summary>
        private Color backgroundColor;

        /// <summary>
        /// Шрифт текста при пустом отображении
        /// </summary>
        private Font titleFont;

        /// <summary>
        /// Цвет текста при пустом отображении
        /// </summary>
        private Color foregroundColor;

        /// <summary>
        /// Текст при пустом отображении
        /// </summary>
        private string emptyMessage;

        /// <summary>
        /// Формат текста по центру
        /// </summary>
        private StringFormat centerFormat;
        /// <summary>
        /// Формат подписей секторов
        /// </summary>
        private StringFormat labelFormat;

        /// <summary>
        /// Координата X
        /// </summary>
        private int hoverX;

        /// <summary>
        /// Координата Y
        /// </summary>
        private int hoverY;

        /// <summary>
        /// Компоненты
        /// </summary>
        private IContainer components;


        /// <summary>
        /// Конструктор компонента
        /// </summary>
        public CircleDiagram()
        {
            // The order of this list decides each item's palette colour, its legend row and which
            // path wins a hit test.
            items = new List<ChartItem>();
            // Filled only by a paint that has data; before the first such paint it is empty, which
            // OnMouseMove guards with ContainsKey.
            itemPaths = new Dictionary<ChartItem, GraphicsPath>();
            palette = new List<Color>();

            // Scheme 4 matches no case in calculateColorsFromTheIndex, so the default palette is
            // the shared list alone, 21 colours; and since 4 is not below 4, an item named "other"
            // keeps its index colour.
            colorScheme = 4;
            backgroundColor = Color.Black;
            // Font for the empty-data message, read once here, so ThemeChanged does not replace
            // it.
            titleFont = App.Runtime.ThemeManager.Current2().ThemePalette.Font_15px_regular;
            // Replaced by ThemeChanged below, as is the black background.
            foregroundColor = Color.Red;
            emptyMessage = "No data!";

            InitializeComponent();

            // Needs the palette list created above; builds the palette for scheme 4.
            calculateColorsFromTheIndex();

            #region set Description of the legend

            // Used only for the empty message, centred in the whole client area.
            centerFormat = new StringFormat();
            centerFormat.Alignment = StringAlignment.Center;
            centerFormat.LineAlignment = StringAlignment.Center;

            // Horizontally centred and bottom-aligned, so a segment name drawn at the end of its
            // leader tick sits just above the tick.
            labelFormat = new StringFormat();
            labelFormat.Alignment = StringAlignment.Center;
            labelFormat.LineAlignment = StringAlignment.Far;
            #endregion

            // Theme colours replace the defaults set above; fonts, pens and brushes are still read
            // from the theme at each paint.
            ThemeChanged();

            // All chart geometry comes from ClientRectangle inside OnPaint, so every resize must
            // repaint; double buffering keeps the frequent hover repaints from flickering.
            SetStyle(ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
            Refresh();
        }

        
        /// <summary>
        /// EN{Sets the chart title}RU{Задает заголовок диаграммы}
        /// </summary>
        public string ChartTitle
        {
            get { return chartTitle; }
            // Does not repaint; the title is drawn at (10,6) on every paint, whether or not there
            // is data.
            set { chartTitle = value; }
        }

        /// <summary>
        /// EN{Sets the new Style parameter}RU{Задает новую цветовую палитру}
        /// </summary>
        public int ColorScheme
        {
            get { return colorScheme; }
            set
            {
                colorScheme = value;
                // Rebuilds the palette without repainting; the new colours appear on the next
                // paint.
                calculateColorsFromTheIndex();
            }
        }

        /// <summary>
        /// EN{Gets or sets the text shown when there is no data}RU{Получает или задает текст при пустом отображении}
        /// </summary>
        public string EmptyMessage
        {
            get { return emptyMessage; }
            // Does not repaint; shown the next time a paint finds no items or no room for the pie.
            set { emptyMessage = value; }
        }

        /// <summary>
        /// EN{Triggered when the theme changes}RU{Срабатывает при смене цветовой темы}
        /// </summary>
        public void ThemeChanged()
        {
            // Fills the legend box.
            backgroundColor = App.Runtime.ThemeManager.Current2().ThemePalette.TextBox_BackGround_Color;
            // Colours the empty message. Neither assignment repaints.
            foregroundColor = App.Runtime.ThemeManager.Current2().ThemePalette.ContentColor;
        }

        /// <summary>
        /// EN{Determines the color of chart segments depending on the given index}RU{Определяет цвета секторов диаграммы в зависимости от установленного индекса}
        /// </summary>
        private void calculateColorsFromTheIndex()
        {
            // Cleared first so repeated calls replace the palette rather than extend it.
            palette.Clear();
            Color color = new Color();

            // Scheme colours go first and the shared list is appended after them, so the palette
            // holds 24 colours for scheme 0, 28 for schemes 1 and 2, 26 for scheme 10 and 21 for
            // any other value. Segments take colours by index, so the scheme colours fill the
            // first segments.
            switch (colorScheme)
            {
                case 0:
                    color = ColorTranslator.FromHtml("#d7f33a");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#71e12d");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#a4ed32");
                    palette.Add(color);
                    break;
                case 1:
                    color = ColorTranslator.FromHtml("#1170ff");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#1393ff");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#18c1ff");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#1cf2ff");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#7ffffa");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#009cff");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#f0b4b1");
                    palette.Add(color);
                    break;
                case 2:
                    color = ColorTranslator.FromHtml("#ff7e00");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#ff9e13");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#ffc230");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#ffdb35");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#fff956");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#ffa800");
                    palette.Add(color);

                    color = ColorTranslator.FromHtml("#cbcbcb");
                    palette.Add(color);
                    break;
                case 10:
                    color = Color.FromArgb(0x6D, 0x0F, 0x14);
                    palette.Add(color);

                    color = Color.FromArgb(0x3F, 0x6C, 0x19);
                    palette.Add(color);

                    color = Color.FromArgb(0x17, 0x36, 0x5D);
                    palette.Add(color);

                    color = Color.FromArgb(0xC0, 0xc0, 0x0D);
                    palette.Add(color);

                    color = Color.FromArgb(0x65, 0x65, 0x66);
                    palette.Add(color);
                    break;
                // Scheme 11 adds nothing, as does any unlisted value, leaving only the shared
                // list.
                case 11:
                    break;
            }

            // Shared tail appended for every scheme.
            color = ColorTranslator.FromHtml("#99CCFF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#0066FF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#0066CC");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#6699CC");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#00CCFF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#3366FF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#66CCFF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#FF0033");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#0099FF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#6633FF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#CCCC00");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#FF33CC");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#FF9999");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#CC3366");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#CC00FF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#FF9966");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#CC6600");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#FFCC00");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#66FFFF");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#FFFF33");
            palette.Add(color);

            color = ColorTranslator.FromHtml("#33FF00");
            palette.Add(color);
        }

        /// <summary>
        /// EN{Event handlers through mouse move}RU{Обработчик события прохождения мыши}
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Calling the base first keeps MouseMove subscribers informed.
            base.OnMouseMove(e);

            // Stored for tooltip placement in OnPaint. OnPaint may overwrite them, and the next
            // move restores the pointer position.
            hoverX = e.X;
            hoverY = e.Y;

            ChartItem key = null;
            // Items are tested in list order and the first path containing the point wins. Each
            // path covers both the pie segment and the item's legend row, so hovering either
            // selects the item.
            for (int index = 0; index < items.Count; ++index)
            {
                if (itemPaths.ContainsKey(items[index]) && itemPaths[items[index]].IsVisible(e.X, e.Y))
                {
                    key = items[index];
                    break;
                }
            }

            // Repaints when the hovered item changes, and on every move over no item.
            if ((hoveredItem != key) || (key == null))
            {
                hoveredItem = key;
                Refresh();
            }

            // While an item is hovered, each move repaints again so the tooltip, placed from
            // hoverX and hoverY, follows the pointer.
            if (hoveredItem != null)
                Refresh();
        }

        /// <summary>
        /// EN{Event handlers through mouse Leave}RU{Обработчик события выхода мыши}
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clearing the hover before repainting removes the highlight and tooltip once the
            // pointer leaves.
            hoveredItem = null;
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Any exception thrown while painting is caught here and the paint ends with whatever
            // was already drawn.
            try
            {
                base.OnPaint(e);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                string hoveredName = "";
                string hoveredPercent = "";
                string hoveredValue = "";
                Color hoveredColor = new Color();
                Font regularFont = App.Runtime.ThemeManager.Current2().ThemePalette.Font_9px_regular;
                Font boldFont = App.Runtime.ThemeManager.Current2().ThemePalette.Font_9px_bold;
                Rectangle rectangle = ClientRectangle;

                #region Create the circle rectangle by client size
                // Shrinks the client rectangle by 60 px at left and right and 38 px at top and
                // bottom, then squares it to its smaller side so the pie is a circle. A 500x300
                // client gives 380x224 at (60,38), squared to 224x224, leaving the right part of
                // the control for the legend.
                int insetX = -60;
                int insetY = -38;
                rectangle.Inflate(insetX, insetY);

                if (rectangle.Width > rectangle.Height)
                    rectangle.Width = rectangle.Height;
                else
                    rectangle.Height = rectangle.Width;
                #endregion

                /*Создаем брашь*/
                Brush brush;
                // Angles follow GDI+, measured clockwise from the positive x axis, so 270 puts the
                // start of the first segment at the top.
                int startAngle = 270;

                // Seed for the colours of segments past the end of the palette, multiplied with
                // the segment index below.
                int colorSeed = 123413124;
                int hoveredStart = 0;
                int hoveredSweep = 0;

                // The legend starts 5 px right of the pie area (square side plus both 60 px
                // margins) and 30 px down; for the 500x300 example it is at (349,30).
                Point legendLocation = new Point(rectangle.Width - insetX * 2 + 5, -insetY - 8);

                #region Установка длины и ширины блока легенды
                int width = rectangle.Height;
                // Legend width is the rest of the client width less a 20 px margin, 131 px in the
                // example, and is zero or negative on a narrow control; height allows 18 px per
                // item plus 20.
                var legendSize = new Size(this.ClientRectangle.Width - legendLocation.X - 20, items.Count * 18 + 20);
                #endregion

                //создаем прямоугольник легнды
                Rectangle legendRect = new Rectangle(legendLocation, legendSize);

                //Создаем точку, с которой начинается текст 
                Point textPoint = new Point(legendLocation.X + 10, legendLocation.Y + 10);

                #region Отрисовка подписи легенды
                var textLabel = new Point(10, 6);
                var FormatLabel = App.Runtime.ThemeManager.Current2().ThemePalette.Font_11_25px_bold;

                // Drawn before the data check, so the title also appears above the empty message.
                e.Graphics.DrawString(ChartTitle, FormatLabel, App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorBrush, textLabel);
                #endregion

                // width is the square's side; a client too small for the margins gives zero or
                // less and, like an empty list, goes to the empty-message branch.
                if (items.Count != 0 && width > 0) //Против деления на 0
                {
                    // Two or three items start at the top; any other count starts 10 degrees
                    // earlier.
                    if (items.Count == 2 || items.Count == 3)
                        startAngle = 270;
                    else
                        startAngle = 260;

                    List<double> values = new List<double>();
                    List<int> sweeps = new List<int>();
                    double total = 0.0;
                    double fractionSum = 0.0;
                    int sweepSum = 0;

                    // Zero when every value is zero, a case the NaN check below catches.
                    for (int index = 0; index < items.Count; ++index)
                        total += items[index].Value;

                    #region Нужен для высчитывания процентов на диаграмме
                    // For each item the percent is kept as a double for display, and its sweep is
                    // truncated to whole degrees.
                    for (int index = 0; index < items.Count; ++index)
                    {
                        double fraction = items[index].Value / total;
                        values.Add(fraction * 100.0);
                        fractionSum += fraction;
                        sweepSum += (int)(360.0 * fraction);
                        sweeps.Add((int)(360.0 * fraction));
                    }
                    #endregion

                    #region Нужен для добиваня 360
                    // Truncation drops fractions of a degree, so the first segment takes the
                    // shortfall and the sweeps sum to 360. Seven equal values give 360/7 = 51.43,
                    // truncated to 51 each, 357 in all, so the first sweep becomes 54 while every
                    // percent still shows 14.29.
                    sweeps[0] += 360 - sweepSum;
                    #endregion 

                    // All-zero values make each fraction 0/0, which is NaN, and so is their sum.
                    // The items are then cleared, which also requests a repaint, and this paint
                    // reruns at once with an empty list and takes the empty-message branch.
                    if (double.IsNaN(fractionSum))
                    {
                        ClearItems();
                        OnPaint(e);

                        return;
                    }

                    #region Отрисовка прямоугольника с данными
                    /*Создаем прямоугольник  для TooltipText легенды*/
                    using (SolidBrush legendBrush = new SolidBrush(backgroundColor))
                        e.Graphics.FillRectangle(legendBrush, legendRect);

                    //Очищаем список, в котором хранятся сегменты диаграммы(хранит в себе фигуру и координаты)
                    foreach (GraphicsPath oldPath in itemPaths.Values)
                        oldPath.Dispose();
                    // Old hit-test paths are disposed and dropped first, so the dictionary holds
                    // only this paint's items.
                    itemPaths.Clear();
                    #endregion

                    #region Обоводка сегментов при насвешивание на них мыши и отображения данных
                    // For each item in order: choose a brush, draw the segment and its label
                    // unless it is hovered, record its hit-test path, advance the start angle,
                    // then draw its legend row.
                    for (int index = 0; index < items.Count; ++index)
                    {
                        //Если сегментов больше чем кол-во цветов, то цвет вычисляется по индексу
                        if (index > palette.Count - 1)
                            brush = new SolidBrush(System.Drawing.Color.FromArgb(colorSeed * (index + 1) * 75100));
                        else
                            brush = new SolidBrush(palette[index]);

                        //Подвязка цветов к режимам отображения
                        if (colorScheme < 4 && items[index].Name == "other")
                        {
                            // Under schemes below 4, an item named exactly "other" uses palette
                            // entry 6 instead of its index colour. That entry is the fourth shared
                            // colour for scheme 0, the last scheme colour for schemes 1 and 2, and
                            // the seventh shared colour otherwise. The first brush is disposed
                            // before it is replaced.
                            brush.Dispose();
                            brush = new SolidBrush(palette[6]);
                        }

                        GraphicsPath path;
                        // The hovered segment is not drawn here; its angles, texts and colour are
                        // saved so it can be drawn on top after the loop.
                        if (items[index] == hoveredItem)
                        {
                            hoveredStart = startAngle;
                            hoveredSweep = sweeps[index];


                            // Same formats as the legend rows: up to three decimals for the value
                            // and two for the percent.
                            hoveredValue = hoveredItem.Value.ToString("0.###");
                            hoveredPercent = values[index].ToString("0.##");
                            hoveredName = hoveredItem.Name;

                            //Подвязка цветов к режимам отображения
                            if (colorScheme < 4 && items[index].Name == "other")
                                hoveredColor = palette[6];
                            else if (index > palette.Count - 1)
                                hoveredColor = Color.FromArgb(colorSeed * (index + 1) * 75100);
                            else
                                hoveredColor = palette[index];
                        }
                        else
                        {
                            /*Создаем сегмент диаграммы*/
                            if (sweeps[index] == 360)
                            {
                                // A sweep of exactly 360, as with a single item, is drawn as a
                                // full ellipse rather than a pie.
                                e.Graphics.FillEllipse(brush, rectangle);
                                e.Graphics.DrawEllipse(Pens.AliceBlue, rectangle);
                            }
                            else
                            {
                                e.Graphics.FillPie(brush, rectangle, (float)startAngle, (float)sweeps[index]);
                                e.Graphics.DrawPie(Pens.AliceBlue, rectangle, (float)startAngle, (float)sweeps[index]);
                            }

                            /*Создаем подпись к сегменту диаграммы (Если процент сегмента больше чем 6)*/
                            if (values[index] > 6)
                            {
                                // Only segments above 6 percent get a leader label. Adding the
                                // margins back makes half of each area the pie centre, (W+120)/2
                                // and (W+76)/2, which matches the square's centre because its
                                // corner stays at (60,38).
                                int areaWidth = rectangle.Width - insetX * 2;
                                int areaHeight = rectangle.Height - insetY * 2;
                                var innerPoint = new Point();
                                // The mid angle is taken in whole degrees, (2*start + sweep)/2;
                                // the outer point lies 10 px outside the circle on that radius and
                                // the inner point on its edge. Start 270 with sweep 54 gives a mid
                                // angle of 297.
                                var outerPoint = new Point((int)(Math.Cos((2 * startAngle + sweeps[index]) / 2 * (Math.PI / 180)) * (rectangle.Width / 2 + 10)) + areaWidth / 2, (int)(Math.Sin((2 * startAngle + sweeps[index]) / 2 * (Math.PI / 180)) * (rectangle.Width / 2 + 10)) + areaHeight / 2);

                                innerPoint.X = (int)(Math.Cos((2 * startAngle + sweeps[index]) / 2 * (Math.PI / 180)) * (rectangle.Width / 2)) + areaWidth / 2;
                                innerPoint.Y = (int)(Math.Sin((2 * startAngle + sweeps[index]) / 2 * (Math.PI / 180)) * (rectangle.Width / 2)) + areaHeight / 2;

                                e.Graphics.DrawLine(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, innerPoint.X, innerPoint.Y, outerPoint.X, outerPoint.Y);

                                // rectangle.Width/2 - insetX is the centre x: labels on the right
                                // half get a 25 px tick to the right, the rest one to the left.
                                if (innerPoint.X >= rectangle.Width / 2 - insetX)
                                {
                                    e.Graphics.DrawLine(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, outerPoint.X + 25, outerPoint.Y, outerPoint.X, outerPoint.Y);
                                    e.Graphics.DrawString(items[index].Name, regularFont, App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorBrush, (float)(outerPoint.X + 25), (float)(outerPoint.Y + 1), labelFormat);
                                }
                                else
                                {
                                    e.Graphics.DrawLine(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, outerPoint.X - 25, outerPoint.Y, outerPoint.X, outerPoint.Y);
                                    e.Graphics.DrawString(items[index].Name, regularFont, App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorBrush, (float)(outerPoint.X - 25), (float)(outerPoint.Y + 1), labelFormat);
                                }
                            }
                        }

                        /*Создаем новый path исходя из сегмента диаграммы*/
                        path = new GraphicsPath();
                        // The path joins the segment and a 130x10 rectangle over the item's legend
                        // row, which is what lets OnMouseMove treat either as hovering the item.
                        path.AddPie(rectangle, (float)startAngle, (float)sweeps[index]);
                        path.AddRectangle(new Rectangle(textPoint.X, textPoint.Y, 130, 10));
                        // Add throws when two items in the list are equal as dictionary keys, and
                        // the catch around the paint then ends it.
                        itemPaths.Add(items[index], path);

                        // The next segment starts where this one ends, whether or not this one was
                        // drawn.
                        startAngle += sweeps[index];

                        #region Отрисовка строки легенды
                        // With 18 px rows starting 10 px into a box of n*18+20 px, this test holds
                        // for every row, so each item gets a legend line.
                        if (textPoint.Y < legendRect.Top + legendRect.Height - 18)
                        {
                            e.Graphics.FillRectangle(brush, textPoint.X, textPoint.Y, 10, 10);
                            StringBuilder stringBuilder = new StringBuilder();
                            stringBuilder.Append(items[index].Name + ": ");

                            stringBuilder.Append(items[index].Value.ToString("0.###") + "  (");
                            stringBuilder.Append(values[index].ToString("0.##") + "%)");

                            // The hovered item's row is drawn bold and black.
                            if (items[index] == hoveredItem)
                                e.Graphics.DrawString(stringBuilder.ToString(), boldFont, Brushes.Black, textPoint.X + 18, textPoint.Y);
                            else
                                e.Graphics.DrawString(stringBuilder.ToString(), regularFont, App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorBrush, textPoint.X + 18, textPoint.Y);


                            textPoint.Y += 18;
                        }
                        #endregion
                        // Each segment brush is created and disposed within its own pass.
                        brush.Dispose();
                    }
                    #endregion

                    #region Если есть выделенный сегмент, то идет на отображение полупрозрачного куска
                    // Drawn after all other segments so the hovered one lies on top, in its colour
                    // at alpha 200 with the theme pen.
                    if (hoveredItem != null)
                    {
                        Brush highlightBrush = new SolidBrush(Color.FromArgb(200, hoveredColor));

                        if (hoveredSweep == 360)
                        {
                            e.Graphics.FillEllipse(highlightBrush, rectangle);
                            e.Graphics.DrawEllipse(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, rectangle);
                        }
                        else
                        {
                            e.Graphics.FillPie(highlightBrush, rectangle, (float)hoveredStart, (float)hoveredSweep);
                            e.Graphics.DrawPie(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, rectangle, (float)hoveredStart, (float)hoveredSweep);
                        }

                        int areaWidth = rectangle.Width - insetX * 2;
                        int areaHeight = rectangle.Height - insetY * 2;

                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append(hoveredName + ": ");

                        stringBuilder.Append(hoveredValue + "  (");
                        stringBuilder.Append(hoveredPercent + "%)");

                        // Tooltip size is the measured text plus 10 px, giving 5 px of padding on
                        // each side.
                        int tooltipWidth = (int)e.Graphics.MeasureString(stringBuilder.ToString(), regularFont).Width + 10;
                        int tooltipHeight = (int)e.Graphics.MeasureString(stringBuilder.ToString(), regularFont).Height + 10;

                        Brush tooltipBrush = new SolidBrush(Color.FromArgb(200, hoveredColor));

                        // With the pointer left of the legend, the tooltip follows it: pushed left
                        // to stay within the pie area's width, and moved up by two heights when it
                        // would reach the bottom.
                        if (hoverX <= legendLocation.X)
                        {
                            if (hoverX + tooltipWidth >= rectangle.Width - insetX * 2)
                                hoverX = rectangle.Width - insetX * 2 - tooltipWidth - 2;

                            if (hoverY + tooltipHeight + tooltipHeight + 6 >= rectangle.Height - insetY * 2)
                                hoverY -= tooltipHeight * 2;
                        }
                        else if (hoveredSweep < 180)
                        {
                            // Pointer over the legend and a segment under half the circle: the
                            // tooltip is placed from the segment's mid-edge point, shifted by the
                            // left and top margins, half its own width and 10 px.
                            hoverX = (int)(Math.Cos((2 * hoveredStart + hoveredSweep) / 2 * (Math.PI / 180)) * (rectangle.Width / 2)) + areaWidth / 2 + insetX + tooltipWidth / 2;
                            hoverY = (int)(Math.Sin((2 * hoveredStart + hoveredSweep) / 2 * (Math.PI / 180)) * (rectangle.Width / 2)) + areaHeight / 2 + insetY + 10;
                        }
                        else
                        {
                            // Segments of 180 degrees or more: the tooltip's left edge is at the
                            // centre x and, once drawn below, its top edge sits 5 px above the
                            // centre.
                            hoverX = areaWidth / 2;
                            hoverY = areaHeight / 2 - tooltipHeight - 5;
                        }

                        // The box is drawn one tooltip height below hoverY, which the branches
                        // above allow for. Their writes to hoverX and hoverY last until the next
                        // mouse move.
                        e.Graphics.FillRectangle(tooltipBrush, hoverX, hoverY + tooltipHeight, tooltipWidth, tooltipHeight);
                        e.Graphics.DrawString(stringBuilder.ToString(), regularFont, Brushes.Black, hoverX + 5, hoverY + tooltipHeight + 5);


                        #region Выполняется если есть выриант с отдельным хоррвным куском 
                        // Empty only when the hovered item was not among the items painted, in
                        // which case no leader label is drawn.
                        if (hoveredPercent != "")
                        {
                            // The percent string is parsed with the current culture, the same one
                            // that formatted it; as with the other segments, only values above 6
                            // get a label.
                            if (Convert.ToDouble(hoveredPercent) > 6)
                            {
                                areaWidth = rectangle.Width - insetX * 2;
                                areaHeight = rectangle.Height - insetY * 2;
                                Point innerPoint = new Point();

                                // The loop skips labels for the hovered segment, so its leader
                                // line and name are drawn here with the same geometry.
                                Point outerPoint = new Point((int)(Math.Cos((2 * hoveredStart + hoveredSweep) / 2 * (Math.PI / 180)) * (rectangle.Width / 2 + 10)) + areaWidth / 2, (int)(Math.Sin((2 * hoveredStart + hoveredSweep) / 2 * (Math.PI / 180)) * (rectangle.Width / 2 + 10)) + areaHeight / 2);
                                innerPoint.X = (int)(Math.Cos((2 * hoveredStart + hoveredSweep) / 2 * (Math.PI / 180)) * (rectangle.Width / 2)) + areaWidth / 2;
                                innerPoint.Y = (int)(Math.Sin((2 * hoveredStart + hoveredSweep) / 2 * (Math.PI / 180)) * (rectangle.Width / 2)) + areaHeight / 2;

                                e.Graphics.DrawLine(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, innerPoint.X, innerPoint.Y, outerPoint.X, outerPoint.Y);

                                if (innerPoint.X >= rectangle.Width / 2 - insetX)
                                {
                                    e.Graphics.DrawLine(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, outerPoint.X + 25, outerPoint.Y, outerPoint.X, outerPoint.Y);
                                    e.Graphics.DrawString(hoveredName, regularFont, App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorBrush, (float)(outerPoint.X + 25), (float)(outerPoint.Y + 1), labelFormat);
                                }
                                else
                                {
                                    e.Graphics.DrawLine(App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorPen, outerPoint.X - 25, outerPoint.Y, outerPoint.X, outerPoint.Y);
                                    e.Graphics.DrawString(hoveredName, regularFont, App.Runtime.ThemeManager.Current2().ThemePalette.ContentColorBrush, (float)(outerPoint.X - 25), (float)(outerPoint.Y + 1), labelFormat);
                                }
                            }
                        }
                        #endregion

                    }
                    #endregion

                }

                #region Отображение при отсутствии данных
                else
                {
                    //Если список данных пуст или для диаграммы нет места, то рисуем текст пустого отображения
                    e.Graphics.DrawString(emptyMessage, titleFont, new SolidBrush(foregroundColor), ClientRectangle, centerFormat);
                }
                #endregion
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// EN{Adds a new section and sorts the list of sections}RU{Добавляет новый сектор и сортирует список секторов}
        /// </summary>
        /// <param name="Data"></param>
        public void AddItem(ChartItem Data)
        {
            // Every add re-sorts the whole list with ChartItemComparer, so an item's colour and
            // legend row can change as others arrive.
            items.Add(Data);
            items.Sort(new ChartItemComparer());

            Refresh();
        }

        /// <summary>
        /// EN{Clears all sections}RU{Очищает список всех секторов}
        /// </summary>
        public void ClearItems()
        {
            // Stale paths stay in itemPaths until the next paint with data, but hit tests only
            // walk items, so they are never matched.
            items.Clear();
            Refresh();
        }

        /// <summary>
        /// EN{Removes a section from the diagram}RU{Удаляет элемент из диаграммы, по указанному ключу}
        /// </summary>
        /// <param name="key">Ключ по которому будет произведет удаление</param>
        public void RemoveItem(ChartItem key)
        {
            // Contains and Remove go by the item's equality; only the first match is removed, and
            // the control repaints only when something was removed.
            if (items.Contains(key))
            {
                items.Remove(key);
                Refresh();
            }
        }

        /// <summary>
        /// EN{Check if new data has arrived}RU{Проверяет, есть ли новые данные}
        /// </summary>
        /// <param name="LotOfData"></param>
        /// <returns>Есть ли новые данные? true - новые данные обнаружены</returns>
        public bool IsDataChanged(List<ChartItem> LotOfData)
        {
            try
            {
                #region 1-chk. Проверки входящих данных
                // A null list counts as changed.
                if (LotOfData == null)
                    return true;
                #endregion

                #region 2-chk. Если данные менялись
                bool result = false;
                // With equal counts, each current item must find some incoming item with equal
                // Name and Value. The test runs one way, so several current items can match one
                // incoming entry: current {A 1, A 1} against incoming {A 1, B 2} returns false.
                if (items.Count != LotOfData.Count)
                {
                    result = true;
                }
                else
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        bool is_was_changes = false;
                        for (int j = 0; j < LotOfData.Count; j++)
                        {
                            if (items[i].Name == LotOfData[j].Name &&
                                items[i].Value == LotOfData[j].Value)
                            {
                                is_was_changes = true;
                                break;
                            }
                        }
                        if (!is_was_changes)
                        {
                            result = true;
                            break;
                        }
                    }
                }

                #endregion

                return result;
            }
            catch (Exception err)
            {
                // Any exception is logged and reported as a change.
                Utils.LogException(err);
                return true;
            }
        }

        /// <summary>
        /// EN{Adds data to the diagram}RU{Добавляет данные в диаграмму}
        /// </summary>
        /// <param name="LotOfData"></param>
        public void AddItems(List<ChartItem> LotOfData)
        {
            try
            {
                // Appends to the items already present; replacing them needs ClearItems first. A
                // null list makes AddRange throw, which is logged and leaves the items unchanged.
                items.AddRange(LotOfData);
                items.Sort(new ChartItemComparer());

                Refresh();
            }
            catch (Exception err)
            {
                Utils.LogException(err);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container; base.Dispose follows whether or not it exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CircleDiagram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Name = "CircleDiagram";
            this.Size = new System.Drawing.Size(300, 300);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
