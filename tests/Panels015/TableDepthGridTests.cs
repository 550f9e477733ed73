using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.Panels015
{
    public class TableDepthGridTests
    {
        /// <summary>
        /// The market-depth grid (App.Tables.QuickTable) draws its content into its back buffer and copies it to the
        /// screen in its paint (a memory context, the buffer selected into it, BitBlt): on screen its header row
        /// shows the header's fill and the columns' names, not an empty control.
        /// </summary>
        [Fact]
        public void DepthGridShowsItsHeaderOnScreen()
        {
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), Size = new Size(400, 300), BackColor = Color.Magenta })
            {
                App.Tables.QuickTable grid = new App.Tables.QuickTable { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                // The shown window is resized, as the workspace lays out a new panel: the grid makes its back buffer of
                // the new size and has its content drawn into it.
                form.Size = new Size(420, 300);
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 1500)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }

                Rectangle header = grid.RectangleToScreen(new Rectangle(0, 0, grid.Width, 25));
                HashSet<int> colours = new HashSet<int>();
                using (Bitmap screen = new Bitmap(header.Width, header.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(screen))
                    {
                        graphics.CopyFromScreen(header.Location, Point.Empty, header.Size);
                    }
                    for (int x = 0; x < screen.Width; x++)
                    {
                        for (int y = 0; y < screen.Height; y++)
                        {
                            colours.Add(screen.GetPixel(x, y).ToArgb());
                        }
                    }
                }
                Assert.True(colours.Count > 2, "the grid's header is not drawn: " + colours.Count + " colour(s)");
                form.Close();
            }
        }
    }
}
