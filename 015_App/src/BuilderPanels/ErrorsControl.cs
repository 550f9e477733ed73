/*
 * Lists a module's compile results as error and warning rows in a grid and passes a summary to
 * listeners. The constructor builds the grid, binds it with an empty ErrorItem and subscribes to
 * the module's status event. Each status change clears the rows, refills them from the compiler
 * result, then raises the collapse and status-text events. Double-clicking a row raises
 * GotoRequested with that row's module, line and column, and hovering shows the row's description
 * as a tooltip. ErrorItem supplies the four values per row that the grid reads, and both Dispose
 * paths detach from the module event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuickTableControls;
using AccountSelection;
using Accounts;
using ScriptCompilerServices;
using TradeLogic;
using ScriptCompilerServices.CodeGenerator;
using System.ComponentModel;
using Builder;
using TradeControlsBase;
using Core2;
using Controls2;
using Resources;
using ITableItem2;

using Module = App.Scripting.ScriptModule2;
using CompileChangedEventArgs = App.Scripting.CompilerResult;
using CompileChangedEventHandler = App.Scripting.ItemEventHandler;
using CompilerError = BuildTools.CompilerError;

namespace BuilderPanels
{
    [ScreenName("ErrorsControl")]
    public partial class ErrorsControl : UserControl, IDisposable, IThemeable, CellBase
    {
        private System.ComponentModel.IContainer components = null;
        private string instanceGuid;

        public string Guid => instanceGuid;

        public ErrorsControl(Module module)
        {
            // A fresh id is made once per instance and is exposed unchanged through Guid.
            instanceGuid = GuidFactory.NewGuid();
            // до компонентов!
            InitializeComponent();

            this.compilerModule = module;
            toolStrip = new ChartActionToolStrip();
            toolStrip.Renderer = App.Runtime.ThemedMenuRenderer.Instance;

            grid = new QuickTable();
            // The ErrorItem passed here uses the settings-only constructor, so its description and
            // module are empty and it has no item id; real rows are added only later by the status
            // handler.
            grid.BindTable(new ErrorItem(Charting.AppContext.Instance.GetSettings()), null);
            grid.Dock = DockStyle.Fill;
            grid.HeaderVisible = false;
            grid.ShowGridLines = false;
            grid.IsInteractive = true;
            grid.MouseDoubleClick += new MouseEventHandler(OnGridDoubleClick);
            grid.MouseMove += new MouseEventHandler(table_MouseMove);
            // The first column is kept narrow because MakeLabel puts only an icon into it.
            grid.tableColumns[0].Width = 30;
            grid.AllowRowDrag = false;
            // PopupMenu may be null, so the opening hook and the column menu rebuild happen only
            // when a menu exists.
            if (grid.PopupMenu != null)
            {
                grid.PopupMenu.Opening += popup_Opening;
                grid.RebuildColumnMenu();
            }
            Controls.Add(grid);

            // Every compile result on this module rebuilds the list. Dispose removes
            // this listener so the module does not keep the control alive.
            module.ModuleStatusChanged += new CompileChangedEventHandler(module_compilerDelegate);

            // Runs once here so the icons are loaded before any compile result arrives; MakeLabel
            // reads infoIcon and warningIcon when it styles a row.
            ThemeChanged();
        }

        private void popup_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            grid.PopupMenu.filterStart();
        }

        #region Events
        public event CollapseChangedHandler CollapseChanged;
        public event GotoRequestedHandler GotoRequested;
        public event StatusTextChangedHandler StatusTextChanged;
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Detaches from the module and clears compilerModule, so the later check in Dispose(bool)
        /// finds nothing left to detach.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (compilerModule != null)
            {
                compilerModule.ModuleStatusChanged -= new CompileChangedEventHandler(module_compilerDelegate);
                compilerModule = null;
            }

            base.Dispose(true);
        }

        #endregion

        #region IThemeAware Members

        public void ThemeChanged()
        {
            if (grid != null)
            {
                grid.ThemeChanged();
                // Alternate rows and the header get the same content background, so rows do not
                // alternate in color.
                grid.AlternateRowBackColor = grid.HeaderBackColor = AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor;
            }
            // The icons are fetched again on every theme change; rows built after this call get
            // the new images.
            warningIcon = AppContext2.Instance.ThemeColors.GetBitmap("j_velnonix.notification_icon_12x12.png", false);
            infoIcon = AppContext2.Instance.ThemeColors.GetBitmap("j_velnonix.notification_info_icon_14x14.png", false);
        }

        #endregion

        Module compilerModule;
        ChartActionToolStrip toolStrip;
        QuickTable grid;

        Image infoIcon;
        Image warningIcon;

        /// <summary>
        /// Handles three cases in order: a result with compiler errors fills one row per error; a
        /// result that is not acceptable fills a single row built by BuildErrorMessage; otherwise
        /// no rows are added and success is reported. The grid is emptied first, so each result
        /// replaces the previous list instead of adding to it.
        /// </summary>
        void module_compilerDelegate(Module sender, CompileChangedEventArgs args)
        {
            removeErrors();
            string id = sender.Name;

            if (args.HasErrors)
            {
                List<CompilerError> errs = args.errors;

                // Walks the error list from last to first, building one ErrorItem per entry tagged
                // with the sender module's name.
                for (int i = errs.Count - 1; i >= 0; i--)
                {
                    ErrorItem newItem = new ErrorItem(errs[i].Message, id, errs[i].Line, errs[i].Column, errs[i].IsWarning, Charting.AppContext.Instance.GetSettings());
                    grid.GetOrCreateRow(newItem);

                    MakeLabel(newItem.Row, errs[i].IsWarning);
                }

                // The warning count is derived as all entries minus ErrorCount; for 5 entries with
                // ErrorCount 3 the text is " <failed text>: 3 error(s), 2 warning(s)". With
                // ErrorCount 0 the success text is used even though warning rows are shown.
                string message = args.ErrorCount == 0 ? Charting.Localization2.Translate("builder.compiled succesfully") : Charting.Localization2.Translate("builder.compiling failed");
                message = string.Format(" {0}: {1} error(s), {2} warning(s)", message, args.ErrorCount, errs.Count - args.ErrorCount);
                if (CollapseChanged != null)
                {
                    // Passes true only when the error list is empty, so any row in the grid asks
                    // for the panel to stay expanded.
                    CollapseChanged(errs.Count == 0);
                }
                if (StatusTextChanged != null)
                {
                    StatusTextChanged(message);
                }
                // The builder status line is updated in both failure branches; the success branch
                // below only raises StatusTextChanged.
                BuilderManager.Instance.SetStatusText(message);
                return;
            }

            // Not acceptable without compiler errors means one error from the code generator,
            // placed at the result's lineNumber and column and always shown as an error.
            if (!args.IsAcceptable)
            {
                ErrorItem newItem = new ErrorItem(BuildErrorMessage(args), id, args.lineNumber, args.column, false, Charting.AppContext.Instance.GetSettings());
                grid.GetOrCreateRow(newItem);
                MakeLabel(newItem.Row, false);

                string message = $" {Charting.Localization2.Translate("builder.compiling failed")} : 1 error!";
                if (CollapseChanged != null)
                {
                    CollapseChanged(false);
                }
                if (StatusTextChanged != null)
                {
                    StatusTextChanged(message);
                }
                BuilderManager.Instance.SetStatusText(message);
            }
            else
            {
                if (CollapseChanged != null)
                {
                    CollapseChanged(true);
                }
                if (StatusTextChanged != null)
                {
                    StatusTextChanged($" {Charting.Localization2.Translate("builder.compiled succesfully")}");
                }
            }
        }

        /// <summary>
        /// Gives the row's first cell a new style carrying the icon chosen by the warning flag and
        /// makes the cell not expandable.
        /// </summary>
        private void MakeLabel(TableRow row, bool warning)
        {
            row.Cells[0, true].Style = new CellStyle();
            row.Cells[0, true].Style.Kind = 174;
            row.Cells[0, true].Style.Image = warning ? infoIcon : warningIcon;
            row.Cells[0, true].Expandable = false;
        }

        /// <summary>
        /// Builds the text for a generator error code. The code's string form is looked up under
        /// the "builder.errorcodes." prefix; a result still starting with that prefix is taken as
        /// untranslated and the bare code string is used. Details are appended translated with no
        /// separator, syntax errors get ". Expected" plus the expected tokens, and the quoted
        /// $IDENTIFIER$ and $LITERAL$ placeholders are replaced by their translated words.
        /// </summary>
        internal static string BuildErrorMessage(CompileChangedEventArgs ce)
        {
            string id = ce.errorCode.ToString();
            string s = Charting.Localization2.Translate("builder.errorcodes." + id);
            if (s.StartsWith("builder.errorcodes."))
            {
                s = id;
            }

            if (ce.details != null && ce.details.Length > 0)
            {
                s += Charting.Localization2.Translate(ce.details);
            }

            if (ce.errorCode == GeneratorReturnCodes.SyntaxError)
            {
                s += ". Expected" + ce.FormatExpected();
            }

            s = s.Replace("\"$IDENTIFIER$\"", Charting.Localization2.Translate("builder.errorcodes.$IDENTIFIER$"))
                .Replace("\"$LITERAL$\"", Charting.Localization2.Translate("builder.errorcodes.$LITERAL$"));
            return s;
        }

        /// <summary>
        /// Uses the first selected row, not the row under the pointer; rows that are not ErrorItem,
        /// or an empty selection, raise nothing.
        /// </summary>
        public void OnGridDoubleClick(object sender, MouseEventArgs e)
        {
            if (grid == null || grid.SelectedRows.Count == 0)
            {
                return;
            }

            ErrorItem item = grid.SelectedRows[0] as ErrorItem;
            if (item == null)
            {
                return;
            }

            if (GotoRequested != null)
            {
                GotoRequested(item.sourceModule, item.line, item.column);
            }
        }
        /// <summary>
        /// Shows the description (column 1) of the row under the pointer as a tooltip; outside the
        /// rows the tooltip is cleared.
        /// </summary>
        private void table_MouseMove(object sender, MouseEventArgs e)
        {
            hitInfo = grid.HitTest(e.Location);

            if (hitInfo.RowIndex >= 0 && hitInfo.RowIndex < grid.Rows.Count)
            {
                object v;
                string text = grid.Rows[hitInfo.RowIndex].Item.getColumnLabel(1, out v);

                // The tooltip is set again only when its text differs, so moving within one row
                // does not reopen it on every mouse event.
                if (TooltipTypes.ToolTipR.Instance().GetToolTip(grid) != text)
                {
                    // Shown at once below the grid (the program's tooltip; the written ToolTipData's
                    // 40 s duration, 400 px width and bottom-left direction have no counterpart
                    // there, so the tooltip keeps its own timing and width and opens below).
                    TooltipTypes.ToolTipR.Instance().SetTooltip(grid, text, AdvancedControls.TooltipPlacement.Bottom, default(Rectangle), true);
                }
            }
            else
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(grid, "", false, false);
            }
        }
        /// <summary>
        /// Holds the last hit test result; only table_MouseMove writes and reads it.
        /// </summary>
        HitTestInfo2 hitInfo;
        #region Private methods

        private void removeErrors()
        {
            grid.ResetRows();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Detaches from the module only when disposing and still attached, then disposes the
        /// designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && compilerModule != null)
            {
                compilerModule.ModuleStatusChanged -= new CompileChangedEventHandler(module_compilerDelegate);
                compilerModule = null;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ErrorsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "ErrorsControl";
            this.Size = new System.Drawing.Size(433, 181);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }

    /// <summary>
    /// One row of the errors list: the message, the source module name, line, column and warning
    /// flag, fixed at construction.
    /// </summary>
    internal class ErrorItem : TableItemBase, ITableItem
    {
        string itemId;
        string description;
        internal string sourceModule;
        internal int line;
        internal int column;
        bool isWarning;

        public bool IsWarning
        {
            get { return isWarning; }
            private set { isWarning = value; }
        }

        public ErrorItem(SessionSettings sessionSettings) : base(sessionSettings)
        {
            description = "";
            sourceModule = "";
        }
        /// <summary>
        /// Each item takes its id from a static counter shared by all instances and incremented
        /// before use, so the first item built gets "1" and ids keep rising across compiles.
        /// </summary>
        public ErrorItem(string description, string module, int line, int column, bool isWarning, SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            this.description = "";
            this.sourceModule = "";

            itemId = (++nextId).ToString();
            this.description = description;
            this.sourceModule = module;
            this.line = line;
            this.column = column;
            this.IsWarning = isWarning;
        }

        #region ITableItem Members

        public string ItemId
        {
            get { return itemId; }
        }

        /// <summary>
        /// Matches the four entries in columnParams; getValue and getColumnLabel handle columns 0
        /// to 3.
        /// </summary>
        public int ColumnCount()
        {
            return 4;
        }

        /// <summary>
        /// Listeners are ignored because an item's values never change after construction.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
        }
        public void removeItemListener(IItemListener listener)
        {
        }
        public string getColumnLabel(int column, out object v)
        {
            v = getValue(column);
            switch (column)
            {
                case 0:
                    return (string)v;
                case 1:
                    return (string)v;
                case 2:
                case 3:
                    {
                        int val = (int)v;
                        return val > 0 ? val.ToString() : "";
                    }
                default:
                    return "";

            }
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return IsWarning ? "Warning" : "Error";
                case 1:
                    return description;
                case 2:
                    return line;
                case 3:
                    return this.column;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Indexes the array directly, so any i outside 0 to 3 throws IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        #endregion

        static int nextId = 0;
        /// <summary>
        /// Column headers are localization keys with widths of 50, 300, 100 and 100 for type,
        /// description, line and column.
        /// </summary>
        static readonly ColumnParams[] columnParams = {
                                                      new ColumnParams("builder.outputform.Type", 50, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
                                                      new ColumnParams("builder.outputform.description", 300, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
                                                      new ColumnParams("builder.outputform.line", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
                                                      new ColumnParams("builder.outputform.column", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
                                                  };


    }
}
