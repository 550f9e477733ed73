using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace AccountLookup
{
    /// <summary>
    /// Runs the commands of the catalogue (RibbonCommand ids) for the main window's menus, toolbar,
    /// tab strip and sidebar: "PANELS_" + type id opens that panel through the panel factory, every
    /// other id its own action. The groups of actions are registered by the partial pieces of this
    /// class (ActionRegistry.*.cs), each beside the screens it opens.
    /// </summary>
    public partial class ActionRegistry
    {
        public const string PanelCommandPrefix = "PANELS_";

        /// <summary>
        /// The main window's registry, made by MainForm.Initialize.
        /// </summary>
        public static ActionRegistry ActionDispatcher;

        private readonly Form mainForm;
        private readonly Dictionary<string, Func<object, Task>> actions = new Dictionary<string, Func<object, Task>>();

        public ActionRegistry(Form mainForm)
        {
            this.mainForm = mainForm;
            ResetActions();
        }

        public Form MainForm
        {
            get { return mainForm; }
        }

        /// <summary>
        /// Registers the actions anew (after a reconnect the main window asks for this, so no action
        /// keeps state of the previous session).
        /// </summary>
        public void ResetActions()
        {
            actions.Clear();
            RegisterWorkspaceActions();
            RegisterEnvironmentActions();
            RegisterAccountActions();
            RegisterToolsActions();
            RegisterMoreActions();
            RegisterBuilderActions();
        }

        partial void RegisterWorkspaceActions();

        partial void RegisterEnvironmentActions();

        partial void RegisterAccountActions();

        partial void RegisterToolsActions();

        partial void RegisterMoreActions();

        partial void RegisterBuilderActions();

        protected void Register(string id, Func<object, Task> action)
        {
            actions[id] = action;
        }

        protected void Register(string id, Action<object> action)
        {
            actions[id] = parameter =>
            {
                action(parameter);
                return Task.CompletedTask;
            };
        }

        public bool CanExecute(string id)
        {
            return id != null && (id.StartsWith(PanelCommandPrefix) || actions.ContainsKey(id));
        }

        public Task Execute(string id)
        {
            return Execute(id, null);
        }

        /// <summary>
        /// The parameter is what the command's caller holds (the workspace of a tab, a link, a
        /// settings page); a command that needs none ignores it.
        /// </summary>
        public Task Execute(string id, object parameter)
        {
            if (string.IsNullOrEmpty(id))
            {
                return Task.CompletedTask;
            }
            try
            {
                if (id.StartsWith(PanelCommandPrefix))
                {
                    OpenPanel(id);
                    return Task.CompletedTask;
                }
                Func<object, Task> action;
                if (actions.TryGetValue(id, out action))
                {
                    return action(parameter);
                }
                Utils.Log("ActionRegistry: no action for " + id);
            }
            catch (Exception e)
            {
                Utils.LogException(e, "ActionRegistry.Execute " + id);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// A menu item, toolbar button or tab menu entry: its command, with what the caller put in
        /// Context (the tab's workspace) or else the command's own parameter.
        /// </summary>
        public void Execute(RibbonCommand command)
        {
            if (command != null)
            {
                Execute(command.Id, command.Context ?? command.Parameter);
            }
        }

        /// <summary>
        /// "PANELS_" + type id: a new panel of that type in the active workspace.
        /// </summary>
        public void OpenPanel(string id)
        {
            string typeId = id.StartsWith(PanelCommandPrefix) ? id.Substring(PanelCommandPrefix.Length) : id;
            App.Panels.AccessControl.Instance?.OpenPanel(typeId);
        }
    }
}
