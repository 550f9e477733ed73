using System.Linq;
using TalnoNor.Workspaces;

namespace AccountLookup
{
    /// <summary>
    /// The workspace commands of the tab strip's menu: each acts on the workspace of the tab it was
    /// opened on, or on the current one.
    /// </summary>
    public partial class ActionRegistry
    {
        partial void RegisterWorkspaceActions()
        {
            Register("WORKSPACE_RENAME", (object parameter) => WorkspaceOf(parameter)?.RenameWorkspace());
            Register("WORKSPACE_LOCK", (object parameter) =>
            {
                Workspace workspace = WorkspaceOf(parameter);
                if (workspace != null)
                {
                    workspace.IsLocked = !workspace.IsLocked;
                }
            });
            Register("WORKSPACE_CLOSE", (object parameter) =>
            {
                Workspace workspace = WorkspaceOf(parameter);
                if (workspace != null)
                {
                    WorkspaceManager.Instance.CloseWorkspace(workspace, false);
                }
            });
            Register("WORKSPACE_CLOSEALL", (object parameter) =>
            {
                Workspace workspace = WorkspaceOf(parameter);
                foreach (Workspace other in WorkspaceManager.Instance.Workspaces.Where(w => w != workspace).ToList())
                {
                    WorkspaceManager.Instance.CloseWorkspace(other, false);
                }
            });
            Register("WORKSPACE_CLONE", (object parameter) =>
            {
                Workspace workspace = WorkspaceOf(parameter);
                if (workspace != null)
                {
                    WorkspaceManager.Instance.DuplicateWorkspace(workspace, false);
                }
            });
            Register("ENVIROMENT_WORKSPACE_RESET_TO_DEFAULT", (object parameter) =>
            {
                Workspace workspace = WorkspaceOf(parameter);
                if (workspace != null)
                {
                    WorkspaceManager.Instance.ResetWorkspaceToDefault(workspace);
                }
            });
        }

        private static Workspace WorkspaceOf(object parameter)
        {
            return parameter as Workspace ?? WorkspaceManager.Instance.ActiveWorkspace;
        }
    }
}
