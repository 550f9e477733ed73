using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using App.Panels;

namespace AccountSelection
{
    /// <summary>
    /// The program's hotkeys: turns a key press into its key string ("Ctrl+Shift+A"), keeps the
    /// global actions and the panels that take hotkeys first, and runs the action bound to a
    /// pressed key (the panel's own actions first, then the global ones). The bindings are saved
    /// as Hotkeys/Hotkey nodes (id, key) of the settings.
    /// </summary>
    public class KeyGestureParser
    {
        private static readonly KeyGestureParser instance = new KeyGestureParser();

        private readonly List<ActionInfo> actions = new List<ActionInfo>();
        private readonly List<IKeyPanel> keyPanels = new List<IKeyPanel>();
        private XmlNode hotkeySettings;

        public static KeyGestureParser Instance()
        {
            return instance;
        }

        /// <summary>
        /// Whether pressed keys run their actions at all (true by default): a screen turns the hotkeys off while it
        /// shows a modal confirmation and on again after it, so a key pressed in the dialog runs no trading action.
        /// </summary>
        public static bool ShortcutsEnabled { get; set; } = true;

        /// <summary>The global actions (the ones not bound to a panel).</summary>
        public List<ActionInfo> Actions
        {
            get { return actions; }
        }

        /// <summary>The open panels that take the hotkeys first.</summary>
        public List<IKeyPanel> KeyPanels
        {
            get { return keyPanels; }
        }

        /// <summary>The saved bindings; setting them binds the global actions by their id.</summary>
        public XmlNode HotkeySettings
        {
            get { return hotkeySettings; }
            set
            {
                hotkeySettings = value;
                if (value == null)
                    return;
                foreach (XmlNode node in value.ChildNodes)
                {
                    XmlAttribute id = node.Attributes?["id"];
                    XmlAttribute key = node.Attributes?["key"];
                    if (id == null)
                        continue;
                    foreach (ActionInfo action in actions)
                    {
                        if (action.GetID().ToString() == id.Value)
                            action.HotKey = key?.Value;
                    }
                }
            }
        }

        /// <summary>The bindings of the global actions, to save.</summary>
        public XmlNode SettingsNode
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("Hotkeys");
                foreach (ActionInfo action in actions)
                {
                    if (string.IsNullOrEmpty(action.HotKey))
                        continue;
                    XmlElement node = doc.CreateElement("Hotkey");
                    node.SetAttribute("id", action.GetID().ToString());
                    node.SetAttribute("key", action.HotKey);
                    root.AppendChild(node);
                }
                return root;
            }
        }

        /// <summary>The key string of a key press: modifiers then the key, joined by '+'; empty for a lone modifier.</summary>
        public string GetKeyString(KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            if (key == Keys.ControlKey || key == Keys.ShiftKey || key == Keys.Menu || key == Keys.None)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            if (e.Control)
                sb.Append("Ctrl+");
            if (e.Shift)
                sb.Append("Shift+");
            if (e.Alt)
                sb.Append("Alt+");
            sb.Append(key.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Runs the action bound to the pressed key: the panel's own first (ProcessKey, then a key
        /// panel's own key handling, e.g. the builder's shortcuts), then a global one for the panel,
        /// whose id a panel that takes hotkeys (IHotKeyHandler) also gets.
        /// True when an action ran.
        /// </summary>
        public bool TryProcess(KeyEventArgs e, ApplicationPanelBase panel)
        {
            if (!ShortcutsEnabled)
                return false;
            string key = GetKeyString(e);
            if (string.IsNullOrEmpty(key))
                return false;
            if (panel != null && panel.ProcessKey(key))
                return true;
            IKeyPanel keyPanel = panel as IKeyPanel;
            if (keyPanel != null)
            {
                keyPanel.Panel_KeyUp(panel, e);
                if (e.Handled)
                    return true;
            }
            foreach (ActionInfo action in actions)
            {
                if (action.IsEnabled && action.HotKey != null && string.Equals(action.HotKey, key, System.StringComparison.OrdinalIgnoreCase))
                {
                    action.Action(panel);
                    // A panel that takes hotkeys (the chart) runs its own function for the action's id.
                    AccountPerformance.IHotKeyHandler handler = panel as AccountPerformance.IHotKeyHandler;
                    if (handler != null)
                        handler.CallHotkeyFunction(action.GetID());
                    return true;
                }
            }
            return false;
        }
    }
}
