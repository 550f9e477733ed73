using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.gui.element;
using static com.TalnoNor.Trading.util.Utils;

namespace AccountSelection
{
    /// <summary>
    /// A column of the grouped grid: whether rows may be grouped by it and how its values sort; its
    /// total (kind, text, font, colours, and at which group levels it shows); how numbers are drawn
    /// (text, bar or graph, and what a bar measures against); its colouring; and its value filter
    /// (the header's filter button lists the column's values to tick; rows with an unticked value are
    /// hidden). The grid saves and loads all of this with its layout.
    /// </summary>
    public class GroupableColumn : DataGridViewColumn
    {
        private readonly HashSet<string> hiddenValues = new HashSet<string>();
        private string refreshedTotal;

        public GroupableColumn()
            : base(new DataGridViewTextBoxCell())
        {
        }

        // grouping and sorting
        public bool AllowGrouping { get; set; } = true;
        public bool IsExcluded { get; set; }
        public bool Renamed { get; set; }
        public ColumnAlignment SortRule { get; set; } = ColumnAlignment.formated_number;

        // the total
        public bool ShowTotal { get; set; }
        public bool[] ShowTotalGroups { get; set; } = new bool[3];
        public TotalAggregation TotalType { get; set; } = TotalAggregation.Sum;
        public string TotalText { get; set; } = "Total";
        public Font TotalFont { get; set; }
        public Color TotalBackColor { get; set; } = Color.Empty;
        public Color TotalForeColor { get; set; } = Color.Empty;
        public DataGridViewContentAlignment TotalAlignment { get; set; } = DataGridViewContentAlignment.MiddleRight;

        // how numbers are drawn
        public ViewMode DisplayMode { get; set; } = ViewMode.value;
        public BarType BarSource { get; set; } = BarType.globalmax;
        public double ManualMaximum { get; set; }
        public double RelativeValue { get; set; }
        public int RelativeColumn { get; set; } = -1;
        public int GraphicCapacity { get; set; }
        public Font GraphFont { get; set; }
        /// <summary>How the value is written over a graph cell: at the left, centred vertically.</summary>
        public StringFormat GraphFormat { get; set; } = new StringFormat { LineAlignment = StringAlignment.Center };
        public ColouringModes ColouringMode { get; set; } = ColouringModes.None;
        public Font SignificantValueFont { get; set; }
        public Color SignificantValueColor { get; set; } = Color.Empty;
        public bool FormatPrice { get; set; }
        public bool DoubleWidth { get; set; }

        // a column the user made (its prefix and the precision of its formula's result)
        public bool IsCustom { get; set; }
        public string Prefix { get; set; } = string.Empty;
        public int FormulaPrecision { get; set; } = 2;

        /// <summary>The header offers the value filter.</summary>
        public bool Filterable { get; set; } = true;
        /// <summary>The column identifies the row (the watch panel's name column).</summary>
        public bool IsKey { get; set; }
        /// <summary>The user may hide the column.</summary>
        public bool Hideable { get; set; } = true;
        public Color LinkColor { get; set; } = Color.Empty;
        public string TotalFormat { get; set; }

        /// <summary>Some of the column's values are unticked in its filter.</summary>
        public bool IsFiltered
        {
            get { return hiddenValues.Count > 0; }
        }

        /// <summary>
        /// The total row's text for this column: the column's values on the rows shown, summed,
        /// averaged, counted or summed as absolute values, formatted by the grid ("" without a total).
        /// </summary>
        public string TotalValue
        {
            get
            {
                GroupedDataGridView grid = DataGridView as GroupedDataGridView;
                if (grid == null || TotalType == TotalAggregation.None)
                    return string.Empty;
                IEnumerable<DataGridViewRow> rows = grid.Rows.Cast<DataGridViewRow>()
                    .Where(r => !(r is GroupRow) && !(r is TotalRow) && r.Visible);
                return grid.FormatTotal(null, Aggregate(rows), Index, this, true);
            }
        }

        /// <summary>The column's total (by TotalType) over the given data rows' values.</summary>
        internal double Aggregate(IEnumerable<DataGridViewRow> rows)
        {
            double sum = 0.0;
            int count = 0;
            foreach (DataGridViewRow row in rows)
            {
                double value;
                if (!TryGetNumber(row.Cells[Index], out value))
                    continue;
                sum += TotalType == TotalAggregation.AbsSum ? Math.Abs(value) : value;
                count++;
            }
            if (TotalType == TotalAggregation.Count)
                return count;
            if (TotalType == TotalAggregation.Average)
                return count > 0 ? sum / count : 0.0;
            return sum;
        }

        /// <summary>The total changed since the column's cells were last repainted for it.</summary>
        public bool NeedsRefresh()
        {
            return ShowTotal && TotalValue != refreshedTotal;
        }

        public void ResetRefresh()
        {
            refreshedTotal = TotalValue;
        }

        /// <summary>Takes another column's settings (a saved layout's column onto this one).</summary>
        public void CopySettingsFrom(GroupableColumn other)
        {
            if (other == null)
                return;
            AllowGrouping = other.AllowGrouping;
            IsExcluded = other.IsExcluded;
            Renamed = other.Renamed;
            SortRule = other.SortRule;
            ShowTotal = other.ShowTotal;
            ShowTotalGroups = (bool[])other.ShowTotalGroups.Clone();
            TotalType = other.TotalType;
            TotalText = other.TotalText;
            TotalFont = other.TotalFont;
            TotalBackColor = other.TotalBackColor;
            TotalForeColor = other.TotalForeColor;
            TotalAlignment = other.TotalAlignment;
            DisplayMode = other.DisplayMode;
            BarSource = other.BarSource;
            ManualMaximum = other.ManualMaximum;
            RelativeValue = other.RelativeValue;
            RelativeColumn = other.RelativeColumn;
            GraphicCapacity = other.GraphicCapacity;
            GraphFont = other.GraphFont;
            ColouringMode = other.ColouringMode;
            SignificantValueFont = other.SignificantValueFont;
            SignificantValueColor = other.SignificantValueColor;
            FormatPrice = other.FormatPrice;
            DoubleWidth = other.DoubleWidth;
            IsCustom = other.IsCustom;
            Prefix = other.Prefix;
            FormulaPrecision = other.FormulaPrecision;
            if (other.Renamed)
                HeaderText = other.HeaderText;
        }

        /// <summary>
        /// Opens the value filter under the column's header: every value the column holds, ticked
        /// unless hidden; closing it hides the rows whose value was unticked.
        /// </summary>
        public void ShowFilter()
        {
            GroupedDataGridView grid = DataGridView as GroupedDataGridView;
            if (grid == null || !Filterable)
                return;
            List<string> texts = grid.Rows.Cast<DataGridViewRow>()
                .Where(r => !(r is GroupRow) && !(r is TotalRow))
                .Select(r => GetText(r.Cells[Index]))
                .Distinct()
                .OrderBy(t => t, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
            List<BoolValue> values = texts.Select(t => new BoolValue(t, !hiddenValues.Contains(t))).ToList();
            AccountLookup.CheckBoxListPopupForm.Show(values, grid, ApplyFilter, true, true, false);
        }

        private void ApplyFilter(List<BoolValue> values)
        {
            GroupedDataGridView grid = DataGridView as GroupedDataGridView;
            if (grid == null || values == null)
                return;
            hiddenValues.Clear();
            foreach (BoolValue value in values)
            {
                if (!value.Checked)
                    hiddenValues.Add(Convert.ToString(value.Value));
            }
            foreach (DataGridViewRow row in grid.Rows)
            {
                RowState state = row.Tag as RowState;
                if (state == null || row is GroupRow || row is TotalRow)
                    continue;
                state.PassesFilter = grid.Columns.OfType<GroupableColumn>().All(c => c.Accepts(row));
            }
            grid.RebuildGroupedRows();
        }

        private bool Accepts(DataGridViewRow row)
        {
            return hiddenValues.Count == 0 || !hiddenValues.Contains(GetText(row.Cells[Index]));
        }

        private static string GetText(DataGridViewCell cell)
        {
            CellInfo info = cell.Tag as CellInfo;
            if (info != null && info.Text != null)
                return info.Text;
            return Convert.ToString(cell.Value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private static bool TryGetNumber(DataGridViewCell cell, out double value)
        {
            object raw = cell.Value;
            if (raw is double || raw is float || raw is int || raw is long || raw is decimal)
            {
                value = Convert.ToDouble(raw, CultureInfo.InvariantCulture);
                return true;
            }
            return double.TryParse(GetText(cell), NumberStyles.Any, CultureInfo.CurrentCulture, out value);
        }
    }
}
