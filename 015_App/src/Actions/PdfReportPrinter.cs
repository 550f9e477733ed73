using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Drawing;
using Themes;
using Forms2;


namespace Actions
{
    /// <summary>
    /// класс инициализации и печати
    /// </summary>
    public class PdfReportPrinter
    {
        /// <summary>
        /// Словарь с ключами - индексами ListVisibleColumns (первый параметр ф-ии CalculateColumnWidths) и значениями - длинной строки, максимальной длиной столбца и индексом
        /// Задается ф-ией CalculateColumnWidths при каждом перевывзове
        /// </summary>
        private static Dictionary<int, ColumnInfo> columns;  

        private static double posY;

        private static double posX;

        /// <summary>
        /// Номер, с которого будет печататься найденная строка
        /// </summary>
        private static int rowIndex;

        private static bool canPrint;

        /// <summary>
        /// hi расчеты
        /// </summary>
        private static double tableWidth;

        /// <summary>
        /// Размер ячейки
        /// </summary>
        private const int MaxCellWidth = 800;

        private static ExportData exportData;

        /// <summary>
        /// Размерность pdf-документа
        /// </summary>
        private static Size pageSize;

        /// <summary>
        /// Список Table's, которые нужно напечатать
        /// </summary>
        private static List<PageLayout> pageLayouts;

        /// <summary>
        /// Индекс печатаемой таблицы в ExportData.Tables
        /// </summary>
        private static int tableIndex;
        private static ExportTable currentTable;
        private static int pageNumber; 

        /// <summary>
        /// если true, то контент начинается сначала страницы
        /// </summary>
        private static bool isFirstPage;

        /// <summary>
        /// All layout state is static, so only one preview can be laid out at a time; each call
        /// resets it.
        /// </summary>
        public static void ShowPrintPreview(ExportData exportDataObject)
        {
            if (exportDataObject == null) return;

            // Starts landscape; UpdatePaperSize may widen it or switch to portrait.
            pageSize = new Size(1169, 827); //Albom format
            isFirstPage = true;
            pageNumber = 1;
            tableIndex = 0;
            exportData = exportDataObject;

            PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();

            printPreviewDialog.Width = SystemInformation.PrimaryMonitorSize.Width - 200;
            printPreviewDialog.Height = SystemInformation.PrimaryMonitorSize.Height - 200;
            printPreviewDialog.DesktopLocation = new System.Drawing.Point(100, 100);

            printPreviewDialog.WindowState = FormWindowState.Maximized;
            printPreviewDialog.StartPosition = FormStartPosition.CenterScreen;

            PrintDocument doc = new System.Drawing.Printing.PrintDocument();
            printPreviewDialog.Document = doc;

            double calcPaperWidth = 0;
            pageLayouts = new List<PageLayout>();


            // iterate through each list of parameters and their corresponding tables (using their index) to determine the maximum column width for each
            for (int tk = 0; tk < exportDataObject.Tables.Count; tk++)
            {
                ExportTable ci = exportDataObject.Tables[tk];
                // Widths are measured per table and kept in a PageLayout, because printing later
                // swaps the shared columns field for each table.
                columns = new Dictionary<int, ColumnInfo>();

                // calculate porper lenght for each column 
                CalculateColumnWidths(ci.VisibleColumns, ci.Headers, ci.Rows);

                tableWidth = 0;
                foreach (ColumnInfo cd in columns.Values)
                {
                    tableWidth += cd.Width;
                }

                pageLayouts.Add(new PageLayout(tableWidth, columns));
            }

            // iterate through each 'hi' for all tables calculating the paper width for the document based on the L1 number of columns
            foreach (PageLayout fa in pageLayouts)
            {
                // Paper width is the sum of all table widths plus 3 paddings each, as tables are
                // laid side by side.
                calcPaperWidth += fa.Width + cellPadding * 3;
            }

            // update paper size based on length of all hi of all tables in document
            UpdatePaperSize(calcPaperWidth);

            // initialize dimension of pdf-page
            doc.DefaultPageSettings.PaperSize = new PaperSize(PaperKind.Custom.ToString(), pageSize.Width, pageSize.Height);

            doc.PrintPage += OnPrintPage;

            printPreviewDialog.ShowDialog();
            printPreviewDialog.Dispose();
            doc.Dispose();
        }

        /// <summary>
        /// Called once per printed page; static fields carry the position between calls, and the
        /// last-page branch resets them so the preview can render again.
        /// </summary>
        private static void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            canPrint = true;
            if (isFirstPage)
            {
                PrintHeader(e.Graphics);

                posY += lineHeight;
                rowIndex = 0;
                isFirstPage = false;
            }

            double cg = posY;

            while (exportData.Tables.Count > tableIndex && canPrint)
            {
                currentTable = exportData.Tables[tableIndex];

                // если не помещается напечатать название таблицы и заголовок таблицы на одной странице, переносим весь дата на следующую
                if (!e.HasMorePages)
                    posY = cg;   

                // Tables sit side by side: each shifts by the summed widths of the tables before it
                // plus 6 paddings per index.
                posX = marginLeft + pageLayouts.Take(tableIndex).Sum(p => p.Width) + cellPadding * 6 * tableIndex;


                if (!String.IsNullOrEmpty(currentTable.Name) && rowIndex == 0)
                    PrintTableName(e.Graphics, currentTable.Name);

               tableWidth = pageLayouts[tableIndex].Width;
                columns = pageLayouts[tableIndex].Columns;
 
                // если самый конец документа достигнут, то не печатать в конце страницы
                if (canPrint)
                {

                    posX = marginLeft + pageLayouts.Take(tableIndex).Sum(p => p.Width) + cellPadding * 6 * tableIndex;
                    PrintRows(e.Graphics, currentTable.Rows);

                    posX = marginLeft + pageLayouts.Take(tableIndex).Sum(p => p.Width) + cellPadding * 6 * tableIndex;
                    if ((currentTable.Rows.Count == rowIndex)  && (currentTable.Footers.Count != 0))
                        PrintFooters(e.Graphics);
                }
 
                // Rows left means another page is requested; otherwise move to the next table from
                // its first row.
                if (currentTable.Rows.Count > rowIndex)
                    e.HasMorePages = true;
                else
                {
                    tableIndex++;
                    rowIndex = 0;
                }

                if (!canPrint)
                    break;
            }
            pageNumber++;
            // After the last table the state returns to page one so a later render starts from the
            // header again.
            if (exportData.Tables.Count <= tableIndex)
            {
                tableIndex = 0;
                pageNumber = 1;
                isFirstPage = true;
            }
        }

        /// <summary>
        /// Печать шапки pdf-документа. Шапка печатается только на первой странице
        /// </summary>
        /// <param name="graphics">Класс печати</param>
        private static void PrintHeader(Graphics graphics)
        {
            // Left column (company, extra lines) and right column (created, user, owner, currency)
            // grow separately; posY then moves by the taller of the two.
            posY = marginTop;  
            double k = marginLeft;
            int h = 0, skipF = 0; 
            // Right-column labels start 250 units left of the right edge; values are right-aligned
            // to the edge.
            int mh = 250; 

            var dict = exportData.HeaderInfo;

            try
            {
                if (dict.ContainsKey("company") && !String.IsNullOrEmpty(dict["company"].ToString()))
                {
                    // напечатать наименование компании
                    graphics.DrawString(dict["company"].ToString(), textFont, textBrush, (float)k, (float)posY);
                    posY += lineHeight + lineHeight / 2;
                }

                if (dict.ContainsKey("additionalinfo") && !String.IsNullOrEmpty(dict["additionalinfo"].ToString()))
                {
                    var lines = dict["additionalinfo"].ToString().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        // напечатать наименование отчета
                        graphics.DrawString(line, textFont, textBrush, (float)k, (float)(posY + h));
                        h += lineHeight;

                    }
                }

                if (dict.ContainsKey("created") && !String.IsNullOrEmpty(dict["created"].ToString()))
                {
                    //печать Cоздано
                    graphics.DrawString(Charting.Localization2.Translate("controls.Table.PDF.PdfCreator.Date"), textFont, textBrush, pageSize.Width - marginRight - mh, (float)posY);

                    graphics.DrawString(dict["created"].ToString(), textFont, textBrush, pageSize.Width - marginRight - graphics.MeasureString(dict["created"].ToString(), textFont).Width, (float)posY);
                    skipF += lineHeight;
                }

                if (dict.ContainsKey("user") && !String.IsNullOrEmpty(dict["user"].ToString()))
                {
                    graphics.DrawString(Charting.Localization2.Translate("controls.Table.PDF.PdfCreator.Login"), textFont, textBrush, (float)(pageSize.Width - k - mh), (float)(posY + skipF));
                    graphics.DrawString(dict["user"].ToString(), textFont, textBrush, (float)(pageSize.Width - k - graphics.MeasureString(dict["user"].ToString(), textFont).Width), (float)(posY + skipF));
                    skipF += lineHeight;
                }

                if (dict.ContainsKey("owner") && !String.IsNullOrEmpty(dict["owner"].ToString()))
                {
                    graphics.DrawString(Charting.Localization2.Translate("controls.Table.PDF.PdfCreator.Owner"), textFont, textBrush, (float)(pageSize.Width - k - mh), (float)(posY + skipF));
                    graphics.DrawString(dict["owner"].ToString(), textFont, textBrush, (float)(pageSize.Width - k - graphics.MeasureString(dict["owner"].ToString(), textFont).Width), (float)(posY + skipF));
                    skipF += lineHeight;
                }

                if (dict.ContainsKey("currency") && !String.IsNullOrEmpty(dict["currency"].ToString()))
                {
                    //печать Cоздано
                    graphics.DrawString(Charting.Localization2.Translate("controls.Table.PDF.PdfCreator.Currency"), textFont, textBrush, pageSize.Width - marginRight - mh, (float)(posY + skipF));
                    graphics.DrawString(dict["currency"].ToString(), textFont, textBrush, pageSize.Width - marginRight - graphics.MeasureString(dict["currency"].ToString(), textFont).Width, (float)(posY + skipF));
                    skipF += lineHeight;
                }
            }
            catch { }

            posY += ((h > skipF) ? (h) : (skipF));
            posY += lineHeight;

            if (dict.ContainsKey("report") && !String.IsNullOrEmpty(dict["report"].ToString()))
            {
                // напечатать наименование отчета
                graphics.DrawString(dict["report"].ToString(), titleFont, textBrush, (float)((pageSize.Width - marginLeft - marginRight) / 2 - graphics.MeasureString(dict["report"].ToString(), titleFont).Width / 2 + k), (float)posY);
                posY += lineHeight;
            }
        }

        /// <summary>
        /// печать наименования таблицы и заголовка таблицы(шапки), если в частично напечатанной таблице заголовок еще не печатался
        /// </summary>
        /// <param name="graphics">Класс печати</param>
        /// <param name="tableName">Имя таблицы</param>
        private static void PrintTableName(Graphics graphics, string tableName)
        {
            posY += lineHeight * 0.5;
            // Reserves room for the name plus about five lines; if that passes the bottom,
            // CheckPageBreak stops printing and the name waits for the next page.
            posY += 3 * lineHeight + lineHeight + lineHeight; 
            CheckPageBreak();
            if (canPrint)
            {
                posY -= 3 * lineHeight + lineHeight + lineHeight; 
                graphics.DrawString(tableName, titleFont, textBrush, (float)posX, (float)posY);
                posY += lineHeight * 1.5;
            }
        }

        /// <summary>
        /// печать заголовков колонок
        /// </summary>
        /// <param name="graphics">Класс печати</param>
        /// <param name="ListHeaders">Список заголовков колонок</param>
        private static void PrintColumnHeaders(Graphics graphics, List<string> ListHeaders)
        {
            graphics.FillRectangle(headerBrush, (int)posX, (int)posY, (int)tableWidth, lineHeight);
            graphics.DrawRectangle(linePen, (int)posX, (int)posY, (int)tableWidth, lineHeight);
            
            for (int i = 0; i < columns.Count; i++)
            {
                int index = columns.ElementAt(i).Key;
                double alignment = posX + (columns[index].Width / 2 - graphics.MeasureString(ListHeaders[index], textFont).Width / 2); 

                graphics.DrawLine(linePen, (int)posX, (int)posY, (int)posX, (int)posY + lineHeight);
                graphics.DrawString((ListHeaders[index] != null) ? (ListHeaders[index]) : (""), textFont, textBrush, (float)alignment, (float)posY);
                posX += columns[index].Width;
            }
        }

        /// <summary>
        /// печать rows
        /// </summary>
        /// <param name="graphics">Класс печати</param>
        /// <param name="ListRows">rows, которые нужно напечатать</param>
        private static void PrintRows(Graphics graphics, List<List<string>> ListRows)
        {            
            double originalX = posX;
            // Each pass prints column headers, then rows until the page bottom; headers repeat on
            // every page.
            while (ListRows.Count > rowIndex) 
            {
                CheckPageBreak();
                posX = originalX;

                if (!canPrint)
                    break;

                PrintColumnHeaders(graphics, currentTable.Headers);
                posY += lineHeight; 
                posX = originalX;
                
                while (posY < pageSize.Height - marginBottom - lineHeight && ListRows.Count > rowIndex)
                {
                    if (PrintRow(graphics, ref posX, ref posY, lineHeight, ListRows[rowIndex]))
                    {

                        rowIndex++;
                        posX = originalX;
                    }

                    else return;
                }
                // печать до конца страницы, не дойдя до конца rows (слету добавляется на фронт)
                if (posY < pageSize.Height - marginBottom && ListRows.Count <= rowIndex) canPrint = true;
                else { posY = marginTop; canPrint = false; return; }
            }                         
        }

        /// <summary>
        /// печать row
        /// </summary>
        /// <param name="graphics">Класс печати</param>
        /// <param name="PosX">X координата ячейки, которую нужно напечатать</param>
        /// <param name="PosY">Y координата ячейки, которую нужно напечатать</param>
        /// <param name="rowHeight">Высота строки</param>
        /// <param name="cells">Список печатаемых ячеек</param>
        /// <returns>true - если строка напечатана, false - еесли место под строку закончилось</returns>
        private static Boolean PrintRow(Graphics graphics, ref double PosX, ref double PosY, int rowHeight, List<string> cells)
        {
            double maxPosY = PosY;
            // если строку печатать целиком не влезает, печатаем ее в начале следующей страницы
            // т.е. проверяем, есть ли вообще строка, которую нужно перенести
            for (int i = 0; i < columns.Count; i++)
            {
                int index = columns.ElementAt(i).Key;
                // Only columns capped at MaxCellWidth wrap over several lines, so only they can
                // push a row to the next page.
                if (columns[index].Width == MaxCellWidth)
                {
                    List<string> allCellValue = SplitCellValue(cells[index]);
                    // A row already at the top of a page is never moved, or it would move forever;
                    // it is cut instead.
                    if (PosY + (allCellValue.Count * rowHeight) > pageSize.Height - marginBottom && PosY != marginTop + rowHeight)
                    {
                        PosY = PosY + allCellValue.Count * rowHeight;
                        return false;
                    }
                }
            }

            // проверка проведена, можно приступать к печати строки
            for (int i = 0; i < columns.Count; i++)
            {
                int index = columns.ElementAt(i).Key;

                double alignmentX = PosX + 2;
                double alignmentY = PosY + (rowHeight / 2 - textFont.Height / 3);
                double _PosY = PosY;

                switch (currentTable.Alignments[index])
                {
                    case DataGridViewContentAlignment.MiddleCenter:
                        alignmentX = PosX + (columns[index].Width / 2 - graphics.MeasureString(cells[index], textFont).Width / 2);
                        break;

                    case DataGridViewContentAlignment.MiddleRight:
                        alignmentX = PosX + (columns[index].Width - graphics.MeasureString(cells[index], textFont).Width);
                        alignmentX -= 2;
                        break;
                }
                if (columns[index].Width == MaxCellWidth)
                {
                    List<string> allCellValue = SplitCellValue(cells[index]);
                    // A wrapped cell that cannot fit even at the page top is trimmed line by line
                    // and ends with "...".
                    if (alignmentY + (allCellValue.Count * rowHeight) > pageSize.Height - marginBottom && _PosY == marginTop + rowHeight)
                    {
                        while (alignmentY + (allCellValue.Count * rowHeight) > pageSize.Height - marginBottom)
                            allCellValue.RemoveAt(allCellValue.Count - 1);

                        allCellValue[allCellValue.Count - 1] += "...";
                    }
                    for (int j = 0; j < allCellValue.Count; j++)
                    {
                        graphics.DrawString(allCellValue[j], textFont, textBrush, (float)alignmentX, (float)alignmentY);
                        PosY = PosY + rowHeight;
                        maxPosY = (maxPosY < PosY) ? PosY : maxPosY;
                        alignmentY = PosY + (rowHeight / 2 - textFont.Height / 3);
                    }
                    PosY = _PosY;
                }
                else
                {
                    graphics.DrawString(cells[index], textFont, textBrush, (float)alignmentX, (float)alignmentY);
                }
                PosX = PosX + columns[index].Width;
            }

            // The row takes the height of its tallest wrapped cell, or one line when nothing
            // wrapped.
            PosY = (maxPosY > PosY) ? (maxPosY) : (PosY + rowHeight);

            return true;
        }

        /// <summary>
        /// печать ряда с footers
        /// </summary>
        /// <param name="graphics">Класс печати</param>
        private static void PrintFooters(Graphics graphics)
        {
            graphics.DrawLine(linePen, marginLeft, (int)posY, (int)pageSize.Width - (int)marginRight, (int)posY);

            for (int i = 0; i < columns.Count; i++)
            {
                // Footers are indexed by column position i and assume one footer per visible
                // column.
                if (!string.IsNullOrEmpty(currentTable.Footers[i]))
                {
                    double alignment = posX + 2;
 
                    switch (currentTable.Alignments[i])
                    {
                        case DataGridViewContentAlignment.MiddleCenter:
                            alignment = posX + (columns[i].Width / 2 - graphics.MeasureString(currentTable.Footers[i], textFont).Width / 2);
                            break;

                        case DataGridViewContentAlignment.MiddleRight:
                            alignment = posX + (columns[i].Width - graphics.MeasureString(currentTable.Footers[i], textFont).Width);
                            alignment -= 2;
                            break;
                    }

                    graphics.DrawString(currentTable.Footers[i], textFont, textBrush, (float)alignment, (float)posY);
                }
                posX += columns[i].Width;
            }
        }
        
        /// <summary>
        /// Разбивает строку по количеству символов в строке
        /// </summary>
        /// <param name="cellValue">Значение ячейки, которое нужно разбить</param>
        /// <returns>Список частей строки после разбиения</returns>
        private static List<string> SplitCellValue(string cellValue)
        {
            List<string> formattedString = new List<string>();

            // Splits into pieces of at most 100 characters ending before whitespace or the end,
            // or exactly 100 characters of a longer word; empty matches are dropped.
            Regex regex = new Regex(".{0,"+100.ToString()+"}(?=\\s|$)|.{"+100.ToString()+"}", RegexOptions.Singleline);
            MatchCollection matches = regex.Matches(cellValue ?? "");

            foreach (Match match in matches)
            {
                if (!string.IsNullOrEmpty(match.Value))
                    formattedString.Add(match.Value);
            }
            return formattedString;
        }

        /// <summary>
        /// Инициализация класса Lengths
        /// </summary>
        /// <param name="ListVisibleColumns">Список индексов столбцов, которые видны в Table</param>
        /// <param name="ListHeaders">Список заголовков</param>
        /// <param name="ListRows">Список rows</param>
        private static void CalculateColumnWidths(List<int> ListVisibleColumns, List<string> ListHeaders, List<List<string>> ListRows)
        {
            int size;
            columns = new Dictionary<int, ColumnInfo>();
            // Runs while posY may still hold the previous preview's value, and can change canPrint
            // and posY before printing.
            CheckPageBreak(); // перевод на новую страницу, если нужно
            
            for (int i = 0; i < ListVisibleColumns.Count; i++)
            {
                columns.Add(i, new ColumnInfo());
            }
            Graphics graphics = ToolTipService.Instance().CreateGraphics();

            for (int i = 0; i < ListVisibleColumns.Count; i++)
            {
                for (int j = 0; j < ListRows.Count; j++)
                {
                    // Rows are indexed by visible position i, not by the ListVisibleColumns value.
                    if (ListRows[j][i] != null)
                    {
                        // Character length only picks the widest row; the real width is then
                        // measured on that row's text.
                        size = ListRows[j][i].Length;

                        if (size > columns[i].Width)
                        {
                            columns[i].Width = size;
                            columns[i].WidestRowIndex = j;
                        }
                    }
                }

                if (ListRows.Count > 0 && ListRows[columns[i].WidestRowIndex][i] != null)
                    columns[i].Width = graphics.MeasureString(ListRows[columns[i].WidestRowIndex][i].Replace(' ', '_'), textFont).Width + cellPadding;

                // Caps width at 800; a column exactly at the cap is the one treated as wrapping
                // when printed.
                columns[i].Width = (columns[i].Width < MaxCellWidth) ? (columns[i].Width) : (MaxCellWidth);

                double headerWidth = graphics.MeasureString(ListHeaders[i].Replace(' ', '_'), textFont).Width + cellPadding;
                // The header needs its padding plus one more, so a header wider than its data sets
                // the width.
                if (columns[i].Width < headerWidth + cellPadding)
                {
                    columns[i].Width = headerWidth + cellPadding;
                }
            }
            graphics.Dispose();
        }

        /// <summary>
        /// Увеличивает размерность pdf-документа если длина напечатанной строки больше размерности документа 
        /// </summary>
        /// <param name="paperWidth">длина печатной строки</param>
        private static void UpdatePaperSize(double paperWidth)
        {
            if (paperWidth > pageSize.Width - marginRight - marginLeft)
            {
                // Too-wide content widens the page to fit it plus both margins, and the height
                // stays.
                pageSize.Width = pageSize.Width = (int)paperWidth + marginRight + marginLeft;
                return;
            }
            // Narrow content under 827 total switches to portrait, 827 by 1169.
            if (paperWidth + marginRight + marginLeft < 827)
            {
                pageSize.Width = pageSize.Width = 827;
                pageSize.Height = pageSize.Height = 1169;
            }
        }

        private static void CheckPageBreak()
        {
            // Any position past the bottom margin ends printing for the page and moves back to the
            // top.
            if (posY > pageSize.Height - marginBottom)
            {
                canPrint = false;
                posY = marginTop;
                return;
            }
            canPrint = true;
        }


        private static int marginTop = 50;  
        private static int marginBottom = 50; 
        private static int marginLeft = 50; 
        private static int marginRight = 50; 
        private static int cellPadding = 6;

        private static Font smallFont = new Font(new FontFamily("Tahoma"), 10, GraphicsUnit.Pixel);

        /// <summary>
        /// Шрифт, которым печатаются cells table
        /// </summary>
        private static Font textFont = new Font(new FontFamily("Tahoma"), 15, GraphicsUnit.Pixel);

        /// <summary>
        /// Шрифт, которым печатается заголовок таблицы
        /// </summary>
        private static Font titleFont = new Font(new FontFamily("Tahoma"), 20, GraphicsUnit.Pixel);

        /// <summary>
        /// Line height in page units used for every row, header and gap.
        /// </summary>
        private static int lineHeight = 23;
        private static SolidBrush textBrush = new SolidBrush(Color.Black);
        private static Pen linePen = new Pen(Color.Black);
        private static SolidBrush headerBrush = new SolidBrush(Color.AliceBlue);
    }

    /// <summary>
    /// Класс для хранения длины текста (max) и кол-ва\номера строки, в которой встретилось это значение (max)
    /// </summary>
    internal class ColumnInfo
    {
        /// <summary>
        /// Длина самой длинной строки в столбце
        /// </summary>
        public double Width;

        /// <summary>
        /// Номер строки, которая имеет самую длинную строку в столбце
        /// </summary>
        public int WidestRowIndex;
    }
}
