/*
 * Lists the per-statement profile of the script that a back test ran. Assigning ProfilerSource
 * calls populate, which takes the back test's params receiver. When the receiver is a script host
 * holding a CSharpScript instance, populate reads that instance's statement profiles, adds one row
 * per statement with its share of the total working time, and shows the hotspots in the editor.
 * Editor calls are made through Invoke, so they run on the panel's thread. Double-clicking a row
 * moves the editor to the start of that statement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using App.Panels;
using Builder;
using Controls2;
using Profiling;
using QuickTableControls;
using Resources;
using Runtime.Script;
using ScriptContainers;
using ScriptParams;
using com.TalnoNor.Trading.util;
using TableRow = QuickTableControls.TableRow;

namespace BuilderPanels
{
	using ProfilingStatement = ScriptSupport.StatementProfile;
	// The script process a back test hands its inputs to, and its host holding the compiled script instance (ScriptHost
	// derives from ErrorReporter and carries the instance as IScript).
	using IParamsReceiver = ProjectModel.ErrorReporter;
	using IJavaCodeContainer = ScriptHosting.ScriptHost;
	[ScreenName("ProfilerPanel")]
	public partial class ProfilerPanel : ApplicationPanelBase, ILocalizable
	{
        /// <summary>
        /// The setter repopulates at once; assigning null leaves an empty table.
        /// </summary>
        public BackTestSettings ProfilerSource { get { return profilerSource; } set { profilerSource = value; populate(); } }		

		public override string PanelHeader
		{
			get
			{
                return Charting.Localization2.Translate("builder.outputform.Profiler");
			}
		}

		#region ctor

        internal ProfilerPanel(Charting.AppContext application)
            : base(application)
		{
			jbInit();
			HelpTopic = "ProfilerPanel.helpIndex";
			Localize();

			SetSizeLimited(700, 409);
			PositionOnOwner();

			ProcessHotkeysMenu();

            UseScroller = false;
            ShowThemeUnderline = false;
            showToolPanelAlerts = false;
            showTachometer = false;
		}
		#endregion
		

		public override void Localize()
		{
			base.Localize();

			if(PositionStore != null)
			{
                PositionStore.EmptyText = Charting.Localization2.Translate("panels.builder.profiler.emptyText");
			}
		}

		protected override void Dispose(bool disposing)
		{
			profilerSource = null;

			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// The table is bound to ProfilerStatementRow, so every row's Item can be cast to it. The
        /// editor jumps to the statement's start line and column.
        /// </summary>
        private void onRowDoubleClick(QuickTable table, TableRow row)
        {
            ProfilingStatement statement = ((ProfilerStatementRow)row.Item).profilingStatement;
            Charting.AppContext.Instance.Editor.GoToLine(statement.StartLine, statement.StartColumn);
        }

		#region ToolPanel overriding

		public override void jbInit()
		{
            PositionStore = new QuickTable();
            PositionStore.BindTable(new ProfilerStatementRow(), this);
            PositionStore.AllowSorting = true;
            // Rows start sorted by working time, with column 4 set as the second sort column.
            PositionStore.SortColumnIndex = 2;
            PositionStore.Dock = DockStyle.Fill;
            PositionStore.createWidthMenu = true;
            PositionStore.SortColumnIndex2 = 4;
            PositionStore.ColoringRowsEnabled = false;
            PositionStore.PopupMenu = PopupMenu;
            PositionStore.ShowContextMenu = false;
            PositionStore.AllowReorder = true;
            PositionStore.tableColumns[3].ShowTotal = true;
            PositionStore.CollectUpdateColumns();
            PositionStore.RowDoubleClicked += new GridRowEventHandler(onRowDoubleClick);
            PositionStore.ShowColumnMenu = false;
            // Totals are formatted by FormatWorkingTimeTotal.
            PositionStore.TotalFormatter = new QuickTable.ColumnTotalHandler(FormatWorkingTimeTotal);
            if (PositionStore.PopupMenu != null)
                PositionStore.PopupMenu.Opening += new CancelEventHandler(myPopup_Opening);

            Controls.Add(PositionStore);

            InitializeSearchControl(null, null);
            BuildPopupMenu(true);
        }

        void myPopup_Opening(Object sender, CancelEventArgs ev)
        {
            // The menu takes the current theme's renderer each time it opens, as the panels' popup does.
            PositionStore.PopupMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
        }

        /// <summary>
        /// Formats only column 2, the working-time column, and returns false for every other
        /// column. The raw total is read as ticks, so 25,000,000 is shown as 2.5 seconds in the
        /// full time-span format.
        /// </summary>
        private bool FormatWorkingTimeTotal(QuickTableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
        {
            totalValue = 0;
            formatedTotalValue = string.Empty;

            if (col.Index != 2)
                return false;

            totalValue = parTotalValue;
            formatedTotalValue = Utils.FormatValueToTimeSpan(new TimeSpan((long)parTotalValue), EchoMode.Full);

            return true;
        }

		public override string ToString()
		{
			return "BUILDERPROFILERPANEL";
		}

		public override void populate()
		{
			base.populate();
            // Rows are reset first, so every early return below leaves an empty table.
            PositionStore.ResetRows();

            IParamsReceiver paramsReceiver = profilerSource != null ? profilerSource.ParamsReceiver : null;
            CSharpScript lInstance = paramsReceiver is IJavaCodeContainer ? (CSharpScript)((IJavaCodeContainer)paramsReceiver).IScript : null;

            Dictionary<int, ProfilingStatement> profilingStatements = ProfilingStatement.GetProfilingStatements(lInstance);
            
            // Nothing is added when there is no script instance or it has no profiled statements.
            if(lInstance == null || profilingStatements.Count == 0)
                return;

            // Live updating stays on while the rows are added in bulk and is switched off before
            // the repaint.
            PositionStore.IsLiveUpdating = true;

            // The sum of all working times is the denominator of each row's percent. For example,
            // a statement with 300 of a 1,200 total gets 25.
            long totalTime = 0;
            foreach (ProfilingStatement ps in profilingStatements.Values)
                totalTime += ps.WorkingTime;

            var editor = Charting.AppContext.Instance.Editor;

            foreach (ProfilingStatement ps in profilingStatements.Values)
            {
                try
                {
                    String statement = null;

                    // A statement whose start column is not before its end column gets no row.
                    if (ps.StartColumn >= ps.EndColumn)
                        continue;

                    // Invoke runs the delegate on the panel's thread and waits for it, so the text
                    // is set before the row is built. With no editor, the text stays null.
                    if(editor != null)
                        this.Invoke(new Action(delegate()
                        {
                            // The statement's text: its end column is inclusive, GetLineText's end is not.
                            statement = editor.GetLineText(ps.StartLine, ps.StartColumn, ps.EndColumn + 1);
                        }));
                    PositionStore.GetOrCreateRow(new ProfilerStatementRow(ps, Charting.AppContext.Instance.GetSettings(), (double)ps.WorkingTime / (double)totalTime * 100.0, statement));
                }
                catch
                { }
            }

            try
            {
                this.Invoke(new Action(delegate()
                {
                    editor.ShowProfilingHotspots(profilingStatements, totalTime);
                }));
            }
            catch
            { }

            // Groups are expanded, then live updating is switched off and a repaint is requested.
            PositionStore.ExpandAllGroups();

            PositionStore.IsLiveUpdating = false;
			
			PositionStore.RequestRepaint();
		}
		#endregion

		private BackTestSettings profilerSource;
		private System.ComponentModel.Container components;
	}
}
