/*
 * Builder output log: each line goes in as an OutputMessage row of an OutputTable, stamped with
 * its time. Rows come from build events of the builder solution, which write start and result
 * banners, from debug-mode script messages, and from WriteOutput callers. A context menu and
 * matching key shortcuts clear, copy and search the rows, and the handlers attached in the
 * constructor and jbInit are detached again in destroy. jbInit must run before Localize, since
 * Localize writes the text of the menu items that jbInit creates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using App.Panels;
using QuickTableControls;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Builder;
using BuilderCore;
using Controls2;
using Execution;
using Resources;
using Scripting;

namespace BuilderPanels
{
    using PropertyHelper = Indicators.ScriptIndicator;
    using BuildModule = App.Scripting.ProjectModule;
    using IBuildModule = App.Scripting.ScriptModule2;
    using BuildFinishedEventArgs = App.Scripting.CompilerResult;
    [ScreenName("OutputPanel")]
    public partial class OutputPanel : ApplicationPanelBase, ILocalizable, IKeyPanel
    {
        /// <summary>
        /// Build and script handlers are registered only when a builder manager exists; destroy
        /// removes them under the same check.
        /// </summary>
        internal OutputPanel(Charting.AppContext application) : base(application)
        {
            jbInit();
            Localize();
            SetSizeLimited(700, 409);
            PositionOnOwner();

            if (BuilderManager.Instance != null)
            {
                // ModuleChanged is treated as a build start and ModuleMessage as a build result.
                BuilderManager.Instance.Solution.ModuleChanged += OnBuildStarted;
                BuilderManager.Instance.Solution.ModuleMessage += OnBuildFinished;
                // The program's script output events (Indicators.VendorScriptProxy, raised only
                // for senders running in the builder's debug mode): StrategyMessage carries the
                // strategy's own messages (initialized, parameters, terminated, completed),
                // GlobalMessage the messages routed from the script (RouteMessage).
                Indicators.VendorScriptProxy.StrategyMessage += OnScriptMessage;
                Indicators.VendorScriptProxy.GlobalMessage += OnScriptError;
            }
            SymbolLinkEnabled = (false);
            AccountLinkEnabled = (false);
        }

        public override string PanelHeader
        {
            get
            {
                return Charting.Localization2.Translate("builder.outputform.output");
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (outputTable != null)
            {
                outputTable.ThemeChanged();
            }
        }

        public override void jbInit()
        {
            ((ToolStripDropDown)PopupMenu).Opening += OnContextMenuOpening;
            clearMenuItem = new ToolStripMenuItem();
            clearMenuItem.Click += OnClearClick;
            // Panel_KeyUp matches keys against these same shortcuts, so changing one changes both
            // the menu hint and the key handling.
            clearMenuItem.ShortcutKeys = (Keys.X | Keys.Control);
            findMenuItem = new ToolStripMenuItem();
            findMenuItem.Click += clickFind;
            findMenuItem.ShortcutKeys = (Keys.F | Keys.Control);
            copyMenuItem = new ToolStripMenuItem();
            copyMenuItem.Text = Charting.Localization2.Translate("panel.strategy.Copy");
            copyMenuItem.Click += OnCopyClick;
            copyMenuItem.ShortcutKeys = (Keys.C | Keys.Control);
            ((ToolStrip)PopupMenu).Items.AddRange(new ToolStripItem[] { clearMenuItem, copyMenuItem, findMenuItem });
            ((ToolStrip)PopupMenu).Items.Add(CreateExportMenuItem(false));

            outputTable = new OutputTable();
            // An empty OutputMessage binds the table's Time and Message columns; the table keeps
            // at most 10000 rows and scrolls to the newest one.
            outputTable.BindTable(new OutputMessage(), null);
            outputTable.AllowSorting = (false);
            outputTable.AllowColumnReorder = (false);
            outputTable.AllowColumnResize = (false);
            outputTable.AutoScrollToLast = (true);
            outputTable.MaxRowCount = 10000;
            outputTable.Mode = QuickTableMode.ReadOnly;
            outputTable.ShowGridLines = (false);
            outputTable.Dock = System.Windows.Forms.DockStyle.Fill;
            // The same popup menu serves as the table's right-click menu.
            outputTable.ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)PopupMenu;
            this.Controls.Add(outputTable);
            PositionStore = outputTable;
            InitializeSearchControl(null, null);

            this.PanelIcon = Localizer.GetIcon("resources.Builder.Panels.outputPanel.ico");
            this.InactiveImage = Localizer.GetImage("resources.Builder.Panels.outputPanel.ico");
            this.ActiveImage = Localizer.GetImage("resources.Builder.Panels.Inverse.outputPanel.png");
            HelpTopic = ("outputPanel.helpIndex");
            ShowToolBar = (false);
        }

        public override string ToString()
        {
            return ("BUILDEROUTPUTPANEL");
        }

        public void Localize()
        {
            UpdatePanelName();
            // Relabels the menu items in the current language; the copy text set in jbInit is
            // overwritten here.
            clearMenuItem.Text = Charting.Localization2.Translate("builder.outputform.clear");
            copyMenuItem.Text = Charting.Localization2.Translate("panel.strategy.Copy");
            findMenuItem.Text = Charting.Localization2.Translate("builder.Editor.Find");
        }

        public override void destroy()
        {
            // Mirrors the constructor: the four event handlers are detached only under the same
            // builder-manager check, then the menu handlers are detached before the base panel is
            // torn down.
            if (BuilderManager.Instance != null)
            {
                BuilderManager.Instance.Solution.ModuleChanged -= OnBuildStarted;
                BuilderManager.Instance.Solution.ModuleMessage -= OnBuildFinished;
                Indicators.VendorScriptProxy.StrategyMessage -= OnScriptMessage;
                Indicators.VendorScriptProxy.GlobalMessage -= OnScriptError;
            }
            if (PopupMenu != null)
            {
                ((ToolStripDropDown)PopupMenu).Opening -= OnContextMenuOpening;
            }
            if (clearMenuItem != null)
            {
                clearMenuItem.Click -= OnClearClick;
            }
            if (findMenuItem != null)
            {
                findMenuItem.Click -= clickFind;
            }
            if (copyMenuItem != null)
            {
                copyMenuItem.Click -= OnCopyClick;
            }

            base.destroy();
        }

        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            findMenuItem.Enabled = copyMenuItem.Enabled = clearMenuItem.Enabled = (outputTable != null ? outputTable.Rows.Count > 0 : false);
        }

        private void OnCopyClick(object sender, EventArgs e)
        {
            if (outputTable == null)
            {
                return;
            }
            // Copying is left to the table, which writes only the selected rows.
            outputTable.CopyToClipboard();
        }

        private void OnClearClick(object sender, EventArgs e)
        {
            if (outputTable != null)
            {
                outputTable.ResetRows();
            }
        }
        internal void WriteOutput(string message)
        {
            try
            {
                if (outputTable != null)
                {
                    // Each '\n'-separated part becomes its own row stamped with the current time,
                    // so "a\nb" adds two rows and a trailing newline adds an empty row; a null
                    // message throws inside the try and writes nothing.
                    string[] parts = message.Split('\n');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        outputTable.GetOrCreateRow(new OutputMessage(parts[i],
                            Charting.AppContext.Instance.GetSettings()));
                    }
                    outputTable.SetUpDeferredLayout();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the one-argument form, the message is written as a single row without splitting,
        /// and its Time is replaced by the given value after the constructor stamps it; failures
        /// are swallowed.
        /// </summary>
        internal void WriteOutput(string message, DateTime dateTime)
        {
            if (outputTable != null)
            {
                try
                {
                    outputTable.GetOrCreateRow(new OutputMessage(message,
                        Charting.AppContext.Instance.GetSettings()){Time = dateTime});
                    outputTable.SetUpDeferredLayout();
                }
                catch
                {
                }
            }
        }
        public string PanelName
        {
            get
            {
                return VisName;
            }
        }

        /// <summary>
        /// Checks run in order: an already handled key is ignored, then the clear, find and copy
        /// shortcuts are matched exactly on KeyData and marked handled, and any other key goes to
        /// the builder manager when one exists.
        /// </summary>
        public void Panel_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            if (e.KeyData == clearMenuItem.ShortcutKeys)
            {
                OnClearClick(sender, e);
                e.Handled = (true);
                return;
            }
            if (e.KeyData == findMenuItem.ShortcutKeys)
            {
                clickFind(sender, e);
                e.Handled = (true);
                return;
            }
            if (e.KeyData == copyMenuItem.ShortcutKeys)
            {
                OnCopyClick(sender, e);
                e.Handled = (true);
                return;
            }
            if (BuilderManager.Instance != null)
            {
                BuilderManager.Instance.HandleKeyDown(sender, e);
            }
        }

        public System.Collections.Generic.List<ActionInfo> PanelHotKeys
        {
            get
            {
                // A new list is built on each call, and it holds only the clear action.
                return new System.Collections.Generic.List<ActionInfo>()
                            {
                                new MenuItemAction(clearMenuItem),
                            };
            }
        }

        private void OnBuildFinished(IBuildModule sender, BuildFinishedEventArgs cea)
        {
            // Events that arrive before the table's control has been created are dropped.
            if (!outputTable.Created)
            {
                return;
            }

            // A failed build first writes the error message line and then the banner naming the
            // module, with the built or not-built caption chosen by IsAcceptable.
            string buildedText = cea.IsAcceptable ? "builder.mainform.builded" : "builder.mainform.unbuilded";

            if (!cea.IsAcceptable)
            {
                WriteOutput(Charting.Localization2.Translate("builder.Output.Error:") + " " + cea.message);
            }

            // The banner shows Utils.ServerTime as a long time string, while each row's own Time
            // column shows the local time of its UTC stamp.
            WriteOutput("------ " + Charting.Localization2.Translate(buildedText) + " " + Charting.Localization2.Translate("builder.Output.Module:") + " " + ((BuildModule)sender).Name + ", " +
                Charting.Localization2.Translate("builder.Output.Time:") + " " + Utils.ServerTime.ToLongTimeString() + " ------");
        }

        private void OnBuildStarted(object sender, EventArgs e)
        {
            if (!outputTable.Created)
            {
                return;
            }
            // Senders that are not script modules are ignored; for a module, two empty rows
            // separate the new build from earlier output before the start banner and the compiling
            // line.
            var fileSource = sender as IBuildModule;
            if (fileSource != null)
            {
                string name = ((BuildModule)fileSource).Name;
                WriteOutput("");
                WriteOutput("");
                WriteOutput("------ " + Charting.Localization2.Translate("builder.Output.Compiling started:") + " " + Charting.Localization2.Translate("builder.Output.Module:") + " " + name + ", " +
                    Charting.Localization2.Translate("builder.Output.Time:") + " " + Utils.ServerTime.ToLongTimeString() + " ------");
                WriteOutput(Charting.Localization2.Translate("builder.mainform.compiling") + " " + name + "...");
            }
        }

        private void OnScriptError(TradeHistory.TradeApplication app, PropertyHelper sender, string message)
        {
            // Only script output from builder-mode hosts (the builder's debug runs,
            // WatchKind.Debug) reaches this log; messages with a null sender are dropped.
            if (sender != null && sender.CurrentMode == ProjectModel.WatchKind.Debug)
            {
                WriteOutput(message);
            }
        }

        private void OnScriptMessage(TradeHistory.TradeApplication app, PropertyHelper sender, string message)
        {
            // Same debug-mode filter as OnScriptError.
            if (sender != null && sender.CurrentMode == ProjectModel.WatchKind.Debug)
            {
                WriteOutput(message);
            }
        }
    }
}
