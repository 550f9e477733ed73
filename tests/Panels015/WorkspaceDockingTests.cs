using System.Drawing;
using System.Linq;
using System.Reflection;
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

        /// <summary>
        /// A panel opened into a dock column that holds one already joins its pane as a second tab: the pane's
        /// tab strip (Docking2.DockPaneStrip) shows both, a click on the first tab brings the covered panel
        /// back, and the column's edge is a splitter of the theme's width that the user can drag.
        /// </summary>
        [Fact]
        public void ColumnPanelsAreTabsAndTheColumnHasASplitter()
        {
            using (Form form = new Form { Size = new Size(600, 400), StartPosition = FormStartPosition.Manual, Location = new Point(20, 20) })
            {
                Docking2.ChartEventSource dockManager = new Docking2.ChartEventSource { Dock = DockStyle.Fill };
                form.Controls.Add(dockManager);
                form.Show();
                DockContent first = new DockContent { Text = "first" };
                DockContent second = new DockContent { Text = "second" };
                first.Show(dockManager, DockState.DockRight);
                second.Show(dockManager, DockState.DockRight);
                Application.DoEvents();

                Assert.Same(first.Pane, second.Pane);
                Assert.Same(second, first.Pane.ActiveContent);
                Control strip = first.Pane.TabStripControl;
                Assert.IsType<Docking2.DockPaneStrip>(strip);
                Assert.True(strip.Visible && strip.Height > 0);
                Point onFirstTab = new Point(5, strip.Height / 2);
                Cursor.Position = strip.PointToScreen(onFirstTab);
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(strip, new object[] { new MouseEventArgs(MouseButtons.Left, 1, onFirstTab.X, onFirstTab.Y, 0) });
                Assert.Same(first, first.Pane.ActiveContent);

                DockWindow column = dockManager.DockWindows[DockState.DockRight];
                SplitterBase splitter = column.Controls.OfType<SplitterBase>().Single();
                Assert.Equal(((DockPanel)dockManager).Theme.Measures.SplitterSize, splitter.Width);
                form.Close();
            }
        }
    }
}
