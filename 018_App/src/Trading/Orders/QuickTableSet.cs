/*
 * Turns report data into tables of named, typed columns and rows of cells that hold both display
 * text and a parsed value. FromMessages builds tables from report group response messages, and
 * FromXml reads an XML document whose table elements hold a th row of typed td column headers
 * followed by data rows. ConvertReportToTable reshapes the first report element of another XML
 * document into that th and tr layout, guessing column types from the first data row, so its
 * output has the shape FromXml reads. Both readers send each cell's text through ParseValue, which
 * picks the conversion from the column's comparing type and may rewrite the display text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
    public partial class QuickTableSet
    {
        /// <summary>
        /// Tables are kept in the order they were first met; FromMessages looks a table up here by
        /// name.
        /// </summary>
        public List<QuickTable> Tables;

        public QuickTableSet()
        {
            Tables = new List<QuickTable>();
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public bool HasCaption
        {
            // True for a caption that is neither null nor empty.
            get { return !string.IsNullOrEmpty(Caption); }
        }

        /// <summary>
        /// Maps a column kind from a report message to a comparing type; any kind other than
        /// Number, Integer and Date becomes String.
        /// </summary>
        private static QuickTableComparingType GetComparingType(com.TalnoNor.Trading.ColumnKind columnType)
        {
            switch (columnType)
            {
                case com.TalnoNor.Trading.ColumnKind.Number:
                    return QuickTableComparingType.Double;
                case com.TalnoNor.Trading.ColumnKind.Integer:
                    return QuickTableComparingType.Int;
                case com.TalnoNor.Trading.ColumnKind.Date:
                    return QuickTableComparingType.DateTime;
                default:
                    return QuickTableComparingType.String;
            }
        }

        /// <summary>
        /// Converts a string value to the actual value according to its type.
        /// </summary>
        /// <param name="isNewDateTimeFormat"></param>
        /// <param name="type">type of the data</param>
        /// <param name="strValue">string to be converted</param>
        /// <returns></returns>
        public static object ParseValue(bool isNewDateTimeFormat, QuickTableComparingType type, ref string strValue)
        {
            // Null is returned for a comparing type not handled below.
            object value = null;

            switch (type)
            {
                case QuickTableComparingType.String:
                    value = strValue;
                    break;

                // Any exception from Utils.ParseNumber gives 0 as a double; AbsoluteDouble is
                // parsed the same way as Double.
                case QuickTableComparingType.Double:
                case QuickTableComparingType.AbsoluteDouble:
                    try
                    {
                        value = Utils.ParseNumber(strValue);
                    }
                    catch
                    {
                        value = 0d;
                    }
                    break;

                case QuickTableComparingType.Int:
                    try
                    {
                        // Int takes the parsed number through an int cast, and any exception gives
                        // 0.
                        value = (int)Utils.ParseNumber(strValue);
                    }
                    catch
                    {
                        value = 0;
                    }
                    break;

                case QuickTableComparingType.DateTime:
                    {
                        // The attempts run in this order: an integer timestamp, then the
                        // back-office patterns when isNewDateTimeFormat is true or else a
                        // culture-dependent DateTime.TryParse; text that fails all of them becomes
                        // DateTime.MinValue.
                        DateTime dt;
                        // Text that parses as a long is taken as a timestamp and converted through
                        // Utils.tomilliseconds, whichever date format flag is set.
                        if (long.TryParse(strValue, out var lntimeStamp))
                        {
                            dt = new DateTime(Utils.tomilliseconds(lntimeStamp), DateTimeKind.Utc);
                        }
                        else if (isNewDateTimeFormat && TryParseBackOfficeDate(strValue, out var newDT))
                        {
                            dt = newDT;
                        }
                        else if (!isNewDateTimeFormat && DateTime.TryParse(strValue, out var oldDT))
                        {
                            dt = oldDT;
                        }
                        else
                        {
                            // A cell holding this value reads the same through
                            // QuickTableCell.DateTimeValue as a cell with no date at all.
                            dt = DateTime.MinValue;
                        }
                        value = dt;
                        // The display text is replaced by the parsed date, except for the totals
                        // label, which is kept. Unparsed text is also kept as it is.
                        if (strValue != QuickTableRow.TotalsLabel && dt != DateTime.MinValue)
                            strValue = dt.ToString();
                        break;
                    }
            }

            // The boxed value is a string, double, int or DateTime to match the type, and strValue
            // now holds the text to show.
            return value;
        }

        /// <summary>
        /// Tries the day-first patterns below with the invariant culture, then a culture-dependent
        /// DateTime.TryParse; on success the result is converted from the session's server time
        /// zone to UTC when that zone is known.
        /// </summary>
        private static bool TryParseBackOfficeDate(string strValue, out DateTime dt)
        {
            var parsed = false;

            if (DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm:ss.SSS", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dt)
                )
                parsed = true;
            if (DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dt)
                )
                parsed = true;
            // From here on each pattern is tried only while nothing has matched yet, so the first
            // match in this order wins.
            if (!parsed && DateTime.TryParseExact(strValue, "dd-MM-yyyy", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dt)
                )
                parsed = true;
            if (!parsed && DateTime.TryParseExact(strValue, "dd.MM.yyyy", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dt)
                )
                parsed = true;
            if (!parsed && DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dt)
                )
                parsed = true;
            if (!parsed && DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dt)
                )
                parsed = true;
            if (!parsed && DateTime.TryParseExact(strValue, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dt)
                )
                parsed = true;
            // This last attempt reads the text with the current culture, so the same text can
            // parse differently on machines with other settings.
            if (!parsed && DateTime.TryParse(strValue, out dt))
                parsed = true;

            if (parsed)
            {
                var backOfficeTimeZone = TradeHistory.TradeApplication.Instance?.Session?.ServerTimeZone;
                // With no application instance, session or zone, the parsed value is returned
                // unconverted.
                if (backOfficeTimeZone != null)
                {
                    // Converts dt from backOfficeTimeZone to UTC.
                    dt = TimeZoneInfo.ConvertTimeToUtc(dt, backOfficeTimeZone);
                }
            }

            return parsed;
        }

        /// <summary>
        /// Builds one set from all messages in order; groups with the same name go into one table,
        /// so rows of a report spread over several messages or groups are joined.
        /// </summary>
        public static QuickTableSet FromMessages(List<App.Alerts.ReportGroupResponseMessage> messages)
        {
            var pt = new QuickTableSet();

            QuickTable table = null;

            foreach (var l in messages)
            {
                foreach (var report in l.Groups)
                {
                    var hasNewTable = report.Name;
                    // A group with a null name adds to the current table, and a name that differs
                    // from the current table switches to the table of that name. Example: groups
                    // named A, null, B, A put their rows into A, A, B and A, giving two tables. A
                    // first group without a name starts a table whose Name is null.
                    if (table == null || (hasNewTable != null && table.Name != hasNewTable))
                    {
                        table = pt.Tables.FirstOrDefault(x => x.Name == hasNewTable);
                        // Columns come only from the group that creates the table; later groups
                        // with the same name reuse these columns and their types.
                        if (table == null)
                        {
                            table = new QuickTable();
                            table.Name = hasNewTable;
                            pt.Tables.Add(table);
                            foreach (var header in report.Lines)
                            {
                                table.Columns.Add(new QuickTableColumn(header.ColumnName, GetComparingType(header.ColumnType)));
                            }
                        }
                    }

                    foreach (var row in report.Notes)
                    {
                        var r = new QuickTableRow();
                        for (int j = 0; j < row.Items.Count; j++)
                        {
                            string value = row.Items[j];
                            // Cell j is parsed by the type of column j with the new date format;
                            // the cell keeps the possibly rewritten text and the parsed value.
                            var hasValue = ParseValue(true, table.Columns[j].ComparingType, ref value);
                            r.AddCell(value, hasValue);
                        }
                        table.Rows.Add(r);
                    }
                }
            }
            return pt;
        }

        /// <summary>
        /// Reads every table element anywhere in the document; the name, description and fetchSize
        /// attributes are copied when present, and otherwise the empty strings from the QuickTable
        /// constructor stay.
        /// </summary>
        public static QuickTableSet FromXml(XmlDocument doc)
        {
            var pt = new QuickTableSet();

            var tableList = doc.GetElementsByTagName("table");
            foreach (XmlNode table in tableList)
            {
                QuickTable t = new QuickTable();
                if (table.Attributes["name"] != null)
                {
                    t.Name = table.Attributes["name"].Value;
                }
                if (table.Attributes["description"] != null)
                {
                    t.Description = table.Attributes["description"].Value;
                }
                if (table.Attributes["fetchSize"] != null)
                {
                    t.FetchSize = table.Attributes["fetchSize"].Value;
                }

                // Each child is either a th row that defines columns or a data row, and a th row
                // must come before the rows it types, because cell j is parsed with the type of
                // column j.
                for (int i = 0; i < table.ChildNodes.Count; i++)
                {
                    XmlNode tr = table.ChildNodes[i];
                    QuickTableRow r = new QuickTableRow();
                    for (int j = 0; j < tr.ChildNodes.Count; j++)
                    {
                        XmlNode td = tr.ChildNodes[j];
                        // tr.Name is the row element's name, tested again for every cell; each td
                        // in a th row adds one column from its text and its type attribute.
                        if (tr.Name == "th")
                        {
                            string tdValue = td.InnerText;
                            QuickTableComparingType tdType = QuickTableComparingType.String;
                            // Any type other than FLOAT, NUMBER, "double" (as written by
                            // GetValueType), INTEGER or DATE falls back to string.
                            switch (td.Attributes["type"].Value)
                            {
                                case "double":
                                case "FLOAT":
                                case "NUMBER": tdType = QuickTableComparingType.Double; break;
                                case "INTEGER": tdType = QuickTableComparingType.Int; break;
                                case "DATE": tdType = QuickTableComparingType.DateTime; break;
                            }
                            t.Columns.Add(new QuickTableColumn(tdValue, tdType));

                            // continue moves on to the next header cell, and the row object is not
                            // added for a th row.
                            continue;
                        }
                        else
                        {
                            string tdValue = td.InnerText;
                            // Data cells use the old date format, which is culture-dependent
                            // parsing with no time zone change.
                            var tdRealValue = ParseValue(false, t.Columns[j].ComparingType, ref tdValue);
                            r.AddCell(tdValue, tdRealValue);
                        }
                    }
                    if (tr.Name != "th")
                    {
                        // Any element other than th becomes a data row, including elements not
                        // named tr.
                        t.Rows.Add(r);
                    }
                }

                pt.Tables.Add(t);
            }

            return pt;
        }

        /// <summary>
        /// Builds a new document with a garrivik-response, report and table skeleton and copies the
        /// first report element of xmlDoc into it: its attributes go on the new report element and
        /// its child rows go under table.
        /// </summary>
        public static XmlDocument ConvertReportToTable(XmlDocument xmlDoc)
        {
            var transformedXmlDoc = new XmlDocument();

            var garrivikResponseString = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                    "<garrivik-response>" +
                                    "<report>" +
                                    "<table>" +
                                    "</table>" +
                                    "</report>" +
                                    "</garrivik-response>";
            transformedXmlDoc.LoadXml(garrivikResponseString);
            // Holds the new report element until the attributes are copied, and is then pointed at
            // the table element.
            var transformedRoot = transformedXmlDoc.GetElementsByTagName("report")[0];
            var originalTable =
                xmlDoc.GetElementsByTagName("report");
            // A document with no report element returns null.
            if (originalTable != null && originalTable.Count > 0)
            {
                var reportNode = originalTable[0];
                foreach (XmlAttribute attrib in reportNode.Attributes)
                {
                    var name = attrib.Name;
                    var value = attrib.Value;
                    transformedRoot.Attributes.Append(transformedXmlDoc.CreateAttribute(name));
                    transformedRoot.Attributes[name].Value = value;
                }
                transformedRoot = transformedXmlDoc.GetElementsByTagName("table")[0];
                // A report with no child rows gives null rather than an empty table.
                if (reportNode.ChildNodes.Count == 0)
                    return null;
                // A single child is a header with no data, so every column is typed STRING.
                if (reportNode.ChildNodes.Count == 1)
                {
                    var header = transformedXmlDoc.CreateElement("th");
                    foreach (XmlNode column in reportNode.ChildNodes[0].ChildNodes) //header element
                    {
                        var th = transformedXmlDoc.CreateElement("td");
                        th.Attributes.Append(transformedXmlDoc.CreateAttribute("type"));
                        th.Attributes["type"].Value = "STRING";
                        th.InnerText = column.InnerText;
                        header.AppendChild(th);
                    }
                    transformedRoot.AppendChild(header);
                    return transformedXmlDoc;
                }
                else if (reportNode.ChildNodes.Count > 1)
                {
                    XmlNode header = transformedXmlDoc.CreateElement("th");
                    // The first child's nodes give the column names, and its node count sets the
                    // number of header cells.
                    for (int i = 0; i < reportNode.ChildNodes[0].ChildNodes.Count; i++) //header element
                    {
                        var headerElement = reportNode.ChildNodes[0].ChildNodes[i];
                        // Each column type is guessed from the first data row only; a missing
                        // cell in that row gives STRING.
                        var contentElement = reportNode.ChildNodes[1].ChildNodes[i];
                        var th = transformedXmlDoc.CreateElement("td");
                        th.Attributes.Append(transformedXmlDoc.CreateAttribute("type"));
                        th.Attributes["type"].Value = GetValueType(contentElement?.InnerText);
                        th.InnerText = headerElement.InnerText;
                        header.AppendChild(th);
                    }
                    transformedRoot.AppendChild(header);

                    // Data rows start at index 1, so the header row itself is not copied; each
                    // row's cells are imported deep and keep their own element names and content.
                    for (int i = 1; i < reportNode.ChildNodes.Count; i++)
                    {
                        var tr = transformedXmlDoc.CreateElement("tr");
                        foreach (XmlNode column in reportNode.ChildNodes[i].ChildNodes)
                        {
                            tr.AppendChild(transformedXmlDoc.ImportNode(column, true));
                        }
                        transformedRoot.AppendChild(tr);
                    }
                    return transformedXmlDoc;
                }
            }
            return null;
        }

        /// <summary>
        /// Guesses a column type from one sample text: a number first, then a date, else STRING.
        /// Example: "12.5" gives "double", "abc" gives "STRING", and null gives "STRING".
        /// </summary>
        private static string GetValueType(string value)
        {
            var provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            var info = new DateTimeFormatInfo();
            info.FullDateTimePattern = "dd.MM.yyyy HH:mm:ss.fff";

            double someNumber = 0d;
            // NumberStyles.Any with a "." decimal separator also accepts signs, group separators
            // and currency symbols, and text that reads both as a number and as a date is typed
            // double.
            if (Double.TryParse(value, NumberStyles.Any, provider, out someNumber))
                return "double";


            DateTime someDate;
            // Reads the text with the current culture's date formats.
            if (DateTime.TryParse(value, out someDate))
                return "DATE";

            return "STRING";
        }
    }

    public partial class QuickTable
    {
        /// <summary>
        /// Name, Description and FetchSize start as empty strings, and FromMessages can set Name to
        /// null.
        /// </summary>
        public string Name;
        public string Description;
        public string FetchSize;

        public List<QuickTableColumn> Columns;
        public List<QuickTableRow> Rows;

        public QuickTable()
        {
            Name = string.Empty;
            Description = string.Empty;
            FetchSize = string.Empty;

            Columns = new List<QuickTableColumn>();
            Rows = new List<QuickTableRow>();
        }

        /// <summary>
        /// Finds the column by exact name and returns that cell of the row, or null when the column
        /// is unknown or the row has fewer cells; rowIndex must be a valid index into Rows.
        /// </summary>
        public QuickTableCell GetCell(string columnName, int rowIndex)
        {
            var columnIndex = GetColumnIndex(columnName);
            if (columnIndex >= 0 && columnIndex < Rows[rowIndex].Cells.Count)
                return Rows[rowIndex].Cells[columnIndex];
            return null;
        }

        public bool HasColumn(string columnName)
        {
            return GetColumnIndex(columnName) != -1;
        }

        private int GetColumnIndex(string columnName)
        {
            // The match is case-sensitive, the first column with that name wins, and -1 means
            // none.
            return (from c in Columns select c.ColumnName).ToList().IndexOf(columnName);
        }
    }

    public class QuickTableColumn
    {
        public string ColumnName;
        public QuickTableComparingType ComparingType;

        /// <summary>The column's shown name (ColumnName; "#hidden#" marks a column the report panel leaves out).</summary>
        public string Caption => ColumnName;

        public QuickTableColumn() { }

        public QuickTableColumn(string name, QuickTableComparingType type)
        {
            ColumnName = name;
            ComparingType = type;
        }

        public override string ToString()
        {
            return ColumnName;
        }
    }

    public partial class QuickTableRow
    {
        public List<QuickTableCell> Cells;
        public const string TotalsLabel = "Totals:";
        public const string TotalLabel = "Total";
        /// <summary>
        /// Needs at least one cell and compares the first cell's text exactly with either label.
        /// </summary>
        public bool IsTotalRow
        {
            get
            {
                return Cells[0].Text == TotalsLabel || Cells[0].Text == TotalLabel;
            }
        }

        public QuickTableRow()
        {
            Cells = new List<QuickTableCell>();
        }

        public void AddCell(string label, object value)
        {
            Cells.Add(new QuickTableCell { Text = label, Value = value });
        }

        public void AddValueCell(object value)
        {
            // Text is the value's ToString, or an empty string for null.
            Cells.Add(new QuickTableCell { Text = value != null ? value.ToString() : string.Empty, Value = value });
        }

        /// <summary>An object attached to the row by whoever builds it (none for a row of a report).</summary>
        public object Tag;

        public object GetTag() => Tag;
    }

    public class QuickTableCell
    {
        public string Text;
        public object Value;
        /// <summary>
        /// These type names match the type attribute values that FromXml recognizes; STRING is the
        /// default there.
        /// </summary>
        public const string TypeString = "STRING";
        public const string TypeInteger = "INTEGER";
        public const string TypeNumber = "NUMBER";
        public const string TypeFloat = "FLOAT";
        public const string TypeDate = "DATE";

        /// <summary>The cell's date (DateTime.MinValue when the cell holds none).</summary>
        public DateTime DateTimeValue => Value is DateTime date ? date : DateTime.MinValue;
    }
}
