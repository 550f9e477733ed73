/*
 * Pairs a table width with the XML element describing its columns, as public fields.
 */
using System.Xml;


namespace bu 
{
    public class TableLayout 
    {
        public int Width;
        public XmlElement ColumnSettings;

        public TableLayout(int tableWidth, XmlElement tableColumnSettings) {
            Width = tableWidth;
            ColumnSettings = tableColumnSettings;
        }
    }
}
