/*
 * Builds an XML report from a list of history records. GetReport reads the user and time range
 * from a parameter table, and CreateRows keeps the records in that range for that user, turning
 * each into an HTML-style table row. The rows are wrapped in a fixed response document and parsed.
 * Subclasses change the output by overriding Id, XmlHeader, XmlRowItems, ReportHistory or
 * ReportItem.IsEqual. The base history list is empty, so the base report has a header cell and no
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using com.TalnoNor.Trading.util;

namespace VeldeVo.Emulator.Reports
{
    [Serializable]
    public class BaseReport
    {
        public virtual int Id { get { return -1; } }
        protected virtual string XmlHeader { get { return String.Empty; } }
        /// <summary>
        /// Each element is wrapped in a CDATA cell, so ("bob", "x") gives
        /// "&lt;tr&gt;&lt;td&gt;&lt;![CDATA[bob]]&gt;&lt;/td&gt;&lt;td&gt;&lt;![CDATA[x]]&gt;&lt;/td&gt;&lt;/tr&gt;";
        /// a null element throws, which GetReport catches.
        /// </summary>
        protected static string GetXmlTableRow(params string[] elements)
        {
            string result = "<tr>";
            foreach (object element in elements)
            {
                result += "<td><![CDATA[" + element.ToString() + "]]></td>";
            }
            return result + "</tr>";
        }

        /// <summary>
        /// createdDate is formatted with the current culture.
        /// </summary>
        protected virtual string[] XmlRowItems(ReportItem record)
        {
            return new string[] 
            { 
                record.login, 
                record.createdDate.ToString() 
            };
        }

        protected ArrayList FDefaultList = new ArrayList();

        public virtual IList ReportHistory
        {
            get { return FDefaultList; }
        }

        protected virtual List<string> CreateRows(string user, DateTime begin, DateTime end)
        {
            List<string> result = new List<string>();
            foreach (ReportItem record in ReportHistory)
            {
                if (record.IsEqual(begin, end, user))
                {
                    result.Add(GetXmlTableRow(XmlRowItems(record)));
                }
            }
            return result;
        }

        private DateTime ParseTime(string data)
        {
            // The exact day.month.year form is tried first, then any invariant-culture form; text
            // that neither accepts falls back to Utils.ServerUtcTime instead of failing.
            if (DateTime.TryParseExact(data, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                return time;
            else if (DateTime.TryParse(data, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                return time;
            else
                return Utils.ServerUtcTime;
        }
        public XmlDocument GetReport(Hashtable pTable)
        {
            try
            {
                string user = "";
                DateTime begin, end;
                // Both begin and end are required, or the result is null. The user comes from
                // "user", or else from the login inside advancedParams, lowercased. That lookup
                // may yield null, and with neither key the user stays "". Both null and "" match
                // every record in IsUserEqual.
                if (pTable.ContainsKey("begin") && pTable.ContainsKey("end"))
                {
                    if (pTable.ContainsKey("user"))
                    {
                        user = ((string)pTable["user"]).ToLower();
                    }
                    else if (pTable.ContainsKey("advancedParams"))
                    {
                        user = com.TalnoNor.Trading.AllowedReport.GetParameterValue((string)pTable["advancedParams"], "login")?.ToLower();
                    }

                    begin = ParseTime(pTable["begin"].ToString());
                    end = ParseTime(pTable["end"].ToString());
                }
                else
                    return null;

                List<string> rows = CreateRows(user, begin, end);
                string xmlData =
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<garrivik-response><report><table><th>" + XmlHeader + "</th>";
                for (int i = 0; i < rows.Count; i++)
                {
                    xmlData += rows[i];
                }
                xmlData += "</table></report></garrivik-response>";
                XmlDocument doc = new XmlDocument();
                // Malformed XML, or any earlier failure such as a non-string "user" value, is
                // reported through Utils.ShowException, and the method returns null.
                doc.LoadXml(xmlData);
                return doc;
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
                return null;
            }
        }
    }

    [Serializable]
    public class ReportItem
    {
        public readonly string login;
        public readonly DateTime createdDate;

        protected internal ReportItem(string login, DateTime createdDate)
        {
            this.login = login;
            this.createdDate = createdDate;
        }

        protected bool IsUserEqual(string login)
        {
            // The stored login is lowercased before the comparison, to match the lowercased user
            // from GetReport; a null, empty or "all users" value matches any record.
            return this.login.ToLower() == login || String.IsNullOrEmpty(login) || login == "all users";
        }

        public virtual bool IsEqual(DateTime startDate, DateTime endDate, string login)
        {
            // Both ends of the date range are inclusive.
            return createdDate >= startDate && createdDate <= endDate && IsUserEqual(login);
        }

        public static string FormatPrice(IInstrument instr, double price)
        {
            string formattedValue;
            if (instr != null)
            {
                formattedValue = instr.formatPrice(price, true);
            }
            else
            {
                formattedValue = String.Format("{0:F2}", price);
            }
            // Commas become dots and non-breaking spaces (char 160) are removed, so a culture that
            // gives "12,50" yields "12.50".
            formattedValue = formattedValue.Replace(',', '.');
            formattedValue = formattedValue.Replace(((char)160).ToString(), "");
            return formattedValue;
        }
    }
}
