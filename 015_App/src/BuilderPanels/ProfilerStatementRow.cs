/*
 * Adapts one statement profile to a row of the profiler table, with five columns: statement text,
 * call count, working time, percent and signature. getValue supplies the values by column index,
 * and static arrays indexed the same way hold each column's data type and parameters. The
 * parameterless constructor builds the template row that the table is bound to. Every instance
 * takes a distinct id from a static counter. Item listeners are ignored, so a row never signals
 * changes.
 */
using System;

using Accounts;
using AccountSelection;
using Core2;
using ITableItem2;
using Profiling;
using Resources;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    using ProfilingStatement = ScriptSupport.StatementProfile;
    public class ProfilerStatementRow : TableItemBase, ITableItem
    {
        public String ItemId
        {
            get { return itemId; }
        }

        #region ctor

        /// <summary>
        /// Ids count up from "1" across all instances, and the template row takes one as well.
        /// </summary>
        public ProfilerStatementRow()
            : base(null)
        {
            instanceCounter++;
            itemId = instanceCounter.ToString();
        }

        public ProfilerStatementRow(ProfilingStatement profilingStatement, SessionSettings sessionSettings, double percent, string Statement)
            : this()
        {
            this.profilingStatement = profilingStatement;
            statementText = Statement;
            this.percent = percent;
        }
        #endregion

        #region IJavaTableData
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// On the template row profilingStatement is null, so columns 1, 2 and 4 throw; the
        /// exception is logged and "" is returned. Column 0 then gives null and column 3 gives 0.
        /// Any column outside 0 to 4 gives "".
        /// </summary>
        public Object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0: return statementText;
                    case 1: return profilingStatement.CallNbr;
                    case 2: return profilingStatement.WorkingTime;
                    case 3: return percent;
                    case 4: return profilingStatement.Signature;
                    default: return "";
                }
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
                return "";
            }
        }
        #endregion

        #region TableData and QuickTableData overriding

        /// <summary>
        /// Only the percent column's total gets a " %" suffix.
        /// </summary>
        public override String FormatTotal(Double result, int column)
        {
            String ret = base.FormatTotal(result, column);
            if (column == 3)
                return ret + " %";
            return ret;
        }
        /// <summary>
        /// Any column past the end of the type array compares as Double.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < columnDataTypes.Length)
                return columnDataTypes[columnIndex];
            else
                return QuickTableComparingType.Double;
        }

        /// <summary>
        /// Column 2 is shown as a time span in ticks only when its value is a long, so a failed
        /// lookup shows "". Column 3 uses N2 formatting, so 12.345 is shown as "12.35%".
        /// </summary>
        public virtual String getColumnLabel(int column, out Object o)
        {
            o = getValue(column);

            switch (column)
            {
                case 2:
                    if (!(o is long))
                        return o == null ? "" : o.ToString();
                    return Utils.FormatValueToTimeSpan(new TimeSpan((long)o), EchoMode.Full);
                case 3: return ((double)o).ToString("N2") + "%";
                default:
                    return o == null ? "" : o.ToString();
            }
        }
        #endregion

        #region IColumnParamsProvider

        /// <summary>
        /// The order must match the cases in getValue: text, calls, time, percent, signature.
        /// </summary>
        private static QuickTableComparingType[] columnDataTypes = { QuickTableComparingType.String, QuickTableComparingType.Long, QuickTableComparingType.Long, QuickTableComparingType.Double, QuickTableComparingType.String };

        /// <summary>
        /// ColumnCount returns the length of this array, five, so the table asks for exactly the
        /// columns that getValue handles.
        /// </summary>
        private static ColumnParams[] columnParams =
        {
            new ColumnParams("builder.profiler.Statement", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
            new ColumnParams("builder.profiler.Invokes", 110, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
            new ColumnParams("builder.profiler.WorkingTime", 110, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
            new ColumnParams("builder.profiler.Percent", 110, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
            new ColumnParams("builder.profiler.Function", 110, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Left, true)
        };

        /// <summary>
        /// There is no range check; an index of 5 or more throws IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        private static int instanceCounter=0;

        #endregion

        private string itemId;
        private double percent;
        private string statementText;
        /// <summary>
        /// Internal, so ProfilerPanel can read the statement's position when a row is
        /// double-clicked.
        /// </summary>
        internal ProfilingStatement profilingStatement;
    }
}
