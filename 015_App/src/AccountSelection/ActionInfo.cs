using App.Panels;

namespace AccountSelection
{
    /// <summary>
    /// An action a hotkey runs: a panel's own (its GetActions) or a global one
    /// (KeyGestureParser.Actions). Id and name identify it in the hotkey settings; HotKey is the
    /// key string bound to it ("Ctrl+Shift+A"), null when none. The hotkey classes also name it
    /// OrderActionBase.
    /// </summary>
    public abstract class ActionInfo
    {
        public string HotKey { get; set; }

        public virtual bool IsEnabled { get; set; } = true;

        /// <summary>Runs the action for a panel (the one the hotkey was pressed in, or null).</summary>
        public abstract void Action(ApplicationPanelBase panel);

        public abstract int GetID();

        public abstract string GetName();

        /// <summary>Whether the action has settings of its own the hotkeys page can edit (only the actions the user adds do).</summary>
        public virtual bool IsEditable
        {
            get { return false; }
        }

        /// <summary>The action's place in the hotkey settings' list; the hotkeys page keeps the rows of a group in this order.</summary>
        public int SortIndex { get; set; }
    }
}
