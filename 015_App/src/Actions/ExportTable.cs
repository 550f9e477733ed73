using System.Collections.Generic;
using System.Windows.Forms;

namespace Actions
{
    /// <summary>
    /// One table of a PDF export (ExportData.Tables): its title, the column headers, the rows as
    /// text, one footer per visible column (empty for none), the alignment of each column and
    /// which columns are shown.
    /// </summary>
    public class ExportTable
    {
        public string Name;

        public List<string> Headers = new List<string>();

        public List<List<string>> Rows = new List<List<string>>();

        public List<string> Footers = new List<string>();

        public List<DataGridViewContentAlignment> Alignments = new List<DataGridViewContentAlignment>();

        public List<int> VisibleColumns = new List<int>();
    }
}
