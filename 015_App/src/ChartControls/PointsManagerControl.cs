/*
 * A control that lists a drawing's points in a sortable three-column quick table (point number,
 * time and price) and writes edits back into the underlying PropertyItems. LoadProperties pairs
 * properties named by a letter plus an index into PointTableItems and styles one row per complete
 * pair. The table's AfterEditItem event calls OnItemSelected, which stores the edited time as UTC
 * ticks or stores the price, refreshes the row and raises PointsChanged. PointTableItem does the
 * reverse, turning ticks into a local DateTime and the index into a 1-based point number.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace ChartControls
{
    [Controls2.ScreenName("PointsManager")]
    public class PointsManagerControl : UserControl, TableItems.ITifManager, CellBase
    {
        public event EventHandler PointsChanged;

        private string _Guid;
        private ArrayList _propertiesForPoints;
        private System.ComponentModel.IContainer components = null;
        private QuickTableControls.QuickTable qt;

        public string Guid
        {
            get
            {
                return _Guid;
            }
        }

        public PointsManagerControl()
        {
            _Guid = GuidFactory.NewGuid();
            InitializeComponent();
            // An item with null properties binds the table's column layout before any rows exist.
            qt.BindTable(new PointTableItem(null, null), null);
            qt.SortColumnIndex = 0;
            qt.AllowSorting = true;
            qt.AfterEditItem += new QuickTableControls.QuickTable.AfterEditHandler(OnItemSelected);
            qt.VerticalScrollBar = true;
            qt.Dock = DockStyle.Fill;
            qt.AllowColumnReorder = false;
            qt.ThemeChanged();
        }

        internal void LoadProperties(ArrayList propertiesForPoints)
        {
            _propertiesForPoints = propertiesForPoints;
            qt.ResetRows();
            // The array holds one X and one Y per point, so 6 properties give 3 slots. The number
            // after each name's first letter must therefore lie between 0 and Count / 2 − 1.
            PropertyItem[,] points = new PropertyItem[propertiesForPoints.Count / 2, 2];

            for (int i = 0; i < propertiesForPoints.Count; i++)
            {
                PropertyItem property = propertiesForPoints[i] as PropertyItem;
                int n;
                // The text after the first character is the slot index. For example, "X0" fills
                // points[0,0] and "Y0" fills points[0,1]. Any first letter other than X is treated
                // as the Y side. Entries that are not PropertyItems, or whose remainder is not an
                // integer, are skipped.
                if (property != null && int.TryParse(property.Name.Substring(1), out n))
                {
                    if (property.Name.Substring(0, 1) == "X")
                    {
                        points[n, 0] = property;
                    }
                    else
                    {
                        points[n, 1] = property;
                    }
                }
            }

            for (int i = 0; i < points.GetLength(0); i++)
            {
                PointTableItem item = new PointTableItem(points[i, 0], points[i, 1]);
                // Only slots with both an X and a Y property get a row; half-filled slots are
                // dropped.
                if (points[i, 0] != null && points[i, 1] != null)
                {
                    QuickTableControls.TableRow row = qt.GetOrCreateRow(item);
                    InitRowAsPoint(row, item, item.YProperty.Increment, item.YProperty.DecimalPlaces);
                }
            }
            // Rows are re-sorted by column 0, the sort column set in the constructor.
            qt.SortRowsAsync(null);
        }

        /// <summary>
        /// Column 1 edits arrive as a DateTime, which is converted to UTC and stored as ticks in a
        /// double, the form getValue reads back. Column 2 edits store the value unchanged. Any
        /// index still refreshes the row, repaints and raises PointsChanged.
        /// </summary>
        private void OnItemSelected(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            PointTableItem pointItem = (PointTableItem)item;
            if (index == 1)
            {
                pointItem.XProperty.Value = (double)((DateTime)value).ToUniversalTime().Ticks;
            }
            else if (index == 2)
            {
                pointItem.YProperty.Value = value;
            }
            pointItem.Row.RefreshColumns(pointItem);
            qt.RequestRepaint();
            OnPointChanged(null, null);
        }

        private void OnPointChanged(object sender, EventArgs e)
        {
            // PointsChanged is raised with a null sender and null arguments.
            if (PointsChanged != null)
                PointsChanged(null, null);
        }

        /// <summary>
        /// EndEdit(true) is called only while a cell is being edited; otherwise nothing happens.
        /// CancelChanges below always does nothing.
        /// </summary>
        public void ApplyChanges()
        {
            if(qt.IsEditing)
            {
                qt.EndEdit(true);
            }
        }

        public void CancelChanges()
        {
            return;
        }

        /// <summary>
        /// The point-number cell always gets a plain enabled style. The time and price cells are
        /// styled only when their property is enabled, and those styled cells have IsEnabled set to
        /// false. The price cell allows the full decimal range, with the property's decimal places
        /// and increment.
        /// </summary>
        private void InitRowAsPoint(QuickTableControls.TableRow row, PointTableItem tItem, double inc, int decPlaces)
        {
            QuickTableControls.CellStyle cell = new QuickTableControls.CellStyle();
            cell = new QuickTableControls.CellStyle();
            row.Cells[0, true].Style = cell;
            row.Cells[0, true].IsEnabled = true;

            if (tItem.XProperty.Enabled)
            {
                cell = new QuickTableControls.CellStyle();
                cell.Kind = 5;
                row.Cells[1, true].Style = cell;
                row.Cells[1, true].IsEnabled = false;
            }
            if (tItem.YProperty.Enabled)
            {
                cell = new QuickTableControls.CellStyle();
                cell.Kind = 1;
                cell.Minimum = decimal.MinValue;
                cell.Maximum = decimal.MaxValue;
                cell.DecimalPlaces = decPlaces;
                cell.Increment = (decimal)inc;
                row.Cells[2, true].Style = cell;
                row.Cells[2, true].IsEnabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.qt = new QuickTableControls.QuickTable();
            this.SuspendLayout();
            this.qt.AllowDrop = true;
            this.qt.RowHeight = 18;
            this.qt.Location = new System.Drawing.Point(0, 0);
            this.qt.Name = "quickTable";
            this.qt.AllowReorder = false;
            this.qt.Size = new System.Drawing.Size(418, 400);
            this.qt.SortColumnIndex = -1;
            this.qt.IsLiveUpdating = false;
            this.qt.TabIndex = 6;
            this.qt.Text = "quickTable";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.qt);
            this.Name = "PointManager";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This is the explicit interface member; reads and writes pass straight through to the
        /// control's own Visible.
        /// </summary>
        bool TableItems.ITifManager.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }
    }

    class PointTableItem : Accounts.TableItemBase, ITableItem2.ITableItem
    {	
        /// <summary>
        /// These types follow the point, time and price columns in order, and GetDataType returns
        /// Byte for any index past them.
        /// </summary>
        readonly static QuickTableComparingType[] colTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.Int,
            QuickTableComparingType.DateTime,
            QuickTableComparingType.Double
        };

        readonly static AccountSelection.ColumnParams[] _columns = new AccountSelection.ColumnParams[]
	    {
            new AccountSelection.ColumnParams("panel.chart.pointsManager.Point", 10, AccountSelection.ColumnAlignment.Center, false,true,false,false,false,0.0d,30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams("panel.chart.pointsManager.Time", 40, AccountSelection.ColumnAlignment.Left, false,true,false,false,false,0.0d,30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams("panel.chart.pointsManager.Price", 25, AccountSelection.ColumnAlignment.Left, false,true,false,false,false,0.0d,30, AccountSelection.ColumnAlignment2.Left, true)
        };

        private PropertyItem _xproperty;
        private PropertyItem _yproperty;

        public PropertyItem XProperty
        {
            get { return _xproperty; }
            set { _xproperty = value; }
        }

        public PropertyItem YProperty
        {
            get { return _yproperty; }
            set { _yproperty = value; }
        }

        public PointTableItem(PropertyItem xProperty, PropertyItem yProperty)
            : this()
        {
            XProperty = xProperty;
            YProperty = yProperty;
        }

        private PointTableItem()
            : base(Charting.AppContext.Instance.GetSettings())
        {
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < colTypes.Length)
                return colTypes[columnIndex];
            return QuickTableComparingType.Byte;
        }

        public string ItemId
        {
            get { return GetHashCode().ToString(); }
        }

        public int ColumnCount()
        {
            return _columns.Length;
        }

        public void addItemListener(AccountSelection.IItemListener listener)
        {
        }

        public void removeItemListener(AccountSelection.IItemListener listener)
        {
        }


        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            if (column == 2)
            {
                if (YProperty.Value is bool flag && !flag)
                {
                    return "-";
                }
                // The price is formatted with the property's decimal places. For example, 1234.5
                // with 2 places gives "1,234.50" under a culture that groups thousands with
                // commas.
                return String.Format("{0:N" + YProperty.DecimalPlaces.ToString() + "}", value);
            }
            else
            {
                // Point numbers and local times are shown with their default ToString.
                return value.ToString();
            }
        }

        public object getValue(int column)
        {
            if (column == 0)
            {
                // A name's index is shifted to 1-based, so "X2" shows as point 3.
                return int.Parse(XProperty.Name.Substring(1))+1;
            }
            else if (column == 1)
            {
                // The stored double is cast back to long ticks, then read as a DateTime and
                // converted to local time, the reverse of the edit in OnItemSelected.
                return new DateTime((long)(double)XProperty.Value).ToLocalTime();
            }
            else if(column == 2)
            {
                return (double)YProperty.Value;
            }
            throw new NotSupportedException(String.Format("PointTableItem::getValue invalid index : {0}", column));
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return _columns[i];
        }
    }
}
