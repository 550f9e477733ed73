using System;
using Newtonsoft.Json;

namespace ClientApi.Parameters
{
    /// <summary>
    /// Helpers of the commands: the parameters of a request, work on the thread of a control, the
    /// log.
    /// </summary>
    internal static class JsonHelper
    {
        /// <summary>
        /// The parameters of a request as T. A command gets its arguments as they follow its name,
        /// "({...})": the brackets are dropped and the rest read as JSON. No arguments, or arguments
        /// that are not JSON of T, give null.
        /// </summary>
        internal static T Deserialize<T>(string request) where T : class
        {
            if (string.IsNullOrEmpty(request))
                return null;
            string json = request.Trim();
            if (json.StartsWith("(") && json.EndsWith(")"))
                json = json.Substring(1, json.Length - 2);
            if (json.Length == 0)
                return null;
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                tp("Error::Deserialize::" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs the action on the thread that owns the control and returns when it has run.
        /// </summary>
        internal static void tm(System.Windows.Forms.Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// Clicks the drawing tool whose name, tooltip or text is key on the toolbar (its drop-down tools too), on the
        /// toolbar's thread. False when no tool has that key.
        /// </summary>
        internal static bool SelectDrawingTool(System.Windows.Forms.ToolStrip toolbar, string key)
        {
            bool clicked = false;
            tm(toolbar, delegate
            {
                System.Windows.Forms.ToolStripItem item = FindTool(toolbar.Items, key);
                if (item != null)
                {
                    item.PerformClick();
                    clicked = true;
                }
            });
            return clicked;
        }

        private static System.Windows.Forms.ToolStripItem FindTool(System.Windows.Forms.ToolStripItemCollection items, string key)
        {
            foreach (System.Windows.Forms.ToolStripItem item in items)
            {
                if (item.Name == key || item.ToolTipText == key || item.Text == key)
                    return item;
                if (item is System.Windows.Forms.ToolStripDropDownItem drop)
                {
                    System.Windows.Forms.ToolStripItem inner = FindTool(drop.DropDownItems, key);
                    if (inner != null)
                        return inner;
                }
            }
            return null;
        }

        /// <summary>
        /// The rows of a quick table as tag/value pairs, read on the table's thread: funk turns a
        /// row's item into its values; without funk a row gives each column's key with the text of
        /// its cell.
        /// </summary>
        internal static helper.CommonContainers.TableData tq(QuickTableControls.QuickTable table, Func<object, System.Collections.Generic.Dictionary<string, string>> funk)
        {
            var data = new helper.CommonContainers.TableData { Name = table.Name, GUID = table.Guid };
            tm(table, delegate
            {
                System.Windows.Forms.Control panel = table.Parent;
                while (panel != null && !(panel is App.Panels.ApplicationPanelBase))
                    panel = panel.Parent;
                data.PanelName = panel?.Text;
                foreach (QuickTableControls.TableRow row in table.Rows)
                {
                    var values = new helper.CommonContainers.TableSimpleRows();
                    if (funk != null)
                        values.Values = funk(row.Item);
                    else
                        for (int i = 0; i < table.columns.Count && i < row.Cells.Count; i++)
                            values.Values[table.columns[i].Key] = row.Cells[i].FormattedText;
                    data.Rows.Add(values);
                }
            });
            return data;
        }

        /// <summary>
        /// Writes the text to the program's log.
        /// </summary>
        internal static void tp(string text)
        {
            com.TalnoNor.Trading.util.Utils.Log(text);
        }
    }
}
