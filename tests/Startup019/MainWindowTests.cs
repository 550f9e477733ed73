using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace Tests.Startup019
{
    /// <summary>
    /// The running program's main window as the window system sizes it (a user's drag of its edge).
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Logged in with "autoconnect": the main window made 200 px narrower (no move) lays its workspace out
        /// again, the workspace window keeping the main window's width less the bars beside it.
        /// </summary>
        [Fact]
        public void ResizeOfTheMainWindowLaysTheWorkspaceOutAgain()
        {
            using (Tests.Connect006.StandInServer server = new Tests.Connect006.StandInServer())
            using (ProgramRun run = ProgramRun.StartConnected(server.Address, "autoconnect"))
            {
                Assert.True(run.WaitForLog("Startup: ready", 240) != null, "no login; output:\n" + run.Output);
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                try
                {
                    IntPtr main = IntPtr.Zero, workspace = IntPtr.Zero;
                    // The workspace's window, under the workspace's name, is owned by the main window (its transient-for window).
                    Assert.True(Wait(() =>
                    {
                        List<KeyValuePair<IntPtr, string>> windows = Windows(display);
                        foreach (KeyValuePair<IntPtr, string> window in windows)
                        {
                            if (window.Value.StartsWith(Charting.Localization2.Translate("workspace.DefaultNameSpace")) && XGetTransientForHint(display, window.Key, out IntPtr owner) != 0
                                && windows.Exists(w => w.Key == owner && w.Value == Charting.ActiveTradeManager.ProductName))
                            {
                                main = owner;
                                workspace = window.Key;
                                return true;
                            }
                        }
                        return false;
                    }), "the main window and its workspace are not shown");
                    // The start's own layouts are over once neither window has changed its size for two seconds.
                    string sizes = null;
                    int same = 0;
                    Assert.True(Wait(() =>
                    {
                        string now = Size(display, main) + " " + Size(display, workspace);
                        same = now == sizes ? same + 1 : 0;
                        sizes = now;
                        return same >= 8;
                    }), "the windows do not settle: " + sizes);
                    System.Drawing.Size before = Size(display, main);
                    int bars = before.Width - Size(display, workspace).Width;

                    XResizeWindow(display, main, (uint)(before.Width - 200), (uint)before.Height);
                    XFlush(display);

                    Assert.True(Wait(() => Size(display, workspace).Width == before.Width - 200 - bars), "the workspace stays " + Size(display, workspace).Width
                        + " wide in a main window " + Size(display, main).Width + " wide (before " + (before.Width - bars) + " in " + before.Width + ")");
                }
                finally
                {
                    XCloseDisplay(display);
                }
            }
        }

        private static bool Wait(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                System.Threading.Thread.Sleep(250);
            }
            return true;
        }

        /// <summary>The named windows of the display, with their names.</summary>
        private static List<KeyValuePair<IntPtr, string>> Windows(IntPtr display)
        {
            List<KeyValuePair<IntPtr, string>> found = new List<KeyValuePair<IntPtr, string>>();
            Stack<IntPtr> windows = new Stack<IntPtr>();
            windows.Push(XDefaultRootWindow(display));
            while (windows.Count > 0)
            {
                IntPtr window = windows.Pop();
                if (XFetchName(display, window, out IntPtr name) != 0 && name != IntPtr.Zero)
                {
                    found.Add(new KeyValuePair<IntPtr, string>(window, Marshal.PtrToStringAnsi(name)));
                    XFree(name);
                }
                if (XQueryTree(display, window, out _, out _, out IntPtr children, out uint n) != 0 && children != IntPtr.Zero)
                {
                    for (int i = 0; i < n; i++)
                        windows.Push(Marshal.ReadIntPtr(children, i * IntPtr.Size));
                    XFree(children);
                }
            }
            return found;
        }

        private static System.Drawing.Size Size(IntPtr display, IntPtr window)
        {
            XGetGeometry(display, window, out _, out _, out _, out uint width, out uint height, out _, out _);
            return new System.Drawing.Size((int)width, (int)height);
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);

        [DllImport("libX11.so.6")]
        private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XGetTransientForHint(IntPtr display, IntPtr window, out IntPtr owner);

        [DllImport("libX11.so.6")]
        private static extern int XGetGeometry(IntPtr display, IntPtr window, out IntPtr root, out int x, out int y, out uint width, out uint height, out uint border, out uint depth);

        [DllImport("libX11.so.6")]
        private static extern int XResizeWindow(IntPtr display, IntPtr window, uint width, uint height);

        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XFree(IntPtr data);
    }
}
