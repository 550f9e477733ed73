using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Shared;
using Menu = ClientApi.executors.mainForm.Menu;
using ClientApi.executors.panels;
using ClientApi.Parameters;

namespace App.PanelGroups
{
    /// <summary>
    /// Finds the program's windows and the panels in them by the GUID each control of the user
    /// interface carries, and works on a window as a client asks.
    /// </summary>
    internal static class WindowFinder
    {
        /// <summary>
        /// The panel or control with the GUID among the open windows and everything in them; null
        /// when none has it.
        /// </summary>
        internal static IIdentifiedItem FindPanel(string guid, bool onlyVisible)
        {
            IIdentifiedItem found = null;
            List<Form> forms = GetForms(onlyVisible);
            if (forms.Count == 0)
                return null;
            // The control trees are walked on the thread that owns them.
            JsonHelper.tm(forms[0], delegate
            {
                foreach (Form form in forms)
                {
                    found = Find(form, guid, onlyVisible);
                    if (found != null)
                        return;
                }
            });
            return found;
        }

        private static IIdentifiedItem Find(Control control, string guid, bool onlyVisible)
        {
            if (control is IIdentifiedItem item && item.Guid == guid)
                return item;
            foreach (Control child in control.Controls)
            {
                if (onlyVisible && !child.Visible)
                    continue;
                IIdentifiedItem found = Find(child, guid, onlyVisible);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The program's open Windows Forms windows, read on the thread that owns them.
        /// </summary>
        internal static List<Form> GetForms(bool onlyVisible)
        {
            var forms = new List<Form>();
            Form owner = Application.OpenForms.Cast<Form>().FirstOrDefault();
            Action read = () => forms.AddRange(Application.OpenForms.Cast<Form>().Where(f => !onlyVisible || f.Visible));
            if (owner != null)
                JsonHelper.tm(owner, read);
            else
                read();
            return forms;
        }

        /// <summary>
        /// The program's open WPF windows; none where WPF does not run.
        /// </summary>
        internal static List<System.Windows.Window> GetWindows(bool onlyVisible)
        {
            try
            {
                return ReadWindows(onlyVisible);
            }
            catch (Exception ex)
            {
                JsonHelper.tp("Error::GetWindows::" + ex.Message);
                return new List<System.Windows.Window>();
            }
        }

        private static List<System.Windows.Window> ReadWindows(bool onlyVisible)
        {
            var application = System.Windows.Application.Current;
            if (application == null)
                return new List<System.Windows.Window>();
            return application.Dispatcher.Invoke(() => application.Windows.Cast<System.Windows.Window>()
                .Where(w => !onlyVisible || w.Visibility == System.Windows.Visibility.Visible).ToList());
        }

        /// <summary>
        /// Clicks the point of the panel's menu whose command id (or text) is menuPoint. Null when
        /// it was clicked, else the reason.
        /// </summary>
        internal static string xc(App.Panels.ApplicationPanelBase panel, Menu menu, string menuPoint)
        {
            string result = null;
            JsonHelper.tm(panel, delegate
            {
                ToolStripMenuItem item = panel.GetMenuCommandById(menuPoint);
                if (item == null && panel.ContextMenuStrip != null)
                    item = panel.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text == menuPoint);
                if (item == null)
                {
                    result = "Menu point " + menuPoint + " not found";
                    return;
                }
                if (!item.Enabled)
                {
                    result = "Menu point " + menuPoint + " is disabled";
                    return;
                }
                item.PerformClick();
            });
            return result;
        }

        /// <summary>
        /// Puts the window in the state (a WindowState name: Normal, Maximize, Minimize,
        /// FullScreen, Close). Null when done, else the reason.
        /// </summary>
        internal static string xf(Form form, string windowState)
        {
            if (!Enum.TryParse(windowState, true, out WindowState state) || state == WindowState.Empty)
                return "Unknown window state " + windowState;
            JsonHelper.tm(form, delegate
            {
                switch (state)
                {
                    case WindowState.Normal:
                        form.WindowState = FormWindowState.Normal;
                        break;
                    case WindowState.Maximize:
                        form.WindowState = FormWindowState.Maximized;
                        break;
                    case WindowState.Minimize:
                        form.WindowState = FormWindowState.Minimized;
                        break;
                    case WindowState.FullScreen:
                        form.FormBorderStyle = FormBorderStyle.None;
                        form.WindowState = FormWindowState.Maximized;
                        break;
                    case WindowState.Close:
                        form.Close();
                        break;
                }
            });
            return null;
        }
    }
}
