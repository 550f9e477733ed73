/*
 * Keeps the main trading window's chart IDs in step with the workspace, lays out the form's
 * controls, and hosts a shared floating dock window. RefreshChartIds finds chart panels at the top
 * level of the current workspace and inside grids and panel groups, then passes their ChartID
 * values to the chart ID registry. InitializeComponents builds the tool strip container, the
 * bottom panel and the tray icon inside mainPanel. FloatingWindow is a lazily created single form.
 * During a drag it holds a DockInfo, and EndDragging hands that DockInfo to the workspace layout
 * and runs the pending action.
 */
using AccountLookup;
using AppSettings;
using ChartServices;
using Docking;
using Localization;
using Panels;
using RssManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NetTrader
{
    [ControlName("NewNetTrader")]
    public partial class MainForm : MainFormBase, IMainWindow
    {
        private void RefreshChartIds()
        {
            // Charts are gathered from three places because a top-level search would not find
            // charts nested in a GridPanel or a PanelGroup.
            var charts = new List<AdvancedChartPanel2>();
            charts.AddRange(WorkspaceRegistry.Current2.FindPanels<AdvancedChartPanel2>());
            charts.AddRange(WorkspaceRegistry.Current2.FindPanels<GridPanel>().SelectMany(g => g.Panels).OfType<AdvancedChartPanel2>());
            charts.AddRange(WorkspaceRegistry.Current2.FindPanels<PanelGroup>().SelectMany(a => a.Items).OfType<AdvancedChartPanel2>());
            // If no charts are found, an empty list is still passed to the registry.
            List<long> ids = charts.Select(p => p.Chart).Select(c => c.ChartID).ToList();
            ChartIdRegistry.GetInstance().UpdateChartIds(ids);
        }

        protected override void Dispose(bool disposing)
        {
            // components is null until InitializeComponents has run, so disposing earlier skips
            // it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            components = new System.ComponentModel.Container();
            toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            bottomWindowPanel = new AdvancedPanel();
            notifyIcon1 = new System.Windows.Forms.NotifyIcon(components);
            // Layout is suspended on the container, its content panel and the form while the
            // properties are set, and resumed in reverse order at the end.
            toolStripContainer.ContentPanel.SuspendLayout();
            toolStripContainer.SuspendLayout();
            SuspendLayout();

            //
            // toolStripContainer1.ContentPanel
            //
            this.toolStripContainer.ContentPanel.Controls.Add(this.bottomWindowPanel);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(1031, 522);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(8, 54);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(1031, 547);
            toolStripContainer.TabIndex = 2;
            toolStripContainer.Text = "toolStripContainer1";
            //
            // bottomWindowPanel
            //
            this.bottomWindowPanel.Dock = DockStyle.Bottom;
            this.bottomWindowPanel.Location = new System.Drawing.Point(0, 489);
            bottomWindowPanel.Name = "bottomWindowPanel";
            bottomWindowPanel.Padding = new Padding(0, 0, 1, 1);
            this.bottomWindowPanel.Size = new System.Drawing.Size(1031, 33);
            bottomWindowPanel.TabIndex = 1;
            bottomWindowPanel.Visible = true;
            //
            //notifyIcon1
            //
            notifyIcon1.Text = "notifyIcon1";
            notifyIcon1.MouseDown += new MouseEventHandler(HandleTrayMouseUp);
            //
            // NewNetTrader form
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.ClientSize = new System.Drawing.Size(1047, 600);
            this.ControlBox = false;
            // The container goes into mainPanel rather than straight into the form's Controls, and
            // it fills that panel through DockStyle.Fill.
            this.mainPanel.Controls.Add(this.toolStripContainer);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "NewNetTrader";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NewNetTrader";
            toolStripContainer.ContentPanel.ResumeLayout(false);
            toolStripContainer.ResumeLayout(false);
            toolStripContainer.PerformLayout();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// These are the three top-level menu names, and the list itself cannot be replaced.
        /// </summary>
        public static List<string> MenuList { get; } = new List<string> { "Terminal", "Tools", "More" };

        /// <summary>
        /// This stays null until something assigns it, so readers must handle null.
        /// </summary>
        public static List<string> MenuTerminal { get; set; } = null;

        public static List<string> MenuTools { get; set; } = null;

        private void HandleResize(object sender, EventArgs e)
        {
            ResizeCaptionControls();
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Default;
        }

        private void HandleActivated()
        {
            UpdateCaptionControls();
        }


        public partial class FloatingWindow : DockableForm, IWindowForm
        {
            /// <summary>
            /// The constructor is private, so instances come only from Instance, which returns the
            /// one shared window.
            /// </summary>
            private FloatingWindow()
            {
                MyDockInfo = new DockInfo();
                this.KeyPreview = true;
                this.StartPosition = FormStartPosition.Manual;
            }
            public DockInfo MyDockInfo { get; set; }
            public void EndDragging()
            {
                // The drag's DockInfo is stored in the layout before pendingAction is dispatched.
                // pendingAction is then cleared so the same action is not dispatched again on the
                // next drag.
                WorkspaceRegistry.Current2.Layout.FloatingDockInfo = MyDockInfo;
                ActionDispatcher.Instance.Dispatch(pendingAction);
                pendingAction = null;
                // The next drag starts from a fresh DockInfo, not the one just handed to the
                // layout.
                MyDockInfo = new DockInfo();
            }

            public static FloatingWindow Instance
            {
                get
                {
                    // A disposed form cannot be shown again, so a closed window is replaced by a
                    // new one instead of being returned.
                    if (instance == null || instance.IsDisposed)
                    {
                        instance = new FloatingWindow();
                    }
                    return instance;
                }
            }
        }
    }
}
