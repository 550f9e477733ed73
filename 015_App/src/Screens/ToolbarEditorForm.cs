using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;

namespace Screens
{
	/// <summary>
	/// The main window's toolbar editor: the program's toolbar customizing dialog (App.ConnectionSetup
	/// .CustomizeToolbarForm), given the command groups in the order the commands list them; on OK the
	/// current list is rewritten in place. The dialog is modal to the active window.
	/// </summary>
	internal static class ToolbarEditorForm
	{
		public static void ShowEditor(List<RibbonCommand> allCommands, List<RibbonCommand> current, IWin32Window owner, bool builderActions, Dictionary<string, string> additionalNames)
		{
			List<string> groups = allCommands.Where(c => c != null && !string.IsNullOrEmpty(c.GroupID)).Select(c => c.GroupID).Distinct().ToList();
			App.ConnectionSetup.CustomizeToolbarForm.EditToolbar(allCommands, current, groups, builderActions, additionalNames);
		}
	}
}
