/*
 * Hosts a loaded script that acts as a custom grid column. Create loads the project with this
 * instance as its error reporter, and Init then builds a Row from the column's field names and
 * runs the script's Init. For each cell, GetValue, FormatValue and Action take the lock, fill the
 * shared row from the item and call into the script. Dispose calls the script's Complete and then
 * disposes the row.
 */
using System;
using Runtime.Script;
using com.TalnoNor.Trading.util;
using ProjectModel;
using App.Panels;
using Bytecode;
using be;
using ScriptSupport;
namespace Indicators
{
    public class ScriptColumn : ScriptHosting.ScriptHost
    {
        private Runtime.Script.ICustomColumn column;
        private Runtime.Script.Row row;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Runs a script entry point only when a column script is present, resetting the script's
        /// call counter first; any exception is logged and swallowed, so callers never see a
        /// failure from Init or Complete.
        /// </summary>
        protected virtual void CallEntryFunction(System.Action func)
        {
            if (column == null)
            {
                return;
            }

            ((CSharpScript)column).ClearCallCounter();
            try
            {
                func();
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
        }

        /// <summary>
        /// Modules are initialized before the script's own Init runs.
        /// </summary>
        protected virtual void CallInit()
        {
            InitModules();
            CallEntryFunction(() => column.Init());
        }

        public virtual void Init(IGridColumn columnScript)
        {
            try
            {
                // The lock keeps the row swap from interleaving with cell calls, which fill and
                // read the row under the same lock.
                lock (syncRoot)
                {
                    if (row != null)
                    {
                        row.Dispose();
                    }

                    // If the column's Value is not a ColumnFields, the row is built with null
                    // field names.
                    row = new Runtime.Script.Row(null, (columnScript.Value as ColumnFields)?.FieldNames);
                }
                // column is null when the loaded script does not implement ICustomColumn, and
                // CallEntryFunction then skips Init.
                column = Script as ICustomColumn;
                CallInit();
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
        }

        public virtual void Reinitialize()
        {
            lock (syncRoot)
            {
                if (row != null)
                {
                    row.Dispose();
                }
            }

            CallInit();
        }

        public override void Dispose()
        {
            if (column != null)
            {
                CallEntryFunction(new System.Action(column.Complete));
            }

            if (row != null)
            {
                row.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// Loads the item's data into the shared row and resets the call counter so each cell
        /// evaluation starts a fresh count; callers already hold syncRoot.
        /// </summary>
        protected virtual void FillByItem(ITableModel item)
        {
            row.FillByItem(item);
            ((CSharpScript)column).ClearCallCounter();
        }

        /// <summary>
        /// Returns null when there is no row or item, or when the script throws anything other than
        /// a stack overflow, which is rethrown.
        /// </summary>
        public virtual object GetValue(ITableModel item)
        {
            if (row == null || item == null)
            {
                return null;
            }

            lock (syncRoot)
            {
                try
                {
                    FillByItem(item);
                    return column.GetSortValue(row);
                }
                catch (ScriptStackOverflowException e)
                {
                    throw e;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// On failure the exception message becomes the cell text in place of a formatted value.
        /// </summary>
        public virtual string FormatValue(object value, ITableModel item)
        {
            if (row == null || item == null)
            {
                return "";
            }

            lock (syncRoot)
            {
                try
                {
                    FillByItem(item);
                    return column.GetDisplayValue(value, row);
                }
                catch (Exception exc)
                {
                    return exc.Message;
                }
            }
        }

        /// <summary>
        /// Forwards a button click on the cell to the script's Update; script stack overflows
        /// propagate and other failures are ignored.
        /// </summary>
        public virtual void Action(ITableModel item)
        {
            if (row == null || item == null)
            {
                return;
            }

            lock (syncRoot)
            {
                try
                {
                    FillByItem(item);
                    column.Update(row, CustomColumnCellActionType.ButtonClick);
                    return;
                }
                catch (ScriptStackOverflowException e)
                {
                    throw e;
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Loading counts as successful only when LoadProject reports Success; this instance serves
        /// as the error reporter in Script mode.
        /// </summary>
        protected virtual bool CreateFromScript(IGridColumn columnScript)
        {
            ErrorReporter reporter = this;
            reporter.RuntimeMode = WatchKind.Script;
            return ErrorReporter.LoadProject(columnScript.Caption, columnScript.Tag, ref reporter) == global::ProjectModel.ConnectionMode.Success;
        }

        /// <summary>
        /// Returns null for a null column or a failed load. Init is not called here, so row stays
        /// null and cell calls return empty results until it is.
        /// </summary>
        public static ScriptColumn Create(IGridColumn columnScript)
        {
            if (columnScript == null)
            {
                return null;
            }

            var clsRes = new ScriptColumn();
            if (!clsRes.CreateFromScript(columnScript))
            {
                return null;
            }

            return clsRes;
        }
    }

    /// <summary>
    /// Holds the field names that Init reads from the column's Value to build the row.
    /// </summary>
    internal class ColumnFields
    {
        public string[] FieldNames;
    }
}
