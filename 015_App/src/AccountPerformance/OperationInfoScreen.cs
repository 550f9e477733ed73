/*
 * Shows the first report of a ReportResponse as a QuickTable in its own window, or a no-data
 * message when there is no report or every row is empty. ReportColumns reads the report's column
 * definitions once into parallel arrays of names, comparing types and sort formats. Each
 * ReportLine built from it pairs those arrays with one row, and the line built with a null row is
 * the one passed to SetColumns.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using BrokerModels;
using GridCellEditors;
using I18n = AppPaths.I18n;
using ValueFormat = App.Grid.ValueFormat;

namespace AccountPerformance
{
    public partial class AdditionalPropertyForm : AdvancedForm
    {
        public AdditionalPropertyForm(ReportResponse response)
        {
            // init must run first because updateData writes to the table it creates.
            init();
            updateData(response);
        }

        private void updateData(ReportResponse response)
        {
            // Null when the response is null or holds no reports.
            Report report = response?.Reports.FirstOrDefault();

            if (report == null)
            {
                table.NoDataString = I18n.Get("AdditionalProperty.quicktable.noData");
                return;
            }

            string titleText = I18n.Get("AdditionalProperty." + report.ReportType);
            // A lookup that returns its own key counts as missing, so for a ReportType of X the
            // title falls back from the translation of AdditionalProperty.X to the translation of
            // X.
            Text = titleText == "AdditionalProperty." + report.ReportType ? I18n.Get(report.ReportType) : titleText;

            ReportColumns colSet = new ReportColumns(report);

            table.SetColumns(new ReportLine(colSet, null), null);

            for (int i = 0; i < report.Rows.Count; i++)
            {
                // Each report row becomes one table column; rows whose line reports Empty are
                // skipped.
                var column = new ReportLine(colSet, report.Rows[i]);
                if (column.Empty) continue;
                table.AddColumn(column);
            }

            // The no-data text is cleared and the table initialized only when at least one row
            // survived.
            if (table.Columns.Count > 0)
            {
                table.NoDataString = null;
                table.Initialize();
            }
            else
            {
                table.NoDataString = I18n.Get("AdditionalProperty.quicktable.noData");
            }
        }

        private void init()
        {
            ClientSize = new Size(800, 600);
            table = new QuickTable()
            {
                AutohideScrollBars = false,
                HideColumnHeader = false,
                ShowColHeaderIfOneColumn = true,
                ShowSortableColumns = false,
                FilterContextMenu = null,
                AllowMove = true,
                Dock = DockStyle.Fill
            };

            Controls.Add(table);
        }
    }

    public class ReportColumns
    {
        public string[] Names;
        string[] keys;
        public ValueFormat[] SortModes;
        public QuickTableComparingType[] ComparingTypes;
        public int[] Positions;

        /// <summary>
        /// Every array gets one slot per report column, in the report's column order.
        /// </summary>
        public ReportColumns(Report report)
        {
            Names = new string[report.Columns.Count];
            keys = new string[report.Columns.Count];
            SortModes = new ValueFormat[report.Columns.Count];
            ComparingTypes = new QuickTableComparingType[report.Columns.Count];
            for (int i = 0; i < report.Columns.Count; ++i)
            {
                ComparingTypes[i] = report.Columns[i].ValueType;
                Names[i] = report.Columns[i].DisplayName;
                keys[i] = report.Columns[i].DisplayName;
                var compareType = report.Columns[i].ValueType;
                // Only DateTime, Integer and Numeric set a sort format; other value types keep the
                // array's default value.
                switch (compareType)
                {
                    case QuickTableComparingType.DateTime:
                        SortModes[i] = ValueFormat.DateTime;
                        break;
                    case QuickTableComparingType.Integer:
                    case QuickTableComparingType.Numeric:
                        SortModes[i] = ValueFormat.Numeral;
                        break;
                }
            }
        }
    }

    public class ReportItem
    {
        public TradingKind Source;
        public string Text;
    }
}
