/*
 * Adapts one BacktestResult to a grid row: 41 fixed metric columns followed by 100 parameter
 * columns, all addressed by index. getValue reads the raw value for a column index, and
 * getColumnLabel turns it into display text. GetDataType and GetColumnParams supply the comparison
 * type and the column definition, and GetMenuIndex places each header in the column menu. The
 * column definitions, types and menu order are static tables built once by the static constructor
 * and shared by all rows, while each row keeps its own id, result and menu counter. Clone copies a
 * row's fields by reflection and gives the copy a new id.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Core2;
using ITableItem2;


namespace BuilderPanels {
    public partial class OptimizationRow : TableItemBase, ITableItem, App.Grid.IMenuSortable {

        /// <summary>
        /// Every construction increments the shared static counter, so ids are sequential strings
        /// across all rows, and the first row created gets "1". The result is stored by reference
        /// and read by every column accessor.
        /// </summary>
        public OptimizationRow(BacktestResult filePerfomance, SessionSettings sessionSettings) : base(sessionSettings) {
            this.elapsedTime = TimeSpan.MinValue;
            // Starts above every position in menuOrder (0 to 40), so headers not in that list,
            // such as the Param columns, are numbered after all the known ones.
            this.nextMenuIndex = 1000;
            itemCounter++;
            this.itemId = itemCounter.ToString();
            this.result = filePerfomance;
        }

        /// <summary>
        /// Copies every instance field that the reflection lookup returns from this row into a new
        /// row. The copy is shallow: reference fields such as result point at the same objects in
        /// both rows. GetFields does not return private fields declared in base classes, so those
        /// keep the values the new instance was created with.
        /// </summary>
        public OptimizationRow Clone() {
            OptimizationRow fileItem = new OptimizationRow();
            FieldInfo[] fields = typeof(OptimizationRow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.ExactBinding | BindingFlags.GetField | BindingFlags.SetField);
            int i;
            for (i = 0; i < fields.Length; i++) {
                object o = fields[i].GetValue(this);
                fields[i].SetValue(fileItem, o);
            }
            // Runs after the copy loop so that the copied itemId is overwritten. The counter is
            // pre-incremented, continuing the same numbering sequence the constructor uses.
            fileItem.itemId = (++OptimizationRow.itemCounter).ToString();
            return fileItem;
        }

        public String ItemId {
            get {
                return this.itemId;
            }
        }

        /// <summary>
        /// Always 141 (41 fixed plus 100 parameter columns), because both arrays are static. The
        /// count does not depend on how many parameters this row's result has.
        /// </summary>
        public int ColumnCount() {
            return fixedColumns.Length + parameterColumns.Length;
        }

        /// <summary>
        /// Fetches the raw value through getValue and formats it by column index. The special cases
        /// are tested in order, so an index matched earlier never reaches the generic double or
        /// null handling at the end.
        /// </summary>
        public String getColumnLabel(int column, out Object value) {
            value = this.getValue(column);
            int num = fixedColumns.Length;

            // Column 1 (time) and column 32 (RemainingTime) hold tick counts that must be boxed
            // longs, and both are shown as a long time-of-day string.
            if (column == 1) {
                return new DateTime((long) value).ToLongTimeString();
            }

            if (column == 32) {
                return new DateTime((long) value).ToLongTimeString();
            }

            // Column 34 holds the run mode as a boxed int, which is unboxed as int before the enum
            // cast.
            if (column == 34) { //CYCLE_TYPE
                return OptimizationRow.GetRunModeName((RunMode) (int) value);
            }

            // A boxed int cannot be unboxed directly to long, so the int case is unboxed first and
            // then widened; otherwise the value must be a boxed long. Both are treated as ticks
            // and shown as a short date.
            if (column == 35 || column == 36) { //WFSTART WFEND
                if (value is int) {
                    return new DateTime((long) (int) value).ToShortDateString();
                }
                return new DateTime((long) value).ToShortDateString();
            }

            if (column == 37) { //WFROBUST
                return value.ToString() + "%";
            }

            // In parameter columns the literal offset 41 must equal fixedColumns.Length, so column
            // 41 maps to parameter 0 (Param0). The enum test uses the raw ParameterValues entry so
            // that enum parameters show their member name. Other parameters show the getValue
            // result, or an empty string when it is null.
            if (column >= num) {
                int num1 = column - 40 - 1;
                Object o = this.result.ParameterValues[num1];
                if (o != null && o.GetType().IsEnum) { //ISENUM
                    return o.ToString();
                }
                if (value == null) {
                    return "";
                }
                return value.ToString();
            }

            // Remaining fixed columns holding doubles get two decimals in the current culture; for
            // example, 1234.567 becomes 1234.57 with a period separator.
            if (value is double) { //ISVALUE(DOUBLE)
                return string.Format("{0:F2}", (double) value);
            }

            if (value == null) {
                return "";
            }

            return value.ToString();
        }

        /// <summary>
        /// Any mode other than cycle_opt is labelled Backtesting.
        /// </summary>
        private static String GetRunModeName(RunMode type) { //CYCLE_TYPE
            if (type == RunMode.cycle_opt) {
                return "Optimization";
            }
            return "Backtesting";
        }

        /// <summary>
        /// columnTypes has 40 entries, for indices 0 to 39, so column 40 (ExpectedPayoff) and every
        /// parameter column fall back to MONEY.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex) {
            if (columnIndex < OptimizationRow.columnTypes.Length) {
                return OptimizationRow.columnTypes[columnIndex];
            }
            return QuickTableComparingType.MONEY;
        }

        /// <summary>
        /// Indices below result.Values.Count read the fixed metric list directly, and anything
        /// above goes to the parameter list with the same 41 offset that getColumnLabel uses. The
        /// split assumes Values holds one entry per fixed column; for example, with 41 entries,
        /// column 45 reads parameter 4.
        /// </summary>
        public Object getValue(int column) {
            if (column < this.result.Values.Count) {
                return this.result.Values[column];
            }
            int num = column - 40 - 1;
            return this.result.GetParameterValue(num);
        }

        /// <summary>
        /// Returns the shared definition from the static tables, first stamping it with this row's
        /// menu position for its header key.
        /// </summary>
        public ColumnParams GetColumnParams(int i) {
            ColumnParams columnParams;

            if (i < OptimizationRow.fixedColumns.Length) {
                columnParams = OptimizationRow.fixedColumns[i];
            } else {
                columnParams = OptimizationRow.parameterColumns[i - OptimizationRow.fixedColumns.Length];
            }

            // For parameter headers this draws a fresh number from nextMenuIndex on every call, so
            // asking twice for the same column yields two different indices (1000, then 1001).
            columnParams.MenuIndex = this.GetMenuIndex(columnParams.HeaderKey); //Set MenuIndex

            // Column 33 (OptimizationIndex) is flagged for boolean display each time its
            // definition is requested.
            if (i == 33) { //BOOLEAN_VIEW
                columnParams.BooleanView = true;
            }
            return columnParams;
        }

        /// <summary>
        /// Runs once before the class is first used, so all tables exist before any row is
        /// constructed.
        /// </summary>
        static OptimizationRow() {
            OptimizationRow.itemCounter = 0;

            // Entries must follow the fixedColumns order index by index, since GetDataType looks
            // types up by column position.
            OptimizationRow.columnTypes = new QuickTableComparingType[]{QuickTableComparingType.STRING, QuickTableComparingType.TIMESTAMP, QuickTableComparingType.MONEY, QuickTableComparingType.STRING, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.STRING, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.STRING, QuickTableComparingType.MONEY, QuickTableComparingType.STRING, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.STRING, QuickTableComparingType.MONEY, QuickTableComparingType.TIMESTAMP, QuickTableComparingType.INT, QuickTableComparingType.STRING, QuickTableComparingType.TIMESTAMP, QuickTableComparingType.TIMESTAMP, QuickTableComparingType.MONEY, QuickTableComparingType.MONEY, QuickTableComparingType.INT};

            // The order of this array defines column numbering everywhere. The hard-coded indices
            // in getColumnLabel and GetColumnParams (1, 32, 33, 34 to 37) and the parameter offset
            // of 41 all depend on it.
            OptimizationRow.fixedColumns = new ColumnParams[]{new ColumnParams("builder.strategytester.CycleNumber", 50, ColumnAlignment.Right, false, false, false, false, true, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.time", 100, ColumnAlignment.Center, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.target", 100, ColumnAlignment.Right, false, true, false, false, true, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.histvol", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.initdep", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.endcapital", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.profit", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.grossprofit", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.commission", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.profitability", 100, ColumnAlignment.Right, false, true, false, false, true, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.payoff", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.sharpe", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.gain", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.absdrawdown", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.maxdrawdown", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.reldrawdown", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.recoveryFactor", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.deals", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.longs", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.shorts", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.averprofit", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.averperday", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.wins", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.sumprofit", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.averwin", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.consecwin", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.largwin", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.losses", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.sumloss", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.averloss", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.consecloss", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.largloss", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.RemainingTime", 100, ColumnAlignment.Center, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.OptimizationIndex", 100, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.wfResultType", 100, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.wfStart", 100, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.wfEnd", 100, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.wfRobust", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.WinLossRatio", 100, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.AvgTimeInMarket", 100, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.Default, true), new ColumnParams("builder.strategytester.ExpectedPayoff", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true)};
            //menu order of the column headers
            OptimizationRow.menuOrder = new List<string>() { "builder.strategytester.profit", "builder.strategytester.grossprofit", "builder.strategytester.commission", "builder.strategytester.initdep", "builder.strategytester.endcapital", "builder.strategytester.absdrawdown", "builder.strategytester.maxdrawdown", "builder.strategytester.reldrawdown", "builder.strategytester.averwin", "builder.strategytester.averprofit", "builder.strategytester.averloss", "builder.strategytester.sumprofit", "builder.strategytester.sumloss", "builder.strategytester.largwin", "builder.strategytester.largloss", "builder.strategytester.consecwin", "builder.strategytester.consecloss", "builder.strategytester.profitability", "builder.strategytester.payoff", "builder.strategytester.sharpe", "builder.strategytester.recoveryFactor", "builder.strategytester.WinLossRatio", "builder.strategytester.ExpectedPayoff", "builder.strategytester.CycleNumber", "builder.strategytester.OptimizationIndex", "builder.strategytester.histvol", "builder.strategytester.deals", "builder.strategytester.longs", "builder.strategytester.shorts", "builder.strategytester.averperday", "builder.strategytester.wins", "builder.strategytester.losses", "builder.strategytester.target", "builder.strategytester.time", "builder.strategytester.gain", "builder.strategytester.AvgTimeInMarket", "builder.strategytester.RemainingTime", "builder.strategytester.wfResultType", "builder.strategytester.wfStart", "builder.strategytester.wfEnd", "builder.strategytester.wfRobust" };

            //creates the columns for the parameters Param0 ... Param99
            List<ColumnParams> dummies = new List<ColumnParams>();
            // The 100 parameter columns are named Param0 to Param99, so a result with more
            // parameters has no column for the extra ones.
            for (int i = 0; i < 100; i++) {
                ColumnParams item = new ColumnParams("Param" + (i).ToString(), 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Default, true);
                item.IsParameter = true;
                dummies.Add(item);
            }
            OptimizationRow.parameterColumns = dummies.ToArray();
        }

        /// <summary>
        /// Returns 41, which is also the index of the first parameter column.
        /// </summary>
        public static int FixedColumnCount {
            get {
                return OptimizationRow.fixedColumns.Length;
            }
        }

        /// <summary>
        /// Registration keeps no reference to the listener; both listener methods have empty
        /// bodies.
        /// </summary>
        public void addItemListener(IItemListener listener) {
        }

        public void removeItemListener(IItemListener listener) {
        }

        /// <summary>
        /// Always true for every row, whatever its contents.
        /// </summary>
        public bool NeedSortMenu {
            get {
                return true;
            }
        }

        /// <summary>
        /// Known headers get their position in menuOrder; for example, the profit key gives 0 and
        /// the time key gives 33. Any other key gets the next value of this row's counter, which
        /// starts at 1000. Contains followed by IndexOf scans the 41-entry list twice.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (OptimizationRow.menuOrder.Contains(headerKey)) {
                return OptimizationRow.menuOrder.IndexOf(headerKey);
            }
            return this.nextMenuIndex++;
        }
    }
}
