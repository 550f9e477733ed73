/*
 * Draws a pie chart with a title, slice labels, a legend and a hover caption inside a WinForms
 * user control, or a centered message when there is nothing to draw. Slices are kept in a list
 * that is re-sorted on every add and fully redrawn on each Refresh. Each slice's index in that
 * list picks its fill color from a palette built by InitColorScheme, its start angle on the pie
 * and its legend row. OnPaint rebuilds one hit-test path per slice, and OnMouseMove tests the
 * cursor against those paths to choose the highlighted slice. The hovered slice is drawn after all
 * the others, with a translucent caption placed from the stored mouse position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.util;
using System.Text;

namespace AccountSelection
{

    public class CircleDiagram : UserControl, Resources.IThemeable
    {
        /// <summary>
        /// Slices in SliceComparer order; AddSlice and LoadSlices re-sort it, so adding one slice
        /// can shift the index, and thus the color and legend row, of every slice after it.
        /// </summary>
        List<Slice> Data;
        /// <summary>
        /// Hit-test shape per slice, built during the last paint: the slice's pie wedge plus its
        /// legend row. OnMouseMove only looks up keys that are in Data, so paths left over after
        /// ClearSlices are never tested.
        /// </summary>
        Dictionary<Slice, GraphicsPath> Pathes;
        /// <summary>
        /// Palette indexed by slice position; InitColorScheme always leaves at least the 21
        /// trailing entries in it.
        /// </summary>
        List<Color> Colors;

        string _header;
        int _colorScheme;
        /// <summary>
        /// Last cursor position from OnMouseMove; OnPaint also overwrites MouseX and MouseY while
        /// placing the caption, so a repaint with no new mouse move starts from the adjusted point.
        /// </summary>
        int MouseX;
        int MouseY;
        /// <summary>
        /// Centers text both ways; used only for the no-data message inside the whole client area.
        /// </summary>
        StringFormat _noMesaureStringFormat;
        /// <summary>
        /// Centers text horizontally and aligns its bottom to the given point, so slice labels sit
        /// just above the end of their leader line.
        /// </summary>
        StringFormat _stringFormat;
        Color _backGroundColor;
        Font NoDataMeasureFont;
        Color _noDataTextColor;
        string _noDataMessage;
        /// <summary>
        /// Slice under the cursor, or null; OnPaint skips it in the main pass and draws it last
        /// with a highlight and a caption.
        /// </summary>
        Slice _selectedData;

        public string Title
        {
            set { _header = value; }
            get { return _header; }
        }

        /// <summary>
        /// Setting this rebuilds Colors at once but does not repaint; the new colors show on the
        /// next Refresh.
        /// </summary>
        public int PaletteIndex
        {
            get { return _colorScheme; }
            set 
            { 
                _colorScheme = value;
                InitColorScheme();
            }
        }

        public string NoDataText
        {
            get { return _noDataMessage; }
            set { _noDataMessage = value; }
        }

        /// <summary>
        /// Rebuilds Colors as an optional scheme-specific block followed by the same 21 colors for
        /// every scheme. Totals: scheme 0 gives 3+21=24 entries, schemes 1 and 2 give 7+21=28,
        /// scheme 10 gives 5+21=26, and any other value gives the 21 alone. So Colors[6], used for
        /// slices labelled "other", exists for every scheme.
        /// </summary>
        private void InitColorScheme()
        {
            Colors.Clear();

            Color color = new Color();

            // Schemes 1 and 2 put a distinct color at index 6, which OnPaint uses for an "other"
            // slice when the scheme is below 4; for schemes 0 and 3, index 6 falls inside the
            // shared list.
            switch (_colorScheme)
            {
                case 0:
                    color = ColorTranslator.FromHtml("#d7f33a");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#71e12d");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#a4ed32");
                    Colors.Add(color);
                    break;
                case 1:
                    color = ColorTranslator.FromHtml("#1170ff");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#1393ff");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#18c1ff");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#1cf2ff");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#7ffffa");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#009cff");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#f0b4b1");
                    Colors.Add(color);
                    break;

                case 2:
                    color = ColorTranslator.FromHtml("#ff7e00");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#ff9e13");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#ffc230");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#ffdb35");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#fff956");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#ffa800");
                    Colors.Add(color);
                    color = ColorTranslator.FromHtml("#cbcbcb");
                    Colors.Add(color);
                    break;

                case 10:
                    color = Color.FromArgb(109, 15, 20);
                    Colors.Add(color);
                    color = Color.FromArgb(63, 108, 25);
                    Colors.Add(color);
                    color = Color.FromArgb(23, 54, 93);
                    Colors.Add(color);
                    color = Color.FromArgb(192, 192, 13);
                    Colors.Add(color);
                    color = Color.FromArgb(101, 101, 102);
                    Colors.Add(color);
                    break;

                default:
                    break;
            }
            // задание цветов на случай если их в Colors меньше чем категорий для диаграммы
            color = ColorTranslator.FromHtml("#99CCFF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#0066FF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#0066CC");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#6699CC");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#00CCFF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#3366FF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#66CCFF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#FF0033");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#0099FF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#6633FF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#CCCC00");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#FF33CC");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#FF9999");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#CC3366");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#CC00FF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#FF9966");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#CC6600");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#FFCC00");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#66FFFF");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#FFFF33");
            Colors.Add(color);
            color = ColorTranslator.FromHtml("#33FF00");
            Colors.Add(color);

        }

        public CircleDiagram()
        {
            // The collections must exist before InitColorScheme runs, because it starts with
            // Colors.Clear().
            Data = new List<Slice>();
            Pathes = new Dictionary<Slice, GraphicsPath>();
            Colors = new List<Color>();

            // Scheme 4 matches no case, so a new control uses only the shared 21 colors and does
            // not treat "other" specially.
            _colorScheme = 4;
            _backGroundColor = Color.Black;
            NoDataMeasureFont = Core2.AppContext2.Current2().GetFontSet().GetMessageFont();
            _noDataTextColor = Color.Red;
            _noDataMessage = "No data!";

            InitializeComponent();
            InitColorScheme();

            // ResizeRedraw repaints on every resize, which the layout needs because the pie,
            // legend and labels are all computed from the current client size; double buffering
            // keeps the per-mouse-move repaints from flickering.
            SetStyle(ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;

            _noMesaureStringFormat = new StringFormat();
            _noMesaureStringFormat.Alignment = StringAlignment.Center;
            _noMesaureStringFormat.LineAlignment = StringAlignment.Center;

            _stringFormat = new StringFormat();
            _stringFormat.Alignment = StringAlignment.Center;
            _stringFormat.LineAlignment = StringAlignment.Far;

            // ThemeChanged replaces the background and text colors set a few lines above with the
            // current theme's colors.
            ThemeChanged();
            
            Refresh();
        }

        /// <summary>
        /// Rereads the legend background and no-data text colors from the application theme; it
        /// does not repaint, so the change appears on the next paint.
        /// </summary>
        public void ThemeChanged()
        {
            _backGroundColor = Core2.AppContext2.Current2().ThemeColors.Colors.TextBox_BackGround_Color;
            _noDataTextColor = Core2.AppContext2.Current2().ThemeColors.Colors.ContentColor;
        }

        /// <summary>
        /// Hit-tests the cursor against the paths from the last paint and repaints so the highlight
        /// and caption follow the mouse.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            MouseX = e.X;
            MouseY = e.Y;

            //Look for data we are hovering the mouse over, if any
            Slice selected = null;
            // Walks Data in order and stops at the first path that contains the point, so on
            // overlap the earlier slice wins; hovering a legend row selects its slice, because
            // each path also holds that row's rectangle.
            for (int i = 0; i < Data.Count; i++)
            {
                if (Pathes.ContainsKey(Data[i]))
                    if (Pathes[Data[i]].IsVisible(e.X, e.Y))
                    {
                        selected = Data[i];
                        break;
                    }
            }

            //If we are hovering over something that isn't the active selection, repaint
            if (selected != _selectedData || selected == null)
            {
                _selectedData = selected;
                Refresh();
            }

            if (_selectedData != null)
                Refresh();
        }

        /// <summary>
        /// Clearing the selection and repainting removes the highlight and caption once the cursor
        /// leaves the control.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            _selectedData = null;
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Any exception while painting is caught and discarded, so a failure leaves whatever
            // was already drawn.
            try
            {
                base.OnPaint(e);

                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                int x, y;
                String percent = "";
                String value = "";
                String name = "";
                Color FillColor = new Color();
                Point From;
                Point To;
                Point Middle;

                Font valueFont = Core2.AppContext2.Current2().GetFontSet().GetRegularFont();
                Font nameBoldFont = Core2.AppContext2.Current2().GetFontSet().GetBoldFont();

                Rectangle rect = this.ClientRectangle;
                int x1 = -60;
                int y1 = -38;

                // Shrinks the client area by 60 px on the left and right and 38 px on the top and
                // bottom. For the default 300x300 this gives a 180x224 rectangle at (60,38), which
                // the next step squares to 180x180.
                rect.Inflate(x1, y1);

                // Uses the smaller side for both, so the pie is a circle whose center is always
                // (rect.Width/2 + 60, rect.Height/2 + 38); later code writes that center as (x/2,
                // y/2).
                if (rect.Width > rect.Height)
                    rect.Width = rect.Height;
                else
                    rect.Height = rect.Width;

                Brush b;

                int DrawStep = 0;

                
                int someColor = 123413124;
                int hoveredStart = 0;
                int hoveredAngle = 0;


                // The legend starts 5 px right of the pie area (pie width + 120) and 30 px from
                // the top; with a 180 px pie that is x = 305, so the legend only gets a positive
                // width in controls wider than about 325 px.
                Point legendStart = new Point(rect.Width - x1 * 2 + 5, -y1 - 8);
                // Height allows 18 px per slice plus 20 px padding, so every legend row always
                // fits; width is whatever remains of the client width after a 20 px right margin.
                Size legendSize = new Size(ClientRectangle.Width - legendStart.X - 20, 18 * Data.Count + 20);

                Rectangle legendRect = new Rectangle(legendStart, legendSize);
                Point valueStart = new Point(legendStart.X + 10, legendStart.Y + 10);
                Point headerLoc = new Point(10, 6);

                Font fontBold = Core2.AppContext2.Current2().GetFontSet().GetTitleFont();

                // The title is drawn on every paint, before the data check, so it also appears
                // above the no-data message.
                e.Graphics.DrawString(_header, fontBold,
                    Core2.AppContext2.Current2().ThemeColors.Brushes.GetTextBrush(), headerLoc);

                // When the shrunken area has no positive size the no-data message is shown even if
                // slices exist.
                if (Data.Count != 0 && rect.Height > 0)
                {
                    // Angles in GDI+ run clockwise from the positive x-axis, so 270 starts the
                    // first slice at the top and 260 starts it 10 degrees before the top.
                    if (Data.Count == 2 || Data.Count == 3)
                        DrawStep = 270;
                    else
                        DrawStep = 260;
                    // Список процентных долей категорй в целое.
                    List<Double> listPersents = new List<Double>();
                    List<Int32> listAngles = new List<Int32>();
                    Double summ = 0;
                    Double summPersents = 0;

                    int summAngle = 0;

                    // Total of all slice values; every percentage and angle below is a share of
                    // it.
                    for (int indx = 0; indx < Data.Count; indx++)
                    {
                        summ += Data[indx].Value;
                    }

                    for (int indx = 0; indx < Data.Count; indx++)
                    {
                        Double onePersent = (Data[indx].Value / summ);

                        listPersents.Add(onePersent * 100);

                        summPersents += onePersent;

                        // Each angle is truncated to whole degrees, so their sum can fall short of
                        // 360.
                        summAngle += (Int32)(360 * onePersent);
                        listAngles.Add((Int32)(360 * onePersent));
                    }
                    // The degrees lost to truncation all go to the first slice. Example: seven
                    // equal values give 51.43 degrees each, truncated to 51, summing to 357, so
                    // slice 0 gets 54.
                    listAngles[0] += 360 - summAngle; // сделаем прибавку до 360 к первому сектору диаграммы

                    // A zero total makes every share 0/0 = NaN. The slices are then cleared and
                    // the method calls itself with an empty Data, which draws the no-data message;
                    // this removes all slices the caller added.
                    if (Double.IsNaN(summPersents))
                    {
                        ClearSlices();
                        OnPaint(e);
                        return;
                    }

                    using (SolidBrush legendBrush = new SolidBrush(_backGroundColor))
                        e.Graphics.FillRectangle(legendBrush, legendRect);

                    // Paths from the previous paint are disposed and dropped before one path per
                    // current slice is rebuilt in the loop below.
                    foreach (GraphicsPath oldPath in Pathes.Values)
                        oldPath.Dispose();
                    Pathes.Clear();

                    for (int i = 0; i < Data.Count; i++)
                    {
                        // Past the end of the palette, a color is derived from an integer product
                        // that wraps in unchecked arithmetic; FromArgb(int) also takes alpha from
                        // its top byte, so such slices can be partly transparent.
                        if (i > Colors.Count - 1)
                            b = new SolidBrush(Color.FromArgb(someColor * (i + 1) * 75100));
                        else
                            b = new SolidBrush(Colors[i]);

                        // With schemes below 4, a slice labelled exactly "other" always uses
                        // Colors[6] in place of its positional color; the first brush is disposed
                        // before it is replaced.
                        if (_colorScheme < 4 && Data[i].Label == "other")
                        {
                            b.Dispose();
                            b = new SolidBrush(Colors[6]);
                        }
                        //Look for data currently being hovered, so we can highlight it and display info
                        if (Data[i] == _selectedData)
                        {
                            // The hovered slice is not painted here; only its start angle, sweep,
                            // formatted texts and fill color are kept for the highlight pass after
                            // the loop.
                            hoveredStart = DrawStep;
                            hoveredAngle = listAngles[i];

                            value = _selectedData.Value.ToString("0.###");
                            percent = listPersents[i].ToString("0.##");
                            name = _selectedData.Label;
                            if (_colorScheme < 4 && Data[i].Label == "other")
                            {
                                FillColor = Colors[6];
                            }
                            else
                            {
                                if (i > Colors.Count - 1) FillColor = Color.FromArgb(someColor * (i + 1) * 75100);
                                else FillColor = Colors[i];
                            }
                        }
                        else
                        {
                            // After the correction on the first slice, only a sole slice can reach
                            // 360 degrees; it is drawn as an ellipse so no radius line appears
                            // from the center.
                            if (listAngles[i] == 360)
                            {
                                e.Graphics.FillEllipse(b, rect);
                                e.Graphics.DrawEllipse(Pens.AliceBlue, rect);
                            }
                            else
                            {
                                e.Graphics.FillPie(b, rect, DrawStep, listAngles[i]);
                                e.Graphics.DrawPie(Pens.AliceBlue, rect, DrawStep, listAngles[i]);
                            }

                            //draw the label for this segment

                            //get distances from the edgs of the pie
                            if (listPersents[i] > 6)
                            {

                                // Only slices over 6 percent get an outside label. x/2 and y/2
                                // equal the pie center, because x and y add back the 120 and 76 px
                                // removed by Inflate.
                                x = (int)(rect.Width - x1 * 2);
                                y = (int)(rect.Height - y1 * 2);
                                From = new Point(
                                    (int)(Math.Cos(DrawStep * (Math.PI / 180)) * (x + x1 * 2) / 2) + x / 2,
                                    (int)(Math.Sin(DrawStep * (Math.PI / 180)) * (y + y1 * 2) / 2) + y / 2
                                    );

                                To = new Point(
                                    (int)(Math.Cos((DrawStep + listAngles[i]) * (Math.PI / 180)) * (x + x1 * 2) / 2) + x / 2,
                                    (int)(Math.Sin((DrawStep + listAngles[i]) * (Math.PI / 180)) * (y + y1 * 2) / 2) + y / 2
                                    );

                                Middle = new Point((From.X + To.X) / 2, (From.Y + To.Y) / 2);

                                // The mid-angle (2*start + sweep)/2 is computed in integer degrees
                                // and truncated. The label anchor sits 10 px outside the rim at
                                // that angle, and Middle is the rim point itself. Example: with a
                                // 180 px pie centered at (150,128), mid-angle 0 gives Middle
                                // (240,128) and an anchor at (250,128).
                                Point line = new Point(
                                (int)(Math.Cos((((2 * DrawStep) + listAngles[i]) / 2) * (Math.PI / 180)) * (rect.Width / 2 + 10)) + x / 2,
                                (int)(Math.Sin((((2 * DrawStep) + listAngles[i]) / 2) * (Math.PI / 180)) * (rect.Width / 2 + 10)) + y / 2);

                                Middle.X = (int)(Math.Cos((((2 * DrawStep) + listAngles[i]) / 2) * (Math.PI / 180)) * (rect.Width / 2)) + x / 2;
                                Middle.Y = (int)(Math.Sin((((2 * DrawStep) + listAngles[i]) / 2) * (Math.PI / 180)) * (rect.Width / 2)) + y / 2;

                                e.Graphics.DrawLine(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(),
                                    Middle.X, Middle.Y, line.X, line.Y);

                                // Rim points at or right of the pie center get a 25 px leader to
                                // the right, others a 25 px leader to the left; the label is
                                // centered on the leader's far end.
                                if (Middle.X >= (rect.Width / 2 - x1))
                                {
                                    e.Graphics.DrawLine(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(),
                                        line.X + 25, line.Y, line.X, line.Y);

                                    e.Graphics.DrawString(Data[i].Label, valueFont,
                                        Core2.AppContext2.Current2().ThemeColors.Brushes.GetTextBrush(), line.X + 25, line.Y + 1, _stringFormat);

                                }
                                else
                                {
                                    e.Graphics.DrawLine(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(),
                                        line.X - 25, line.Y, line.X, line.Y);

                                    e.Graphics.DrawString(Data[i].Label, valueFont,
                                        Core2.AppContext2.Current2().ThemeColors.Brushes.GetTextBrush(), line.X - 25, line.Y + 1, _stringFormat);

                                }
                                
                            }
                        }

                        // The hit path holds the wedge plus a 130x10 area at this slice's legend
                        // row, added before valueStart moves on to the next row.
                        GraphicsPath p = new GraphicsPath();
                        p.AddPie(rect, DrawStep, listAngles[i]);
                        p.AddRectangle(new Rectangle(valueStart.X, valueStart.Y, 130, 10));

                        Pathes.Add(Data[i], p);

                        // Advancing the start angle by each sweep lays the slices edge to edge
                        // clockwise.
                        DrawStep += listAngles[i];

                        // Row k starts at top+10+18k and bottom-18 is top+2+18n, so the check
                        // holds for every k below the slice count n.
                        if (valueStart.Y < (legendRect.Top + legendRect.Height) - 18)
                        {
                            e.Graphics.FillRectangle(b, valueStart.X, valueStart.Y, 10, 10);

                            StringBuilder text = new StringBuilder();
                            text.Append(Data[i].Label + ": ");
                            text.Append(Data[i].Value.ToString("0.###") + "  (");
                            text.Append(listPersents[i].ToString("0.##") + "%)");

                            // The hovered slice's legend row is drawn in bold with a black brush;
                            // the others use the theme text brush.
                            if (Data[i] == _selectedData)
                                e.Graphics.DrawString(text.ToString(), nameBoldFont, Brushes.Black, valueStart.X + 18, valueStart.Y);
                            else
                                e.Graphics.DrawString(text.ToString(), valueFont,
                                    Core2.AppContext2.Current2().ThemeColors.Brushes.GetTextBrush(),
                                    valueStart.X + 18, valueStart.Y);

                            valueStart.Y += 18;
                        }
                        // Each slice's brush is disposed before the next one is made.
                        b.Dispose();
                    }

                    // The hovered slice is drawn last, on top of its neighbours, with the same
                    // fill at alpha 200 and the theme line pen as outline.
                    if (_selectedData != null)
                    {

                        Brush b2 = new SolidBrush(Color.FromArgb(200, FillColor));
                        if (hoveredAngle == 360)
                            e.Graphics.FillEllipse(b2, rect);
                        else
                            e.Graphics.FillPie(b2, rect, hoveredStart, hoveredAngle);

                        if (hoveredAngle == 360)
                            e.Graphics.DrawEllipse(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(), rect);
                        else
                            e.Graphics.DrawPie(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(), rect, hoveredStart, hoveredAngle);
                        //get distances from the edgs of the pie
                        x = (int)(rect.Width - x1 * 2);
                        y = (int)(rect.Height - y1 * 2);

                        // Caption text matches the legend format, e.g. "Cash: 1234.568  (33.33%)"
                        // for a value of 1234.5678 and 33.3333 percent.
                        StringBuilder caption = new StringBuilder();

                        caption.Append(name + ": ");
                        caption.Append(value + "  (");
                        caption.Append(percent + "%)");

                        // Measured size plus 10 px gives 5 px padding on each side of the text.
                        int captionW = (int)(e.Graphics.MeasureString(caption.ToString(), valueFont)).Width + 10;
                        int captionH = (int)(e.Graphics.MeasureString(caption.ToString(), valueFont)).Height + 10;

                        Brush brushCaption = new SolidBrush(Color.FromArgb(200, FillColor));

                        // If the cursor is not right of the legend's left edge, the caption
                        // follows the mouse; otherwise the cursor is over the legend and the
                        // caption is tied to the hovered slice instead.
                        if (MouseX <= legendStart.X)
                        {// Если мышка над частью диаграммы, то надпись отображается в любом случае вверх.
                            // The caption must stay within the pie area (pie width + 120); if it
                            // would cross that edge, it is shifted left to end 2 px short of it.
                            if (MouseX + captionW >= (rect.Width - x1 * 2))
                            {// Если надпись не помещается справа, то сдвинем координату начала к целой диаграмме....
                                MouseX = (rect.Width - x1 * 2) - captionW - 2;
                            }
                            // The caption is drawn one caption height below MouseY; near the
                            // bottom, MouseY moves up by two heights so the caption sits above the
                            // cursor.
                            if (MouseY + captionH + captionH + 6 >= (rect.Height - y1 * 2))
                            {
                                MouseY = MouseY - captionH * 2;
                            }

                        }
                        else
                        {// Если мышка НЕ над частью диаграммы, то надпись...
                            // Slices under 180 degrees get the caption near the rim point at their
                            // mid-angle, shifted by the Inflate offsets and half the caption
                            // width.
                            if (hoveredAngle < 180)
                            {// ... отображается в противоположном направлении ...если она не попадает в текущий сегмент.
                                MouseX =
                                    (int)(Math.Cos(((2 * hoveredStart) + hoveredAngle) / 2 * (Math.PI / 180)) * (rect.Width / 2)) +
                                    x / 2 + x1 + captionW / 2;
                                MouseY =
                                    (int)(Math.Sin(((2 * hoveredStart) + hoveredAngle) / 2 * (Math.PI / 180)) * (rect.Width / 2)) +
                                    y / 2 + y1 + 10;
                            }
                            else
                            {// .... сверху чтобы не перекрывать всю диаграмму... если попадает в текущий сегмент.
                                // Larger slices get the caption starting at the pie center, with
                                // its top 5 px above the center once the captionH offset below is
                                // added.
                                MouseX = x / 2;
                                MouseY = y / 2 - captionH - 5;
                            }
                        }



                        // Every branch leaves MouseY one caption height above where the box is
                        // drawn.
                        e.Graphics.FillRectangle(brushCaption, MouseX, MouseY + captionH, captionW, captionH);

                        e.Graphics.DrawString(caption.ToString(), valueFont, Brushes.Black, MouseX + 5, MouseY + captionH + 5);


                        if (percent != "" && Convert.ToDouble(percent) > 6)
                        {
                            x = (int)(rect.Width - x1 * 2);
                            y = (int)(rect.Height - y1 * 2);
                            Middle = new Point();

                            Point line = new Point(
                            (int)(Math.Cos((((2 * hoveredStart) + hoveredAngle) / 2) * (Math.PI / 180)) * (rect.Width / 2 + 10)) + x / 2,
                            (int)(Math.Sin((((2 * hoveredStart) + hoveredAngle) / 2) * (Math.PI / 180)) * (rect.Width / 2 + 10)) + y / 2);

                            Middle.X = (int)(Math.Cos((((2 * hoveredStart) + hoveredAngle) / 2) * (Math.PI / 180)) * (rect.Width / 2)) + x / 2;
                            Middle.Y = (int)(Math.Sin((((2 * hoveredStart) + hoveredAngle) / 2) * (Math.PI / 180)) * (rect.Width / 2)) + y / 2;

                            e.Graphics.DrawLine(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(),
                                Middle.X, Middle.Y, line.X, line.Y);

                            if (Middle.X >= (rect.Width / 2 - x1))
                            {
                                e.Graphics.DrawLine(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(),
                                    line.X + 25, line.Y, line.X, line.Y);

                                e.Graphics.DrawString(name, valueFont,
                                    Core2.AppContext2.Current2().ThemeColors.Brushes.GetTextBrush(), line.X + 25, line.Y + 1, _stringFormat);

                            }
                            else
                            {
                                e.Graphics.DrawLine(Core2.AppContext2.Current2().ThemeColors.Brushes.GetLinePen(),
                                    line.X - 25, line.Y, line.X, line.Y);

                                e.Graphics.DrawString(name, valueFont,
                                    Core2.AppContext2.Current2().ThemeColors.Brushes.GetTextBrush(), line.X - 25, line.Y + 1, _stringFormat);

                            }
                        }

                    }
                }
                else
                    e.Graphics.DrawString(_noDataMessage, NoDataMeasureFont,
                        new SolidBrush(_noDataTextColor), ClientRectangle, _noMesaureStringFormat);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends, re-sorts all slices and repaints at once; call LoadSlices to add many slices
        /// with a single sort and repaint.
        /// </summary>
        public void AddSlice(Slice Data)
        {
            this.Data.Add(Data);
            this.Data.Sort(new SliceComparer());
            Refresh();
        }

        /// <summary>
        /// Empties the slice list and repaints, which shows the no-data message; existing hit paths
        /// are not disposed until a later paint with data.
        /// </summary>
        public void ClearSlices()
        {
            this.Data.Clear();
            Refresh();
        }


        /// <summary>
        /// Removes the slice only if Data holds it, as judged by the list's equality test, and
        /// repaints only in that case.
        /// </summary>
        public void RemoveSlice(Slice key)
        {
            if (Data.Contains(key))
            {
                Data.Remove(key);
                Refresh();
            }
        }

        /// <summary>
        /// Returns true when a null list, a different count, or any current slice whose Label and
        /// Value have no exact match among the incoming slices shows the data differs; order is
        /// ignored. Matches are not used up, so current [A, A] against incoming [A, B] returns
        /// false.
        /// </summary>
        public bool IsDataChanged(List<Slice> LotOfData)
        {
            try
            {
                if (LotOfData == null)
                    return true;

                bool bColorsArToChange = false;
                // A count mismatch decides the result without comparing any slices.
                if (Data.Count != LotOfData.Count)
                {
                    bColorsArToChange = true;
                }
                else
                {

                    for (int i = 0; i < Data.Count; i++)
                    {
                        bool bfind = false;
                        for (int j = 0; j < LotOfData.Count; j++)
                        {
                            // Values are compared with ==, so any difference in the value, however
                            // small, counts as a change.
                            if (Data[i].Label == LotOfData[j].Label && Data[i].Value == LotOfData[j].Value)
                            {
                                bfind = true;
                                break;
                            }
                        }
                        if (!bfind)
                        {
                            bColorsArToChange = true;
                            break;
                        }
                    }
                }

                return bColorsArToChange;
            }
            catch (Exception ee)
            {
                // Any exception, such as a null element in either list, is logged and treated as
                // changed.
                Utils.PrintEx(ee);
                return true;
            }
        }



        /// <summary>
        /// Appends to the existing slices without clearing them, so call ClearSlices first to
        /// replace the data; one sort and one repaint cover the whole batch.
        /// </summary>
        public void LoadSlices(List<Slice> LotOfData)
        {
            try
            {
                // A null list throws here; the exception is logged below and the slices stay as
                // they were.
                Data.AddRange(LotOfData);
                Data.Sort(new SliceComparer());
                Refresh();
            }
            catch (Exception ee)
            {
                Utils.PrintEx(ee);
            }
        }

        /// <summary>
        /// Releases the designer component container when disposing, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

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
