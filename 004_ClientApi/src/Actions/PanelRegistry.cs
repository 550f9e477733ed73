using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using App.PanelAccess;
using ClientApi.Parameters;
using RibbonItem = AccountLookup.RibbonCommand;

namespace Actions
{
    /// <summary>
    /// The panels a client may check: the program's panel commands ("PANELS_" + panel type) the
    /// user may open. A check opens each panel, closes it and looks whether it was freed.
    /// </summary>
    internal static class PanelRegistry
    {
        internal const string Opened = "OK";
        internal const string NotOpened = "isn't opened";
        internal const string Leak = "memory leak: the closed panel is still referenced";

        internal static List<string> GetPanelsList()
        {
            string prefix = ActionRegistry.PanelCommandPrefix;
            return RibbonItem.commandsById.Keys
                .Where(id => id.StartsWith(prefix) && PanelDescriptor.ResolvePanelAccess(id.Substring(prefix.Length), null) == PanelMode.Allowed)
                .ToList();
        }

        /// <summary>
        /// Opens and closes each panel on the user interface thread; the answer holds for each
        /// panel command whether it opened and whether the closed panel was collected.
        /// </summary>
        internal static Dictionary<string, string> xx(List<string> panels)
        {
            var result = new Dictionary<string, string>();
            foreach (string id in panels)
            {
                WeakReference panel = OpenAndClose(id);
                if (panel == null)
                {
                    result[id] = NotOpened;
                    continue;
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                result[id] = panel.IsAlive ? Leak : Opened;
            }
            return result;
        }

        /// <summary>
        /// Only a weak reference leaves this method, so nothing here keeps the panel alive.
        /// </summary>
        private static WeakReference OpenAndClose(string id)
        {
            string typeId = id.StartsWith(ActionRegistry.PanelCommandPrefix) ? id.Substring(ActionRegistry.PanelCommandPrefix.Length) : id;
            WeakReference reference = null;
            Form mainForm = ActionRegistry.ActionDispatcher?.MainForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault();
            if (mainForm == null)
                return null;
            JsonHelper.tm(mainForm, delegate
            {
                var panel = App.Panels.AccessControl.Instance?.OpenPanel(typeId);
                if (panel == null)
                    return;
                reference = new WeakReference(panel);
                panel.Close();
            });
            return reference;
        }
    }
}
