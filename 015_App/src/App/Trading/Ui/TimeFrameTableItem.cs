/*
 * Holds WinForms pieces for editing chart objects: row items that map chart series and point
 * properties onto QuickTable columns, a table control that lists an object's points, and a check
 * box paired with a numeric field. PointsManagerControl receives a flat list of DynProperty
 * objects and pairs X and Y entries by their numeric suffix into PointTableItem rows. It writes
 * cell edits back into those same property objects, then raises NumericalPointsChanged. Each item
 * type describes its columns through static arrays built once. BoolNumericControl combines its two
 * inputs into a BoolNumeric value and raises ValueChanged when either input changes.
 */
namespace App.Trading.Ui
{
    using AccountsPanel;
    using AppSettings;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.util;
    using Contracts;
    using CoreTypes;
    using HotKeys;
    using Localization;
    using QuickTables;
    using Theming;
    using Ui3;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Table row for one chart series, with a name column and a delete column; column metadata is
    /// shared by all instances.
    /// </summary>
    internal class TimeFrameTableItem : ItemBase, IQuickTableItem
    {
        private static QuickTableComparingType[] dataTypes;
        private static ColumnParams[] columns;
        private ChartSeries timeFrameInfo;

        static TimeFrameTableItem()
        {
            // Both entries keep the enum's default value, so the two columns report the same
            // comparing type.
            dataTypes = new QuickTableComparingType[2];
            columns = new ColumnParams[] { new ColumnParams("ChartObjectTFTableItem.TFName", 80, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true), new ColumnParams("ChartObjectTFTableItem.Delete", 20, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true) };
        }

        public TimeFrameTableItem(ChartSeries timeFrameInfo) : this()
        {
            this.timeFrameInfo = timeFrameInfo;
        }

        private TimeFrameTableItem() : base(AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02())
        {
        }

        /// <summary>
        /// Indexes the two-entry array directly, so any column index other than 0 or 1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        public string ItemId
        {
            get
            {
                // The id comes from the instance hash code rather than from the series, so two
                // items wrapping the same series may report different ids.
                return this.GetHashCode().ToString();
            }
        }
        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Column 0 shows the series' ToString text and column 1 shows no text, while getValue
        /// returns "Delete" for that column; the label and the value differ on purpose of display
        /// versus data.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            if (column == 0)
            {
                value = this.timeFrameInfo.ToString();
                return (string)value;
            }
            if (column == 1)
            {
                value = string.Empty;
                return (string)value;
            }
            value = null;
            throw new NotSupportedException(string.Format("ChartObjectTFTableItem::getColumnLabel invalid index : {0}", column));
        }

        public object getValue(int column)
        {
            if (column == 0)
            {
                return this.timeFrameInfo;
            }
            if (column == 1)
            {
                return "Delete";
            }
            throw new NotSupportedException(string.Format("ChartObjectTFTableItem::getValue invalid index : {0}", column));
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }
    }

    [ControlName("PointsManager")]
    public class PointsManagerControl : UserControl, IVisibleControl, IContentControl
    {
        private string guid;
        private ArrayList pointProperties;
        private IContainer components;
        private QuickTable2 quickTable;

        public string Guid
        {
            get
            {
                return this.guid;
            }
        }

        public event EventHandler NumericalPointsChanged;

        public PointsManagerControl()
        {
            this.guid = Theming.__nc679344472d2efbcaa94ddb9.__n46b18fd18f62ed904b902fcd();
            this.InitializeComponent();
            // Registers an item whose properties are null, so only its static column metadata
            // (count, parameters, data types) can be read from it; getValue on it would
            // dereference null.
            this.quickTable.smq(new PointTableItem(null, null), null);
            this.quickTable.SortedColumnIndex = 0;
            this.quickTable.shf = true;
            this.quickTable.AfterEdit += new QuickTable2.CellEditedHandler(this.OnAfterEdit);
            this.quickTable.scs = true;
            this.quickTable.Dock = DockStyle.Fill;
            this.quickTable.scp = false;
            this.quickTable.ThemeChanged();
        }

        /// <summary>
        /// Properties are expected as "X&lt;n&gt;"/"Y&lt;n&gt;" pairs, giving Count / 2 rows. For
        /// example, X0, Y0, X1 and Y1 give a 2 by 2 array, with "X1" parsed to index 1 and stored
        /// in column 0.
        /// </summary>
        internal void LoadPoints(ArrayList propertiesForPoints)
        {
            this.pointProperties = propertiesForPoints;
            this.quickTable.smz();
            DynProperty[,] propertyArray = new DynProperty[propertiesForPoints.Count / 2, 2];
            for (int i = 0; i < propertiesForPoints.Count; i++)
            {
                DynProperty property = propertiesForPoints[i] as DynProperty;
                int result = 0;
                // Entries that are not DynProperty, or whose name after the first character is not
                // an integer, are skipped.
                if ((property != null) && int.TryParse(property.Name.Substring(1), out result))
                {
                    // Any first letter other than "X" counts as the Y side.
                    if (property.Name.Substring(0, 1) == "X")
                    {
                        propertyArray[result, 0] = property;
                    }
                    else
                    {
                        propertyArray[result, 1] = property;
                    }
                }
            }
            for (int j = 0; j < propertyArray.GetLength(0); j++)
            {
                PointTableItem item = new PointTableItem(propertyArray[j, 0], propertyArray[j, 1]);
                // A row is added only when both halves of a pair were found; a lone X or Y is
                // dropped.
                if ((propertyArray[j, 0] != null) && (propertyArray[j, 1] != null))
                {
                    TreeRow pRow = this.quickTable.snh(item);
                    this.SetupRowCells(pRow, item, item.YProperty.Increment, item.YProperty.DecimalPlaces);
                }
            }
            this.quickTable.srw(null);
        }

        /// <summary>
        /// Index 1 is the time column and index 2 the price column; other indexes change nothing
        /// but still refresh the row and raise the event.
        /// </summary>
        private void OnAfterEdit(object sender, GridItem item, int index, object value, int comboIndex)
        {
            PointTableItem pointItem = (PointTableItem)item;
            if (index == 1)
            {
                DynProperty property = pointItem.XProperty;
                // The time editor is expected to deliver a DateTime in local time; it is stored as
                // UTC ticks in a double, the reverse of the conversion in PointTableItem.getValue.
                DateTime time = (DateTime)value;
                time = time.ToUniversalTime();
                property.Value = (double)time.Ticks;
            }
            else if (index == 2)
            {
                pointItem.YProperty.Value = value;
            }
            // The row is refreshed only after the new value is stored, so its cells show the
            // edited property.
            pointItem.gpf.RefreshAllCells(pointItem);
            this.quickTable.skx();
            this.RaiseNumericalPointsChanged(null, null);
        }

        private void RaiseNumericalPointsChanged(object sender, EventArgs e)
        {
            if (this.NumericalPointsChanged != null)
            {
                this.NumericalPointsChanged(null, null);
            }
        }

        /// <summary>
        /// Finishes an edit still open in the table so the value being typed is not left pending
        /// when the dialog applies changes.
        /// </summary>
        public void ApplyChanges()
        {
            if (this.quickTable.IsEditing)
            {
                this.quickTable.EndEdit(true);
            }
        }

        public void CancelChanges()
        {
        }

        /// <summary>
        /// Column 0 gets a plain format, column 1 a format with tdc set to 5, and column 2 a
        /// numeric format limited by the Y property's decimal places and increment. Column 2 is set
        /// up only when EnableEditVariant is false, matching the "-" label PointTableItem shows
        /// otherwise.
        /// </summary>
        private void SetupRowCells(TreeRow row, PointTableItem tItem, double inc, int decPlaces)
        {
            CellFormat format = new CellFormat();
            row.tfs[0].sve = format;
            row.tfs[0].apuu = true;
            format = new CellFormat();
            format.tdc = 5;
            row.tfs[1].sve = format;
            row.tfs[1].apuu = false;
            if (!tItem.YProperty.EnableEditVariant)
            {
                format = new CellFormat();
                format.tdc = 1;
                format.tdg = decimal.MinValue;
                format.tdh = decimal.MaxValue;
                format.tdj = decPlaces;
                format.tdi = (decimal)inc;
                row.tfs[2].sve = format;
                row.tfs[2].apuu = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.quickTable = new QuickTable2();
            this.SuspendLayout();
            this.quickTable.AllowDrop = true;
            this.quickTable.apsf = 0x12;
            this.quickTable.Location = new Point(0, 0);
            this.quickTable.Name = "quickTable";
            this.quickTable.ShowTotals = false;
            this.quickTable.Size = new Size(0x1a2, 400);
            this.quickTable.SortedColumnIndex = -1;
            this.quickTable.apsj = false;
            this.quickTable.TabIndex = 6;
            this.quickTable.Text = "quickTable";
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            base.Controls.Add(this.quickTable);
            base.Name = "PointManager";
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Forwards the interface's Visible to the Control's own Visible.
        /// </summary>
        bool IVisibleControl.Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }
    }

    /// <summary>
    /// Table row for one chart point, built from an X property holding time ticks and a Y property
    /// holding price.
    /// </summary>
    internal class PointTableItem : ItemBase, IQuickTableItem
    {
        private static QuickTableComparingType[] dataTypes;
        private static ColumnParams[] columns;
        private DynProperty xProperty;
        private DynProperty yProperty;

        static PointTableItem()
        {
            dataTypes = new QuickTableComparingType[] { QuickTableComparingType.Int, QuickTableComparingType.Date, QuickTableComparingType.Double };
            columns = new ColumnParams[] { new ColumnParams("panel.chart.pointsManager.Point", 10, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true), new ColumnParams("panel.chart.pointsManager.Time", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true), new ColumnParams("panel.chart.pointsManager.Price", 0x19, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.None, true) };
        }

        public PointTableItem(DynProperty xProperty, DynProperty yProperty) : this()
        {
            this.XProperty = xProperty;
            this.YProperty = yProperty;
        }

        private PointTableItem() : base(AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02())
        {
        }

        public DynProperty XProperty
        {
            get
            {
                return this.xProperty;
            }
            set
            {
                this.xProperty = value;
            }
        }

        public DynProperty YProperty
        {
            get
            {
                return this.yProperty;
            }
            set
            {
                this.yProperty = value;
            }
        }

        /// <summary>
        /// Columns beyond the three defined types compare as strings instead of throwing.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < dataTypes.Length)
            {
                return dataTypes[columnIndex];
            }
            return QuickTableComparingType.String;
        }

        public string ItemId
        {
            get
            {
                return this.GetHashCode().ToString();
            }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// The price label uses a standard numeric format with the property's decimal places: with
        /// 2 places, 1234.5 becomes "1,234.50" under an en-US culture.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = this.getValue(column);
            if (column == 2)
            {
                if (!this.YProperty.EnableEditVariant)
                {
                    return string.Format("{0:N" + this.YProperty.DecimalPlaces.ToString() + "}", value);
                }
                return "-";
            }
            return value.ToString();
        }

        public object getValue(int column)
        {
            if (column == 0)
            {
                // Point numbers are shown 1-based: the property named "X0" shows as 1.
                return (int.Parse(this.XProperty.Name.Substring(1)) + 1);
            }
            if (column == 1)
            {
                // A DateTime built from raw ticks has Unspecified kind, which ToLocalTime treats
                // as UTC, so the stored UTC ticks are shown in local time.
                return new DateTime((long)(double)this.XProperty.Value).ToLocalTime();
            }
            if (column == 2)
            {
                return (double)this.YProperty.Value;
            }
            throw new NotSupportedException(string.Format("PointTableItem::getValue invalid index : {0}", column));
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }
    }

    [ControlName("BoolNumericControl")]
    public class BoolNumericControl : UserControl, IContentControl
    {
        private string guid;
        private NumericInput numericInput;
        private IContainer components;
        private AdvancedNumeric advancedNumeric;
        private AdvancedCheckBox advancedCheckBox;

        public string Guid
        {
            get
            {
                return this.guid;
            }
        }

        public event EventHandler ValueChanged;

        public Localization.BoolNumeric BoolNumeric
        {
            set
            {
            }
            get
            {
                return new Localization.BoolNumeric(this.advancedCheckBox.Checked, (double)this.advancedNumeric.Value);
            }
        }

        /// <summary>
        /// Both inputs route here. A check-box change also toggles the numeric field's Enabled
        /// state before listeners are told.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            if (sender is AdvancedCheckBox)
            {
                this.advancedNumeric.Enabled = this.advancedCheckBox.Checked;
            }
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Grows the control only for multi-line text. For example, "A\nB" splits into 2 lines, so
        /// with a font height of 15 both the control and the check box become 30 pixels tall;
        /// single-line text leaves the height unchanged.
        /// </summary>
        public string CheckBoxText
        {
            set
            {
                this.advancedCheckBox.Text = value;
                if (value.Contains("\n"))
                {
                    int num = this.advancedCheckBox.Text.Split(new string[] { "\n" }, StringSplitOptions.None).Count<string>();
                    int num2 = this.advancedCheckBox.Font.Height * num;
                    base.Height = num2;
                    this.advancedCheckBox.Height = num2;
                }
            }
        }

        /// <summary>
        /// Sets the default range from -1 to 3,000,000,000; the NumericProperty setter can later
        /// replace it with the property's limits.
        /// </summary>
        private BoolNumericControl()
        {
            this.guid = Theming.__nc679344472d2efbcaa94ddb9.__n46b18fd18f62ed904b902fcd();
            this.InitializeComponent();
            this.numericInput = new NumericInput(this.advancedNumeric);
            this.Controls.Add(this.numericInput);
            base.Height = this.numericInput.Height;
            this.advancedNumeric.Minimum = -1M;
            this.advancedNumeric.Maximum = 3000000000M;
        }

        /// <summary>
        /// Initial values are assigned before the handlers are attached, so building the control
        /// does not raise ValueChanged.
        /// </summary>
        public BoolNumericControl(Localization.BoolNumeric boolNumeric) : this()
        {
            this.advancedCheckBox.Checked = boolNumeric.__nabff1deabb0287554651b49b;
            this.advancedNumeric.Value = (decimal)boolNumeric.__n6a5943e46647bea1dd1cee3b;
            this.advancedNumeric.Enabled = this.advancedCheckBox.Checked;
            this.advancedNumeric.ValueChanged += new EventHandler(this.OnValueChanged);
            this.advancedCheckBox.CheckedChanged += new EventHandler(this.OnValueChanged);
        }

        public DynProperty NumericProperty
        {
            get
            {
                return null;
            }
            set
            {
                this.advancedNumeric.Minimum = (decimal)value.Minimal;
                this.advancedNumeric.Maximum = (decimal)value.Maximal;
                this.advancedNumeric.DecimalPlaces = value.DecimalPlaces;
                this.advancedNumeric.Increment = (decimal)value.Increment;
            }
        }

        /// <summary>
        /// Produces the check state and the number joined by a semicolon, for example "True;5".
        /// </summary>
        public override string ToString()
        {
            return (this.advancedCheckBox.Checked.ToString() + ";" + this.advancedNumeric.Value.ToString());
        }

        private void SetEnabled(bool enabled)
        {
            base.Enabled = enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.advancedNumeric = new AdvancedNumeric();
            this.advancedCheckBox = new AdvancedCheckBox();
            ((System.ComponentModel.ISupportInitialize)this.advancedNumeric).BeginInit();
            this.SuspendLayout();
            this.advancedNumeric.AltInc = new decimal(new int[] { 1, 0, 0, 0 });
            this.advancedNumeric.CtrlInc = new decimal(new int[] { 1, 0, 0, 0 });
            this.advancedNumeric.Location = new Point(0xcf, 0);
            this.advancedNumeric.Name = "advancedNumeric1";
            this.advancedNumeric.Size = new Size(200, 0x15);
            this.advancedNumeric.TabIndex = 0;
            this.advancedNumeric.ThousandsSeparator = true;
            this.advancedNumeric.ValueDescription = null;
            this.advancedCheckBox.Location = new Point(-1, 0);
            this.advancedCheckBox.Name = "advancedCheckBox1";
            this.advancedCheckBox.Size = new Size(200, 0x15);
            this.advancedCheckBox.TabIndex = 1;
            this.advancedCheckBox.Text = "advancedCheckBox1";
            this.advancedCheckBox.UseVisualStyleBackColor = true;
            base.AutoScaleMode = AutoScaleMode.None;
            base.Controls.Add(this.advancedCheckBox);
            base.Controls.Add(this.advancedNumeric);
            base.Name = "BoolNumericControl";
            this.Margin = new Padding(0);
            this.Size = new Size(0x195, 0x15);
            ((System.ComponentModel.ISupportInitialize)this.advancedNumeric).EndInit();
            base.ResumeLayout(false);
        }
    }
}
