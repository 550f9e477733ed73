using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Tests.Panels015
{
    public class WorkspaceDockingTests
    {
        /// <summary>
        /// A workspace window's dock manager (the designer's Docking2.ChartEventSource, a DockPanelHost) takes
        /// panels as the workspace places them (Workspace.AddPanel: Show(dock panel, dock state)): one as a
        /// document, one docked at the bottom, each in a pane of its own.
        /// </summary>
        [Fact]
        public void PanelsDockIntoTheWorkspaceWindow()
        {
            using (Form form = new Form { Size = new Size(600, 400), StartPosition = FormStartPosition.Manual, Location = new Point(20, 20) })
            {
                Docking2.ChartEventSource dockManager = new Docking2.ChartEventSource { Dock = DockStyle.Fill };
                form.Controls.Add(dockManager);
                form.Show();
                DockContent document = new DockContent { Text = "document" };
                DockContent bottom = new DockContent { Text = "bottom" };

                document.Show(dockManager, DockState.Document);
                bottom.Show(dockManager, DockState.DockBottom);
                Application.DoEvents();

                Assert.Equal(DockState.Document, document.DockState);
                Assert.Equal(DockState.DockBottom, bottom.DockState);
                Assert.NotSame(document.Pane, bottom.Pane);
                Assert.Equal(2, dockManager.Contents.Count);
                form.Close();
            }
        }
    }
}
