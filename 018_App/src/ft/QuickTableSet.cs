/*
 * Builds a QuickTableSet from either of two sources: header messages (cil) or an XML document laid
 * out as table, th and tr elements. Both paths parse each cell with qgAB by its column's comparing
 * type. Message input uses TryParseDateTime for dates, which also converts to UTC; XML input uses
 * plain DateTime.TryParse. rAAB reshapes a report whose first child is the header row into the
 * table/th/tr layout that the XML overload reads, taking column types from the second row through
 * DetectType. bblf holds free text, and bblg is true when that text is non-empty.
 */
using ap;
using bk;
using com.TalnoNor.Trading.util;
using hh;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace ft
{
	public class QuickTableSet
	{
		public List<QuickTable> aqso;

		private string text;

		public string bblf
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public bool bblg => !string.IsNullOrEmpty(bblf);

		public QuickTableSet()
		{
			aqso = new List<QuickTable>();
		}

		/// <summary>
		/// cip values not listed here fall back to String comparison.
		/// </summary>
		private static QuickTableComparingType GetComparingType(cip columnType)
		{
			switch (columnType)
			{
			case cip.QuickTable_Decimal:
				return QuickTableComparingType.Double;
			case cip.QuickTable_Integer:
				return QuickTableComparingType.Int;
			case cip.QuickTable_DateTime:
				return QuickTableComparingType.DateTime;
			default:
				return QuickTableComparingType.String;
			}
		}

		/// <summary>
		/// Unparsable numbers become 0; an unparsable date becomes DateTime.MinValue. Date cells,
		/// except a "Totals:" label and unparsable text, have strValue rewritten to the parsed date's text.
		/// </summary>
		public static object qgAB(bool isNewDateTimeFormat, QuickTableComparingType type, ref string strValue)
		{
			object result = null;
			switch (type)
			{
			case QuickTableComparingType.String:
				result = strValue;
				break;
			case QuickTableComparingType.Double:
			case QuickTableComparingType.AbsoluteDouble:
				try
				{
					result = Utils.abdy(strValue);
				}
				catch
				{
					result = 0.0;
				}
				break;
			case QuickTableComparingType.Int:
				try
				{
					result = (int)Utils.abdy(strValue);
				}
				catch
				{
					result = 0;
				}
				break;
			case QuickTableComparingType.DateTime:
				DateTime value;
				// Text that parses as a long is read as ticks through Utils.abdg and marked UTC.
				// This check comes before any date pattern, so an all-digit string is never read
				// as a formatted date.
				if (long.TryParse(strValue, out var ticks))
				{
					value = new DateTime(Utils.abdg(ticks), DateTimeKind.Utc);
				}
				else if (isNewDateTimeFormat && TryParseDateTime(strValue, out var dt))
				{
					value = dt;
				}
				else if (!isNewDateTimeFormat && DateTime.TryParse(strValue, out dt))
				{
					value = dt;
				}
				else
				{
					value = DateTime.MinValue;
				}
				result = value;
				if (strValue != "Totals:" && value != DateTime.MinValue)
				{
					strValue = value.ToString();
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Tries fixed invariant-culture day-first patterns (dash or dot separators, with or
		/// without a time part), then a culture-dependent TryParse as the last resort.
		/// </summary>
		private static bool TryParseDateTime(string strValue, out DateTime dt)
		{
			bool flag = false;
			if (DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm:ss.SSS", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				flag = true;
			}
			if (DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				flag = true;
			}
			if (!flag && DateTime.TryParseExact(strValue, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				flag = true;
			}
			if (!flag && DateTime.TryParseExact(strValue, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				flag = true;
			}
			if (!flag && DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				flag = true;
			}
			if (!flag && DateTime.TryParseExact(strValue, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				flag = true;
			}
			if (!flag && DateTime.TryParseExact(strValue, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				flag = true;
			}
			if (!flag && DateTime.TryParse(strValue, out dt))
			{
				flag = true;
			}
			if (flag)
			{
				// Runs only when parsing succeeded. With no zone configured, the parsed value is
				// returned unconverted.
				TimeZoneInfo timeZone = bah.axmr.axmw.axzl;
				if (timeZone != null)
				{
					dt = TimeZoneInfo.ConvertTimeToUtc(dt, timeZone);
				}
			}
			return flag;
		}

		/// <summary>
		/// Handles messages and their headers in order. A header with the same name as the current
		/// table, or with a null name, adds rows to the current table. A header with another name
		/// reuses a table with that name if one exists, or creates one. Columns come only from the
		/// header that created the table. Each row must have no more values than its table has
		/// columns.
		/// </summary>
		public static QuickTableSet aqss(List<cil> messages)
		{
			QuickTableSet result = new QuickTableSet();
			QuickTable current = null;
			foreach (cil item in messages)
			{
				foreach (cim tableHeader in item.bafx)
				{
					string tableName = tableHeader.bafy;
					// If the very first header has a null name, it creates a table whose Name is
					// null.
					if (current == null || (tableName != null && current.Name != tableName))
					{
						current = result.aqso.FirstOrDefault((QuickTable x) => x.Name == tableName);
						if (current == null)
						{
							current = new QuickTable();
							current.Name = tableName;
							result.aqso.Add(current);
							foreach (cin column in tableHeader.bafz)
							{
								current.Columns.Add(new QuickTableColumn(column.bagc, GetComparingType(column.bagb)));
							}
						}
					}
					foreach (cio rowData in tableHeader.baga)
					{
						QuickTableRow row = new QuickTableRow();
						for (int i = 0; i < rowData.bagd.Count; i++)
						{
							string value = rowData.bagd[i];
							// Passing true selects TryParseDateTime for date columns. The cell's
							// text may be rewritten by qgAB before it is stored.
							object value2 = qgAB(true, current.Columns[i].ComparingType, ref value);
							row.AddCell(value, value2);
						}
						current.Rows.Add(row);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads every "table" element in the document, wherever it sits. The name, description and
		/// fetchSize attributes are optional and stay empty when absent. A "th" child must come
		/// before the rows, because the k-th cell of each row is parsed with column k's type.
		/// </summary>
		public static QuickTableSet aqss(XmlDocument doc)
		{
			QuickTableSet result = new QuickTableSet();
			XmlNodeList elementsByTagName = doc.GetElementsByTagName("table");
			for (int i = 0; i < elementsByTagName.Count; i++)
			{
				XmlNode xmlNode = elementsByTagName[i];
				QuickTable table = new QuickTable();
				if (xmlNode.Attributes["name"] != null)
				{
					table.Name = xmlNode.Attributes["name"].Value;
				}
				if (xmlNode.Attributes["description"] != null)
				{
					table.Description = xmlNode.Attributes["description"].Value;
				}
				if (xmlNode.Attributes["fetchSize"] != null)
				{
					table.FetchSize = xmlNode.Attributes["fetchSize"].Value;
				}
				for (int j = 0; j < xmlNode.ChildNodes.Count; j++)
				{
					XmlNode xmlNode2 = xmlNode.ChildNodes[j];
					QuickTableRow row = new QuickTableRow();
					for (int k = 0; k < xmlNode2.ChildNodes.Count; k++)
					{
						XmlNode xmlNode3 = xmlNode2.ChildNodes[k];
						if (xmlNode2.Name == "th")
						{
							string innerText = xmlNode3.InnerText;
							QuickTableComparingType type = QuickTableComparingType.String;
							// Every header cell needs a "type" attribute. Values not listed here,
							// such as STRING, leave the column as String.
							switch (xmlNode3.Attributes["type"].Value)
							{
							case "FLOAT":
							case "NUMBER":
								type = QuickTableComparingType.Double;
								break;
							case "INTEGER":
								type = QuickTableComparingType.Int;
								break;
							case "DATE":
								type = QuickTableComparingType.DateTime;
								break;
							}
							table.Columns.Add(new QuickTableColumn(innerText, type));
						}
						else
						{
							string value = xmlNode3.InnerText;
							object value2 = qgAB(false, table.Columns[k].ComparingType, ref value);
							row.AddCell(value, value2);
						}
					}
					// A "th" child only defines columns and adds no row.
					if (xmlNode2.Name != "th")
					{
						table.Rows.Add(row);
					}
				}
				result.aqso.Add(table);
			}
			return result;
		}

		/// <summary>
		/// Copies the first report element's attributes onto a fresh report and returns null when
		/// there is no report or it has no children. With one child, that child's cells become
		/// header cells typed STRING and there are no rows. With more children, the header text
		/// comes from the first child, each column type is detected from the same cell in the
		/// second child, and every child from index 1 is copied as a tr. For example, three
		/// children give one th and two tr.
		/// </summary>
		public static XmlDocument rAAB(XmlDocument xmlDoc)
		{
			XmlDocument xmlDocument = new XmlDocument();
			string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><garrivik-response><report><table></table></report></garrivik-response>";
			xmlDocument.LoadXml(xml);
			XmlNode xmlNode = xmlDocument.GetElementsByTagName("report")[0];
			XmlNodeList elementsByTagName = xmlDoc.GetElementsByTagName("report");
			if (elementsByTagName != null && elementsByTagName.Count > 0)
			{
				XmlNode xmlNode2 = elementsByTagName[0];
				foreach (XmlAttribute attribute in xmlNode2.Attributes)
				{
					string name = attribute.Name;
					string value = attribute.Value;
					xmlNode.Attributes.Append(xmlDocument.CreateAttribute(name));
					xmlNode.Attributes[name].Value = value;
				}
				// From here xmlNode points at the template's table element, which receives the th
				// and tr nodes.
				xmlNode = xmlDocument.GetElementsByTagName("table")[0];
				if (xmlNode2.ChildNodes.Count == 0)
				{
					return null;
				}
				if (xmlNode2.ChildNodes.Count == 1)
				{
					XmlNode xmlNode3 = xmlDocument.CreateElement("th");
					foreach (XmlNode childNode in xmlNode2.ChildNodes[0].ChildNodes)
					{
						XmlNode xmlNode4 = xmlDocument.CreateElement("td");
						xmlNode4.Attributes.Append(xmlDocument.CreateAttribute("type"));
						xmlNode4.Attributes["type"].Value = "STRING";
						xmlNode4.InnerText = childNode.InnerText;
						xmlNode3.AppendChild(xmlNode4);
					}
					xmlNode.AppendChild(xmlNode3);
					return xmlDocument;
				}
				if (xmlNode2.ChildNodes.Count > 1)
				{
					XmlNode xmlNode5 = xmlDocument.CreateElement("th");
					for (int i = 0; i < xmlNode2.ChildNodes[0].ChildNodes.Count; i++)
					{
						XmlNode xmlNode6 = xmlNode2.ChildNodes[0].ChildNodes[i];
						XmlNode xmlNode7 = xmlNode2.ChildNodes[1].ChildNodes[i];
						XmlNode xmlNode8 = xmlDocument.CreateElement("td");
						xmlNode8.Attributes.Append(xmlDocument.CreateAttribute("type"));
						// When the second row has fewer cells, the missing cell gives null. Both
						// parses in DetectType then fail, so the column becomes "STRING".
						xmlNode8.Attributes["type"].Value = DetectType(xmlNode7?.InnerText);
						xmlNode8.InnerText = xmlNode6.InnerText;
						xmlNode5.AppendChild(xmlNode8);
					}
					xmlNode.AppendChild(xmlNode5);
					for (int j = 1; j < xmlNode2.ChildNodes.Count; j++)
					{
						XmlNode xmlNode9 = xmlDocument.CreateElement("tr");
						foreach (XmlNode childNode2 in xmlNode2.ChildNodes[j].ChildNodes)
						{
							xmlNode9.AppendChild(xmlDocument.ImportNode(childNode2, deep: true));
						}
						xmlNode.AppendChild(xmlNode9);
					}
					return xmlDocument;
				}
			}
			return null;
		}

		/// <summary>
		/// Numeric values map to "NUMBER", which aqss reads as a decimal column.
		/// </summary>
		private static string DetectType(string value)
		{
			// The number check comes first, so a value that passes both checks is typed NUMBER. It
			// allows any NumberStyles with "." as the decimal separator, so "12.5" gives NUMBER.
			// The date check uses the current culture.
			NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
			numberFormatInfo.NumberDecimalSeparator = ".";
			DateTimeFormatInfo dateTimeFormatInfo = new DateTimeFormatInfo();
			dateTimeFormatInfo.FullDateTimePattern = "dd.MM.yyyy HH:mm:ss.fff";
			double result;
			if (double.TryParse(value, NumberStyles.Any, numberFormatInfo, out result))
			{
				return "NUMBER";
			}
			if (DateTime.TryParse(value, out var _))
			{
				return "DATE";
			}
			return "STRING";
		}
	}
}
