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

        public void Execute(ApplicationPanelBase panel)
        {
            Action(panel);
        }

        public abstract int GetID();

        public int GetId()
        {
            return GetID();
        }

        // The hotkey tables' names of the id and of the bound key string.
        public int GetActionId()
        {
            return GetID();
        }

        /// <summary>The action's code under the name the ladder panels switch on (their key-up handling).</summary>
        public int GetActionType()
        {
            return GetID();
        }

        public string KeyString
        {
            get { return HotKey; }
            set { HotKey = value; }
        }

        public string Key
        {
            get { return HotKey; }
            set { HotKey = value; }
        }

        public abstract string GetName();

        public virtual string GetDescription()
        {
            return GetName();
        }
    }
}
